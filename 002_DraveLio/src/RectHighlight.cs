/*
 * Stretches a bordered texture so its inner region, inside the pixel border, covers the inner rect
 * and the whole image spans the outer rect.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UITexture))]
public class RectHighlight : MonoBehaviour
{
	[SerializeField]
	private Vector4 border;

	[SerializeField]
	private UIRect outer;

	[SerializeField]
	private UIRect inner;

	private UITexture texture;

	private Rect uv;

	private void Awake()
	{
		texture = GetComponent<UITexture>();
		Texture mainTexture = texture.mainTexture;
		// A 64-pixel-wide texture with border.x of 16 gives uv.xMin = 0.25.
		uv.xMin = border.x / (float)mainTexture.width;
		uv.yMin = border.y / (float)mainTexture.height;
		uv.xMax = 1f - border.z / (float)mainTexture.width;
		uv.yMax = 1f - border.w / (float)mainTexture.height;
	}

	private void Start()
	{
		Calculate();
	}

	private void OnEnable()
	{
		Calculate();
	}

	public void Calculate()
	{
		if (!(outer == null) && !(inner == null))
		{
			Vector3[] worldCorners = outer.worldCorners;
			Vector3[] worldCorners2 = inner.worldCorners;
			// The UV scale per world unit is taken from the inner rect. The UV origin is then
			// moved back by the offset from the outer corner to the inner corner.
			Vector2 vector = new Vector2(uv.width / (worldCorners2[2].x - worldCorners2[0].x), uv.height / (worldCorners2[2].y - worldCorners2[0].y));
			texture.uvRect = new Rect
			{
				x = uv.x - vector.x * (worldCorners2[0].x - worldCorners[0].x),
				y = uv.y - vector.y * (worldCorners2[0].y - worldCorners[0].y),
				width = vector.x * (worldCorners[2].x - worldCorners[0].x),
				height = vector.y * (worldCorners[2].y - worldCorners[0].y)
			};
		}
	}
}
