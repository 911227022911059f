/*
 * Runs the first battle tutorial as a state machine that Update ticks every frame. Each step's
 * enter callback points an arrow and a dialog at a UI element. Each step's update callback polls
 * the game until the player has done the step, then advances through SetNextAction. Start turns
 * off AI, map dragging, the items button and the second recruit button before registering every
 * step. PassGuide can end the tutorial at any step.
 */
using UnityEngine;
using DG.Tweening;
using WB01.SD;

public class GuideScene1 : Guide
{
	private UIBattle ui;
	private GBattle battle;
	private UIBattle_ViewGuide view;
	private GameObject btn1;
	private UIBattle_BtnAddHuman bah1;
	private GameObject btn2;
	private UIBattle_BtnAddHuman bah2;
	private GMiner theMiner;
	/// <summary>
	/// This is the countdown for the 等待 state, in seconds.
	/// </summary>
	private float delayTime;
	/// <summary>
	/// This is the step that 等待 switches to once delayTime runs out.
	/// </summary>
	private GuideScene1State nextState;
	
	void Start (){
		ui = GetComponentInParent<UIBattle>();
		view = GetComponent<UIBattle_ViewGuide>();
		battle = GBattle.instance;
		ui.transform.FindEx("btnShowItems").gameObject.SetActive(false);
		// AI stays off until the 屏幕动到敌人侧 step or PassGuide turns it back on.
		battle.enableAI = false;
		btn1 = ui.transform.FindEx("BtnCreateUnit_0").gameObject;
		bah1 = btn1.GetComponent<UIBattle_BtnAddHuman>();
		btn2 = ui.transform.FindEx("BtnCreateUnit_1").gameObject;
		bah2 = btn2.GetComponent<UIBattle_BtnAddHuman>();
		btn2.SetActive(false);
		MapPinch.允许拖动 = false;
		
		//等待
		sm.Register(GuideScene1State.等待,null,null,()=>{
			delayTime -= Time.deltaTime;
			if(delayTime <= 0){
				sm.ChangeState(nextState);
			}
		});
		
		//造矿工
		sm.Register(GuideScene1State.指引造矿工,()=>{
			// The hint is shown only when no miner is queued yet at entry.
			if(bah1.CountBuilding() == 0){
				view.LockTargetShowArrow(btn1);
				view.ShowDialog(Lng.GetText("招募一个矿工。"));
			}
		},null,
		()=>{
			// Once a miner is queued, the hint is hidden. The loop then runs every frame until a
			// team 0 miner exists.
			if(bah1.CountBuilding() > 0){
				view.HideArrow();
				view.HideDialog();
			}
			for(int i=0; i<battle.units.Count; i++){
				if(battle.units[i].gd.team == 0 && battle.units[i] is GMiner){
					theMiner = battle.units[i] as GMiner;
					theMiner.OnGuide = true;
					// The found miner is kept for every later step, and OnGuide stays set until
					// the 玩家挖矿 step clears it.
					SetNextAction(GuideScene1State.等矿工走到指定位置,1);
					break;
				}
			}
		});
		
		//等矿工移动
		sm.Register(GuideScene1State.等矿工走到指定位置, null, null, 
		()=>{
			// The selection hint waits until the miner has stopped and is standing.
			if(theMiner.sm.curState == GUnit.AIState.站立){
				view.LockTargetShowArrow(theMiner.gameObject);
				view.ShowDialog(Lng.GetText("轻触来选择他。"));
			}
			if(theMiner.IsControlByUser()){
				SetNextAction(GuideScene1State.指引使用方向盘,0);
			}
		});
		
		//解释方向盘
		sm.Register(GuideScene1State.指引使用方向盘,()=>{
			// The global close button is hidden so the player cannot deselect early; the 玩家关闭控制
			// step or PassGuide restores it.
			GBattle.instance.ui.userInterface.btnClose.gameObject.SetActive(false);
			view.ShowDialog(Lng.GetText("这里控制单位移动。"));
			view.LockTargetShowArrow(ui.transform.FindEx("TouchPad").gameObject);
		},null,
		()=>{
			if(theMiner.sm.curState == GUnit.AIState.移动){
				SetNextAction(GuideScene1State.玩家移动矿工到矿点,0);
			}
		});
		
		//玩家先移动矿工到矿点
		sm.Register(GuideScene1State.玩家移动矿工到矿点,()=>{
			view.ShowDialog(Lng.GetText("移动到这里采集黄金。"));
			// The arrow points at the first entry in mineList.
			view.LockTargetShowArrow(battle.mineList[0].gameObject);
			view.HideDialog();
		},null,
		()=>{
			if(theMiner.isUserNearMine){
				SetNextAction(GuideScene1State.玩家挖矿,0);
			}
		});
		
		//玩家按挖矿
		sm.Register(GuideScene1State.玩家挖矿, ()=>{
			view.LockTargetShowArrow(theMiner.userInterface.btnMine.gameObject);
			view.ShowDialog(Lng.GetText("按下这里开采黄金。"));
			theMiner.OnGuide = false;
		},null, 
		()=>{
			// If the player still controls the miner after mining at least 50, the next step
			// teaches deselecting. If they already released it, that step is skipped.
			if(theMiner.IsControlByUser() && theMiner.curMines >= 50){
				SetNextAction(GuideScene1State.玩家关闭控制,0);
			}
			if(!theMiner.IsControlByUser()){
				SetNextAction(GuideScene1State.玩家造棒子,0);
			}
		});
		
		sm.Register(GuideScene1State.玩家关闭控制,()=>{
			GBattle.instance.ui.userInterface.btnClose.gameObject.SetActive(true);
			view.LockTargetShowArrow(theMiner.userInterface.btnClose.gameObject);
			view.ShowDialog(Lng.GetText("点击可取消选择的单位。"));
		},null,
		()=>{
			if(!theMiner.IsControlByUser()){
				SetNextAction(GuideScene1State.玩家造棒子,0);
			}
		});
		
		sm.Register(GuideScene1State.玩家造棒子, ()=>{
			// Team 0 gold is set to 300 when the swordsman step begins.
			battle.gd.teamDict[0].gold = 300;
			btn2.SetActive(true);
			view.LockTargetShowArrow(btn2);
			view.ShowDialog(Lng.GetText("训练两名棍棒手。"));
			MapPinch.允许拖动 = false;
		}, null,
		()=>{
			if(bah2.CountBuilding() > 0){
				view.ShowDialog(Lng.GetText("棍棒手正在训练中，稍等片刻。"));
			}
			// Team 0 swordsmen are counted every frame, and two of them move the tutorial on.
			int c = 0;
			for(int i=0; i<battle.units.Count; i++){
				if(battle.units[i].gd.team == 0 && battle.units[i] is GSwordman){
					c++;
				}
			}
			if(c >= 2){
				SetNextAction(GuideScene1State.玩家滚动屏幕,0);
			}
		});
		
		sm.Register(GuideScene1State.玩家滚动屏幕, ()=>{
			MapPinch.允许拖动 = true;
			view.ShowDialog(Lng.GetText("让我们看看敌人在哪里。"));
			view.guideMoveScreen.SetActive(true);
			view.HideArrow();
		}, null,
		()=>{
			// The check uses the camera's world x, so dragging the map past 10 completes the step.
			if(Camera.main.transform.position.x > 10){
				SetNextAction(GuideScene1State.玩家点进攻,0);
				view.guideMoveScreen.SetActive(false);
			}
		});
		
		sm.Register(GuideScene1State.玩家点进攻, ()=>{
			view.ShowDialog(Lng.GetText("发现敌人，发起进攻！"));
			view.LockTargetShowArrow(ui.transform.FindEx("BtnAttack").gameObject);
			// The game stays paused until the attack mode is selected, and the update callback
			// resumes it.
			view.PauseGame();
		}, null,
		()=>{
			if(GBattle.aiMode[0] == GBattle.AIMode.进攻){
				view.ResumeGame();
				SetNextAction(GuideScene1State.屏幕动到敌人侧,0);
			}
		});
		
		sm.Register(GuideScene1State.屏幕动到敌人侧, ()=>{
			view.HideArrow();
			view.HideDialog();
			battle.enableAI = true;
			// An empty object 5 units left of the right tower serves as the camera target for
			// LookObject.
			GameObject pos = new GameObject();
			pos.transform.parent = battle.TowerR.transform.parent;
			pos.transform.position = battle.TowerR.transform.position + Vector3.left * 5;
			// This callback runs after the camera move and ends the tutorial 5 seconds later.
			battle.LookObject(pos,()=>{
				view.ShowDialog(Lng.GetText("摧毁雕像！获得胜利！"));
				SetNextAction(GuideScene1State.结束,5);
				SDKInterface.BattleGuide_ADPage();
			});
		},null,null);
		
		sm.Register(GuideScene1State.结束, ()=>{
			view.HideArrow();
			view.HideDialog();
		},null,null);
		// The first step starts after a one-second wait.
		SetNextAction(GuideScene1State.指引造矿工,1);
	}

