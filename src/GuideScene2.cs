/*
 * Runs a scripted battle tutorial on a SimpleStateMachine keyed by GuideScene2State. Start
 * registers callbacks for each state and queues the first one, and Update ticks the machine every
 * frame. States move on through SetNextAction, which switches at once or parks in 等待 with
 * delayTime and nextState. While lockTimeline is true, Update pins the battle clock so the fight
 * stays at its start; 等待敌人 releases it. The flow grants one 矿加速 item and waits for it to be used,
 * then pans to the enemy side and pauses until the player chooses defence and then idle, and
 * finally ends after an ad request.
 */
using DG.Tweening;
using UnityEngine;

public class GuideScene2 : Guide
{

	#region state
	private enum GuideScene2State
	{
		等待 = -1,
		备战提示,
		点击物品,
		使用采矿加速,
		等待敌人,
		发现敌人,
		点击返回城堡,
		点击防御,
		储备黄金,
		结束,
	}
	#endregion state


	#region private property
	private UIBattle ui;
	private GBattle battle;
	private UIBattle_ViewGuide view;

	/// <summary>
	/// Each Register call passes a one-shot setup callback, a polling callback or both; the polling
	/// ones decide when to advance.
	/// </summary>
	private SimpleStateMachine<GuideScene2State> sm = new SimpleStateMachine<GuideScene2State>();
	#endregion property

	#region override method

	/// <summary>
	/// delayTime and nextState are read only by the 等待 state's polling callback.
	/// </summary>
	private float delayTime;
	private GuideScene2State nextState;
	bool lockTimeline = true;

