/*
 * Drives the main-screen score board: entry 0 of towerList is the shield and entries 1 to 3 are
 * towers, each shown by an idle or a destroyed sprite. SetScore lowers the standing tower count
 * from the score, with a destroyed shield offsetting one point. DestroyShield starts a scene
 * coroutine that knocks down every tower and then the shield. Both paths end in UpdateTower, which
 * swaps the sprites and replays the destroy effect. ClearTotalScore and SetTotalScoreAsync reuse
 * the same sprites for the total score, counting the labels down as entries fall.
 */
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

/// <summary>
/// 메인 UI에서 점수판
/// </summary>
public class ScoreBoard : MonoBehaviour
{
    const int MAX_SHIELD_COUNT = 1; // 방패개수
    const int MAX_TOWER_COUNT = 3; // 타워개수

    /// <summary>
    /// 타워 구조체
    /// </summary>
    [System.Serializable]
    public struct TowerItem
    {
        public UISprite idle; // 정상타워
        public UISprite destroyed; // 파괴타워
        public GameObject destroyEffect; // 타워 파괴시 이펙트
    }

    [SerializeField] private UITweener scoreTween; // 애니메이션

    [SerializeField] private UILabel scoreBottomLabel; // 누적보다 1낮은값
    [SerializeField] private UILabel scoreTopLabel; // 누적포인트

    /// <summary>
    /// 타워리스트
    /// </summary>
    public List<TowerItem> towerList = new List<TowerItem>();

    /// <summary>
    /// 파괴소리
    /// </summary>
    [SerializeField] private AudioClip destroyAudioClip;

    /// <summary>
    /// 타워개수 (내부 valiable)
    /// </summary>
    int towerCount;

    /// <summary>
    /// 방패개수 (내부 valiable)
    /// </summary>
    int shieldCount;

    /// <summary>
    /// 파괴코루틴
    /// </summary>
    SWCoroutine destroy_all_coroutine = null;

    /// <summary>
    /// Each setter redraws only when its count differs from the stored one, so sprites already at
    /// one shield and three towers are not touched.
    /// </summary>
    public void Initialize()
    {
        ClearDestroyAll();

        SetShieldCount(MAX_SHIELD_COUNT);
        SetTowerCount(MAX_TOWER_COUNT);
    }

    /// <summary>
    /// 게임진행에 따른 타워개수 조정(최대3개), 점수는 방패+타워의 합임, 방패를 먼저 파괴함
    /// </summary>
    /// <param name="_score"></param> 점수
    /// <param name="playAni"></param> 애니메이션
    public void SetScore(int _score, bool playAni = true)
    {
        // Ignored while a destroy coroutine handle is held, and that handle stays set until
        // Initialize, Clear or OnDestroy clears it. The count can only fall: with the shield up,
        // score 1 gives min(3 - 1 + 0, 3) = 2; with the shield gone, score 1 gives 3 - 1 + 1 = 3.
        if (destroy_all_coroutine == null)
            SetTowerCount(System.Math.Min(MAX_TOWER_COUNT - _score + (MAX_SHIELD_COUNT - shieldCount), towerCount), playAni);
    }

    /// <summary>
    /// 보너스 게임 성공시 방패 파괴
    /// </summary>
    public void DestroyShield()
    {
        DestroyAll(0.1f);
    }

    /// <summary>
    /// 타워갯수조정 (방패유무에 상관없는 타워갯수)
    /// </summary>
    /// <param name="count"></param>
    void SetTowerCount(int count, bool playAni = true)
    {
        // Tower i stands while i <= count, so count 2 keeps towers 1 and 2 and destroys tower 3;
        // entries past the end of towerList are skipped.
        if (towerCount != count)
        {
            towerCount = count;
            for (int i = 1, iMax = 1 + MAX_TOWER_COUNT; i < iMax; i++)
            {
                if (i >= towerList.Count)
                    break;
                UpdateTower(i, i < (1 + towerCount) ? false : true, playAni);
            }
        }
    }

    /// <summary>
    /// 방패갯수조정 (방패유무만)
    /// </summary>
    /// <param name="count"></param>
    void SetShieldCount(int count)
    {
        if (shieldCount != count)
        {
            shieldCount = count;
            for (int i = 0; i < MAX_SHIELD_COUNT; i++)
            {
                if (i >= towerList.Count)
                    break;
                UpdateTower(0, i < shieldCount ? false : true);
            }
        }
    }

