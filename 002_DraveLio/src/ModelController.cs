/*
 * Switches the screen into a full-view 3D model of one card and back. Init hides the UI layer from
 * the UI camera, saves whether the model view was showing and its preset, and loads the card in
 * the MODEL_VIEW preset. Exit must follow Init. It puts the UI layer back and, if the model view
 * was showing before, reloads the saved preset. OnBackClick only raises OnBackClickEvent.
 */
using System;
using UnityEngine;

public class ModelController : MonoBehaviour
{
	[SerializeField]
	private UIWidget anchor;

	[SerializeField]
	private UILabel nameLabel;

	private int cardId;

	private bool isActive;

	private PresetEnum preset;

	public event Action OnBackClickEvent;

	public void Init(int _cardId)
	{
		cardId = _cardId;
		nameLabel.text = StringTable.GetCardName(_cardId);
		// Stretches the anchor to cover the whole current UI object.
		anchor.SetAnchor(MainSystem.ui.current.gameObject, 0f, 0f, 1f, 1f);
		Camera cachedCamera = MainSystem.ui.camera.cachedCamera;
		int num = cachedCamera.cullingMask;
		// Clears the UI layer's bit from the culling mask so the UI camera stops drawing UI-layer
		// objects while the model is shown.
		num &= (int)(~LayerEnum.UI.ToFlags());
		cachedCamera.cullingMask = num;
		// The preset is saved only when the model view was already active, and Exit restores it
		// only in that case.
		isActive = MainSystem.ui.main.Model.gameObject.activeSelf;
		if (isActive)
		{
			preset = MainSystem.ui.main.Model.preset.Key;
		}
		MainSystem.ui.main.Model.Load(PresetEnum.MODEL_VIEW, cardId);
		MainSystem.ui.main.Model.MoveToFrameImmediate(PresetEnum.MODEL_VIEW);
	}

	public void Exit()
	{
		Camera cachedCamera = MainSystem.ui.camera.cachedCamera;
		int num = cachedCamera.cullingMask;
		// Sets the UI layer's bit back, undoing the mask change made in Init.
		num |= (int)LayerEnum.UI.ToFlags();
		cachedCamera.cullingMask = num;
		if (isActive)
		{
			// Reloads the saved preset with this controller's cardId.
			MainSystem.ui.main.Model.Load(preset, cardId);
			MainSystem.ui.main.Model.MoveToFrameImmediate(preset);
		}
	}

	public void OnBackClick()
	{
		if (this.OnBackClickEvent != null)
		{
			this.OnBackClickEvent();
		}
	}
}
