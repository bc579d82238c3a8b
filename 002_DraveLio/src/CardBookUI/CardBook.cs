/*
 * Drives the card collection screen: it loads the enabled cards once, filters and sorts them into
 * a visible list by page (normal or foil) and by the faction, era, grade, type and category
 * toggles, and gives the count to a scroll controller that fills rows through CreateListCard and
 * UpdateListCard. Start resets every toggle, builds the card list and the foil lookup, wires the
 * scroll callbacks and shows the first page, then sets isInitialize, which LoadingProcess waits
 * for. Page and filter changes rebuild the list through UpdateListUI. Card clicks open a foil info
 * popup or a command popup, and back or PrevLoadLevel fades to the previous scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace CardBookUI
{
	/// <summary>
	/// Its public On...Click methods take user input and end in ChangePage or UpdateListUI.
	/// </summary>
	public class CardBook : SceneUIRoot
	{
		/// <summary>
		/// Values double as indexes into tabToggle in ChangePage and are parsed by name in
		/// LoadingProcess.
		/// </summary>
		public enum PageEnum
		{
			NORMAL = 0,
			FOIL = 1
		}

		/// <summary>
		/// Maps a grade to its gradeToggle index; index 0 is kept for the "all" toggle, which
		/// UpdateFilterToggle treats as a master switch.
		/// </summary>
		private readonly Dictionary<CardGradeEnum, int> gradeTable = new Dictionary<CardGradeEnum, int> {
			{ CardGradeEnum.LEADER, 1 },
			{ CardGradeEnum.UNIQUE, 2 },
			{ CardGradeEnum.EPIC, 3 },
			{ CardGradeEnum.RARE, 4 },
			{ CardGradeEnum.COMMON, 5 },
		};

		/// <summary>
		/// Maps a card TYPE to a typeToggle index, again leaving 0 for "all"; types 2 and 3 share
		/// toggle 2, types 4 and 5 share toggle 3, and a type missing here is never filtered out.
		/// </summary>
		private readonly Dictionary<int, int> typeTable = new Dictionary<int, int> {
			{ 1, 1 },
			{ 2, 2 },
			{ 3, 2 },
			{ 4, 3 },
			{ 5, 3 },
			{ 6, 4 },
		};

		/// <summary>
		/// One object per page, indexed by the PageEnum value.
		/// </summary>
		[SerializeField]
		GameObject[] tabToggle;

		[SerializeField]
		UITable factionGrid;

		[SerializeField]
		UIToggle[] factionToggle;

		[SerializeField]
		UIToggle[] groupToggle;

		[SerializeField]
		UIPlayTween[] groupTween;

		[SerializeField]
		UIToggle[] eraToggle;

		[SerializeField]
		UIToggle[] gradeToggle;

		[SerializeField]
		UIToggle[] typeToggle;

		[SerializeField]
		UIToggle[] categoryToggle;

		[SerializeField]
		GameObject normalToggle;

		[SerializeField]
		GameObject foilToggle;

		[SerializeField]
		UIScrollView listScroll;

		[SerializeField]
		CardListItem listPrefab;

		[SerializeField]
		Transform listParent;

		/// <summary>
		/// Shown only while no card passes the filters.
		/// </summary>
		[SerializeField]
		GameObject emptyToggle;

		[SerializeField]
		Collider2D filterCollider;

		[SerializeField]
		GameObject filterToggle;

		/// <summary>
		/// Set at the end of Start; LoadingProcess waits on it.
		/// </summary>
		bool isInitialize;

		PageEnum pageType = PageEnum.NORMAL;

		/// <summary>
		/// Every card that is not disabled, filled once in Start; visibleList is rebuilt from it on
		/// each filter or page change.
		/// </summary>
		List<CardProperty> totalList = new List<CardProperty>();

		List<CardProperty> visibleList = new List<CardProperty>();

		/// <summary>
		/// Card id to foil equipment id; only cards with an entry here appear on the foil page.
		/// </summary>
		Dictionary<int, int> foilIdTable = new Dictionary<int, int>();

		ScrollController<CardListItem> listScrollCtrl = new ScrollController<CardListItem>();

		TooltipUtil filterTooltip = new TooltipUtil();


		protected override void Awake()
		{
			base.Awake();

			emptyToggle.SetActive(false);
		}

		protected override IEnumerator Start()
		{
			// Defaults: faction and era start on their "all" entry at index 0, groups closed, and
			// every grade, type and category toggle on.
			for ( int i = 0; i < factionToggle.Length; i++ )
			{
				factionToggle[i].Start();
				factionToggle[i].value = (i == 0);
			}

			for ( int i = 0; i < groupToggle.Length; i++ )
			{
				groupToggle[i].Start();
				groupToggle[i].value = false;
			}

			for ( int i = 0; i < groupTween.Length; i++ )
			{
				groupTween[i].Play(false);
			}

			for ( int i = 0; i < eraToggle.Length; i++ )
			{
				eraToggle[i].Start();
				eraToggle[i].value = (i == 0);
			}

			for ( int i = 0; i < gradeToggle.Length; i++ )
			{
				gradeToggle[i].Start();
				gradeToggle[i].value = true;
			}

			for ( int i = 0; i < typeToggle.Length; i++ )
			{
				typeToggle[i].Start();
				typeToggle[i].value = true;
			}

			for ( int i = 0; i < categoryToggle.Length; i++ )
			{
				categoryToggle[i].Start();
				categoryToggle[i].value = true;
			}

			// The filter panel follows the tooltip's open and close events; the tooltip starts
			// closed.
			filterTooltip.SetExcept(filterCollider);
			filterTooltip.OnOpenEvent += OpenFilter;
			filterTooltip.OnCloseEvent += CloseFilter;
			filterTooltip.Close();

			// Data and scroll callbacks must be in place before ChangePage, because ChangePage
			// rebuilds the list straight away.
			InitTotalList();
			InitFoilIdTable();

			listScrollCtrl.CreateItem += CreateListCard;
			listScrollCtrl.UpdateItem += UpdateListCard;

			ChangePage(pageType);

			// isInitialize is set only after the base Start coroutine has finished.
			yield return StartCoroutine(base.Start());

			this.isInitialize = true;
		}

		/// <summary>
		/// Hands the close fade to MainSystem.RunSystemCoroutine and returns after one frame
		/// without waiting for it.
		/// </summary>
		public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
		{
			MainSystem.RunSystemCoroutine(this.CloseAsync());
			yield return null;
		}

		protected override void Update()
		{
			base.Update();

			factionGrid.Reposition();
		}

		/// <summary>
		/// Appends without clearing, so it runs once, from Start.
		/// </summary>
		private void InitTotalList()
		{
			IListMap<int, CardProperty> list = GameBridge.GetCardContainer();
			for ( int i = 0; i < list.Count; i++ )
			{
				CardProperty prop = list.GetAt(i);
				if ( prop.IsDisabled == false )
				{
					totalList.Add(prop);
				}
			}
		}

		/// <summary>
		/// Keys the table by EQUIP_VALUE, which the list code matches against CARD_ID, and stores
		/// EQUIP_ID as the foil id; a repeated EQUIP_VALUE keeps the last entry, and a null list
		/// leaves the table empty.
		/// </summary>
		private void InitFoilIdTable()
		{
			ListMap<int, Equipment.Property> foilList = GameBridge.GetEquipmentList(Equipment.SubType.FoilCard);
			if ( foilList != null )
			{
				for ( int i = 0; i < foilList.Count; i++ )
				{
					Equipment.Property prop = foilList.GetAt(i);
					foilIdTable[prop.EQUIP_VALUE] = prop.EQUIP_ID;
				}
			}
		}

		/// <summary>
		/// Stores the page, shows only its tab and page marker, closes the filter tooltip and
		/// rebuilds the list; the click handlers and LoadingProcess call it only when the page
		/// changes.
		/// </summary>
		void ChangePage(PageEnum _pageType)
		{
			pageType = _pageType;

			for ( int i = 0; i < tabToggle.Length; i++ )
			{
				tabToggle[i].SetActive(i == (int)pageType);
			}

			normalToggle.SetActive(pageType == PageEnum.NORMAL);
			foilToggle.SetActive(pageType == PageEnum.FOIL);

			filterTooltip.Close();

			UpdateListUI();
		}

		/// <summary>
		/// True when any of the card's categories has its toggle on; only values from 1 to
		/// categoryToggle.Length - 1 count, so with five toggles the categories {0, 3} pass only if
		/// categoryToggle[3] is on, and a card with no category in range is hidden.
		/// </summary>
		bool IsCategoryEnabled(CardProperty _property)
		{
			for ( int i = 0; i < _property.CATEGORY.Length; i++ )
			{
				int category = _property.CATEGORY[i].Value;
				if ( category != 0 && category > 0 && category < categoryToggle.Length )
				{
					if ( categoryToggle[category].value == true )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Rebuilds visibleList from totalList through the era/faction filter and then the page
		/// filter, sorts it, and resets the scroll controller to the new count.
		/// </summary>
		void UpdateListUI()
		{
			this.visibleList.Clear();

			for ( int i = 0; i < this.totalList.Count; i++ )
			{
				// Filter - Era
				CardProperty prop = totalList[i];
				// Era "all" selected: cards are filtered by faction, where faction "all" at index
				// 0 lets every card through and otherwise the toggle at the card's FACTION index
				// decides.
				if ( eraToggle[0].value == true )
				{
					// 전체 소속 (최초, 신규, 라이트, 다크)
					if ( factionToggle[0].value == false && factionToggle[(int)(prop.FACTION)].value == false )
					{
						continue;
					}
				}
				else if ( prop.ERA >= 0 && prop.ERA < eraToggle.Length )
				{
					// 그 외 소속 (최초, 신규)
					if ( eraToggle[prop.ERA].value == false )
					{
						continue;
					}
				}
				else if ( prop.ERA == CardEraEnum.Dark_Side.ToInt() )
				{
					// A specific era picked: an era inside the toggle range is decided by its own
					// era toggle, while dark-side and light-side eras are decided by the faction
					// toggle of that team, and any other era passes.
					if ( factionToggle[TeamType.Dark.ToInt()].value == false )
					{
						continue;
					}
				}
				else if ( prop.ERA == CardEraEnum.Light_Side.ToInt() )
				{
					if ( factionToggle[TeamType.Light.ToInt()].value == false )
					{
						continue;
					}
				}

				// Filter - Page & Toggles
				if ( pageType == PageEnum.FOIL )
				{
					// The foil page shows only cards with a foil entry; grade, type and category
					// filters apply only on the normal page.
					if ( foilIdTable.ContainsKey(prop.CARD_ID) == false )
					{
						continue;
					}
				}
				else if ( pageType == PageEnum.NORMAL )
				{
					int gradeIdx;
					// A grade missing from gradeTable skips this check; EPIC maps to index 3, so
					// an epic card is hidden while gradeToggle[3] is off.
					if ( gradeTable.TryGetValue((CardGradeEnum)prop.GRADE.Value, out gradeIdx) == true )
					{
						if ( gradeToggle[gradeIdx].value == false )
						{
							continue;
						}
					}

					int typeIdx;
					// TYPE 5 maps to toggle 3, so it is hidden together with TYPE 4.
					if ( typeTable.TryGetValue(prop.TYPE, out typeIdx) == true )
					{
						if ( typeToggle[typeIdx].value == false )
						{
							continue;
						}
					}

					if ( IsCategoryEnabled(prop) == false )
					{
						continue;
					}
				}

				this.visibleList.Add(prop);
			}

			// Ordered by grade, with card id breaking ties.
			this.visibleList.Sort((_a, _b) => {
				int ret = CardProperty.CompareGrade(_a, _b);
				if ( ret == 0 )
				{
					ret = CardProperty.CompareCardId(_a, _b);
				}
				return ret;
			});

			// The controller is cleared and re-initialised on every rebuild before it receives the
			// new item count.
			listScrollCtrl.Clear(true);
			listScrollCtrl.Initialize(listParent, listScroll.panel, listScroll);

			listScrollCtrl.SetDataCount(this.visibleList.Count);
			listScrollCtrl.Update(null);

			emptyToggle.SetActive(visibleList.Count <= 0);
		}

		/// <summary>
		/// Runs on the scroll controller's CreateItem event: instantiates the row prefab, hooks
		/// each card's click to OnCardClick and turns off the restriction, selection, drag and
		/// availability markers.
		/// </summary>
		private CardListItem CreateListCard()
		{
			CardListItem item = ResourceManager.Instantiate(listPrefab);
			item.Init();

			for ( int i = 0; i < item.Length; i++ )
			{
				CardItem card = item[i];
				card.OnClickEvent += OnCardClick;

				card.UpdateRestrictUI(false);
				card.UpdateSelectUI(false);
				card.UpdateDragUI(false);
				card.UpdateNotFoundUI(false, true);
				card.UpdateAvailableUniqueUI(false);
				card.UpdateAvailableBaseEraUIProc(false);
				card.UpdateAvailableStartEraUIProc(false);
			}

			return item;
		}

		/// <summary>
		/// Fills row _index: slot i shows visibleList[_index * row length + i], and slots past the
		/// end are hidden; with 4 cards per row, row 2 shows items 8 to 11, and if the list holds
		/// 10 items the last two slots are hidden.
		/// </summary>
		private void UpdateListCard(int _index, CardListItem _list)
		{
			for ( int i = 0; i < _list.Length; i++ )
			{
				CardItem card = _list[i];
				int dataIdx = _index * _list.Length + i;
				if ( dataIdx < 0 || dataIdx >= visibleList.Count )
				{
					card.SetActive(false);
				}
				else
				{
					CardProperty prop = visibleList[dataIdx];
					CardData userdata = MainSystem.user.GetCard(prop.CARD_ID);
					bool isNotFound = (userdata == null);

					// Cards are laid out in a horizontal line, 244.26 units apart within the row.
					card.transform.localPosition = new Vector3(244.26f * i, 0f);

					// Cost and lock tier always show; the foil page passes the foil id from
					// foilIdTable, 0 when missing, and the normal page adds level only for owned
					// cards.
					CardInfoEnum info = CardInfoEnum.COST | CardInfoEnum.LOCK_TIER;
					if ( this.pageType == PageEnum.FOIL )
					{
						int foilId;
						foilIdTable.TryGetValue(prop.CARD_ID, out foilId);

						card.UpdateUI(prop.CARD_ID, foilId, info);
					}
					else
					{
						if ( isNotFound == false )
						{
							info |= CardInfoEnum.LEVEL;
						}

						card.UpdateUI(prop.CARD_ID, 0, info);
					}

					card.SetActive(true);
					// Every card shows level 1 and count 0.
					card.UpdateLevelUI(1);
					card.UpdateCountUI(0);

					string badge = string.Empty;

					if ( this.pageType == PageEnum.FOIL )
					{
						// On the foil page a card is grayed unless the user owns it with a
						// non-zero foil id; the || skips GetFoilId when userdata is null.
						card.UpdateGrayUI(true, isNotFound || userdata.GetFoilId() == 0);
						card.UpdateGrayLeaderUI(isNotFound || userdata.GetFoilId() == 0);

						// A positive stored value under the card's NewFoilCard key shows a "!"
						// badge; OnCardClick resets it to 0.
						if ( DraveLioDK.GetInt(string.Format("Collection.NewFoilCard.{0}", prop.CARD_ID), 0) > 0 )
						{
							badge = "!";
						}
					}
					else
					{
						card.UpdateGrayUI(true, isNotFound);
						card.UpdateGrayLeaderUI(isNotFound);
					}

					card.UpdateBadgeUI(badge);

					if ( isNotFound == false )
					{
						card.UpdateLock2UI(false);
					}
					else
					{
						// An unowned card shows the lock while the user's tier for its faction,
						// divided by 100, is below UnlockTier; a tier of 300 gives 3, which
						// unlocks cards with UnlockTier up to 3.
						bool isEnable = (MainSystem.user.GetTier(card.FactionId) / 100 >= card.UnlockTier);
						card.UpdateLock2UI(!isEnable);
					}
				}
			}
		}

		/// <summary>
		/// Flips the clicked toggle and treats index 0 as the "all" switch: flipping it copies its
		/// new value to every non-zero grade, type and category toggle, and flipping any other sets
		/// index 0 of the clicked list on only if all those toggles are on. Returns false and
		/// changes nothing when the toggle is not in the list.
		/// </summary>
		bool UpdateFilterToggle(UIToggle[] _list, UIToggle _item)
		{
			int index = Array.IndexOf(_list, _item);
			if ( index < 0 )
			{
				return false;
			}

			_item.value = !_item.value;
			if ( index == 0 )
			{
				for ( int i = 1; i < gradeToggle.Length; i++ )			gradeToggle[i].value = _item.value;
				for ( int i = 1; i < typeToggle.Length; i++ )			typeToggle[i].value = _item.value;
				for ( int i = 1; i < categoryToggle.Length; i++ )		categoryToggle[i].value = _item.value;
			}
			else
			{
				bool isAllOn = true;
				for ( int i = 1; i < gradeToggle.Length; i++ )			isAllOn = isAllOn && gradeToggle[i].value;
				for ( int i = 1; i < typeToggle.Length; i++ )			isAllOn = isAllOn && typeToggle[i].value;
				for ( int i = 1; i < categoryToggle.Length; i++ )		isAllOn = isAllOn && categoryToggle[i].value;

				_list[0].value = isAllOn;
			}

			UpdateListUI();
			return true;
		}

		/// <summary>
		/// Makes the clicked era the only one on; returns false without rebuilding the list when it
		/// is already on or not in the list.
		/// </summary>
		bool UpdateEraToggle(UIToggle[] _list, UIToggle _item)
		{
			if ( _item.value == true )
			{
				return false;
			}

			int index = Array.IndexOf(_list, _item);
			if ( index < 0 )
			{
				return false;
			}

			for ( int i = 0; i < _list.Length; i++ )
			{
				_list[i].value = (i == index);
			}

			UpdateListUI();
			return true;
		}
		void OpenFilter()
		{
			filterToggle.SetActive(true);
		}

		void CloseFilter()
		{
			filterToggle.SetActive(false);
		}

		public void OnNormalClick()
		{
			if ( pageType != PageEnum.NORMAL )
			{
				ChangePage(PageEnum.NORMAL);
			}
		}

		public void OnFoilClick()
		{
			if ( pageType != PageEnum.FOIL )
			{
				ChangePage(PageEnum.FOIL);
			}
		}

		/// <summary>
		/// Makes the clicked faction the only one on, unless it is already on. When the group is
		/// null or closed, it opens only that group and plays only its tween, so a null group
		/// closes all of them. It also resets the era filter to "all" so UpdateListUI takes the
		/// faction branch.
		/// </summary>
		public void OnFactionClick(UIToggle _toggle, UIToggle _group, UIPlayTween _tween)
		{
			if ( _toggle.value == false )
			{
				for ( int i = 0; i < factionToggle.Length; i++ )
				{
					factionToggle[i].value = (factionToggle[i] == _toggle);
				}
			}

			if ( _group == null || _group.value == false)
			{
				for ( int i = 0; i < groupToggle.Length; i++ )
				{
					groupToggle[i].value = (groupToggle[i] == _group);
				}

				for ( int i = 0; i < groupTween.Length; i++ )
				{
					groupTween[i].Play(groupTween[i] == _tween);
				}
			}

			for ( int i = 0; i < eraToggle.Length; i++ )
			{
				eraToggle[i].value = (i == 0);
			}

			UpdateListUI();
		}

		public void OnEraClick(UIToggle _toggle)
		{
			// Era and faction filters exclude each other, so picking an era clears every faction
			// toggle, except that era "all" turns on faction "all".
			for ( int i = 0; i < factionToggle.Length; i++ )
			{
				factionToggle[i].value = (i == 0 && _toggle == eraToggle[0]);
			}

			UpdateEraToggle(eraToggle, _toggle);
		}

		public void OnGradeClick(UIToggle _toggle)
		{
			UpdateFilterToggle(gradeToggle, _toggle);
		}

		public void OnTypeClick(UIToggle _toggle)
		{
			UpdateFilterToggle(typeToggle, _toggle);
		}

		public void OnCategoryClick(UIToggle _toggle)
		{
			UpdateFilterToggle(categoryToggle, _toggle);
		}

		/// <summary>
		/// Foil page: opens the foil popup, clears the card's new-foil flag and badge, and asks the
		/// alarm to recheck collection news; normal page: opens the command popup for the card.
		/// </summary>
		void OnCardClick(CardItem _item)
		{
			if ( pageType == PageEnum.FOIL )
			{
				FoilCardInfoPopup.Show(_item.CardId, _item.FoilId);

				DraveLioDK.SetInt(string.Format("Collection.NewFoilCard.{0}",_item.CardId), 0);
				_item.UpdateBadgeUI(null);
				MainSystem.alarm.CheckCollectionNews();
			}
			else
			{
				CardCommandPopup popup = MainSystem.ui.main.Popup.CreatePopup<CardCommandPopup>();
				popup.UpdateUI(_item, CardInfoEnum.COST | CardInfoEnum.LEVEL | CardInfoEnum.CARD_BOOK);
			}
		}

		public void OnFilterClick()
		{
			filterTooltip.Toggle(UICamera.currentTouch.current);
		}

		public void OnBackClick()
		{
			MainSystem.RunSystemCoroutine(this.CloseAsync());
		}

		protected override void OnDestroy()
		{
			filterTooltip.Close();

			base.OnDestroy();
		}

		public override IEnumerator LoadingProcess(string parameter)
		{
			// Start()이 끝나기전에 LoadingProcess()가 실행될 수 있기 때문에,
			// 아래 UI 호출로직이 실행되도록 보장한다.
			while ( this.isInitialize == false )
			{
				yield return null;
			}

			MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.More);

			// An empty parameter keeps the current page and skips the base LoadingProcess;
			// otherwise "FOIL" switches to the foil page, and a string that fails to parse falls
			// back to NORMAL.
			if ( parameter != string.Empty )
			{
				PageEnum pageType = PageEnum.NORMAL;
				try
				{
					pageType = (PageEnum)Enum.Parse(typeof(PageEnum), parameter);
				}
				catch ( Exception )
				{
					pageType = PageEnum.NORMAL;
				}

				if ( this.pageType != pageType )
				{
					ChangePage(pageType);
				}

				yield return base.LoadingProcess(parameter);
			}
		}

		/// <summary>
		/// Camera events and the back button stay locked while the fade to the card book scene
		/// runs; the using scopes release both locks once the fade coroutine completes.
		/// </summary>
		public static IEnumerator OpenAsync()
		{
			using ( var rayBlock = DisableCameraEventScope.Lock() )
			using ( var backButtonBlock = BackButtonScope.Lock() )
			{
				yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.CardBook));
			}
		}

		/// <summary>
		/// Same locking as OpenAsync, fading to whatever scene MainSystem.GetPrevScene returns.
		/// </summary>
		private IEnumerator CloseAsync()
		{
			using ( var rayBlock = DisableCameraEventScope.Lock() )
			using ( var backButtonBlock = BackButtonScope.Lock() )
			{
				yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(MainSystem.GetPrevScene()));
			}
		}
	}
}
