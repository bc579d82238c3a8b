/*
 * Carousel over an NGUI scroll view that centers one content item at a time with SpringPanel and
 * lights the matching indicator button. It advances automatically every rotateTime seconds,
 * wrapping from the last item to the first. Drags move one step and clamp at the ends, and the
 * step buttons jump directly. Every move goes through SetStep, which also restarts the auto-rotate
 * wait.
 */
using UnityEngine;
using System.Collections;

public class RotateItemScrollView : MonoBehaviour {
    
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private GameObject[] content;
    [SerializeField] private GameObject[] contentBtn;

    [SerializeField] private float rotateTime = 2f;


    private float oriOffset;
    private float curOffset;
    private float startOffset;

    private int curIndex = -1;
    private float autoScrollTime;
    /// <summary>
    /// Number of items in use, set only by SetContetCount. SetStep clamps to contentCount - 1, so a
    /// positive count needs to be set before Start calls SetStep(0).
    /// </summary>
    private int contentCount = 0;

    private Coroutine contentRotateCoroutine = null;

	void Start () 
    {
        scrollView.onDragStarted += OnDragStartScrollView;
        scrollView.onDragFinished += OnDragFinishedScrollView;

        curIndex = -1;
        oriOffset = scrollView.transform.localPosition.x;
        curOffset = startOffset = 0;
        
        SetStep(0);

        contentRotateCoroutine = StartCoroutine(ContentRotateProc());
    }

    protected void OnDestroy()
    {
        if (contentRotateCoroutine != null)
        {
            StopCoroutine(contentRotateCoroutine);
            contentRotateCoroutine = null;
        }
    }

    public void SetContetCount(int _counter)
    {
        for (int _index = 0; _index < content.Length; _index++)
        {
            // Activates the first _counter items; for example, 2 with four items leaves indices 0
            // and 1 active.
            content[_index].SetActive(_index <= (_counter - 1)) ;
        }

        contentCount = _counter;
    }

    private void SetStep(int stepIndex)
    {
        stepIndex = Mathf.Clamp(stepIndex, 0, contentCount - 1);

        GameObject go = content[stepIndex];
        if (go == null)
            return;

        // Springs the panel to the negative of the item's local position, which brings that item
        // to the panel origin.
        SpringPanel.Begin(scrollView.panel.gameObject, -go.transform.localPosition, 25);

        for(int i = 0;i < contentBtn.Length;i++)
        {
            contentBtn[i].SetActive(i == stepIndex);
        }

        curIndex = stepIndex;

        // Resetting the timestamp makes auto-rotation wait a full rotateTime after any manual
        // move.
        autoScrollTime = Time.realtimeSinceStartup;
    }

    void OnDragStartScrollView()
    {
        startOffset = scrollView.transform.localPosition.x;
    }

    void OnDragFinishedScrollView()
    {
        curOffset = scrollView.transform.localPosition.x;

        // A drag that increases the offset goes back one step; a leftward drag, or no movement at
        // all, goes forward one.
        bool isLeftMove = startOffset < curOffset ? false : true;

        int step = curIndex;
        step = isLeftMove ? ++step : --step;

        // Drags clamp at both ends instead of wrapping the way auto-rotation does.
        if (step < 0)
            step = 0;

        if (step >= contentCount)
            step = contentCount - 1;

        startOffset = 0;

        SetStep(step);
    }

    private void onClick_PlayRuleStep(int stepIndex)
    {
        SetStep(stepIndex);
    }

    public void onClick_PlayRuleStep_Step1() { onClick_PlayRuleStep(0); }
    public void onClick_PlayRuleStep_Step2() { onClick_PlayRuleStep(1); }
    public void onClick_PlayRuleStep_Step3() { onClick_PlayRuleStep(2); }
    public void onClick_PlayRuleStep_Step4() { onClick_PlayRuleStep(3); }

    public IEnumerator ContentRotateProc()
    {
        while (true)
        {
            // The check runs every 0.25 s of scaled time but compares real time. With rotateTime
            // 2, an advance lands 2 to about 2.25 s after the last step.
            if (Time.realtimeSinceStartup - autoScrollTime >= rotateTime)
            {
                int _nextIndex = curIndex + 1;
                if (_nextIndex >= contentCount)
                {
                    _nextIndex = 0;
                }

                SetStep(_nextIndex);
            }
            yield return new WaitForSeconds(0.25f);
        }
    }
}
