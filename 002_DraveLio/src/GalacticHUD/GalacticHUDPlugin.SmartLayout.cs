/*
 * Rearranges and hides parts of an NGUI game HUD: the card tray, the scoreboard and the minimap.
 * Hiding a piece sets widget alpha to 0 and disables its colliders (and, in HideLive, its
 * renderers). Before the first change, the prior alpha, collider state and colour are saved in
 * per-child or per-node dictionaries and in instance.hiddenHudColors, so they can be restored
 * later. ApplySmartLayout moves each part to planned screen positions and reports the result in
 * SmartStatus. ApplyTrayChildren applies per-child offsets, scales, rotation locks and hiding to
 * the tray.
 */
using System; using System.Collections.Generic; using System.Globalization; using System.IO; using System.Reflection; using UnityEngine;
namespace GalacticHUD {
 public sealed partial class GalacticHUDPlugin : MonoBehaviour {
  /// <summary>
  /// Prior state is captured only once per hide target, and a change of target restores the old one
  /// first. A null target or a child that is not hidden is fully restored and left alone. The
  /// Backdrop child captures only its own widget and Collider2D, while every other child captures
  /// all descendants, inactive ones included.
  /// </summary>
  static void SetTrayVisibility(TrayChild c,Transform t){
   if(t!=c.HiddenTarget)RestoreTrayVisibility(c);
   if(t==null||!c.Hidden){RestoreTrayVisibility(c);return;}
   if(c.HiddenTarget==null){
    c.HiddenTarget=t;
    // OriginalHudAlpha is used instead of w.alpha, so a widget already zeroed by another hiding
    // path records its pre-hide alpha rather than 0.
    foreach(UIWidget w in c.Key=="Backdrop" ? new []{t.GetComponent<UIWidget>()} : t.GetComponentsInChildren<UIWidget>(true))if(w!=null)c.PriorAlpha[w]=OriginalHudAlpha(w);
    if(c.Key!="Backdrop"){
    foreach(Collider collider in t.GetComponentsInChildren<Collider>(true))if(collider!=null)c.PriorCollider[collider]=collider.enabled;
    foreach(Collider2D collider in t.GetComponentsInChildren<Collider2D>(true))if(collider!=null)c.PriorCollider2D[collider]=collider.enabled;
    }else{Collider2D collider=t.GetComponent<Collider2D>();if(collider!=null)c.PriorCollider2D[collider]=collider.enabled;}
   }
   // This runs on every call, not just on first capture, so anything that re-raises alpha or
   // re-enables a collider is overridden again.
   foreach(KeyValuePair<UIWidget,float> p in c.PriorAlpha)if(p.Key!=null){
    // The original colour is cached once in hiddenHudColors, so repeated calls darken from it to
    // 45% instead of compounding (0.45 then 0.2025 and so on).
    if(instance!=null){Color original;if(!instance.hiddenHudColors.TryGetValue(p.Key,out original)){original=p.Key.color;instance.hiddenHudColors[p.Key]=original;}
    p.Key.color=new Color(original.r*0.45f,original.g*0.45f,original.b*0.45f,original.a);}
    p.Key.alpha=0f;p.Key.MarkAsChanged();
   }
   foreach(Collider pc in c.PriorCollider.Keys)if(pc!=null)pc.enabled=false;foreach(Collider2D pc in c.PriorCollider2D.Keys)if(pc!=null)pc.enabled=false;
  }
  void RestoreTrayChildren(){foreach(TrayChild c in _trayChildren)RestoreTrayVisibility(c);}
  /// <summary>
  /// Requires at least two nodes, with node 0 as the tray root and node 1 as the ability. Each tray
  /// child is resolved, offset if unlocked, scaled, optionally rotation-locked, and then hidden or
  /// restored.
  /// </summary>
  void ApplyTrayChildren(HudPart p){
   if(p.Nodes.Count<2)return;
   foreach(TrayChild c in _trayChildren){
    Transform target=TrayTarget(p,c);
    if(c.Key=="Backdrop"){
     // The visual backdrop is used when the orientation is 1, the child is unlocked or detached,
     // or either scale differs from 1 by more than 0.001. Otherwise the visual backdrop is
     // restored and the raw target is kept.
     if(p.Orientation==1 || c.Unlocked || c.Detached || Mathf.Abs(c.ScaleX-1)>.001f || Mathf.Abs(c.ScaleY-1)>.001f){if(_backdropVisualSprite==null)RestoreTrayVisibility(c);target=GetVisualBackdrop(target);}
     else RestoreVisualBackdrop();
    }
    if(target==null){RestoreTrayVisibility(c);continue;}
    if(c.Key=="Backdrop")SizeVisualBackdropForMode(p);
    SmartNode sn=GetSmartNode(p,target);if(sn==null)continue;
    if(p.Orientation==0 && c.Unlocked){
     // Offsets are fractions of the screen, with Y negated. For example, X=0.1 on a
     // 1920-pixel-wide screen is a 192-pixel shift, which is projected to world space and
     // converted into the parent's local space.
     Vector3 m=ProjectedWorldDelta(sn.Camera,target.position,new Vector2(c.X*Screen.width,-c.Y*Screen.height));Vector3 lm=target.parent.InverseTransformVector(m);
     // The Ability child is moved relative to its current place. Every other child first has its
     // anchors or local position reset to the stored initial values, so its offset is applied from
     // a fixed base rather than stacking.
     if(c.Key=="Ability"){if(sn.Anchored&&sn.Rect!=null)NGUIMath.MoveRect(sn.Rect,lm.x,lm.y);else target.localPosition+=lm;}
     else if(sn.Anchored&&sn.Rect!=null){sn.Rect.leftAnchor.absolute=Mathf.RoundToInt(sn.Left);sn.Rect.rightAnchor.absolute=Mathf.RoundToInt(sn.Right);sn.Rect.topAnchor.absolute=Mathf.RoundToInt(sn.Top);sn.Rect.bottomAnchor.absolute=Mathf.RoundToInt(sn.Bottom);sn.Rect.UpdateAnchors();NGUIMath.MoveRect(sn.Rect,lm.x,lm.y);}
     else target.localPosition=sn.InitialLocalPosition+lm;
    }
    // Scales apply only when unlocked and are clamped to 0.3–3, so a ScaleX of 5 becomes 3. A
    // locked child gets scale 1.
    float step=c.Unlocked?Mathf.Clamp(c.ScaleX,.3f,3):1;float yStep=c.Unlocked?Mathf.Clamp(c.ScaleY,.3f,3):1;
    if(c.Key=="Ability" && p.Nodes.Count>1){
     // Re-assert from the pristine capture including the stored tray UI scale.
     HudNode an=p.Nodes[1];float m=p.Scale;
     target.localScale=new Vector3(an.OriginalScale.x*step*m,an.OriginalScale.y*yStep*m,an.OriginalScale.z);
    }else target.localScale=new Vector3(sn.InitialLocalScale.x*step,sn.InitialLocalScale.y*yStep,sn.InitialLocalScale.z);MarkSmartDirty(sn);
    // Sets the local rotation so the world rotation matches the UIRoot's. It is written only when
    // it is off by more than 0.05 degrees, which avoids marking the node dirty on every call.
    if(c.Key=="Energy" && _energyHorizontalLock && target.parent!=null){UIRoot root=target.GetComponentInParent<UIRoot>();if(root!=null){Quaternion q=Quaternion.Inverse(target.parent.rotation)*root.transform.rotation;if(Quaternion.Angle(target.localRotation,q)>.05f){target.localRotation=q;MarkSmartDirty(sn);}}}
    // Visibility is applied after the move and scale, on the final target.
    SetTrayVisibility(c,target);
    // CardArea_1..3 under the tray root are separate from the card transform, so their Collider2D
    // is disabled explicitly. Its enabled state is recorded only if it is not already present,
    // which keeps the first value.
    if(c.Key=="Card1" || c.Key=="Card2" || c.Key=="Card3"){int i=c.Key=="Card1"?1:(c.Key=="Card2"?2:3);Transform area=ChildDeep(p.Nodes[0].Target,"CardArea_"+i);Collider2D col=area!=null?area.GetComponent<Collider2D>():null;if(col!=null&&c.Hidden){if(!c.PriorCollider2D.ContainsKey(col))c.PriorCollider2D[col]=col.enabled;col.enabled=false;}}
   }
  }

