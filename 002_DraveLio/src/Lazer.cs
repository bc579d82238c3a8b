/*
 * Draws a two-point beam with a LineRenderer from Source to Destination every LateUpdate, moves an
 * optional point effect to the end, and scrolls and tiles an optional second line's texture to the
 * beam's length. The Destination setter switches both optional effects on, so they only appear
 * once a destination has been assigned. When visualSets holds entries, each set covers a band of
 * beam lengths: OnEnable starts at the last set, IsResetLazer moves one set up or down when the
 * length leaves the current band, and SetLazerVisual then applies that set's width, color,
 * texture, tiling and _Direction vector.
 */
using UnityEngine;

public class Lazer : MonoBehaviour
{

	/// <summary>
	/// The z component moves the end along the normalized source-to-destination direction, and x
	/// and y are added on world axes. For example, (0, 1, 0.5) on a beam along +x moves the start
	/// 0.5 toward the destination and 1 up.
	/// </summary>
	public Vector3 OffsetSourcePos = Vector3.zero;
	public Vector3 OffsetDestinationPos = Vector3.zero;

	private Vector3 lineDirection = Vector3.zero;

	[SerializeField] private Vector2 scrollAdd = new Vector2(0.1f, 0);
	private Vector2 scrollValue = Vector2.zero;
	[SerializeField] private float tileXRatio = 3.0f;
	private Vector2 tileValue = Vector2.one;

	private LineRenderer mRenderer;
	private Transform mDest;
	/// <summary>
	/// Holds float.MaxValue until the first LateUpdate that has both ends measures the beam.
	/// </summary>
	private float distance = float.MaxValue;

	public Transform Source { get; set; }
	/// <summary>
	/// When PointEffect is assigned, the setter reads value.position, so it must not be given null
	/// in that case.
	/// </summary>
	public Transform Destination
	{
		get { return mDest;}
		set
		{
			mDest = value;
			if (PointEffect != null)
			{
				PointEffect.SetActive(true);
				PointEffectT = PointEffect.transform;
				PointEffectT.position = mDest.position;
			}
			if (scrollEffect != null)
			{
				scrollEffect.gameObject.SetActive(true);
			}

		}
	}

	public string SourceNode;
	public string DestinationNode;
	Vector3 SourcePos;
	Vector3 DestinationPos;
	public GameObject PointEffect;
	Transform PointEffectT;

	[SerializeField] LineRenderer scrollEffect;
	Material scrollEffectMat;

	int colorPropertyID;
	int texPropertyID;
	int movePropertyID;

	Material mMat;

	[HideInInspector]
	public LazerVisualSet[] visualSets;

	Vector2 texTile = Vector2.one;
	/// <summary>
	/// Open interval of beam lengths for currentIdx; IsResetLazer compares with strict inequalities
	/// against both bounds.
	/// </summary>
	Vector2 distanceRange = new Vector2(0, float.MaxValue);
	int currentIdx;

	// Use this for initialization
	void Awake ()
	{
		// Renderer.material gives this renderer its own material instance, so the tint and tiling
		// changes made later affect only this beam.
		mRenderer = GetComponent<LineRenderer>();
		mMat = mRenderer.material;
		colorPropertyID = Shader.PropertyToID("_TintColor");
		texPropertyID = Shader.PropertyToID("_MainTex");
		movePropertyID = Shader.PropertyToID("_Direction");

		if (scrollEffect != null)
		{
			scrollEffectMat = scrollEffect.material;
		}
	}

	private void OnEnable()
	{
		// Collapses both points to the origin so nothing stale is drawn before the first
		// LateUpdate.
		mRenderer.SetPosition(0, Vector3.zero);
		mRenderer.SetPosition(1, Vector3.zero);

		currentIdx = 0;
		if (visualSets != null && visualSets.Length > 0)
		{
			int lastIdx = visualSets.Length - 1;
			// Starts at the last set, whose band runs from its ditance to infinity, which fits a
			// length that begins at float.MaxValue.
			currentIdx = lastIdx;
			distanceRange.x = visualSets[lastIdx].ditance;
			distanceRange.y = float.MaxValue;

			SetLazerVisual(lastIdx);
		}
	}

