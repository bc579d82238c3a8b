using UnityEngine;

/// <summary>
/// The mode selector that opens when the ranked medal is clicked, a panel of
/// its own over the lobby with a 1 VS 1 and a 2 VS 2 panel.
///
/// The panels are cloned from the stock ranked item and drawn from its own
/// textures, so they read as part of the game.
/// </summary>
public class TeamPlayArena : MonoBehaviour
{
    /// <summary>
    /// The artwork's size.
    /// </summary>
    private const float ART_WIDTH = 411f;

    private const float ART_HEIGHT = 329f;

    /// <summary>
    /// How much larger than the artwork the panels are drawn.
    /// </summary>
    private const float SCALE = 1.3f;

    /// <summary>
    /// The space between the 1 VS 1 panel and the 2 VS 2 panel.
    /// </summary>
    private const float GAP = 56f;

    private const float CENTER_X = 70f;

    private const float CENTER_Y = -10f;

    /// <summary>
    /// Above the stock panels, so the popup can cover them.
    /// </summary>
    private const int DEPTH = 60;

    /// <summary>
    /// The one open selector. Open refuses a second one while this is set.
    /// </summary>
    private static TeamPlayArena current;

    private Lobby lobby;

    private BattleModeItem one;

    private BattleModeItem two;

    /// <summary>
    /// The 2 VS 2 panel's category line, which shows the partner.
    /// </summary>
    private UILabel twoCategory;

    private string category;

    private Color categoryColor;

    public static bool IsOpen
    {
        get { return current != null; }
    }

    public static BattleModeItem DuoItem
    {
        get { return current == null ? null : current.two; }
    }

    /// <summary>
    /// Opens the selector over the lobby.
    /// </summary>
    public static void Open(Lobby _lobby, BattleModeItem _stock)
    {
        // A second open, a missing lobby or a missing stock item does nothing.
        if (current != null || _lobby == null || _stock == null)
            return;

        GameObject root = new GameObject("Arena_Select");
        root.layer = _lobby.gameObject.layer;
        root.transform.SetParent(_lobby.transform, false);
        root.AddComponent<UIPanel>().depth = DEPTH;

        TeamPlayArena arena = root.AddComponent<TeamPlayArena>();
        // This is set before Build, so the close clicks wired up there and Render already see this
        // instance as current.
        current = arena;
        arena.lobby = _lobby;
        arena.Build(_stock);
    }

    public static bool Close()
    {
        if (current == null)
            return false;

        GameObject root = current.gameObject;
        // This is cleared before Destroy, because Destroy only takes effect at the end of the
        // frame and IsOpen must read false at once.
        current = null;

        UnityEngine.Object.Destroy(root);
        return true;
    }

    /// <summary>
    /// Re-reads the partner line, for when it changes while the panel is open.
    /// </summary>
    public static void Refresh()
    {
        if (current != null)
            current.Render();
    }

    private void Build(BattleModeItem _stock)
    {
        // The lock sprite is looked up only for its atlas. Without it, no backdrop is drawn.
        UISprite stock = Find<UISprite>(_stock.transform, "Lock (Root)/Disable (Sprite)");
        UISprite art = Find<UISprite>(_stock.transform, "Sprite (Sprite)");
        UIAtlas atlas = stock == null ? null : stock.atlas;

        /// A dim backdrop, drawn from the atlas, which closes the popup when
        /// clicked.
        if (atlas != null)
        {
            UISprite backdrop = NGUITools.AddSprite(gameObject, atlas, "black", 0);
            backdrop.name = "Backdrop";
            backdrop.type = UIBasicSprite.Type.Simple;
            backdrop.width = 4000;
            backdrop.height = 2400;
            backdrop.color = new Color(1f, 1f, 1f, 0.9f);
            // The collider matches the fixed 4000 by 2400 sprite, so a click anywhere on the
            // backdrop closes the selector.
            backdrop.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(backdrop.width, backdrop.height);

            TeamPlayUi.SetClick(backdrop.gameObject, () => Close());
        }

        // At 411 by 329 and a scale of 1.3, each panel is 534 by 428.
        float width = Mathf.Round(ART_WIDTH * SCALE);
        float height = Mathf.Round(ART_HEIGHT * SCALE);
        // The half step is (534 + 56) / 2 = 295, so the panel centres sit at x -225 and 365 around
        // 70, which leaves 56 between their edges.
        float offset = (width + GAP) * 0.5f;

        one = Panel(_stock, "Arena_1vs1", BattleEnum.On_1vs1, "Main_BTN_203",
            new Vector3(CENTER_X - offset, CENTER_Y, 0f),
            width, height, StringTable.Get("LOBBY_MODE_TITLE_101"), art);

        two = Panel(_stock, "Arena_2vs2", BattleEnum.On_2vs2, "Main_BTN_202",
            new Vector3(CENTER_X + offset, CENTER_Y, 0f),
            width, height, TeamPlay.Text("TEAMPLAY_LOBBY_2V2", "2 VS 2 ARENA"), art);

        one.OnClickEvent += OnOneClick;
        two.OnClickEvent += OnTwoClick;

        /// The 2 VS 2 category line, kept so the partner can be shown on it and
        /// the original put back.
        twoCategory = Find<UILabel>(two.transform, "Sub_Title (Label) (1)");

        if (twoCategory != null)
        {
            category = twoCategory.text;
            categoryColor = twoCategory.color;
        }

        UILabel template = Find<UILabel>(_stock.transform, "Main_Title (Label)");

        if (template != null)
        {
            Label(template, "Title", StringTable.Get("LOBBY_MODE_CATEGORY_RANKED_BATTLE"),
                46, NGUIText.Alignment.Center, UIWidget.Pivot.Center,
                new Vector3(CENTER_X, CENTER_Y + height * 0.5f + 70, 0f), 900).color = Color.white;

            UILabel close = Label(template, "Close", "X",
                64, NGUIText.Alignment.Center, UIWidget.Pivot.Center,
                new Vector3(CENTER_X + width + 28f - 20f, CENTER_Y + height * 0.5f + 70, 0f), 80);
            close.color = Color.white;
            close.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(100f, 100f);

            TeamPlayUi.SetClick(close.gameObject, () => Close());
        }

        Render();
    }

