/*
 * Drives the player's hand of card slots, from building the slots out of the owner's card list to
 * selecting, dragging and spending a card to spawn a unit. The owner's list in UnitManager gives
 * one slot per entry, except the last entry, which goes to the next-card preview. A selection is
 * tracked by m_CurSlotIndex, which is -1 when no card is held. SelectSlot starts a ground preview,
 * DraggableSlot switches each frame between a floating card icon and a ground marker, and
 * CreateEntity spends the cost and spawns the unit. DeselectSlot then clears the selection. A
 * private-card list marks card ids whose slots stay face down, and an auto-cast path plays a
 * random unit card once charge reaches its cap.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using TordeVia;

/// <summary>
/// 카드 슬롯!!
/// </summary>
public class SelectCardSystem : MonoBehaviour
{
	/// <summary>
	/// Template slot; Start hides it and CreateCardUnits instantiates copies of it under cardRoot.
	/// </summary>
	public CardUnit cardUnit;
	public UIGrid cardGrid;
	public GameObject cardRoot;
	/// <summary>
	/// Preview of the card that enters the hand next; it holds the last entry of the owner's card
	/// list.
	/// </summary>
	public NextCard m_NextCard;
	/// <summary>
	/// One entry per card-list entry except the last. It stays null until CreateCardUnits runs, and
	/// again if that list is empty.
	/// </summary>
	CardUnit[] slotList;

	/// <summary>
	/// Index into slotList of the held card, or -1. Most members below index slotList with it
	/// without checking, so they need a live selection.
	/// </summary>
	protected int m_CurSlotIndex = -1;	/// 현재 선택된 슬롯
	List<float> draggedLengthsList = new List<float>();

	/// <summary>
	/// Ground marker shown while a card is dragged outside the return area; SetDragObject picks
	/// which of its effects is active.
	/// </summary>
	public DragObjects pickEffect;
	public bool isEnabledButton = true;

	public BoxCollider2D boundary;
	public CardArea cardArea;
	/// <summary>
	/// Set the first time a drag leaves the return area. Only SelectSlot and DeselectSlot clear it,
	/// so the drag sound plays once per selection.
	/// </summary>
	public bool IsOutBoundary = false;
	public float OutBoundaryTime = 0.0f;

	[SerializeField]
	BoxCollider2D returnAreaBoundary;

	/// <summary>
	/// Vector3.zero means unset. When another value is set, it replaces the touch point in the
	/// parameterless CreateEntity, so a fixed spot at the exact origin cannot be used.
	/// </summary>
	public Vector3 fixedCardPos = Vector3.zero;
	public Vector3 fixedCardPosByTap = Vector3.zero;

	/// <summary>
	/// Touch position when the card was selected; DraggableSlot measures the drag threshold from
	/// here.
	/// </summary>
	Vector3 startDragPix = Vector3.zero;
	Vector3 prevDragPix = Vector3.zero;
	/// <summary>
	/// Becomes true once the touch has moved past the drag threshold, and stays true until the slot
	/// is selected or deselected again.
	/// </summary>
	public bool isDragged = false;
	public float selectCardTime = 0.0f;

	[SerializeField]
	Transform draggedRoot;

	public UISprite CardIcon_Face;
	public UISprite CardIcon_Faction;
	public UISprite CardIcon_BG;
	public UILabel CardIcon_Cost;

	public AudioClip DragSe;

	int ownerEntityId = -1;
	public bool isCardSummonCheck = false;
	/// <summary>
	/// Tutorial card counter. CreateEntity refuses cards while it is above 1, and moves it from 1
	/// to 2 after a card is spent in tutorial or training mode.
	/// </summary>
	public int useCardCheckFlag;

	/// <summary>
	/// Widgets dimmed by SetEnabledButton. CreateCardUnits adds one per slot, and drops those of
	/// the slots it destroys.
	/// </summary>
	public List<UIWidget> grayscaleButton;

	public InGameTooltip tooltip;

	public int CurSlotIndex
    {
        get{ return m_CurSlotIndex; }
    }

	public CardUnit[] GetSlotList
	{
		get{ return slotList; }
	}

    [HideInInspector]
    public bool IsSelectCard
    {
        get { return m_CurSlotIndex != -1; }
    }

	public const float limitUseCardTime = 0.5f;
	public float lastUseCardTime = 0.0f;
	/// <summary>
	/// True while less than limitUseCardTime has passed since the last successful CreateEntity. For
	/// example, a card used at 10.0 and a check at 10.3 gives 0.3 &lt; 0.5, so it returns true.
	/// </summary>
	public bool IsLimitUseCardTime()
	{
		if( (RealTime.time - lastUseCardTime) < limitUseCardTime )
		{
			return true;
		}

		return false;
	}

	public bool IsTouchInReturnArea()
	{
		return NGUITools.IsTouchInArea(returnAreaBoundary);
	}

	public void ForceDeselectSlot()
	{
		// The cast uses Unity's object-to-bool operator, which is false for a destroyed slot, so
		// only a live slot gets deselected.
		if (IsSelectCard && (bool)slotList[m_CurSlotIndex])
			DeselectSlot(slotList[m_CurSlotIndex]);
	}
#region private card system

	/* --------------------------------------------------------------------- */
	/// <summary>
	/// 선공개 카드 인지 판별
	/// </summary>
	PlayerData ownerPlayerData;
	public PlayerData OwnerPlayerData
	{
		get { return ownerPlayerData; }
	}
	[SerializeField]
	RegenGauageSystem regenGaugeSystem;
	[SerializeField]
	private SkillControlSystem skillControlSystem;

	/// <summary>
	/// Card ids, that is deck values divided by 100, whose cards are shown face down. Null means
	/// the list was never built or has been used up.
	/// </summary>
	List<int> privateCardList = null;
	bool isInitialize_PrivateCard = false;
	public bool IsInitialize_PrivateCard
	{
		get { return isInitialize_PrivateCard; }
	}
	/// <summary>
	/// Linear search; returns false whenever the list is null.
	/// </summary>
	public bool IsUsingPrivateCard(int cardID)
	{
		if (privateCardList == null)
			return false;

		for (int i = 0; i < privateCardList.Count; ++i)
		{
			if (privateCardList[i] == cardID)
				return true;
		}

		return false;
	}
	/* --------------------------------------------------------------------- */
