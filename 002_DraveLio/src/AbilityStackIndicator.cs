/*
 * Shows a row of stack markers, lighting the first N, and plays a short finish sequence when the
 * row fills. Reaching the maximum hides the markers after 0.05 seconds and shows a finish object
 * for one second. The finish callback fires once the stack is back at zero, either immediately or
 * at the end of that sequence. LateUpdate turns the indicator to follow the main camera's yaw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityStackIndicator : MonoBehaviour
{

    [SerializeField] private GameObject[] stackObjectList;
    [SerializeField] private GameObject finishObject;
    [SerializeField] private GameObject baseObject;

    private int curStack;
    private bool isCheckedMax;

    System.Action finishCallback;
    public void ClearStack()
    {
        // Stops pending finish coroutines so they cannot toggle objects or call a cleared callback
        // after the reset.
        StopAllCoroutines();

        curStack = 0;
        isCheckedMax = false;
        finishCallback = null;

        gameObject.SetActive(false);
        transform.SetParent(null);
    }

    public void SetStack(int stack, System.Action finishCallback)
    {
        this.finishCallback = finishCallback;
        // Stacks above the marker count are ignored, though the new callback is still stored.
        if (stackObjectList.Length < stack)
            return;

        curStack = stack;
        if (curStack > 0)
            baseObject.SetActive(true);
        for (int i = 0, length = stackObjectList.Length; i < length; ++i)
        {
            var active = i < curStack;

            if (stackObjectList[i].activeSelf != active)
                stackObjectList[i].SetActive(active);
        }

        // E.g. with three markers, SetStack(3) starts the finish sequence; a SetStack(0) during it
        // defers the callback to OnEndFinish instead of calling it at once.
        if (this.curStack == this.stackObjectList.Length)
        {
            isCheckedMax = true;
            SetFinish();
        }

        if (curStack == 0 && !isCheckedMax && finishCallback != null)
            finishCallback();
    }

    public void SetFinish()
    {
        StartCoroutine(OnInvisibleStack(0.05f));

        StartCoroutine(OnEndFinish(1f));
    }

    private IEnumerator OnInvisibleStack(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        finishObject.SetActive(true);
        baseObject.SetActive(false);

        for (int i = 0, length = stackObjectList.Length; i < length; ++i)
        {
            if (stackObjectList[i].activeSelf)
                stackObjectList[i].SetActive(false);
        }
    }

    private IEnumerator OnEndFinish(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        isCheckedMax = false;
        finishObject.SetActive(false);

        // The callback fires here only if the stack was reset to zero while the finish sequence
        // ran.
        if (curStack == 0 && finishCallback != null)
            finishCallback();
    }

    public void UpdateLookAt()
    {
        var tr = this.transform;
        // 빌보딩 타입
        var lookAt = Quaternion.LookRotation(Camera.main.cameraToWorldMatrix.MultiplyVector(Vector3.down), Vector3.up).eulerAngles.y;
        tr.eulerAngles = new Vector3(0, lookAt, 0);
    }

    void LateUpdate()
    {
        UpdateLookAt();
    }
}
