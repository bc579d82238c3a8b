using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Team Play on the ranked medal in the lobby.
///
/// The tier box beside the medal is narrowed to half and moved aside, and a
/// copy of it is drawn on the right for the 2 VS 2 ladder, each with a caption
/// of its own. Everything moved is remembered, so that switching the service
/// off puts it back as it was.
/// </summary>
public class TeamPlayLobby : MonoBehaviour
{
    /// <summary>
    /// The space between the two boxes.
    /// </summary>
    private const float BOX_GAP = 10f;

    /// <summary>
    /// The emblem relative to the one the artwork carries.
    /// </summary>
    private const float EMBLEM_SCALE = 0.36f;

    /// <summary>
    /// The trophy's scale.
    /// </summary>
    private const float MEDAL_SCALE = 0.7f;

    /// <summary>
    /// The hook on the ranked medal. Build sets it, and Remove and OnDestroy clear it.
    /// </summary>
    private static TeamPlayLobby current;

    private Lobby lobby;

    private BattleModeItem rank;

    /// <summary>
    /// The medal's own heading.
    /// </summary>
    private UILabel mainTitle;

    /// <summary>
    /// The line beneath it, which shows the partner when there is one.
    /// </summary>
    private UILabel category;

    private string categoryText;

    private Color categoryColor;

    private bool titled;

    private GameObject oneCaption;

    private GameObject duoBox;

    private UISprite duoEmblem;

    private UISprite duoGrade;

    private UILabel duoPoints;

    private readonly List<Placed> placed = new List<Placed>();

    public static BattleModeItem DuoItem
    {
        get { return TeamPlayArena.DuoItem; }
    }

    /// <summary>
    /// Whether ranked is there to be clicked at all.
    /// </summary>
    public static bool ArenaOpen
    {
        get
        {
            return TeamPlay.RankedOn
                && MainSystem.user != null
                && MainSystem.user.MenuGuide != null
                && !MainSystem.user.MenuGuide.IsTier0()
                && !MainSystem.user.MenuGuide.IsBattleModeLocked();
        }
    }

    /// <summary>
    /// Adds Two vs Two to the selector, or puts things back when ranked is off.
    /// </summary>
    public static void Sync(Lobby _lobby, BattleModeItem _rank)
    {
        if (_rank == null)
            return;

        // The hook lives on the medal itself, so its presence marks a tier row that has already
        // been rebuilt. Sync never builds twice.
        TeamPlayLobby hook = _rank.GetComponent<TeamPlayLobby>();

        if (TeamPlay.RankedOn)
        {
            if (hook == null)
            {
                hook = _rank.gameObject.AddComponent<TeamPlayLobby>();
                hook.Build(_lobby, _rank);
            }

            hook.Render();
            return;
        }

        if (hook != null)
        {
            // The selector is closed before the row is put back, so no popup outlives the service.
            TeamPlayArena.Close();
            hook.Remove();
        }
    }

    /// <summary>
    /// Re-reads what both ladders show, for when something else has been learned.
    /// </summary>
    public static void Refresh()
    {
        if (current != null)
            current.Render();

        TeamPlayArena.Refresh();
    }

    /// <summary>
    /// Whether a click on the ranked medal should open ours instead.
    /// </summary>
    public static bool OnArenaClick(BattleModeItem _item, bool _reconnect)
    {
        // Only clicks on the medal this hook was built on are taken over.
        if (current == null || _item == null || _item != current.rank)
            return false;

        if (!ArenaOpen)
            return false;

        if (_reconnect)
        {
            current.lobby.StartBattle(ReconnectMode(_item.BattleType, true), true);
            return true;
        }

        TeamPlayArena.Open(current.lobby, current.rank);
        return true;
    }

    /// <summary>
    /// The mode a reconnect replays: the one the player last left when it is
    /// one of the two ranked modes, the given one otherwise.
    /// </summary>
    public static BattleEnum ReconnectMode(BattleEnum _mode, bool _reconnect)
    {
        if (_reconnect && MainSystem.reconnect != null)
        {
            // The stored mode is cast to BattleEnum. Any value other than the two ranked modes
            // falls back to the given one.
            BattleEnum mode = (BattleEnum) MainSystem.reconnect.mode;

            if (mode == BattleEnum.On_1vs1 || mode == BattleEnum.On_2vs2)
                return mode;
        }

        return _mode;
    }

