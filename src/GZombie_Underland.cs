/*
 * A zombie that, at init, picks an upright or a crawling animation set at random and then starts
 * in an emerge state. Entering that state moves it next to a random living enemy and plays the
 * matching rise-up animation. Arrows cannot hurt it while it stays in that state. Its melee target
 * search weighs vertical distance three times as much as horizontal distance and slightly prefers
 * the current target. Being knocked flying switches it to the crawling set, and nothing here
 * switches it back. Damage lands on the attack animation's "Hit" event.
 */
using UnityEngine;
using DragonBones;
using System.Collections.Generic;
using WB01.SD;
using WB01.GD;
using DG.Tweening;
 
public class GZombie_Underland : GUnit
{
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
	
	public GZombie_Underland() { }

	public override void InitData(GD_Unit gd){
		base.InitData(gd);
		// Random.Range(int,int) excludes its upper bound and returns 0..99, so each set has a 50%
		// chance.
		if(Random.Range(0,100) < 50){
			aiData.animStand = anim_Stand;
			aiData.animRun = anim_Walk;
			aiData.animWalk = anim_Walk;
			aiData.animDeath = Random.Range(0,100) < 50 ? anim_Death1 : anim_Death2;
			aiData.animStrikeFly = anim_Fall;
			aiData.animStandUp = anim_Stand;
		}else{
			// Crawlers have one fixed death animation, while upright zombies pick between two.
			aiData.animStand = anim_Crawl_Stand;
			aiData.animRun = anim_Crawl;
			aiData.animWalk = anim_Crawl;
			aiData.animDeath = anim_Crawl_Death;
			aiData.animStrikeFly = anim_Fall;
			aiData.animStandUp = anim_Crawl_Stand;
		}
		aiData.animDeath_ArrowL = "Zombie-Headshot";
		aiData.animDeath_ArrowR = "Zombie-Headshot-Forward";
		aiData.animDeath_SpearL = "Zombie-Headshot_Spearton";
		aiData.animDeath_SpearR = "Zombie-Headshot-Forward_Spearton";
		aiData.canBlock = false;
		aiData.isCloser = true;
		aiData.isZombie = true;
		
		SetSlot("武器",-1);
		
		// Only an enter callback is registered, so all the work of this state happens once, in
		// AI_Enter_从地下爬出来.
		sm.Register(GUnit.AIState.从地下爬出来, AI_Enter_从地下爬出来, null, null);
		sm.ChangeState(GUnit.AIState.从地下爬出来);
	}

	public void AI_Enter_从地下爬出来(){
		// Comparing animStand with anim_Stand reveals which set InitData or a knock-back chose,
		// and that picks the rise animation.
		anim.animation.Play(aiData.animStand == anim_Stand ? anim_Rise_Up_Stand : anim_Rise_Up_Crawl,1);
		List<GUnit> l = new List<GUnit>();
		// Candidates are living enemies that are not towers or roadblocks.
		for(int i=0; i<GBattle.instance.units.Count; i++){
			GUnit u = GBattle.instance.units[i];
			if(u == null || u.IsDead()) continue;
			if(u.gd.team == gd.team) continue;
			if(u is GTower || u is GRoadblock) continue;
			l.Add(u);
		}
		// With no such enemy, TowerL is used, so the list never reaches the index step empty.
		if(l.Count <= 0) l.Add(GBattle.instance.TowerL);
		// The remainder keeps the index in range; with 3 candidates, a roll of 700 gives index 1.
		int rnd = UnityEngine.Random.Range(0,1000) % l.Count;
		Vector3 pos = l[rnd].transform.position;
		// The integer Range excludes its maximum, so x shifts by 0 or 1 and y by -1 or 0.
		pos.x += Random.Range(0,2);
		pos.y += Random.Range(-1,1);
		transform.position = pos;
		// The effect is placed at the new local position under the unit's grandparent transform.
		GSpritesData.CreateEff(12,transform.parent.parent,transform.localPosition);
	}

	/// <summary>
	/// The start position is wherever the unit emerged, not a fixed spawn point.
	/// </summary>
	public override Vector3 GetStartPos(){
		return transform.localPosition;
	}

	public override bool IsArrowHurtMe(GArrow arrow){
		// The unit is immune to arrows for as long as the emerge state is current.
		if(sm.curState == GUnit.AIState.从地下爬出来){
			return false;
		}
		return base.IsArrowHurtMe(arrow);
	}

	/// <summary>
	/// The score is the horizontal gap plus three times the vertical gap. For a unit 2 across and
	/// 0.5 up, that gives 2 + 1.5 = 3.5. The lowest score wins.
	/// </summary>
	protected override GUnit AI_近战搜索目标(){
		GUnit minUnit = null;
		Vector3 mPos = transform.localPosition;
		float min = 0;
		for(int i=0; i<GBattle.instance.units.Count; i++){
			GUnit unit = GBattle.instance.units[i];
			// Units outside the battle area, allies and units with hp at or below 0 are skipped.
			if(!IsInBattleArea(unit.gameObject)) continue;
			if(unit.gd.team == gd.team) continue;
			if(unit.gd.hp <= 0) continue;
			Vector3 uPos = unit.transform.localPosition;
			float dist = Mathf.Abs(mPos.x - uPos.x);
			// scanRange limits only the horizontal gap, and the check runs before the vertical
			// penalty is added.
			if(dist > gd.scanRange) continue;
			dist += Mathf.Abs(uPos.y - mPos.y) * 3;
			// Taking 1 off the current target's score keeps it when another unit scores within 1
			// of it.
			if(unit == aiData.atkTarget)
				dist--;
			// Because minUnit starts null, the first candidate is always accepted, despite min
			// starting at 0.
			if(dist < min || minUnit == null){
				minUnit = unit;
				min = dist;
			}
		}
		return minUnit;
	}

	public override void AI_Enter_击飞(){
		base.AI_Enter_击飞();
		// A knock-back swaps the unit to the crawling set, so later attacks and its death use
		// crawler animations.
		aiData.animStand = anim_Crawl_Stand;
		aiData.animRun = anim_Crawl;
		aiData.animWalk = anim_Crawl;
		aiData.animDeath = anim_Crawl_Death;
		aiData.animStrikeFly = anim_Fall;
		aiData.animStandUp = anim_Crawl_Stand;
	}

	public override void AI_Enter_攻击(){
		string animName = string.Empty;
		// The attack pair follows the current set, and each animation in the pair has a 50%
		// chance.
		if(aiData.animStand == anim_Stand)
			animName = Random.Range(0,100) < 50 ? anim_Atk1 : anim_Atk2;
		else
			animName = Random.Range(0,100) < 50 ? anim_Crawl_Atk1 : anim_Crawl_Atk2;
		LookUnit(aiData.atkTarget.gameObject);
		// Attack speed is passed as the animation play speed.
		PlayAnim(animName, gd.atkSpd);
	}
	
	protected override void HandlerEvent(string type, EventObject eventObject)
	{
		base.HandlerEvent(type, eventObject);
		switch (eventObject.name)
		{
		case "Hit":
			// Damage is applied only if the target still exists and is alive, this object is
			// active and CanAttack passes when the event fires.
			if(aiData.atkTarget != null && gameObject.activeSelf && CanAttack() && !aiData.atkTarget.IsDead()){
				// Flat reduction: atk 10 against def 3 deals 7. If def is at least atk, the value
				// is zero or negative and is passed unchanged.
				int realDmg = gd.atk - aiData.atkTarget.gd.def;
				aiData.atkTarget.Behurt(this,realDmg,transform.localPosition,IsFlipX());
			}
			break;
		}
	}
}
