/*
 * Draws a settings screen with immediate-mode GUI, cutting its frames, rows, buttons and dividers
 * out of one concept texture and building slider, dropdown and grip textures in code when it
 * can't. Ready turns those textures and the font into the shared public styles, and
 * CaptureSharedAssets finds the font and click sounds among loaded assets and clears Title so the
 * next Ready rebuilds them. On mobile, PollPointer reads one finger (or the mouse) into a single
 * gesture at most once per frame, and Button and DirectPointerRelease claim its tap during
 * Repaint.
 */
using System.IO;
using UnityEngine;
namespace GalacticDisplay {
public static class SettingsTheme {
    private static Texture2D concept, blue, gray, black, hover, grayHover, pressed;
    private static GUIStyle rowSkin, previewSkin;
    private static Font font;
    private static AudioClip clickClip, cancelClip;
    /// <summary>
    /// Holds one press/release gesture at a time; directFrame stores the frame already polled, and
    /// directFinger is the tracked touch's fingerId, or -1 when none is tracked.
    /// </summary>
    private static readonly SettingsPointerGesture directPointer = new SettingsPointerGesture();
    private static int directFrame = -1;
    private static int directFinger = -1;
    public static readonly Color LabelColor = new Color32(173,178,200,255);
    public static GUIStyle Title, Section, Label, Note, Close, Blue, Gray, Drop, Option;
    /// <summary>
    /// Tries Resources first, then a PNG under streaming assets; LoadImage resizes the 2x2
    /// placeholder to the file's size. If both fail the field stays null, so every later access
    /// tries again.
    /// </summary>
    public static Texture2D ConceptArt { get { if (concept == null) { concept = Resources.Load<Texture2D>("ConceptSettings/approved-palette"); if (concept == null) { string source = Path.Combine(Application.streamingAssetsPath, "ConceptSettings", "approved-palette.png"); if (File.Exists(source)) { concept = new Texture2D(2,2,TextureFormat.RGBA32,false); ImageConversion.LoadImage(concept, File.ReadAllBytes(source)); concept.wrapMode=TextureWrapMode.Clamp; } } } return concept; } }
    /// <summary>
    /// Returns a new texture with amount added to red, green and blue and each channel clamped to
    /// 0..1, alpha untouched; e.g. 0.9 + 0.045 gives 0.945, and a negative amount darkens. A null
    /// source gives null.
    /// </summary>
    private static Texture2D HoverArt(Texture2D source, float amount) {
        if (source == null) return null;
        Texture2D result = new Texture2D(source.width,source.height,TextureFormat.RGBA32,false); result.hideFlags = HideFlags.HideAndDontSave; result.wrapMode=TextureWrapMode.Clamp;
        Color[] colors = source.GetPixels();
        for(int i=0;i<colors.Length;i++){Color c=colors[i];c.r=Mathf.Clamp01(c.r+amount);c.g=Mathf.Clamp01(c.g+amount);c.b=Mathf.Clamp01(c.b+amount);colors[i]=c;}
        result.SetPixels(colors);result.Apply();return result;
    }
    /// <summary>
    /// Source is in texture pixels measured from the top, while UVs start at the bottom, so v = 1 -
    /// (y + height) / texHeight; for a 1000-pixel-tall texture a 32-pixel patch at y = 39 starts at
    /// v = 0.929.
    /// </summary>
    public static void Art(Rect target, Rect source) { Texture2D a=ConceptArt; if (a==null) return; GUI.DrawTextureWithTexCoords(target,a,new Rect(source.x/a.width,1f-(source.y+source.height)/a.height,source.width/a.width,source.height/a.height),true); }
    /// <summary>
    /// Without preserveShine the result is 44 pixels wide: x 0..13 copy the left 14 columns, x
    /// 30..43 copy the right 14, and x 14..29 repeat column 14, matching the 14-pixel borders of
    /// the styles using it. Rows are flipped because GetPixel counts from the bottom.
    /// </summary>
    private static Texture2D ButtonArt(Rect rect, bool preserveShine = false) {
        if (ConceptArt == null) return null;
        Texture2D result=new Texture2D(preserveShine?(int)rect.width:44,(int)rect.height,TextureFormat.RGBA32,false); result.hideFlags=HideFlags.HideAndDontSave; result.wrapMode=TextureWrapMode.Clamp; result.filterMode=FilterMode.Bilinear;
        for(int y=0;y<result.height;y++) for(int x=0;x<result.width;x++) {
            // Interior pixels more than 12 rows from the top and above the bottom 5 rows become a
            // horizontal blend of columns 14 and width-15 of the same row; for width 236 the blend
            // runs t = (x-14)/207, reaching 1 at x = 221.
            if(preserveShine){int yy=ConceptArt.height-(int)rect.y-(int)rect.height+y;Color px=ConceptArt.GetPixel((int)rect.x+x,yy);int fromTop=result.height-1-y;if(x>=14&&x<result.width-14&&fromTop>12&&y>4){Color left=ConceptArt.GetPixel((int)rect.x+14,yy);Color right=ConceptArt.GetPixel((int)rect.x+(int)rect.width-14-1,yy);px=Color.Lerp(left,right,(float)(x-14)/(result.width-28-1));}result.SetPixel(x,y,px);continue;}
            int source = x < 14 ? (int)rect.x + x : x >= 30 ? (int)rect.x + (int)rect.width - (result.width - x) : (int)rect.x + 14;
            result.SetPixel(x,y,ConceptArt.GetPixel(source,ConceptArt.height-(int)rect.y-(int)rect.height+y));
        }
        result.Apply();return result;
    }
    /// <summary>
    /// The style is built on first use; if the concept texture is missing its background is null
    /// and the box draws no art.
    /// </summary>
    public static void ConceptRow(Rect rect) { if(rowSkin==null){rowSkin=new GUIStyle();rowSkin.normal.background=ButtonArt(new Rect(206,244,607,80));rowSkin.border=new RectOffset(14,14,8,8);} GUI.Box(rect,GUIContent.none,rowSkin); }
    /// <summary>
    /// Also draws a 2-pixel divider just right of the centre, inset 20 pixels at top and bottom.
    /// </summary>
    public static void PreviewPanel(Rect rect) { if(previewSkin==null){previewSkin=new GUIStyle();previewSkin.normal.background=ButtonArt(new Rect(217,643,590,118));previewSkin.border=new RectOffset(14,14,8,8);} GUI.Box(rect,GUIContent.none,previewSkin); Art(new Rect(rect.center.x+2,rect.y+20,2,rect.height-40),new Rect(514,667,2,72)); }
    /// <summary>
    /// Ready must run first because Blue and Gray come from it. With fitText the font shrinks one
    /// point at a time until the text fits in the width minus 18 or the size reaches 17. The hover
    /// or pressed background is swapped into normal by hand while the mouse is over the rect.
    /// </summary>
    public static void ConceptButton(Rect rect, string text, bool active, int size = 0, Font textFont = null, bool fitText = false) { Ready(); GUIStyle style=new GUIStyle(active?Blue:Gray); if(size>0)style.fontSize=size;if(textFont!=null)style.font=textFont; if(fitText){GUIContent label=new GUIContent(text);while(style.fontSize>17&&style.CalcSize(label).x>rect.width-18f)style.fontSize--;} if(rect.Contains(Event.current.mousePosition))style.normal.background=Input.GetMouseButton(0)?style.active.background:style.hover.background; GUI.Box(rect,text,style); }
    /// <summary>
    /// An 80x80 square 100 pixels in from the right edge; ConceptFrame centres a 36x36 close glyph
    /// in it at offset 22 (22 + 36 + 22 = 80).
    /// </summary>
    public static Rect DialogCloseArea(Rect frame) { return new Rect(frame.xMax-100f,frame.y+2f,80f,80f); }
    /// <summary>
    /// Stretches a background, then lays 32-pixel corners and 2-3 pixel edges between them. With
    /// decoration it draws a heading (art, or text shrunk to fit 214 pixels) and an ornament;
    /// otherwise the close glyph. Divider and rule positions move down when decoration is on.
    /// </summary>
    public static void ConceptFrame(Rect rect, bool decoration = false, bool split = true, string heading = null, Font headingFont = null) { Art(rect,new Rect(980,650,400,130)); Art(new Rect(rect.x,rect.y,32,32),new Rect(164,39,32,32)); Art(new Rect(rect.xMax-32,rect.y,32,32),new Rect(1476,39,32,32)); Art(new Rect(rect.x,rect.yMax-32,32,32),new Rect(164,806,32,32)); Art(new Rect(rect.xMax-32,rect.yMax-32,32,32),new Rect(1476,806,32,32)); Art(new Rect(rect.x+32,rect.y,rect.width-64,2),new Rect(650,39,100,2)); Art(new Rect(rect.x+32,rect.yMax-3,rect.width-64,3),new Rect(650,835,100,3)); Art(new Rect(rect.x,rect.y+32,3,rect.height-64),new Rect(164,200,3,400)); Art(new Rect(rect.xMax-3,rect.y+32,3,rect.height-64),new Rect(1505,200,3,400)); if(decoration){if(heading==null)Art(new Rect(rect.x+36,rect.y+12,198,78),new Rect(200,51,198,78));else{Ready();GUIStyle style=new GUIStyle(Title){font=headingFont};GUIContent label=new GUIContent(heading);while(style.fontSize>17&&style.CalcSize(label).x>214f)style.fontSize--;GUI.Label(new Rect(rect.x+36,rect.y+12,214,78),label,style);}Art(new Rect(rect.xMax-132,rect.y,132,77),new Rect(1376,39,132,77));}else{Rect button=DialogCloseArea(rect);Art(new Rect(button.x+22,button.y+22,36,36),new Rect(1430,61,36,36));} if(split)Art(new Rect(rect.x+rect.width*.5f+2,rect.y+(decoration?148:102),2,rect.height-(decoration?222:180)),new Rect(838,188,2,574)); Art(new Rect(rect.x+20,rect.y+(decoration?113:76),rect.width-40,2),new Rect(185,152,1300,2)); if(decoration)Art(new Rect(rect.x+52,rect.yMax-35,rect.width-104,2),new Rect(217,802,1244,2)); }
    /// <summary>
    /// A cancel click falls back to the normal clip when no cancel clip was found; with neither
    /// found nothing plays.
    /// </summary>
    public static void Click(bool cancel = false) { AudioClip clip = cancel && cancelClip ? cancelClip : clickClip; if (clip) AudioManager.PlaySFX2D(clip,AudioLoopType.NonLoop); }
    public static void CancelPointerInput() { directPointer.Cancel(); directFinger = -1; }
    /// <summary>
    /// Works only on mobile and reports a pending tap only during Repaint. Screen y counts from the
    /// bottom, so it is flipped with Screen.height (1080 - 1000 = 80) and then mapped through the
    /// inverse GUI matrix. The tap is left pending; callers claim it with ConsumeDirectPointer.
    /// </summary>
    public static bool DirectPointerRelease(out Vector2 point) { point = Vector2.zero; if (!Application.isMobilePlatform) return false; PollPointer(); if (Event.current.type != EventType.Repaint || !directPointer.TapPending) return false; Matrix4x4 inverse = GUI.matrix.inverse; point = inverse.MultiplyPoint3x4(new Vector3(directPointer.X, Screen.height - directPointer.Y,0)); return true; }
    public static void ConsumeDirectPointer() { directPointer.ConsumeTap(); }

