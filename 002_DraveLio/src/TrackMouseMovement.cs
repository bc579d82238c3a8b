using UnityEngine;

/// <summary>
/// A MonoBehaviour whose Start and Update do nothing.
/// </summary>
public class TrackMouseMovement : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
