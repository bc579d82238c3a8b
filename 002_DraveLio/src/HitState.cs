/*
 * HitParameter carries a hit duration and a flag that replays the hit animation at once; HitState
 * is the hit reaction state built on the knock-back state, and it can also be driven by a
 * PullParameter. SetParameter picks the mode: a pull stores its target point at the actor's height
 * and a direction and resets the timer, while a hit stores a duration. OnUpdate then either moves
 * the actor along the pull each frame until it arrives, its time runs out or StopMove ends it, or
 * waits out the hit duration. On finishing it switches to walk or wait depending on current speed.
 */
using UnityEngine;


public struct HitParameter : IFSMParameter
{
    public float time;
    public bool notBlend;

    /// <summary>
    /// playForce is stored as notBlend and defaults to false.
    /// </summary>
    public HitParameter(float duration, bool playForce = false)
    {
        time = duration;
        notBlend = playForce;
    }

    public void clear()
    {
        time = 0f;
        notBlend = false;
    }
}


public class HitState : KnockBackState
{
    PullParameter? pullParam = null;
    HitParameter? hitParam = null;

    private Vector3 cachedPosition;

    public HitState(Actor _actor, StateManager[] _curStateManager, int actionCode)
        : base(_actor, _curStateManager, actionCode)
    {
        defaultAnimName = "hit";
        // The plain "hit" name may be replaced by an actor-specific override.
        defaultAnimName = SetOverrideAnim(actor.animationCtrl, defaultAnimName);
    }

    public override void OnEnter(int _atkCode)
    {
        _OnEnter(_atkCode, defaultAnimName);

        base.OnEnter(_atkCode);

        // Cleared after base.OnEnter, so a pull or hit parameter must be given through
        // SetParameter after entering; one set earlier is dropped.
        pullParam = null;
        hitParam = null;
    }

    public override void OnExit()
    {
        base.OnExit();

        // Only a pull sets isCurDrag, so only then is it cleared here.
        if (pullParam != null)
        {
            actor.parent.isCurDrag = false;
        }
    }

    public override void OnUpdate()
    {
        _OnUpdate();

        base.OnUpdate();

        if (done == true)
            return;

        if (pullParam != null)
        {
            // Target keeps the pull's x and z but the actor's current height, so the distance test
            // below is horizontal only.
            cachedPosition.x = pullParam.Value.position.x;
            cachedPosition.y = actor.parent.position.y;
            cachedPosition.z = pullParam.Value.position.z;

            // 1 조금 당기고 있다가 서버가 위치 업뎃
            //   내 그 위치로 가고 해당 상태가 풀림

            if (Vector3.Distance(actor.parent.position, cachedPosition) < 0.1f) // 서버측이 먼저 도달
            {
                // Arriving within 0.1 units ends the pull.
                done = true;
                actor.parent.isCurDrag = false;

                // A follow-up action is chosen only while this state is still the actor's current
                // one.
                if (actor.curFSM is HitState)
                {
                    if (actor.currSpeed > 0f)
                        actor.PlayAction(Parameter.walk);
                    else
                        actor.PlayAction(Parameter.wait);
                }
                return;
            }
            else
            {
                // 목적지에 도달하지 못하고 타이머가 끝난경우
                if (elapsedTime >= pullParam.Value.time)
                {
                    // Pull time ran out before arrival.
                    done = true;
                    actor.parent.isCurDrag = false;

                    if (actor.curFSM is HitState)
                    {
                        if (actor.currSpeed > 0f)
                            actor.PlayAction(Parameter.walk);
                        else
                            actor.PlayAction(Parameter.wait);
                    }
                    return;
                }
                else // 직선으로 밀기 시작
                {
                    actor.parent.isCurDrag = true;

                    float distance = (cachedPosition - actor.parent.position).magnitude;
                    // Step is the direction scaled by -speed and by min(time left, deltaTime):
                    // speed -5, deltaTime 0.02 and 1 s left move 0.1 toward the point; with 0.01 s
                    // left the step shrinks to 0.05.
                    Vector3 newPos = actor.parent.position + direction.normalized * (-pullParam.Value.speed) * System.Math.Min(pullParam.Value.time - elapsedTime, TimerManager.deltaTime);
                    // When the remaining distance is no more than the step, the actor snaps onto
                    // the target instead of overshooting: distance 0.08 with step 0.1 snaps.
                    if (distance <= System.Math.Abs((-pullParam.Value.speed) * System.Math.Min(pullParam.Value.time - elapsedTime, TimerManager.deltaTime)))//if after move didn't reach to destination then (distance will be negative)
                        newPos = cachedPosition;//set destination to newPos, didn't use destination to keep this vector variable used to draw gizmos

                    // With collision on, the move is applied only where the map bitmap reads true;
                    // otherwise the actor stays put but the timer still runs.
                    if (!pullParam.Value.collision || MainSystem.level.map.Bitmap.GetValue(newPos) == true)
                    {
                        // 다시 방향 계산, 이동
                        UpdatePullPosition(newPos);
                    }
                    elapsedTime += TimerManager.deltaTime;
                }
            }
        }
        else if (hitParam != null && hitParam.Value.time != 0.0f)
        {
            // A zero duration skips this timer and leaves the end of the animation to decide.
            if (elapsedTime >= hitParam.Value.time)
            {
                done = true;
                actor.parent.isCurDrag = false;

                if (actor.curFSM is HitState)
                {
                    if (actor.currSpeed > 0f)
                        actor.PlayAction(Parameter.walk);
                    else
                        actor.PlayAction(Parameter.wait);
                }
                return;
            }

            elapsedTime += TimerManager.deltaTime;
        }

        // With no push, pull or timed hit, or once done, the state leaves for walk or wait as soon
        // as the hit animation has finished.
        if (  ( pushParam == null && pullParam == null && (hitParam == null || hitParam.Value.time == 0.0f ) ) || done == true )
        {
            if (IsPlayingAnimation() == false)
            {
                if (actor.currSpeed > 0f)
                    actor.PlayAction(Parameter.walk);
                else
                    actor.PlayAction(Parameter.wait);
            }
        }
    }