    private static void PollPointer() {
        // OnGUI runs several times per frame, so this guard keeps one frame's touches from being
        // fed to the gesture more than once.
        if (directFrame == Time.frameCount) return; directFrame = Time.frameCount;
        // When no press is held, ConsumeTap runs before new input is read, so a tap nobody claimed
        // is not kept past the next frame's first poll.
        if (!directPointer.Held) directPointer.ConsumeTap();
        if (Input.touchCount > 0) {
            for (int i = 0; i < Input.touchCount; i++) {
                Touch touch = Input.GetTouch(i);
                // A new touch is taken only when no finger is tracked or it is the same finger;
                // other fingers are ignored until the tracked one ends or is canceled.
                if (touch.phase == TouchPhase.Began && (directFinger < 0 || directFinger == touch.fingerId)) { directFinger = touch.fingerId; directPointer.Begin(touch.position.x,touch.position.y); }
                if (touch.fingerId != directFinger) continue;
                if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) directPointer.Move(touch.position.x,touch.position.y);
                if (touch.phase == TouchPhase.Ended) { directPointer.End(touch.position.x,touch.position.y); directFinger = -1; }
                if (touch.phase == TouchPhase.Canceled) CancelPointerInput();
            }
            // While any touch exists the mouse is not read.
            return;
        }
        // The tracked finger disappeared without an Ended phase, so the gesture is dropped rather
        // than left held.
        if (directFinger >= 0) { CancelPointerInput(); return; }
        Vector2 mouse = Input.mousePosition; if (Input.GetMouseButtonDown(0)) directPointer.Begin(mouse.x,mouse.y);
        else if (Input.GetMouseButtonUp(0)) directPointer.End(mouse.x,mouse.y);
        else if (Input.GetMouseButton(0) && directPointer.Held) directPointer.Move(mouse.x,mouse.y);
    }

