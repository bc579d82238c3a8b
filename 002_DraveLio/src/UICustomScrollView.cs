using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps only a window of row objects alive and reassigns their indices as the view scrolls;
/// callers supply data through the set-data callback, which may be called again for an already
/// shown node.
/// </summary>
public class UICustomScrollView : UIScrollView
{
    /// <summary>
    /// ScrollView 아이템 생성 또는 갱신시 이벤트 델리게이트
    /// </summary>
    /// <param name="item">아이템</param>
    /// <param name="index">아이템 인덱스</param>
    public delegate void ChangeIndexDelegate(UIListNode item, int index);
    /// <summary>
    /// 데이터 갱신 호출 함수
    /// </summary>
    public delegate void LackOfDataDelegate();

    /// <summary>
    /// 출력 아이템 그리드
    /// </summary>
    public UIGrid Grid = null;
    /// <summary>
    /// 아이템 템플릿 프리팹
    /// </summary>
    public GameObject TemplatePrefab = null;
    /// <summary>
    /// 행당 아이템 수(Grid.arrangement == UIGrid.Arrangement.CellSnap 사용시 화면 크기를 벗어 날 수 있음)
    /// </summary>
    public int LinePerItem = 0;

    #region Cashing Field
    [HideInInspector]
    public BoxCollider panelDragSupportCollider;    // cached panel drag support collider
    [HideInInspector]
    public UIDragScrollView panelDragSupportReceiver;  // cached panel drag support other scroll
    #endregion

    #region Private Field
    /// <summary>
    /// Upper bound for any index handed to the set-data callback; AddItem and Init replace it,
    /// never add to it.
    /// </summary>
    private int m_DataListCount = 0;      // 데이터 리스트 총합
    /// <summary>
    /// Visible lines plus two spare lines, times LinePerItem; for a 400 tall clip with 100 tall
    /// cells and 3 per line this is (4 + 2) * 3 = 18.
    /// </summary>
    private int m_MakeItemCount = 0;      // 생성한 아이템 수
    /// <summary>
    /// First and last templates are hidden copies of the prefab placed at index 0 and at the last
    /// line, so the scroll bounds cover the whole list even though only a few rows exist.
    /// </summary>
    private Transform m_FirstTemplate = null;   // 생성 아이템 첫번째 위치 적용할 템플릿
    private Transform m_LastTemplate = null;    // 생성 아이템 마지막 위치 적용할 템플릿
    private Vector3 m_StartPosition = Vector3.zero;         // 시작 위치
    private Vector2 startClipOffset = Vector2.zero;         // 시작 클립 옵셋
    private Vector4 m_StartPositionClipRange = Vector4.zero;    // 시작 클립 범위
    private Vector3 m_FirstPosition = Vector3.zero;   // 아이템 첫번째 위치
    private Vector3 m_PrevPosition = Vector3.zero;    // 아이템 이전 위치

    private ChangeIndexDelegate mCallback_SetData;   // 갱신 이벤트 델리게이트
    private LackOfDataDelegate LoadPrevData;        // 이전 데이터 요청 이벤트 델리게이트
    private LackOfDataDelegate LoadNextData;        // 다음 데이터 요청 이벤트 델리게이트

    /// <summary>
    /// Ordered by displayed index: Head holds the lowest index and Tail the highest, which
    /// TailToHead and HeadToTail keep by rotating list order.
    /// </summary>
    List<UIListNode> m_UseItemList = new List<UIListNode>();          // 사용중인 아이템 리스트
    #endregion

    #region Public Field
    /// <summary>
    /// 이벤트중 데이터 존재하지 않을시 로딩 체크용
    /// </summary>
    public bool isLoading = false;
    #endregion

