using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class CustomClippingParent : MonoBehaviour
{
	private struct Clipping
	{
		public CustomClippingChild child;
		public Material material;
	}

	private List<Clipping> clippingList = new List<Clipping>();
	private UIPanel panel;
	private int clipRangeId;
	private int clipArgsId;

	/// <summary>
	/// A zero range together with sharpness 1000 is what a disabled child is given.
	/// </summary>
	private Vector4 defaultClipRange = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
	private Vector2 defaultClipArgs = new Vector2(1000f, 1000f);

	void Awake()
	{
		panel = GetComponentInParent<UIPanel>();
		clipRangeId = Shader.PropertyToID("_ClipRange");
		clipArgsId = Shader.PropertyToID("_ClipArgs");
	}

	void LateUpdate()
	{
		if (panel == null || !panel.hasClipping)
		{
			return;
		}

		// 클리핑되는 대상들에게 공통으로 보내줄 정보들을 미리 계산해놓는 부분

		// clipRange는 (x, y) = Offset. (z, w) = Size.
		Vector4 clipRange = panel.drawCallClipRange;
		// clipSoftness는 (x, y) = Softness.
		Vector2 clipSoftness = panel.clipSoftness;

		// 1000 is the sharpness used when a softness is 0, keeping that edge hard without dividing
		// by zero.
		Vector2 sharpness = new Vector2(1000f, 1000f);

		// Softness가 0이면 sharpness는 매우 큰 숫자가 되며, 경계선이 이상하게 그어진다.
		if (clipSoftness.x > 0f)
		{
			// Sharpness is size over softness, for example a width of 200 with a softness of 10
			// gives 20.
			sharpness.x = clipRange.z / clipSoftness.x;
		}

		if (clipSoftness.y > 0f)
		{
			sharpness.y = clipRange.w / clipSoftness.y;
		}

		Vector3 pos = panel.cachedTransform.position;
		Vector3 scale = transform.lossyScale;

		// clipRange의 Offset에 기본적으로 Panel의 트랜스폼과 부모의 스케일을 적용시킨 값을 쉐이더로 보내준다.
		Vector4 clip = new Vector4();
		// The shader gets a negated world offset and the inverse of the scaled size, so it can
		// normalise with one add and one multiply. For example a size of 200 at scale 0.5 gives
		// 0.01.
		clip.x = -(pos.x + clipRange.x * scale.x);
		clip.y = -(pos.y + clipRange.y * scale.y);
		clip.z = 1f / (clipRange.z * scale.x);
		clip.w = 1f / (clipRange.w * scale.y);

		// 자식들에게서 마테리얼 참조를 가져와 값을 대입하는 비효율적인 작업을 거치지 않아도 되도록
		// 부모 컴포넌트에서 마테리얼 참조만 갖고 있기로 했다.
		for (int i = clippingList.Count - 1; i >= 0; i--)
		{
			var clipping = clippingList[i];

			if (clipping.material == null || clipping.child == null)
			{
				clippingList.RemoveAt(i);
				continue;
			}

			if (clipping.child.enabled)
			{
				// 활성화 상태의 자식 마테리얼들에게 계산해놓은 클립 범위를 전송
				clipping.material.SetVector(clipRangeId, clip);
				clipping.material.SetVector(clipArgsId, sharpness);
			}
			else
			{
				// enabled가 false가 되었는데 다시 true가 될 수도 있으니 마테리얼을 삭제하지 않고 뒀다가
				// 비활성화되면 클립 기본값을 전송
				clipping.material.SetVector(clipRangeId, defaultClipRange);
				clipping.material.SetVector(clipArgsId, defaultClipArgs);
			}
		}
	}

	public void AddMaterial(CustomClippingChild _child, Material _material)
	{
		clippingList.Add(new Clipping() {child = _child, material = _material});
	}
}
