/*
 * Shows a cost label that follows a world target and plays its child UITweener animations. Awake
 * hooks the follower's visibility callback. init then sets the target, both cameras, the height
 * and the "- N" text, and restarts the tweens. Later visible reports replay the tweens through
 * OnVisibleChange, and HideEffect restarts them too.
 */
using UnityEngine;

public class HUDEffect : MonoBehaviour
{
    /*
     * Inspecter
     */
    [SerializeField]
    private UIFollowTarget follow;

    [SerializeField]
    private UILabel cost;

    /*
     * Class
     */
    private bool isCallVisible = false;

    private void Awake()
    {
        // With no follower, no callback is set, so the tweens run only from init or HideEffect.
        if (follow)
        {
            follow.onVisibleChanged = OnVisibleChange;
        }
    }


    private void OnVisibleChange(bool visible)
    {
        if( !visible )
        {
            return ;
        }

        // The first visible call is skipped so the tweens started by init are not reset; later
        // ones rewind and replay them.
        if (isCallVisible)
        {
            var effects = transform.GetComponentsInChildren<UITweener>();
            for (int i = 0; i < effects.Length; ++i)
            {
                effects[i].enabled = true;
                effects[i].ResetToBeginning();
                effects[i].PlayForward();
            }
        }

        isCallVisible = true;
    }

    public void init(Transform target, float height, int _cost)
    {
        follow.target = target;
        follow.gameCamera = Camera.main;
        follow.uiCamera = MainSystem.ui.camera.cachedCamera;
        follow.height = height;

        // A cost of 3 shows as "- 3".
        cost.text = string.Format("- {0}", _cost);

        TweenReset();
    }

    void ShowEffect()
    {

        
    }

    public void HideEffect()
    {
        

        TweenReset();
        
    }

    void TweenReset()
    {
        // Each tween is enabled first so a disabled one can run again, then rewound and played
        // forward.
        var effects = transform.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < effects.Length; ++i)
        {
            effects[i].enabled = true;
            effects[i].ResetToBeginning();
            effects[i].PlayForward();
        }
    }
}
