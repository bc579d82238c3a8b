/*
 * Tints the Image on the same GameObject whenever the assigned ColorPicker's value changes. It
 * subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorImage : MonoBehaviour
{

	public ColorPicker picker;
	Image image;

	void Awake()
	{
		image = GetComponent<Image>();
		picker.onValueChanged.AddListener(ColorChanged);
	}

	void OnDestroy()
	{
		picker.onValueChanged.RemoveListener(ColorChanged);
	}

	void ColorChanged(Color newColor)
	{
		image.color = newColor;
	}
}