    #region Property
    /// <summary>
    /// 리스트 해드에 있는 아이템
    /// </summary>
    UIListNode Head
    {
        get
        {
            if (0 >= m_UseItemList.Count)
                return null;
            return m_UseItemList[0];
        }
    }
    /// <summary>
    /// 리스트 꼬리에 있는 아이템
    /// </summary>
    UIListNode Tail
    {
        get
        {
            if (0 >= m_UseItemList.Count)
                return null;
            return m_UseItemList[m_UseItemList.Count - 1];
        }
    }
    /// <summary>
    /// Scrollbar 범위 반영
    /// </summary>
    public override Bounds bounds
    {
        get
        {
            // The bounds are cached until mCalculatedBounds is cleared; SetTemplate refreshes them
            // directly whenever the data count changes.
            if (!mCalculatedBounds)
            {
                mCalculatedBounds = true;
                mBounds = CalculateRelativeWidgetBounds(mTrans, m_FirstTemplate, m_LastTemplate);
            }
            return mBounds;
        }
    }
    #endregion

    #region Public Method
    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="count">데이터 리스트 수</param>
    /// <param name="callback_setdata">아이템 데이터 갱신 함수</param>
    /// <param name="callback_prevData">이전 데이터 호출 함수</param>
    /// <param name="callback_nextData">다음 데이터 호출 함수</param>
    public void Init(int count, ChangeIndexDelegate callback_setdata, LackOfDataDelegate callback_prevData = null, LackOfDataDelegate callback_nextData = null)
    {
        // Clip region values are read below, so setup is deferred until the panel has started.
        if (panel == null || !panel.IsStarted)
        {
            StartCoroutine(PanelCheckProc(count, callback_setdata, callback_prevData, callback_nextData));
            return;
        }

        // Destroys old rows so a second Init never leaves orphan objects under the grid.
        RemoveAll();
        m_UseItemList.Clear();

        mCallback_SetData = callback_setdata;
        LoadPrevData = callback_prevData;
        LoadNextData = callback_nextData;

        m_FirstPosition = m_StartPosition;
        m_PrevPosition = m_StartPosition;

        mTrans.localPosition = m_StartPosition;
        mPanel.clipOffset = startClipOffset;
        mPanel.baseClipRegion = m_StartPositionClipRange;
       
        m_DataListCount = count;

        // Must run before SetTemplate because it forces LinePerItem to at least 1, which
        // SetTemplate divides by.
        GetMakeItemCount();

        SetTemplate();

        // With fewer data items than slots, only as many rows as items are created.
        int minCount = Mathf.Min(m_DataListCount, m_MakeItemCount);
        for (int i = 0; i < minCount; i++)
        {
            UIListNode newNode = CreateListNode(i);
            m_UseItemList.Add(newNode);

            mCallback_SetData(newNode, i);
        }

        UpdatePosition();
    }

    /// <summary>
    /// 아이템 전체 갱신
    /// </summary>
    public void UpdateItem()
    {
        int minCount = m_UseItemList.Count;
        for (int i = 0; i < minCount; i++)
        {
            mCallback_SetData(m_UseItemList[i], m_UseItemList[i].Index);
        }
    }

    /// <summary>
    /// 아이템 추가
    /// </summary>
    /// <param name="count">데이터 리스트 수</param>
    /// <param name="isMoveToEnd">마지막 이동 여부</param>
    public void AddItem(int count, bool isMoveToEnd = true)
    {
        int OldCount = m_DataListCount;
        m_DataListCount = count;

        GetMakeItemCount();

        SetTemplate();

        // Rows are only created while fewer exist than fill the view minus the two spare lines;
        // once full, new data is reached by recycling instead.
        if (m_UseItemList.Count < m_MakeItemCount - 2)
        {
            int index = m_UseItemList.Count;
            int calValue1 = m_DataListCount - OldCount;
            // Counts from OldCount rather than the current row count, so it assumes rows matched
            // the old data count.
            int calValue2 = m_MakeItemCount - 2 - OldCount;
            int minCount = Mathf.Min(calValue1, calValue2);
            for (int i = 0; i < minCount; i++)
            {
                UIListNode newNode = CreateListNode(index + i);
                m_UseItemList.Add(newNode);

                mCallback_SetData(newNode, index + i);
            }

            // Reset
            SetDragAmount(0f, 0f, false);
        }
        else if (isMoveToEnd)
        {
            // Move to End
            SetDragAmount(0f, 1f, false);
        }

        UpdatePosition();
    }

