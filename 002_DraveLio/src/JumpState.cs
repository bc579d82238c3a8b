using UnityEngine;

public class JumpState : FSMManager
{
	private JumpParameter param;
	private float speed;
	private bool done;
	private Vector3 arrivalPos;
	private float elapsedTime;

	public JumpState(Actor _actor, StateManager[] _curStateManager, int actionCode)
		: base(_actor, _curStateManager, actionCode)
	{
	}

	public override void OnEnter(int _atkCode)
	{
        SkillProperty skill = actor.parent.property.propertyPack.skillProperty[_atkCode];
        string actorName = skill != null && !actor.parent.abilityContainer.ContainsKey((int)AbilityType.Dash) ? skill.ACTOR_NAME : string.Empty;
		_OnEnter(_atkCode, actorName, string.Empty, 0.0f);
		param.clear();
		speed = 0.0f;
		done = false;
		arrivalPos = Vector3.zero;
		elapsedTime = 0.0f;
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void OnUpdate()
	{
		elapsedTime += TimerManager.deltaTime;
		_OnUpdate();

		if (done == true)
			return;

        actor.parent.SetPosition(Vector3.MoveTowards(actor.position, arrivalPos, speed * TimerManager.deltaTime));
		if (actor.position == param.arrivalPosition)
		{
			// 목표지점 도착시 loop 종료.
			done = true;
		}
        if(done || elapsedTime >= param.time)
        {
            //EX131 난입모드 대쉬얼음블럭 조합게임 마주욥 대쉬 종료 후 ai동작
            if (actor.parent.abilityContainer.ContainsKey((int)AbilityType.Dash) == true && actor.curFSM is JumpState)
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

#if UNITY_EDITOR
		gizmosBox = actor.property.colliderSize;
#endif
	}

	public override void SetParameter(IFSMParameter param)
	{
		this.param = (JumpParameter)param;
		Vector3 dir = this.param.arrivalPosition - actor.position;
		speed = dir.magnitude / this.param.time;
		arrivalPos = this.param.arrivalPosition + (dir.normalized * 0.5f);
		actor.parent.LookAt(arrivalPos);
	}

	public override void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Vector3 pos = param.arrivalPosition;
		pos.y = pos.y + gizmosBox.y * 0.5f;
		Gizmos.DrawWireCube(pos, gizmosBox);
		Gizmos.color = Color.white;
	}

	public static void SetHudJumpingMode(UIFollowTarget hud, Unit unit, ref Transform orgTarget, ref float orgHeight)
	{
		if (hud == null)
		{
			return;
		}

		orgTarget = hud.target;
		orgHeight = hud.height;

		Transform node = unit.GetNode("Bip001");
		hud.target = node ? node : unit.transform;
		hud.SetHeight(unit.hudFlyModeHeight);
	}

	public static void UnsetHudJumpingMode(UIFollowTarget hud, Transform orgTarget, float orgHeight)
	{
		if (hud == null)
		{
			return;
		}

		hud.target = orgTarget;
		hud.SetHeight(orgHeight);
	}
}