  /// <summary>
  /// Orientation 1 starts from 0 degrees and anything else from -90. The reference axis is
  /// subtracted, then the neutral angle and the user trim are added.
  /// </summary>
  static float EffectiveMapAngle(int orientation,float trim){return (orientation==1?0:-90)-MapReferenceAxisDeg+MinimapNeutralAngleDeg+trim;}
  /// <summary>
  /// Preview corrections are cleared on entry and set again only by a successful minimap edge
  /// correction. Each branch is chosen by p.Id and ends with a SmartStatus message.
  /// </summary>
  void ApplySmartLayout(HudPart p){
   p.SmartPreviewCorrectionX=0;p.SmartPreviewCorrectionY=0;
   if(p.Nodes.Count==0){p.SmartStatus="No live HUD binding";return;}
   if(p.Id=="CardTrayGroup"){
    if(p.Nodes.Count<2){p.SmartStatus="Card/ability roots not found";return;}
    Transform root=p.Nodes[0].Target,ability=p.Nodes[1].Target,units=ChildDeep(root,"UnitRoot"),next=ChildDeep(root,"NextCard"),group=ChildDeep(root,"PowerGroup"),naxtLabel=ChildDeep(root,"Naxt (Label)"),bg=GetVisualBackdrop(ChildOrNull(root,"Bg"));
    if(units==null||next==null||group==null||ability==null){p.SmartStatus="Waiting for complete card group";return;}
    // Only direct children of UnitRoot whose names start with "CardUnit" count as cards, and
    // exactly three are required.
    var cards=new List<Transform>();for(int i=0;i<units.childCount;i++){Transform c=units.GetChild(i);if(c.name.StartsWith("CardUnit",StringComparison.Ordinal))cards.Add(c);}
    if(cards.Count!=3){p.SmartStatus="Expected 3 card objects; found "+cards.Count;return;}
    foreach(Transform card in cards)RememberSmartX(p,card);
    // Sorting uses the first world X ever recorded for each card, not the current one, so the
    // left-to-right order stays fixed after the cards have been moved.
    cards.Sort((left,right)=>p.SmartOriginalWorldX[left.GetInstanceID()].CompareTo(p.SmartOriginalWorldX[right.GetInstanceID()]));
    SmartCenterX(p);float cy=SmartCenterY(p);float gap=_cardVerticalSpacing;
    // moved is AND-ed across every move, so one failed projection switches the status to
    // "unavailable".
    Vector2 nextC=TrayPlannedCenter(p,"Next");bool moved=MoveTrayChild(p,"Next",next,nextC.x,nextC.y);
    // The label shares the Next card's X and sits 0.33 spacing units above the vertical centre,
    // scaled by p.Scale.
    if(naxtLabel!=null)moved&=SmartMove(p,naxtLabel,nextC.x,cy-.33f*gap*p.Scale);
    for(int i=0;i<3;i++){Vector2 sc=TrayPlannedCenter(p,"Card"+(i+1));moved&=MoveTrayChild(p,"Card"+(i+1),cards[i],sc.x,sc.y);}
    Vector2 abilityC=TrayPlannedCenter(p,"Ability");moved&=MoveTrayChild(p,"Ability",ability,abilityC.x,abilityC.y);
    Vector2 gC=TrayPlannedCenter(p,"Energy");moved&=MoveTrayChild(p,"Energy",group,gC.x,gC.y,90);
    bool energyNumber=FindEnergyNumber(group)!=null;
    // A detached backdrop goes to fixed screen fractions shifted by the part's DX/DY; otherwise it
    // uses its planned centre.
    TrayChild bgTray=Tray("Backdrop");if(bg!=null){SizeVisualBackdropForMode(p);if(bgTray!=null&&bgTray.Detached){float bgX=.77978516f+p.DX,bgY=.8835795f+p.DY;moved&=MoveTrayChild(p,"Backdrop",bg,bgX,bgY);}else{Vector2 bgPlanned=TrayPlannedCenter(p,"Backdrop");moved&=MoveTrayChild(p,"Backdrop",bg,bgPlanned.x,bgPlanned.y);}}
    p.SmartPreviewCorrectionX=0;p.SmartPreviewCorrectionY=0;string safety="Visible-art safe-area and adjacency snapping";
    p.SmartStatus=!moved?"Card alignment projection unavailable":
     (energyNumber?"Cards and meter arranged; upright number tracks bolt. ":"Cards arranged; dynamic energy number not found. ")+safety;
    return;
   }
   if(p.Id=="Score"){
    Transform scoreGroup=p.Nodes[0].Target,turretLeft=ChildDeep(scoreGroup,"LeftTeamGroup"),turretRight=ChildDeep(scoreGroup,"RightTeamGroup");if(turretLeft==null||turretRight==null){p.SmartStatus="Turret groups not uniquely identified";return;}
    // SmartTurretChildren returns an empty list unless all three towers are found, so a partial
    // team is reported as 0.
    List<Transform> left=SmartTurretChildren(turretLeft),right=SmartTurretChildren(turretRight);if(left.Count!=3||right.Count!=3){p.SmartStatus="Need exactly 3 turrets per team (found "+left.Count+"/"+right.Count+")";return;}
    // With one row = 0.051954824 × spacing × scale, left turret r goes to cy+(-4.14+r) rows
    // (−4.14, −3.14, −2.14) and the right side mirrors that at +4.14, +3.14, +2.14. Each turret is
    // shrunk to 0.9 of its initial scale.
    float cx=SmartCenterX(p),cy=SmartCenterY(p);float row=0.051954824f*_scoreVerticalSpacing*p.Scale;bool moved=true;
    for(int r=0;r<3;r++){
     SmartNode leftNode=GetSmartNode(p,left[r]);if(leftNode!=null)left[r].localScale=leftNode.InitialLocalScale*.9f;moved&=SmartMove(p,left[r],cx,cy+(-4.14f+r)*row);
     SmartNode rightNode=GetSmartNode(p,right[r]);if(rightNode!=null)right[r].localScale=rightNode.InitialLocalScale*.9f;moved&=SmartMove(p,right[r],cx,cy+(4.14f-r)*row);
    }
    Transform genLeft=FindShieldGenerator(turretLeft),genRight=FindShieldGenerator(turretRight);bool objectiveTrio=genLeft!=null&&genRight!=null;
    // Shield generators sit at ±1.14 rows, between the turret columns and the centre.
    if(objectiveTrio){moved&=SmartMove(p,genLeft,cx,cy-1.14f*row);moved&=SmartMove(p,genRight,cx,cy+1.14f*row);}
    if(p.Nodes.Count>2)moved&=SmartMove(p,p.Nodes[2].Target,cx,cy);
    if(p.Nodes.Count>1){
     SmartNode dNode=GetSmartNode(p,p.Nodes[1].Target);
     if(dNode!=null){
      // The ratio works out to about 0.547 × p.Scale, independent of screen width. At scale 1 the
      // X scale becomes about 0.547, and at scale 2 it becomes 1.09, clamped to 1. Max(1,…) guards
      // against division by zero.
      float timerW=0.095214844f*Screen.width*p.Scale, timerH=0.17421874f*Screen.width;
      float timerCor=Mathf.Clamp(timerW/Mathf.Max(1f,timerH),.25f,1f);
      dNode.Target.localScale=new Vector3(dNode.InitialLocalScale.x*timerCor,dNode.InitialLocalScale.y,dNode.InitialLocalScale.z);MarkSmartDirty(dNode);
     }
     moved&=SmartMove(p,p.Nodes[1].Target,cx,cy);
    }
    Transform col=ChildOrNull(scoreGroup,"Bg_Black");if(col!=null){
     SmartNode cNode=GetSmartNode(p,col);
     if(cNode!=null){
      // At 1920×1080 and scale 1, the width is 426.9 against 720, giving an X factor of about
      // 0.593. The Y axis is always scaled to 0.9.
      float colW=.39530843f*Screen.height*p.Scale, colH=.375f*Screen.width;
      float colCor=Mathf.Clamp(colW/Mathf.Max(1f,colH),.25f,1f);
      cNode.Target.localScale=new Vector3(cNode.InitialLocalScale.x*colCor,cNode.InitialLocalScale.y*.9f,cNode.InitialLocalScale.z);MarkSmartDirty(cNode);
     }
     moved&=SmartMove(p,col,cx,cy,90);
     FitScoreColumnWidth(p,col);
    }
    p.SmartPreviewCorrectionX=0;p.SmartPreviewCorrectionY=0;
    string budget="Visible-art safe-area and adjacency snapping";
    p.SmartStatus=moved?(objectiveTrio?"4 objectives per team":"3 turrets per team")+", timer horizontal. "+budget:"Turret projection unavailable; default scoreboard preserved";
    return;
   }
   if(p.Id=="Minimap"){
    Transform m=p.Nodes[0].Target;float angle=EffectiveMapAngle(p.Orientation,_minimapAngleTrim);bool moved=SmartMove(p,m,SmartCenterX(p),SmartCenterY(p),angle);Rect b;
    // This keeps the map's screen bounds at least 14 pixels inside every edge. For example, xMin=5
    // gives corX=9 and pushes it right, while an overflow on the right or bottom gives a negative
    // correction.
    if(moved&&PrecisePartBounds(p,out b)){const float m0=14f;float corX=b.xMin<m0?m0-b.xMin:(b.xMax>Screen.width-m0?Screen.width-m0-b.xMax:0),corY=b.yMin<m0?m0-b.yMin:(b.yMax>Screen.height-m0?Screen.height-m0-b.yMax:0);
     // A map larger than the screen minus both margins cannot be fixed by shifting, so it stays at
     // the uncorrected position with no preview correction.
     if(b.width>Screen.width-2*m0||b.height>Screen.height-2*m0){p.SmartStatus="Map too large; lower minimap size, then adjust angle";return;}
     // Corrections of 1 pixel or less are ignored. Larger ones are converted to screen fractions
     // and applied by a second move, and they are recorded for the preview only if that move
     // succeeds.
     if(Mathf.Abs(corX)>1||Mathf.Abs(corY)>1){moved=SmartMove(p,m,SmartCenterX(p)+corX/Screen.width,SmartCenterY(p)+corY/Screen.height,angle);if(moved){p.SmartPreviewCorrectionX=corX/Screen.width;p.SmartPreviewCorrectionY=corY/Screen.height;}}}
    p.SmartStatus=moved?(p.Orientation==1?"Vertical map, screen-edge checked":"Horizontal map, screen-edge checked"):"Map projection unavailable - retained original geometry";
   }
  }
  /// <summary>
  /// Only the first X seen is kept; later calls do nothing, which keeps the card sort stable.
  /// </summary>
  static void RememberSmartX(HudPart part,Transform item){
   if(item==null)return;
   int id=item.GetInstanceID();
   if(!part.SmartOriginalWorldX.ContainsKey(id))part.SmartOriginalWorldX.Add(id,item.position.x);
  }
  void LockEnergyNumberToBolt(HudPart p){
   // Applies only in orientation 1 and only when the number label and bolt sprite share a parent.
   if(p==null||p.Orientation!=1||p.Nodes.Count<=0||p.Nodes[0].Target==null)return;
   Transform power=ChildDeep(p.Nodes[0].Target,"PowerGroup");
   Transform thumb=power!=null?ChildDeep(power,"ThumbGroup"):null;
   Transform sprite=thumb!=null?ChildOrNull(thumb,"ThumbBG (Sprite)"):null;
   Transform label=thumb!=null?ChildOrNull(thumb,"CurPower (Label)"):null;
   UILabel number=label!=null?label.GetComponent<UILabel>():null;
   UISprite bolt=sprite!=null?sprite.GetComponent<UISprite>():null;
   if(number==null||bolt==null||number.transform.parent!=bolt.transform.parent)return;
   SmartNode node=GetSmartNode(p,number.transform);
   if(node==null)return;
   // If the number has drifted more than about 0.03 units from its initial local position, it is
   // snapped back. Its world rotation is then matched to the UIRoot so it reads upright.
   if((number.transform.localPosition-node.InitialLocalPosition).sqrMagnitude>.001f){number.transform.localPosition=node.InitialLocalPosition;MarkSmartDirty(node);}
   UIRoot root=number.GetComponentInParent<UIRoot>();
   if(root!=null&&Quaternion.Angle(number.transform.rotation,root.transform.rotation)>.05f){number.transform.rotation=root.transform.rotation;number.MarkAsChanged();}
  }
  /// <summary>
  /// The named CurPower label is preferred when it is active in the hierarchy. Otherwise this
  /// searches for an active label that is not inside a CardUnit and whose trimmed text is 1–3 ASCII
  /// digits: "12" passes, while "1234" or "x2" do not.
  /// </summary>
  static UILabel FindEnergyNumber(Transform power){
   if(power==null)return null;
   Transform thumb=ChildDeep(power,"ThumbGroup");
   Transform label=thumb!=null?ChildOrNull(thumb,"CurPower (Label)"):null;
   UILabel primary=label!=null?label.GetComponent<UILabel>():null;
   if(primary!=null&&primary.gameObject.activeInHierarchy)return primary;
   foreach(UILabel label2 in power.GetComponentsInChildren<UILabel>(true)){
    if(label2==null||!label2.gameObject.activeInHierarchy)continue;
    bool insideCard=false;for(Transform p=label2.transform.parent;p!=null&&p!=power;p=p.parent)if(p.name.StartsWith("CardUnit",StringComparison.Ordinal)){insideCard=true;break;}
    if(insideCard)continue;
    // When the root is not named PowerGroup, the label or one of its ancestors up to the root must
    // have a name containing power, energy or mana.
    if(power.name!="PowerGroup"){bool meaningful=false;for(Transform p=label2.transform;p!=null;p=p.parent){string n=p.name.ToLowerInvariant();if(n.Contains("power")||n.Contains("energy")||n.Contains("mana")){meaningful=true;break;}if(p==power)break;}if(!meaningful)continue;}
    string text=label2.text;if(string.IsNullOrEmpty(text))continue;text=text.Trim();if(text.Length>3)continue;bool digits=true;foreach(char c in text)if(c<'0'||c>'9'){digits=false;break;}
    if(digits)return label2;
   }
   return null;
  }
  /// <summary>
  /// A Shield child counts only if it holds at least one UISprite, inactive ones included.
  /// </summary>
  static Transform FindShieldGenerator(Transform team){
   Transform shield=ChildOrNull(team,"Shield");
   if(shield==null)return null;
   if(shield.GetComponentsInChildren<UISprite>(true).Length==0)return null;
   return shield;
  }
  static List<Transform> SmartTurretChildren(Transform team){
   var result=new List<Transform>();if(team==null)return result;Transform grid=ChildOrNull(team,"Tower (Grid)");if(grid==null)return result;string[] wanted={"Tower_01","Tower_02","Tower_03"};for(int i=0;i<wanted.Length;i++){
    Transform tower=ChildOrNull(grid,wanted[i]);
    if(tower==null||tower.GetComponentsInChildren<UISprite>(true).Length==0){result.Clear();return result;}
    result.Add(tower);
   }return result;
  }

