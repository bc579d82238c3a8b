/*
 * Shows one unit's portrait as a clickable tutorial face with an off and on look. Clicking an
 * inactive face raises CallbackUnitData so a listener can pick it. OnState loads the unit's lobby
 * model and plays its touch animation, and OffState reverts the icons.
 */
using System.Collections;
using UnityEngine;

public class TutorialUnitFace : MonoBehaviour
{
	public enum ClickState
	{
		Off,
		On,
		Max
	}

	public delegate void Callback_UnitInfo(TutorialUnitFace unitInfo);

	[SerializeField]
	public UISprite[] faceIcons;

	protected UnitInfo unitInfo;

	/// <summary>
	/// Starts at Max, neither Off nor On, so the OffState call from Init always applies the icon
	/// swap.
	/// </summary>
	protected ClickState clickState = ClickState.Max;

	public int UnitID
	{
		get
		{
			if (unitInfo == null)
			{
				// Before Init this yields 0.
				return 0;
			}
			return unitInfo.unitID;
		}
	}

	public event Callback_UnitInfo CallbackUnitData;

	public void Init(UnitInfo _unitInfo)
	{
		unitInfo = _unitInfo;
		OffState();
		UpdateUI();
	}

	public void UpdateUI()
	{
		SetFaceSprite();
	}

	public int GetFactionId()
	{
		return (int)(TORRALOR.NmValue<int, long>)GameBridge.GetCardProperty(UnitID).FACTION;
	}

	protected void SetFaceSprite()
	{
		for (int i = 0; i < faceIcons.Length; i++)
		{
			StringTable.GetPortraitD(faceIcons[i], unitInfo.unitID);
		}
	}

	private void OnClick()
	{
		// A face already On raises nothing.
		if (clickState != ClickState.On && this.CallbackUnitData != null)
		{
			this.CallbackUnitData(this);
		}
	}

	public void OnState()
	{
		if (clickState != ClickState.On)
		{
			MainSystem.ui.main.Model.Load(PresetEnum.LOBBY, unitInfo.unitID, 0);
			StartCoroutine(CharModelingAni());
			// Index 1 is the selected look and index 0 the unselected one, so faceIcons needs at
			// least two entries.
			faceIcons[1].gameObject.SetActive(value: true);
			faceIcons[0].gameObject.SetActive(value: false);
			clickState = ClickState.On;
		}
	}

	private IEnumerator CharModelingAni()
	{
		// Waits a frame at a time until loading ends, so the touch animation plays on the newly
		// loaded character.
		while (MainSystem.ui.main.Model.IsLoading)
		{
			yield return null;
		}
		MainSystem.ui.main.Model.ShowTouchAni(MainSystem.ui.main.Model.character_main);
	}

	public void OffState()
	{
		if (clickState != ClickState.Off)
		{
			faceIcons[1].gameObject.SetActive(value: false);
			faceIcons[0].gameObject.SetActive(value: true);
			clickState = ClickState.Off;
		}
	}
}
