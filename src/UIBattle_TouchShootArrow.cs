/*
 * Turns a drag on this element into an aim. Press records a start point in local coordinates. Each
 * drag frame stretches and rotates imgLine from that point and reports angle and distance to
 * UIBattle_UserInterface.OnShoot with isShoot false. Release hides the line and reports once with
 * isShoot true.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_TouchShootArrow : MonoBehaviour{

    public Image imgLine;

    Vector2 downPos;
    Vector2 movePos;
    Vector2 lineSize = Vector2.one;
    
    /// <summary>
    /// Looked up lazily in every handler, since any of them may be the first to run.
    /// </summary>
    UIBattle_UserInterface ui;
    public void OnMouseDown(){
        if (ui == null) {
            ui = GetComponentInParent<UIBattle_UserInterface>();
        }
        downPos = this.GetMousePos();
        movePos = downPos;
        imgLine.transform.localPosition = downPos;
        lineSize.x = 0;
        lineSize.y = 10;
        imgLine.rectTransform.sizeDelta = lineSize;
        imgLine.gameObject.SetActive(true);
    }
    public void OnMouseDrag() {
        if (ui == null) {
            ui = GetComponentInParent<UIBattle_UserInterface>();
        }
        movePos = this.GetMousePos();
        lineSize.x = Vector2.Distance(downPos, movePos);
        imgLine.rectTransform.sizeDelta = lineSize;
        // Vector2.Angle is unsigned, 0 to 180. Below the start point it is mirrored to 360 -
        // angle, so a drag straight down gives 270.
        var angle = Vector2.Angle(Vector2.right, movePos - downPos);
        if (movePos.y < downPos.y)
        {
            angle = 360 - angle;
        }
        imgLine.rectTransform.localRotation = Quaternion.Euler(0, 0, angle);
        float distance = Vector2.Distance(movePos, downPos);
        ui.OnShoot(angle, distance,false);
    }
    public void OnMouseUp() {
        if (ui == null) {
            ui = GetComponentInParent<UIBattle_UserInterface>();
        }
        imgLine.gameObject.SetActive(false);
        // Uses the last dragged point, so a release without any drag reports distance 0.
        var angle = Vector2.Angle(Vector2.right, movePos - downPos);
        if (movePos.y < downPos.y){
            angle = 360 - angle;
        }
        float distance = Vector2.Distance(movePos, downPos);
        ui.OnShoot(angle, distance,true);
    }
    public Vector2 GetMousePos() {
        Vector2 pos;
        RectTransform pTransform = this.transform as RectTransform;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(pTransform, Input.mousePosition, Camera.main, out pos);
        return pos;
    }
}
