/*
 * Wraps a Unity layer index. Init resolves the four named layers by name, and those properties
 * stay null until it runs. ToFlags returns the layer's bit mask and ToValue returns the index.
 */
using UnityEngine;

public class LayerEnum
{
	public static LayerEnum AR_UI { get; private set; }
    public static LayerEnum AR { get; private set; }
    public static LayerEnum UI { get; private set; }
	public static LayerEnum UI_AlwaysPass { get; private set; }

    int value;
    public LayerEnum(int _value)
    {
        value = _value;
    }

    public static void Init()
    {
        AR_UI = new LayerEnum(LayerMask.NameToLayer("AR_UI"));
        AR = new LayerEnum(LayerMask.NameToLayer("AR"));
		UI = new LayerEnum(LayerMask.NameToLayer("UI"));
		UI_AlwaysPass = new LayerEnum(LayerMask.NameToLayer("UI_AlwaysPass"));
    }

    public int ToFlags()
    {
        // Layer 5 gives 1 << 5 = 32.
        return 1 << value;
    }

    public int ToValue()
    {
        return value;
    }
    
}