	void LateUpdate()
	{
	    // Nothing is drawn or measured until both ends are set.
	    if (Source == null || Destination == null) { return; }
	    lineDirection = Destination.position - Source.position;
	    lineDirection = lineDirection.normalized;

	    SourcePos = Source.position + lineDirection * OffsetSourcePos.z;
	    SourcePos.y += OffsetSourcePos.y;
	    SourcePos.x += OffsetSourcePos.x;

	    DestinationPos = Destination.position + lineDirection * OffsetDestinationPos.z;
	    DestinationPos.y += OffsetDestinationPos.y;
	    DestinationPos.x += OffsetDestinationPos.x;

	    mRenderer.SetPosition(0, SourcePos);
	    mRenderer.SetPosition(1, DestinationPos);
	    if (PointEffectT != null) { PointEffectT.position = DestinationPos; }
	    distance = Vector3.Distance(DestinationPos, SourcePos);

	    if (scrollEffect != null)
	    {
	        scrollEffect.SetPosition(0, SourcePos);
	        scrollEffect.SetPosition(1, DestinationPos);

	        // The offset grows by scrollAdd once per frame, not per second.
	        scrollValue += scrollAdd;
	        scrollEffectMat.SetTextureOffset("_MainTex", scrollValue);

	        // Repeats scale with length so texel density stays constant, e.g. 4 units × 3.0 gives
	        // 12 repeats.
	        tileValue.x = distance * tileXRatio;
	        scrollEffectMat.SetTextureScale("_MainTex", tileValue);
	    }

	    if (IsResetLazer()) { SetLazerVisual(currentIdx);} // reset texture ratio, width, color
	}

	/// <summary>
	/// Only has an effect when there are no visual sets; otherwise SetLazerVisual controls the
	/// color.
	/// </summary>
	public void SetColor(Color _color)
	{
		if (visualSets == null || visualSets.Length <= 0)
		{
			if (mMat.HasProperty(colorPropertyID))
			{
				mMat.SetColor(colorPropertyID, _color);
			}
		}
	}

	/// <summary>
	/// Returns true only when the length has left the band. The index moves one step per call, so a
	/// large jump in length takes several frames. With ditance 5, 10, 20 and index 2 (band 20..∞),
	/// a length of 12 gives index 1 and band 10..20; a length of 3 on the next frame gives index 0
	/// and band 0..10.
	/// </summary>
	bool IsResetLazer()
	{
		if (visualSets == null) { return false; }
		if (visualSets.Length <= 0) { return false; }

		if (visualSets[currentIdx].keepTileRatio && mMat.HasProperty(texPropertyID))
		{
			// Tile x grows with length relative to the set's ditance, e.g. 500 × (10 / 5) = 1000.
			texTile.x = visualSets[currentIdx].tile.x * (distance / visualSets[currentIdx].ditance);
			mMat.SetTextureScale("_MainTex", texTile);
		}

		// Check if lazer has to change distance range
		if (distanceRange.x < distance && distance < distanceRange.y) { return false; }

		if (distance <= distanceRange.x)
		{
			distanceRange.y = distanceRange.x;
			currentIdx = Mathf.Clamp(currentIdx - 1, 0, visualSets.Length - 1);
			if (currentIdx == 0)
			{
				distanceRange.x = 0.0f;
			}
			else
			{
				distanceRange.x = visualSets[currentIdx].ditance;
			}
			// texTile.y is only written to the material by the keepTileRatio scaling on later
			// frames.
			texTile.y = visualSets[currentIdx].tile.y;

		    return true;
		}
		else if (distance >= distanceRange.y)
		{
			distanceRange.x = distanceRange.y;
			currentIdx = Mathf.Clamp(currentIdx + 1, 0, visualSets.Length - 1);
			if (currentIdx == visualSets.Length - 1)
			{
				distanceRange.y = float.MaxValue;
			}
			else
			{
				// The upper bound is the next set's ditance, so the sets must be ordered by
				// increasing ditance for the bands to be contiguous.
				distanceRange.y = visualSets[currentIdx + 1].ditance;
			}
			texTile.y = visualSets[currentIdx].tile.y;

		    return true;
		}
        return false;
	}

	void SetLazerVisual(int idx)
	{
		// Uses the same width at both ends of the line.
		if(mRenderer)
			mRenderer.SetWidth(visualSets[idx].width, visualSets[idx].width);
		
		if (mMat.HasProperty(colorPropertyID))
		{
			mMat.SetColor(colorPropertyID, visualSets[idx].color);
		}
		if (mMat.HasProperty(texPropertyID) && visualSets[idx].texture != null)
		{
			mMat.SetTexture(texPropertyID, visualSets[idx].texture);
		}
		if (mMat.HasProperty(texPropertyID))
		{
			mMat.SetTextureScale("_MainTex", visualSets[idx].tile);
		}
		if (mMat.HasProperty(movePropertyID))
		{
			mMat.SetVector(movePropertyID, visualSets[idx].move);
		}
	}


	/// <summary>
	/// One band's look. ditance is the band's lower bound, except for index 0, whose lower bound is
	/// 0.
	/// </summary>
	[System.Serializable]
	public class LazerVisualSet
	{
		public Texture texture;
		public float ditance = 5.0f;

		public float width = 0.2f;

		public Color color = Color.white;

		public Vector2 tile = new Vector2(500, 1.0f);
		public bool keepTileRatio = true;

		// xy -> 현재 높이의 starting UV / zw -> 현재 높이의 ending UV
		public Vector4 move = new Vector4(-4, 0, 4, 0);
	}
}
