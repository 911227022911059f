/*
 * A ranged zombie caster that attacks by creating an enchantment arrow aimed at its target. It
 * uses its skill to summon regular zombies beside itself. The skill is available only when its
 * cooldown has run out and fewer than five of its summons are alive. Dead or destroyed summons are
 * pruned each time this is checked. A single "Hit" animation event does both jobs: it summons
 * while the unit is in the skill state and shoots otherwise.
 */
using UnityEngine;
using DragonBones;
using System.Collections.Generic;
using WB01.SD;
using WB01.GD;
using DG.Tweening;

public class GZombie_Wizard : GUnit
{
	/// <summary>
	/// This is the arrow prefab cloned by Shoot.
	/// </summary>
	public GEnchantment_Arrow eArrow;
	private string anim_Atk1 = "Zombie-Attack1";
	private string anim_Atk2 = "Zombie-Attack2";
	private string anim_Death1 = "Zombie-Death1";
	private string anim_Death2 = "Zombie-Death2";
	private string anim_Deathinto_Crawl = "Zombie-Deathinto-Crawl";
	private string anim_Crawl = "Zombie-Crawl";
	private string anim_Crawl_Death = "Zombie-Crawl-death";
	private string anim_Crawl_Stand = "Zombie-Idle";
	private string anim_Crawl_Atk1 = "Zombie-Crawler-Attack1";
	private string anim_Crawl_Atk2 = "Zombie-Crawler-Attack2";
	private string anim_Rise_Up_Crawl = "Zombie-Rise-Up";
	private string anim_Fall = "Zombie-Generic-Fall";
	private string anim_Fall_Flip = "Zombie-Generic-Fall-Flip";
	private string anim_Kai_Stand = "Zombie-Kai-Stand";
	private string anim_Kai_Summon = "Zombie-Kai-Summon";
	private string anim_Kai_Walk2 = "Zombie-Kai-Walk2";
	private string anim_Pounce = "Zombie-Pounce";
	private string anim_Pounce_Walk = "Zombie-Pounce-Walk";
	private string anim_Rise_Up_Stand = "Zombie-Rise-Up-Stand";
	private string anim_Spearton_Atk1 = "Zombie-Spearton-Attack1";
	private string anim_Spearton_Stand = "Zombie-Spearton-Stand";
	private string anim_Stand = "Zombie-Stand";
	private string anim_Walk = "Zombie-Walk";
	private string anim_Walk2 = "Zombie-Walk2";
	/// <summary>
	/// Holds the zombies this unit summoned, and is used only to cap how many are alive at once.
	/// </summary>
	private List<GUnit> sumList = new List<GUnit>();
	private int maxSumCount = 5;
	
	public GZombie_Wizard() { }
	
	public override void InitData(GD_Unit gd){
		base.InitData(gd);
		aiData.animStand = anim_Kai_Stand;
		aiData.animRun = anim_Kai_Walk2;
		aiData.animWalk = anim_Kai_Walk2;
		aiData.animDeath = Random.Range(0,100) < 50 ? anim_Death1 : anim_Death2;
		aiData.animStrikeFly = anim_Fall;
		aiData.animStandUp = anim_Stand;
		
		aiData.animDeath_ArrowL = "Zombie-Headshot";
		aiData.animDeath_ArrowR = "Zombie-Headshot-Forward";
		aiData.animDeath_SpearL = "Zombie-Headshot_Spearton";
		aiData.animDeath_SpearR = "Zombie-Headshot-Forward_Spearton";
		aiData.canBlock = false;
		aiData.isCloser = false;
		// A range of 25 makes this a ranged attacker, matching isCloser = false.
		aiData.atkRange = 25f;
		
		SetSlot("副手",-1);
	}

	protected override bool CanCastSkillNoTarget(){
		// Walking backwards lets RemoveAt drop entries without skipping the next one.
		for(int i=sumList.Count - 1; i>=0; i--){
			if(sumList[i] == null || sumList[i].IsDead())
				sumList.RemoveAt(i);
		}
		// With 5 summons alive, this returns false even when the cooldown is ready.
		return aiData.sklCD <= 0 && sumList.Count < maxSumCount;
	}

	public override void AI_Enter_技能(){
		// The summon happens later, on this animation's "Hit" event.
		PlayAnim(anim_Kai_Summon, 1);
	}

	public override void AI_Enter_击飞(){
		base.AI_Enter_击飞();
	}

	public override void EquipSkill(){
		base.EquipSkill();
	}

	public override void AI_Enter_攻击(){
		LookUnit(aiData.atkTarget.gameObject);
		PlayAnim(anim_Atk1, gd.atkSpd);
	}

	public void Shoot(){
		if(aiData.atkTarget == null){
			return;
		}
		// The arrow starts 1.16 above the unit and shares its parent, so the local coordinates
		// line up.
		Vector3 pos = transform.localPosition + Vector3.up * 1.16f;
		GEnchantment_Arrow arrow = GameObject.Instantiate(eArrow,pos,Quaternion.identity,transform.parent);
		arrow.Setup(aiData.atkTarget,gd.team);
	}
	
	protected override void HandlerEvent(string type, EventObject eventObject)
	{
		base.HandlerEvent(type, eventObject);
		switch (eventObject.name)
		{
		case "Hit":
			// In the skill state the event summons instead of shooting, and the cooldown is reset
			// only at this point.
			if(sm.curState == GUnit.AIState.技能){
				aiData.sklCD = gd.sklCD;
				// Summons always use the 普通僵尸 seed and join this unit's team.
				SD_Unit sd = MainData.allSeeds.units[(int)单位.普通僵尸];
				GUnit mon = GBattle.instance.CreateUnit(sd,gd.team,null);
				// The summon appears 1.5 units right of the caster for team 0 and 1.5 units left
				// for any other team.
				mon.transform.localPosition = transform.localPosition + (gd.team == 0 ? Vector3.right * 1.5f : Vector3.left * 1.5f);
				// SyncZ is called only after the final position is set.
				mon.SyncZ();
				// Adding the summon here is what counts it against maxSumCount.
				sumList.Add(mon);
				GSpritesData.CreateEff(10,transform.parent,mon.transform.localPosition);
			}
			else if(aiData.atkTarget != null && gameObject.activeSelf && CanAttack(null,1) && !aiData.atkTarget.IsDead()){
				Shoot();
			}
			break;
		}
	}
}