    public override void StopMove()
    {
        base.StopMove();

        // StopMove ends a pull early; a timed hit keeps running.
        if (pullParam == null)
            return;

        done = true;
        actor.parent.isCurDrag = false;

        if (actor.curFSM is HitState)
        {
            if (actor.currSpeed > 0f)
                actor.PlayAction(Parameter.walk);
            else
                actor.PlayAction(Parameter.wait);
        }
    }

    private void UpdatePullPosition(Vector3 newPos)
    {
        actor.parent.SetPositionByClient(newPos);
    }

    public override void SetParameter(IFSMParameter param)
    {
        base.SetParameter(param);

        if (param is PullParameter)
        {
            // A pull replaces any hit timer and restarts timing; direction is fixed here from the
            // actor's position at this moment and is not refreshed in later frames.
            pullParam = (PullParameter)param;
            hitParam = null;

            done = false;
            elapsedTime = 0f;

            // Calculate direction
            cachedPosition.x = pullParam.Value.position.x;
            cachedPosition.y = actor.parent.position.y;
            cachedPosition.z = pullParam.Value.position.z;

            direction = cachedPosition - actor.parent.position;
        }
        else if (param is HitParameter)
        {
            hitParam = (HitParameter)param;
            pullParam = null;

            // With notBlend set, the hit animation is started again right away at the current
            // speed scale.
            if (hitParam.Value.notBlend == true)
                PlayAnimation("hit", aniSpeedScale, 0f);
        }
        else
        {
            // Any other parameter clears both modes, leaving only the base state's handling.
            pullParam = null;
            hitParam = null;
        }
    }

    public override void OnDrawGizmos()
    {
        if (pullParam != null)
        {
            Gizmos.color = Color.yellow;

            // Recomputes the flattened pull point and draws a yellow box resting on it, then
            // restores white.
            cachedPosition.x = pullParam.Value.position.x;
            cachedPosition.y = actor.parent.position.y;
            cachedPosition.z = pullParam.Value.position.z;

            Gizmos.DrawWireCube(cachedPosition + new Vector3(0, gizmosBox.y * 0.5f, 0), gizmosBox);
            Gizmos.color = Color.white;
        }
    }
}