    /// <summary>
    /// On mobile a tap presses the button only during Repaint, with GUI enabled, and when both the
    /// gesture's start and end fall inside rect. A drag from one button to another therefore
    /// presses neither, and consuming the tap stops a second button claiming it. "X" matches
    /// exactly; "Back", "Cancel" and "Revert" ignore case and play the cancel sound.
    /// </summary>
    public static bool Button(Rect rect, string text, GUIStyle style, bool playSound = true ) { bool pressed; if (Application.isMobilePlatform) { PollPointer(); GUI.Box(rect,text,style); pressed=false; if (Event.current.type==EventType.Repaint && GUI.enabled && directPointer.TapPending) { Vector3 start = GUI.matrix.inverse.MultiplyPoint3x4(new Vector3(directPointer.StartX,Screen.height-directPointer.StartY,0)), end = GUI.matrix.inverse.MultiplyPoint3x4(new Vector3(directPointer.X,Screen.height-directPointer.Y,0)); if (rect.Contains(start) && rect.Contains(end)) { directPointer.ConsumeTap(); pressed=true; } } } else pressed = GUI.Button(rect,text,style); if (pressed && playSound) Click(text=="X" || text.Equals("Back",System.StringComparison.OrdinalIgnoreCase) || text.Equals("Cancel",System.StringComparison.OrdinalIgnoreCase) || text.Equals("Revert",System.StringComparison.OrdinalIgnoreCase)); return pressed; }

