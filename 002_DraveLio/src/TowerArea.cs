using TordeVia;
using System.Collections;
using UnityEngine;

public class TowerArea : MonoBehaviour
{
	/// <summary>
	/// 타워 카메라의 렌더링 텍스쳐를 읽어가기 위한 카메라
	/// </summary>
	[SerializeField]
	private Camera camera;

	/// <summary>
	/// 영웅이 사라지고 있는 이펙트가 붙어 있을 오브젝트
	/// </summary>
	[SerializeField]
	private GameObject area;

	/// <summary>
	/// 타워 시야 영역을 위한 2D 텍스쳐
	/// </summary>
	private Texture2D texture;

	public bool IsActive
	{
		get
		{
			return area.activeInHierarchy;
		}
		set
		{
			area.SetActive(value);
		}
	}

	private void Awake()
	{
		// 렌더링 텍스쳐의 크기로 텍스쳐를 만들어준다
		RenderTexture _renderTexture = camera.targetTexture;
		// Matches the render texture size so ReadPixels copies the full frame.
		texture = new Texture2D(_renderTexture.width, _renderTexture.height, TextureFormat.ARGB32, false);

		IsActive = false;
	}

	private IEnumerator Start()
	{
		while (MainSystem.level == null || MainSystem.level.map == null || MainSystem.level.isChangeLevel)
		{
			yield return null;
		}

		MainSystem.level.map.TowerArea = this;
	}

	private Color GetPixel(Vector3 _position)
	{
		if (texture == null)
		{
			return new Color(0, 0, 0, 0);
		}

		float size = camera.orthographicSize;
		// Maps world x from -size..size onto 0..width, e.g. x = 0 lands in the middle column;
		// positions outside are clamped to the edge.
		float x = Mathf.Clamp01((_position.x / size + 1f) * 0.5f) * texture.width;
		float y = Mathf.Clamp01((_position.z / size + 1f) * 0.5f) * texture.height;

		return texture.GetPixel((int)x, (int)y);
	}

	/// <summary>
	/// 해당 위치에 타워의 시야가 있는지 확인한다
	/// </summary>
	/// <param name="_position">확인 할 위치</param>
	/// <returns>타워의 시야가 켜져 있는지 여부</returns>
	public bool GetValue(Vector3 _position)
	{
		// A red channel of zero means the tower's vision covers this position.
		return (GetPixel(_position).r.Approximately(0f) == true);
	}

	private void CreateTexture()
	{
		// 현재 동작중인 렌더 텍스쳐
		RenderTexture _renderTexture = camera.targetTexture;
		RenderTexture _activeRenderTexture = RenderTexture.active;

		// 해당 렌더링 텍스쳐 활성화 후, 텍스쳐 읽어 온 뒤 원래 렌더링 텍스쳐로 복원
		RenderTexture.active = _renderTexture;
		texture.ReadPixels(new Rect(0, 0, _renderTexture.width, _renderTexture.height), 0, 0);
		texture.Apply();

		RenderTexture.active = _activeRenderTexture;
	}

	public void RefreshTexture()
	{
		SWCoroutineManager.StartSWCoroutine(this, RefreshTextureCoroutine());
	}

	public void SetLineOffsetUV(bool isReverse)
	{
		// 사라지는 기간에 이펙트에서 무늬 UV 문제가 가끔씩 발생해, 코드로 진행되는 연출 보장을 위해 별도의 코드 추가함.
		MeshRenderer meshRenderer = area.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			if (isReverse)
			{
				// The tiny offset sign only selects direction; it changes the shared material and
				// so every user of it.
				meshRenderer.sharedMaterial.SetFloat("_LineUVOffset", -0.0001f);
			}
			else
			{
				meshRenderer.sharedMaterial.SetFloat("_LineUVOffset", 0.0001f);
			}
		}
	}

	private IEnumerator RefreshTextureCoroutine()
	{
		// 한 프레임 지연시킴
		yield return null;

		CreateTexture();
	}
}
