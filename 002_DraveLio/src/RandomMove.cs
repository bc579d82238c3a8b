/*
 * Makes an object wander randomly around its starting position while spinning about world Y, then
 * after three seconds fly toward WarpPosition. Start seeds the first target and spin duration and
 * launches the Warp coroutine. Update either moves to the warp point or runs the wander and spin
 * steps.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

public class RandomMove : MonoBehaviour {
    private Vector3 startPos = Vector3.zero;

    #region Move
    [Header("Move")]
    public Vector3 RandomMoveRange = Vector3.zero;
    public float MoveSpeed = 30f;

    private Vector3 newPos = Vector3.zero;
    private float distance = 0;
    #endregion

    #region Rotate Y
    [Header("Rotate")]
    public Vector2 RotYTimeRnage = new Vector2(1f, 3f);
    public float RotYSpeed = 15f;
    int RotAxis = 1;
    #endregion

    private float RotYTime = 0;

    [Header("Warp")]
    public ParticleSystem WarpEffect;
    public ParticleSystem StartEffect;

    public Transform WarpPosition;

    public float WarpMoveSpeed = 100f;

    private bool isWarp = false;

    // Use this for initialization
    void Start () {
        startPos = transform.position;
        newPos = startPos + GetRandomPos();

        RotYTime = GetRotYTime();

        SWCoroutineManager.StartSWCoroutine(this, Warp(3.0f), null);
    }

    void Update() {
        if (isWarp && WarpPosition != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, WarpPosition.position, TimerManager.deltaTime * WarpMoveSpeed);
            return;
        }

        // Move
        distance = Vector3.Distance(transform.position, newPos);
        // New targets are picked around startPos, not the current position, so the wander stays
        // within RandomMoveRange of the start.
        if (distance < 0.1f)
            newPos = startPos + GetRandomPos();
        else
        {
            // The Lerp factor is deltaTime times MoveSpeed, e.g. 0.0167 × 30 ≈ 0.5 at 60 fps, so
            // half the remaining gap closes each frame.
            transform.position = Vector3.Lerp(transform.position, newPos, TimerManager.deltaTime * MoveSpeed);
        }

        // Rotate
        if (RotYTime < 0f)
        {
            RotYTime = GetRotYTime();
            RotAxis *= -1;
            return;
        }

        // Spin speed scales with the remaining RotYTime and so slows toward zero: with 2 s left
        // and RotYSpeed 15 it turns 30 degrees per second.
        transform.Rotate(0, TimerManager.deltaTime * RotYSpeed * RotAxis * RotYTime, 0, Space.World);

        RotYTime -= TimerManager.deltaTime;
    }

    private Vector3 GetRandomPos()
    {
        return new Vector3(Random.Range(-RandomMoveRange.x, RandomMoveRange.x), Random.Range(-RandomMoveRange.y, RandomMoveRange.y), Random.Range(-RandomMoveRange.z, RandomMoveRange.z));
    }
    private float GetRotYTime()
    {
        return Random.Range(RotYTimeRnage.x, RotYTimeRnage.y);
    }

    // 워프
    IEnumerator Warp(float time)
    {
        if (isWarp == false)
        {
            yield return SWCoroutineManager.WaitSWCoroutine(this, time);

            // If WarpPosition is null, Update keeps wandering even after this flag is set.
            isWarp = true;

            if (StartEffect)
            {
                if (StartEffect.isPlaying)
                    StartEffect.Stop();
            }

            if (WarpEffect)
            {
                if (WarpEffect.isPlaying == false)
                    WarpEffect.Play();
            } 
        }
    }
}