    /// <summary>
    /// 아이템 꼬리->  머리 이동
    /// </summary>
    /// <param name="loop">이동할 라인 수</param>
    void TailToHead(int loop)
    {
        for (int i = 0; i < loop; i++)
        {
            UIListNode temp = Tail;
            // Stops once one node is left, so a single-row list is never rotated into itself.
            if (temp == null || ReferenceEquals(temp, Head))
                break;
            
            m_UseItemList.RemoveAt(m_UseItemList.Count - 1);
            m_UseItemList.Insert(0, temp);
        }
    }

    /// <summary>
    ///  아이템 머리 -> 꼬리 이동
    /// </summary>
    /// <param name="loop">이동할 라인 수</param>
    void HeadToTail(int loop)
    {
        for (int i = 0; i < loop; i++)
        {
            UIListNode temp = Head;
            if (temp == null || ReferenceEquals(temp, Tail))
                break;
            
            m_UseItemList.RemoveAt(0);
            // Inserts before the last element, not after it, so the moved node lands second to
            // last.
            m_UseItemList.Insert(m_UseItemList.Count - 1, temp);
        }
    }

    /// <summary>
    /// 아이템 생략지점 뷰 크기 변동 적용
    /// </summary>
    /// <param name="root">스크롤 루트 오브젝트 Transform</param>
    /// <param name="first">첫번째 템플릿 Transform</param>
    /// <param name="last">마지막 템플릿 Transform</param>
    /// <returns>생략지점 뷰크기</returns>
    public Bounds CalculateRelativeWidgetBounds(Transform root, Transform first, Transform last)
    {
        // A zero-size bounds is returned while templates are missing, so the scroll range
        // collapses instead of failing.
        if (null == first || null == last)
            return new Bounds(Vector3.zero, Vector3.zero);

        UIWidget[] firstTemplateWidget = first.GetComponentsInChildren<UIWidget>(true);
        UIWidget[] lastTemplateWidget = last.GetComponentsInChildren<UIWidget>(true);

        if (0 == firstTemplateWidget.Length || 0 == lastTemplateWidget.Length)
            return new Bounds(Vector3.zero, Vector3.zero);

        Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        // Corners are converted into the scroll root's local space so the bounds match the space
        // NGUI scrolls in.
        Matrix4x4 toLocal = root.worldToLocalMatrix;
        bool isSet = false;
        Vector3 v = Vector3.zero;

        foreach (UIWidget w in firstTemplateWidget)
        {
            Vector3[] corners = w.worldCorners;

            for (int j = 0; j < 4; ++j)
            {
                v = toLocal.MultiplyPoint3x4(corners[j]);
                vMax = Vector3.Max(v, vMax);
                vMin = Vector3.Min(v, vMin);
            }
            isSet = true;
        }
        foreach (UIWidget w in lastTemplateWidget)
        {
            Vector3[] corners = w.worldCorners;

            for (int j = 0; j < 4; ++j)
            {
                v = toLocal.MultiplyPoint3x4(corners[j]);
                vMax = Vector3.Max(v, vMax);
                vMin = Vector3.Min(v, vMin);
            }
            isSet = true;
        }

        if (isSet)
        {
            Bounds b = new Bounds(vMin, Vector3.zero);
            b.Encapsulate(vMax);
            return b;
        }

        return new Bounds(Vector3.zero, Vector3.zero);
    }
    #endregion

    #region Private Method
    void Awake()
    {
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();

        // Scrollbars are only hooked in play mode so editor previews do not register handlers.
        if (Application.isPlaying)
            mPanel.onGeometryUpdated += UpdateScrollbars;

        // The starting position and clip are saved once so every Init can reset the view to the
        // same place.
        m_StartPosition = mTrans.localPosition;
        startClipOffset = mPanel.clipOffset;
        m_StartPositionClipRange = mPanel.baseClipRegion;
    }

