/*
 * Keeps the HUD editor's layout free of overlaps and sets up the plugin's state at startup. When
 * the editor is open and the layout is marked dirty, ResolveHudCollisions tries to pack the parts
 * as they are. If that fails it returns to the last good snapshot, then shrinks parts step by
 * step, and finally falls back to a grid layout; any success is stored by CapturePackedHud for
 * RestorePackedHud to use later. The rest of the file applies faded transparency, draws atlas
 * sprites and generated glyph textures through IMGUI, and loads the card tray child settings.
 * Awake binds the config, runs one-time migrations and registers every HUD part.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GalacticHUD
{
    public sealed partial class GalacticHUDPlugin : MonoBehaviour
    {
        /// <summary>
        /// Stores each part's offset, scale and orientation and each tray child's offset and scale
        /// as the last good layout, together with the screen size. Clearing editorLayoutDirty makes
        /// CollisionPassNeeded return false until some other code marks the layout dirty again.
        /// </summary>
        private void CapturePackedHud()
        {
            lastPacked.Clear();
            foreach (HudPart p in _parts)
            {
                lastPacked.Add(new PackedState { Part=p, X=p.DX, Y=p.DY, Scale=p.Scale, Orientation=p.Orientation });
            }
            lastPackedChildren.Clear();
            foreach (TrayChild c in _trayChildren)
            {
                lastPackedChildren.Add(new PackedChild { Child=c, X=c.X, Y=c.Y, SX=c.ScaleX, SY=c.ScaleY });
            }
            // The resolution is stored because RestorePackedHud refuses a snapshot taken at a
            // different screen size.
            packedWidth = Screen.width;
            packedHeight = Screen.height;
            editorLayoutDirty = false;
        }
        /// <summary>
        /// Returns false and changes nothing if the part count or the resolution differs from the
        /// snapshot. Otherwise it writes tray children back before parts, and the Ability child
        /// also updates the loose-ability state when it is unlocked.
        /// </summary>
        private bool RestorePackedHud()
        {
            if (lastPacked.Count!=_parts.Count || packedWidth!=Screen.width || packedHeight!=Screen.height) return false;
            foreach (PackedChild c in lastPackedChildren)
            {
                c.Child.X=c.X; c.Child.Y=c.Y; c.Child.ScaleX=c.SX; c.Child.ScaleY=c.SY; SyncTrayInputs(c.Child);
                if (c.Child.Key=="Ability" && c.Child.Unlocked) SyncLooseAbilityFromChild(c.Child);
            }
            foreach (PackedState s in lastPacked)
            {
                // Restore runs only when the saved orientation differs from the current one, and
                // it runs before the orientation field is overwritten.
                if (s.Part.Orientation!=s.Orientation) Restore(s.Part);
                s.Part.Orientation=s.Orientation; s.Part.DX=s.X; s.Part.DY=s.Y; s.Part.Scale=s.Scale; ReapplyPackedPart(s.Part);
            }
            UpdateCircularEnergyArt();
            return true;
        }
        /// <summary>
        /// Hashes the screen size, the open flag and each part's offset, scale, orientation,
        /// visibility, node count and first node target ID, multiplying by 31 at every step. The
        /// multiply runs before the XORs, so the seed is (width*397)^height^openBit. Int overflow
        /// wraps in C#'s default unchecked context.
        /// </summary>
        private int HudCollisionSignature()
        {
            int h=Screen.width*397^Screen.height^(_open?1:0);
            foreach(HudPart p in _parts){h=h*31+p.DX.GetHashCode();h=h*31+p.DY.GetHashCode();h=h*31+p.Scale.GetHashCode();h=h*31+p.Orientation;h=h*31+p.Visibility;h=h*31+p.Nodes.Count;if(p.Nodes.Count>0&&p.Nodes[0].Target!=null)h=h*31+p.Nodes[0].Target.GetInstanceID();}
            return h;
        }
        private bool CollisionPassNeeded()
        {
            return _open && editorLayoutDirty;
        }
        /// <summary>
        /// Tries four things in order and stops at the first success: pack as is, restore the
        /// snapshot and repack, shrink for up to 120 rounds, and finally the emergency grid. Every
        /// path that leaves the method takes a new snapshot.
        /// </summary>
        private void ResolveHudCollisions()
        {
            if(!CollisionPassNeeded()) return;
            var order=HudPackingOrder();HudPart over;if(TryPackHud(order,out over)){CapturePackedHud();return;}
            // If only the restored snapshot packs, the user's latest edit is effectively rejected,
            // and the tip tells them to move or shrink the selected item.
            if(RestorePackedHud() && TryPackHud(order,out over)){SetConceptTip("NO FREE SPACE","Move or reduce the selected HUD item.");CapturePackedHud();return;}
            // While the part reported through over is above 0.1 scale, it shrinks by 14% per round
            // with a floor of 0.05; 1.0 needs 16 rounds to reach 0.0895. After that, every
            // dominant part shrinks by 10% per round with a floor of 0.02. The loop also ends when
            // TryPackHud reports no part, and control then goes to the emergency pack.
            for(int i=0;i<120&&over!=null;i++){if(over.Scale>.1f){over.Scale=Mathf.Max(.05f,over.Scale*.86f);ReapplyPackedPart(over);}else{foreach(var p in order){if(DominantHud(p.Id)){p.Scale=Mathf.Max(.02f,p.Scale*.9f);ReapplyPackedPart(p);}}}UpdateCircularEnergyArt();if(TryPackHud(order,out over)){CapturePackedHud();return;}}
            // The grid result is snapshotted even though no packing check has confirmed it.
            EmergencyPackHud(order);CapturePackedHud();SetConceptTip("NO FREE SPACE","Reduce HUD sizes to leave room between items.");
        }
        /// <summary>
        /// Lays the visible, measurable parts out in a near-square grid: cols = ceil(sqrt n) and
        /// rows = ceil(n/cols), so 5 parts give a 3×2 grid. Each part shrinks to fit its cell with
        /// a 12px margin, is never enlarged, and is then trimmed by 3%. For a 400×300 cell and
        /// 500×200 bounds the factor is min(388/500, 288/200) = 0.776, then ×0.97 ≈ 0.753. The
        /// bounds are measured again and the roots are moved so the part is centred in cell
        /// (i%cols, i/cols). The pixel move is added to DX/DY as a fraction of the screen size.
        /// </summary>
        private void EmergencyPackHud(List<HudPart> order)
        {
            var parts=new List<HudPart>();foreach(HudPart p in order){Rect r;if((p.Nodes.Count>0||p.Id=="CircularEnergy")&&!p.Hidden&&PrecisePartBounds(p,out r))parts.Add(p);}if(parts.Count==0)return;
            Rect view=HudEditViewport();int cols=Mathf.CeilToInt(Mathf.Sqrt(parts.Count));int rows=Mathf.CeilToInt(parts.Count/(float)cols);float cw=view.width/cols,ch=view.height/rows;
            for(int i=0;i<parts.Count;i++){HudPart p=parts[i];Rect r;if(!PrecisePartBounds(p,out r))continue;p.Scale*=Mathf.Min(1f,Mathf.Min((cw-12f)/Mathf.Max(1f,r.width),(ch-12f)/Mathf.Max(1f,r.height)))*.97f;ReapplyPackedPart(p);if(!PrecisePartBounds(p,out r))continue;Vector2 t=new Vector2(view.x+(i%cols)*cw+(cw-r.width)*.5f,view.y+(i/cols)*ch+(ch-r.height)*.5f)-r.position;MoveHudRoots(p,t);p.DX+=t.x/Screen.width;p.DY+=t.y/Screen.height;}
            UpdateCircularEnergyArt();
        }
        /// <summary>
        /// Writes back every cached original alpha and empties the cache, so the next fade reads
        /// fresh originals.
        /// </summary>
        private static void RestoreHudTransparency(HudPart part){foreach(HudNode n in part.Nodes){foreach(var kv in n.TransparentAlphas){if(kv.Key!=null){kv.Key.alpha=kv.Value;kv.Key.MarkAsChanged();}}n.TransparentAlphas.Clear();}}
        /// <summary>
        /// For each shown part set to Faded, sets every sprite, texture and label under each node
        /// to 70% of its cached first-seen alpha. Caching means repeated calls keep 1.0 at 0.7
        /// rather than compounding to 0.49. In orientation 1, it skips the Score part's second node
        /// and the card tray's original backdrop sprite.
        /// </summary>
        private void ApplyHudTransparency()
        {
            foreach(HudPart p in _parts){if(p.Hidden||p.Visibility!=Vis.Faded)continue;
                foreach(HudNode n in p.Nodes){if(n.Target==null)continue;if(p.Id=="Score"&&p.Orientation==1&&p.Nodes.Count>1&&n==p.Nodes[1])continue;
                    foreach(UIWidget w in n.Target.GetComponentsInChildren<UIWidget>(true)){if(!(w is UISprite||w is UITexture||w is UILabel))continue;if(p.Id=="CardTrayGroup"&&p.Orientation==1&&w==_backdropOriginalSprite)continue;
                        if(!n.TransparentAlphas.ContainsKey(w))n.TransparentAlphas[w]=OriginalHudAlpha(w);w.alpha=n.TransparentAlphas[w]*.7f;w.MarkAsChanged();}
                }}
        }
        /// <summary>
        /// Finds the atlas that holds a sprite by name and caches it per name. A destroyed cached
        /// atlas compares equal to null in Unity and triggers a new search.
        /// Resources.FindObjectsOfTypeAll also finds inactive atlases. A failed lookup is not
        /// cached, so the next call searches again.
        /// </summary>
        private UIAtlas PictureAtlas(string name)
        {
            UIAtlas found;if(picturedAtlases.TryGetValue(name,out found)&&found!=null)return found;
            foreach(UIAtlas a in Resources.FindObjectsOfTypeAll<UIAtlas>()){if(a!=null&&a.texture!=null&&a.GetSprite(name)!=null){picturedAtlases[name]=a;return a;}}
            return null;
        }
        /// <summary>
        /// Draws one atlas sprite into a GUI rect. NGUI sprite y is measured from the top, while
        /// UVs start at the bottom, so v = 1-(y+height)/texHeight; y=100, height=50 on a 1024
        /// texture gives v ≈ 0.854. An alpha below 0.9 also dims the colour to 45%. GUI.color is
        /// put back before returning.
        /// </summary>
        private static bool AtlasPicture(UIAtlas atlas,string name,Rect target,float alpha=1f)
        {
            if(atlas==null||atlas.texture==null)return false;UISpriteData d=atlas.GetSprite(name);if(d==null)return false;Texture t=atlas.texture;Color old=GUI.color;
            float brightness=alpha<.9f?.45f:1f;GUI.color=new Color(brightness,brightness,brightness,alpha);GUI.DrawTextureWithTexCoords(target,t,new Rect((float)d.x/t.width,1f-(float)(d.y+d.height)/t.height,(float)d.width/t.width,(float)d.height/t.height),true);GUI.color=old;return true;
        }
        /// <summary>
        /// Builds and caches one 128×128 orange-on-clear glyph per kind, testing each pixel against
        /// shapes written in coordinates centred at (64,64). Any kind not matched falls into the
        /// final branch. HideAndDontSave keeps the texture out of the scene and out of unloading,
        /// and Apply(false,true) uploads it and drops the CPU copy.
        /// </summary>
        private Texture2D PicturedGlyph(int kind)
        {
            Texture2D found;if(extraGlyphs.TryGetValue(kind,out found))return found;Texture2D t=new Texture2D(128,128,TextureFormat.RGBA32,false){hideFlags=HideFlags.HideAndDontSave};t.filterMode=FilterMode.Bilinear;t.wrapMode=TextureWrapMode.Clamp;found=t;
            Color[] px=new Color[128*128];
            for(int y=0;y<128;y++)for(int x=0;x<128;x++){float fx=x-64,fy=y-64,dist=Mathf.Sqrt(fx*fx+fy*fy);bool ink=false;
                // In kinds 1 and 2, 2304 is 48², so the arc height reaches zero at |fx|=48, which
                // is the same bound that limits the stroke.
                if(kind==0){float ang=Mathf.Atan2(fy,fx)*Mathf.Rad2Deg;ink=dist>=34&&dist<=44&&(ang<20||ang>95);ink|=BoltInside(x,y,new[]{new Vector2(64,118),new Vector2(64,81),new Vector2(98,99)});}
                else if(kind==1||kind==2){float curve=25*(1-fx*fx/2304f);ink=Mathf.Abs(fx)<=48&&Mathf.Abs(Mathf.Abs(fy)-curve)<4;ink|=dist<10||Mathf.Abs(dist-17)<3;if(kind==2)ink|=Mathf.Abs(fy+fx)<5&&Mathf.Abs(fx)<49;}
                else if(kind==3){ink=(x>=35&&x<=93&&y>=22&&y<=87&&!(x>=42&&x<=86&&y>=29))||(y>=92&&y<=100&&x>=25&&x<=103)||(y>=102&&y<=109&&x>=48&&x<=80)||(y>=35&&y<=77&&(Mathf.Abs(x-54)<3||Mathf.Abs(x-74)<3));}
                else if(kind==4){ink=(x>=31&&x<=97&&y>=22&&y<=67)||(dist>=22&&dist<=30&&fy>=0);}
                else if(kind==5){ink=(Mathf.Abs(fx-fy)<6||Mathf.Abs(fx+fy)<6)&&Mathf.Abs(fx)<35&&Mathf.Abs(fy)<35;}
                else if(kind==6){ink=(Mathf.Abs(fy-fx*.8f+22)<6&&x>=24&&x<=53)||(Mathf.Abs(fy-fx*1.05f+43)<6&&x>=48&&x<=104);}
                else if(kind==7){ink=Mathf.Abs(fx)<42&&(Mathf.Abs(fy-28)<5||Mathf.Abs(fy)<5||Mathf.Abs(fy+28)<5);}
                else{ink=Mathf.Abs(fx)<6&&Mathf.Abs(fy)<40;ink|=BoltInside(x,y,new[]{new Vector2(30,65),new Vector2(98,65),new Vector2(64,102)});}
                // The index y*128+x is row-major, matching the layout SetPixels expects.
                px[y*128+x]=ink?new Color(1f,.68f,.12f,1f):Color.clear;}
            t.SetPixels(px);t.Apply(false,true);extraGlyphs[kind]=t;return t;
        }
        private void DrawPicturedToolbar()
        {
            DrawConceptToolbar();
        }

        /// <summary>
        /// Always turns auto camera on, sets the lock, mirrors both flags into config and then
        /// reapplies control states.
        /// </summary>
        private void SetPicturedCamera(bool locked)
        {
            autoCamera=true;
            lockedCamera=locked;
            autoCameraConfig.Value=true;
            lockedCameraConfig.Value=locked;
            ApplyControlStates();
        }

        /// <summary>
        /// Walks from this transform up through every ancestor. Any name containing tooltip, glow,
        /// effect or flash, in any letter case, excludes the whole branch.
        /// </summary>
        private static bool PreviewBranchAllowed(Transform transform)
        {
            for(Transform t=transform;t!=null;t=t.parent)
            {
                string name=t.name.ToLowerInvariant();
                if(name.Contains("tooltip")||name.Contains("glow")||name.Contains("effect")||name.Contains("flash"))return false;
            }
            return true;
        }

        /// <summary>
        /// Native-preview and hidden parts only report whether native bounds exist. Otherwise only
        /// the Emotes part draws, and only while the editor is open and previewLate is set, by
        /// copying the chat button's sprite to the button's screen rect. A Faded part uses 0.7
        /// alpha, which AtlasPicture also dims.
        /// </summary>
        private bool DrawDormantPreview(HudPart part)
        {
            if(IsNativePreviewPart(part)||part.Hidden){Rect frame;return TryNativePreviewBounds(part,out frame);}if(!_open||!previewLate||part.Id!="Emotes")return false;
            SingleModeGame game=MainSystem.ui!=null?MainSystem.ui.current as SingleModeGame:null;UISprite button=game!=null&&game.emotionController!=null?game.emotionController.ChatBtnImage:null;Rect target;
            if(button!=null&&WidgetRect(button,out target))return AtlasPicture(button.atlas,button.spriteName,target,part.Hidden?.32f:part.Visibility==Vis.Faded?.7f:1f);
            return false;
        }

        /// <summary>
        /// Creates the seven tray children from index-aligned key and label arrays, each with its
        /// own config section CardTray.Child.&lt;key&gt;. Loaded values are clamped to offsets of
        /// -1..1 and scales of 0.3..3, but the clamped values are not written back to config.
        /// </summary>
        private void InitializeTrayChildren()
        {
            string[] keys=new[]{"Next","Card1","Card2","Card3","Ability","Energy","Backdrop"};
            string[] labels=new[]{"Upcoming","Slot 1","Slot 2","Slot 3","Active ability","Energy","Gray backing"};
            for(int i=0;i<keys.Length;i++)
            {
                TrayChild c=new TrayChild();c.Key=keys[i];c.Label=labels[i];string n="CardTray.Child."+keys[i];
                c.UnlockSetting=Config.Bind(n,"Unlocked",false,"Move this item separately from the Card Tray parent.");
                c.HideSetting=Config.Bind(n,"Hidden",false,"Hide only this component and its click areas.");
                c.DetachSetting=Config.Bind(n,"Detached",false,"Detach gray backing from automatic Smart Vertical placement.");
                c.XSetting=Config.Bind(n,"OffsetX",0f,"Additional screen-width-normalized X offset from the parent layout.");
                c.YSetting=Config.Bind(n,"OffsetY",0f,"Additional screen-height-normalized Y offset from the parent layout.");
                c.ScaleXSetting=Config.Bind(n,"ScaleX",1f,"Independent X scale relative to original child.");
                c.ScaleYSetting=Config.Bind(n,"ScaleY",1f,"Independent Y scale relative to original child.");
                c.Unlocked=c.UnlockSetting.Value;c.Hidden=c.HideSetting.Value;c.Detached=c.DetachSetting.Value;c.X=Mathf.Clamp(c.XSetting.Value,-1f,1f);c.Y=Mathf.Clamp(c.YSetting.Value,-1f,1f);c.ScaleX=Mathf.Clamp(c.ScaleXSetting.Value,.3f,3f);c.ScaleY=Mathf.Clamp(c.ScaleYSetting.Value,.3f,3f);SyncTrayInputs(c);_trayChildren.Add(c);
            }
            // Carries the separate loose-ability settings over to the Ability child, but only
            // while that child is still locked. The single loose scale fills both axes. This needs
            // the loose values, which Awake loads first.
            var ability=Tray("Ability");if(ability!=null&&_looseAbility&&!ability.Unlocked){ability.Unlocked=true;ability.X=_looseAbilityX;ability.Y=_looseAbilityY;ability.ScaleX=_looseAbilityScale;ability.ScaleY=_looseAbilityScale;SyncTrayInputs(ability);}
        }

        /// <summary>
        /// Linear search that returns the first child with a matching key, or null.
        /// </summary>
        private TrayChild Tray(string key)
        {
            foreach(TrayChild c in _trayChildren)if(c.Key==key)return c;return null;
        }

        /// <summary>
        /// Refreshes the editor text fields from the normalized values: offsets in pixels and
        /// scales in percent. X = 0.05 at width 1920 gives "96", and ScaleX = 1.25 gives "125".
        /// Call this after any change to X, Y or the scales, or the fields go stale.
        /// </summary>
        private static void SyncTrayInputs(TrayChild c)
        {
            c.TypedX=Mathf.RoundToInt(c.X*Screen.width).ToString();
            c.TypedY=Mathf.RoundToInt(c.Y*Screen.height).ToString();
            c.TypedSX=Mathf.RoundToInt(c.ScaleX*100).ToString();
            c.TypedSY=Mathf.RoundToInt(c.ScaleY*100).ToString();
        }

        /// <summary>
        /// Copies the in-memory child state into config entries; it does not call Config.Save
        /// itself.
        /// </summary>
        private void SaveTraySettings()
        {
            foreach(TrayChild c in _trayChildren)
            {
                c.UnlockSetting.Value=c.Unlocked;c.HideSetting.Value=c.Hidden;c.DetachSetting.Value=c.Detached;
                c.XSetting.Value=c.X;c.YSetting.Value=c.Y;c.ScaleXSetting.Value=c.ScaleX;c.ScaleYSetting.Value=c.ScaleY;
            }
        }

        /// <summary>
        /// Returns a child to the same defaults its config bindings use.
        /// </summary>
        private static void ResetTrayChild(TrayChild c){c.Unlocked=false;c.Hidden=false;c.Detached=false;c.X=0;c.Y=0;c.ScaleX=1;c.ScaleY=1;SyncTrayInputs(c);}

        /// <summary>
        /// Order matters: Config must exist before any Bind, and the loose-ability values must load
        /// before InitializeTrayChildren. An exception logs an error and leaves every later field
        /// unset.
        /// </summary>
        private void Awake()
        {
            Config = new HudConfig();
            InitCircularEnergy();
            InitControlSettings();
            try
            {
                _liveEnabledConfig = Config.Bind("General", "EnableLiveChanges", true, "Can be set to false to restore bound HUD transforms to their originals.");
                _liveEnabled = _liveEnabledConfig.Value;
                // Reuses an existing follower component so repeated setup does not add duplicates.
                HudLayoutLateFollower follower = base.gameObject.GetComponent<HudLayoutLateFollower>();
                if (follower == null) follower = base.gameObject.AddComponent<HudLayoutLateFollower>();
                follower.Hud = this;
                TimerGlowLateFollower timerGlow = base.gameObject.GetComponent<TimerGlowLateFollower>();
                if (timerGlow == null) timerGlow = base.gameObject.AddComponent<TimerGlowLateFollower>();
                timerGlow.Hud = this;
                _imagePath = Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "ReferenceBattle.png");
                _looseAbilitySetting = Config.Bind("CardTrayGroup", "AbilityDetached_v066", false, "Detach the active skill button from the shared card tray for independent positioning.");
                _looseAbilityXSetting = Config.Bind("CardTrayGroup", "AbilityLooseOffsetX_v066", -.88f, "Loose active ability displacement relative to its original NGUI position, fraction of screen width.");
                _looseAbilityYSetting = Config.Bind("CardTrayGroup", "AbilityLooseOffsetY_v066", -.02f, "Loose active ability displacement relative to original NGUI position, fraction of screen height.");
                _looseAbilityScaleSetting = Config.Bind("CardTrayGroup", "AbilityLooseScale_v066", 1f, "Independent active ability scale.");
                _looseAbility=_looseAbilitySetting.Value;
                _looseAbilityX=Mathf.Clamp(_looseAbilityXSetting.Value,-1f,1f);
                _looseAbilityY=Mathf.Clamp(_looseAbilityYSetting.Value,-1f,1f);
                // The loose-ability scale is clamped to 0.5..2 here, which is narrower than the
                // 0.3..3 allowed for tray children.
                _looseAbilityScale=Mathf.Clamp(_looseAbilityScaleSetting.Value,.5f,2f);
                InitializeTrayChildren();
                _energyHorizontalLockSetting=Config.Bind("CardTray.Child.Energy","LockScreenHorizontal",false,"When enabled, keep the energy meter parallel to the screen. Off preserves existing horizontal and Smart Vertical orientations.");
                _energyHorizontalLock=_energyHorizontalLockSetting.Value;
                _minimapAngleSetting=Config.Bind("Minimap","AdditionalRotationDegrees_v066",MinimapNeutralAngleDeg,"Fine trim after Horizontal or Vertical orientation. Positive turns counterclockwise in NGUI.");
                _minimapAngleNeutralMigrated=Config.Bind("Minimap","AngleNeutral217Migrated_v073",false,"True after translating old +21.7 degree fine trims to new zero.");
                // Runs once: subtracts the neutral angle from the stored trim, so a trim equal to
                // the old neutral becomes zero, then sets the flag and saves.
                if(!_minimapAngleNeutralMigrated.Value){_minimapAngleSetting.Value=Mathf.Clamp(_minimapAngleSetting.Value-MinimapNeutralAngleDeg,-180f,180f);_minimapAngleNeutralMigrated.Value=true;Config.Save();}
                _minimapAngleTrim=Mathf.Clamp(_minimapAngleSetting.Value,-180f,180f);
                _typedMinimapAngle=_minimapAngleTrim.ToString("0.0",CultureInfo.InvariantCulture);
                _cardVerticalSpacingSetting=Config.Bind("CardTrayGroup","SmartVerticalRowSpacing_v066",1.08f,"Relative gap between vertical cards, 0.75 to 1.25.");
                _scoreVerticalSpacingSetting=Config.Bind("Score","SmartVerticalRowSpacing_v066",1f,"Relative gap between turret icons, 0.75 to 1.25.");
                ConfigEntry<bool> spacingDefaultMigrated=Config.Bind("CardTrayGroup","SmartVertical108DefaultMigrated_v076",false,"Factory vertical card spacing is now 108%; custom spacing is retained.");
                // Runs once: only a spacing still at the old 1.0 default, within 0.0001, is
                // changed to 1.08, and custom values are kept.
                if(!spacingDefaultMigrated.Value){if(Mathf.Abs(_cardVerticalSpacingSetting.Value-1f)<.0001f)_cardVerticalSpacingSetting.Value=1.08f;spacingDefaultMigrated.Value=true;}
                _cardVerticalSpacing=Mathf.Clamp(_cardVerticalSpacingSetting.Value,.75f,1.25f);
                _scoreVerticalSpacing=Mathf.Clamp(_scoreVerticalSpacingSetting.Value,.75f,1.25f);
                AddPart("Minimap", "Minimap", new Rect(0f, 23f, 466f, 334f));
                AddPart("MinimapZoom", "Minimap zoom button", new Rect(13f, 40f, 103f, 103f));
                AddPart("Score", "Scoreboard + death timers", new Rect(788f, 16f, 470f, 97f));
                AddPart("Command", "Fixed / free camera button", new Rect(9f, 508f, 127f, 130f));
                AddPart("Emotes", "Emote button", new Rect(135f, 1030f, 108f, 112f));
                AddPart("Stop", "Stop button", new Rect(1010f, 1000f, 126f, 126f));
                AddPart("QuickCommand", "Player names / leader info", new Rect(8f, 1031f, 111f, 116f));
                AddPart("LeaderPortrait", "Passive display", new Rect(1934f, 761f, 109f, 112f));
                AddPart("CardTrayGroup", "Card tray (cards + energy + active)", new Rect(1157f, 889f, 884f, 257f));
                AddPart("EnergyBoost", "Double energy (2x)", new Rect(1828f, 775f, 105f, 112f));
                AddPart("CircularEnergy", "Circular energy meter", new Rect(0f, 0f, 104f, 104f));
                _learnedNameButtonPath=Config.Bind("QuickCommand","CapturedNameButtonPath_v054","","NGUI path captured by clicking the actual Display Names button once in battle.");
                _learnedNamePath=_learnedNameButtonPath.Value ?? "";
                _zoomMigrated=Config.Bind("General","MinimapZoomMigrated_v053",false,"Copies the previous minimap offset/scale to its separate zoom button once.");
                // Runs once: copies the minimap's offset, scale and hidden flag into both the zoom
                // part's live fields and its config entries.
                if(!_zoomMigrated.Value){HudPart map=FindPart("Minimap"),zoom=FindPart("MinimapZoom");if(map!=null&&zoom!=null){zoom.DX=map.DX;zoom.DY=map.DY;zoom.Scale=map.Scale;zoom.Hidden=map.Hidden;zoom.OffsetX.Value=zoom.DX;zoom.OffsetY.Value=zoom.DY;zoom.Zoom.Value=zoom.Scale;zoom.HiddenSetting.Value=zoom.Hidden;}_zoomMigrated.Value=true;Config.Save();}
                _presetDirectory = Path.Combine(Path.Combine(Paths.ConfigPath, "GalacticHUD"), "Presets");
                RefreshPresets();
                _lastWidth = Screen.width;
                _lastHeight = Screen.height;
                _typedLooseX=Mathf.RoundToInt(_looseAbilityX*Screen.width).ToString();
                _typedLooseY=Mathf.RoundToInt(_looseAbilityY*Screen.height).ToString();
                _typedLooseSize=Mathf.RoundToInt(_looseAbilityScale*100).ToString();
                // A part counts as calibrated only when its stored calibration width and height
                // equal the current screen size exactly.
                foreach(HudPart p in _parts) p.HasCalibration=p.CalWidthSetting.Value==Screen.width&&p.CalHeightSetting.Value==Screen.height;
                Logger.LogInfo("Galactic HUD v0.7.7. F11 opens protected translucent image editor; current Unity resolution " + _lastWidth + "x" + _lastHeight + ". Galactic Display is NOT required.");
            }
            catch (Exception ex)
            {
                Logger.LogError("Initialization failed: " + ex);
            }
        }
    }
}