    public static void CaptureSharedAssets() {
        // FindObjectsOfTypeAll also returns loaded assets outside the scene; the UIPlaySound pass
        // runs afterwards, so its clips win.
        foreach (AudioClip clip in Resources.FindObjectsOfTypeAll<AudioClip>()) {
            if(clip.name=="Button_Basic") clickClip=clip;
            if(clip.name=="Button_Cancel") cancelClip=clip;
        }
        foreach (UIPlaySound component in Resources.FindObjectsOfTypeAll<UIPlaySound>()) if (component.audioClip) { if(component.audioClip.name=="Button_Cancel") cancelClip=component.audioClip; if(component.audioClip.name=="Button_Basic") clickClip=component.audioClip; }
        // Runs only when no font was found yet and takes the first match that can draw 'A'.
        if (font==null) foreach (Font candidate in Resources.FindObjectsOfTypeAll<Font>()) if (candidate.name.IndexOf("STARWARS",System.StringComparison.OrdinalIgnoreCase)>=0 && candidate.HasCharacter('A')) { font=candidate; break; }
        Title=null; // Rebuild after scene font injection.
    }
    // 9-slice controls: corners stay crisp while only the track/button body scales.
    private static Texture2D ControlSkin(Color top, Color bottom, Color edge, Color shine) {
        // Rows run bottom to top, so d = 47 - y is the distance from the top row. Colour blends
        // top to bottom, then shine is mixed in with weight exp(-d/3) * 0.65: 0.65 at the top row,
        // 0.24 at d = 3, about 0.03 at d = 9. Pixels within Manhattan distance 2 of a corner
        // become clear.
        Texture2D result=new Texture2D(64,48,TextureFormat.RGBA32,false); result.hideFlags=HideFlags.HideAndDontSave; result.wrapMode=TextureWrapMode.Clamp;
        for(int y=0;y<48;y++) for(int x=0;x<64;x++) { float d=47-y; Color c=Color.Lerp(top,bottom,d/47f); c=Color.Lerp(c,shine,Mathf.Exp(-d/3)*.65f); if(x==0||x==63||y==0||y==47)c=edge; if((Mathf.Min(x,63-x)+Mathf.Min(y,47-y))<3)c=Color.clear; result.SetPixel(x,y,c);} result.Apply();return result;
    }
    /// <summary>
    /// The 4-pixel border keeps the clipped corners and 1-pixel edge unstretched.
    /// </summary>
    private static void Skin(Rect rect, Texture2D texture) { GUIStyle style=new GUIStyle(); style.normal.background=texture; style.border=new RectOffset(4,4,4,4); GUI.Box(rect,GUIContent.none,style); }
    private static Texture2D trackArt,fillArt,thumbArt,fieldHover;
    /// <summary>
    /// The fill is clipped by a group to width w but drawn at least 8 wide, so its 4-pixel borders
    /// do not collapse. The thumb is 36x40 centred on the value: length 400 and value 0.25 give w =
    /// 100 and a thumb at left + 82.
    /// </summary>
    public static void SliderArt(float left,float cy,float length,float value) { Ready(); if(trackArt==null){trackArt=ControlSkin(new Color32(37,46,55,255),new Color32(17,25,31,255),new Color32(92,112,127,255),new Color32(113,131,146,255));fillArt=ControlSkin(new Color32(86,133,174,255),new Color32(57,83,109,255),new Color32(121,169,200,255),new Color32(185,224,244,255));thumbArt=ControlSkin(new Color32(224,232,239,255),new Color32(146,162,176,255),new Color32(100,121,140,255),Color.white);} Skin(new Rect(left,cy-7,length,14),trackArt); float w=length*Mathf.Clamp01(value); if(w>0){GUI.BeginGroup(new Rect(left,cy-7,w,14));Skin(new Rect(0,0,Mathf.Max(8,w),14),fillArt);GUI.EndGroup();} Skin(new Rect(left+length*Mathf.Clamp01(value)-18,cy-20,36,40),thumbArt); }
    /// <summary>
    /// Each pixel samples InsideGrip at four points (offsets 0.25 and 0.75), so alpha steps in
    /// quarters. Rows are written at 71 - y so the shape keeps InsideGrip's top-down orientation.
    /// It is white so GUI.color tints it.
    /// </summary>
    public static Texture2D CornerGripTexture { get { if (cornerGrip == null) { Texture2D texture = new Texture2D(72,72,TextureFormat.RGBA32,false){hideFlags=HideFlags.HideAndDontSave}; texture.filterMode = FilterMode.Bilinear; texture.wrapMode = TextureWrapMode.Clamp; cornerGrip = texture; for(int y=0;y<72;y++) for(int x=0;x<72;x++){float coverage=0;for(int sy=0;sy<2;sy++)for(int sx=0;sx<2;sx++)if(BorderEditorMath.InsideGrip(x+(sx+.5f)/2,y+(sy+.5f)/2))coverage+=.25f;cornerGrip.SetPixel(x,71-y,new Color(1,1,1,coverage));}cornerGrip.Apply();} return cornerGrip; } }
    /// <summary>
    /// Corners 1 and 3 count as left and 1 and 2 as top; any other value draws the bottom-right
    /// form. A UV rect of start 1, size -1 mirrors that axis, so corner 1 draws the texture
    /// unmirrored.
    /// </summary>
    public static void ResizeGrip(Rect target,int corner) { Color old=GUI.color; GUI.color=new Color(1,.65f,.08f,1); bool left=corner==1||corner==3,top=corner==1||corner==2; GUI.DrawTextureWithTexCoords(target,CornerGripTexture,new Rect(left?0:1,top?0:1,left?1:-1,top?1:-1)); GUI.color=old; }
    private static Texture2D arrow;
    /// <summary>
    /// A pixel is opaque when |x - 9.5| &lt; 0.85y; row 0 is empty and row 11 covers x = 1..18.
    /// Texture rows count from the bottom, so the wide end is on top and the arrow points down.
    /// </summary>
    public static void DropdownArrow(Rect rect) { if(arrow==null){arrow=new Texture2D(20,12,TextureFormat.RGBA32,false);arrow.hideFlags=HideFlags.HideAndDontSave;arrow.wrapMode=TextureWrapMode.Clamp;for(int y=0;y<12;y++)for(int x=0;x<20;x++)arrow.SetPixel(x,y,Mathf.Abs(x-9.5f)<y*.85f?new Color(.88f,.92f,.96f):Color.clear);arrow.Apply();} GUI.DrawTexture(rect,arrow); }
    /// <summary>
    /// Hover is applied by hand, like ConceptButton, since only normal is drawn by the box.
    /// </summary>
    public static void DropdownOption(Rect rect,string text) { Ready(); GUIStyle style=new GUIStyle(Option); if(rect.Contains(Event.current.mousePosition))style.normal.background=hover; GUI.Box(rect,text,style); }
    /// <summary>
    /// Without concept art only a flat dark fill is drawn.
    /// </summary>
    public static void Surface(Rect rect) { if(ConceptArt!=null)ConceptFrame(rect,false,true); else Fill(rect,new Color(.035f,.065f,.085f)); }
    public static void Card(Rect rect) { ConceptRow(rect); }
    /// <summary>
    /// Reads GUI.skin, which Unity only allows inside OnGUI, so this and Ready must run from OnGUI.
    /// The captured font wins over the skin's.
    /// </summary>
    private static GUIStyle Text(int size, Color color, TextAnchor anchor) {
        return new GUIStyle(GUI.skin.label) { font = font != null ? font : GUI.skin.font, fontSize = size, alignment = anchor, wordWrap = false, normal = { textColor = color } };
    }
    public static void Ready() {
        if (Title==null) {
            // Textures are built once; clearing Title later rebuilds only the styles.
            if (blue==null) {
                blue=ButtonArt(new Rect(562,257,236,56),true);
                gray=ButtonArt(new Rect(1263,258,199,53),true);
                black=ControlSkin(new Color32(38,50,61,255),new Color32(16,25,31,255),new Color32(104,125,145,255),new Color32(135,166,191,255));
                fieldHover=HoverArt(black,.035f);
                hover = HoverArt(blue,.045f);
                pressed = HoverArt(blue,-.045f);
            }
            // Falls back to the skin font, then to any loaded font, whenever the current font
            // can't draw 'A'.
            if (font==null || !font.HasCharacter('A')) font = GUI.skin.font;
            if (font==null || !font.HasCharacter('A')) foreach (Font candidate in Resources.FindObjectsOfTypeAll<Font>()) if (candidate!=null && candidate.HasCharacter('A')) { font=candidate; break; }
            Color labelColor=LabelColor;
            Debug.Log("[Settings UI] Live font: " + (font ? font.name : "GUI skin default") + "; native click clip: " + (clickClip ? clickClip.name : "not found"));
            Title = Text(34, Color.white, TextAnchor.MiddleLeft);
            Section = Text(28, labelColor, TextAnchor.MiddleLeft);
            Label = Text(32, labelColor, TextAnchor.MiddleLeft);
            Note = Text(22, labelColor, TextAnchor.MiddleLeft);
            Note.wordWrap=true;
            // With concept art the close glyph comes from ConceptFrame, so every text state of
            // Close is made clear.
            Close = Text(58, ConceptArt!=null?Color.clear:Color.white, TextAnchor.MiddleCenter);
            if(ConceptArt!=null){Close.hover.textColor=Color.clear;Close.active.textColor=Color.clear;Close.focused.textColor=Color.clear;}
            Blue = Text(32, Color.white, TextAnchor.MiddleCenter); Blue.border=new RectOffset(14,14,12,8); Blue.normal.background=blue; Blue.hover.background=hover; Blue.active.background=pressed; Blue.hover.textColor=Blue.active.textColor=Color.white;
            // Inactive state: matching flat gray. Active buttons remain blue.
            Gray = new GUIStyle(Blue); Gray.normal.background=gray;
            // Built once and shared by all of Gray's hover, active and focused states, including
            // the "on" ones.
            if(grayHover==null)grayHover=HoverArt(gray,.1f);
            Gray.hover.background=Gray.active.background=Gray.focused.background=grayHover;
            Gray.onNormal.background=gray;
            Gray.onHover.background=Gray.onActive.background=Gray.onFocused.background=grayHover;
            // The 38-pixel right padding keeps text clear of the dropdown arrow.
            Drop = new GUIStyle(Blue) { alignment = TextAnchor.MiddleLeft, padding = new RectOffset(16,38,0,0), fontSize = 27 };
            Drop.normal.background = black; Drop.hover.background = fieldHover; Drop.active.background = fieldHover;
            // Expanded multiple-choice rows stay the same cool glass field.
            Option = new GUIStyle(Drop) { fontSize = 28 };
            // Expanded options take the blue hover and pressed art rather than the field's darker
            // hover.
            Option.hover.background = hover; Option.active.background = pressed;
        }
    }
    /// <summary>
    /// Tints the white texture with c and puts GUI.color back afterwards, so later drawing is
    /// unaffected.
    /// </summary>
    public static void Fill(Rect r, Color c) { Color old=GUI.color;GUI.color=c;GUI.DrawTexture(r,Texture2D.whiteTexture);GUI.color=old; }
    private static Texture2D cornerGrip;
}
}
namespace UnityEngine {
    /// <summary>
    /// Vibrate here does nothing.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }
}
