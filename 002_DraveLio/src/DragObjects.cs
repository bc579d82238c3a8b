/*
 * Drives the markers shown while dragging: a set of pick effects and faction marks. Init shows the
 * mark for the local faction, turns every pick effect toward the team's side and clears the
 * selection. SetActiveAndOtherOff shows one pick effect and makes it the plane object. SetPosition
 * moves that object to the drag point, and when the fixed point is inside the tower area it also
 * shows a fixed mark there. The link arrow is switched only when that state changes. LookAt turns
 * the plane object toward a direction.
 */
using UnityEngine;

public class DragObjects : MonoBehaviour
{
	public GameObject m_PlaneObj;

	public Transform mPlaneObjTrans;

	public Transform mDestniation;

	public GameObject[] pick_effect_obj;

	[SerializeField]
	private GameObject effMarkDark;

	[SerializeField]
	private GameObject effMarkDarkFixed;

	[SerializeField]
	private GameObject effMarkLight;

	[SerializeField]
	private GameObject effMarkLightFixed;

	private bool activeLink;

	public int selectIndex { get; private set; }

	public void Init()
	{
		effMarkDark.SetActive(false);
		effMarkDarkFixed.SetActive(false);
		effMarkLight.SetActive(false);
		effMarkLightFixed.SetActive(false);
		if (UnitManager.MyFaction == TeamType.Dark)
		{
			effMarkDark.SetActive(true);
		}
		else
		{
			effMarkLight.SetActive(true);
		}
		// A team other than Dark faces +x; Dark faces -x.
		Quaternion rotation = Quaternion.LookRotation((UnitManager.MyTeam != TeamType.Dark) ? Vector3.right : Vector3.left);
		for (int i = 0; i < pick_effect_obj.Length; i++)
		{
			pick_effect_obj[i].transform.rotation = rotation;
		}
		// -1 means no pick effect is selected.
		selectIndex = -1;
	}

	public void SetDeActiveAll()
	{
		for (int i = 0; i < pick_effect_obj.Length; i++)
		{
			pick_effect_obj[i].SetActive(false);
		}
		activeLink = false;
	}

	public void SetActive(bool active)
	{
		if (mPlaneObjTrans != null)
		{
			m_PlaneObj.SetActive(active);
		}
	}

	public void SetPlaneObj(int index)
	{
		selectIndex = index;
		// selectIndex is stored even when out of range; the plane object changes only for a valid
		// index that differs from the current one.
		if (pick_effect_obj.Length > index && 0 <= index && !(pick_effect_obj[index] == m_PlaneObj))
		{
			m_PlaneObj = pick_effect_obj[index];
			mPlaneObjTrans = m_PlaneObj.transform;
		}
	}

	public void SetActiveAndOtherOff(int index)
	{
		for (int i = 0; i < pick_effect_obj.Length; i++)
		{
			pick_effect_obj[i].SetActive(i == index);
		}
		SetPlaneObj(index);
	}

	public void SetPosition(Vector3 pos, Vector3 fixedPosition)
	{
		if (mPlaneObjTrans == null)
		{
			return;
		}
		mPlaneObjTrans.position = pos;
		Vector3 vector = fixedPosition - pos;
		GameObject gameObject = effMarkDarkFixed;
		if (UnitManager.MyTeam == TeamType.Light)
		{
			gameObject = effMarkLightFixed;
		}
		gameObject.SetActive(false);
		// Offsets under 0.1 units (0.01 squared) count as none: the fixed mark stays hidden and
		// any link is dropped.
		if (vector.sqrMagnitude > 0.01f)
		{
			if (MainSystem.ui.Get<SingleModeGame>().Ground.isInsideTowerArea(fixedPosition, Tile.PositionEnum.WORLD))
			{
				Vector3 vector2 = mPlaneObjTrans.transform.InverseTransformPoint(fixedPosition);
				gameObject.SetActive(true);
				gameObject.transform.localPosition = vector2;
				mDestniation = gameObject.transform;
				// activeLink makes LinkArrowExhibitToTouchPos fire only on a change, not on every
				// drag update.
				if (!activeLink)
				{
					activeLink = true;
					UnitManager.LinkArrowExhibitToTouchPos(true);
				}
			}
			else if (activeLink)
			{
				activeLink = false;
				UnitManager.LinkArrowExhibitToTouchPos(false);
				gameObject.transform.localPosition = Vector3.zero;
				gameObject.SetActive(false);
				mDestniation = null;
			}
		}
		else if (activeLink)
		{
			activeLink = false;
			UnitManager.LinkArrowExhibitToTouchPos(false);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.SetActive(false);
			mDestniation = null;
		}
	}

	public void LookAt(Vector3 dir, float t)
	{
		if (!(mPlaneObjTrans == null))
		{
			// Vector3.Slerp clamps its factor, so t = 0.1 turns halfway toward dir in one call,
			// and any t of 0.2 or more snaps fully.
			mPlaneObjTrans.LookAt(mPlaneObjTrans.position + Vector3.Slerp(mPlaneObjTrans.forward, dir, t * 5f));
		}
	}

	public void SetScale(float scale)
	{
		base.transform.localScale = new Vector3(scale, scale, scale);
	}

	public void SetEffectColor(Color color)
	{
		// GetComponentsInChildren skips inactive objects by default, so only particle systems that
		// are currently active get recoloured.
		ParticleSystem[] componentsInChildren = base.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren)
		{
			particleSystem.startColor = color;
		}
	}
}
