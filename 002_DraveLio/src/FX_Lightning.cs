/*
 * Shows a lightning effect between a node on the owning Actor and a node on the actor of its
 * parent's selected target, and hides the effect on stop or disable. OnStartLightning looks up the
 * bolt component and the Actor lazily and caches both. It does nothing while the effect object is
 * already active, so repeated start calls keep the first endpoints.
 */
using DigitalRuby.LightningBolt;
using UnityEngine;

public class FX_Lightning : FX
{
	public GameObject lightningObj;

	public string startNodeName;

	public string endNodeName;

	private Actor actor;

	private void Awake()
	{
		if (lightningObj != null)
		{
			lightningObj.SetActive(false);
		}
	}

	private void OnStartLightning()
	{
		if (mLightningBolt == null)
		{
			mLightningBolt = GetComponentInChildren<LightningBoltScript>(true);
		}
		if (!(mLightningBolt == null) && !lightningObj.activeSelf)
		{
			lightningObj.SetActive(true);
			if (actor == null)
			{
				actor = FindActor();
			}
			// The effect object is already active here, so with no Actor or no target actor it
			// shows without new endpoints being set.
			if (!(actor == null))
			{
				GameObject gameObject = actor.GetNode(startNodeName).gameObject;
				Unit unit = UnitManager.GetUnit(actor.parent.selectTarget);
				if (!(unit == null) && !(unit.actor == null))
				{
					GameObject gameObject2 = unit.actor.GetNode(endNodeName).gameObject;
					SetSourceAndDestination(gameObject, gameObject2);
				}
			}
		}
	}

	/// <summary>
	/// Searches upward from this object's parent and returns null when there is no parent or no
	/// Actor is found.
	/// </summary>
	private Actor FindActor()
	{
		Transform transform = base.transform;
		Actor actor = null;
		while (transform.parent != null)
		{
			actor = base.transform.parent.GetComponentInParent<Actor>();
			if (actor != null)
			{
				break;
			}
			transform = transform.parent;
		}
		return actor;
	}

	/// <summary>
	/// Acts only after a start has found the bolt, so calling it earlier or twice does nothing.
	/// </summary>
	public void OnStopLightning()
	{
		if (!(mLightningBolt == null) && lightningObj.activeSelf)
		{
			lightningObj.SetActive(false);
		}
	}

	private void OnDisable()
	{
		OnStopLightning();
	}
}
