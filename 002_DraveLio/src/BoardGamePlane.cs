/*
 * Moves and animates the plane marker between board stations. SetStartPosition records one station
 * as both current and previous, stores the finished callback and places the icon without effects.
 * Moving to a station in the same group only plays a rotation tween around this transform. Moving
 * to another group starts a coroutine that relocates the icon, optionally with scale tweens,
 * hyperspace effects and sounds, and then calls the stored callback. Rotation-only moves never
 * call that callback, so callers waiting on it must only rely on it for moves between groups.
 */
using System;
using System.Collections;
using UnityEngine;

public class BoardGamePlane : MonoBehaviour
{
    public delegate void FinishedAction();

    [SerializeField]
    private GameObject trailEffect;
    [SerializeField]
    private TweenRotation tweenRotation;
    [SerializeField]
    private TweenScale tweenScale;
    [SerializeField]
    private Transform planeIcon;
    [SerializeField]
    private UISprite planeSprite;
    private BoardGameStation curStation;
    private BoardGameStation prevStation;
    [SerializeField]
    private GameObject effHyperspace;
    private BoardGamePlane.FinishedAction OnFinished;
    [SerializeField]
    private AudioClip[] clipMovementList;
    [SerializeField]
    private AudioClip clipHyperspaceOut;
    /// <summary>
    /// Seconds each hyperspace effect is waited on; spawned effects are destroyed after 1.1 times
    /// this, so they outlive the wait.
    /// </summary>
    [SerializeField]
    private float effAreaEaseTime = 2f;

    public void SetStartPosition(BoardGameStation station, BoardGamePlane.FinishedAction _OnFinished)
    {
        this.curStation = station;
        this.prevStation = station;
        this.OnFinished = _OnFinished;
        // From and to are the same angle, so the rotation tween just snaps the plane to face the
        // station.
        Vector3 from = this.GetAngle(this.curStation.transform.position, false);
        Vector3 to = this.GetAngle(this.curStation.transform.position, false);
        // Without effects, MoveToAsync sets the position and calls OnFinished before its first
        // yield, so the callback already fires during this setup call.
        this.MoveTo(this.curStation.transform.localPosition, this.curStation.transform.localPosition, false, false, false);
        this.Rotation(from, to, false);
    }

    public void PlayMovementSount(int count)
    {
        // count is 1-based. With four clips, count 2 plays element 1, and any count of 4 or more
        // plays the last element, 3.
        if (count < this.clipMovementList.Length)
        {
            AudioManager.PlaySFX2D(this.clipMovementList[count - 1], AudioLoopType.NonLoop);
            return;
        }
        AudioManager.PlaySFX2D(this.clipMovementList[this.clipMovementList.Length - 1], AudioLoopType.NonLoop);
    }

    public void MoveTo(BoardGameStation nextStation, bool isShowEffect)
    {
        // Moving to the current station changes nothing, and the previous station stays as it was.
        if (nextStation == this.curStation)
        {
            return;
        }
        this.prevStation = this.curStation;
        this.curStation = nextStation;
        // Within one group the icon does not move; the plane only turns to face the next station,
        // using the reverse angle when the index decreases.
        if (this.prevStation.StationGroup == this.curStation.StationGroup)
        {
            bool isReverse = this.prevStation.Index > this.curStation.Index;
            Vector3 from = this.GetAngle(this.prevStation.transform.position, false);
            Vector3 to2 = this.GetAngle(this.curStation.transform.position, isReverse);
            this.Rotation(from, to2, isShowEffect);
            return;
        }
        Vector3 localPosition = this.prevStation.transform.localPosition;
        Vector3 localPosition2 = this.curStation.transform.localPosition;
        // Between groups the icon jumps positions, and MoveToAsync is told whether the start or
        // the target lies in the destination group.
        this.MoveTo(localPosition, localPosition2, isShowEffect, this.prevStation.IsDestinaion, this.curStation.IsDestinaion);
    }

    /// <summary>
    /// Returns a z rotation that turns local down toward position. Acos of the dot product with
    /// down gives 0 to 180 degrees, and the sign of the cross product's z picks the side. The
    /// normal result lies in 0 to 360, and the reverse result is the same heading minus 360, so the
    /// tween turns the other way. For example, a station straight to the right gives 90, or -270
    /// when reversed.
    /// </summary>
    private Vector3 GetAngle(Vector3 position, bool isReverse = false)
    {
        Vector3 vector = Vector3.zero;
        Vector3 lhs = Vector3.down;
        Vector3 vector2 = position - base.transform.position;
        vector2.Normalize();
        // 57.29578 is 180 divided by pi, converting radians to degrees.
        float num = Mathf.Acos(Vector3.Dot(lhs, vector2)) * 57.29578f;
        Vector3 vector3 = Vector3.Cross(vector2, lhs);
        if (isReverse)
        {
            if (vector3.z < 0f)
            {
                num = 360f - num;
            }
            num *= -1f;
        }
        else
        {
            if (vector3.z < 0f)
            {
                num = 360f - num;
            }
            num = 360f - num;
        }
        vector.z = num;
        return vector;
    }

