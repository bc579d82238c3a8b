/*
 * Moves an actor toward a focus point over a set time while it is in the knock-back state.
 * SetParameter accepts a PushParameter, flattens the focus to the actor's height and caches the
 * direction, speed and start position; any other parameter type leaves the state idle. OnUpdate
 * moves the actor linearly when there is no curve, or along the curve from the start position
 * otherwise, and marks the actor as dragged. When the time runs out or StopMove is called, the
 * drag flag is cleared and, if this is still the current state, the actor switches to stun, walk
 * or wait.
 */
using UnityEngine;

//밀림상태
public class KnockBackState : FSMManager
{
    /// <summary>
    /// Null means no push has been given; OnEnter resets it to null.
    /// </summary>
    protected PushParameter? pushParam = null;

    protected float elapsedTime;
    protected bool done;
    protected Vector3 direction;
    protected float cachedSpeed;

	private Vector3 cachedPosition;

    private Vector3 cachedFocus;
    protected KnockBackState(Actor _actor, StateManager[] _curStateManager, int actionCode)
        : base(_actor, _curStateManager, actionCode)
    {
    }

    public override void OnEnter(int _atkCode)
    {
        pushParam = null;
        elapsedTime = 0.0f;
        done = false;
        direction = Vector3.zero;
        // The speed defaults to 1 until SetParameter computes it.
        cachedSpeed = 1.0f;

        cachedPosition = actor.parent.position;
    }

    public override void OnExit()
    {
        base.OnExit();
        // The drag flag is cleared only when a push was set.
        if (pushParam != null)
        {
            actor.parent.isCurDrag = false;
        }
    }

    public override void OnUpdate()
    {
        if (done || pushParam == null)
            return;

        // The time check comes before any movement, so the finishing frame moves nothing.
        if (elapsedTime >= pushParam.Value.time)
        {
            done = true;
            actor.parent.isCurDrag = false;

            //EX131 난입모드 대쉬얼음블럭 조합게임 마주욥 대쉬 종료 후 ai동작
            if (actor.curFSM is KnockBackState)
            {
                // 스턴 상태 게임에 적용된경우 스턴 상태에서 동작 하도록
                if (actor.parent.abilityContainer.ContainsKey((int)AbilityType.Stun) == true)
                {
                    actor.PlayAction(Parameter.stun);
                }
                else
                {
                    if (actor.currSpeed > 0.0f)
                    {
                        actor.PlayAction(Parameter.walk);
                    }
                    else
                    {
                        actor.PlayAction(Parameter.wait);
                    }
                }
            }

            return;
        }
        else
        {
            actor.parent.isCurDrag = true;

            Vector3 updatedPos = actor.parent.position;

            if (pushParam.Value.curve == null)
            {
                // The linear step is capped by the time left. With time 0.5, 0.45 elapsed and a
                // delta of 0.1, the actor moves only 0.05 × speed.
                updatedPos = actor.parent.position + direction.normalized * cachedSpeed * Mathf.Min(pushParam.Value.time - elapsedTime, TimerManager.deltaTime);
            }
            else
            {
                // The curve value is the fraction of the full direction from the start point, so a
                // value of 0.8 at the midpoint places the actor 80% of the way to the focus.
                float ratio = elapsedTime / pushParam.Value.time;
                updatedPos = cachedPosition + direction * pushParam.Value.curve.Evaluate(ratio);
            }
            
            // 밀림에 대한 조예의
			if (pushParam.Value.collision == false || MainSystem.level.map.Bitmap.GetValue(updatedPos))
            {
                UpdatePushPosition(updatedPos);
            }
            
            elapsedTime += TimerManager.deltaTime;
        }
    }

    private void UpdatePushPosition(Vector3 newPos)
    {
        actor.parent.SetPositionByClient(newPos);
    }

    public override void SetParameter(IFSMParameter param)
    {
        if (param is PushParameter)
        {
            pushParam = (PushParameter)param;
            elapsedTime = 0.0f;
            done = false;

            cachedFocus.x = pushParam.Value.focus.x;
            // The actor's own height is used, so the push stays horizontal.
            cachedFocus.y = actor.parent.position.y;
            cachedFocus.z = pushParam.Value.focus.z;

            direction = cachedFocus - actor.parent.position;

            // A distance of 3 over a time of 0.5 gives a speed of 6 units per second.
            cachedSpeed = direction.magnitude / pushParam.Value.time;

            cachedPosition = actor.parent.position;
        }
        else
        {
            pushParam = null;
        }

    }
    public PushParameter? GetKnockBackParameter()
    {
        return pushParam;
    }
	/// <summary>
	/// Ends the push early; it picks only walk or wait, by current speed.
	/// </summary>
	public virtual void StopMove()
	{
		if (pushParam == null)
			return;
		done = true;
        actor.parent.isCurDrag = false;
		//EX131 난입모드 대쉬얼음블럭 조합게임 마주욥 대쉬 종료 후 ai동작
		if (actor.curFSM is KnockBackState)
		{
			if (actor.currSpeed > 0.0f)
			{
				actor.PlayAction(Parameter.walk);
			}
			else
			{
				actor.PlayAction(Parameter.wait);
			}
		}
	}
    /// <summary>
    /// True only while a push is set and has not finished.
    /// </summary>
    public bool isCurrentMove()
    {
        if (done == true)
            return false;

        if (pushParam == null)
            return false;

        if (pushParam == null)
            return false;

        return true;
    }
}
