/*
 * Ties the render order of the Renderers under this object to an NGUI sprite's draw call. Init
 * subscribes OnSpriteRender to the sprite's onRender callback. When the sprite next renders, Apply
 * gives every child Renderer the panel's sorting order, can rescale them, and sets their material
 * queues from the sprite material's queue, and then the handler unsubscribes itself. Refresh
 * clears the init flag and finds the panel so that Init can subscribe again.
 */
using System;
using UnityEngine;

public class UiParticleRenderQueue : MonoBehaviour
{
	[SerializeField]
	private UIPanel targetPanel;

	[SerializeField]
	private UISprite targetSprite;

	[SerializeField]
	private float scaleOffset = 1f;

	[SerializeField]
	private int relativeQueue;

	[SerializeField]
	private bool enableScale;

	[SerializeField]
	private bool keepOriginRenderQueueOrder;

	/// <summary>
	/// Set once the handler is attached. Init does nothing while it is true, and Refresh clears it.
	/// </summary>
	private bool isInit;

	public void Init(UISprite sprite = null)
	{
		if (!isInit)
		{
			if (sprite != null)
			{
				targetSprite = sprite;
			}
			// With no sprite the flag stays false, so a later Init or Refresh can still subscribe.
			if ((bool)targetSprite)
			{
				UISprite uISprite = targetSprite;
				uISprite.onRender = (UIDrawCall.OnRenderCallback)Delegate.Combine(uISprite.onRender, new UIDrawCall.OnRenderCallback(OnSpriteRender));
				isInit = true;
			}
		}
	}

	public void Refresh(UISprite sprite = null)
	{
		if (isInit)
		{
			isInit = false;
		}
		if (targetPanel == null)
		{
			targetPanel = GetComponentInParent<UIPanel>();
		}
		Init(sprite);
	}

	private void Awake()
	{
		Init();
	}

	private void Start()
	{
		if (targetPanel == null)
		{
			targetPanel = GetComponentInParent<UIPanel>();
		}
	}

	private int GetMinimumRenderQueue(Renderer[] rendererList)
	{
		int num = int.MaxValue;
		// Unity's overloaded equality makes this true once the component is destroyed. In that
		// case int.MaxValue is returned, as it is when no materials exist.
		if (this == null)
		{
			return num;
		}
		Renderer[] array = rendererList;
		foreach (Renderer renderer in array)
		{
			Material[] materials = renderer.materials;
			foreach (Material material in materials)
			{
				num = (int)MathExtension.Min(num, material.renderQueue);
			}
		}
		return num;
	}

	private void Apply(Material _material)
	{
		if (this == null)
		{
			return;
		}
		Vector3 one = Vector3.one;
		if (enableScale)
		{
			float num = 0.0022222223f;
			one.x = base.transform.lossyScale.x / num * scaleOffset;
			one.y = base.transform.lossyScale.y / num * scaleOffset;
			one.z = one.y;
		}
		Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>(true);
		// The lowest queue among the children is used as a base, so that their relative order
		// survives the shift.
		int num2 = (keepOriginRenderQueueOrder ? GetMinimumRenderQueue(componentsInChildren) : 0);
		Renderer[] array = componentsInChildren;
		foreach (Renderer renderer in array)
		{
			if (targetPanel != null)
			{
				renderer.sortingOrder = targetPanel.sortingOrder;
			}
			if (enableScale)
			{
				renderer.transform.localScale = one;
			}
			Material[] materials = renderer.materials;
			for (int j = 0; j < materials.Length; j++)
			{
				// Example: with children at 3000 and 3002, the sprite material at 3100 and
				// relativeQueue 1, keeping order gives 3101 and 3103, and otherwise both become
				// 3101.
				materials[j].renderQueue = (keepOriginRenderQueueOrder ? (materials[j].renderQueue - num2) : 0) + _material.renderQueue + relativeQueue;
			}
		}
	}

	private void OnDestroy()
	{
		if ((bool)targetSprite)
		{
			UISprite uISprite = targetSprite;
			uISprite.onRender = (UIDrawCall.OnRenderCallback)Delegate.Remove(uISprite.onRender, new UIDrawCall.OnRenderCallback(OnSpriteRender));
		}
	}

	private void OnSpriteRender(Material _material)
	{
		Apply(_material);
		if ((bool)targetSprite)
		{
			UISprite uISprite = targetSprite;
			uISprite.onRender = (UIDrawCall.OnRenderCallback)Delegate.Remove(uISprite.onRender, new UIDrawCall.OnRenderCallback(OnSpriteRender));
		}
	}
}