    /// <summary>
    /// 패널 정보가 로딩되었는지 확인
    /// </summary>
    /// <param name="count">데이터 리스트 수</param>
    /// <param name="callback_setdata">아이템 데이터 갱신 함수</param>
    /// <param name="callback_prevData">이전 데이터 호출 함수</param>
    /// <param name="callback_nextData">다음 데이터 호출 함수</param>
    IEnumerator PanelCheckProc(int count, ChangeIndexDelegate callback_setdata, LackOfDataDelegate callback_prevData = null, LackOfDataDelegate callback_nextData = null)
    {
        do
        {
            // Waits one frame per pass until the panel reports it has started.
            yield return 0;
        }
        while (!mPanel.IsStarted);

        // 이전에 SetDragAmount 실행시 패널이 로드 되기 전이라 의도 하지 않은 대로 동작되는 것을 막기 위해 판넬 로드후 실행
        Init(count, callback_setdata, callback_prevData, callback_nextData);
    }

    /// <summary>
    /// 리스트 노드 생성
    /// </summary>
    /// <param name="idx">인덱스</param>
    /// <returns>생성된 리스트 노드</returns>
    private UIListNode CreateListNode(int idx)
    {
        GameObject go = NGUITools.AddChild(Grid.gameObject, TemplatePrefab);
        UIDragScrollView dragScrollView = go.GetComponent<UIDragScrollView>();
        // Every row needs a drag forwarder pointed at this view so dragging a row scrolls the
        // list.
        if (dragScrollView == null)
        {

            dragScrollView = go.AddComponent<UIDragScrollView>();
        }
        dragScrollView.scrollView = this;

        UIListNode ret = new UIListNode();
        ret.Target = go;
        ret.Index = idx;
        ret.Target.SetActive(true);
        return ret;
    }

    /// <summary>
    /// 생략 지점 생성 및 ScrollBar 범위 갱신
    /// </summary>
    void SetTemplate()
    {
        if (null == m_FirstTemplate)
        {
            GameObject node = NGUITools.AddChild(Grid.gameObject, TemplatePrefab);
            node.SetActive(false);
            m_FirstTemplate = node.transform;
        }

        if (null == m_LastTemplate)
        {
            GameObject node = NGUITools.AddChild(Grid.gameObject, TemplatePrefab);
            node.SetActive(false);
            m_LastTemplate = node.transform;
        }

        m_FirstTemplate.localPosition = Vector3.zero;
        // Rounds the count up to whole lines; for 10 items at 3 per line lastIndex is
        // 12 and the template goes at index 9, line 3.
        int lastIndex = ((m_DataListCount + LinePerItem - 1) / LinePerItem) * LinePerItem;

        m_LastTemplate.localPosition = GetItemPosition(lastIndex - LinePerItem, 0);

        mCalculatedBounds = true;
        mBounds = CalculateRelativeWidgetBounds(mTrans, m_FirstTemplate, m_LastTemplate);

        SpringPanel sp = base.gameObject.GetComponent<SpringPanel>();
        if (null != sp)
        {
            // After a spring animation ends the rows are recycled once more for the final resting
            // position.
            sp.onFinished = UpdateCurrentPosition;
        }

        // Starts a spring at the current position so NGUI reapplies the new bounds and
        // restrictions.
        SpringPanel.Begin(panel.gameObject, mTrans.localPosition, 13f);
    }

    /// <summary>
    /// 이전 데이터 요청
    /// </summary>
    public void LoadPrevDataProc()
    {
        // isLoading blocks repeated requests; the caller must clear it after the data arrives or
        // no further requests are sent.
        if (!isLoading && LoadPrevData != null)
        {
            isLoading = true;
            LoadPrevData();
        }
    }

