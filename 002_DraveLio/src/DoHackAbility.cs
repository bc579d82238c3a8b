/*
 * Shows a draining gauge above the owning unit while a timed hack ability runs. The constructor
 * takes the full duration from the ability group's data and the time left from the caller. OnEnter
 * builds the gauge from a prefab, OnUpdate (called each frame by the DynamicAbility coroutine)
 * counts the time down and sets the fill, and OnExit puts the unit back into its walk or wait
 * animation and destroys the gauge.
 */
using UnityEngine;

public class DoHackAbility : DynamicAbility
{
	private GameObject hud;

	private float hackTime;

	private float hackRemainTime;

	public DoHackAbility(int targetID, int casterID, int abilityID, int abilityGroupID, float remainSec)
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
		AbilityProperty ability = GameBridge.GetAbility(abilityGroupID);
		// Full duration, used as the divisor for the gauge fill; 0 when the group has no ability
		// data.
		hackTime = ((ability == null) ? 0f : ((float)ability.ABIL_TIME));
		// Starting point of the countdown, so the gauge can begin partly drained.
		hackRemainTime = remainSec;
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		if (UnitManager.GetUnit(base.OwnerID) != null)
		{
			hud = CreateHUD();
		}
	}

	protected override void OnExit()
	{
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		// The animation is reset only while the unit is still in a skill state, so any other state
		// it has moved to is left alone.
		if (unit != null && unit.actor.curFSM is SkillState)
		{
			if (unit.currSpeed > 0f)
			{
				unit.PlayAction(Parameter.walk);
			}
			else
			{
				unit.PlayAction(Parameter.wait);
			}
		}
		if (hud != null)
		{
			hud.SetActive(false);
			UnityEngine.Object.Destroy(hud);
		}
		hud = null;
		base.OnExit();
	}

	protected override bool OnUpdate()
	{
		if (UnitManager.GetUnit(base.OwnerID) == null)
		{
			// Returning false ends the loop in DynamicAbility, which then removes this ability
			// from the unit and kills it.
			return false;
		}
		hackRemainTime -= TimerManager.deltaTime;
		if (hud != null)
		{
			Transform transform = hud.transform;
			int i = 0;
			int childCount = transform.childCount;
			Transform transform2 = null;
			for (; i < childCount; i++)
			{
				transform2 = transform.GetChild(i);
				if (transform2.name.IndexOf("FillObject") >= 0)
				{
					// Example: hackTime 10 and 4 seconds left gives a fill of 0.4; once the
					// remaining time goes negative the fill clamps to 0.
					transform2.GetComponent<UISprite>().fillAmount = Mathf.Clamp01(hackRemainTime / hackTime);
				}
			}
		}
		return true;
	}

	private GameObject CreateHUD()
	{
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		if (unit == null)
		{
			return null;
		}
		// If the prefab fails to load, no gauge is made; OnUpdate and OnExit both check hud for
		// null.
		GameObject original = ResourceManager.Load("UI/BB8_Gauge.prefab") as GameObject;
		if (original == null)
		{
			return null;
		}
		GameObject gameObject = ResourceManager.Instantiate(original);
		UIFollowTarget component = gameObject.GetComponent<UIFollowTarget>();
		// On the unit preview screen the gauge goes under the preview's HUD parent, on its layer,
		// and uses its camera; otherwise it uses the global HUD root and main UI camera.
		UnitPreviewGame unitPreviewGame = MainSystem.ui.current as UnitPreviewGame;
		if (unitPreviewGame != null)
		{
			gameObject.SetParent(unitPreviewGame.HUD_Parent_Ability);
			gameObject.layer = LayerMask.NameToLayer("UI_Preview");
			component.uiCamera = unitPreviewGame.UiCamera;
		}
		else
		{
			gameObject.SetParent(HUDRoot.go);
			component.uiCamera = MainSystem.ui.camera.cachedCamera;
		}
		component.target = unit.transform;
		component.gameCamera = UnityEngine.Camera.main;
		component.height = unit.height;
		return gameObject;
	}
}
