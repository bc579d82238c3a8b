/*
 * Sends an event to every listed PlayMakerFSM; Reset fills the list from this object.
 */
using UnityEngine;

public class PlayMakerRPCProxy : MonoBehaviour
{
	public PlayMakerFSM[] fsms;
 
	public void Reset()
	{
		fsms = GetComponents<PlayMakerFSM>();
	}
 
	public void ForwardEvent(string eventName)
	{
		foreach(PlayMakerFSM fsm in fsms)
		{
			fsm.SendEvent(eventName);
		}
	}
}