    /// <summary>
    /// 다음 데이터 요청
    /// </summary>
    public void LoadNextDataProc()
    {
        if (!isLoading && LoadNextData != null)
        {
            isLoading = true;
            LoadNextData();
        }
    }

    /// <summary>
    /// 스크롤에 따른 생략지점 위치 갱신함수
    /// </summary>
    public void UpdateCurrentPosition()
    {
        // Distance scrolled from the start; comparing with the previous value tells scrolling
        // direction.
        Vector3 currentPosition = m_FirstPosition - mTrans.localPosition;
        if (Grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            if (currentPosition.x < m_PrevPosition.x)
            {
                // Line under the leading edge times items per line; a negative or too large value
                // means the view passed the start, which triggers a request for earlier data.
                int temp = (int)(currentPosition.x / Grid.cellWidth) * LinePerItem;
                int currentIndex = Mathf.Clamp(temp, 0, m_DataListCount - 1);

                if (temp != currentIndex)
                {
                    LoadPrevDataProc();
                }

                // Recycling is skipped when the head already matches or when a full window would
                // run past the data end.
                if (null != Head && Head.Index != currentIndex && currentIndex <= m_DataListCount - m_UseItemList.Count)
                {
                    TailToHead(LinePerItem);
                    SetIndexHeadtoTail(currentIndex);
                    UpdatePosition();
                }
            }
            else
            {
                // Uses the trailing edge, one clip width further, and the last slot of that line,
                // so the index is the last visible item.
                int temp = (int)((currentPosition.x + panel.baseClipRegion.z) / Grid.cellWidth) * LinePerItem + (LinePerItem - 1);
                int currentIndex = Mathf.Clamp(temp, 0, m_DataListCount - 1);

                if (temp != currentIndex)
                {
                    LoadNextDataProc();
                }

                // A tail index below the row count would need negative head indices, so no
                // recycling happens then.
                if (null != Tail && Tail.Index != currentIndex && currentIndex >= m_UseItemList.Count)
                {
                    HeadToTail(LinePerItem);
                    SetIndexTailtoHead(currentIndex);
                    UpdatePosition();
                }
            }
        }
        else
        {
            if (currentPosition.y > m_PrevPosition.y)
            {
                // Vertical scrolling moves content up, so y is negated to get a positive distance.
                int temp = (int)(-currentPosition.y / Grid.cellHeight) * LinePerItem;
                int currentIndex = Mathf.Clamp(temp, 0, m_DataListCount - 1);

                if (temp != currentIndex)
                {
                    LoadPrevDataProc();
                }

                if (null != Head && Head.Index != currentIndex && currentIndex <= m_DataListCount - m_UseItemList.Count)
                {
                    TailToHead(LinePerItem);
                    SetIndexHeadtoTail(currentIndex);
                    UpdatePosition();
                }
            }
            else
            {
                int temp = (int)((-currentPosition.y + panel.baseClipRegion.w) / Grid.cellHeight) * LinePerItem + (LinePerItem - 1);
                int currentIndex = Mathf.Clamp(temp, 0, m_DataListCount - 1);

                if (temp != currentIndex)
                {
                    LoadNextDataProc();
                }

                if (null != Tail && Tail.Index != currentIndex && currentIndex >= m_UseItemList.Count)
                {
                    HeadToTail(LinePerItem);
                    SetIndexTailtoHead(currentIndex);
                    UpdatePosition();
                }
            }
        }
        // Stored every call, so direction is judged only from the last movement.
        m_PrevPosition = currentPosition;
    }