	private void Start()
	{
		ui = this.GetComponentInParent<UIBattle>();
		view = this.GetComponent<UIBattle_ViewGuide>();

		// The item box button stays hidden until the 点击物品 setup shows it, or until PassGuide does.
		GameObject btnShow = ui.transform.FindEx("btnShowItems").gameObject;
		btnShow.SetActive(false);

		battle = GBattle.instance;

		lockTimeline = true;
		#region state init

		//全局等待
		sm.Register(GuideScene2State.等待, null, null, () =>
		{
			// Counts down in frame time; for example, SetNextAction(点击物品, 2f) leaves 等待 on the
			// first poll where about 2 seconds have passed.
			delayTime -= Time.deltaTime;
			if (delayTime <= 0)
			{
				sm.ChangeState(nextState);
			}

		});


		//备战提示
		sm.Register(GuideScene2State.备战提示, () =>
		{
			view.ShowDialog(Lng.GetText("我们的时间不多了！准备防御！"));
			SetNextAction(GuideScene2State.点击物品, 2f);
		}, null, null);



		//奖励黄金
		var btnList = ui.transform.FindEx("btnItemList").gameObject;
		// num is the count before the grant, so the count dropping back to num later means the
		// granted item was used.
		var num = MainData.role.GetItemNum((int)物品.矿加速);
		MainData.role.SetItemNum((int)物品.矿加速, num + 1);
		ui.UpdateView();

		var btnItem = ui.transform.FindEx("Item_1").gameObject;

		sm.Register(GuideScene2State.点击物品,
		 () =>
		 {
			 btnShow.SetActive(true);
		 }, null,
		  () =>
		  {
			  // If the item has not been used yet, the hint follows the item list's x scale: 1
			  // points at the item and 0 points at the show button. Any in-between scale during a
			  // tween leaves the current hint as it is.
			  if (MainData.role.GetItemNum((int)物品.矿加速) == num)
			  {
				  view.HideDialog();
				  view.HideArrow();
				  SetNextAction(GuideScene2State.等待敌人, 0);
			  }
			  else if (btnList.transform.localScale.x == 1)
			  {
				  view.ShowDialog(Lng.GetText("使用黄金锄头，快速提升你的经济实力。"));
				  view.LockTargetShowArrow(btnItem);
			  }
			  else if (btnList.transform.localScale.x == 0)
			  {
				  view.ShowDialog(Lng.GetText("轻触此处，打开你的道具箱。"));
				  view.LockTargetShowArrow(btnShow);
			  }
		  });



		sm.Register(GuideScene2State.等待敌人, null, null,
		() =>
		{
			// Once the clock is released, battle.passTime grows again, and the enemy is announced
			// after it passes 10.
			lockTimeline = false;
			if (battle.passTime > 10f)
			{
				SetNextAction(GuideScene2State.发现敌人, 0);
			}
		});


		sm.Register(GuideScene2State.发现敌人,
		() =>
		{


			// A new empty object 5 units left of TowerR serves as the camera target for
			// LookObject.
			var obj = new GameObject();
			obj.transform.parent = battle.TowerR.transform.parent;
			obj.transform.position = battle.TowerR.transform.position + Vector3.left * 5;

			battle.LookObject(obj);

			view.ShowDialog(Lng.GetText("有敌人来了！"));

			SetNextAction(GuideScene2State.点击返回城堡, 1);
		}, null, null);




		sm.Register(GuideScene2State.点击返回城堡,
		() =>
		{
			var obj = new GameObject();
			obj.transform.parent = battle.TowerL.transform.parent;
			obj.transform.position = battle.TowerL.transform.position + Vector3.right * 5;

			battle.LookObject(obj);

			view.ShowDialog(Lng.GetText("点击这里撤回城堡防守。"));
			view.LockTargetShowArrow(ui.transform.FindEx("BtnDef").gameObject);
			// The game is paused with the arrow on BtnDef; lockScreen is turned off so the player
			// can press it.
			view.PauseGame();
			ui.lockScreen.SetActive(false);

		},
		null,
		() =>
		{
			// aiMode[0] becomes 防守 after the player presses BtnDef. This resumes the game, but the
			// state moves on only when the enemy count below reaches zero.
			if (GBattle.aiMode[0] == GBattle.AIMode.防守)
			{
				view.ShowDialog(Lng.GetText("用城堡弓兵削弱敌军，保存实力。"));
				view.HideArrow();
				view.ResumeGame();
			}


			// Counts team 1 units that are still alive; zero sends the guide to 点击防御.
			int enemyCount = 0;
			for (int i = 0; i < battle.units.Count; i++)
			{
				var unit = battle.units[i];
				if (unit.gd.team == 1)
				{
					if (!unit.IsDead())
					{
						enemyCount++;
					}
				}
			}

			if (enemyCount == 0)
			{
				SetNextAction(GuideScene2State.点击防御, 0);
			}
		});


		sm.Register(GuideScene2State.点击防御,
		() =>
		{
			view.ShowDialog(Lng.GetText("现在可以出去了。"));
			view.LockTargetShowArrow(ui.transform.FindEx("BtnIdle").gameObject);
			view.PauseGame();

			ui.lockScreen.SetActive(false);


		}, null,
		() =>
		{
			// 待命 is the mode that BtnIdle sets; on reaching it the guide hides the arrow and
			// resumes the game.
			if (GBattle.aiMode[0] == GBattle.AIMode.待命)
			{
				view.HideArrow();
				SetNextAction(GuideScene2State.储备黄金, 0);
				view.ResumeGame();
			}
		});

		sm.Register(GuideScene2State.储备黄金,
		() =>
		{
			view.ShowDialog(Lng.GetText("以后的发展就靠你了，多储备一些黄金！"));
			SetNextAction(GuideScene2State.结束, 5);

			SDKInterface.BattleGuide_ADPage();
		}, null, null);

		sm.Register(GuideScene2State.结束,
		() =>
		{
			view.HideDialog();
			view.HideArrow();
		}, null, null);

		#endregion state init






		// The tutorial starts half a second after Start through the 等待 countdown.
		SetNextAction(GuideScene2State.备战提示, 0.5f);
	}


	#endregion

	public override void PassGuide()
	{
		base.PassGuide();



		// Disabling the component stops Update, so the machine no longer ticks and the clock is no
		// longer pinned.
		this.enabled = false;
		lockTimeline = false;
		var btnShow = ui.transform.FindEx("btnShowItems").gameObject;
		btnShow.SetActive(true);
		sm.ChangeState(GuideScene2State.结束);
		view.HideArrow();
		view.HideDialog();
		view.ResumeGame();
	}

	#region the others
	/// <summary>
	/// 向状态机中加入等待
	/// </summary>
	/// <param name="nextState"></param>
	/// <param name="delay"></param>
	private void SetNextAction(GuideScene2State nextState, float delay)
	{
		// The exact-zero test switches immediately; any other delay, negative ones included, goes
		// through 等待, which leaves on its first poll if delayTime is already ≤ 0.
		if (delay == 0)
		{
			sm.ChangeState(nextState);
		}
		else
		{
			sm.ChangeState(GuideScene2State.等待);

			delayTime = delay;

			this.nextState = nextState;
		}
	}


	private void Update()
	{
		sm.Update();
		if (lockTimeline)
		{
			// The pin is applied after the state machine ticks, so every frame ends with passTime
			// at 0.2 until lockTimeline is cleared.
			battle.passTime = 0.2f;
			battle.prevTime = 0;
			battle.currTime = 0.2f;
		}
	}
	#endregion


}