    /// <summary>
    /// One selectable panel, drawn from the stock one.
    /// </summary>
    private BattleModeItem Panel(BattleModeItem _stock, string _name, BattleEnum _mode, string _sprite,
        Vector3 _position, float _width, float _height, string _title, UISprite _stockArt)
    {
        // The clone copies every component of the stock item, including any TeamPlayLobby hook.
        // The hook is removed below so the copy does not act as the ranked medal.
        GameObject item = Instantiate(_stock.gameObject, transform);
        item.name = _name;

        foreach (TeamPlayLobby hook in item.GetComponents<TeamPlayLobby>())
            Destroy(hook);

        /// The hand that points at nothing here.
        Transform hand = item.transform.Find("Hand (Root)");

        if (hand != null)
            Destroy(hand.gameObject);

        item.transform.localPosition = _position;
        item.transform.localRotation = Quaternion.identity;

        /// The stock panel's scale is undone, so that the sizes do not compound.
        item.transform.localScale = Vector3.one;

        // Sizes are whole pixels from here on, because widget widths and heights are ints.
        int width = Mathf.RoundToInt(_width);
        int height = Mathf.RoundToInt(_height);

        BattleModeItem result = item.GetComponent<BattleModeItem>();
        result.SetBattleType(_mode);

        BoxCollider2D box = item.GetComponent<BoxCollider2D>();

        if (box != null)
        {
            box.size = new Vector2(width, height);
            box.offset = Vector2.zero;
        }

        UISprite art = Find<UISprite>(item.transform, "Sprite (Sprite)");

        if (art != null)
        {
            // The sprite is swapped only when the atlas holds it. Otherwise the stock art stays.
            if (art.atlas != null && art.atlas.GetSprite(_sprite) != null)
                art.spriteName = _sprite;

            art.type = UIBasicSprite.Type.Simple;
            art.width = width;
            art.height = height;
            art.transform.localPosition = Vector3.zero;

            /// A dark run along the bottom, so that title and subtitle read
            /// against the image.
            if (art.atlas != null && art.atlas.GetSprite("black_gradation") != null)
            {
                UISprite shade = NGUITools.AddSprite(art.gameObject, art.atlas, "black_gradation", art.depth + 1);
                shade.name = "Fade";
                shade.type = UIBasicSprite.Type.Simple;
                shade.pivot = UIWidget.Pivot.Left;
                // The shade is turned 90 degrees, so its width runs up the panel and its height
                // runs across it. For a 428-high panel it rises 235 and spans the full width.
                shade.width = Mathf.RoundToInt(height * 0.55f);
                shade.height = width;
                shade.color = new Color(1f, 1f, 1f, 0.85f);
                shade.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                // With a Left pivot and the turn, the shade starts at the bottom edge and rises
                // from there.
                shade.transform.localPosition = new Vector3(0f, -height * 0.5f, 0f);
            }
        }

        /// The stock panel's own Main_Title and Sub_Title, repositioned for the
        /// larger panel.
        UILabel category = Find<UILabel>(item.transform, "Sub_Title (Label) (1)");
        UILabel match = Find<UILabel>(item.transform, "Main_Title (Label)");

        if (match != null)
        {
            TeamPlayUi.StripLocalize(match.gameObject);

            match.text = _title;
            match.fontSize = 46;
            match.width = width - 48;
            match.height = 50;
            match.overflowMethod = UILabel.Overflow.ShrinkContent;
            // The label's x and y are offsets from the panel's centre: 24 in from the left, and 44
            // (title) or 80 (category) up from the bottom.
            match.transform.localPosition = new Vector3(-width * 0.5f + 24f, -height * 0.5f + 44f, 0f);
        }

        if (category != null)
        {
            TeamPlayUi.StripLocalize(category.gameObject);

            category.text = StringTable.Get("LOBBY_MODE_CATEGORY_RANKED_BATTLE");
            category.fontSize = 28;
            category.width = width - 48;
            category.height = 30;
            category.overflowMethod = UILabel.Overflow.ShrinkContent;
            category.transform.localPosition = new Vector3(-width * 0.5f + 24f, -height * 0.5f + 80f, 0f);
        }

        /// Tweeners on the labels would move them back; only the label ones are
        /// removed, so the rest of the box is left alone.
        foreach (UITweener tween in item.GetComponentsInChildren<UITweener>(true))
        {
            if (tween.GetComponent<UILabel>() != null)
                Destroy(tween);
        }

        UISprite lockSprite = Find<UISprite>(item.transform, "Lock (Root)/Disable (Sprite)");

        if (lockSprite != null)
        {
            lockSprite.width = width;
            lockSprite.height = height;
            lockSprite.transform.localPosition = Vector3.zero;
        }

        Transform padlock = item.transform.Find("Lock (Root)/Lock (Sprite)");

        if (padlock != null)
            padlock.localPosition = Vector3.zero;

        // The clone is switched on explicitly, since it inherits whatever active state the stock
        // item had.
        item.SetActive(true);

        // This runs after SetBattleType and activation, so the item draws for its own mode.
        result.UpdateUI();
        return result;
    }

