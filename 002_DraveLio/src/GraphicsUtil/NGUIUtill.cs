/*
 * Finds the nearest NGUI UIPanel at or above a transform and refreshes it.
 */
using UnityEngine;

namespace GraphicsUtil
{
	public static class NGUIUtill
	{
		public static UIPanel GetUIPanel(Transform t)
		{
			UIPanel panel = null;

			while(t != null)
			{
				panel = t.GetComponent<UIPanel>();
				if(panel != null)
				{
					return panel;
				}

				t = t.parent;
			}

			return null;
		}

		public static void RefreshUIPanel(GameObject go)
		{
			// go must not be null, because its transform is read before any check; a hierarchy
			// without a panel is ignored.
			var panel = GetUIPanel(go.transform);
			if(panel != null)
			{
				panel.Refresh();
			}
		}
	}
}