    private void Build(Lobby _lobby, BattleModeItem _rank)
    {
        current = this;
        lobby = _lobby;
        rank = _rank;

        Transform title = _rank.transform.Find("Main_Title (Label)");
        mainTitle = title == null ? null : title.GetComponent<UILabel>();

        Transform sub = _rank.transform.Find("Sub_Title (Label) (1)");
        category = sub == null ? null : sub.GetComponent<UILabel>();

        if (category != null)
        {
            categoryText = category.text;
            categoryColor = category.color;
        }

        BuildTierRow();
    }

    /// <summary>
    /// Narrows the tier box to the left half and draws a copy of it on the
    /// right for the 2 VS 2 ladder.
    /// </summary>
    private void BuildTierRow()
    {
        Transform parent = rank.transform.parent;
        Transform source = parent == null ? null : parent.Find("1_Tier/Tier_Btn");

        if (source == null)
            return;

        UIWidget stock = Part<UIWidget>(source, "BG");
        Transform crest = Child(source, "Rader_Img");
        Transform medal = Child(source, "Point Img");
        Transform points = Child(source, "Point Text");
        Transform name = Child(source, "Tier Name");

        // If any part is missing, nothing is moved and no second box is drawn.
        if (stock == null || crest == null || medal == null || points == null || name == null)
            return;

        float centerX = stock.transform.localPosition.x;
        float centerY = stock.transform.localPosition.y;
        int full = stock.width;

        // For a 400-wide box: width = round(195) = 195, left = centerX - 200, and the narrowed
        // box's centre = centerX - 102.5.
        float width = Mathf.Round((full - BOX_GAP) * 0.5f);
        float left = centerX - full * 0.5f;
        float boxCenter = left + width * 0.5f;

        // Every part is recorded before anything changes, so Remove can restore the original
        // values.
        Remember(source);
        Remember(stock.transform);
        Remember(crest);
        Remember(medal);
        Remember(points);
        Remember(name);

        /// Narrowed first, and with the emblem, the trophy and the points all put
        /// left, so that there is room for a second box on the right.
        stock.width = Mathf.RoundToInt(width);
        stock.transform.localPosition = new Vector3(boxCenter, centerY, 0f);

        BoxCollider2D hit = source.GetComponent<BoxCollider2D>();

        if (hit != null)
        {
            hit.size = new Vector2(width, hit.size.y);
            hit.offset = new Vector2(boxCenter, hit.offset.y);
        }

        crest.localScale = Vector3.one * EMBLEM_SCALE;
        crest.localPosition = new Vector3(left + 40f, centerY, 0f);

        medal.localScale = Vector3.one * MEDAL_SCALE;
        medal.localPosition = new Vector3(left + 92f, centerY - 14f, 0f);

        UILabel count = points.GetComponent<UILabel>();

        if (count != null)
        {
            count.fontSize = 30;
            count.width = Mathf.RoundToInt(width - 110f);
            count.overflowMethod = UILabel.Overflow.ShrinkContent;
        }

        points.localPosition = new Vector3(left + 108f, centerY - 13f, 0f);

        /// The stock tier name is hidden and a caption of our own takes its place.
        name.gameObject.SetActive(false);

        oneCaption = Caption(name, source, TeamPlay.Text("TEAMPLAY_BOARD_1V1", "1 VS 1"),
                             left, centerY, width);

        /// The box is copied rather than built, so that it carries the emblem,
        /// the medal and their art.
        duoBox = Instantiate(source.gameObject, source.parent);
        duoBox.name = "Tier_Btn_2vs2";
        // The copy is one narrowed width plus the gap to the right, e.g. 195 + 10 = 205.
        duoBox.transform.localPosition = source.localPosition + new Vector3(width + BOX_GAP, 0f, 0f);
        duoBox.transform.localScale = source.localScale;

        /// The copy keeps none of the stock marks and badges.
        foreach (TierMark mark in duoBox.GetComponentsInChildren<TierMark>(true))
            Destroy(mark);
        foreach (Badge badge in duoBox.GetComponentsInChildren<Badge>(true))
            Destroy(badge.gameObject);

        duoEmblem = Part<UISprite>(duoBox.transform, "Rader_Img");
        // The copied children may carry a clone suffix, so the emblem is found by prefix. Its
        // "Rank (Sprite)" child is looked up by exact name.
        duoGrade = Child(duoBox.transform, "Rader_Img") == null
            ? null : Child(duoBox.transform, "Rader_Img").Find("Rank (Sprite)") == null
                ? null : Child(duoBox.transform, "Rader_Img").Find("Rank (Sprite)").GetComponent<UISprite>();
        duoPoints = Part<UILabel>(duoBox.transform, "Point Text");

        Transform caption = duoBox.transform.Find("Caption");

        if (caption != null)
            caption.GetComponent<UILabel>().text = TeamPlay.Text("TEAMPLAY_BOARD_2V2", "2 VS 2");

        // A click opens the tier popup for the current faction's 2 VS 2 ladder tier.
        TeamPlayUi.SetClick(duoBox, () => LadderRankingUI.TierPopup.Show(TeamPlay.LadderTier(MainSystem.user.CurrentFactionId), true));
    }

