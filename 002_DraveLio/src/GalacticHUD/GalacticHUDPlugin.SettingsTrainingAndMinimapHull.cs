/*
 * Handles the HUD layout editor: outlines, mouse dragging, typed position and size entry,
 * orientation switching, toolbar cells, and exit or reset actions. It also starts a training
 * session to host the editor and restores game objects on disable or destroy. It computes tight
 * minimap bounds from a convex hull of the minimap's mask. Dragging and typed fields both write
 * offsets stored as fractions of the viewport or screen into HudPart or tray child fields, then
 * SaveSettings persists them. Editor startup runs from BeginSettingsLiveEditor into the
 * StartSettingsTraining coroutine, which ends in EnterTrainingEditor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using GalacticDisplay;
using UnityEngine;
using TordeVia;

namespace GalacticHUD {
public sealed partial class GalacticHUDPlugin : MonoBehaviour {
 /// <summary>
 /// Hidden parts are drawn red, the selected part cyan at 2 px, and the rest faint yellow at 1 px.
 /// The selected part also gets a label plate. Its width is the larger of 87 and 7 px per
 /// character, capped at viewport width minus 6, so a 20-character label gives 140. The plate sits
 /// 22 px above the rect but never above y=24, and it is clamped to stay inside the viewport.
 /// </summary>
 void DrawOutline(HudPart p, Rect viewport, bool selected){var r=LocalTargetRect(p,viewport);var clr=p.Hidden?new Color(.9f,.42f,.40f,.95f):selected?new Color(.25f,.97f,.97f,.96f):new Color(.95f,.85f,.40f,.30f);Outline(r,clr,selected?2:1);if(selected){float w=Mathf.Min(Mathf.Max(87,p.Label.Length*7),viewport.width-6);float y=Mathf.Max(24,r.y-22);float x=Mathf.Clamp(r.x,0,Mathf.Max(0,viewport.width-w));Fill(new Rect(x,y,w,22),new Color(.025f,.08f,.11f,.92f));StableHudLabel(new Rect(x+3,y+2,w-5,19),p.Hidden?"HIDDEN: "+p.Label:p.Label);}}
 /// <summary>
 /// Orientation 0 keeps its offsets in the Horizontal* settings and orientation 1 in the Vertical*
 /// settings. The current values are stored under the old orientation before the new one's are
 /// loaded. The Minimap keeps its current values when switched to 1, and other orientation numbers
 /// neither store nor load. Setting _numericForPart to -1 makes EnsureNumericFields refill the
 /// typed boxes.
 /// </summary>
 void SetOrientation(HudPart p,int next){if(next==p.Orientation)return;p.SmartPreviewCorrectionX=p.SmartPreviewCorrectionY=0;Restore(p);if(p.Id=="CardTrayGroup")RestoreVisualBackdrop();if(p.Orientation==0){p.HorizontalX.Value=p.DX;p.HorizontalY.Value=p.DY;p.HorizontalScale.Value=p.Scale;}else if(p.Orientation==1){p.VerticalX.Value=p.DX;p.VerticalY.Value=p.DY;p.VerticalScale.Value=p.Scale;}p.Orientation=next;if(next==0){p.DX=p.HorizontalX.Value;p.DY=p.HorizontalY.Value;p.Scale=p.HorizontalScale.Value;}else if(next==1&&p.Id!="Minimap"){p.DX=p.VerticalX.Value;p.DY=p.VerticalY.Value;p.Scale=p.VerticalScale.Value;}p.SmartStatus=next==0?"Original layout":"Waiting for live NGUI verification";_numericForPart=-1;SaveSettings(false);}
 /// <summary>
 /// For the Minimap, any orientation other than 0 or 1 reads as the horizontal variant.
 /// </summary>
 static string OrientationLabel(HudPart p){if(p.Orientation==0)return "Default";if(p.Id=="Minimap")return p.Orientation==1?"Vertical: enemy top, ally bottom":"Horizontal: ally left, enemy right";return "Smart vertical";}
 /// <summary>
 /// Refills only when the selection changed since the last fill, so text being typed is not
 /// overwritten every frame. For example, DX 0.25 at width 1920 gives "480", and Scale 1.1 gives
 /// "110".
 /// </summary>
 void EnsureNumericFields(){if(_numericForPart==_selected)return;var p=_parts[_selected];_numericForPart=_selected;_typedX=Mathf.RoundToInt(p.DX*Screen.width).ToString();_typedY=Mathf.RoundToInt(p.DY*Screen.height).ToString();_typedSize=Mathf.RoundToInt(p.Scale*100).ToString();}
 /// <summary>
 /// X and Y are whole pixels within one screen width or height, and size is a percentage from 50 to
 /// 200 parsed with the invariant culture. On bad input only a message is set and nothing is saved.
 /// For example, X 480 at width 1920 gives DX 0.25, and size 110 gives Scale 1.1.
 /// </summary>
 void ApplyNumericFields(HudPart p){if(!_open)return;editorLayoutDirty=true;int x,y;float size;if(!int.TryParse(_typedX,out x)||!int.TryParse(_typedY,out y)||!float.TryParse(_typedSize,NumberStyles.Float,CultureInfo.InvariantCulture,out size)||float.IsInfinity(size)||float.IsNaN(size)||Mathf.Abs(x)>Screen.width||Mathf.Abs(y)>Screen.height||size<50||size>200){_message="Enter X/Y within one screen and a size from 50 to 200 percent.";return;}p.DX=x/(float)Mathf.Max(1,Screen.width);p.DY=y/(float)Mathf.Max(1,Screen.height);p.Scale=size*.01f;_message="Exact position and size applied to "+p.Label;SaveSettings(false);}

 /// <summary>
 /// Mouse down picks one drag target: a tray child in child edit mode, the detached ability, or a
 /// HUD part. Later drag events move whichever flag or reference is set, and mouse up saves. Each
 /// drag converts the pixel delta to a viewport fraction, clamps the result to [-1,1], and resets
 /// _dragAt, so deltas are incremental.
 /// </summary>
 void HandleDragging(Rect viewport){
  Event e=Event.current;
  if(e.type==EventType.MouseDown&&e.button==0){
   // In child edit mode, pick the smallest visible child containing the pointer
   // and drag only that child.
   if(_trayQuickTab&&_parts[_selected].Id=="CardTrayGroup"){
    var tray=_parts[_selected];
    int found=-1;float best=float.MaxValue;
    // The smallest containing rect wins, so a small child nested inside a larger one can still be
    // grabbed. Hidden children and the Backdrop are skipped here.
    for(int i=0;i<_trayChildren.Count;i++){var child=_trayChildren[i];if(child.Hidden||child.Key=="Backdrop")continue;var panel=TrayChildPreviewRect(tray,child,viewport);if(!panel.Contains(e.mousePosition))continue;float area=panel.width*panel.height;if(area<best){found=i;best=area;}}
    var visibleBackdrop=Tray("Backdrop");
    // The Backdrop is picked only when no other visible child contains the pointer.
    if(found<0&&visibleBackdrop!=null&&!visibleBackdrop.Hidden&&TrayChildPreviewRect(tray,visibleBackdrop,viewport).Contains(e.mousePosition))found=_trayChildren.IndexOf(visibleBackdrop);
    _dragging=null;_dragLooseAbility=false;_trayChildDragging=false;
    // A locked child is still selected and synced to the input fields, but no drag starts.
    if(found>=0){_selectedTrayChild=found;var child=_trayChildren[found];SyncTrayInputs(child);if(child.Unlocked){_trayChildDragging=true;_dragAt=e.mousePosition;}else _message="Selected "+child.Label+". Enable Unlock to drag it.";}
    else _message="Child edit mode: parent movement is locked. Switch to Group Layout to drag the tray.";
    e.Use();return;
   }
   // The detached ability has its own input rectangle and takes priority over HUD parts.
   if(_looseAbility&&LooseAbilityPreviewRect(viewport).Contains(e.mousePosition)){
    _dragLooseAbility=true;_dragging=null;_dragAt=e.mousePosition;_message="Dragging detached active ability; release to save its independent position.";e.Use();return;
   }
   // The selected part keeps priority while it contains the pointer; otherwise
   // prefer the smallest visible hit rectangle at the pointer.
   int hit=-1; float smallest=float.MaxValue;
   // The selected part wins whenever it contains the pointer, even if a smaller part overlaps it;
   // the loop below then does not run.
   if(_selected>=0&&_selected<_parts.Count&&!_parts[_selected].Hidden&&!IsEmoteLocked(_parts[_selected])&&LocalTargetRect(_parts[_selected],viewport).Contains(e.mousePosition))hit=_selected;
   // Scans from the last part down, and only a strictly smaller area replaces the current hit. On
   // equal areas the higher-index part is kept.
   for(int i=_parts.Count-1;hit<0&&i>=0;i--){
    if(_parts[i].Hidden||IsEmoteLocked(_parts[i]))continue;var r=LocalTargetRect(_parts[i],viewport);
    float area=r.width*r.height;
    if(r.Contains(e.mousePosition)&&(area<smallest||(i==_selected&&area<=smallest))){hit=i;smallest=area;}
   }
   // If nothing is hit, the event is left unused for other GUI handlers.
   if(hit>=0){_selected=hit;_dragging=_parts[hit];_dragAt=e.mousePosition;e.Use();}
  }
  else if(e.type==EventType.MouseDrag&&e.button==0&&_dragLooseAbility){
   Vector2 delta=e.mousePosition-_dragAt;
   // For example, 96 px of movement in a 1920 px viewport adds 0.05.
   _looseAbilityX=Mathf.Clamp(_looseAbilityX+(delta.x/Mathf.Max(1,viewport.width)),-1,1);
   _looseAbilityY=Mathf.Clamp(_looseAbilityY+(delta.y/Mathf.Max(1,viewport.height)),-1,1);
   _dragAt=e.mousePosition;e.Use();
  }
  else if(e.type==EventType.MouseUp&&e.button==0&&_dragLooseAbility){
   // Writes the detached position and scale into the "Ability" tray child and marks it unlocked,
   // so the child records the independent placement.
   _dragLooseAbility=false;var c=Tray("Ability");if(c!=null){c.Unlocked=true;c.X=_looseAbilityX;c.Y=_looseAbilityY;c.ScaleX=c.ScaleY=_looseAbilityScale;SyncTrayInputs(c);}
   SaveSettings();e.Use();
  }
  else if(e.type==EventType.MouseDrag&&e.button==0&&_trayChildDragging){
   var child=_trayChildren[_selectedTrayChild];Vector2 delta=e.mousePosition-_dragAt;
   child.X=Mathf.Clamp(child.X+(delta.x/Mathf.Max(1,viewport.width)),-1,1);
   child.Y=Mathf.Clamp(child.Y+(delta.y/Mathf.Max(1,viewport.height)),-1,1);
   // Mirrors the Ability child's new position into the detached ability values.
   if(child.Key=="Ability")SyncLooseAbilityFromChild(child);
   SyncTrayInputs(child);_dragAt=e.mousePosition;e.Use();
  }
  else if(e.type==EventType.MouseUp&&e.button==0&&_trayChildDragging){
   _trayChildDragging=false;SaveSettings();e.Use();
  }
  else if(e.type==EventType.MouseDrag&&e.button==0&&_dragging!=null){
   Vector2 delta=e.mousePosition-_dragAt;
   // Offsets are fractions of the viewport, so 96 px across a 1920 px viewport adds 0.05 to DX.
   _dragging.DX=Mathf.Clamp(_dragging.DX+(delta.x/Mathf.Max(1,viewport.width)),-1,1);
   _dragging.DY=Mathf.Clamp(_dragging.DY+(delta.y/Mathf.Max(1,viewport.height)),-1,1);
   // Keep an unlocked detached ability in step with the dragged group.
   if(_dragging.Id=="CardTrayGroup"&&_looseAbility){var c=Tray("Ability");if(c!=null&&c.Unlocked)SyncLooseAbilityFromChild(c);}
   _dragAt=e.mousePosition;e.Use();
  }
  else if(e.type==EventType.MouseUp&&e.button==0&&_dragging!=null){
   _dragging=null;SaveSettings();e.Use();
  }
 }
 /// <summary>
 /// Losing focus always releases the input shield; regaining focus restores it only while the
 /// editor is open.
 /// </summary>
 void OnApplicationFocus(bool focused){if(!focused)ReleaseHudInputShield();else if(_open)RefreshHudInputShield();}

 /// <summary>
 /// Clears all drag state so a later enable does not resume a stale drag, and restores modified HUD
 /// objects.
 /// </summary>
 void OnDisable(){RestoreCircularEnergyArt();_trayChildDragging=false;_dragLooseAbility=false;_dragging=null;RestoreTrayChildren();RestoreVisualBackdrop();RestoreMinimapPortraits();RestoreSuddenDeathGlow();ReleaseHudInputShield();}
 /// <summary>
 /// Created textures are destroyed first. The restore steps run inside one try that swallows
 /// exceptions, so a failing step skips the steps after it.
 /// </summary>
 void OnDestroy(){RestoreCircularEnergyArt();if(ringTexture!=null)Destroy(ringTexture);if(boltTexture!=null)Destroy(boltTexture);if(ringGlow!=null)Destroy(ringGlow);if(meterGlintFrames!=null)foreach(var frame in meterGlintFrames)if(frame!=null)Destroy(frame);if(boltGlintFrames!=null)foreach(var frame in boltGlintFrames)if(frame!=null)Destroy(frame);energyEffects.Clear();ReleaseHudInputShield();try{RemoveNGUICaptureHooks();RestoreTrayChildren();RestoreMinimapPortraits();RestoreSuddenDeathGlow();RestoreVisualBackdrop();foreach(var p in _parts)Restore(p);if(_image!=null)Destroy(_image);}catch(Exception){}}
 /// <summary>
 /// Returns true once the coroutine is started, not once the editor opens. It refuses when a
 /// request is pending or in transition, or while editing. Inside a SingleModeGame it needs a live
 /// game with an eligible pause popup. The request's Training is the current UI only when that UI
 /// is a Training.
 /// </summary>
 public static bool BeginSettingsLiveEditor(){
  Ensure();
  if(instance.settingsTrainingPending!=null||instance.settingsTrainingTransition!=null||IsEditing){MainSystem.ui.main.Popup.CreateToastFormat("A Custom HUD session is already in progress.");return false;}
  var origin=MainSystem.ui.current;
  var battle=origin as SingleModeGame;
  var pause=battle==null?null:battle.GetComponentInChildren<InGamePausePopup>(true);
  if(battle!=null){
   if(battle.isGameOver||pause==null||!pause.CustomHudEligible){MainSystem.ui.main.Popup.CreateToastFormat("Leave the current battle before starting Custom HUD training.");return false;}
  }
  var request=new SettingsTrainingRequest{Training=origin as Training};
  instance.settingsTrainingPending=request;
  instance.StartCoroutine(instance.StartSettingsTraining(request,origin,pause));
  return true;
 }
 /// <summary>
 /// Clears the pending request only if it belongs to this training, which makes the running
 /// StartSettingsTraining checks fail and stop.
 /// </summary>
 public static void CancelSettingsTraining(Training training){if(training!=null&&instance!=null&&ReferenceEquals(instance.settingsTrainingPending?.Training,training))instance.settingsTrainingPending=null;}
 /// <summary>
 /// True while this request is still the pending one and no edit session is open, and the UI has
 /// not moved elsewhere.
 /// </summary>
 bool IsCurrentSettingsTraining(SettingsTrainingRequest request,SceneUIRoot origin){
  if(!ReferenceEquals(settingsTrainingPending,request)||IsEditing)return false;
  var current=MainSystem.ui.current;
  // The object cast checks for a plain reference. The Unity comparison after it also fails for a
  // destroyed training, so a destroyed one returns false instead of falling through to the looser
  // check below.
  if((object)request.Training!=null)return request.Training!=null&&current==request.Training&&!request.Training.isGameOver;
  return current==null||current==origin||current is Training;
 }
 /// <summary>
 /// For example, unpaused with speed 1 and weight 1 is ready; a pause or a zero speed or weight is
 /// not.
 /// </summary>
 static bool TrainingClockReady(bool paused,float speed,float weight){return!paused&&speed>0&&weight>0;}
 /// <summary>
 /// The finally block clears the pending and transition fields only if they still hold this
 /// request, so a newer request is never wiped.
 /// </summary>
 IEnumerator StartSettingsTraining(SettingsTrainingRequest request,SceneUIRoot origin,InGamePausePopup existingPause){
  try{
   // Hold the back button for one frame while the request settles.
   using(BackButtonScope.Lock()){yield return null;}
   // Stops if the request was cancelled or replaced, the UI changed during the locked frame, or
   // editing began.
   if(!ReferenceEquals(settingsTrainingPending,request)||MainSystem.ui.current!=origin||IsEditing)yield break;
   if(existingPause!=null){
    // Started from a battle pause, the editor opens in that battle without loading a training.
    if(existingPause.CustomHudEligible&&!(origin as SingleModeGame).isGameOver){existingPause.Open();EnterTrainingEditor(existingPause);}
    yield break;
   }
   settingsTrainingTransition=request;
   SWCoroutine load;
   // The load continues only while this request is pending and the origin UI is current. The
   // callback stores the loaded training and ends the transition state.
   try{load=MainSystem.RunSystemCoroutine(TrainingDeckEdit.LoadCustomHudEasyTraining(()=>ReferenceEquals(settingsTrainingPending,request)&&origin!=null&&MainSystem.ui.current==origin,training=>{request.Training=training;settingsTrainingTransition=null;}));}
   catch(Exception e){Debug.LogException(e);load=null;}
   if(load==null){settingsTrainingTransition=null;MainSystem.ui.main.Popup.CreateToastFormat("Could not start Custom HUD training. Try again.");yield break;}
   // The deadline uses real time, so paused or slowed game time does not stretch it.
   float loadDeadline=Time.realtimeSinceStartup+SettingsTrainingTimeout;
   while(!load.IsDone&&IsCurrentSettingsTraining(request,origin)&&Time.realtimeSinceStartup<loadDeadline)yield return null;
   // Once request.Training is set, only that training counts as current.
   if(!IsCurrentSettingsTraining(request,origin))yield break;
   if(!load.IsDone||request.Training==null){Debug.LogWarning("Custom HUD training did not finish loading.",null,LogFilter.SYSTEM);yield break;}
   // A training that never becomes ready times out and discards the request
   // without opening the editor.
   float readyDeadline=Time.realtimeSinceStartup+SettingsTrainingTimeout;
   while(IsCurrentSettingsTraining(request,origin)){
    if(Time.realtimeSinceStartup>=readyDeadline){Debug.LogWarning("Custom HUD training did not become ready within 120 seconds.",null,LogFilter.SYSTEM);MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK,"Training is still loading. Open Custom HUD from the training pause menu when ready.",true);yield break;}
    var player=UnitManager.GetPlayerUnit(false);
    // Waits for the player unit to be awake, the loading screen to be gone, and the game clock to
    // be running before opening the pause popup.
    if(player!=null&&player.wasWakeUp&&!Loading.IsVisibleCachedGameObject&&TrainingClockReady(TimerManager.IsPause,TimerManager.timeScale,TimerManager.timeScaleWeight)){
     var pause=request.Training.GetComponentInChildren<InGamePausePopup>(true);
     if(pause!=null&&pause.CustomHudEligible){pause.Open();EnterTrainingEditor(pause);yield break;}
    }
    yield return null;
   }
  } finally {if(ReferenceEquals(settingsTrainingPending,request))settingsTrainingPending=null;if(ReferenceEquals(settingsTrainingTransition,request))settingsTrainingTransition=null;}
 }

 /// <summary>
 /// Z of the 2D cross product of a→b and a→c: positive for a left turn, zero when collinear. For
 /// example, a=(0,0), b=(1,0), c=(1,1) gives 1.
 /// </summary>
 static float HullCross(Vector2 a,Vector2 b,Vector2 c){return(b.x-a.x)*(c.y-a.y)-(b.y-a.y)*(c.x-a.x);}
 /// <summary>
 /// Builds a convex hull in 0..1 texture coordinates. Each row's covered span is taken from its
 /// leftmost to rightmost pixel above 12, and the span's four corners are added, which gives four
 /// points per covered row. The points are joined with a monotone chain. A texture with no covered
 /// row returns an empty array.
 /// </summary>
 static Vector2[] MaskHull(Color32[] pixels,int width,int height,bool mask){
  byte minRed=255,maxRed=0,minAlpha=255,maxAlpha=0;
  foreach(var pixel in pixels){minRed=Math.Min(minRed,pixel.r);maxRed=Math.Max(maxRed,pixel.r);minAlpha=Math.Min(minAlpha,pixel.a);maxAlpha=Math.Max(maxAlpha,pixel.a);}
  // The red channel is used only for a mask whose red range is at least the alpha range and more
  // than 8. For example, red 0..255 with constant alpha uses red; otherwise alpha is used.
  bool redDrivenMask=mask&&maxRed-minRed>=maxAlpha-minAlpha&&maxRed-minRed>8;
  var sampled=new List<Vector2>();
  for(int y=0;y<height;y++){
   int left=width,right=-1;
   for(int x=0;x<width;x++){var pixel=pixels[y*width+x];int value=redDrivenMask?pixel.r:pixel.a;if(value>12){left=Math.Min(left,x);right=x;}}
   // right+1 makes the span cover the last pixel fully. For example, at width 100, pixels 10..89
   // span x 0.10 to 0.90.
   if(right>=left){sampled.Add(new Vector2(left/(float)width,y/(float)height));sampled.Add(new Vector2((right+1)/(float)width,y/(float)height));sampled.Add(new Vector2(left/(float)width,(y+1)/(float)height));sampled.Add(new Vector2((right+1)/(float)width,(y+1)/(float)height));}
  }
  if(sampled.Count<3)return new Vector2[0];
  // The monotone chain needs points sorted by x, then by y.
  sampled.Sort((a,b)=>a.x==b.x?a.y.CompareTo(b.y):a.x.CompareTo(b.x));
  var hull=new List<Vector2>();
  // Lower hull: points that do not make a strict left turn are popped, so collinear points are
  // dropped.
  foreach(var p in sampled){while(hull.Count>=2&&HullCross(hull[hull.Count-2],hull[hull.Count-1],p)<=0)hull.RemoveAt(hull.Count-1);hull.Add(p);}
  int lowerCount=hull.Count;
  // Upper hull, scanned backwards. lowerCount stops pops from eating into the finished lower hull.
  for(int i=sampled.Count-2;i>=0;i--){var p=sampled[i];while(hull.Count>lowerCount&&HullCross(hull[hull.Count-2],hull[hull.Count-1],p)<=0)hull.RemoveAt(hull.Count-1);hull.Add(p);}
  // The last point added repeats the first hull point.
  if(hull.Count>1)hull.RemoveAt(hull.Count-1);
  return hull.ToArray();
 }
 /// <summary>
 /// Results are cached per texture, including empty results from failures, so each texture is read
 /// back at most once.
 /// </summary>
 Vector2[] MinimapMaskHull(Texture texture,bool mask){
  if(texture==null)return new Vector2[0];
  Vector2[] hull;if(minimapHulls.TryGetValue(texture,out hull))return hull;
  Texture2D direct=texture as Texture2D;
  Texture2D converted=null;
  RenderTexture gpu=null,previous=RenderTexture.active;
  try{
   Color32[] pixels;
   if(direct!=null&&direct.isReadable){pixels=direct.GetPixels32();}
   else{
    // Non-readable textures are copied to the CPU once; the hull is cached per texture.
    gpu=RenderTexture.GetTemporary(texture.width,texture.height,0,RenderTextureFormat.ARGB32,RenderTextureReadWrite.Linear);
    // Setting the temporary target active lets ReadPixels read from it; the finally block restores
    // the previous target.
    Graphics.Blit(texture,gpu);RenderTexture.active=gpu;
    converted=new Texture2D(texture.width,texture.height,TextureFormat.RGBA32,false,true);
    converted.ReadPixels(new Rect(0,0,texture.width,texture.height),0,0);converted.Apply();
    pixels=converted.GetPixels32();
   }
   hull=MaskHull(pixels,texture.width,texture.height,mask);
  }catch{hull=new Vector2[0];}
  finally{RenderTexture.active=previous;if(gpu!=null)RenderTexture.ReleaseTemporary(gpu);if(converted!=null)Destroy(converted);}
  minimapHulls[texture]=hull;return hull;
 }
 // Screen bounds of the minimap's opaque mask hull, falling back to the
 // texture widget's own rectangle when no hull is found.
 bool TightMinimapBounds(HudPart part,out Rect bounds){
  bounds=default(Rect);
  if(part.Target==null)return false;
  UITexture texture=null;var handler=part.Target.GetComponent<MinimapHandler>();
  // Reads the handler's non-public texture field, falling back to the first UITexture under the
  // target.
  if(handler!=null)texture=typeof(MinimapHandler).GetField("texture",BindingFlags.Instance|BindingFlags.NonPublic).GetValue(handler) as UITexture;
  if(texture==null)texture=part.Target.GetComponentInChildren<UITexture>(true);
  if(texture==null)return false;
  var cam=GetWidgetCamera(texture);if(cam==null)return false;
  // With a _Mask texture the hull comes from the mask, where the red channel may be used;
  // otherwise it comes from the main texture's alpha.
  var mask=texture.material!=null&&texture.material.HasProperty("_Mask")?texture.material.GetTexture("_Mask"):null;
  var hull=MinimapMaskHull(mask!=null?mask:texture.mainTexture,mask!=null);
  if(hull.Length>=3){
   var localCorners=texture.localCorners;
   var points=new Vector3[hull.Length];
   var uv=texture.uvRect;
   for(int i=0;i<hull.Length;i++){
    // Maps hull coordinates from texture UV into the widget's 0..1 range through uvRect. For
    // example, uv x 0.25 with width 0.5 maps hull x 0.5 to u 0.5. The 0.0001 floor avoids a
    // division by zero.
    float u=(hull[i].x-uv.x)/Mathf.Max(.0001f,uv.width),v=(hull[i].y-uv.y)/Mathf.Max(.0001f,uv.height);
    // Interpolates along corners 0→3 and 1→2 by u, then between those two edges by v, then
    // converts the local point to world space.
    points[i]=texture.transform.TransformPoint(Vector3.LerpUnclamped(Vector3.LerpUnclamped(localCorners[0],localCorners[3],u),Vector3.LerpUnclamped(localCorners[1],localCorners[2],u),v));
   }
   if(!ProjectCorners(points,cam,out bounds))return false;
  } else if(!WidgetRect(texture,out bounds))return false;
  return true;
 }
 /// <summary>
 /// Each call takes the next cell of a 12-column grid, so call order sets position. For example,
 /// cell 13 lands in column 1, row 1, at (147,189). GUI.enabled is restored after each call.
 /// </summary>
 bool Bar(string label,bool active=false,bool allowed=true){int i=toolbarCell++;bool wasEnabled=GUI.enabled;GUI.enabled=wasEnabled&&allowed;bool r=Action(new Rect(16+(i%12)*131,143+(i/12)*46,123,40),label,active);GUI.enabled=wasEnabled;return r;}
 /// <summary>
 /// Adding the count keeps the index non-negative, so stepping back from 0 wraps to the last child.
 /// </summary>
 void CycleToolbarSelection(int delta){if(childrenList)SelectChild((_selectedTrayChild+delta+_trayChildren.Count)%_trayChildren.Count);else CycleConceptItem(delta);}
 /// <summary>
 /// Leaving the child list reselects the card tray group part.
 /// </summary>
 void ToggleToolbarChildren(){childrenList=!childrenList;if(childrenList)SelectChild(0);else SelectPart(_parts.IndexOf(FindPart("CardTrayGroup")));}
 /// <summary>
 /// A selected tray child gets its own X/Y and width/height boxes, accepting 30 to 300 percent per
 /// axis; otherwise the part's shared fields are used. All controls are disabled when Editable is
 /// false.
 /// </summary>
 void DrawToolbarExact(){var child=SelectedChild;bool wasEnabled=GUI.enabled;GUI.enabled=wasEnabled&&Editable;
  StableHudLabel(new Rect(20,244,110,40),"X / Y",liveNote);
  if(child!=null){
   child.TypedX=GUI.TextField(new Rect(130,242,150,40),child.TypedX,12);
   child.TypedY=GUI.TextField(new Rect(290,242,150,40),child.TypedY,12);
   StableHudLabel(new Rect(455,244,150,40),"Width / Height",liveNote);
   child.TypedSX=GUI.TextField(new Rect(610,242,150,40),child.TypedSX,8);
   child.TypedSY=GUI.TextField(new Rect(770,242,150,40),child.TypedSY,8);
   if(Action(new Rect(940,242,180,40),"Apply")){int cx,cy;float csx,csy;var inv=CultureInfo.InvariantCulture;
    if(int.TryParse(child.TypedX,out cx)&&int.TryParse(child.TypedY,out cy)&&float.TryParse(child.TypedSX,NumberStyles.Float,inv,out csx)&&float.TryParse(child.TypedSY,NumberStyles.Float,inv,out csy)&&Mathf.Abs(cx)<=Screen.width&&Mathf.Abs(cy)<=Screen.height&&csx>=30&&csx<=300&&csy>=30&&csy<=300){
     // Invalid child input is ignored without a message. For example, 192 at width 1920 gives X
     // 0.1, and 150 gives scale 1.5.
     child.X=cx/(float)Screen.width;child.Y=cy/(float)Screen.height;child.ScaleX=csx*.01f;child.ScaleY=csy*.01f;SyncTrayInputs(child);if(child.Key=="Ability")SyncLooseAbilityFromChild(child);
    }
   }
  } else {
   EnsureNumericFields();
   _typedX=GUI.TextField(new Rect(130,242,150,40),_typedX,12);
   _typedY=GUI.TextField(new Rect(290,242,150,40),_typedY,12);
   StableHudLabel(new Rect(455,244,150,40),"Size %",liveNote);_typedSize=GUI.TextField(new Rect(610,242,150,40),_typedSize,8);
   if(Action(new Rect(940,242,180,40),"Apply"))ApplyNumericFields(Selected);
  }
  GUI.enabled=wasEnabled;
 }
 /// <summary>
 /// Disposes the back-button scope only if it is held. The pause menu's Custom HUD entry is shown
 /// again before the pause reference is dropped.
 /// </summary>
 void CancelExperimentalEntry(){
  SettingsTheme.Click(true);
  experimentalEntryWarning=false;ReleaseHudInputShield();
  if(backLocked){backScope.Dispose();backLocked=false;}
  if(trainingPause!=null)trainingPause.SetCustomHudMenuVisible(true);
  trainingPause=null;
 }
 /// <summary>
 /// Does nothing unless the editor is open. It records whether to save, shows the exit warning, and
 /// clears pointer and menu state so pending input cannot act behind the warning.
 /// </summary>
 void RequestExperimentalExit(bool save){
  if(!_open)return;
  SettingsTheme.Click(!save);
  experimentalExitSave=save;experimentalExitWarning=true;defaultConfirmation=false;pointerKind=0;pointerFinger=-1;conceptMenuOpen=false;SettingsTheme.CancelPointerInput();
 }
 /// <summary>
 /// Each setting is written to both its runtime field and its config entry so the two agree.
 /// </summary>
 void RestoreExperimentalDefaults(){
  ResetAllToDefault();RebuildDefaultStop();stopDefaultsRebuilt=true;
  autoCamera=false;autoZoom=false;autoCameraConfig.Value=false;autoZoomConfig.Value=false;
  circularEnergy=true;circularEnergySetting.Value=true;
  _energyHorizontalLock=false;_energyHorizontalLockSetting.Value=false;
 }
}
}
