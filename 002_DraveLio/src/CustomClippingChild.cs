/*
 * At Start, switches each listed renderer's materials to a matching hidden clip shader where one
 * exists and registers each switched material with the nearest CustomClippingParent, which feeds
 * clipping values to it; SetEnable toggles all such children under a component.
 */
using UnityEngine;

public class CustomClippingChild : MonoBehaviour
{
	[SerializeField]
	private Renderer[] rendererList;

	void Start()
	{
		ChangeShader();
	}

	void ChangeShader()
	{
		// 부모 찾기
		CustomClippingParent parent = GetComponentInParent<CustomClippingParent>();
		if (parent == null)
		{
			return;
		}

		// 렌더러 순회
		for (int i = 0; i < rendererList.Length; i++)
		{
			Renderer renderer = rendererList[i];
			if (renderer == null)
			{
				continue;
			}

			// 렌더러의 마테리얼 순회
			foreach (Material material in renderer.materials)
			{
				if (material == null)
				{
					continue;
				}

				// 현재 셰이더 이름을 찾고
				Shader shader = Shader.Find("Hidden/" + material.shader.name + " clip");
				if (shader == null)
				{
					continue;
				}
    
				// 대응하는 클리핑 셰이더로 변경 후 부모 컴포넌트에 저장
				material.shader = shader;
				parent.AddMaterial(this, material);
			}
		}
	}

	public static void SetEnable(Component _target, bool _isEnabled)
    {
        var childs = _target.GetComponentsInChildren<CustomClippingChild>();
        foreach (var child in childs)
        {
            child.enabled = _isEnabled;
        }
    }
}
