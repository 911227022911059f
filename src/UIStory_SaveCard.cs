/*
 * One save-slot card. It shows either a new-game button or the load view with a background chosen
 * by progress, and forwards start and new game to the parent UIStory.
 */
using WB01.GD;
using UnityEngine;
using UnityEngine.UI;

public class UIStory_SaveCard : MonoBehaviour
{
    public int slotIdx;

    public GameObject btnNewGame;
    public GameObject loadGameView;

    public Image imgBG;

    public Sprite[] bgs;

    public Text txtGameTime;
    public Text txtGameTitle;


    private void Start()
    {
        UpdateView();
    }

    public void UpdateView()
    {
        if (MainData.role.storySaves[slotIdx] == null) {
            btnNewGame.SetActive(true);
            loadGameView.SetActive(false);
        } else {
            btnNewGame.SetActive(false);
            loadGameView.SetActive(true);
            GD_Story story = MainData.role.storySaves[slotIdx];
            // Background by stage: 1–6 uses bgs[0], 7–12 uses bgs[1] and 13 or more uses bgs[2];
            // stage 7, for example, uses bgs[1].
            if (story.curSceneId > 12) {
                imgBG.sprite = bgs[2];
            } else if (story.curSceneId > 6) {
                imgBG.sprite = bgs[1];
            } else {
                imgBG.sprite = bgs[0];
            }
        }
    }

    public void DeleteSaveData()
    {
        // Clearing the slot, saving and refreshing switches the card back to the new-game button.
        MainData.role.storySaves[slotIdx] = null;
        MainData.SaveGame();
        UpdateView();
    }

    public void StartGame()
    {
        GetComponentInParent<UIStory>().Continue(slotIdx);
    }

    public void NewGame()
    {
        // A new game goes through the difficulty screen, which stores slotIdx as saveSlot for
        // NewStory.
        GetComponentInParent<UIStory>().ShowDiff(slotIdx);
    }

}
