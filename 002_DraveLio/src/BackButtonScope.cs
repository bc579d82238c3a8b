using UnityEngine;

/// <summary>
/// 뒤로가기 입력 처리를 위한 유틸 클래스
/// </summary>
public struct BackButtonScope : System.IDisposable
{
    /// <summary>
    /// 사용 카운트
    /// </summary>
    private static int count;

    /// <summary>
    /// 사용 가능 여부
    /// </summary>
    public static bool Use
    {
        get
        {
            // Usable only while no lock is held.
            return count < 1;
        }

        set
        {
            if (value)
            {
                Clear();
                return;
            }

            // Setting false adds a lock only when none is held, so repeated sets don't stack
            // locks.
            if (count < 1)
            {
                Lock();
            }
        }
    }

    /// <summary>
    /// 점유 획득
    /// </summary>
    public static BackButtonScope Lock()
    {
        ++count;
        return new BackButtonScope();
    }

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        Release();
    }

    /// <summary>
    /// 점유 해제
    /// </summary>
    public static void Release()
    {
        // Never goes below 0, so extra releases after a Clear do no harm.
        count = Mathf.Max(--count, 0);
    }

    /// <summary>
    /// 점유 전체 초기화
    /// </summary>
    public static void Clear()
    {
        count = 0;
    }
}
