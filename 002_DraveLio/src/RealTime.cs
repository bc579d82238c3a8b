/*
 * Time values that ignore Time.timeScale, so they keep advancing while scaled time is paused.
 */
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float time => Time.unscaledTime;

	public static float deltaTime => Time.unscaledDeltaTime;
}
