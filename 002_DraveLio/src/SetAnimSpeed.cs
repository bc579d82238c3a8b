/*
 * Maps animation names to speed entries in AnimSpeeds, each tied to a clip asset path. GetData
 * resolves a name by the end of a path and caches each hit. GetSpeed and GetClip build on it, and
 * GetClip loads the clip on demand and adds it to an Animation component.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetAnimSpeed : MonoBehaviour
{
	[HideInInspector]
	public SetAnimSpeed.AnimSpeed[] AnimSpeeds;

	private Dictionary<string, AnimSpeed> dict = new Dictionary<string, AnimSpeed>();

	public float GlobalSpeed = 1.0f;

	public SetAnimSpeed.AnimSpeed GetData(string _name)
	{
		AnimSpeed data = null;
		if (false == this.dict.TryGetValue(_name, out data))
		{
			for (int i = 0, cnt = AnimSpeeds.Length; i < cnt; ++i)
			{
				// Matches any path ending in the name plus ".anim", ignoring case, so "idle" also
				// matches "run_idle.anim". The first match wins, and only hits are cached, so a
				// missing name rescans the array on every call.
				if (AnimSpeeds[i].path.EndsWith(string.Format("{0}.anim", _name), System.StringComparison.OrdinalIgnoreCase))
				{
					data = this.dict[_name] = AnimSpeeds[i];
					break;
				}
			}
		}
		return data;
	}

	public float GetSpeed(string _name)
	{
		AnimSpeed data = GetData(_name);
		if (data == null)
			return 1.0f;
		return data.speed;
	}

	public AnimationClip GetClip(Animation _animation, string _name)
	{
		AnimationClip clip = _animation.GetClip(_name);
		if (clip == null)
		{
			var ani = GetData(_name);
			if (ani != null)
				clip = ani.clip;
			// Once the clip is added here, later calls find it on the Animation itself and skip
			// GetData.
			if (clip != null)
				_animation.AddClip(clip, _name);
		}

		return clip;
	}

	public void initAnimationMap()
	{
		animmap_state_anim_key.Add("idle");
		animmap_state_anim_key.Add("entry");
		animmap_state_anim_key.Add("stun");
		animmap_state_anim_key.Add("hit");
		animmap_state_anim_key.Add("die01");
		animmap_state_anim_key.Add("die02");

		// Fills the value list to the same length so both lists pair up by index. Calling this
		// twice appends duplicates.
		for (int i = 0; i < animmap_state_anim_key.Count; ++i)
		{
			animmap_state_anim_value.Add(string.Empty);
		}
	}

	[HideInInspector]
	public List<string> animmap_state_anim_key = new List<string>();
	[HideInInspector]
	public List<string> animmap_state_anim_value = new List<string>();

	[System.Serializable]
	public class AnimSpeed
	{
		public string path;

		private AnimationClip cachedClip;
		public AnimationClip clip
		{ get
		{
			if(path == null)
			{ return null; }

			// A failed load leaves cachedClip null, so the next read tries to load again.
			if(cachedClip == null)
			{
				cachedClip = ResourceManager.Load<AnimationClip>(path, false);
			}

			return cachedClip;
		}}

		public float speed = 1.0f;
		
		public AnimSpeed()
		{
		}
	}
}
