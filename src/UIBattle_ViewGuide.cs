/*
 * Tutorial overlay for story mode. Start attaches GuideScene1 or GuideScene2 for story scenes 1
 * and 2; otherwise it disables itself, so Update never runs. It offers helpers for a dialog box, a
 * pointing arrow that eases toward a target, and pausing or resuming time. BtnPassGuide ends the
 * guide and hides the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattle_ViewGuide : MonoBehaviour
{
    public Text txtDialog;
    public GameObject arrow;
    public GameObject table;
    public GameObject guideMoveScreen;

    Guide curGuide;
    


    // Start is called before the first frame update
    void Start()
    {

        if(GBattle.instance.mode != MainData.GMode.故事)
        {
            this.enabled = false;
            return;
        }
        if(MainData.role.story.curSceneId != 1 && MainData.role.story.curSceneId != 2)
        {
            this.enabled = false;
            return;
        }
        switch (MainData.role.story.curSceneId)
        {
            case 1:
                this.curGuide = this.gameObject.AddComponent<GuideScene1>();
                break;
            case 2:
                this.curGuide = this.gameObject.AddComponent<GuideScene2>();
                break;
        }
        
    }
    public void BtnPassGuide() {
        // curGuide is set only for scenes 1 and 2, the only cases in which this component stays
        // enabled.
        curGuide.PassGuide();
        this.enabled = false;
        this.gameObject.SetActive(false);
        SDKInterface.BattleGuide_ADPage();
    }
    public void ShowDialog(string txt){
        table.SetActive(true);
        txtDialog.text = txt;
    }
    public void HideDialog() {
        table.SetActive(false);
    }

    Transform arrowTarget;
    public void LockTargetShowArrow(GameObject btn){
        arrowTarget = btn.transform;
        arrow.transform.position = btn.transform.position;
        arrow.SetActive(true);
    }
    public void HideArrow(){
        arrow.SetActive(false);
        arrowTarget = null;
    }

    public void PauseGame() {
        Time.timeScale = 0;
    }
    public void ResumeGame() {
        Time.timeScale = 1;
    }
    // Update is called once per frame
    void Update()
    {
        if (arrow.activeSelf && arrowTarget != null)
        {
            // The arrow closes 10% of its distance to the target per frame, and its rotation
            // follows the quadrant of its local position. x < 0 and y > 0 gives 45, x >= 0 and y >
            // 0 gives -45, x < 0 and y <= 0 gives -225, and the rest give 225; local (-50, 30)
            // gives 45.
            arrow.transform.position = Vector3.Lerp(arrow.transform.position, arrowTarget.position,0.1f);
            Vector3 v3 = arrow.transform.localPosition;
            if(v3.x < 0 && v3.y > 0){
                arrow.transform.rotation = Quaternion.Euler(0, 0, 45);
            }else if(v3.x >= 0 && v3.y > 0){
                arrow.transform.rotation = Quaternion.Euler(0, 0, -45);
            }else if(v3.x < 0 && v3.y <= 0){
                arrow.transform.rotation = Quaternion.Euler(0, 0, -225);
            }else{
                arrow.transform.rotation = Quaternion.Euler(0, 0, 225);
            }
        }
    }
}