#endregion

	public void SetOwnerEntityId(int index)
	{
		ownerEntityId = index;
		ownerPlayerData = UnitManager.GetPlayerDataByEntityID(ownerEntityId);
	}

	/// <summary>
	/// Disabling also deselects every slot. Alpha goes to 0.5 when disabled and back to 1 when
	/// enabled.
	/// </summary>
	public void SetEnabledButton(bool enable)
	{
		isEnabledButton = enable;

		if (isEnabledButton == false)
		{
			if (slotList != null)
			{
				for (int i = 0; i < slotList.Length; i++)
				{
					slotList[i].DeselectCard();
				}
			}
		}

		float colorValue = (isEnabledButton == false) ? 0.5f : 1.0f;

		if (grayscaleButton != null)
		{
			for (int i = 0; i < grayscaleButton.Count; ++i)
			{
				grayscaleButton[i].alpha = colorValue;
			}
		}
	}
	
	void Start()
	{
		cardUnit.gameObject.SetActive(false);
		tooltip.SetActive(false);
		draggedRoot.gameObject.SetActive(false);

		if (pickEffect != null)
		{
			pickEffect.Init();
			pickEffect.SetDeActiveAll();
		}

		// Reserved summons are shared through CardUnit statics, so only the local player's card
		// system clears them.
		if (ownerEntityId == UnitManager.playerEntityID)
		{
			CardUnit.ClearReservedSummon();
		}
	}

	/// <summary>
	/// 경계 사각형 설정하기
	/// </summary>
	public void CalcurateBoarderBounds()
	{
		UICamera kCamera = MainSystem.ui.camera;
		if (kCamera == null)
			return;

		cardArea.SetBounds(kCamera.cachedCamera);
		startDragPix = Vector3.zero;
		prevDragPix = Vector3.zero;
	}

	public bool CreateEntity()
	{
		// Uses the touch point projected onto the ground unless a fixed card position is set.
		Ray createRay = Camera.main.ScreenPointToRay(TouchHelper.GetPosition());

		// 지면이랑 충돌하는 곳
		Vector3 pos_ = (createRay.origin - createRay.direction * createRay.origin.y / createRay.direction.y);

		if (fixedCardPos != Vector3.zero)
			pos_ = fixedCardPos;

		return CreateEntity( pos_ , Tile.PositionEnum.WORLD);
	}

	/// <summary>
	/// Needs a held card. It returns false and leaves the selection alone when no valid ground
	/// point is found. It deselects and returns false when the tutorial limit is hit or the player
	/// unit is missing. On success it spends the cost, spawns the unit, refreshes every slot's
	/// charge and deselects.
	/// </summary>
	public bool CreateEntity(Vector3 _position , Tile.PositionEnum _positionType)
	{
		//튜토리얼 중에는 카드 1장만 사용 가능하다
		if ( MainSystem.level.mode == BattleEnum.Off_Tutorial )
		{
			// Only blocks in tutorial mode; the counter is still advanced in training mode further
			// down.
			if ( useCardCheckFlag > 1 ) // 사용한 카드 갯수 체크
			{
				DeselectSlot( slotList[m_CurSlotIndex] );
				return false;
			}
		}

		if(UnitManager.GetPlayerUnit(UnitManager.playerEntityID, false) == null)
		{
			slotList[m_CurSlotIndex].SetCardBack(false);
			DeselectSlot( slotList[m_CurSlotIndex] );
			return false;
		}

		SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();

		// Snaps before the nearest-point search, and the search writes the valid ground position
		// back into _position.
		_position = _position.ToSnap();

		if (!game.Ground.GetNearestPoint
			(
				_position,
				_positionType,
				slotList[m_CurSlotIndex].SearchType,
				out _position,
				slotList[m_CurSlotIndex].property.UNIT_SIZE,
				true))
		{
			return false;
		}

		slotList[m_CurSlotIndex].StartSelectCardEffect();

		Vector3 vDir = Vector3.zero;
		const int MAJOR_TYPE_OFFSET = 100;
		const int MAJOR_TYPE_RANGE = 10;
		// The major type is the tens digit of the card id. For example, CARD_ID 1234 gives 1234 /
		// 100 = 12, and 12 % 10 = 2.
		GameEntityMajorType createMajorType = (GameEntityMajorType)((slotList[m_CurSlotIndex].property.CARD_ID / MAJOR_TYPE_OFFSET) % MAJOR_TYPE_RANGE);
		// Support cards spawn facing from the owner's nexus toward the enemy nexus; all other
		// cards keep a zero direction.
		if (createMajorType == GameEntityMajorType.Entity_Support || createMajorType == GameEntityMajorType.Entity_UniqueSupport)
		{
			TeamType myTeam = UnitManager.MyTeam;
			// Any team other than Dark is treated as facing Dark. Dark faces Light.
			TeamType enemyTeam = myTeam != TeamType.Dark ? TeamType.Dark : TeamType.Light;

			Unit MyNexus = UnitManager.FindUnit(myTeam, GameEntityMajorType.Entity_Nexus);
			Unit EnemyNexus = UnitManager.FindUnit(enemyTeam, GameEntityMajorType.Entity_Nexus);

			// In this mode the AT_AT_Unit replaces the Dark side's end of the direction, whichever
			// team the player is on.
			if(MainSystem.level.mode == BattleEnum.Off_Rune_AT)
			{
				if(myTeam == TeamType.Dark)
				{
					MyNexus = UnitManager.AT_AT_Unit;
				}
				else
				{
					EnemyNexus = UnitManager.AT_AT_Unit;
				}
			}

			vDir = (EnemyNexus.position - MyNexus.position).normalized;
		}
		UnitManager.ConsumeCost(_position, slotList[m_CurSlotIndex].property.CARD_ID, slotList[m_CurSlotIndex].cost);

		if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
		{
			TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
			if (tutorialGame != null)
			{
				// The third argument packs the team into the top byte and the slot index into the
				// low bits. For example, team value 1 and slot 2 give (1 << 24) | 2 = 0x01000002.
				tutorialGame.CreateEntity(
				  0
			  , UnitManager.GetPlayerUnit(true).EntityID
			  , (((int)UnitManager.MyTeam) << 24) | m_CurSlotIndex
			  , _position, vDir, MainSystem.usn);
			}
		}
		else
		{
			UnitManager.CreateEntity(
				  0
			  , UnitManager.GetPlayerUnit(true).EntityID
			  , (((int)UnitManager.MyTeam) << 24) | m_CurSlotIndex
			  , _position, vDir, MainSystem.usn);
		}

		// Outside single mode the spent cost is taken from the read charge before the slots are
		// refreshed with it.
		float curCharge = MainSystem.ui.Get<SingleModeGame>().GetRegenGauageSystem(ownerEntityId).CurCharge();
		if (MainSystem.config.isSingleMode == false)
		{
			curCharge -= slotList[m_CurSlotIndex].cost;
		}

		// 스테이터스 레벨 갱신
		for (int i = 0; i < slotList.Length; i++)
		{
			slotList[i].SetStartCharge(curCharge);
		}

		if (slotList[m_CurSlotIndex] != null)
		{
			slotList[m_CurSlotIndex].SetCardBack(true);
			slotList[m_CurSlotIndex].SetCardObject(false);
		}

		DeselectSlot(slotList[m_CurSlotIndex]);

		//튜토리얼 중에는 카드 1장만 사용 가능
		if ( MainSystem.level.mode == BattleEnum.Off_Tutorial || MainSystem.level.mode == BattleEnum.Off_Training )
		{
			if (useCardCheckFlag == 1)
			{
				useCardCheckFlag = 2; //값을 2로 변경하여, 튜토리얼 중 한 장만 사용한 경우를 체크
			}

			if (isCardSummonCheck)
			{
				isCardSummonCheck = false;
				PlayMakerFSM.BroadcastEvent("CardSummon");
			}
		}
		else if (MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
		{
			if (null != MainSystem.ui.Get<Game_PVEMode>())
			{
				MainSystem.ui.Get<Game_PVEMode>().GameStageFSM.SendEvent("CardSummonCheck");
			}
		}

		// Starts the limitUseCardTime window checked by IsLimitUseCardTime.
		lastUseCardTime = RealTime.time;

		return true;
	}

	/// <summary>
	/// Pushes the current charge into every slot and into the reserved summon check. It disables
	/// the buttons while the player unit is missing or dead, unless in observer or auto-card mode,
	/// and then tries an auto cast.
	/// </summary>
	public void UpdateCard()
	{
		if(slotList != null)
		{
			float curCharge = MainSystem.ui.Get<SingleModeGame>().GetRegenGauageSystem(ownerEntityId).CurCharge();
			for (int i = 0; i < slotList.Length; i++)
			{
				slotList[i].SetStartCharge(curCharge);
				slotList[i].SetState((int)curCharge);
			}

			if (ownerEntityId == UnitManager.playerEntityID)
			{
				CardUnit.UpdateReservedSummon((int)curCharge);
			}

			Unit playerUnit = UnitManager.GetPlayerUnit(false);
			if((playerUnit == null || playerUnit.isDead || playerUnit.IsDeath)
				&& !MainSystem.IsObserver && !AutoPlayUI.isEnableAutoCard)
			{
				EnableCardButton(false);
			}
			else
			{
				EnableCardButton(true);
			}

			UpdateAutoCardCast();
		}
	}

	/// <summary>
	/// Also refreshes the next-card preview, but only when the slots exist.
	/// </summary>
	public void UpdateReduceCost(bool resetTween = true)
	{
		if(slotList != null)
		{
			for (int i = 0; i < slotList.Length; i++)
			{
				slotList[i].UpdateReduceCost(resetTween);
			}

            m_NextCard.UpdateReduceCost(resetTween);
		}
	}

	/// <summary>
	/// Same state push as UpdateCard, with the value passed in instead of the read charge, and
	/// without the button toggling.
	/// </summary>
	public void SetState(int _value)
	{
		if (slotList != null)
		{
			for (int i = 0; i < slotList.Length; i++)
			{
				slotList[i].SetState(_value);
			}
		}

		if (ownerEntityId == UnitManager.playerEntityID)
		{
            CardUnit.UpdateReservedSummon(_value);
        }

        UpdateAutoCardCast();
	}

	/// <summary>
	/// Casts one card on its own when the auto-card option is on and charge has reached
	/// MaxBattlePointCapacity. It skips this in PVE mode, replays, observer, auto-play, preview and
	/// training, while a card is held or a summon is reserved, and while the player unit is not
	/// awake and alive.
	/// </summary>
	public void UpdateAutoCardCast()
    {
		if(MainSystem.level.mode == BattleEnum.Off_PVE_Mode)
		{
			return;
        }
        //카드 자동소환 OFF
        if (DraveLioDK.GetBool("Option.AutoCard", false) == false)
        {
        	return;
        }
		SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();

		if ( game is Replay || 
			MainSystem.IsObserver ||
			AutoPlayUI.isEnableAutoCard ||
			game is UnitPreviewGame ||
			MainSystem.level.mode == BattleEnum.Off_Training ||
			game.GetRegenGauageSystem(ownerEntityId) == null ||
			game.GetRegenGauageSystem(ownerEntityId).CurCharge() < MainSystem.level.stageConfig.BattlePoint.MaxBattlePointCapacity ||
			IsSelectCard ||
			CardUnit.IsReservedSummon())
		{
			return;
		}

		Unit playerUnit = UnitManager.GetPlayerUnit(false);
		if (playerUnit == null || playerUnit.reserveDeath || playerUnit.IsDeath || playerUnit.isDead || playerUnit.wasWakeUp == false)
		{
			return;
		}

		if (slotList == null)
		{
			return;
		}

		int slotLength = slotList.Length;
		BetterList<int> list = new BetterList<int>();
		// Only slots whose card type is a movable unit can be auto-cast.
		for (int i = 0; i < slotLength; ++i)
		{
			if (((GameEntityMajorType)slotList[i].property.TYPE.Value).IsMovableUnit())
			{
                list.Add(i);
			}
		}
		if (list.size > 0)
		{
			// Random.Range with int bounds excludes the upper bound, so this is a valid index into
			// the candidate list.
			int randomIndex = Random.Range(0, list.size);
            CardUnit cardUnit = slotList[list[randomIndex]];
			SelectSlot(cardUnit);
            // The unit spawns at the player unit's position, and CreateEntity deselects the card
            // it selected just above.
            CreateEntity(playerUnit.position , Tile.PositionEnum.WORLD);
            UnitManager.ResetFollowExhibit();
            if (game.GetRegenGauageSystem(ownerEntityId) != null)
            {
            	game.GetRegenGauageSystem(ownerEntityId).HideUseCost();
            }
            list = null;
        }
	}

    /// <summary>
    /// Called during a drag with the held card and returns false only when no slot is held. The
    /// first call that crosses the threshold only flips isDragged and shows the slot card. The
    /// return-area switch begins on the next call.
    /// </summary>
    public bool DraggableSlot(CardUnit cardUnit)
    {
        if(m_CurSlotIndex < 0 ||  m_CurSlotIndex >= slotList.Length)
		{
			return false;
		}

        Vector3 vPos = TouchHelper.GetPosition();

        if (isDragged == false)
        {
            // The threshold scales with screen resolution. For example, DragCheckRange 20 and
            // scale.x 1.5 need 30 pixels of travel from startDragPix.
            if ((Vector3.Distance(vPos, startDragPix) >= MainSystem.config.DragCheckRange * MainSystem.SCREEN_RESOLUTION_SCALE.x))
			{
				isDragged = true;

				tooltip.Hide();

				if (slotList[m_CurSlotIndex] != null)
					slotList[m_CurSlotIndex].CancleLogPressProc();

				FollowCamera.Active.SetCardDragStart();
			}

            prevDragPix = vPos;

            draggedRoot.gameObject.SetActive(false);
            slotList[m_CurSlotIndex].alpha = 1;
            slotList[m_CurSlotIndex].SetCardObject(true);
            return true;
        }
		
		// Once dragging, the slot itself turns invisible and shows its back, so only the floating
		// icon or the ground marker stands for the card.
		slotList[m_CurSlotIndex].alpha = 0;
		slotList[m_CurSlotIndex].SetCardObject(false);
		slotList[m_CurSlotIndex].SetCardBack(true);

        // Outside the return area, the ground marker replaces the floating card icon.
        if (IsTouchInReturnArea() == false)
        {
            if(IsOutBoundary == false)
            {
                AudioManager.PlaySFX2D(DragSe);
            }

            pickEffect.SetActive(true);
            SetDragObject(cardUnit.property);
            IsOutBoundary = true;
			OutBoundaryTime = Time.realtimeSinceStartup;
            //선택영역 보여주면 False로
            if(cardUnit.property.CREATE_EFFECT != 8)
            {
                EndAutoCreationPreview();
            }
			cardUnit.SetColorFaceSprite(true);
            draggedRoot.gameObject.SetActive(false);
        }
        else
        {
            // Back inside the return area, the ground preview is hidden and the card icon follows
            // the touch at DragCardScale. DeselectSlot shrinks this icon to zero.
            if(IsOutBoundary)
            {
                pickEffect.SetDeActiveAll();
                UnitManager.ShowExhibit(0);
                UnitManager.LinkExhibitToTouchPos(false);
                slotList[m_CurSlotIndex].SetCardObject(true);
				slotList[m_CurSlotIndex].SetCardBack(false);
				cardUnit.SetColorFaceSprite(false);
                draggedRoot.gameObject.SetActive(true);
                draggedRoot.localScale = new Vector3(MainSystem.config.DragCardScale, MainSystem.config.DragCardScale, MainSystem.config.DragCardScale);
			    draggedRoot.position = UICamera.currentCamera.ScreenToWorldPoint(TouchHelper.GetPosition());
            }
            else
            {
                if(isDragged == true)
                {
                    pickEffect.SetDeActiveAll();
                    UnitManager.ShowExhibit(0);
                    UnitManager.LinkExhibitToTouchPos(false);
                    draggedRoot.gameObject.SetActive(true);
                    draggedRoot.localScale = new Vector3(MainSystem.config.DragCardScale, MainSystem.config.DragCardScale, MainSystem.config.DragCardScale);
			        draggedRoot.position = UICamera.currentCamera.ScreenToWorldPoint(TouchHelper.GetPosition());
                }
            }
        }

        return true;
    }

    public void SetDragIcon(CardUnit cardUnit)
    {
        CardProperty property = cardUnit.property;

		CardIcon_BG.applyGradient = true;
		StringTable.GetGradeSprite(CardIcon_BG, property.GRADE);
        StringTable.GetPortraitA(CardIcon_Face, property.CARD_ID);
        CardIcon_Cost.text = cardUnit.cost.ToString();
		CardIcon_Faction.spriteName = StringTable.GetEraSprite2(property.ERA);
    }

    /// <summary>
    /// Returns false when the card is not in slotList. Because the deselect above resets the index
    /// to -1, tapping the held card deselects it and then selects it again. On success it shows the
    /// preview, places the drag icon at the touch and starts the auto placement loop.
    /// </summary>
    public bool SelectSlot(CardUnit cardUnit)
    {
        //슬롯 선택시 다른 카드 선택처리
        if (IsSelectCard)
        {
            CardUnit curSlot = slotList[m_CurSlotIndex];
            if (curSlot != null)
            {
                DeselectSlot(curSlot);
				tooltip.Hide();
            }
            UnitManager.ShowExhibit(0);
            UnitManager.ResetFollowExhibit();
        }

        int index = System.Array.IndexOf(slotList, cardUnit);

        if (index == m_CurSlotIndex)
            return false;

        isDragged = false;
        IsOutBoundary = false;
        m_CurSlotIndex = index;
		selectCardTime = Time.realtimeSinceStartup;

		// LandingType 1 shows the spawn area; DeselectSlot always hides it.
		if ( slotList[index].LandingType == 1 )
		{
			MainSystem.level.map.ShowSpawnArea();
		}

        //프리뷰 창 만듬
        CreatExhibit( ownerEntityId );

        // Both anchors start at the touch, so drag distance is measured from where the card was
        // picked up.
        prevDragPix = startDragPix = TouchHelper.GetPosition();

        SetDragIcon(cardUnit);

        Camera kCamera = UICamera.currentCamera;
		// Falls back to the main UI camera when no camera is current, as happens when SelectSlot
		// is called from UpdateAutoCardCast rather than from a touch.
		if (UICamera.currentCamera == null)
			kCamera = MainSystem.ui.camera.cachedCamera;

		draggedRoot.position = kCamera.ScreenToWorldPoint(TouchHelper.GetPosition());

        if (pickEffect != null)
            pickEffect.SetActive(true);
        SetDragObject(cardUnit.property);
        //프리뷰 보여줌
        if (pickEffect != null)
        {
            // Exhibit mode 1 or 2 depends on which pick effect SetDragObject just activated.
            UnitManager.ShowExhibit(pickEffect.selectIndex == 0  ? 1 : 2);
        }

        StartAutoCreationPreview(cardUnit);
		return true;
    }

	/// <summary>
	/// Keeps at most one preview loop running; a second start while one is active returns false.
	/// </summary>
	private bool StartAutoCreationPreview(CardUnit cardUnit)
    {
        if (auto_creation_preview_coroutine != null)
        {
            return false;
        }
        auto_creation_preview_coroutine = SWCoroutineManager.StartSWCoroutine(this, AutoCreationCoroutineImpl(cardUnit));
        return true;
    }

	private bool EndAutoCreationPreview()
    {
        if (auto_creation_preview_coroutine == null)
        {
            return false;
        }
        SWCoroutineManager.StopSWCoroutine(this, auto_creation_preview_coroutine);
        auto_creation_preview_coroutine = null;
        return true;
    }

	SWCoroutine auto_creation_preview_coroutine;
    /// <summary>
    /// Loops until EndAutoCreationPreview stops it, updating the preview every 0.1 s.
    /// </summary>
    private IEnumerator AutoCreationCoroutineImpl(CardUnit cardUnit)
    {
        while (true)
        {
            UpdateAutoCreationPreview(cardUnit);
            yield return SWCoroutineManager.WaitSWCoroutine(this, 0.1f);
        }
    }

    /// <summary>
    /// Effect 8 pins the preview to the player unit. Otherwise the auto placement point is snapped
    /// to the nearest valid ground. The marker sits at the touch ground point while outside the
    /// boundary, and at the auto point otherwise.
    /// </summary>
    public void UpdateAutoCreationPreview(CardUnit cardUnit)
    {
        if (cardUnit.property.CREATE_EFFECT == 8)
        {
            Unit tUnit = UnitManager.GetPlayerUnit(true);
            if (tUnit != null)
            {
                UnitManager.SetExhibitPos(tUnit.position);
                pickEffect.SetPosition(tUnit.position, tUnit.position);
            }
            return;
        }
        if (!UnitManager.GetAutoCreationPosition(cardUnit.property, out Vector3 pos, this))
        {
            return;
        }
        pos = pos.ToSnap();

        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        game.Ground.GetNearestPoint(pos, Tile.PositionEnum.WORLD, slotList[m_CurSlotIndex].SearchType, out pos, cardUnit.property.UNIT_SIZE, true);

        Vector3 worldPos = game.Ground.GetScreenToWorldPoint();

		worldPos = worldPos.ToSnap();

		UnitManager.SetExhibitPos(pos);
        if (pickEffect != null)
		{
			if (IsOutBoundary)
			{
				pickEffect.SetPosition(worldPos, worldPos);
			}
			else
			{
				pickEffect.SetPosition(pos, pos);
			}
		}
	}

    /// <summary>
    /// Binds the preview model to the held slot at the origin and keeps it hidden and unlinked
    /// until SelectSlot shows it.
    /// </summary>
    public void CreatExhibit(  int ownerEntityId )
    {
        UnitManager.SetExhibit(Vector3.zero, slotList[m_CurSlotIndex] , ownerEntityId );
        UnitManager.ShowExhibit(0);
        UnitManager.LinkExhibitToTouchPos(false);
    }

    /// <summary>
    /// Turns the given card and the held slot face up again without dropping the selection; it does
    /// nothing when no card is held.
    /// </summary>
    public void DeselectBackCard(CardUnit cardUnit)
    {
        if (IsSelectCard)
        {
			if (cardUnit != null)
			{
				cardUnit.SetCardObject(true);
				cardUnit.SetCardBack(false);
			}

			slotList[m_CurSlotIndex].SetCardObject(true);
			slotList[m_CurSlotIndex].SetColorFaceSprite(true);
        }
    }

    /// <summary>
    /// Safe with no selection: it then only stops the preview loop and restores slot alpha. With a
    /// selection it restores the slot, clears the markers and spawn area, tells the camera the drag
    /// ended unless the game is over, and resets the drag flags.
    /// </summary>
    public void DeselectSlot(CardUnit cardUnit)
    {
        draggedRoot.gameObject.SetActive(false);
        EndAutoCreationPreview();
        for (int i = 0; i < slotList.Length; i++)
        {
            slotList[i].alpha = 1;
        }

        if (m_CurSlotIndex >= 0)
        {
            draggedRoot.localScale = Vector3.zero; // 용량 최적화
            slotList[m_CurSlotIndex].SetCardObject(true);
            slotList[m_CurSlotIndex].SetCardBack(false);
            m_CurSlotIndex = -1;

            pickEffect.SetDeActiveAll();

			MainSystem.level.map.HideSpawnArea();

            SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
            if (game != null && game.isGameOver == false)
            {
				FollowCamera.Active.OnDragEnd(IsOutBoundary);
            }

            isDragged = false;
            IsOutBoundary = false;
        }
    }

	/// <summary>
	/// Enabling also makes the grid reposition its cards.
	/// </summary>
	public void EnableCardButton(bool enable)
    {
        SetEnabledButton(enable);
        if (enable)
		{
			cardGrid.repositionNow = true;
		}
    }

    public void InitCardSystem()
    {
        CreateCardUnits();
    }

    /// <summary>
    /// Runs once. The flag is set before the data checks, so missing player data leaves an empty
    /// list and later calls do not retry.
    /// </summary>
    public void InitPrivateCardSystem()
    {
        if (isInitialize_PrivateCard)
            return;

        isInitialize_PrivateCard = true;

		privateCardList = new List<int>();
		PlayerData ownerPlayerData = UnitManager.GetPlayerDataByEntityID(ownerEntityId);
		if (ownerPlayerData == null)
			return;

		// Modes with a leader skip deck entry 0.
		int start = (BattleEnumExtension.IsNoLeader(MainSystem.level.mode)) ? 0 : 1;
        if (MainSystem.GetMatchUserData(ownerPlayerData.usn, out MatchUserData? matchUserData))
        {
            for (int i = start; i < matchUserData.Value.decks.Length; ++i)
            {
                // Deck entries divided by 100 give card ids, the same scale that
                // IsUsingPrivateCard compares against.
                privateCardList.Add((matchUserData.Value.decks[i] / 100));
            }
        }
    }

    public void RemovePrivateCard(int cardId)
    {
        if (privateCardList == null)
            return;

        for (int i = 0; i < privateCardList.Count; ++i )
        {
            if (privateCardList[i] == cardId)
            {
                privateCardList.RemoveAt(i);
            }
        }
    }

	/// <summary>
	/// Refills the existing slots from the current card list without creating or destroying any.
	/// Entries past the slot array are skipped, and the last entry always goes to the next-card
	/// preview.
	/// </summary>
	public void RefreshCardSystem()
	{
		int num = UnitManager.entityMaskList[ownerEntityId].Count;

		for (int i = 0; i < num; ++i)
		{
			int cardId = UnitManager.entityMaskList[ownerEntityId][i];

			if (i >= num - 1)
			{
				int reduceCost = (ownerPlayerData != null) ? ownerPlayerData.GetReduceCost(cardId / 100) : 0;
				m_NextCard.SetCardUnit(cardId, reduceCost, true);																	//다음 카드 정해야함	
			}
			else
			{
				if (slotList.Length <= i || slotList[i] == null)
					continue;

				slotList[i].SetCardUnit(cardId, this , regenGaugeSystem,skillControlSystem);
				slotList[i].gameObject.SetActive(true);
				slotList[i].PlayOpenProcess();
			}
		}
	}

    /// <summary>
    /// A slot that was played takes the preview's card, and the preview takes unitId. Unit ids
    /// divided by 100 give card ids, for example 12345 → 123.
    /// </summary>
    public void ChangeCard(int index, int unitId)
    {
        if (slotList != null)
        {
            if (privateCardList == null)
            {
                slotList[index].SetCardUnit(m_NextCard.UnitId);                   //기존의 카드를 다음 카드로 세팅
				slotList[index].PlayOpenProcess();
                int reduceCost = (ownerPlayerData != null) ? ownerPlayerData.GetReduceCost(unitId / 100) : 0;
                m_NextCard.SetCardUnit(unitId, reduceCost, true);                   //다음 카드 정해야함	
            }
            else
            {
                int curCardId = slotList[index].property.CARD_ID;
                int nextCardId = m_NextCard.UnitId / 100;

                UpdatePrivateCard(index, curCardId, nextCardId, unitId);
            }
        }
    }

    /// <summary>
    /// _prevCardID leaves the hand, _changedCurCardID moves from the preview into the slot, and
    /// _nextUnitID becomes the new preview. Private cards that leave the hand are crossed off, and
    /// incoming private cards are shown face down.
    /// </summary>
    private void UpdatePrivateCard(int index, int _prevCardID, int _changedCurCardID, int _nextUnitID)
    {
        int _changedNextCardID = (_nextUnitID / 100);

        int reduceCost = (ownerPlayerData != null) ? ownerPlayerData.GetReduceCost(_changedNextCardID) : 0;
        if (IsUsingPrivateCard(_prevCardID))
        {
            Game game = MainSystem.ui.Get<Game>();
            if (MainSystem.IsObserver && game != null)
            {
                game.GetObserver().UsingCard(ownerEntityId, _prevCardID);
            }

            privateCardList.Remove(_prevCardID);
            if(privateCardList.Count <= 0)
            {
                // An empty list is nulled, so later ChangeCard calls take the plain path.
                privateCardList = null;
            }
        }
        
        if (IsUsingPrivateCard(_changedCurCardID))
        {
            // A private card enters face down through the slot's own coroutine instead of the open
            // animation.
            MainSystem.RunSystemCoroutine(slotList[index].BackToSetCard(m_NextCard.UnitId), null);
        }
        else
        {
            slotList[index].ShowCost(true);
            slotList[index].SetCardUnit(m_NextCard.UnitId);
            slotList[index].PlayOpenProcess();
        }

        if( IsUsingPrivateCard(_changedNextCardID) )
        {
            m_NextCard.SetCardUnit(_nextUnitID, reduceCost, false);
            m_NextCard.SetCardBack();
            m_NextCard.ShowCost(false);
        }
        else
        {
            m_NextCard.SetCardUnit(_nextUnitID, reduceCost, true);
            m_NextCard.ShowCost(true);
        }
    }

    /// <summary>
    /// Rebuilds the hand from scratch. For example, 5 entries give 4 slots plus the next-card
    /// preview. Slots start disabled until UpdateCard enables them.
    /// </summary>
    void CreateCardUnits()
    {
        int num = UnitManager.entityMaskList[ownerEntityId].Count;

        if (slotList != null)
        {
            for (int i = 0; i < num - 1; ++i)
            {
                if(grayscaleButton.Contains(slotList[i].GetWidget))
                {
                    grayscaleButton.Remove(slotList[i].GetWidget);
                }
                Object.Destroy(slotList[i].gameObject);
            }
        }

        slotList = null;

        if (num > 0)
        {
            // With no entries, slotList stays null.
            slotList = new CardUnit[num - 1];
        }

        for (int i = 0; i < num; ++i)
        {
            int id = UnitManager.entityMaskList[ownerEntityId][i];

            if (i >= num - 1)
            {																						//다음 카드 세팅
                int reduceCost = (ownerPlayerData != null) ? ownerPlayerData.GetReduceCost(id / 100) : 0;
                if (IsUsingPrivateCard(id / 100))
                {
                    m_NextCard.SetCardUnit(id, reduceCost, false);																	//다음 카드 정해야함	
                    m_NextCard.SetCardBack();
                    m_NextCard.ShowCost(false);
                }
                else
                {
                    m_NextCard.SetCardUnit(id, reduceCost, true);																	//다음 카드 정해야함	
                    m_NextCard.ShowCost(true);
                }
            }
            else
            {
                CardUnit slot = ResourceManager.Instantiate<CardUnit>(this.cardUnit);
                slot.transform.parent = cardRoot.transform;
                slot.transform.localScale = Vector3.one;
                slotList[i] = slot;
                slot.SetCardUnit( id, this , regenGaugeSystem,skillControlSystem);
                slot.gameObject.SetActive(true);
                grayscaleButton.Add(slotList[i].GetWidget);
            }
        }
        SetEnabledButton(false);
        cardGrid.repositionNow = true;
    }

    /// <summary>
    /// Places the preview model and pick effect for a dragged card at the nearest valid ground
    /// point under the touch. Its effect depends on the card type and CREATE_EFFECT.
    /// </summary>
    public void SetDragObject(CardProperty card_property)
    {
		SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
		Ray createRay = Camera.main.ScreenPointToRay(TouchHelper.GetPosition());

        // 지면이랑 충돌하는 곳
        Vector3 pos_ = (createRay.origin - createRay.direction * createRay.origin.y / createRay.direction.y);

        pos_ = pos_.ToSnap();

        Vector3 linkPos = Vector3.zero;
        game.Ground.GetNearestPoint
        (
            pos_,
            Tile.PositionEnum.WORLD,
            slotList[m_CurSlotIndex].SearchType,
            out linkPos,
            slotList[m_CurSlotIndex].property.UNIT_SIZE,
            true
        );

        Vector3 createVec = pos_.ToSnap();


        Vector3 nearestVec = linkPos.ToSnap();

        bool isRunType = false;
        //그룹이나 런 타입
        if (card_property.TYPE == 5 || card_property.TYPE == 4 || card_property.CREATE_EFFECT == 7 || card_property.CREATE_EFFECT == 9)
        {
            pickEffect.SetActiveAndOtherOff((int)card_property.CREATE_EFFECT - 1);
            // Inside this branch, effect 2 is scaled to the card's maximum damage radius and
            // tinted green.
            if (card_property.CREATE_EFFECT == 2)
            {
                float effectSize = GameBridge.GetMaxDamageRadius(card_property.CARD_ID);
                pickEffect.SetScale(effectSize);
                pickEffect.SetEffectColor(Color.green);
            }
            else
            {
                pickEffect.SetScale(1);
            }

            UnitManager.ShowExhibit(2);
            UnitManager.LinkExhibitToTouchPos(false);

            isRunType = true;
        }
        else
        {
            pickEffect.SetActiveAndOtherOff(0);
            pickEffect.SetScale(1);
            UnitManager.ShowExhibit(1);
        }
        // Effect 8 anchors both the model and the marker to the player unit and ignores the touch.
        if (card_property.CREATE_EFFECT == 8)
        {
            Unit tUnit = UnitManager.GetPlayerUnit(true);
            if (tUnit != null)
            {
                UnitManager.SetExhibitPos(tUnit.position);
                pickEffect.SetPosition(tUnit.position, tUnit.position);
            }
            return;
        }
        //포착영역을 벗어난 상태이며 런 타입이 아닌 경우에
        //이펙트 위치를 포착장소와 현재 커서 위치로 표현
        if (IsOutBoundary && !isRunType)
        {
            UnitManager.SetExhibitPos(nearestVec);
            pickEffect.SetPosition(nearestVec, createVec);
        }
        else
        {
            UnitManager.SetExhibitPos(nearestVec);
            pickEffect.SetPosition(nearestVec, nearestVec);
        }
    }

    public Vector3 ConvertScreenToLocal(Transform _transform, Vector3 _position)
    {
        return NGUIMath.ScreenToPixels(_position, _transform);
    }

    /// <summary>
    /// Returns 0 when there are no slots, and int.MaxValue for an empty slot array. For example,
    /// costs 3, 5 and 2 give 2.
    /// </summary>
    public int GetMinCardCost()
    {
        if(slotList == null)
        {
            return 0;
        }

        int minCost = int.MaxValue;
        for (int i = 0; i < slotList.Length; i++)
        {
            minCost = Mathf.Min(minCost, slotList[i].cost);
        }

        return minCost;
    }
}
