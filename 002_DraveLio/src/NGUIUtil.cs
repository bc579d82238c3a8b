/*
 * Flips the sign of a TweenPosition's target x when needed, leaving y and z as they are.
 */
using UnityEngine;

public class NGUIUtil
{
	public static void TweenPosLeftToRight(TweenPosition tween) {
		Vector3 toValue = tween.to;
		// Zero stays zero; -40 becomes 40.
		if(toValue.x < 0.0f) {
			toValue.x = -toValue.x;
		}

		tween.to = toValue;
	}

	public static void TweenPosRightToLeft(TweenPosition tween) {
		Vector3 toValue = tween.to;
		if(toValue.x > 0.0f) {
			toValue.x = -toValue.x;
		}

		tween.to = toValue;
	}
}
