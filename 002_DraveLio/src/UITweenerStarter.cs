using UnityEngine;

/// <summary>
/// Plays every tween on its object and children from the start, on demand.
/// </summary>
public class UITweenerStarter : MonoBehaviour
{
    private UITweener[] tweens;

    /// <summary>
    /// Finds the tweens and puts them at their start, stopped, so nothing plays before PlayTween.
    /// </summary>
    public void InitTweens()
    {
        tweens = GetComponentsInChildren<UITweener>(true);
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].ResetToBeginning();
            tweens[i].enabled = false;
        }
    }

    public void PlayTween()
    {
        if (tweens == null)
        {
            InitTweens();
        }
        for (int i = 0; i < tweens.Length; i++)
        {
            tweens[i].ResetToBeginning();
            tweens[i].PlayForward();
        }
    }
}
