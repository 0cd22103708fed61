// Stand-in for the Google+ plugin's button object, which is not rebuilt here: its buttons only log.
using UnityEngine;

public class PlusButtonsAPIExample : MonoBehaviour
{
    public static PlusButtonsAPIExample mee;

    void Awake()
    {
        mee = this;
    }

    public void CreatePlusButtons()
    {
        Debug.Log("Google+ buttons created");
    }

    public void HideButtons()
    {
        Debug.Log("Google+ buttons hidden");
    }
}
