using UnityEngine;

public class TutorialDialog : MonoBehaviour {
    public UISprite backgroundSprite;
    public UISprite faceSprite;
    public UILabel noticeLablel;
    public Transform background;

    public void ShowDialog(string faceIconName, string noticeMessage)
    {
        // Tweens restart from their beginning so each opening replays the animation even if the
        // dialog is already active.
        var tweeners = gameObject.GetComponentsInChildren<UITweener>();
        foreach (var tweener in tweeners)
        {
            tweener.ResetToBeginning();
        }
        faceSprite.spriteName = faceIconName;
        noticeLablel.text = noticeMessage;
        gameObject.SetActive(true);
    }

    public void HideDialog()
    {
        gameObject.SetActive(false);
    }

   
}
