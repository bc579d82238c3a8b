/*
 * Intersects a ray with the horizontal plane at the given point's height, returning that point for
 * near-horizontal rays.
 */
using UnityEngine;

namespace AR
{
	public static class Utility
	{
		public static Vector3 CalculatePositionOnXZPlane(Ray _ray, Vector3 _position)
		{
			if( Mathf.Approximately(_ray.direction.y, 0f) )
			{
				return _position;
			}

			return _ray.origin + _ray.direction * ( ( _position.y - _ray.origin.y ) / _ray.direction.y );
		}
	}
}
