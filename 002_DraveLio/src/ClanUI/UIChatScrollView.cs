/*
 * A virtualized chat list built on NGUI's UIScrollView. Every message that passes the filter is
 * kept in ChatHistory, and NodeBounds holds each message's vertical extent, taken from the
 * template height of its prefab type. Only enough item objects to cover the clip region are live;
 * others are recycled through per-type queues in PrefabPool. Init rebuilds everything from a chat
 * list, waiting for the panel to start if needed, and AddItem and RemoveItem adjust history and
 * bounds in place. Each scroll step runs UpdateCurrentPosition, which finds the head and tail
 * messages, rebinds the live nodes and reports battle and donation messages outside the view
 * through SetNavigation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
    public class UIChatScrollView : UIScrollView
    {
        #region Delegate
        /// <summary>
        /// SetNavigation receives the per-button navigation data built by SetNavigationProc after
        /// every position update. CheckFriendShipState is invoked after live nodes are rebound.
        /// </summary>
        public delegate void SetNavigationDelegate(List<NavBtn.Param> paramList = null);
        public SetNavigationDelegate SetNavigation;
        public delegate void CheckFriendShipStateDelegate();
        public CheckFriendShipStateDelegate CheckFriendShipState;
        #endregion

        #region Public Variables
        public Transform Pivot;
        public ChatItemContainer TemplateContainer;
        public readonly int LinePerItem = 1;
        /// <summary>
        /// Nodes currently bound to messages, kept in ascending Index order; Head is the first and
        /// Tail the last.
        /// </summary>
        private List<ChatNode> m_UseItemList = new List<ChatNode>();
        #endregion

        #region Local Variables / Class
        public bool SyncPrefabSize = true;
        /// <summary>
        /// Filtered messages in display order; entry i matches NodeBounds[i] and a node's Index.
        /// </summary>
        List<ChatDisplayInfo> ChatHistory = new List<ChatDisplayInfo>();
        /// <summary>
        /// Per message, y is the top edge and w the bottom edge in Pivot-local space, stacked
        /// downward from 0; x and z stay 0. Template heights 50 and 80 give (0,0,0,-50) and
        /// (0,-50,0,-130).
        /// </summary>
        List<Vector4> NodeBounds = new List<Vector4>();
        /// <summary>
        /// Inactive nodes waiting for reuse, one queue per prefab type, because a node can only
        /// show messages of its own template.
        /// </summary>
        ListMap<ChatPrefabType, Queue<ChatNode>> PrefabPool = new ListMap<ChatPrefabType, Queue<ChatNode>>();

        [HideInInspector] public BoxCollider panelDragSupportCollider;
        [HideInInspector] public UIDragScrollView panelDragSupportReceiver;

        /// <summary>
        /// True while the view reaches the last message, so UpdateItem scrolls back to the bottom
        /// after a refresh.
        /// </summary>
        bool isDropDown = true;
        /// <summary>
        /// Set by UpdateBounds when the content reaches past the clip height; without it, drag
        /// amounts are pinned to the top.
        /// </summary>
        bool isOverflow;
        int m_DataListCount;
        int m_MakeItemCount;
        /// <summary>
        /// The start position, clip offset and clip region are captured in Awake and restored
        /// whenever the list is reset.
        /// </summary>
        Vector3 m_StartPosition;
        Vector2 startClipOffset;
        Vector4 m_StartPositionClipRange;
        /// <summary>
        /// m_FirstPosition is the reference for GetCurrentPos. m_PrevPosition holds the last
        /// offset, used to tell which way the view moved.
        /// </summary>
        Vector3 m_FirstPosition;
        Vector3 m_PrevPosition;
        public bool isLoading;

        #region NavBtn
        /// <summary>
        /// Created on the first SetNavigationProc call and reused afterwards; entries are looked up
        /// by the NavBtn.Type value.
        /// </summary>
        private List<NavBtn.Param> paramLists;
        private ChatMessageFilter currentFilter;
        public ChatMessageFilter CurrentFilter
        {
            get { return currentFilter; }
        }
        #endregion
        #endregion

        #region Public Variables
        ChatNode Head
        {
            get
            {
                if (m_UseItemList.Count <= 0) return null;
                return m_UseItemList[0];
            }
        }
        ChatNode Tail
        {
            get
            {
                if (m_UseItemList.Count <= 0) return null;
                return m_UseItemList[m_UseItemList.Count - 1];
            }
        }
        /// <summary>
        /// Head's Index equals the number of messages above the first live node.
        /// </summary>
        public int UpperNodeCount
        {
            get
            {
                if (Head == null) return 0;
                return Head.Index;
            }
        }
        public int LowerNodeCount
        {
            get
            {
                if (Head == null) return 0;
                return Head.Index;
            }
        }
        /// <summary>
        /// Bounds come from NodeBounds rather than from the child widgets, so content that has no
        /// live objects still counts. The value is cached in mBounds while mCalculatedBounds is
        /// set; the methods here refresh mBounds directly and set the flag.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (!mCalculatedBounds)
                {
                    mCalculatedBounds = true;
                    mBounds = UpdateBounds(mTrans);
                }
                return mBounds;
            }
        }
        #endregion

        #region Local Functions
        #region Instance
        /// <summary>
        /// Re-sends each live node's current message to its item without moving anything.
        /// </summary>
        public void ForceUpdateCurrentPosition()
        {
            for (int i = 0; i < m_UseItemList.Count; ++i)
                SetPrefab(m_UseItemList[i], m_UseItemList[i].Index);
        }
        public void HideAll()
        {
            for (int i = 0; i < m_UseItemList.Count; ++i)
                m_UseItemList[i].Target.SetActive(false);
        }
        /// <summary>
        /// Order matters. Live nodes go back to the pool, history is rebuilt, and the transform and
        /// clip are reset to their starting values. Then bounds are computed before the visible
        /// count, because GetMakeItemCountProc reads NodeBounds. If the panel hasn't started, a
        /// coroutine retries Init once it has.
        /// </summary>
        public void Init(List<ClanChatInfo> chats)
        {
            if (panel == null || panel.IsStarted == false)
            {
                StartCoroutine(PanelCheckProc(chats));
                return;
            }
            KeepPrefabAll();
            m_UseItemList.Clear();
            ChatHistory.Clear();
            CreateChatInfoProc(chats);

            m_FirstPosition = m_StartPosition;
            m_PrevPosition = m_StartPosition;

            mTrans.transform.localPosition = m_StartPosition;
            mPanel.clipOffset = startClipOffset;
            mPanel.baseClipRegion = m_StartPositionClipRange;

            m_DataListCount = ChatHistory.Count;

            UpdateNodeBounds();
            GetMakeItemCountProc();
            SetTemplate();
            // The visible count can exceed the message count, so the loop is capped at both.
            int count = Mathf.Min(m_DataListCount, m_MakeItemCount);
            for (int i = 0; i < count; ++i)
            {
                ChatNode node = GetChatItemNode(i);
                m_UseItemList.Add(node);
                SetPrefab(node, i);
            }
            UpdatePosition();

            // The donation-alarm flag is consumed once: jump to the user's donation, then clear
            // it.
            if (ClanDonationAlarm.bClickDonationAlarm)
            {
                GoToMyDonation();
                ClanDonationAlarm.bClickDonationAlarm = false;
            }

            // When the content is taller than the clip, the view starts at the bottom (drag y =
            // 1).
            if(isOverflow)
            {
                isDropDown = true;
                SetDragAmount(0, 1, false);
            }
        }
        /// <summary>
        /// Appends one message at the bottom; messages of type None or rejected by the filter are
        /// dropped. The new extent starts at the previous bottom: a last bottom of -130 and a
        /// template height of 40 give top -130 and bottom -170.
        /// </summary>
        public void AddItem(ClanChatInfo chat)
        {
            if (chat.prefabType == ChatPrefabType.None)
                return;
            if (IsFilterData(chat) == false)
                return;

            ChatDisplayInfo _chat = new ChatDisplayInfo(chat);
            ChatHistory.Add(_chat);
            m_DataListCount = ChatHistory.Count;

            Vector4 lastEnd = Vector4.zero;
            if (NodeBounds.Count > 0)
                lastEnd = NodeBounds[NodeBounds.Count - 1];
            UIChatScrollItem prefab = TemplateContainer[(int)_chat.PrefabType];
            Vector4 newInfo = Vector4.zero;
            newInfo.y = lastEnd.w;
            newInfo.w = lastEnd.w - prefab.height;

            NodeBounds.Add(newInfo);
            mBounds = UpdateBounds(mTrans);
            mCalculatedBounds = true;

            GetMakeItemCountProc(GetCurrentPos().y);

            // A node is added for the newest message only if the visible count now exceeds the
            // live node count.
            if (m_MakeItemCount > m_UseItemList.Count)
            {
                ChatNode _node = GetChatItemNode(ChatHistory.Count - 1);
                m_UseItemList.Add(_node);
                SetPrefab(_node, ChatHistory.Count - 1);
            }
            // The spring toward the current position calls UpdateCurrentPosition when it finishes,
            // so live nodes follow the settled position.
            var springPanel = gameObject.GetComponent<SpringPanel>();
            if (null != springPanel)
                springPanel.onFinished = UpdateCurrentPosition;
            SpringPanel.Begin(panel.gameObject, mTrans.localPosition, 13f);

            UpdatePosition();
            UpdateCurrentPosition();
        }
        /// <summary>
        /// Matches by reference (the object casts skip any overloaded ==) and removes only the
        /// first match. Live nodes aren't returned to the pool here; bounds are rebuilt from the
        /// remaining history. An empty list resets the view to its start.
        /// </summary>
        public void RemoveItem(ClanChatInfo first)
        {
            for (int i = 0; i < ChatHistory.Count; ++i)
            {
                if ((object)ChatHistory[i].info == (object)first)
                {
                    ChatHistory.RemoveAt(i);
                    m_DataListCount = ChatHistory.Count;
                    break;
                }
            }

            if (ChatHistory.Count <= 0)
            {
                m_FirstPosition = m_StartPosition;
                m_PrevPosition = m_StartPosition;

                mTrans.transform.localPosition = m_StartPosition;
                mPanel.clipOffset = startClipOffset;
                mPanel.baseClipRegion = m_StartPositionClipRange;
            }

            UpdateNodeBounds();
            mCalculatedBounds = true;
            mBounds = UpdateBounds(mTrans);
        }
        /// <summary>
        /// Refreshes the view in place. Without overflow it scrolls to the top; if the view was at
        /// the bottom it stays there. All nodes are then pooled and re-taken from the head index
        /// and bound again.
        /// </summary>
        public void UpdateItem()
        {
            if (!isOverflow) SetDragAmount(0, 0, false);
            else if (isDropDown) SetDragAmount(0, 1, false);

            // The flag is cleared before items are rebound; CheckFriendShipState runs after.
            MainSystem.user.clanData.isShowMyFriendshipBattle = false;

            Vector3 currentPos = GetCurrentPos();
            int headIndex = GetHeadIndexProc(currentPos);
            if (headIndex < 0) headIndex = 0;

            GetMakeItemCountProc(currentPos.y);
            UseItemListReset(headIndex);

            int count = Mathf.Min(m_DataListCount, m_MakeItemCount);
            for (int i = 0; i < count; ++i)
                SetPrefab(m_UseItemList[i], headIndex + i);
            UpdatePosition();

            if (CheckFriendShipState != null) CheckFriendShipState();
        }
        #endregion

        #region Private
        /// <summary>
        /// Rebuilds every extent from the template heights, each top equal to the previous bottom.
        /// The four copies amount to lastEnd = newInfo.
        /// </summary>
        void UpdateNodeBounds()
        {
            NodeBounds.Clear();

            Vector4 lastEnd = Vector4.zero;
            for (int i = 0; i < ChatHistory.Count; ++i)
            {
                var type = ChatHistory[i].PrefabType;
                float itemSize = TemplateContainer[(int)type].height;

                Vector4 newInfo = Vector4.zero;
                newInfo.y = lastEnd.w;
                newInfo.w = lastEnd.w - itemSize;

                lastEnd.x = newInfo.x;
                lastEnd.y = newInfo.y;
                lastEnd.z = newInfo.z;
                lastEnd.w = newInfo.w;
                NodeBounds.Add(newInfo);
            }
        }
        /// <summary>
        /// Counts messages whose extent overlaps the window from startDis to startDis plus the clip
        /// height, measured as distances below the top. With clip height 300 from 0, a message
        /// spanning 0 to -50 counts, and one whose top is at -320 doesn't. The result is a count,
        /// not an index.
        /// </summary>
        int GetMakeItemCount(float startHeight)
        {
            float startDis = Mathf.Abs(startHeight);
            float endDis = Mathf.Abs(startHeight) + panel.baseClipRegion.w;
            int rest = 0;
            for (int i = 0; i < ChatHistory.Count; ++i)
            {
                if (Mathf.Abs(NodeBounds[i].w) >= startDis && Mathf.Abs(NodeBounds[i].y) <= endDis)
                {
                    ++rest;
                }
            }

            return rest;
        }
        /// <summary>
        /// If nothing overlaps (for example, the position is past the content), the count is taken
        /// for a window ending at the last message's bottom. A last bottom of -1000 and clip 300
        /// give the window 700 to 1000.
        /// </summary>
        void GetMakeItemCountProc(float startHeight = 0f)
        {
            int result = GetMakeItemCount(startHeight);
           
            if (result == 0 && ChatHistory.Count > 0)
            {
                float dis = Mathf.Abs(NodeBounds[ChatHistory.Count - 1].w) - panel.baseClipRegion.w;
                result = GetMakeItemCount(dis);           
            }
            m_MakeItemCount = result;
        }
        /// <summary>
        /// Every live node is deactivated and pooled, then m_MakeItemCount nodes are taken starting
        /// at headIndex. Indices past the history give null and are skipped, so the list can end up
        /// shorter.
        /// </summary>
        void UseItemListReset(int headIndex)
        {
            for (int i = 0; i < m_UseItemList.Count; ++i)
            {
                var node = m_UseItemList[i];
                node.Target.SetActive(false);
                Queue<ChatNode> subPool;
                if (PrefabPool.TryGetValue(node.item.type, out subPool) == false)
                {
                    subPool = new Queue<ChatNode>();
                    PrefabPool.Add(node.item.type, subPool);
                }
                subPool.Enqueue(node);
            }
            m_UseItemList.Clear();
            for (int i = 0; i < m_MakeItemCount; ++i)
            {
                var chatNode = GetChatItemNode(headIndex + i);
                if (chatNode != null) m_UseItemList.Add(chatNode);
            }
        }
        #endregion

        #region Unity Callback
        /// <summary>
        /// Fills the base class's cached transform and panel fields itself. It hooks geometry
        /// updates only in play mode and records the reset values used by Init and RemoveItem.
        /// </summary>
        public void Awake()
        {
            mTrans = transform;
            mPanel = GetComponent<UIPanel>();

            if (Application.isPlaying)
            {
                mPanel.onGeometryUpdated += UpdateScrollbars;
                mPanel.onGeometryUpdated += OnGeometryUpdated;
            }
            m_StartPosition = mTrans.localPosition;
            startClipOffset = mPanel.clipOffset;
            m_StartPositionClipRange = mPanel.baseClipRegion;
        }
        public void OnGeometryUpdated()
        {
            UpdateCurrentPosition();
        }
        #endregion

        #region Coroutine
        /// <summary>
        /// Yields one frame at a time until the panel exists and has started, then enters Init
        /// again with the same list.
        /// </summary>
        IEnumerator PanelCheckProc(List<ClanChatInfo> chats)
        {
            do
            {
                yield return 0;
            } while (mPanel == null || mPanel.IsStarted == false);
            Init(chats);
        }
        #endregion
        #region Restore
        /// <summary>
        /// New instances go under Pivot at the origin with unit scale; UpdatePosition places them
        /// later.
        /// </summary>
        UIChatScrollItem GetTemplatePrefab(ChatPrefabType type)
        {
            UIChatScrollItem item = ResourceManager.Instantiate<UIChatScrollItem>(TemplateContainer[(int)type]);
            item.transform.parent = Pivot;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            return item;
        }
        /// <summary>
        /// Returns null for an index outside ChatHistory. Otherwise it reuses a pooled node of the
        /// message's type or instantiates the template. A new instance gets a UIDragScrollView
        /// pointed at this list, so dragging on an item scrolls the list. The returned node is
        /// active and carries idx.
        /// </summary>
        ChatNode GetChatItemNode(int idx)
        {
            if (idx < 0 || idx >= ChatHistory.Count)
                return null;

            Queue<ChatNode> subPool;
            if (PrefabPool.TryGetValue(ChatHistory[idx].PrefabType, out subPool) == false)
            {
                subPool = new Queue<ChatNode>();
                PrefabPool.Add(ChatHistory[idx].PrefabType, subPool);
            }

            ChatNode node;
            if (subPool.Count > 0)
            {
                node = subPool.Dequeue();
                node.Index = idx;
                node.Target.SetActive(true);
                return node;
            }

            UIChatScrollItem item = GetTemplatePrefab(ChatHistory[idx].PrefabType);
            GameObject go = item.gameObject;
            UIDragScrollView uiDSV = go.GetComponent<UIDragScrollView>();
            if (uiDSV == null)
                uiDSV = go.AddComponent<UIDragScrollView>();
            uiDSV.scrollView = this;

            node = new ChatNode() { Target = go, Index = idx, item = item };
            node.Target.SetActive(true);
            return node;
        }
        /// <summary>
        /// Recomputes extents and bounds, then springs to the current local position with strength
        /// 13. UpdateCurrentPosition runs when the spring finishes.
        /// </summary>
        void SetTemplate()
        {
            UpdateNodeBounds();
            mCalculatedBounds = true;
            mBounds = UpdateBounds(mTrans);
            var springPanel = gameObject.GetComponent<SpringPanel>();
            if (null != springPanel)
                springPanel.onFinished = UpdateCurrentPosition;
            SpringPanel.Begin(panel.gameObject, mTrans.localPosition, 13f);
        }
        /// <summary>
        /// headPos is how far the view has scrolled down. Returns the first message whose bottom is
        /// at or below it. With bottoms -50 and -130 and headPos 60, the result is 1. A negative
        /// headPos (pulled past the top) or one past all messages gives -1.
        /// </summary>
        int GetHeadIndexProc(Vector3 distance)
        {
            float headPos = -distance.y;
            if (headPos < 0f)
                return -1;
            for (int i = 0; i < NodeBounds.Count; ++i)
            {
                if (headPos <= (-NodeBounds[i].w))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// The window's bottom is the head position plus the clip height. Returns the first message
        /// reaching it, or m_DataListCount (one past the end) when the content ends above it;
        /// callers clamp.
        /// </summary>
        int GetTailIndexProc(Vector3 distance)
        {
            float headPos = -distance.y;
            if (headPos <= 0f) headPos = 0f;
            float tailPos = headPos + panel.baseClipRegion.w;
            for (int i = 0; i < NodeBounds.Count; ++i)
            {
                if (tailPos <= (-NodeBounds[i].w))
                    return i;
            }
            return m_DataListCount;
        }
        /// <summary>
        /// Scrolling toward later messages raises localPosition.y, which makes this y negative;
        /// hence the negations in the index procs.
        /// </summary>
        Vector3 GetCurrentPos()
        {
            return m_FirstPosition - mTrans.localPosition;
        }
        /// <summary>
        /// currentPos.y growing means the view is moving toward earlier messages, so nodes are
        /// re-laid from the new head. Otherwise nodes are re-laid from the new tail. isDropDown
        /// ends true only when the tail reaches the last message.
        /// </summary>
        void UpdateCurrentPosition()
        {
            // 현재 가지고 있어야 할 노드 갯수를 구함
            Vector3 currentPos = GetCurrentPos();
            GetMakeItemCountProc(currentPos.y);

            // 구한 갯수로 스크롤 바가 움직인 위치에 따라 head, tail data index구하기
            int headIndex = GetHeadIndexProc(currentPos);
            int tailIndex = GetTailIndexProc(currentPos);

            isDropDown = false;

            if (headIndex < 0) headIndex = 0;
            if (tailIndex >= (m_DataListCount - 1))
            {
                tailIndex = m_DataListCount - 1;
                isDropDown = true;
            }
            if (currentPos.y > m_PrevPosition.y)
            {
                if (Head != null && Head.Index != headIndex)
                {
                    // The head is moved only while enough messages remain below it to fill every
                    // live node.
                    if (headIndex <= m_DataListCount - m_UseItemList.Count)
                    {
                        UseItemListReset(headIndex);
                        SetIndexHeadtoTail(headIndex);
                        UpdatePosition();
                    }
                }
            }
            else
            {
                if (Tail != null && Tail.Index != tailIndex)
                {

                    if (tailIndex >= m_UseItemList.Count)
                    {
                        UseItemListReset(headIndex);
                        SetIndexTailtoHead(tailIndex);
                        UpdatePosition();
                    }
                }
            }
            // Saved so the next call can tell the scroll direction.
            m_PrevPosition = currentPos;

            
            SetNavigationProc(headIndex, tailIndex);
        }


        /// <summary>
        /// Prepares two parameter entries whose indices default to the last message and whose
        /// counts start at zero. It then scans every message, so the cost grows with
        /// ChatHistory.Count, and passes the list to SetNavigation.
        /// </summary>
        private void SetNavigationProc(int headIndex, int tailIndex)
        {
            var tempLastIndex = ChatHistory.Count - 1;
            if (paramLists == null)
            {
                paramLists = new List<NavBtn.Param>();
                for (int i = 0; i < 2; ++i)
                {
                    var temp = new NavBtn.Param();
                    temp.upperIndex = temp.lowerIndex = tempLastIndex;
                    temp.type = (NavBtn.Type)i;
                    paramLists.Add(temp);
                }
            }
            else
            {
                for (int i = 0; i < paramLists.Count; ++i)
                {
                    var temp = paramLists[i];
                    temp.upperIndex = tempLastIndex;
                    temp.upperCount = 0;
                    temp.lowerIndex = tempLastIndex;
                    temp.lowerCount = 0;
                    temp.type = (NavBtn.Type)i;
                }
            }

            for (int i = 0; i < ChatHistory.Count; i++)
            {
                //각각 버튼별 태그 배정
                CheckNavBtnInfo(NavBtn.Type.Battle, i, headIndex, tailIndex,
                    ChatPrefabType.Battle_1vs1,
                    ChatPrefabType.Battle_2vs2,
                    ChatPrefabType.Team_Battle,
                    ChatPrefabType.Arcade_2vs2
                    );
                CheckNavBtnInfo(NavBtn.Type.Donation, i, headIndex, tailIndex,
                    ChatPrefabType.Donation_Left);               
            }


            if (SetNavigation != null)
                SetNavigation(paramLists);
        }

        /// <summary>
        /// A message counts if its type is in types. Donation_Left counts only when it has no
        /// donation data or CheckDonatedCnt(1) is true. Messages above the head raise upperCount;
        /// since the scan ascends, upperIndex ends at the nearest one above. Messages below the
        /// tail raise lowerCount, and lowerIndex keeps the smallest, which is the nearest one
        /// below. Messages from head to tail aren't counted.
        /// </summary>
        private void CheckNavBtnInfo(NavBtn.Type navBtnType,int _index, int _headIndex, int _tailIndex, params ChatPrefabType[] types)
        {
            var isCheck = false;
            var temp = ChatHistory[_index];
            //체크 조건 대상인지 확인
            for (int i = 0; i < types.Length; ++i)
            {
                if (temp.PrefabType == types[i])
                {
                    isCheck = temp.PrefabType != ChatPrefabType.Donation_Left
                        || !(temp.donation != null && !temp.donation.CheckDonatedCnt(1));
                    break;
                }
            }
            //조건 대상이 아니라면 체크하지 않음
            if (!isCheck)
                return;
            var param = paramLists[(int)navBtnType];
            //현재 인덱스가 차지하는 정보 위, 아래 인지에 따라서 
            if (_index < _headIndex)
            {
                ++param.upperCount;
                param.upperIndex = _index;
            }
            else if (_index > _tailIndex)
            {
                ++param.lowerCount;
                if (param.lowerIndex > _index)
                    param.lowerIndex = _index;
            }
        }

        /// <summary>
        /// Gives live nodes consecutive indices starting at headIndex and binds each one. Nodes
        /// whose index falls outside ChatHistory are deactivated, pooled and removed from the live
        /// list.
        /// </summary>
        void SetIndexHeadtoTail(int headIndex)
        {
            ChatNode tempNode = null;
            int lastCheckIdx = -1;

            List<ChatNode> outOfRangeList = new List<ChatNode>();

            MainSystem.user.clanData.isShowMyFriendshipBattle = false;

            for (int i = 0; i < m_UseItemList.Count; ++i)
            {
                lastCheckIdx = i + headIndex;
                tempNode = m_UseItemList[i];
                tempNode.Index = lastCheckIdx;
                SetPrefab(tempNode, lastCheckIdx);
                
                if (tempNode.Index < 0 || tempNode.Index >= ChatHistory.Count)
                {
                    outOfRangeList.Add(m_UseItemList[i]);
                }
            }
            for (int i = 0; i < outOfRangeList.Count; ++i)
            {
                outOfRangeList[i].Target.SetActive(false);

                Queue<ChatNode> subPool;
                if (PrefabPool.TryGetValue(outOfRangeList[i].item.type, out subPool) == false)
                {
                    subPool = new Queue<ChatNode>();
                    PrefabPool.Add(outOfRangeList[i].item.type, subPool);
                }
                subPool.Enqueue(outOfRangeList[i]);
                m_UseItemList.Remove(outOfRangeList[i]);
            }

            if (CheckFriendShipState != null) CheckFriendShipState();
        }
        /// <summary>
        /// Numbers the live nodes backward from tailIndex: the last node gets tailIndex, the one
        /// before it tailIndex-1, and so on, binding each.
        /// </summary>
        void SetIndexTailtoHead(int tailIndex)
        {
            ChatNode tempNode = null;
            int lastCheckIdx = -1;
            int useItemCount = m_UseItemList.Count;
            List<ChatNode> outOfRangeList = new List<ChatNode>();

            MainSystem.user.clanData.isShowMyFriendshipBattle = false;            

            for (int i = 0; i < useItemCount; ++i)
            {
                lastCheckIdx = tailIndex - i;
                tempNode = m_UseItemList[useItemCount - i - 1];
                tempNode.Index = lastCheckIdx;
                SetPrefab(tempNode, lastCheckIdx);            
                
                if (tempNode.Index < 0 || tempNode.Index >= ChatHistory.Count)
                {
                    outOfRangeList.Add(m_UseItemList[i]);
                }
            }

            for (int i = 0; i < outOfRangeList.Count; ++i)
            {
                outOfRangeList[i].Target.SetActive(false);

                Queue<ChatNode> subPool;
                if (PrefabPool.TryGetValue(outOfRangeList[i].item.type, out subPool) == false)
                {
                    subPool = new Queue<ChatNode>();
                    PrefabPool.Add(outOfRangeList[i].item.type, subPool);
                }
                subPool.Enqueue(outOfRangeList[i]);
                m_UseItemList.Remove(outOfRangeList[i]);
            }

            if (CheckFriendShipState != null) CheckFriendShipState();
        }

        /// <summary>
        /// A node's top-left is its extent's x and top edge, keeping the node's own z.
        /// </summary>
        Vector3 GetItemPosition(int idx, float depth_z)
        {
            Vector3 leftTop = new Vector3(NodeBounds[idx].x, NodeBounds[idx].y, depth_z);
            return leftTop;
        }

        /// <summary>
        /// Destroys every live and pooled object immediately and empties the pool, unlike
        /// KeepPrefabAll, which keeps them for reuse.
        /// </summary>
        void RemoveAll()
        {
            for (int i = 0; i < m_UseItemList.Count; ++i)
            {
                GameObject.DestroyImmediate(m_UseItemList[i].Target);
            }
            m_UseItemList.Clear();
            for (int i = 0; i < PrefabPool.Count; ++i)
            {
                Queue<ChatNode> subPool = PrefabPool.GetAt(i);
                if (subPool != null)
                {
                    int inactiveCount = subPool.Count;
                    for (int j = 0; j < inactiveCount; ++j)
                    {
                        GameObject.DestroyImmediate(subPool.Dequeue().Target);
                    }
                }
            }
            PrefabPool.Clear();
        }

        /// <summary>
        /// Deactivates and pools every live node without destroying it, so a following Init reuses
        /// the objects.
        /// </summary>
        void KeepPrefabAll()
        {
            int count = m_UseItemList.Count;
            for (int i = 0; i < count; ++i)
            {
                m_UseItemList[i].Target.SetActive(false);
                Queue<ChatNode> subPool;
                if (PrefabPool.TryGetValue(m_UseItemList[i].item.type, out subPool) == false)
                {
                    subPool = new Queue<ChatNode>();
                    PrefabPool.Add(m_UseItemList[i].item.type, subPool);
                }
                subPool.Enqueue(m_UseItemList[i]);
            }
            m_UseItemList.Clear();
        }
        #endregion

        /// <summary>
        /// The box runs from the first message's top to the last message's bottom, shifted by
        /// Pivot's local y, with a fixed width of 40. Overflow is set when any extent reaches the
        /// clip height: with clip 300, a last bottom of -320 overflows.
        /// </summary>
        Bounds UpdateBounds(Transform root)
        {
            if (NodeBounds.Count <= 0) return new Bounds(Vector3.zero, Vector3.zero);

            Vector3 bMin = new Vector3(0, NodeBounds[0].y + Pivot.localPosition.y, 0);
            Vector3 bMax = new Vector3(40, NodeBounds[NodeBounds.Count - 1].w + Pivot.localPosition.y, 0);

            Bounds probeBounds = new Bounds(bMin, Vector3.zero);
            probeBounds.Encapsulate(bMax);

            float cliphalf = panel.baseClipRegion.w;

            isOverflow = false;
            for (int i=0; i<NodeBounds.Count; ++i)
            {
                if(cliphalf <= Mathf.Abs(NodeBounds[i].w) || cliphalf <= Mathf.Abs(NodeBounds[i].y))
                {
                    isOverflow = true;
                    break;
                }
            }

            return probeBounds;
        }

        /// <summary>
        /// Moves each live node to the top-left of its message's extent.
        /// </summary>
        void UpdatePosition()
        {
            for (int i = 0; i < m_UseItemList.Count; i++)
            {
                Transform trans = m_UseItemList[i].Target.transform;
                Vector3 localPos = trans.localPosition;
                localPos = GetItemPosition(m_UseItemList[i].Index, localPos.z);
                trans.localPosition = localPos;
            }
        }
        /// <summary>
        /// Each drag step also recycles and rebinds nodes for the new position.
        /// </summary>
        public override void MoveRelative(Vector3 relative)
        {
            base.MoveRelative(relative);
            UpdateCurrentPosition();
        }
        public override void SetDragAmount(float x, float y, bool updateScrollbars)
        {
            base.SetDragAmount(x, y, updateScrollbars);
        }
        /// <summary>
        /// Skips a missing node or target. index must lie within ChatHistory, since the item is
        /// bound to ChatHistory[index].
        /// </summary>
        void SetPrefab(ChatNode item, int index)
        {
            if (item == null)
                return;
            if (item.Target == null)
                return;
            item.Target.SetActive(true);
            UIChatScrollItem comp = item.Target.GetComponent<UIChatScrollItem>();
            if (comp != null)
                comp.UpdateUI(ChatHistory[index]);
        }

        #region Filter Setting
        /// <summary>
        /// Only IsFilterData reads the new filter, so it affects messages added later or a rebuild.
        /// The clan chat page is refreshed when it is the current page.
        /// </summary>
        public void SetFilterMode(ChatMessageFilter filter)
        {
            currentFilter = filter;

            var clan = MainSystem.ui.current as Clan;
            if (clan.CurrentPage == ClanUIPage.ClanChat)
                clan.clanChat.UpdateUI();
        }

        /// <summary>
        /// When there are more chats than the buffer size, copying starts where counting backward
        /// reaches that many passing chats, so the newest ones are kept. With a buffer of 3 and ten
        /// passing chats, the seed is 7 and chats 7, 8 and 9 are added.
        /// </summary>
        private void CreateChatInfoProc(List<ClanChatInfo> chats)
        {
            int checkSeed = 0;
            if (chats.Count > MainSystem.config.ClanChatBufferSize)
                checkSeed = GetCheckSeed(chats);

            for (int i = 0; i < chats.Count; ++i)
            {
                int idx = checkSeed + i;
                if (idx >= chats.Count || ChatHistory.Count > MainSystem.config.ClanChatBufferSize)
                    break;

                if (IsFilterData(chats[idx]))
                {
                    ChatDisplayInfo chat = new ChatDisplayInfo(chats[idx]);
                    ChatHistory.Add(chat);
                }
            }
        }

        /// <summary>
        /// Walks from the newest chat to the oldest. Returns the index where the buffer size's
        /// worth of passing chats is reached, or 0 when fewer pass.
        /// </summary>
        private int GetCheckSeed(List<ClanChatInfo> chats)
        {
            int result = 0;
            for (int i = 0; i < chats.Count; ++i)
            {
                int reverseIdx = chats.Count - i - 1;
                if (IsFilterData(chats[reverseIdx]))
                {
                    ++result;
                    if (result >= MainSystem.config.ClanChatBufferSize)
                        return reverseIdx;
                }
            }
            return 0;
        }

        /// <summary>
        /// Clan-info-modify and new-applicant messages are always excluded. Team battle and arcade
        /// 2vs2 messages are dropped when their battle is unknown or at or past its end status.
        /// Chat excludes battle, donation, replay and arcade types; Battle keeps only battle and
        /// arcade types; Replay keeps only shared replays; any other filter keeps everything.
        /// </summary>
        private bool IsFilterData(ClanChatInfo chat)
        {
            if (chat.messageType == MessageType.Chat_ClanInfoModify || chat.messageType == MessageType.Chat_NewApplicant)
                return false;

            if(chat.messageType == MessageType.Chat_Team_Battle || chat.messageType == MessageType.Chat_Arcade_2vs2)
            {
                var info = MainSystem.user.GetClanBattleInfo(chat.battleKey);
                if(info == null || info.status >= eBattleStatus.BatttleEnd)
                {
                    return false;
                }
            }

            switch (currentFilter)
            {
                case ChatMessageFilter.Chat:
                    if (CheckMessageFilter(chat.messageType, true, MessageType.Chat_Battle_1vs1,
                        MessageType.Chat_Battle_2vs2,
                        MessageType.Chat_Team_Battle,
                        MessageType.Chat_Donation,
                        MessageType.Chat_SharingReplay,
                        MessageType.Chat_Arcade_1vs1,
                        MessageType.Chat_Arcade_2vs2,
                        MessageType.Chat_Arcade_FreeMatch))
                        return true;
                    break;
                case ChatMessageFilter.Battle:
                    if (CheckMessageFilter(chat.messageType, false, MessageType.Chat_Battle_1vs1,
                        MessageType.Chat_Battle_2vs2,
                        MessageType.Chat_Team_Battle,
                        MessageType.Chat_Arcade_1vs1,
                        MessageType.Chat_Arcade_2vs2,
                        MessageType.Chat_Arcade_FreeMatch))
                        return true;
                    break;
                case ChatMessageFilter.Replay:
                    if (CheckMessageFilter(chat.messageType, false, MessageType.Chat_SharingReplay))
                        return true;
                    break;
                default:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Without inverse, returns true only for listed types. With inverse, returns true only for
        /// unlisted ones: Chat_Donation under the Chat filter gives false.
        /// </summary>
        private bool CheckMessageFilter(MessageType _type, bool _inverse, params MessageType[] types)
        {
            for (int i = 0; i < types.Length; ++i)
            {
                if (_type == types[i])
                    return !_inverse;
            }
            if (_inverse)
                return true;
            return false;
        }
        #endregion

        /// <summary>
        /// Scratch vectors for GoToIndex: T2 holds the target in Pivot space and T the same point
        /// in world space.
        /// </summary>
        private Vector3 T;
        private Vector3 T2;

        /// <summary>
        /// Converts the message's top edge (or bottom edge) from Pivot space to world space and
        /// hands it to MathUtil.ScrollPosition. idx must be within NodeBounds.
        /// </summary>
        public void GoToIndex(int idx, bool isTopLine)
        {
            T2 = Vector3.zero;
            if(isTopLine)
                T2.y = NodeBounds[idx].y;
            else
                T2.y = NodeBounds[idx].w;
            T = Pivot.transform.localToWorldMatrix.MultiplyPoint3x4(T2);
            MathUtil.ScrollPosition(this, T, 5, isTopLine);
        }

        /// <summary>
        /// Scrolls to the first donation message whose usn matches the current user's; nothing
        /// happens when there is none.
        /// </summary>
        public void GoToMyDonation()
        {
            int index = ChatHistory.FindIndex(item=> item.donation != null && item.donation.usn == MainSystem.user.Usn);
            if(index >= 0)
            {
                GoToIndex(index, true);
            }
        }
        #endregion
    }
}
