/*
 * Moves a hand marker with a position tween. Show places the Renderer at a start point and either
 * holds it there or tweens it to a target. PlayAnimation tweens from this object's current
 * position. Hide deactivates the object and stops the tween. The active flag is set by Show and
 * cleared by Hide; PlayAnimation leaves it unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class HandOrderer : MonoBehaviour
{
    [SerializeField] List<Transform> Positions;
    [SerializeField] TweenPosition tween;
    [SerializeField] Transform Renderer;

    public bool active;

    public void PlayAnimation(Vector3 to)
    {
        gameObject.SetActive(true);

        tween.from = transform.position;
        tween.to = to;

        tween.ResetToBeginning();
        tween.enabled = true;
    }

    public void Show(Vector3 from)
    {
        active = true;
        gameObject.SetActive(true);
        Renderer.position = from;

        tween.from = from;
        // Setting from and to to the same point and disabling the tween keeps the marker still at
        // from.
        tween.to = from;

        tween.ResetToBeginning();
        tween.enabled = false;
    }

    public void Show(Vector3 from, Vector3 to)
    {
        active = true;
        gameObject.SetActive(true);
        Renderer.position = from;

        tween.from = from;
        tween.to = to;

        tween.ResetToBeginning();
        tween.enabled = true;
    }

    public void Hide()
    {
        active = false;
        gameObject.SetActive(false);
        tween.ResetToBeginning();
        tween.enabled = false;
    }
}
