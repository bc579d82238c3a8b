/*
 * Creates one damage alert item for each targetable structure, chosen by the saved
 * TowerDamageAlert setting, and stores the items by entity ID. OnAttack shows the item for a tower
 * or nexus that was hit, raises its depth above the other visible alerts and updates its health
 * display. Screen and exclusion rectangles are kept in screen-centered pixel coordinates for the
 * items to read.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerDamageAlert : MonoBehaviour
{
	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private Transform root;

	private ListMap<int, TowerDamageAlertItem> items = new ListMap<int, TowerDamageAlertItem>();

	private Rect screenRect;
	public Rect ScreenRect { get { return screenRect; } }

	private List<Rect> excludeRects = new List<Rect>();
	public List<Rect> ExcludeRects { get { return excludeRects; } }

	private List<Rect> transRects = new List<Rect>();
	public List<Rect> TransRects { get { return transRects; } }

	private int currentDepth;

	private TowerDamageAlertType alertType;

	void Start()
	{
		Vector2 scrPixel = MainSystem.SCREEN_PIXEL_SIZE;
		float betweenX = scrPixel.x * 0.5f;
		float betweenY = scrPixel.y * 0.5f;
		// Origin at the screen center: 1920x1080 gives (-960, -540, 1920, 1080).
		screenRect = new Rect(-betweenX, -betweenY, scrPixel.x, scrPixel.y);
	}

	void Update()
	{
	}

	public void InitData()
	{
		// With no saved key, alertType keeps its current value, starting at the enum's zero value.
		if (DraveLioDK.HasKey("TowerDamageAlert"))
		{
			alertType = (TowerDamageAlertType)DraveLioDK.GetInt("TowerDamageAlert", 0);
		}
		if (alertType == TowerDamageAlertType.Nothing)
		{
			return;
		}

		Vector2 scrPixel = MainSystem.SCREEN_PIXEL_SIZE;
		float betweenX = scrPixel.x * 0.5f;
		float betweenY = scrPixel.y * 0.5f;
		// Centered coordinates. At 1920x1080 the first rectangle spans x 240..960 and y -540..-295
		// in the bottom-right corner.
		excludeRects.Add( new Rect(betweenX - 720, -betweenY + 0, 720, 245));
		excludeRects.Add( new Rect(betweenX-160, -betweenY+245, 160, 120));

		transRects.Add( new Rect(-betweenX+0, betweenY - 280, 280, 280));
		transRects.Add( new Rect(-193, betweenY + -80, 386, 80));
		
		for (int i = 0; i < UnitManager.UnitList.Count; ++i)
		{
			Unit unit = UnitManager.UnitList.GetAt(i);
			if (unit == null)
			{
				continue;
			}

			if (false == unit.UnitType.IsTargetStructure())
			{
				continue;
			}
			
			// Already tracked structures are skipped, so calling this again only adds new ones.
			if (items.ContainsKey(unit.EntityID) == true)
			{
				continue;
			}

			var obj= ResourceManager.Instantiate(itemPrefab);
			if (null == obj)
				continue;
			// Friendly keeps only same-team structures and Enemy keeps only the other team. Other
			// non-Nothing types keep all of them.
			if (alertType == TowerDamageAlertType.Friendly && unit.IsSameTeam() == false)
			{
				continue;
			}
			if (alertType == TowerDamageAlertType.Enemy && unit.IsSameTeam() == true)
			{
				continue;
			}
			TowerDamageAlertItem item = obj.GetComponent<TowerDamageAlertItem>();
			item.Init(unit, this);
			items.Add(unit.EntityID, item);
			item.transform.SetTransform(root, Vector3.zero, Quaternion.identity, Vector3.one);
		}
	}

	public void OnAttack(int entityID)
	{
		if (items.ContainsKey(entityID) == false)
		{
			return;
		}

		int cnt = 0;
		for (int i = 0; i < items.Count; ++i)
		{
			if (items.GetAt(i).IsActive)
			{
				cnt++;
			}
		}
		// When no alert is visible the depth returns to 0. Otherwise each hit gets the next depth,
		// so the newest alert sorts above the others.
		if (cnt <= 0)
		{
			currentDepth = 0;
		}
		else
		{
			currentDepth++;
		}
		
		GameEntityMajorType type = items[entityID].EntityType;
		// Items exist for any targetable structure, but only towers and nexuses show an alert.
		if (type != GameEntityMajorType.Entity_Tower && type != GameEntityMajorType.Entity_Nexus)
		{
			return;
		}

		if (items[entityID].gameObject.activeSelf == false)
		{
			items[entityID].gameObject.SetActive(true);
		}

		items[entityID].OnAttack(currentDepth);

		Unit unit = UnitManager.GetUnit(entityID);
		if (unit)
		{
			// 등대의 2차 체력 때문에 추가했다.
			if (System.Math.Max(unit.property.SecondHp, 0) > 0)
			{
				// Health is clamped to 0..max before display. Example: Hp 1200 with MaxHp 1000
				// shows 1000, and Hp -5 shows 0.
				items[entityID].UpdateData(System.Math.Max(System.Math.Min(unit.property.SecondHp, unit.property.MaxSecondHp), 0), unit.property.MaxSecondHp);
			}
			else
			{
				items[entityID].UpdateData(System.Math.Max(System.Math.Min(unit.property.Hp, unit.property.MaxHp), 0), unit.property.MaxHp);
			}
		}
	}

	/// <summary>
	/// After this no item is active, so the next OnAttack resets the depth to 0.
	/// </summary>
	public void DisableAllItem()
	{
		for (int i = 0; i < items.Count; ++i)
		{
			if (items.GetAt(i).gameObject.activeSelf)
			{
				items.GetAt(i).gameObject.SetActive(false);
			}
		}
	}
}
