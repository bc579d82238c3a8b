/*
 * Looks up the cross-fade time between two animation names, keyed first by the starting animation
 * and then by the ending one. The first getBlendTime call fills the table from the inspector array
 * animationBlendData. setBlendData and clearBlendData edit the table directly, and a pair with no
 * entry falls back to defaultBlendTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetAnimBlend : MonoBehaviour 
{
	public float defaultBlendTime = 0.15f;
	public AnimBlend[] animationBlendData;
	
	// key  : begin Animation
	// value: Key:   end Animation, Value: blendTime
	private Dictionary<string, Dictionary<string, AnimBlend> > cachedAnimationBlendData = new Dictionary<string, Dictionary<string, AnimBlend>>();
	/// <summary>
	/// Becomes true once the inspector array has been copied into the cache, so that copy runs only
	/// once.
	/// </summary>
	private bool needCache = false;

	public void setBlendData(string beginAni, string endAni)
	{ setBlendData(beginAni, endAni, defaultBlendTime); }

	/// <summary>
	/// Adds the pair if it is new; otherwise it overwrites blendTime on the existing AnimBlend in
	/// place.
	/// </summary>
	public void setBlendData(string beginAni, string endAni, float blendTime)
	{
		if(cachedAnimationBlendData.ContainsKey(beginAni) == false)
		{ cachedAnimationBlendData.Add(beginAni, new Dictionary<string, AnimBlend>()); }
		
		Dictionary<string, AnimBlend> blendData = cachedAnimationBlendData[beginAni];
		
		if(blendData.ContainsKey(endAni) == false)
		{ blendData.Add(endAni, new AnimBlend(beginAni, endAni, blendTime)); }
		
		blendData[endAni].blendTime = blendTime;
	}

	public void clearBlendData(string beginAni, string endAni)
	{
		if(cachedAnimationBlendData.ContainsKey(beginAni))
		{
			Dictionary<string, AnimBlend> blendData = cachedAnimationBlendData[beginAni];

			if(blendData.ContainsKey(endAni))
			{
				blendData.Remove(endAni);

				// Drops an emptied inner dictionary so that a begin animation with no pairs left
				// acts like an unknown one.
				if(blendData.Count <= 0)
				{ cachedAnimationBlendData.Remove(beginAni); }
			}
		}
	}

	public void clearBlendDataAll()
	{ cachedAnimationBlendData.Clear(); }
	
	public float getBlendTime(string beginAni, string endAni)
	{
		// Runs before every lookup. Its first run clears the cache, so pairs set through
		// setBlendData before then are lost.
		cacheBlendData();

		if(beginAni == null || endAni == null)
		{ return defaultBlendTime; }
		else if(cachedAnimationBlendData.ContainsKey(beginAni) == false)
		{ return defaultBlendTime; }
		else
		{
			Dictionary<string, AnimBlend> blendData = cachedAnimationBlendData[beginAni];

			if(blendData.ContainsKey(endAni) == false)
			{ return defaultBlendTime; }
			else
			{ return blendData[endAni].blendTime; }
		}
	}

	private void cacheBlendData()
	{
		if(needCache == false)
		{
			needCache = true;

			clearBlendDataAll();
			
			int blendDataCount = animationBlendData.Length;
			// If the array lists the same pair twice, the later entry's time wins.
			for (int i = 0; i < blendDataCount; ++i)
			{ setBlendData( animationBlendData[i].beginAni, animationBlendData[i].endAni, animationBlendData[i].blendTime ); }
		}
	}
}
