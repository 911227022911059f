/*
 * Per-unit AI settings and runtime state that units fill in and read: animation names per action,
 * behaviour flags, the current mode and next state, the attack target, and cooldown timers and
 * ranges.
 */
using UnityEngine;
using WB01.GD;
using WB01.Logic;

public class AIData
{
    public string animStand;
    public string animRun;
    public string animWalk;
    public string animDeath;
    public string animDeath_ArrowL;
    public string animDeath_ArrowR;
    public string animDeath_SpearL;
    public string animDeath_SpearR;
    public string animBlock;
    public string animCurDrawing;
    public string animStrikeFly;
    public string animStandUp;
    public string animWin;

    public bool isZombie = false;
    public bool canBlock;
    public bool canDrawing;
    public bool needBlockAction;
    public bool needDrawAction;
    public bool fallBack;

    public GBattle.AIMode aiMode;
    public GUnit.AIState nextState;

    public GUnit atkTarget;
    /// <summary>
    /// The attacking unit counts these cooldowns; a unit may act only while the value is at or
    /// below zero. For example, User_Atk in GGaint refuses while atkCD &gt; 0 and then resets it to
    /// gd.atkCD.
    /// </summary>
    public float moveCD = 0;
    public float sklCD = 0;
    public float atkCD = 0;
    public bool isBlocking = false;
    public bool isDrawing = false;
    public float disX;
    public float disY;
    public float atkRange;
    public float sklRange;
    public bool isCloser = true;
}
