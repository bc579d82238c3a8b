// Stand-in for the HSV colour picker asset's ColorPicker: the colour it holds and the event that tells of its changes.
// No picker is drawn. (The asset's HsvColor and HSVUtil are in the game's source.)
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }

public class ColorPicker : MonoBehaviour
{
    private Color color = Color.red;

    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    public Color CurrentColor
    {
        get => color;
        set
        {
            color = value;
            onValueChanged.Invoke(value);
        }
    }
}
