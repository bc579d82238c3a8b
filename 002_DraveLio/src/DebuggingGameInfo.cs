/*
 * Shows a unit's HP, attack and damage in three UI labels, tinted green when unit.IsSameTeam() is
 * true and red otherwise. Init must run first, because it fills the label list that the tinting
 * needs, resets the texts and shows the object.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class DebuggingGameInfo : MonoBehaviour
{
	[SerializeField] private UILabel hp;
	[SerializeField] private UILabel attack;
	[SerializeField] private UILabel defend;

	private Unit				  unit;
	private List<UILabel>		  labelList;
	
	public bool					  Active { get { return gameObject.activeSelf; } }

	public void Init(Unit _unit)
	{
		// A null unit returns early, so no labels are tinted and the object's active state stays
		// as it was.
		if (_unit == null)
			return;

		this.unit = _unit;

		labelList = new List<UILabel>();
		labelList.Add(hp);
		labelList.Add(attack);
		labelList.Add(defend);		

		if (unit.IsSameTeam())		
			SetTeamColor(Color.green);
		else
			SetTeamColor(Color.red);

		UpdateHp(0, 0);
		UpdateBaseAttack(0);
		UpdateDefend(0);

		SetVision(true);
	}

	public void SetVision(bool isShow)
	{
		gameObject.SetActive(isShow);
	}

	public void UpdateHp(int curHp, int maxHp)
	{
		hp.text = string.Format("HP {0}/{1}", curHp, maxHp);
	}

	public void UpdateBaseAttack(float _damage)
	{
		// Zero or negative shows only the caption: 0 gives "ATK", while 12.5 gives "ATK 12.5".
		if(_damage > 0f)		
			attack.text = string.Format("ATK {0}", _damage);
		else
			attack.text = "ATK";
	}

	public void UpdateDefend(float _damage)
	{
		if(_damage > 0f)		
			defend.text = string.Format("DMG {0}", _damage);
		else
			defend.text = "DMG";
	}
	
	private void SetTeamColor(Color _color)
	{
		for (int i = 0; i < labelList.Count; i++)
			labelList[i].color = _color;
	}
}
