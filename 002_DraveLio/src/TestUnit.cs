/*
 * Unit for previewing animations. It registers itself under its instance ID on a chosen team,
 * plays the animator action picked in a popup, and neither moves nor dies.
 */
using UnityEngine;

public class TestUnit : Unit
{

	public UIPopupList popup;
	public GameObject targetObject;

	public TeamType selectTeam;

	protected override void Start()
	{
		base.Start();
		
		// Instance IDs differ per object, so each placed test unit gets its own key.
		this.EntityID = this.gameObject.GetInstanceID();
		this.team = this.selectTeam;

		UnitManager.Add(this.EntityID, this);
	}

	public void OnChangedValue()
	{
		if(UIPopupList.current != null)
		{
			PlayAction(UIPopupList.current.value);
		}
	}

	private void PlayAction(string s)
	{
		// The popup text is hashed as an animator state name.
		if(this.actor != null)
			this.actor.PlayAction(Animator.StringToHash(s), 0, false);
	}

	public override void MoveNextPosition()
	{
	}

	public override void OnDeath(float _DeathTime, bool reconnect)
	{
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(this.transform.position + this.bounds.center, this.bounds.size);
	}
}
