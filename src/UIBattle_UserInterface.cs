/*
 * Control panel for the unit passed to InitUserInterface. That call hides every action button,
 * clears their callbacks, routes touch movement from itr to moveFunc and turns off MapPinch.允许拖动;
 * only buttons and callbacks set after it are live. Each button handler forwards to its callback
 * only when one is set, and held attack or mine buttons repeat their callback every frame in
 * Update. CloseUserInterface undoes this and releases GBattle.instance.userControlUnit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_UserInterface : MonoBehaviour{
    public Button btnClose;
    public Button btnAtk;
    public Button btnMine;
    public Button btnBlock;
    public Button btnJump;
    public Button btnSummon;
    public Button btnThrowSpear;
    public GameObject btnShootArrow;
    public Button btnShutdown;

    public Action btnAtkOnClick;
    public Action btnMineOnClick;
    public Action btnJumpOnClick;
    public Action btnThrowSpearOnClick;
    public Action<bool> btnBlockTouch;
    public Action btnShotOnClick;
    public Action btnSummonOnClick;
    public Action btnShutdownOnClick;

    public ImageTouchReciver itr;
    /// <summary>
    /// moveFunc gets a direction and a stand flag from touch input. shootFunc gets angle, power and
    /// whether the shot is released, from UIBattle_TouchShootArrow.
    /// </summary>
    public Action<Vector3, bool> moveFunc;
    public Action<float, float, bool> shootFunc;

    GUnit unit;

    public void InitUserInterface(GUnit who,Action<Vector3, bool> moveFunc){
        this.unit = who;
        btnAtk.gameObject.SetActive(false);
        btnMine.gameObject.SetActive(false);
        btnBlock.gameObject.SetActive(false);
        btnJump.gameObject.SetActive(false);
        btnSummon.gameObject.SetActive(false);
        btnThrowSpear.gameObject.SetActive(false);
        btnShutdown.gameObject.SetActive(false);

        btnShootArrow.SetActive(false);
        btnAtkOnClick = null;
        btnMineOnClick = null;
        btnJumpOnClick = null;
        btnBlockTouch = null;
        btnShotOnClick = null;
        btnSummonOnClick = null;
        btnShutdownOnClick = null;
        this.gameObject.SetActive(true);
        this.moveFunc = moveFunc;
        itr.moveFunc = this.OnTouchMove;
        onAttack = false;
        MapPinch.允许拖动 = false;
    }
    public void OnShoot(float arc, float power, bool isShoot) {
        if (shootFunc != null) {
            shootFunc(arc, power, isShoot);
        }
    }
    public void OnTouchMove(Vector3 dir, bool stand) {
        if (moveFunc != null){
            moveFunc(dir, stand);
        }
    }

    public void BtnAtk_OnClick() {
        if(btnAtkOnClick != null){
            btnAtkOnClick();
        }
    }
    /// <summary>
    /// Held-state flags set by the touch handlers; while one is true, Update calls the matching
    /// click handler every frame.
    /// </summary>
    public bool onAttack;
    public bool onMine;
    public void BtnAtk_Touch(bool touchDown) {
        this.onAttack = touchDown;
    }
    public void BtnBlock_Touch(bool touchDown) {
        if (btnBlockTouch != null)
        {
            btnBlockTouch(touchDown);
        }
    }
    public void BtnJump_OnClick() {
        if (btnJumpOnClick != null)
        {
            btnJumpOnClick();
        }
    }
    public void BtnMine_Touch(bool touchDown) {
        this.onMine = touchDown;
    }
    public void BtnMine_OnClick() {
        if (btnMineOnClick != null)
        {
            btnMineOnClick();
        }
    }
    public void BtnSummon_OnClick() {
        if (btnSummonOnClick != null) {
            btnSummonOnClick();
        }
    }
    public void BtnShot_OnClick() {
        if (btnShotOnClick != null)
        {
            btnShotOnClick();
        }
    }
    public void BtnShutdown_OnClick() {
        if (btnShutdownOnClick != null) {
            btnShutdownOnClick();
        }
    }
    public void BtnThrowSpear_OnClick() {
        if (btnThrowSpearOnClick != null) {
            btnThrowSpearOnClick();
        }
    }
    public void CloseUserInterface() {
        // The unit is read before userControlUnit is cleared, so it can still close its own side
        // at the end.
        var aunit = GBattle.instance.userControlUnit;
        this.gameObject.SetActive(false);
        onUpdateInterface = null;
        btnAtkOnClick = null;
        btnMineOnClick = null;
        btnJumpOnClick = null;
        btnBlockTouch = null;
        btnShotOnClick = null;
        btnSummonOnClick = null;
        btnShutdownOnClick = null;
        GBattle.instance.userControlUnit = null;
        // Restores the map dragging that InitUserInterface turned off, and clears both hold flags
        // so no held action keeps repeating.
        MapPinch.允许拖动 = true;
        onAttack = false;
        onMine = false;
        if (aunit != null) {
            aunit.CloseUserInterface();
        }
    }
    public Action onUpdateInterface;
    public void Update() {
        if (onUpdateInterface != null) {
            onUpdateInterface();
        }
        // The camera follows the controlled unit on x only, clamped to sceneWidth minus 3 on
        // either side, and closes 10% of the gap per frame. With sceneWidth 20, a unit at x 19
        // gives a target of 17.
        Vector3 cp = Camera.main.transform.position;
        cp.x = GBattle.instance.userControlUnit.transform.position.x;
        cp.x = Mathf.Clamp(cp.x, -GBattle.instance.gd.sceneWidth+3, GBattle.instance.gd.sceneWidth-3);
        Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cp, 0.1f);
        if (onAttack) {
            this.BtnAtk_OnClick();
        }
        if (onMine) {
            this.BtnMine_OnClick();
        }
    }

}
