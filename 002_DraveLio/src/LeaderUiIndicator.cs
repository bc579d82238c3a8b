/*
 * Fades the tint of a ring that shows the player's active-skill range. InitSkillProperty sizes the
 * ring. CastActiveSkill targets the ActiveSkill mode, and DeactiveSkill targets DeactiveSkill
 * after a coroutine wait of FastTrainsitionDuration. Each Update advances the timer, turns it into
 * a clamped 0..1 fraction of CurrentTransitionDuration, moves CurrentSkillColor toward the target
 * mode's color, and writes it to every material of the first child's renderer. ActiveSkill mode
 * reads ActiveSkillProperty and skillUnit, so InitSkillProperty and CastActiveSkill must both have
 * run with non-null values.
 */
using UnityEngine;
using System.Collections;

public class LeaderUiIndicator : MonoBehaviour {
    
    private int CacheShaderPropertyID;

    private float CurrentTransitionTime = 0.0f;
    public float TrainsitionDuration = 0.0f;
    public float FastTrainsitionDuration = 0.0f;
    private float CurrentTransitionDuration = 0.0f;

    private IndicatorTransitionMode TargetTransitionMode = IndicatorTransitionMode.None;
    private IndicatorTransitionMode CurrentTransitionMode = IndicatorTransitionMode.None;

    private Color CurrentSkillColor = Color.clear;
    public Color InRangeSkillColor = Color.clear;
    public Color OutRangeSkillColor = Color.clear;

    private SkillProperty ActiveSkillProperty;
    private SkillUnit skillUnit;
    private MeshRenderer renderer;


	// Use this for initialization
	void Start () {
        CurrentTransitionTime = 0;

        CurrentTransitionMode = TargetTransitionMode = IndicatorTransitionMode.None;
        CacheShaderPropertyID = Shader.PropertyToID("_TintColor");

        // Starts fully transparent, so the ring is invisible until a skill is cast.
        CurrentSkillColor = Color.clear;

        CurrentTransitionDuration = FastTrainsitionDuration;

        renderer = transform.GetChild(0).GetComponent<MeshRenderer>();

        SetMaterial(renderer.materials, CurrentSkillColor);
	}

    public void InitSkillProperty(SkillProperty skillProperty)
    {
        ActiveSkillProperty = skillProperty;

        if (ActiveSkillProperty != null)
        {
            // The scale is a diameter: with range 3 and player radius 0.5 it is (3 + 0.5) × 2 = 7.
            float scale = (ActiveSkillProperty.SKILL_RANGE + UnitManager.GetPlayerUnit().radius) * 2;
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    public void CastActiveSkill(SkillUnit _skillUnit)
    {
        skillUnit = _skillUnit;

        // The timer restarts only when the mode changes, so repeated casts do not restart the
        // fade.
        if (TargetTransitionMode != IndicatorTransitionMode.ActiveSkill)
        {
            TargetTransitionMode = IndicatorTransitionMode.ActiveSkill;
            CurrentTransitionTime = 0;
        }

        if (CurrentTransitionMode != TargetTransitionMode)
        {
            if (CurrentTransitionMode != IndicatorTransitionMode.None &&
                TargetTransitionMode != IndicatorTransitionMode.None)
            {
                CurrentTransitionDuration = FastTrainsitionDuration;
            }
            else
            {
                CurrentTransitionDuration = FastTrainsitionDuration;
            }
        }
    }

    protected IEnumerator SkillDeactiveTransition(float time)
    {
        // Waits before switching, so the ring keeps its current color for that time.
        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, time);
        
        TargetTransitionMode = IndicatorTransitionMode.DeactiveSkill;
        CurrentTransitionTime = 0;
    }
    protected IEnumerator SkillRangeTransition(float time)
    {
        // Switches the mode at once, before the wait.
        TargetTransitionMode = IndicatorTransitionMode.ActiveSkill;
        CurrentTransitionTime = 0;

        yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, time);
    }

    public void DeactiveSkill()
    {
        // Does nothing while no mode has been targeted.
        if (TargetTransitionMode != IndicatorTransitionMode.None)
        {
            TordeVia.SWCoroutineManager.StartSWCoroutine(this, SkillDeactiveTransition(FastTrainsitionDuration));
        }
    }
    public void SetMaterial(Material[] mats, Color color)
    {
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i].SetColor(CacheShaderPropertyID, color);
        }
    }

	// Update is called once per frame
	void Update () {

        CurrentTransitionTime += TimerManager.deltaTime;
        // A duration of 0 makes any positive elapsed time give 1, which is an instant switch.
        float lerp = Mathf.Clamp(CurrentTransitionTime / CurrentTransitionDuration, 0, 1);

        if (lerp >= 1)
        {
            CurrentTransitionMode = TargetTransitionMode;
        }

        switch (TargetTransitionMode)
        {
            case IndicatorTransitionMode.DeactiveSkill:
                // Each frame lerps from the current color with a growing fraction, so the color
                // approaches the target faster than linearly and reaches it exactly at 1. A None
                // target leaves the color unchanged.
                CurrentSkillColor = Color.Lerp(CurrentSkillColor, Color.black, lerp);
                break;
            case IndicatorTransitionMode.ActiveSkill:

                Unit target = UnitManager.GetPlayerUnit();
                if( ActiveSkillProperty.CAST_TARGET_TYPE != 5) // BaseCircle
                {
                    // Searches from the player's position within the skill range; any target found
                    // gives the in-range color.
                    if (skillUnit.FindTarget(UnitManager.GetPlayerUnit().position, ActiveSkillProperty.SKILL_RANGE, target) != null)
                    {
                        CurrentSkillColor = Color.Lerp(CurrentSkillColor, InRangeSkillColor, lerp);
                    }
                    else
                    {
                        CurrentSkillColor = Color.Lerp(CurrentSkillColor, OutRangeSkillColor, lerp);
                    }
                }
                else
                {
                    CurrentSkillColor = Color.Lerp(CurrentSkillColor, InRangeSkillColor, lerp);
                }

                break;
        }

        SetMaterial(renderer.materials, CurrentSkillColor);
	}
}