  /// <summary>
  /// Looks for a saved alpha in the ring alphas, then hidden nodes, tray children and transparent
  /// nodes; the first match wins. If there is no instance or no match, it returns the current
  /// alpha.
  /// </summary>
  static float OriginalHudAlpha(UIWidget widget){if(instance!=null){float saved;
   if(instance.ringAlphas.TryGetValue(widget,out saved))return saved;
   foreach(HudPart hidden in instance._parts)foreach(HudNode hiddenNode in hidden.Nodes)if(hiddenNode.HiddenAlphas.TryGetValue(widget,out saved))return saved;
   foreach(TrayChild c in instance._trayChildren)if(c.PriorAlpha.TryGetValue(widget,out saved))return saved;
   foreach(HudPart p in instance._parts)foreach(HudNode n in p.Nodes)if(n.TransparentAlphas.TryGetValue(widget,out saved))return saved;
  }
  return widget.alpha;}
  /// <summary>
  /// Each widget, collider and renderer has its first state recorded, so hiding again keeps the
  /// originals. With debugVisual false, colours keep their original RGB, alpha is set to 0, and
  /// renderers are turned off.
  /// </summary>
  static void HideLive(HudPart part){
   bool debugVisual=false;
   foreach(HudNode n in part.Nodes){
    if(n.Target==null)continue;
    n.HiddenByMod=true;
    foreach(UIWidget w in n.Target.GetComponentsInChildren<UIWidget>(true)){
     if(!n.HiddenAlphas.ContainsKey(w))n.HiddenAlphas[w]=OriginalHudAlpha(w);
     if(instance!=null){Color original;if(!instance.hiddenHudColors.TryGetValue(w,out original)){original=w.color;instance.hiddenHudColors[w]=original;}
     w.color=new Color(original.r*(debugVisual?.45f:1f),original.g*(debugVisual?.45f:1f),original.b*(debugVisual?.45f:1f),original.a);}
     w.alpha=0f;w.MarkAsChanged();
    }
    foreach(Collider j in n.Target.GetComponentsInChildren<Collider>(true)){
     if(!n.HiddenColliders.ContainsKey(j))n.HiddenColliders[j]=j.enabled;
     j.enabled=false;
    }
    foreach(Collider2D j in n.Target.GetComponentsInChildren<Collider2D>(true)){
     if(!n.HiddenColliders2D.ContainsKey(j))n.HiddenColliders2D[j]=j.enabled;
     j.enabled=false;
    }
    foreach(Renderer r in n.Target.GetComponentsInChildren<Renderer>(true)){
     if(!n.HiddenRenderers.ContainsKey(r))n.HiddenRenderers[r]=r.enabled;
     // A renderer stays on only when debugVisual is set and it was enabled beforehand.
     r.enabled=debugVisual&&n.HiddenRenderers[r];
    }
   }
  }
 }
}
