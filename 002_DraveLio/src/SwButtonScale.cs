using UnityEngine;

/// <summary>
/// Scales a button down while it is pressed and back when released. Disable it to keep a button
/// from reacting.
/// </summary>
public class SwButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 pressed = new Vector3(0.95f, 0.95f, 0.95f);
    public float duration = 0.1f;

    private Vector3 normal;
    private bool started;

    void Start()
    {
        if (tweenTarget == null)
            tweenTarget = transform;
        normal = tweenTarget.localScale;
        started = true;
    }

    void OnDisable()
    {
        if (started && tweenTarget != null)
            tweenTarget.localScale = normal;
    }

    void OnPress(bool isPressed)
    {
        if (enabled && started)
            TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(normal, pressed) : normal);
    }
}
