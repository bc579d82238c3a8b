/*
 * Fills and places an NGUI tooltip that lists what a card pack or a single reward holds: gold and
 * cash ranges, a normal-card count, up to three fixed-grade card slots, and the extra amounts a
 * boost adds. Each UpdateUI overload moves the tooltip to a world position and writes the labels.
 * It switches rows on or off through the toggles, sizes topWidget, asks the table to reposition,
 * and sets updatePos. The next LateUpdate then adds pos_offset once, mirrored by screen side when
 * useFlip is set. SetOffset and SetUseFlip therefore affect placement only if they are called
 * before that LateUpdate runs.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class CardPackTooltip : CommonTooltip
	{
		[SerializeField] private UITable cardPackTable;
		[SerializeField] private Transform[] tableColumns;
		[SerializeField] private UILabel cardPackNameLabel;
		[SerializeField] private UILabel goldLabel;
		[SerializeField] private UILabel cashLabel;
		[SerializeField] private UISprite cardImg;
		[SerializeField] private UILabel cardLabel;
		
		[Header("Groups")]
		[SerializeField] private UIWidget topWidget;
		[SerializeField] private GameObject titleGroup;
		[SerializeField] private UIToggle goldToggle;
		[SerializeField] private UIToggle cashToggle;
		[SerializeField] private UIToggle cardToggle;
		[SerializeField] private UIToggle fixInfoToggle;
		[SerializeField] private UISprite[] fixGradeSprite;
		[SerializeField] private UILabel[] fixGradeLabel;
		
		[Header("Booster")]
		[SerializeField] private GameObject goldAddedGroup;
		[SerializeField] private UILabel goldAddedLabel;
		[SerializeField] private UILabel goldAddedValueLabel;
		[SerializeField] private GameObject cashAddedGroup;
		[SerializeField] private UILabel cashAddedLabel;
		[SerializeField] private UILabel cashAddedValueLabel;

		[SerializeField] private UILabel cardAddedLabel;
		[SerializeField] private UILabel[] fixGradeAddedLabel;

		[SerializeField] private Vector3 pos_offset = Vector3.zero;
		private bool useFlip = true;
		
		private bool updatePos = false;
		
		public override void Awake()
		{
			base.Awake();
			
			// Stacks the columns 50 units apart from 0, so three columns sit at y 0, 50 and 100.
			float columeY = 0f;
			for (int count = 0; count < tableColumns.Length; ++count)
			{
				tableColumns[count].SetLocalPositionY(columeY);
				columeY += 50f;
			}
			
			// Each table reposition re-anchors the background, so the background follows the
			// table's new size.
			cardPackTable.onReposition += () =>
				{
					backgroundSprite.UpdateAnchors();
				};
		}
		
		// show always sequency so use late update.
		private void LateUpdate()
		{
			// The offset is applied only once per UpdateUI call, because updatePos is cleared at
			// the end; without that it would be added every frame.
			if(!updatePos)
				return;
			
			if(useFlip)
			{
				// The y offset is kept and the x offset points away from the screen side. With
				// pos_offset (30, 10), a tooltip at world x -0.5 moves by (+30, +10), and one at x
				// 0.4 moves by (-30, +10) with its background flipped both ways.
				Vector3 flip_offset = new Vector3(0f, pos_offset.y);
				if(transform.position.x < 0)
				{
					flip_offset.x = pos_offset.x;
				}
				else
				{
					backgroundSprite.flip = UIBasicSprite.Flip.Both;
					flip_offset.x = -pos_offset.x;
				}
				
				transform.localPosition += flip_offset;
			}
			else
			{
				transform.localPosition += pos_offset;
			}
			
			updatePos = false;
		}

		/// <summary>
		/// Shows a whole pack at a fixed width of 320 with the title. No boost applies and the
		/// normal-card row stays hidden.
		/// </summary>
		public void UpdateUI(Vector3 position, PackProperty packProp)
		{
			transform.position = position;
			backgroundSprite.flip = UIBasicSprite.Flip.Vertically;
			
			topWidget.width = 320;
			titleGroup.SetActive(true);
			cardPackNameLabel.text = StringTable.GetCardPackName(packProp.PACK_ID);

			// Zero min and max leave the label as it was; the toggles set below hide that row.
			UpdateRewardMinMax(goldLabel, packProp.GOLD_MIN, packProp.GOLD_MAX);
			UpdateRewardMinMax(cashLabel, packProp.CASH_MIN, packProp.CASH_MAX);
			UpdateBoostUI(0f);
			// A boost of 0 clears the added-amount label of each slot.
			UpdateGradeUI(0, packProp.GetFixCardGrade(0), packProp.GetFixCardAmount(0), 0f);
			UpdateGradeUI(1, packProp.GetFixCardGrade(1), packProp.GetFixCardAmount(1), 0f);
			UpdateGradeUI(2, packProp.GetFixCardGrade(2), packProp.GetFixCardAmount(2), 0f);

			goldToggle.value = packProp.GOLD_MIN != 0 || packProp.GOLD_MAX != 0;
			cashToggle.value = packProp.CASH_MIN != 0 || packProp.CASH_MAX != 0;
			cardToggle.value = false;
			// The fixed-card section depends only on slot 0 having a nonzero amount.
			fixInfoToggle.value = packProp.GetFixCardAmount(0) != 0;
			
			goldAddedValueLabel.gameObject.SetActive(false);
			cashAddedValueLabel.gameObject.SetActive(false);
			
			// The reposition fires onReposition, which re-anchors the background set up in Awake.
			cardPackTable.repositionNow = true;
			updatePos = true;
		}

		public void UpdateUI(Vector3 position, PackProperty packProp, float _boostValue, bool _showTitleGroup, bool _showNormalCardInfo)
		{
			transform.position = position;
			backgroundSprite.flip = UIBasicSprite.Flip.Vertically;
			
			titleGroup.SetActive(_showTitleGroup);
			if (_showTitleGroup)
				cardPackNameLabel.text = StringTable.GetCardPackName(packProp.PACK_ID);
			
			UpdateRewardMinMax(goldLabel, packProp.GOLD_MIN, packProp.GOLD_MAX);
			UpdateRewardMinMax(cashLabel, packProp.CASH_MIN, packProp.CASH_MAX);
			UpdateBoostUI(_boostValue);
			
			// Each slot adds 0 when empty, 1 when filled, or 2 when filled and boosted. This total
			// drives the width below.
			int addStateCount = 0;
			addStateCount += UpdateGradeUI(0, packProp.GetFixCardGrade(0), packProp.GetFixCardAmount(0), _boostValue);
			addStateCount += UpdateGradeUI(1, packProp.GetFixCardGrade(1), packProp.GetFixCardAmount(1), _boostValue);
			addStateCount += UpdateGradeUI(2, packProp.GetFixCardGrade(2), packProp.GetFixCardAmount(2), _boostValue);
			
			// Boosted with three filled slots gives 6 - 4 = 2, so the width is 300 + 80 = 380.
			// Unboosted with three slots gives 3 - 2 = 1, so the width is 290. With one slot, the
			// count clamps to 0 and the width is 200.
			if (_boostValue > 1f)
			{
				addStateCount = Mathf.Max(addStateCount - 4, 0);
				topWidget.width = 300 + 40 * addStateCount;
			}
			else
			{
				addStateCount = Mathf.Max(addStateCount - 2, 0);
				topWidget.width = 200 + 90 * addStateCount;
			}
			
			if (_showNormalCardInfo)
			{
				// The normal-card row always uses the same grade-1 sprite.
				cardImg.spriteName = "CARD_GRADE_1";
				
				cardLabel.text = string.Format("{0}", packProp.CARD_AMOUNT);
	
				// A CARD_AMOUNT of 10 with boost 1.25 gives ceil(2.5) = 3, shown as "+3". A boost
				// of 1 or less gives 0 or below, so the label is cleared.
				int addCardAmount = (int)Mathf.Ceil((int)packProp.CARD_AMOUNT * (_boostValue - 1));
				if (addCardAmount > 0)
					cardAddedLabel.text = string.Format("+{0}", addCardAmount);
				else cardAddedLabel.text = string.Empty;
			}

			goldToggle.value = packProp.GOLD_MIN != 0 || packProp.GOLD_MAX != 0;
			cashToggle.value = packProp.CASH_MIN != 0 || packProp.CASH_MAX != 0;
			cardToggle.value = _showNormalCardInfo;
			fixInfoToggle.value = packProp.GetFixCardAmount(0) != 0;
			
			goldAddedValueLabel.gameObject.SetActive(false);
			cashAddedValueLabel.gameObject.SetActive(false);
			
			cardPackTable.repositionNow = true;

			updatePos = true;
		}
		
		/// <summary>
		/// Shows a single gold or cash amount with no title. Any other item type is only logged.
		/// </summary>
		public void UpdateUI(Vector3 _position, int _itemType, int _itemCount, float _boostValue = 1f)
		{
			transform.position = _position;
			
			// Only this overload turns the added-value labels on; the others turn them off.
			goldAddedValueLabel.gameObject.SetActive(true);
			cashAddedValueLabel.gameObject.SetActive(true);
			int defaultWidth = _boostValue > 1f ? 120 : 80;
			// Widens the tooltip by the amount's digit count, 15 units per digit, doubled when
			// boosted. For 2500, int(3.39 + 1) = 4, so the width is 80 + 60 = 140, or 120 + 120 =
			// 240 when boosted.
			int addWidth = (int)(Mathf.Log10(_itemCount) + 1) * (_boostValue > 1f ? 2 : 1) * 15; //using with _itemCount string length
			topWidget.width = defaultWidth + addWidth;
			titleGroup.SetActive(false);

			switch((ProductEnum)_itemType)
			{
			case ProductEnum.Gold:
				UpdateRewardMinMax(goldLabel, _itemCount, _itemCount);
				
				goldToggle.value = true;
				cashToggle.value = false;
				cardToggle.value = false;
				fixInfoToggle.value = false;
				
				// 1000 gold with boost 1.5 shows "+500".
				if (_boostValue > 1f) goldAddedValueLabel.text = string.Format("+{0}", Mathf.Ceil(_itemCount * (_boostValue - 1f)));
				else goldAddedValueLabel.text = string.Empty;
				break;
			case ProductEnum.Cash:
				UpdateRewardMinMax(cashLabel, _itemCount, _itemCount);

				goldToggle.value = false;
				cashToggle.value = true;
				cardToggle.value = false;
				fixInfoToggle.value = false;
				
				if (_boostValue > 1f) cashAddedValueLabel.text = string.Format("+{0}", Mathf.Ceil(_itemCount * (_boostValue - 1f)));
				else cashAddedValueLabel.text = string.Empty;
				break;
			default: Debug.LogError("Invalid type");				break;
			}
			
			// The percentage groups stay hidden here even when boosted; the bonus shows only as
			// the added value.
			UpdateBoostUI(0f);

			cardPackTable.repositionNow = true;
			updatePos = true;
		}
		
		/// <summary>
		/// Shows a single card reward at width 160 when boosted, otherwise 140. Only
		/// ProductEnum.Card is filled in.
		/// </summary>
		public void UpdateUI(Vector3 _position, int _itemType, int _itemValue, int _itemCount, float _boostValue = 1f)
		{
			transform.position = _position;
			
			topWidget.width = _boostValue > 1f ? 160 : 140;
			titleGroup.SetActive(false);
			
			if(_itemType == (int)ProductEnum.Card)
			{
				cardImg.spriteName = VictoryReward.GetRewardIcon(_itemType, _itemValue);

				UpdateRewardMinMax(cardLabel, _itemCount, _itemCount);

				goldToggle.value = false;
				cashToggle.value = false;
				cardToggle.value = true;
				fixInfoToggle.value = false;
				
				if (_boostValue > 1f) cardAddedLabel.text = string.Format("+{0}", Mathf.Ceil(_itemCount * (_boostValue - 1f)));
				else cardAddedLabel.text = string.Empty;
			}
			else Debug.LogError("Invalid type");
				
			// Unlike the gold/cash overload, this one passes the real boost, so the percentage
			// groups can appear.
			UpdateBoostUI(_boostValue);

			cardPackTable.repositionNow = true;
			updatePos = true;
		}
		
		/// <summary>
		/// Equal values show one N0-formatted number; different ones show "min - max". When both
		/// are 0 the text is left untouched.
		/// </summary>
		void UpdateRewardMinMax(UILabel _label, int _min, int _max)
		{
			if(_min != 0 || _max != 0)
			{
				if(_min == _max)
					_label.text = string.Format("{0}", StringTable.GetNumber("N0", _min));
				else _label.text = string.Format("{0} - {1}", StringTable.GetNumber("N0", _min), StringTable.GetNumber("N0", _max));
			}
		}
		
		/// <returns>addStateCount</returns>
		int UpdateGradeUI(int _index, int _grade, int _amount, float _boostValue = 1f)
		{
			// CardGradeEnum.None marks an empty slot, which clears its texts and sprite name but
			// not its color.
			if (_grade != (int)CardGradeEnum.None)
			{
				fixGradeLabel[_index].text = string.Format("{0}", _amount);
				fixGradeSprite[_index].spriteName = StringTable.GetGradeIconSprite(_grade);
				fixGradeSprite[_index].color = MainSystem.config.GetGradeColor(_grade).Basic;
				
				if (_boostValue > 1f)
				{
					// An amount of 4 with boost 1.25 gives ceil(1.0) = "+1".
					fixGradeAddedLabel[_index].text = string.Format("+{0}", Mathf.Ceil(_amount * (_boostValue - 1f)));
					
					return 2;
				}
				else
				{
					fixGradeAddedLabel[_index].text = string.Empty;
					return 1;
				}
			}
			else
			{
				fixGradeLabel[_index].text = string.Empty;
				fixGradeSprite[_index].spriteName = string.Empty;
				fixGradeAddedLabel[_index].text = string.Empty;
				return 0;
			}
		}
		
		/// <summary>
		/// The passed value only decides whether the groups show. The percentage always comes from
		/// PREMIUM_BOOST_1: a config value of 1.5 gives 150 - 100 = 50, shown as "+ 50%".
		/// </summary>
		void UpdateBoostUI(float _boostValue)
		{
			if (_boostValue > 1f)
			{
				goldAddedGroup.SetActive(true);
				cashAddedGroup.SetActive(true);
				
				RewardData.Config reward = GameBridge.GetRewardConfig();
				int percent = (int)(reward.PREMIUM_BOOST_1.Value * 100f) - 100;
				goldAddedLabel.text = string.Format("+ {0}%", percent);
				cashAddedLabel.text = string.Format("+ {0}%", percent);
			}
			else
			{
				goldAddedGroup.SetActive(false);
				cashAddedGroup.SetActive(false);
			}
		}
		
		public override void Open()
		{
			base.Open();
			
			// The grade widgets are snapped after the base Open runs.
			SnapFixGrade();
		}

		void SnapFixGrade()
		{
			// Labels are resized to their content first and the sprites re-anchored after, so any
			// sprite anchored to a label picks up its new size.
			for(int count = 0; count < fixGradeLabel.Length; ++count)
			{
				fixGradeLabel[count].MakePixelPerfect();
			}

			for(int count = 0; count < fixGradeSprite.Length; ++count)
			{
				fixGradeSprite[count].UpdateAnchors();
			}
		}

		public void SetOffset(Vector2 _value)
		{
			// The Vector2 becomes a Vector3 with z 0. It is used by the LateUpdate that follows
			// the next UpdateUI.
			pos_offset = _value;
		}
		
		public void SetUseFlip(bool _enable)
		{
			useFlip = _enable;
		}
		
		public void SetSortOrder(int _sortOrder)
		{
			// Needs a UIPanel on the same GameObject.
			GetComponent<UIPanel>().sortingOrder = _sortOrder;
		}
	}
}
