/*
 * Loss panel whose buttons forward to its owner UIMatch; UpdateView must set owner first.
 */
using UnityEngine;

public class UIMatch_FailView : MonoBehaviour
{
    UIMatch owner;

    public void UpdateView(UIMatch owner)
    {
        this.owner = owner;
    }

    public void DeleteData()
    {
        owner.DeleteDataOK();
    }

    public void ContinueGame()
    {
        owner.RMBForContinue();
    }
}