    /// <summary>
    /// A label of its own, cloned from the stock one rather than built from
    /// scratch, so that it carries the game's own font and material.
    /// </summary>
    private UILabel Label(UILabel _template, string _name, string _text, int _size,
        NGUIText.Alignment _alignment, UIWidget.Pivot _pivot, Vector3 _position, int _width)
    {
        GameObject gameObject = Instantiate(_template.gameObject, transform);
        gameObject.name = _name;

        // The clone keeps no children of the template, only the label itself.
        foreach (Transform child in gameObject.transform)
            Destroy(child.gameObject);

        foreach (UITweener tween in gameObject.GetComponents<UITweener>())
            Destroy(tween);

        TeamPlayUi.StripLocalize(gameObject);

        UILabel label = gameObject.GetComponent<UILabel>();
        label.pivot = _pivot;
        label.alignment = _alignment;
        label.fontSize = _size;
        label.width = _width;
        label.overflowMethod = UILabel.Overflow.ResizeHeight;
        label.text = _text;
        label.alpha = 1f;
        // Depth 40, under the panel's own DEPTH of 60 set on the root.
        label.depth = 40;

        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = _position;
        return label;
    }

    private void Render()
    {
        if (twoCategory == null)
            return;

        // Zero means there is no partner.
        long partner = TeamPlay.RankedPartner();

        if (partner != 0)
        {
            twoCategory.text = string.Format(TeamPlay.Text("TEAMPLAY_LOBBY_WITH", "WITH {0}"), TeamPlay.NickOf(partner));
            twoCategory.color = new Color(0.47f, 0.86f, 0.29f);
        }
        else
        {
            twoCategory.text = category;
            twoCategory.color = categoryColor;
        }
    }

    private void OnOneClick(BattleModeItem _item, bool _reconnect)
    {
        // The lobby is read before Close, because Close gives up this selector as current.
        Lobby lobby = this.lobby;
        Close();

        if (lobby != null)
            lobby.StartBattle(TeamPlayLobby.ReconnectMode(_item.BattleType, _reconnect), _reconnect);
    }

    private void OnTwoClick(BattleModeItem _item, bool _reconnect)
    {
        Lobby lobby = this.lobby;
        Close();

        if (lobby == null)
            return;

        /// A reconnect goes through the game's own start.
        if (_reconnect)
        {
            lobby.StartBattle(TeamPlayLobby.ReconnectMode(_item.BattleType, true), true);
            return;
        }

        /// Any pending lobby popup is dropped before the two-vs-two queue starts.
        lobby.AbortShowingLobbyPopup();

        TeamPlay.StartTwoVsTwo();
    }

    /// <summary>
    /// The path may nest, as in "Lock (Root)/Disable (Sprite)". A missing node yields null rather
    /// than throwing.
    /// </summary>
    private static T Find<T>(Transform _root, string _path) where T : Component
    {
        Transform transform = _root.Find(_path);
        return transform == null ? null : transform.GetComponent<T>();
    }

    private void OnDestroy()
    {
        // The guard stops a selector that is no longer current from clearing a newer one.
        if (current == this)
            current = null;
    }
}