    /// <summary>
    /// Head부터 인덱스 설정
    /// </summary>
    /// <param name="headIndex">첫번째 인덱스</param>
    public void SetIndexHeadtoTail(int headIndex)
    {
        UIListNode item = null;
        int index = -1;
        for (int i = 0; i < m_UseItemList.Count; i++)
        {
            index = i + headIndex;
            item = m_UseItemList[i];
            item.Index = index;

            mCallback_SetData(item, index);
        }
    }
    /// <summary>
    /// Tail부터 인덱스 설정
    /// </summary>
    /// <param name="tailIndex">마지막 인덱스</param>
    public void SetIndexTailtoHead(int tailIndex)
    {
        UIListNode item = null;
        int index = -1;
        for (int i = 0, count = m_UseItemList.Count; i < count; i++)
        {
            // Indices count back from tailIndex; the head may get a negative index if tailIndex is
            // less than the row count minus one, which the caller's check prevents.
            index = tailIndex - i;
            item = m_UseItemList[count - i - 1];
            item.Index = index;

            mCallback_SetData(item, index);
        }
    }

    /// <summary>
    /// 인덱스에 맞는 위치 갱신
    /// </summary>
    public void UpdatePosition()
    {
        for (int i = 0; i < m_UseItemList.Count; ++i)
        {
            Transform tf = m_UseItemList[i].Target.transform;
            Vector3 v = tf.localPosition;
            v = GetItemPosition(m_UseItemList[i].Index, v.z);
            tf.localPosition = v;
        }
    }

    /// <summary>
    /// 인덱스에 맞는 위치 값 반환 함수
    /// </summary>
    /// <param name="idx">인덱스</param>
    /// <param name="depth_z">깊이</param>
    /// <returns>인덱스에 맞는 위치 값</returns>
    public Vector3 GetItemPosition(int idx, float depth_z)
    {
        // Index splits into line and slot: with 3 per line, index 7 is line 2, slot 1.
        int x = idx / LinePerItem;
        int y = idx % LinePerItem;

        return GetIndexPosition(x, y, depth_z);
    }

    /// <summary>
    /// 좌표에 대한 포지션 값 반환 함수
    /// </summary>
    /// <param name="x">x좌표</param>
    /// <param name="y">y좌표</param>
    /// <param name="depth_z">z</param>
    /// <returns>Vector3 (x,y, depth_z)</returns>
    public Vector3 GetIndexPosition(float x, float y, float depth_z)
    {
        Vector3 ret;
        if (Grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            ret.x = Grid.cellWidth * x;
            // Rows grow downward, hence negative y.
            ret.y = -Grid.cellHeight * y;
            ret.z = depth_z;
        }
        else
        {
            ret.x = Grid.cellWidth * y;
            ret.y = -Grid.cellHeight * x;
            ret.z = depth_z;
        }

        return ret;
    }

    /// <summary>
    /// 모든 노드 삭제
    /// </summary>
    public void RemoveAll()
    {
        int count = m_UseItemList.Count;
        for (int i = 0; i < count; i++)
        {
            DestroyImmediate(m_UseItemList[i].Target);
        }
        m_UseItemList.Clear();
    }

    /// <summary>
    /// 인덱스에 해당하는 아이템 반환
    /// </summary>
    /// <param name="idx">인덱수</param>
    /// <returns>ListNode</returns>
    public UIListNode FindItem(int idx)
    {
        UIListNode ret = null;
        int count = m_UseItemList.Count;
        for (int i = 0; i < count; i++)
        {
            ret = m_UseItemList[i];
            if (ret.Index == idx)
            {
                return ret;
            }
        }

        // When no node matches, null is returned.
        return null;
    }