    /// <summary>
    /// A heading over its own box, cloned from the stock tier name so that it
    /// carries the game's own font.
    /// </summary>
    private static GameObject Caption(Transform _name, Transform _parent, string _text, float _left, float _y, float _width)
    {
        GameObject gameObject = Instantiate(_name.gameObject, _parent);
        gameObject.name = "Caption";
        gameObject.SetActive(true);

        foreach (UITweener tween in gameObject.GetComponents<UITweener>())
            Destroy(tween);

        TeamPlayUi.StripLocalize(gameObject);

        UILabel label = gameObject.GetComponent<UILabel>();
        label.pivot = UIWidget.Pivot.Left;
        label.alignment = NGUIText.Alignment.Left;
        label.fontSize = 22;
        // For a 195-wide box the caption is 109 wide, starting 80 in from the box's left edge.
        label.width = Mathf.RoundToInt(_width - 86f);
        label.overflowMethod = UILabel.Overflow.ShrinkContent;
        label.color = new Color(1f, 0.733f, 0f);
        label.text = _text;

        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = new Vector3(_left + 80f, _y + 21f, 0f);

        return gameObject;
    }

    private void Remember(Transform _transform)
    {
        Placed entry = new Placed();
        entry.transform = _transform;
        entry.position = _transform.localPosition;
        entry.scale = _transform.localScale;
        entry.active = _transform.gameObject.activeSelf;
        entry.widget = _transform.GetComponent<UIWidget>();

        if (entry.widget != null)
        {
            entry.width = entry.widget.width;
            entry.height = entry.widget.height;

            UILabel label = entry.widget as UILabel;

            if (label != null)
            {
                entry.overflow = label.overflowMethod;
                entry.fontSize = label.fontSize;
            }
        }

        entry.collider = _transform.GetComponent<BoxCollider2D>();

        if (entry.collider != null)
        {
            entry.size = entry.collider.size;
            entry.offset = entry.collider.offset;
        }

        placed.Add(entry);
    }

    /// <summary>
    /// Leaves ranked exactly as it was found, so that switching the service off
    /// does not strand a second box and a smaller one beside it.
    /// </summary>
    private void Remove()
    {
        // Entries are restored in the reverse order they were taken.
        for (int i = placed.Count - 1; i >= 0; i--)
        {
            Placed item = placed[i];

            if (item.transform == null)
                continue;

            item.transform.localPosition = item.position;
            item.transform.localScale = item.scale;
            item.transform.gameObject.SetActive(item.active);

            if (item.widget != null)
            {
                item.widget.width = item.width;
                item.widget.height = item.height;

                UILabel label = item.widget as UILabel;

                if (label != null)
                {
                    label.overflowMethod = item.overflow;
                    label.fontSize = item.fontSize;
                }
            }

            if (item.collider != null)
            {
                item.collider.size = item.size;
                item.collider.offset = item.offset;
            }
        }

        // The list is emptied, so a second Remove restores nothing again.
        placed.Clear();

        if (oneCaption != null)
            Destroy(oneCaption);

        if (duoBox != null)
            Destroy(duoBox);

        SetTitle(false);

        ShowPartner(null);

        if (current == this)
            current = null;

        // Only the hook component goes. The next Sync with ranked on finds no hook and builds
        // afresh.
        Destroy(this);
    }

