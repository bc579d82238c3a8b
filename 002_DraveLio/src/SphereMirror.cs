/*
 * At start, mirrors the mesh's texture horizontally by replacing each UV u with 1 − u.
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour
{
	void Start()
	{
		Vector2[] uv = transform.GetComponent<MeshFilter>().mesh.uv;
		for (int i = 0; i < uv.Length; i++)
		{
			uv[i] = new Vector2(1 - uv[i].x, uv[i].y);
		}
		transform.GetComponent<MeshFilter>().mesh.uv = uv;
	}
	
	void Update()
	{
	}
}
