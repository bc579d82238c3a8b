/*
 * Switches a UICamera between all event layers (-1) and only UI_AlwaysPass. The check reports true
 * when the mask is neither zero nor that layer alone.
 */
using UnityEngine;

public static class NGUIExtentsion
{
	public static void EnableEventMask(this UICamera camera, bool enable)
	{
		camera.eventReceiverMask = ((!enable) ? LayerEnum.UI_AlwaysPass.ToFlags() : (-1));
	}

	public static bool IsEnableEventMask(this UICamera camera)
	{
		return camera.eventReceiverMask.value != 0 && camera.eventReceiverMask.value != LayerEnum.UI_AlwaysPass.ToFlags();
	}
}