    /// <summary>
    /// 해당 인덱스 화면에 위치 시키기
    /// </summary>
    /// <param name="idx">인덱스</param>
    public void Move_to_Index(int idx)
    {
        int clipboard_cellcount = 0;
        float onePageRemain = 0;
        float onelineDist = 0;

        // Uses the index of the last item, so lineCount is the last line's zero based number.
        int dataCount = m_DataListCount - 1;
        int lineCount = dataCount / LinePerItem;

        Vector3 first = GetItemPosition(0, 0);
        Vector3 distance = GetItemPosition(dataCount, 0) - first;

        if (Grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            clipboard_cellcount = (int)(panel.baseClipRegion.z / Grid.cellWidth);
            onePageRemain = panel.baseClipRegion.z - Grid.cellWidth * clipboard_cellcount;
            // With an even number of whole visible cells the partial remainder is measured up to
            // the next cell instead.
            if (clipboard_cellcount % 2 == 0)
            {
                onePageRemain = Grid.cellWidth * (clipboard_cellcount + 1) - panel.baseClipRegion.z;
            }
            distance.x -= panel.baseClipRegion.z + onePageRemain;
            // Divides by lines beyond one page; the early return below covers zero or negative
            // divisors, but the division runs first.
            onelineDist = distance.x / (lineCount - clipboard_cellcount);
        }
        else
        {
            clipboard_cellcount = (int)(panel.baseClipRegion.w / Grid.cellHeight);
            onePageRemain = panel.baseClipRegion.w - Grid.cellHeight * clipboard_cellcount;
            if (clipboard_cellcount % 2 == 0)
            {
                onePageRemain = Grid.cellHeight * (clipboard_cellcount + 1) - panel.baseClipRegion.w;
            }
            distance.y *= -1f;
            distance.y -= panel.baseClipRegion.w + onePageRemain;
            onelineDist = distance.y / (lineCount - clipboard_cellcount);
        }

        // Everything fits on one page, so the view stays at the start.
        if (clipboard_cellcount >= lineCount)
        {
            SetDragAmount(0f, 0f, false);
            return;
        }

        int nHalf = (int)(clipboard_cellcount / 2.0f);
        int currentlineIndex = (int)(idx / LinePerItem);

        // Items within half a page of either end snap to that end instead of centering.
        if (currentlineIndex <= nHalf)
        {
            SetDragAmount(0f, 0f, false);
            return;
        }
        else if (currentlineIndex >= lineCount - nHalf)
        {
            SetDragAmount(1f, 1f, false);
            return;
        }

        currentlineIndex = currentlineIndex - nHalf;
        lineCount = lineCount - nHalf * 2;

        if (0 > currentlineIndex)
        {
            currentlineIndex = 0;
        }
        if (lineCount < currentlineIndex)
        {
            currentlineIndex = lineCount;
        }

        onePageRemain = onePageRemain * 0.5f;
        // The half-cell remainder shrinks linearly from full at the first centered line to zero at
        // the middle and becomes negative past it.
        onePageRemain = onePageRemain * (1 - (currentlineIndex / (lineCount / 2.0f)));

        if (Grid.arrangement == UIGrid.Arrangement.Horizontal)
        {
            float r = (currentlineIndex * onelineDist + onePageRemain) / distance.x;
            SetDragAmount(r, 0f, false);
        }
        else
        {
            float r = (currentlineIndex * onelineDist + onePageRemain) / distance.y;
            SetDragAmount(0f, r, false);
        }
    }

    /// <summary>
    /// 화면에 보이는 갯수 + 예외 + Head<-->Tail 교체용 1Line
    /// </summary>
    public void GetMakeItemCount()
    {
        // Forces at least one item per line so divisions by LinePerItem never hit zero.
        LinePerItem = (0 >= LinePerItem ? 1 : LinePerItem);

        int ret = 0;

        ret = Grid.arrangement == UIGrid.Arrangement.Horizontal ?
            ret = (int)(panel.baseClipRegion.z / Grid.cellWidth) :
            ret = (int)(panel.baseClipRegion.w / Grid.cellHeight);

        // Two extra lines cover a partly shown line at each edge while rows are swapped.
        ret = ret + 2;
        m_MakeItemCount = ret * LinePerItem;
    }
    #endregion

    #region NGUI Override
    public override void MoveRelative(Vector3 relative)
    {
        base.MoveRelative(relative);

        // Each manual drag step recycles rows immediately so no empty area shows.
        UpdateCurrentPosition();
    }

    public override void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        base.SetDragAmount(x, y, updateScrollbars);

        // Programmatic jumps also recycle rows, so Move_to_Index and AddItem get filled rows.
        UpdateCurrentPosition();
    }
    #endregion
}
