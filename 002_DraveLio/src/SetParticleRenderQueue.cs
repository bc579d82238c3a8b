/*
 * Sets the render queue of each particle material under this object, and under objects passed to
 * AddParticleObject, to the followRenderQueuePanel queue plus an optional AddParticleRenderQueue
 * offset. OnEnable rescans the hierarchy. LateUpdate reapplies the queues whenever the panel's
 * queue changes.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SetParticleRenderQueue : MonoBehaviour 
{
	[SerializeField]
	private int lastRenderQueue = -1;
	[SerializeField]
	private UIPanel followRenderQueuePanel;

	private List<GameObject> objectList = new List<GameObject>();

	private ParticleSystem[] _ps;
	private ParticleSystem _particle;
	private List<ParticleSystem> particleList = new List<ParticleSystem>();

	private Renderer _renderer;
	private AddParticleRenderQueue _apr;
	private List<ParticleSystem> removeParticleList = new List<ParticleSystem>();

	void LateUpdate()
	{
		// followRenderQueuePanel is a serialized field and must be assigned. RequireComponent only
		// guarantees that a UIPanel exists on this object.
		if(lastRenderQueue != followRenderQueuePanel.myRenderQueue)
		{
			UpdateParticleObject();
			lastRenderQueue = followRenderQueuePanel.myRenderQueue;
		}
	}
	
	public void OnEnable ()
	{
		objectList.Clear();
		particleList.Clear();

		ProcessParticle(gameObject);

		lastRenderQueue = followRenderQueuePanel.myRenderQueue;
	}

	private void ProcessParticle(GameObject _obj)
	{

		// GetComponentsInChildren skips inactive objects by default, so particles inactive at scan
		// time are not tracked.
		_ps = _obj.GetComponentsInChildren<ParticleSystem>();
		if(null == _ps)
			return;

		for(int i = 0 ; i < _ps.Length ; ++i)
		{
			_particle = _ps[i];
			ProcessParticle_Detail(_particle);

			if(!particleList.Contains(_particle))
				particleList.Add(_particle);
		}
	}

	private void ProcessParticle_Detail(ParticleSystem _particle)
	{
		_apr = null;
		_apr = _particle.GetComponent<AddParticleRenderQueue>();

		_renderer = null;
		_renderer = _particle.GetComponent<Renderer>();
		if(null != _renderer)
		{
			if(null != _apr)
			{
				// Reading Renderer.material gives this renderer its own material instance. For
				// example, a panel queue of 3000 with addRenderQueue 2 gives 3002.
				_renderer.material.renderQueue = followRenderQueuePanel.myRenderQueue + _apr.addRenderQueue;
			}
			else
			{
				_renderer.material.renderQueue = followRenderQueuePanel.myRenderQueue;
			}
		}
	}

	public void AddParticleObject(GameObject _particleObject)
	{
		// Skips objects already registered. OnEnable clears this list, so objects must be added
		// again after a re-enable.
		if(!objectList.Contains(_particleObject))
		{
			ProcessParticle(_particleObject);
			
			objectList.Add(_particleObject);
		}
	}

	public void UpdateParticleObject()
	{
		removeParticleList.Clear();

		for(int i = 0 ; i < particleList.Count ; ++i)
		{
			// Destroyed particle systems compare equal to null under Unity's equality. They are
			// removed after the loop so the list is not changed while it is iterated.
			if(null != particleList[i])
			{
				ProcessParticle_Detail(particleList[i]);
			}
			else
			{
				removeParticleList.Add(particleList[i]);
			}
		}

		if(removeParticleList.Count > 0)
		{
			for(int i = 0 ; i < removeParticleList.Count ; ++i)
			{
				particleList.Remove(removeParticleList[i]);
			}
		}
	}
}
