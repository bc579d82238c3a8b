using UnityEngine;

/// <summary>
/// Plays the UIPlayTweens on its object forward whenever the object is enabled; with
/// IsResetPlay the tweens start over from the beginning each time.
/// </summary>
public class UIPlayTweenEnable : MonoBehaviour
{
    public bool IsResetPlay;

    void OnEnable()
    {
        foreach (UIPlayTween playTween in GetComponents<UIPlayTween>())
        {
            playTween.resetOnPlay = IsResetPlay;
            playTween.Play(true);
        }
    }
}