    private void Rotation(Vector3 from, Vector3 to, bool isShowEffect)
    {
        this.tweenRotation.from = from;
        this.tweenRotation.to = to;
        this.tweenRotation.ResetToBeginning();
        this.tweenRotation.enabled = true;
        // The trail effect is parented to the icon and is not destroyed here.
        if (isShowEffect)
        {
            GameObject gameObject = ResourceManager.Instantiate(this.trailEffect);
            gameObject.transform.parent = this.planeIcon;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
        }
    }

    private void MoveTo(Vector3 from, Vector3 to, bool isShowEffect, bool fromDestination, bool goDestination)
    {
        // The icon starts at from; MoveToAsync places it at to either at once or after the
        // effects.
        this.planeIcon.SetLocalPosition(from.x, from.y, from.z);
        base.StartCoroutine(this.MoveToAsync(to, isShowEffect, fromDestination, goDestination));
    }

    private IEnumerator MoveToAsync(Vector3 to, bool isShowEffect, bool fromDestination, bool goDestination)
    {
        if (isShowEffect)
        {
            BoardGameEvent boardgame = MainSystem.ui.current as BoardGameEvent;
            // This branch is checked before fromDestination, so a move between two destination
            // stations takes it. The icon is only shrunk here and is not moved to the target.
            if (goDestination)
            {
                if (boardgame != null)
                {
                    yield return base.StartCoroutine(boardgame.PlayHyperspaceIn());
                }
                this.tweenScale.from = Vector3.one;
                this.tweenScale.to = Vector3.zero;
                this.tweenScale.ResetToBeginning();
                this.tweenScale.enabled = true;
            }
            else if (fromDestination)
            {
                // Leaving the destination: the hyperspace effect plays at the new station, and
                // after the wait the icon is placed there and grown back to full scale.
                GameObject hyperspace = ResourceManager.Instantiate(this.effHyperspace, this.curStation.transform);
                hyperspace.transform.localPosition = Vector3.zero;
                hyperspace.transform.localScale = Vector3.one;
                AudioManager.PlaySFX2D(this.clipHyperspaceOut, AudioLoopType.NonLoop);
                UnityEngine.Object.Destroy(hyperspace, this.effAreaEaseTime * 1.1f);
                yield return new WaitForSeconds(this.effAreaEaseTime);
                this.planeIcon.SetLocalPosition(to.x, to.y, to.z);
                this.tweenScale.from = Vector3.zero;
                this.tweenScale.to = Vector3.one;
                this.tweenScale.ResetToBeginning();
                this.tweenScale.enabled = true;
            }
            else
            {
                // A move between ordinary groups: the scene plays hyperspace in, the icon shrinks,
                // the scene plays hyperspace out, then the effect plays at the new station and the
                // icon is placed and grown back.
                if (boardgame != null)
                {
                    yield return base.StartCoroutine(boardgame.PlayHyperspaceIn());
                }
                yield return new WaitForSeconds(this.effAreaEaseTime);
                this.tweenScale.from = Vector3.one;
                this.tweenScale.to = Vector3.zero;
                this.tweenScale.ResetToBeginning();
                this.tweenScale.enabled = true;
                yield return new WaitForSeconds(0.2f);
                if (boardgame != null)
                {
                    yield return base.StartCoroutine(boardgame.PlayHyperspaceOut());
                }
                GameObject hyperspace = ResourceManager.Instantiate(this.effHyperspace, this.curStation.transform);
                hyperspace.transform.localPosition = Vector3.zero;
                hyperspace.transform.localScale = Vector3.one;
                AudioManager.PlaySFX2D(this.clipHyperspaceOut, AudioLoopType.NonLoop);
                UnityEngine.Object.Destroy(hyperspace, this.effAreaEaseTime * 1.1f);
                yield return new WaitForSeconds(this.effAreaEaseTime);
                this.planeIcon.SetLocalPosition(to.x, to.y, to.z);
                this.tweenScale.from = Vector3.zero;
                this.tweenScale.to = Vector3.one;
                this.tweenScale.ResetToBeginning();
                this.tweenScale.enabled = true;
                // Afterwards the scene's second warp station fades its warp visuals back through
                // the tweened path of SetWarpState.
                boardgame.WarpStation2.SetWarpState(false, true);
            }
        }
        else
        {
            this.planeIcon.SetLocalPosition(to.x, to.y, to.z);
        }
        // OnFinished runs at the end of every path, after all waits of the chosen branch.
        if (this.OnFinished != null)
        {
            this.OnFinished();
        }
        yield return null;
        yield break;
    }

    public void SetSprite()
    {
        Util.SetSpriteName(this.planeSprite, MainSystem.user.GameEvent.BoardGame.RESOURCE_PLANE_ICON);
    }
}