    /// <summary>
    /// 타워 공격
    /// </summary>
    /// <param name="index"></param>
    /// <param name="destroyed"></param>
    void UpdateTower(int index, bool destroyed, bool playAni = true)
    {
        var tower = towerList[index];
        // The effect restarts, by toggling it off and on, only on the change from idle to
        // destroyed with animation on, so re-marking a destroyed entry plays nothing.
        if (destroyed && !tower.destroyed.gameObject.activeSelf && tower.destroyEffect != null && playAni)
        {
            tower.destroyEffect.SetActive(false);
            tower.destroyEffect.SetActive(true);
        }
        tower.idle.gameObject.SetActive(!destroyed);
        tower.destroyed.gameObject.SetActive(destroyed);
    }

    /// <summary>
    /// 다음 타워의 위치값을 넘김
    /// </summary>
    /// <param name="shiled">true 이면 방패의 위치값, false 이면 1번타워의 위치값임</param>
    /// <returns>스텍의 위치값</returns>
    public UIWidget GetNextTower(bool shiled = false)
    {
        int _index = -1;

        // The tower branch reduces to towerCount, the highest standing tower and so the next to
        // fall; with no towers left it is 0, the shield's entry. In the shield branch a standing
        // shield gives 0 and a destroyed one gives -1, which returns null.
        if (shiled == false)
            _index = MAX_TOWER_COUNT - (MAX_TOWER_COUNT - towerCount);
        else
            _index = -(MAX_SHIELD_COUNT - shieldCount);

        return _index < 0 || _index >= towerList.Count ? null : towerList[_index].idle;
    }

    /// <summary>
    /// 클리어 화면 세팅
    /// </summary>
    public void Clear()
    {
        ClearDestroyAll();
    }

    void OnDestroy()
    {
        ClearDestroyAll();
    }

    void DestroyAll(float duration, float delay = 0)
    {
        ClearDestroyAll();

        destroy_all_coroutine = MainSystem.RunSceneCoroutine(DestroyAllImpl(duration, delay));
    }

    void ClearDestroyAll()
    {
        if (destroy_all_coroutine != null)
            MainSystem.KillSceneCoroutine(destroy_all_coroutine);

        destroy_all_coroutine = null;
    }

    System.Collections.IEnumerator DestroyAllImpl(float duration, float delay)
    {
        if (delay > 0)
            yield return MainSystem.WaitSystemCoroutine(delay);

        // Towers fall first, one per pass, then the shield, with no wait between passes.
        for (int i = 0, iMax = towerCount + shieldCount; i < iMax; i++)
        {
            if (towerCount > 0)
                SetTowerCount(towerCount - 1);
            else
                SetShieldCount(shieldCount - 1);
        }
    }

    public void ClearTotalScore()
    {
        for (int i = 0; i < towerList.Count; i++)
        {
            UpdateTower(i, false, false);
        }

        // With four entries this shows 3 on top and 4 below.
        scoreTopLabel.text = (towerList.Count - 1).ToString();
        scoreBottomLabel.text = (towerList.Count).ToString();
    }

    public System.Collections.IEnumerator SetTotalScoreAsync(int _score, bool _isAudio)
    {
        int _size = towerList.Count;
        // Scores of 10 or more topple every entry, otherwise the last score % 10 entries fall:
        // score 2 with four entries destroys entry 3, then entry 2.
        int _len = ((_score % 10));

        if ((int)(_score / 10) > 0)
            _len = _size;

        for (int i = _size - 1; i >= _size - _len; i--)
        {
            scoreTopLabel.text = i.ToString();
            scoreBottomLabel.text = (i + 1).ToString();
            // The tween is moved to the origin and rewound each step so the label roll replays;
            // the entry falls after the tween delay, and the next step follows after its duration.
            scoreTween.transform.localPosition = Vector3.zero;
            scoreTween.Play();
            scoreTween.ResetToBeginning();

            yield return new WaitForSeconds(scoreTween.delay);

            UpdateTower(i, true, true);
            if (_isAudio)
                AudioManager.PlaySFX2D(destroyAudioClip, AudioLoopType.NonLoop);

            yield return new WaitForSeconds(scoreTween.duration);
        }
    }
}
