/*
 * Base for screens: Show activates the object, and CloseUI destroys it, so a closed screen's
 * instance is gone.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{

    public virtual void Show()
    {
        this.gameObject.SetActive(true);
    }

    public virtual void CloseUI()
    {
        Destroy(this.gameObject);
    }
}
