/*
 * Applies the picker's current color to the renderer's material at Start, and again after every
 * later change on the picker.
 */
using UnityEngine;

public class ColorPickerTester : MonoBehaviour {
	public Renderer renderer;
	public ColorPicker picker;

	private void Start()
	{
		picker.onValueChanged.AddListener(color => {
			renderer.material.color = color;
		});
		renderer.material.color = picker.CurrentColor;
	}

	private void Update()
	{
		
	}
}
