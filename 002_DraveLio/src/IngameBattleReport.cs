/*
 * Builds the in-battle report panel with one item per player, split between the local team's grid
 * and the opposing grid. Init creates the items from UnitManager.PlayerDatas and sizes the
 * exceptArea collider to match. OnBtnPress toggles the panel; on opening it rebuilds items if the
 * player count changed, subscribes to UICamera.onPress and starts a once-per-second UpdateUI loop.
 * A press inside exceptArea only closes the open tooltip, while a press elsewhere closes the
 * panel. OnDestroy unsubscribes and stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class IngameBattleReport : MonoBehaviour
{
  /// <summary>
  /// Items in creation order; Init rebuilds the list, and OnBtnPress compares its count with
  /// PlayerDatas to detect changes.
  /// </summary>
  private List<IngameBattleReportItem> items = new List<IngameBattleReportItem>();
  /// <summary>
  /// Cleared through CloseUI to stop OnBtnPress from opening the panel.
  /// </summary>
  private bool ableShow = true;
  [SerializeField]
  private GameObject ItemPrefab_MyTeam;
  [SerializeField]
  private GameObject ItemPrefab_OtherTeam;
  [SerializeField]
  private UIGrid MyTeamGrid;
  [SerializeField]
  private UIGrid OtherTeamGrid;
  [SerializeField]
  private UISprite btnSprite;
  [SerializeField]
  private BoxCollider2D exceptArea;
  private bool showItem;
  private GameObject currentTooltip;
  /// <summary>
  /// Time.time of the last close; OnBtnPress ignores presses within 0.25 seconds of it, so the
  /// closing tap does not reopen the panel.
  /// </summary>
  private float closeBtnTime;
  private SWCoroutine procUpdateUI;

  public bool IsInfoOpen
  {
    get
    {
      return this.showItem;
    }
  }

  public void Init()
  {
    this.MyTeamGrid.RemoveAllChild();
    this.OtherTeamGrid.RemoveAllChild();
    this.items.Clear();
    PlayerData playerData1 = UnitManager.GetPlayerData(MainSystem.usn);
    GameObject gameObject = (GameObject) null;
    int num1 = 0;
    int num2 = 0;
    for (int index = 0; index < UnitManager.PlayerDatas.Count; ++index)
    {
      // When stageId / 100 is 406 (for example, stage 40612), only the local player's entry is
      // built; otherwise every player gets one.
      if (MainSystem.level.stageId / 100 != 406 || UnitManager.PlayerDatas[index].usn == MainSystem.usn)
      {
        PlayerData playerData2 = UnitManager.PlayerDatas[index];
        if (playerData2.team == playerData1.team)
        {
          gameObject = ResourceManager.Instantiate(this.ItemPrefab_MyTeam);
          gameObject.transform.parent = ((Component) this.MyTeamGrid).transform;
          ++num1;
        }
        else
        {
          gameObject = ResourceManager.Instantiate(this.ItemPrefab_OtherTeam);
          gameObject.transform.parent = ((Component) this.OtherTeamGrid).transform;
          ++num2;
        }
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localPosition = Vector3.zero;
        IngameBattleReportItem component = gameObject.GetComponent<IngameBattleReportItem>();
        // Index passed to InitData. Allies count up from 0, while opponents start at 2, so the
        // first opponent gets 2 and the second gets 3.
        int rand = (playerData2.team == playerData1.team ? num1 : num2 + 2) - 1;
        component.InitData(rand, playerData2.usn, this);
        this.items.Add(component);
      }
    }
    ((Component) this.MyTeamGrid).transform.localPosition = new Vector3(0.0f, (float) num2 * 132f, 0.0f);
    ((Component) this.OtherTeamGrid).transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    // The positions set above shift the local team's grid up by 132 per opponent; with 3 opponents
    // it starts at y = 396.
    this.MyTeamGrid.Reposition();
    this.OtherTeamGrid.Reposition();
    int count = UnitManager.PlayerDatas.Count;
    ((Collider2D) this.exceptArea).offset = new Vector2(this.exceptArea.size.x * 0.5f, 65f * (float) count);
    // Height is 130 per entry in PlayerDatas, with the offset at half that; 4 players give a
    // height of 520 and an offset y of 260. The count includes players skipped in the 406 stage
    // case.
    this.exceptArea.size = new Vector2(this.exceptArea.size.x, 130f * (float) count);
    for (int index = 0; index < this.items.Count; ++index)
      this.items[index].InitPosition();
  }

  private void Start()
  {
    this.ableShow = true;
    this.showItem = false;
    this.exceptArea.enabled = false;
  }

  private void OnDestroy()
  {
    UICamera.onPress -= new UICamera.BoolDelegate(this.OnUICameraPress);
    if (this.procUpdateUI == null)
      return;
    SWCoroutineManager.StopSWCoroutine((MonoBehaviour) this, this.procUpdateUI);
    this.procUpdateUI = (SWCoroutine) null;
  }

  public void OnBtnPress()
  {
    // Ignored while ableShow is false or within 0.25 seconds of the last close.
    if (!this.ableShow || (double) Time.time - (double) this.closeBtnTime <= 0.25)
      return;
    // Unsubscribes and stops any running loop first, so repeated toggles do not stack press
    // handlers or update loops.
    UICamera.onPress -= new UICamera.BoolDelegate(this.OnUICameraPress);
    if (this.procUpdateUI != null)
    {
      SWCoroutineManager.StopSWCoroutine((MonoBehaviour) this, this.procUpdateUI);
      this.procUpdateUI = (SWCoroutine) null;
    }
    this.showItem = !this.showItem;
    if (this.showItem)
    {
      UICamera.onPress += new UICamera.BoolDelegate(this.OnUICameraPress);
      this.btnSprite.color = new Color(1f, 0.682f, 0.0f, 1f);
      // A changed player count rebuilds the items before they are shown.
      if (this.items.Count != UnitManager.PlayerDatas.Count)
        this.Init();
      this.procUpdateUI = SWCoroutineManager.StartSWCoroutine((MonoBehaviour) this, this.ProcUpdateUI(), (System.Action) null);
    }
    else
    {
      this.btnSprite.color = new Color(1f, 1f, 1f, 1f);
      this.closeBtnTime = Time.time;
    }
    // exceptArea takes part in press tests only while the panel is open; every toggle also closes
    // any open tooltip.
    this.exceptArea.enabled = this.showItem;
    this.SetTooltip((GameObject) null);
    this.ShowItems(this.showItem);
  }

  public void CloseUI(bool _ableShow)
  {
    if (this.showItem)
      this.OnBtnPress();
    this.ableShow = _ableShow;
  }

  private void ShowItems(bool show)
  {
    for (int index = 0; index < this.items.Count; ++index)
      this.items[index].PlayTween(show);
  }

  private void OnUICameraPress(GameObject _object, bool _isPressed)
  {
    // Only presses while the panel is open count; a press on this object itself is ignored here.
    if (!_isPressed || !this.showItem || (Object) _object == (Object) ((Component) this).gameObject)
      return;
    // Converts the touch's screen position to world space to test it against exceptArea.
    if ((Object) this.exceptArea != (Object) null && ((Collider2D) this.exceptArea).OverlapPoint((Vector2) UICamera.currentCamera.ScreenToWorldPoint((Vector3) UICamera.currentTouch.pos)))
      this.SetTooltip((GameObject) null);
    else
      this.OnBtnPress();
  }

  public void SetTooltip(GameObject tooltip)
  {
    // Keeps at most one tooltip active: the previous one is hidden before a new one is shown, and
    // passing null just hides it.
    if ((bool) (Object) this.currentTooltip)
    {
      this.currentTooltip.SetActive(false);
      this.currentTooltip = (GameObject) null;
    }
    if (!(bool) (Object) tooltip)
      return;
    this.currentTooltip = tooltip;
    this.currentTooltip.SetActive(true);
  }

  private IEnumerator ProcUpdateUI()
  {
    // Refreshes every item once per second until OnBtnPress or OnDestroy stops the loop.
    while (true)
    {
      for (int index = 0; index < this.items.Count; ++index)
        this.items[index].UpdateUI();
      yield return (object) SWCoroutineManager.WaitSWCoroutine((MonoBehaviour) this, 1f);
    }
  }
}
