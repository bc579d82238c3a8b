/*
 * Runs IEnumerator routines outside Unity's scheduler. SWCoroutineManager keeps each started
 * routine in a ListMap keyed by its IEnumerator, and each call to its Update advances every
 * routine by one step. An SWCoroutine holds its GameObject only through a WeakReference and is
 * disposed and dropped once that object is gone or inactive or its routine is cleared. When a
 * routine yields another IEnumerator, the child is registered as its own SWCoroutine and the
 * parent waits until it is done. A yielded CustomYieldInstruction is waited on through
 * keepWaiting.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TordeVia
{
    /// <summary>
    /// SWCoroutine 은 기존 Unity 의 Coroutine 과 다르게 IEnumerator 를 사용합니다.
    /// Coroutine 과 기존의 IEnumerator API 를 모두 지원하며,<br />
    /// 사용하는 method 는 다음과 같습니다.<br />
    /// <br />
    /// Coroutine -&gt; IEnumerator<br />
    /// yield break -&gt; moveNext()가 false를 반환할때까지 지속<br />
    /// StartCoroutine -&gt; StartSWCoroutine<br />
    /// StopCoroutine -&gt; StopSWCoroutine<br />
    /// StopAllCoroutine -&gt; StopAllSWCoroutine
    /// <br />
    /// 또한 gameObject가 inactive상태이거나 Disable, Destory 된 경우 모든 coroutine은 정지합니다.<br />
    /// </summary>
    public class SWCoroutine : IDisposable
    {
        public IEnumerator routine;
        /// <summary>
        /// A weak reference, so a pending routine does not keep its GameObject alive.
        /// </summary>
        public WeakReference gameObject;
        /// <summary>
        /// The frame this wrapper was created in. Update skips the routine on that frame because
        /// StartSWCoroutine already ran its first step.
        /// </summary>
        public int frameCount;
        /// <summary>
        /// Invoked at most once by _Dispose, and only while the GameObject still exists.
        /// </summary>
        private Action dispose;
        private bool disposed;

        public bool IsValid
        {
            get { return !this.IsEmpty && !this.disposed; }
        }

        /// <summary>
        /// True when the weak target was collected or the Unity object was destroyed; Unity's ==
        /// null reports destroyed objects as null.
        /// </summary>
        public bool IsEmptyGameObject
        {
            get
            {
                if (this.gameObject == null)
                {
                    return true;
                }
                if (this.gameObject.Target as GameObject == null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Also true when the object is inactive or the routine has been cleared; both MoveNext and
        /// Update dispose such routines.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.gameObject == null)
                {
                    return true;
                }

                GameObject target = this.gameObject.Target as GameObject;
                if (target == null)
                {
                    return true;
                }

                if (!target.activeSelf || !target.activeInHierarchy)
                {
                    return true;
                }

                if (this.routine == null)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsDone { get; private set; }

        /// <summary>
        /// Gives null once the object is gone or the routine is cleared, which _Dispose relies on
        /// to find no child.
        /// </summary>
        public object Current
        {
            get
            {
                if (this.IsEmptyGameObject)
                {
                    return null;
                }
                if (this.routine == null)
                {
                    return null;
                }

                return this.routine.Current;
            }
        }

        public SWCoroutine(GameObject _obj, IEnumerator _routine, Action _dispose = null)
        {
            this.gameObject = new WeakReference(_obj);
            this.routine = _routine;
            this.dispose = _dispose;
            this.frameCount = Time.frameCount;
            this.disposed = false;
        }

        /// <summary>
        /// Disposes through the finalizer if Dispose was never called.
        /// </summary>
        ~SWCoroutine()
        {
            _Dispose();
        }

        private void _Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            // First disposes the child this routine is waiting on: either an SWCoroutine yielded
            // directly, or the registered wrapper of a yielded IEnumerator.
            SWCoroutine subRoutine = this.Current as SWCoroutine;
            if (subRoutine != null)
            {
                subRoutine.Dispose();
            }
            else
            {
                var current = this.Current as IEnumerator;
                if (current != null)
                {
                    subRoutine = SWCoroutineManager.FindRegistedSWCoroutine(current);
                    if (subRoutine != null)
                    {
                        subRoutine.Dispose();
                    }
                }
            }

            if (this.dispose != null)
            {
                if (!IsEmptyGameObject)
                {
                    this.dispose();
                }
            }

            // With routine and gameObject cleared, IsEmpty becomes true, so the next Update
            // removes the entry from the list.
            this.routine = null;
            this.gameObject = null;
            this.IsDone = true;
            this.disposed = true;
        }

        public void Dispose()
        {
            _Dispose();
            GC.SuppressFinalize(this);
        }

        private bool SubMoveNext(SWCoroutine subRoutine)
        {
            // While the child is running, this reports true without stepping the parent. The first
            // call after the child is done steps the parent past its yield.
            return !subRoutine.IsDone || this.routine.MoveNext();
        }

        public bool MoveNext()
        {
            // An empty routine is disposed here and reports false, so Update drops it.
            if (this.IsEmpty)
            {
                _Dispose();
                return false;
            }

            SWCoroutine subRoutine = this.Current as SWCoroutine;
            bool VALUE = false;

            // Stays on a CustomYieldInstruction while keepWaiting is true, then steps the routine.
            var current = this.Current as CustomYieldInstruction;
            if (current != null)
            {
                VALUE = current.keepWaiting || this.routine.MoveNext();
            }
            else if (subRoutine == null)
            {
                var current2 = this.Current as IEnumerator;
                if (current2 != null)
                {
                    // A yielded IEnumerator is looked up among registered routines. If none is
                    // found, StartSWCoroutine registers it and runs its first step now; if that
                    // first step already finishes, the parent steps at once.
                    subRoutine = SWCoroutineManager.FindRegistedSWCoroutine(current2);
                    if (subRoutine == null)
                    {
                        subRoutine = SWCoroutineManager.StartSWCoroutine(this.gameObject.Target as GameObject, current2);
                        if (subRoutine == null)
                        {
                            VALUE = this.routine.MoveNext();
                        }
                    }
                    else
                    {
                        VALUE = SubMoveNext(subRoutine);
                    }
                }
                else
                {
                    VALUE = this.routine.MoveNext();
                }
            }
            else
            {
                VALUE = SubMoveNext(subRoutine);
            }

            // A false step means done only when no child is pending. With an unfinished child,
            // true is returned so the manager keeps this routine; this is how a freshly started
            // child holds its parent.
            if (!VALUE)
            {
                if (subRoutine == null || (subRoutine != null && subRoutine.IsDone))
                {
                    // Marks the routine finished without clearing it or running the dispose
                    // callback; Update removes it after this false result.
                    this.IsDone = true;
                    this.disposed = true;
                }
                else
                {
                    VALUE = true;
                }
            }

            return VALUE;
        }

        public void Reset()
        {
            if (this.routine != null)
            {
                this.routine.Reset();
            }
        }
    }

    public static class SWCoroutineManager
    {
        //--------------------------------------------
        // 코루틴
        //--------------------------------------------

        static ListMap<IEnumerator, SWCoroutine> coroutineList = new ListMap<IEnumerator, SWCoroutine>();

        /// <summary>
        /// Walks the list by index and advances count only when an entry stays, so a removal does
        /// not skip the next entry. A child started during this pass is appended with this frame's
        /// count, so its next step comes on the following frame.
        /// </summary>
        public static void Update()
        {
            int count = 0;
            while (count < coroutineList.Count)
            {
                var item = coroutineList.GetAt(count);

                if (item.IsEmpty)
                {
                    item.Dispose();
                    coroutineList.RemoveAt(count);
                }
                else if (item.frameCount == Time.frameCount)
                {
                    ++count;
                }
                else if (!item.MoveNext())
                {
                    coroutineList.RemoveAt(count);
                }
                else
                {
                    ++count;
                }
            }
        }

        /// <summary>
        /// Looks up the wrapper by the exact IEnumerator instance it was registered with; returns
        /// null when it is not registered.
        /// </summary>
        public static SWCoroutine FindRegistedSWCoroutine(IEnumerator routine)
        {
            if (coroutineList.ContainsKey(routine))
            {
                return coroutineList[routine];
            }
            return null;
        }

        /// <summary>
        /// SW Coroutine을 시작합니다. 이게 root Coroutine 입니다.
        /// </summary> 
        public static SWCoroutine StartSWCoroutine(this GameObject obj, IEnumerator routine, Action dispose = null)
        {
            if (routine == null)
            {
                return null;
            }

            // Runs the first step at once. A routine that finishes in that step is never
            // registered, and null is returned.
            if (routine.MoveNext())
            {
                var swCoroutine = new SWCoroutine(obj, routine, dispose);
                coroutineList.Add(routine, swCoroutine);
                return swCoroutine;
            }

            return null;
        }

        /// <summary>
        /// SW Coroutine을 시작합니다. 이게 root Coroutine 입니다.
        /// </summary> 
        public static SWCoroutine StartSWCoroutine(this MonoBehaviour obj, IEnumerator routine, Action dispose = null)
        {
            return StartSWCoroutine(obj.gameObject, routine, dispose);
        }

        /// <summary>
        /// SW Coroutine을 정지합니다.
        /// </summary>
        public static void StopSWCoroutine(this GameObject obj, SWCoroutine routine)
        {
            // Only disposes; the entry leaves the list on the next Update, once it is seen as
            // empty.
            if (routine != null)
                routine.Dispose();
        }

        /// <summary>
        /// SW Coroutine을 정지합니다.
        /// </summary>
        public static void StopSWCoroutine(this MonoBehaviour obj, SWCoroutine routine)
        {
            if (routine != null)
                routine.Dispose();
        }

        /// <summary>
        /// SW Coroutine을 정지합니다.
        /// </summary>
        public static void StopSWCoroutine(this GameObject obj, IEnumerator routine)
        {
            // Disposes and removes at once only the first entry whose routine is this IEnumerator.
            for (int i = 0; i < coroutineList.Count; i++)
            {
                var item = coroutineList.GetAt(i);
                if (item.routine == routine)
                {
                    item.Dispose();
                    coroutineList.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// SW Coroutine을 정지합니다.
        /// </summary>
        public static void StopSWCoroutine(this MonoBehaviour obj, IEnumerator routine)
        {
            StopSWCoroutine(obj.gameObject, routine);
        }

        public static void ClearAllSWCoroutine()
        {
            // Disposes every entry before the list is emptied.
            for (int i = 0; i < coroutineList.Count; i++)
            {
                coroutineList.GetAt(i).Dispose();
            }
            coroutineList.Clear();
        }

        /// <summary>
        /// 해당 Object의 모든 SWCoroutine를 정지합니다.
        /// </summary>
        public static void StopAllSWCoroutines(this GameObject obj)
        {
            int count = 0;
            while (count < coroutineList.Count)
            {
                var item = coroutineList.GetAt(count);
                // itemObj is typed as UnityEngine.Object, so == uses Unity's comparison against
                // obj.
                var itemObj = item.gameObject == null ? null : item.gameObject.Target as UnityEngine.Object;
                // Also drops entries whose GameObject is already gone, whatever obj is.
                if (item.IsEmptyGameObject || itemObj == obj)
                {
                    item.Dispose();
                    coroutineList.RemoveAt(count);
                }
                else
                {
                    ++count;
                }
            }
        }

        /// <summary>
        /// 해당 Object의 모든 SWCoroutine를 정지합니다.
        /// </summary>
        public static void StopAllSWCoroutines(this MonoBehaviour obj)
        {
            StopAllSWCoroutines(obj.gameObject);
        }

        /// <summary>
        /// Counts down by TimerManager.deltaTime after each yielded frame. Example: 0.5 at 0.2 per
        /// frame yields three times (0.5, 0.3, 0.1, -0.1). For sec of 0 or less it yields nothing,
        /// so WaitSWCoroutine returns null.
        /// </summary>
        public static IEnumerator WaitForSeconds(float sec)
        {
            while (sec > 0)
            {
                yield return null;
                sec -= TimerManager.deltaTime;
            }
        }

        public static SWCoroutine WaitSWCoroutine(this GameObject obj, float sec)
        {
            return obj.StartSWCoroutine(WaitForSeconds(sec));
        }

        public static SWCoroutine WaitSWCoroutine(this MonoBehaviour obj, float sec)
        {
            return obj.gameObject.WaitSWCoroutine(sec);
        }
    }
}