    /// <summary>
    /// Makes the medal read ARENA while ranked is open, and as it always did
    /// while it is not.
    ///
    /// UILocalizeEx is switched off rather than stripped, so that it can be
    /// switched back on.
    /// </summary>
    private void SetTitle(bool _arena)
    {
        // The guard skips the work when the state is unchanged, so Render may call this on every
        // pass.
        if (mainTitle == null || titled == _arena)
            return;

        titled = _arena;

        UILocalizeEx localize = mainTitle.GetComponent<UILocalizeEx>();

        if (localize != null)
            localize.enabled = !_arena;

        if (_arena)
            mainTitle.text = TeamPlay.Text("TEAMPLAY_LOBBY_ARENA", "ARENA");
    }

    /// <summary>
    /// Feeds the 2 VS 2 box from its ladder, and shows the partner under the
    /// medal when there is one.
    /// </summary>
    private void Render()
    {
        SetTitle(ArenaOpen);

        // Faction 1 is used when there is no user yet.
        int faction = MainSystem.user != null ? MainSystem.user.CurrentFactionId : 1;
        int snapshot = TeamPlay.LadderTier(faction);

        if (duoEmblem != null)
            Util.SetSpriteName(duoEmblem, StringTable.GetTierSprite(snapshot / 100));

        if (duoGrade != null)
            Util.SetSpriteName(duoGrade, StringTable.GetTierGradeSprite(snapshot / 100, snapshot % 100));

        if (duoPoints != null)
            duoPoints.text = StringTable.GetNumber("G", TeamPlay.LadderPoints(faction));

        if (category != null)
        {
            long partner = TeamPlay.RankedPartner();

            /// Only while ranked is open.
            ShowPartner(partner != 0 && ArenaOpen
                ? string.Format(TeamPlay.Text("TEAMPLAY_LOBBY_WITH", "WITH {0}"), TeamPlay.NickOf(partner))
                : null);
        }
    }

    /// <summary>
    /// Puts the partner's name under the medal, or puts the original line back.
    ///
    /// The label carries UILocalizeEx, which writes its translation back over
    /// .text, so it is switched off while the line is ours rather than being
    /// overwritten.
    /// </summary>
    private void ShowPartner(string _line)
    {
        if (category == null)
            return;

        UILocalizeEx localize = category.GetComponent<UILocalizeEx>();

        if (_line != null)
        {
            if (localize != null)
                localize.enabled = false;

            category.text = _line;
            category.color = new Color(0.47f, 0.86f, 0.29f);
        }
        else
        {
            category.color = categoryColor;

            // Switching the localizer back on rewrites the text itself, so the stored text is not
            // written as well.
            if (localize != null && !localize.enabled)
            {
                localize.enabled = true;
                return;
            }

            // The stored text is written back only when there is no localizer. An already enabled
            // localizer keeps its text as it is.
            if (localize == null)
                category.text = categoryText;
        }
    }

    /// <summary>
    /// Found by its prefix, because clones carry a suffix.
    /// </summary>
    private static Transform Child(Transform _root, string _prefix)
    {
        foreach (Transform child in _root)
        {
            // The first child whose name starts with the prefix wins.
            if (child.name.StartsWith(_prefix))
                return child;
        }

        return null;
    }

    private static T Part<T>(Transform _root, string _prefix) where T : Component
    {
        Transform transform = _root == null ? null : Child(_root, _prefix);
        return transform == null ? null : transform.GetComponent<T>();
    }

    private void OnDestroy()
    {
        if (current == this)
            current = null;
    }

    private struct Placed
    {
        public Transform transform;

        public Vector3 position;

        public Vector3 scale;

        public bool active;

        public UIWidget widget;

        public int width;

        public int height;

        public UILabel.Overflow overflow;

        public int fontSize;

        public BoxCollider2D collider;

        public Vector2 size;

        public Vector2 offset;
    }
}
