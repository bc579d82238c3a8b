using UnityEngine;

public class TutorialDetailDialog : MonoBehaviour {
    public UILabel titleLabel;
    public UILabel contentLabel;

    public void ShowDialog(string title, string content)
    {
        // Tweens restart from their beginning so every opening replays the show animation,
        // including when already visible.
        var tweeners = gameObject.GetComponentsInChildren<UITweener>();
        foreach (var tweener in tweeners)
        {
            tweener.ResetToBeginning();
        }

        titleLabel.text = title;
        contentLabel.text = content;
        gameObject.SetActive(true);
    }

    public void HideDialog()
    {
        gameObject.SetActive(false);
    }
}