	/// <summary>
	/// Skipping the guide undoes its changes to AI, the second button, map dragging, pause and
	/// the close buttons; btnShowItems, hidden in Start, stays hidden.
	/// </summary>
	public override void PassGuide(){
		base.PassGuide();
		// Disabling the component stops Update, so the state machine is no longer ticked.
		this.enabled = false;
		if(theMiner != null) theMiner.OnGuide = false;
		battle.enableAI = true;
		btn2.SetActive(true);
		MapPinch.允许拖动 = true;
		sm.ChangeState(GuideScene1State.结束);
		view.HideArrow();
		view.HideDialog();
		view.ResumeGame();
		view.guideMoveScreen.SetActive(false);
		GBattle.instance.ui.userInterface.btnClose.gameObject.SetActive(true);
		battle.ui.userInterface.CloseUserInterface();
	}

	/// <summary>
	/// A delay of 0 switches at once; any other delay goes through 等待.
	/// </summary>
	private void SetNextAction(GuideScene1State nextState, float delay){
		if(delay == 0){
			sm.ChangeState(nextState);
		}else{
			sm.ChangeState(GuideScene1State.等待);
			delayTime = delay;
			this.nextState = nextState;
		}
	}
	
	enum GuideScene1State{
		等待 = -1,
		指引造矿工 = 0,
		等矿工走到指定位置 = 1,
		玩家控制矿工 = 2,
		指引使用方向盘 = 3,
		玩家移动矿工到矿点 = 4,
		玩家挖矿 = 5,
		玩家关闭控制 = 6,
		玩家造棒子 = 7,
		玩家滚动屏幕 = 8,
		玩家点进攻 = 9,
		屏幕动到敌人侧 = 10,
		结束 = 11,
	}
	
	/// <summary>
	/// The field initializer runs before Start, so sm already exists when Start registers the
	/// states.
	/// </summary>
	private SimpleStateMachine<GuideScene1State> sm = new SimpleStateMachine<GuideScene1State>();
	void Update () 
	{
		sm.Update();
	}
}
