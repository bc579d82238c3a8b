/*
 * Reports whether an animation state's clip repeats, through Loop or PingPong wrap mode.
 */
using UnityEngine;

public static class AnimationStateExtension 
{
	public static bool IsLooping(this AnimationState state)
	{
		return state.clip.wrapMode == WrapMode.Loop || state.clip.wrapMode == WrapMode.PingPong;
	}
}
