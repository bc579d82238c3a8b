/*
 * Wraps Quaternion.LookRotation so that a zero forward or upwards vector returns
 * Quaternion.identity instead of being passed on. Vector3.Equals matches only an exact zero, not
 * near-zero vectors.
 */
using UnityEngine;

/// <summary>
/// 쿼터니언 값이 0일때 에러가나서 임시로 만들어 놨음
/// </summary>
public static class QuaternionWrapper {
	public static Quaternion LookRotation(Vector3 forward) {
		if (forward.Equals(Vector3.zero))
			return Quaternion.identity;

		return Quaternion.LookRotation(forward);
	}

	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
		if (forward.Equals(Vector3.zero) || upwards.Equals(Vector3.zero))
			return Quaternion.identity;

		return Quaternion.LookRotation(forward, upwards);
	}
}
