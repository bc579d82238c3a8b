/*
 * Holds a deck's ordered card list, with index 0 as the leader, and keeps an era summary in step
 * with it. Every add or remove reruns CheckEraSet. It flags and counts the cards that share the
 * leader's faction and whose era matches the leader's or is 7 or 8, then stores that count and the
 * leader's era. ERA_SKILL_ID turns the result into a skill ID once the count reaches 4. Removing
 * the last card calls Clear instead, since CheckEraSet reads the leader at index 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordeVia;

public class DeckInfo
{
    public CardEraEnum eraType;		//덱의 시대값
    public int eraSetCount;			//시대값 일치 카드 카운트	
    private List<DeckData> cardList = new List<DeckData>();

    public int LeaderCardID
    {
        get { return cardList[0].CardId; }
    }

    public CardProperty LeaderCardProp
    {
        get { return GameBridge.GetCardProperty(LeaderCardID); }
    }

    public int Count
    {
        get { return cardList.Count; }
    }

    public DeckData this[int i]
    {
        get
        {
            if (this.cardList == null)
                return null;
            // Indices at or past the end yield null instead of throwing.
            if (this.cardList.Count <= i)
                return null;

            return this.cardList[i];
        }
    }

    /// <summary>
    /// Example: a leader plus three matching cards give eraSetCount 4, enabling the ID; with a
    /// count of 3 it returns -1.
    /// </summary>
    public int ERA_SKILL_ID
    {
        get
        {
            if (eraSetCount >= 4)
                return (int)eraType * CardDef.codePos + eraSetCount + CardDef.eraPos;
            return -1;
        }
    }

    public void Add(WWWResponse.Login.Deck info)
    {
        var deck = new DeckData(info);
        this.cardList.Add(deck);
        CheckEraSet();
    }
    /// <summary>
    /// Adds an entry only when no card holds slotId; an existing entry for that slot keeps its
    /// card.
    /// </summary>
    public void Add(int slotId, int cardId)
    {
        DeckData data = null;

        for (int i = 0; i < this.cardList.Count; i++)
        {
            if (this.cardList[i].SlotId == slotId)
            {
                data = this.cardList[i];

                break;
            }
        }

        if (data == null)
        {
            data = new DeckData(0,slotId, cardId);
            this.cardList.Add(data);

        }

        CheckEraSet();
    }

    public void Add(DeckData info)
    {
        var deck = new DeckData(info);
        this.cardList.Add(deck);
        CheckEraSet();
    }
    public void RemoveAt(int idx)
    {
        if (0 <= idx && idx < this.cardList.Count)
        {
            this.cardList.RemoveAt(idx);
            if (this.cardList.Count == 0)
                Clear();
            else
                CheckEraSet();
        }
    }
    public void Remove(DeckData data)
    {
        if (null != data && this.cardList.Contains(data))
        {
            this.cardList.Remove(data);
            if (this.cardList.Count == 0)
                Clear();
            else
                CheckEraSet();
        }
    }
    public void Clear()
    {
        this.eraType = CardEraEnum.None;
        this.eraSetCount = 0;
        this.cardList.Clear();
    }
    /// <summary>
    /// Each entry is rebuilt through the DeckData copy constructor, so the clone's list holds its
    /// own DeckData objects.
    /// </summary>
    public DeckInfo Clone()
    {
        DeckInfo result = new DeckInfo();
        result.cardList = new List<DeckData>();
        for (var i = 0; i < this.cardList.Count; i++)
        {
            result.cardList.Add(new DeckData(this.cardList[i]));
        }
        result.eraType = this.eraType;
        result.eraSetCount = this.eraSetCount;

        return result;
    }
    /// <summary>
    /// Writes card IDs by position. When the list is short it appends new entries whose slot ID is
    /// their index; entries beyond cardIDList's length stay as they were.
    /// </summary>
    public void UpdateDeckList(IList<int> cardIDList)
    {
        for (int i = 0; i < cardIDList.Count; i++)
        {
            int cardID = cardIDList[i];
            if (this.cardList.Count <= i)
                this.cardList.Add(new DeckData(0, i, cardID));

            this.cardList[i].CardId = cardID;
        }
        this.CheckEraSet();
    }
    public void CheckEraSet()
    {
        //리더 카드 정보를 통해 덱의 시대 유형을 설정
        var prop = GameBridge.GetCardProperty(this.LeaderCardID);
        // With no property for the leader, the flags, eraType and eraSetCount keep their previous
        // values.
        if (prop == null) return;
        int leaderCardEra = (int)prop.ERA;
        int leaderCardFaction = (int)prop.FACTION;
        int eraCount = 0;

        //덱 카드가 시대 속막, 대상인지 모두 iseraskill = false 로 초기화
        for (int i = 0; i < this.cardList.Count; i++)
        {
            this.cardList[i].IsEraSkill = false;
        }

        for (int i = 0; i < this.cardList.Count; i++)
        {
            if (this.cardList[i].CardId == 0)                           //카드가 슬롯에 없을시 건너뜀
                continue;

            prop = GameBridge.GetCardProperty(this.cardList[i].CardId);
            if (prop != null)
            {
                //리더 카드와 같은 파급인가?
                if ((int)prop.FACTION == leaderCardFaction)
                {
                    //리더 카드의 시대 유형 || 공통 카드
                    if ((int)prop.ERA == leaderCardEra ||
                        (int)prop.ERA == 7 || (int)prop.ERA == 8)
                    {
                        this.cardList[i].IsEraSkill = true;
                        eraCount += 1;
                    }
                }
            }
        }

        // eraType is set even when nothing matches; the leader counts toward eraSetCount itself
        // when its own property passes the test.
        this.eraType = (CardEraEnum)leaderCardEra;
        this.eraSetCount = eraCount;
    }

    public bool Contains(int _cardId)
    {
        for (int i = 0; i < cardList.Count; ++i)
        {
            if (cardList[i].CardId == _cardId)
                return true;
        }
        return false;
    }
}
