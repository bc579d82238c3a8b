/*
 * Draws the battle-preview panel of the HUD editor. A reference screenshot is stretched over the
 * viewport, and every HUD part that was moved, rescaled, recalibrated or has live geometry is
 * masked and repainted. Part and tray-child rectangles come from live NGUI widget bounds when they
 * can be measured, converted from game screen pixels into the viewport by the ratio viewport size
 * / Screen size; otherwise they come from planned centers or reference-crop coordinates.
 * DrawPreview is the entry point and runs inside IMGUI (GUI.BeginGroup, GUI.matrix). It reads
 * shared editor state such as _parts, _selected, _trayChildren, _trayQuickTab and _looseAbility.
 */
using System; using System.Collections.Generic; using UnityEngine;
namespace GalacticHUD {
public sealed partial class GalacticHUDPlugin : MonoBehaviour {
    /// <summary>
    /// Measures a tray child's live on-screen rectangle and rescales it into the given preview
    /// rect, for example x=1000 on a 1920-wide game screen becomes 500 in a 960-wide preview.
    /// Returns false and an empty rect when the part has fewer than two nodes, the target is
    /// inactive, or no usable bounds are found.
    /// </summary>
    bool TryTrayLiveRect(HudPart p, TrayChild c, Rect screen, out Rect result){
        result=new Rect(); if(p==null || p.Nodes.Count<2) return false;
        // The backdrop is measured from _backdropVisualSprite when it exists, not from the tray
        // target.
        Transform part=c.Key=="Backdrop"&&_backdropVisualSprite!=null?_backdropVisualSprite.transform:TrayTarget(p,c); if(part==null || !part.gameObject.activeInHierarchy) return false;
        // In vertical orientation the ability is measured as a whole through FullAbilityBounds
        // before any inner sprite is tried.
        if(c.Key=="Ability"&&p.Orientation==1&&FullAbilityBounds(part,out result)) return true;
        // Each known key is narrowed to one named inner sprite so that the frame of the painted
        // art is measured; ChildDeep may yield null, which only the Ability key recovers from
        // below.
        Transform measured=part; if(c.Key=="Energy") measured=ChildDeep(part,"FrontSlider (Sprite)"); else if(c.Key=="Ability") measured=ChildDeep(part,"SkillIcon_Default (Sprite)"); else if(c.Key=="Next") measured=ChildDeep(part,"Face (Sprite)"); else if(c.Key=="Card1"||c.Key=="Card2"||c.Key=="Card3") measured=ChildDeep(part,"BackFrame (Sprite)");
        if(c.Key=="Ability"){
            // When the named skill icon is missing or inactive, the first active sprite that
            // passes the name and size filters is used instead.
            bool needsFallback=measured==null || !measured.gameObject.activeInHierarchy;
            if(needsFallback){
                measured=null;
                foreach(var s in part.GetComponentsInChildren<UISprite>(true)){
                    if(s==null||!s.isActiveAndEnabled) continue;
                    string n=s.name.ToLowerInvariant();
                    if(n.Contains("effect")||n.Contains("cooldown")||n.Contains("bg")||n.Contains("glow")) continue;
                    Camera widgetCamera=GetWidgetCamera(s);
                    Rect bounds;
                    if(widgetCamera==null||!TryGetLegacyBounds(s,widgetCamera,out bounds)) continue;
                    // Keeps icon-sized sprites only: at 1920x1080 the bounds must be at least
                    // 16x16 and below 384 wide and 270 high.
                    if(bounds.width<16f||bounds.height<16f||bounds.width>=Screen.width*.2f||bounds.height>=Screen.height*.25f) continue;
                    measured=s.transform;break;
                }
            }
        }
        if(measured==null) return false;
        Rect r=new Rect(), cropped;
        UIWidget widget=measured.GetComponent<UIWidget>();
        Camera cam=widget!=null?GetWidgetCamera(widget):null;
        // The painted (cropped) widget rect is preferred; SmartBounds is the fallback only when no
        // widget or camera is available or painting fails.
        if(widget!=null&&cam!=null&&widget.isActiveAndEnabled&&PaintedWidgetRect(widget,cam,out cropped)){
            r=new Rect(cropped.xMin,cropped.yMin,cropped.width,cropped.height);
        }
        else if(!SmartBounds(measured,out r)) return false;
        // Rejects degenerate or near-full-screen bounds, which would not describe a single tray
        // element.
        if(r.width<5f||r.height<5f||r.width>Screen.width*.85f||r.height>Screen.height*.95f) return false;
        result=new Rect(r.x/Screen.width*screen.width,r.y/Screen.height*screen.height,r.width/Screen.width*screen.width,r.height/Screen.height*screen.height);
        return true;
    }
    /// <summary>
    /// Returns the preview rect of a tray child, falling back to computed geometry when no live
    /// rect is measurable. Vertical trays use a planned center, and horizontal trays use the
    /// reference crop shifted by target minus source. Unlocked children then get their own offset
    /// and scale.
    /// </summary>
    Rect TrayChildPreviewRect(HudPart p,TrayChild c,Rect screen){
        // Prefer the child's actual NGUI widget/sprite bounds.
        Rect t;
        if(TryTrayLiveRect(p,c,screen,out t)) return t;
        Rect target=LocalTargetRect(p,screen), src=LocalSourceRect(p,screen), cr=TrayReferenceCrop(c.Key);
        Rect full;
        if(p.Orientation==1){
            Vector2 center=TrayPlannedCenter(p,c.Key);
            // The planned center and correction are fractions of the preview size, so they scale
            // with the viewport.
            float cx=(center.x+p.SmartPreviewCorrectionX)*screen.width, cy=(center.y+p.SmartPreviewCorrectionY)*screen.height;
            // Reference-crop size is converted from reference pixels (RefWidth x RefHeight) to
            // viewport pixels and multiplied by the part scale.
            float fw=(cr.width/RefWidth)*screen.width*p.Scale, fh=(cr.height/RefHeight)*screen.height*p.Scale;
            // Energy uses fixed fractions, with its width taken from viewport height and its
            // height from viewport width.
            if(c.Key=="Energy"){ fw=.029539531f*screen.height*p.Scale; fh=.3173828f*screen.width*p.Scale; }
            // Backdrop height grows with _cardVerticalSpacing and is capped at 96% of the viewport
            // height before the part scale is applied.
            if(c.Key=="Backdrop"){ fw=.1046875f*screen.width*p.Scale; fh=Mathf.Min(screen.height*.96f,(.605f*_cardVerticalSpacing+.14930555f)*screen.height)*p.Scale; }
            full=new Rect(cx-fw*.5f,cy-fh*.5f,fw,fh);
        }
        else full=new Rect((cr.x/RefWidth)*screen.width+target.x-src.x,(cr.y/RefHeight)*screen.height+target.y-src.y,(cr.width/RefWidth)*screen.width*p.Scale,(cr.height/RefHeight)*screen.height*p.Scale);
        // A loose ability in horizontal orientation ignores the tray geometry entirely, including
        // the unlocked offset below.
        if(c.Key=="Ability"&&_looseAbility&&p.Orientation==0) return LooseAbilityPreviewRect(screen);
        // Unlocked children are offset by fractions of the viewport and scaled about their center:
        // a 100x40 rect centered at (50,20) with ScaleX 1.5 becomes 150 wide starting at x=-25.
        if(c.Unlocked){
            full.x+=c.X*screen.width; full.y+=c.Y*screen.height;
            float w=full.width*c.ScaleX,h=full.height*c.ScaleY;
            full=new Rect(full.center.x-w*.5f,full.center.y-h*.5f,w,h);
        }
        return full;
    }
    /// <summary>
    /// Outlines only children that are unlocked, hidden or selected: hidden in red, selected in
    /// thicker amber with a name and lock-state label, others in faint blue.
    /// </summary>
    void DrawTrayChildHandles(HudPart p,Rect background){
        if(p.Hidden) return;
        for(int i=0;i<_trayChildren.Count;i++){
            TrayChild c=_trayChildren[i]; if(!c.Unlocked && !c.Hidden && i!=_selectedTrayChild) continue;
            Rect r=TrayChildPreviewRect(p,c,background); if(r.width<2||r.height<2)continue;
            Color col=c.Hidden?new Color(.98f,.35f,.35f,.9f):i==_selectedTrayChild?new Color(.96f,.75f,.24f,1):new Color(.64f,.81f,.94f,.65f);
            Outline(r,col,i==_selectedTrayChild?2f:1f);
            // The label is clamped horizontally into the viewport and kept at y≥25 so it stays
            // below the 23-pixel status bar.
            if(i==_selectedTrayChild) StableHudLabel(new Rect(Mathf.Clamp(r.x,2,background.width-100),Mathf.Max(25,r.y-19),120,19),c.Label+(c.Unlocked?" [FREE]":" [LOCK]"));
        }
    }
    void DrawTrayChildrenOnlyPreview(HudPart p,Rect viewport){
        // The backdrop is filled before the loop so the other children paint over it.
        var backdrop=Tray("Backdrop"); if(backdrop!=null&&!backdrop.Hidden) Fill(TrayChildPreviewRect(p,backdrop,viewport),new Color(.22f,.24f,.28f,.59f));
        foreach(var c in _trayChildren){
            if(c.Hidden||c.Key=="Backdrop") continue;
            Rect r=TrayChildPreviewRect(p,c,viewport); if(r.width<2||r.height<2) continue;
            Fill(r,new Color(.025f,.036f,.053f,.95f));
            CropTo(TrayReferenceCrop(c.Key),r);
            Outline(r,new Color(.72f,.62f,.29f,.85f),1f);
        }
    }
    /// <summary>
    /// Paints the horizontal tray from measured widget rects. The backplate is drawn only when its
    /// live rect exists; the order of keys sets the paint order, so Ability ends up on top.
    /// </summary>
    void DrawMeasuredHorizontalCardPreview(HudPart p,Rect background){
        var backdropChild=Tray("Backdrop");
        Rect liveBackplate;
        if(backdropChild!=null && !backdropChild.Hidden && TryTrayLiveRect(p,backdropChild,background,out liveBackplate))
            Fill(liveBackplate,new Color(.16f,.17f,.20f,.66f));
        string[] keys={"Energy","Next","Card1","Card2","Card3","Ability"};
        foreach(string key in keys){
            var child=Tray(key);
            if(child==null||child.Hidden)continue;
            // Paint from measured NGUI widget bounds, not source-PNG file order.
            Rect r;
            // A child without live bounds falls back to its computed preview rect so it still
            // appears.
            if(!TryTrayLiveRect(p,child,background,out r)) r=TrayChildPreviewRect(p,child,background);
            if(r.width<2||r.height<2)continue;
            CropTo(TrayReferenceCrop(key),r);
        }
    }
    void DrawSmartCardPreview(HudPart p, Rect background){
        // The backdrop area is filled when the backdrop is not hidden; when no backdrop child
        // exists the part's target rect is filled instead.
        Rect t=LocalTargetRect(p,background); var backdrop=Tray("Backdrop"); if(backdrop==null || !backdrop.Hidden) Fill(backdrop!=null ? TrayChildPreviewRect(p,backdrop,background):t,new Color(.22f,.24f,.28f,.59f));
        string[] cre={"Next","Card1","Card2","Card3","Ability"};
        for(int j=0;j<cre.Length;j++){
            var child=Tray(cre[j]); if(child==null||child.Hidden)continue;
            Rect cr=TrayChildPreviewRect(p,child,background);
            Fill(cr,new Color(.025f,.036f,.053f,1)); CropTo(TrayReferenceCrop(child.Key),cr); Outline(cr,new Color(.72f,.62f,.29f,.88f),1);
        }
        // Labels the Next card just above its preview rect, clamped to y≥0.
        StableHudLabel(new Rect(TrayChildPreviewRect(p,Tray("Next"),background).x,Mathf.Max(0,TrayChildPreviewRect(p,Tray("Next"),background).y-18),Mathf.Max(30,t.width*.6f),18),"Next");
        var energy=Tray("Energy"); if(energy!=null&&energy.Hidden)return;
        // Energy is drawn as a synthetic ten-segment bar with eight lit segments and an "8" label,
        // not as a reference crop.
        Rect er=TrayChildPreviewRect(p,energy,background); float bx=er.x,bw=er.width,by=er.y,bh=er.height;
        Fill(new Rect(bx-2,by-2,bw+4,bh+4),new Color(.08f,.09f,.10f,.92f));
        // Segment 0 sits at the bottom: with bh=100, i=0 lands at by+90 and i=9 at by; segments
        // 0–7 are lit.
        for(int i=0;i<10;i++){ float y=by+(9-i)*bh/10f; Fill(new Rect(bx,y,bw,Mathf.Max(2,bh/10-1)),i<8?new Color(.91f,.72f,.1f,.98f):new Color(.23f,.20f,.10f,.85f)); }
        StableHudLabel(new Rect(bx-4,by-Mathf.Max(15,24*background.height/RefHeight),bw+14,20),"8");
    }
    /// <summary>
    /// Picks the largest-area visible sprite under root, skipping effect, flash, glow and shadow
    /// sprites and anything smaller than 5 px or beyond 19%/25% of the screen. The strict
    /// comparison keeps the first sprite on equal areas.
    /// </summary>
    static bool ScoreSpriteBounds(Transform root,out Rect r){
        r=new Rect(); if(root==null||!root.gameObject.activeInHierarchy)return false;
        float best=0;
        foreach(UISprite sprite in root.GetComponentsInChildren<UISprite>(true)){
            if(sprite==null||!sprite.isActiveAndEnabled||!sprite.gameObject.activeInHierarchy||sprite.alpha<=.01f)continue;
            string n=sprite.name.ToLowerInvariant();
            if(n.Contains("effect")||n.Contains("flash")||n.Contains("glow")||n.Contains("shadow"))continue;
            Camera cam=GetWidgetCamera(sprite); Rect b;
            if(cam==null||!TryGetLegacyBounds(sprite,cam,out b))continue;
            if(b.width<5||b.height<5||b.width>Screen.width*.19f||b.height>Screen.height*.25f)continue;
            float area=b.width*b.height; if(area<=best)continue;
            best=area;r=b;
        }
        return best>0;
    }
    static bool TryScorePreviewRect(Transform root,Rect viewport,out Rect result){
        result=new Rect(); Rect b; if(root==null||!ScoreSpriteBounds(root,out b))return false;
        result=new Rect(b.x/Screen.width*viewport.width,b.y/Screen.height*viewport.height,b.width/Screen.width*viewport.width,b.height/Screen.height*viewport.height);
        // Succeeds only for a rect at least 2 px each way that overlaps the viewport at least
        // partly.
        return result.width>=2&&result.height>=2&&result.xMax>=0&&result.yMax>=0&&result.xMin<=viewport.width&&result.yMin<=viewport.height;
    }
    /// <summary>
    /// Rebuilds the score bar from live NGUI geometry: turrets of each team group, each side's
    /// shield generator and the score widget on node 2. Each element that is found is painted with
    /// a fixed reference crop, and the painted counter drives the waiting message.
    /// </summary>
    void DrawSmartScorePreview(HudPart p,Rect background){
        // Use the parent and child targets directly.
        Transform parent=p.Nodes.Count>0?p.Nodes[0].Target:null;
        Transform left=parent!=null?ChildDeep(parent,"LeftTeamGroup"):null;
        Transform right=parent!=null?ChildDeep(parent,"RightTeamGroup"):null;
        System.Collections.Generic.List<Transform> ownTurrets=SmartTurretChildren(left);
        System.Collections.Generic.List<Transform> enemyTurrets=SmartTurretChildren(right);
        Rect r; int painted=0;
        // Turret crops step 44 reference pixels per index, so own turret 2 uses the crop starting
        // at x=1224; enemy turrets start at 798.
        for(int i=0;i<ownTurrets.Count;i++) if(TryScorePreviewRect(ownTurrets[i],background,out r)){ CropTo(new Rect(1136+i*44,33,42,45),r); painted++; }
        for(int i=0;i<enemyTurrets.Count;i++) if(TryScorePreviewRect(enemyTurrets[i],background,out r)){ CropTo(new Rect(798+i*44,33,42,45),r); painted++; }
        Transform ownS=FindShieldGenerator(left), enS=FindShieldGenerator(right);
        if(TryScorePreviewRect(ownS,background,out r)){ CropTo(new Rect(1081,24,38,52),r); painted++; }
        if(TryScorePreviewRect(enS,background,out r)){ CropTo(new Rect(956,24,38,52),r); painted++; }
        var scoreChild=p.Nodes.Count>2?p.Nodes[2].Target:null;
        var label=scoreChild!=null?scoreChild.GetComponent<UILabel>():null;
        var widget=scoreChild!=null?scoreChild.GetComponent<UIWidget>():null;
        Camera cam=widget!=null?GetWidgetCamera(widget):null;
        Rect b;
        // The score widget's box is darkened and its current label text drawn over it.
        if(cam!=null&&TryGetLegacyBounds(widget,cam,out b)){
            var sr=new Rect(b.x/Screen.width*background.width,b.y/Screen.height*background.height,b.width/Screen.width*background.width,b.height/Screen.height*background.height);
            Fill(sr,new Color(.05f,.06f,.08f,.94f));
            if(label!=null&&!String.IsNullOrEmpty(label.text)) StableHudLabel(sr,label.text);
            painted++;
        }
        if(painted==0){
            Rect t=LocalTargetRect(p,background);
            StableHudLabel(new Rect(t.x,t.y,Mathf.Max(90,t.width),38),"SCORE: waiting for live NGUI sprites");
        }
    }
    /// <summary>
    /// Live minimap footprint for the "Minimap" part only; it needs live bounds and an active first
    /// node.
    /// </summary>
    bool TryLiveMinimapPreviewRect(HudPart p,Rect viewport,out Rect result){
        result=new Rect();
        if(p==null||p.Id!="Minimap"||p.Hidden||!p.HasLiveBounds||p.Nodes.Count==0||p.Nodes[0].Target==null||!p.Nodes[0].Target.gameObject.activeInHierarchy) return false;
        Rect live=p.LiveBounds;
        // Rejects footprints under 20 px or over 80% of the screen, and NaN or infinite bounds.
        if(live.width<20||live.height<20||live.width>Screen.width*.8f||live.height>Screen.height*.8f||float.IsNaN(live.x)||float.IsNaN(live.y)||float.IsNaN(live.width)||float.IsNaN(live.height)||float.IsInfinity(live.x)||float.IsInfinity(live.y))
            return false;
        result=new Rect(live.x/Screen.width*viewport.width,live.y/Screen.height*viewport.height,live.width/Screen.width*viewport.width,live.height/Screen.height*viewport.height);
        return true;
    }
    void DrawMinimapReferenceCrops(Rect mapRect){
        // Reference crops are source texture coordinates inside ReferenceBattle.
        // Map them into the current live footprint, so stage/practice locations are followed.
        var source=new Rect(0,23,466,334);
        // The two crops (top strip and lower block) are placed relative to the 466x334 source
        // rect. With a 233x167 map rect at the origin, the first crop lands at (60,0,173,60.5).
        Rect[] crops=new[]{new Rect(120,23,346,121),new Rect(0,144,466,213)};
        foreach(var c in crops){
            Rect dst=new Rect(mapRect.x+(c.x-source.x)/source.width*mapRect.width,mapRect.y+(c.y-source.y)/source.height*mapRect.height,c.width/source.width*mapRect.width,c.height/source.height*mapRect.height);
            CropTo(c,dst);
        }
    }
    void DrawMeasuredMapPreview(HudPart p,Rect viewport){
        Rect footprint;
        if(!TryLiveMinimapPreviewRect(p,viewport,out footprint)){
            Rect nominal=LocalSourceRect(p,viewport);
            Fill(nominal,new Color(.015f,.045f,.065f,.86f));StableHudLabel(new Rect(nominal.x+4,nominal.y+5,Mathf.Max(60,nominal.width-8),42),"MINIMAP: waiting for live NGUI bounds");
            return;
        }
        // Unrotated maps use the footprint directly.
        if(p.Orientation==0){ DrawMinimapReferenceCrops(footprint); return; }
        const float RatioInitialW=466f/334f;
        float angle=-EffectiveMapAngle(p.Orientation,_minimapAngleTrim);
        float radians=angle*Mathf.Deg2Rad,c=Mathf.Abs(Mathf.Cos(radians)),s=Mathf.Abs(Mathf.Sin(radians));
        // Solves for the unrotated map size whose rotated bounding box equals the footprint: width
        // = w·c + h·s and height = w·s + h·c, with determinant c²−s². At 90° this gives w=height
        // and h=width.
        float ratio=RatioInitialW,width=footprint.width,height=footprint.height,w=0,h=0,det=c*c-s*s;
        // Near 45° the determinant approaches zero, so the solve is skipped when |det| ≤ 0.12.
        if(Mathf.Abs(det)>.12f){
            float ws=(width*c-height*s)/det,hs=(height*c-width*s)/det;
            // The solved size is accepted only when its aspect stays within 0.65–1.6 times the
            // source aspect of 466/334.
            if(ws>1 && hs>1 && ws/hs>ratio*.65f && ws/hs<ratio*1.6f){w=ws;h=hs;}
        }
        // Otherwise it uses the largest rect with the source aspect whose rotated bounds fit
        // inside the footprint.
        if(w<1||h<1){ h=Mathf.Min(width/(ratio*c+s),height/(ratio*s+c));w=h*ratio; }
        Rect rotated=new Rect(footprint.center.x-w*.5f,footprint.center.y-h*.5f,w,h);
        // GUI.matrix is restored in finally so the rotation cannot leak into later IMGUI drawing
        // if cropping throws.
        Matrix4x4 saved=GUI.matrix;
        try{GUIUtility.RotateAroundPivot(angle,footprint.center);DrawMinimapReferenceCrops(rotated);}
        finally{GUI.matrix=saved;}
    }
    Rect LooseAbilityPreviewRect(Rect view){
        // Prefer the live skill-icon footprint, then a fixed base rectangle
        // moved and scaled by the loose ability settings.
        HudPart tray=FindPart("CardTrayGroup");
        TrayChild ability=Tray("Ability");
        Rect live;
        if(tray!=null&&ability!=null&&TryTrayLiveRect(tray,ability,view,out live)) return live;
        // The fixed base rect is expressed in viewport fractions, so it scales with the preview.
        Rect liveBase=new Rect(.88720703f*view.width,.80886185f*view.height,.099609375f*view.width,.18245004f*view.height);
        TrayChild child=Tray("Ability");
        // An unlocked Ability child uses its own per-axis scale; otherwise both axes use
        // _looseAbilityScale.
        float scaleX=child!=null&&child.Unlocked ? child.ScaleX : _looseAbilityScale;
        float scaleY=child!=null&&child.Unlocked ? child.ScaleY : _looseAbilityScale;
        float w=liveBase.width*scaleX,h=liveBase.height*scaleY;
        return new Rect(liveBase.center.x+_looseAbilityX*view.width-w*.5f,liveBase.center.y+_looseAbilityY*view.height-h*.5f,w,h);
    }
    /// <summary>
    /// Marks the live NGUI center of the selected part's reference landmark with a cyan cross and
    /// label.
    /// </summary>
    void DrawMeasuredPreviewLandmark(HudPart part,Rect view){
        if(part==null||part.Nodes.Count==0||part.Hidden)return;
        Transform target;Vector2 r;string origin;
        if(!GetReferenceLandmark(part,out target,out r,out origin))return;
        Vector2 center;
        if(!LandmarkWidgetCenter(target,out center))return;
        // Mathf.Max(1, …) keeps the conversion finite if the screen size reads as zero.
        float x=center.x/Mathf.Max(1,Screen.width)*view.width;
        float y=center.y/Mathf.Max(1,Screen.height)*view.height;
        // Points above y=23 are skipped because the status bar covers that strip.
        if(x<0||y<23||x>view.width||y>view.height)return;
        Color c=new Color(.13f,.95f,.97f,.95f);
        Fill(new Rect(x-9,y-1,18,2),c);Fill(new Rect(x-1,y-9,2,18),c);
        float lx=Mathf.Clamp(x+11,2,Mathf.Max(2,view.width-117));
        float ly=Mathf.Clamp(y-20,24,Mathf.Max(24,view.height-21));
        Fill(new Rect(lx,ly,113,19),new Color(0,.1f,.16f,.88f));
        StableHudLabel(new Rect(lx+3,ly+1,110,18),"LIVE NGUI pixel");
    }
    /// <summary>
    /// Decides whether a part must be repainted instead of left as the reference image. Any
    /// non-zero orientation, and a tray with a loose ability, always counts; horizontal parts count
    /// only with nonzero calibration, a DX/DY offset, or a scale differing from 1 by more than
    /// 0.0001.
    /// </summary>
    bool IsPreviewShifted(HudPart part){
        if(part.Id=="CardTrayGroup"&&_looseAbility)return true;
        if(part.Orientation==0){
            if(part.HasCalibration&&(Mathf.Abs(part.CalibrationX)>.0001f||Mathf.Abs(part.CalibrationY)>.0001f))return true;
            if(Mathf.Abs(part.DX)>.0001f||Mathf.Abs(part.DY)>.0001f)return true;return Mathf.Abs(part.Scale-1)>.0001f;
        }return true;
    }
    /// <summary>
    /// Draws inside a group so every rect is viewport-local starting at (0,0). Pass order: mask,
    /// repaint, unlocked tray children, loose ability, outlines, landmark, child handles, status
    /// bar, then dragging.
    /// </summary>
    void DrawPreview(Rect viewport) {
        GUI.BeginGroup(viewport); Rect view=new Rect(0,0,viewport.width,viewport.height);
        HudPart hp=FindPart("CardTrayGroup");
        Rect trayUnion;
        // The horizontal-tray lock is evaluated only when the reference image is loaded.
        bool lockHorizontalTray=_image!=null&&TryHorizontalTrayLiveUnion(hp,view,out trayUnion);
        if (_image == null) { Fill(view,new Color(.16f,.20f,.24f,1));StableHudLabel(new Rect(15,15,viewport.width-30,54),"Missing ReferenceBattle.png. Run installer again or copy image to BepInEx/config/GalacticHUD."); }
        else {
            GUI.DrawTexture(view,_image,ScaleMode.StretchToFill,false);
            foreach(var p in _parts){
                // Uses the same predicate as the repaint pass, so every part that will be
                // repainted first has its reference pixels masked.
                if(!p.Hidden && !IsPreviewShifted(p) && !(p.Id=="Minimap"&&p.HasLiveBounds) && !(p.Id=="CardTrayGroup"&&(lockHorizontalTray||(_trayQuickTab&&_parts[_selected].Id=="CardTrayGroup")))) continue;
                if(p.Id=="Minimap") {
                    // The minimap masks the same two source segments that
                    // DrawMinimapReferenceCrops paints.
                    Rect f1=SegmentAtSource(new Rect(120,23,346,121),view),f2=SegmentAtSource(new Rect(0,144,466,213),view);
                    Fill(f1,new Color(.03f,.05f,.08f,.89f)); Fill(f2,new Color(.03f,.05f,.08f,.89f));
                } else Fill(LocalSourceRect(p,view),new Color(.03f,.05f,.08f,.89f));
            }
            foreach(var p in _parts){
                if(p.Hidden || (!IsPreviewShifted(p) && !(p.Id=="Minimap"&&p.HasLiveBounds) && !(p.Id=="CardTrayGroup"&&(lockHorizontalTray||(_trayQuickTab&&_parts[_selected].Id=="CardTrayGroup"))))) continue;
                // Child mode takes priority over the live horizontal geometry, which takes
                // priority over orientation-specific drawing.
                if(p.Id=="CardTrayGroup"&&_trayQuickTab&&_parts[_selected].Id=="CardTrayGroup"){DrawTrayChildrenOnlyPreview(p,view);continue;}
                if(p.Id=="CardTrayGroup"&&lockHorizontalTray){DrawMeasuredHorizontalCardPreview(p,view);continue;}
                if(p.Orientation==1&&p.Id=="CardTrayGroup") DrawSmartCardPreview(p,view);
                else if(p.Orientation==1&&p.Id=="Score") DrawSmartScorePreview(p,view);
                else if(p.Id=="Minimap") DrawMeasuredMapPreview(p,view);
                else if(p.Id=="CardTrayGroup"&&_looseAbility) DrawPieceSegment(p,new Rect(1157,889,660,257),view);
                else DrawPieceSegment(p,p.SourcePixels,view);
            }
            // In horizontal reference mode, unlocked children other than Ability and Backdrop are
            // re-cropped at their moved positions over the repainted tray.
            foreach(var h in _parts){
                if(h.Id!="CardTrayGroup"||h.Orientation!=0||h.Hidden||_trayQuickTab||lockHorizontalTray)continue;
                foreach(var child in _trayChildren){
                    if(!child.Unlocked||child.Key=="Ability")continue;
                    if(child.Key=="Backdrop")continue;
                    Rect src=TrayReferenceCrop(child.Key);
                    Rect dst=TrayChildPreviewRect(h,child,view);
                    if(child.Hidden)continue;
                    CropTo(src,dst);
                }
            }
            if(_looseAbility && !_trayQuickTab && hp!=null && hp.Orientation==0){
                TrayChild abilityChild=Tray("Ability");
                if(abilityChild==null||!abilityChild.Hidden){
                    // The loose ability rect comes from the live icon when measurable, otherwise
                    // from the offset base rect.
                    Rect r=LooseAbilityPreviewRect(view);
                    // Cover only the captured reference skill glyph before painting the
                    // loose crop, keeping the rest of ReferenceBattle intact.
                    Fill(r,new Color(.04f,.07f,.11f,.91f));
                    CropTo(new Rect(1817,931,204,210),r);
                    Outline(r,new Color(.98f,.76f,.29f,1),2f);
                    StableHudLabel(new Rect(r.x,Mathf.Max(23,r.y-19),Mathf.Max(90,r.width),19),"LOOSE ABILITY");
                }
            }
        }
        // The selected part's outline is drawn last so it stays on top.
        for(int i=0;i<_parts.Count;i++) if(i!=_selected) DrawOutline(_parts[i],view,false);
        DrawOutline(_parts[_selected],view,true);
        DrawMeasuredPreviewLandmark(_parts[_selected],view);
        if(_trayQuickTab&&_parts[_selected].Id=="CardTrayGroup")DrawTrayChildHandles(_parts[_selected],view);
        // The 23-pixel status bar is drawn after all content, which is why the labels and landmark
        // above stay below it.
        Fill(new Rect(0,0,viewport.width,23),new Color(0,0,0,.6f));
        StableHudLabel(new Rect(8,1,viewport.width-12,20),"BATTLE PREVIEW | "+Screen.width+"x"+Screen.height+
            (_trayQuickTab&&_parts[_selected].Id=="CardTrayGroup"?" | CHILD MODE: parent locked":" | GROUP MODE: drag whole HUD groups")+
            (_parts[_selected].Id=="Minimap"?(_parts[_selected].HasLiveBounds?" | LIVE MAP FOOTPRINT":" | WAITING FOR MAP NGUI"):"")+
            (_parts[_selected].Id=="CardTrayGroup"&&_parts[_selected].Orientation==0?(lockHorizontalTray?" | LIVE CARD GEOMETRY":" | REFERENCE ONLY"):""));
        // Dragging is handled before EndGroup, so it works in the same viewport-local coordinates
        // as the drawing.
        HandleDragging(view); GUI.EndGroup();
    }
}
}
