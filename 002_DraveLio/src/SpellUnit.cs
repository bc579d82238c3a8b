/*
 * A Unit that is never leader, can never be targeted and ignores every movement call and
 * LateUpdate, while LookAt still turns it through the base implementation.
 */
using UnityEngine;

public class SpellUnit : Unit
{
	public override bool IsLeader
	{
		get { return false; }
	}
	
	public override void LookAt( Transform t , bool immediately = true )
	{
		base.LookAt( t , immediately );
	}
	public override void LookAt( Vector3 p , bool immediately = true )
	{
		base.LookAt( p , immediately );
	}
	
	public override void SetMoveDirection( Vector3 value , bool look , bool navi )
	{
	}
	
	public override void MoveNextPosition()
	{
	}
	
	public override void GoMove()
	{
	}
	
	public override void StopMove()
	{
	}
	
	protected override void LateUpdate()
	{
	}
	
	public override bool IsCanBeTarget()
	{
		return false;
	}
}
