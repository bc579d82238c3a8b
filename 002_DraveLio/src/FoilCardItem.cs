/*
 * Shows a card's portrait, grade, frame and back sprites and lays particle foil effects over them.
 * Each SetPortrait or SetBack call loads the card's properties, derives a foil resource number
 * from the foil id, picks sprite names from it, and then creates, reuses or hides an effect prefab
 * instance. Effects stay in step with the UI through the sprites' onRender callbacks: a render
 * passes the sprite's material to UpdateEffect, which rescales the particle renderers, orders them
 * around the sprite's render queue and fades shader values by the sprite's alpha. Callbacks are
 * removed before being added again, and again on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FoilCardItem : MonoBehaviour
{
  [SerializeField]
  private UISprite portraitNormalSprite;
  [SerializeField]
  private UISprite portraitGraySprite;
  [SerializeField]
  private UISprite gradeNormalSprite;
  [SerializeField]
  private UISprite gradeGraySprite;
  [SerializeField]
  private UISprite frameNormalSprite;
  [SerializeField]
  private UISprite frameGraySprite;
  [SerializeField]
  private UISprite backSprite;
  [SerializeField]
  private GameObject effectNormalPrefab;
  [SerializeField]
  private GameObject effectGrayPrefab;
  [SerializeField]
  private GameObject effectBackPrefab;
  [SerializeField]
  private int sortingOrder;
  [SerializeField]
  private bool isFlipHorizontally;
  /// <summary>
  /// Foil resource number: the last two digits of the foil id, or 0 when there is no matching foil;
  /// 0 selects default sprite names and hides the effects.
  /// </summary>
  private int resourceId;
  private CardProperty property;
  private UISprite currentPortraitSprite;
  private UISprite currentFrameSprite;
  [HideInInspector]
  [SerializeField]
  private GameObject effectFrontItem;
  /// <summary>
  /// -1 until a front effect is made, then 1 for the normal prefab instance or 2 for the gray one.
  /// </summary>
  private int effectFrontId = -1;
  [HideInInspector]
  [SerializeField]
  private GameObject effectBackItem;
  private FoilCardItem.EffectItem effectPortrait;
  private FoilCardItem.EffectItem effectFrame;
  private FoilCardItem.EffectItem effectBack;
  /// <summary>
  /// Ratio of the portrait sprite's size to a reference size, set by the SetPortrait methods and
  /// applied to the front particle renderers.
  /// </summary>
  private Vector2 effectFrontScale = new Vector2(1f, 1f);
  private Vector2 effectBackScale = new Vector2(1f, 1f);
  /// <summary>
  /// Shader wrappers cached per material; materials whose shader matches no known name are not
  /// stored, so they are checked again on each render.
  /// </summary>
  private Dictionary<Material, FoilCardItem.IBaseShader> shaderTable = new Dictionary<Material, FoilCardItem.IBaseShader>();

  private int GetCardIdFromFoilId(int _foilId)
  {
    // Takes the digits above the last two. Example: 12345601 / 100 = 123456, then % 10000 = 3456.
    return _foilId / 100 % 10000;
  }

  private void SetCardId(int _cardId)
  {
    this.property = GameBridge.GetCardProperty(_cardId);
  }

  private void SetFoilId(int _foilId)
  {
    // Example: foil id 12345601 gives resource 1.
    this.resourceId = _foilId % 100;
    // The resource is kept only if the foil id embeds this card's id; an unknown card (null
    // property) or a mismatch resets it to 0. SetCardId must run first.
    if (this.property != null && this.GetCardIdFromFoilId(_foilId) == (int) (TORRALOR.NmValue<int, long>) this.property.CARD_ID)
      return;
    this.resourceId = 0;
  }

  public void SetPortraitA(int _cardId, int _foilId)
  {
    this.SetCardId(_cardId);
    this.SetFoilId(_foilId);
    StringTable.GetPortraitA(this.portraitNormalSprite, _cardId, (int) (TORRALOR.NmValue<int, long>) this.property.TYPE);
    if ((UnityEngine.Object) this.portraitGraySprite != (UnityEngine.Object) null)
      Util.SetSpriteName(this.portraitGraySprite, this.portraitNormalSprite.spriteName);
    StringTable.GetGradeSprite(this.gradeNormalSprite, (int) (TORRALOR.NmValue<int, long>) this.property.GRADE);
    if ((UnityEngine.Object) this.gradeGraySprite != (UnityEngine.Object) null)
      Util.SetSpriteName(this.gradeGraySprite, this.gradeNormalSprite.spriteName);
    // Example: resource 3 gives frame sprite "Foil_3_Card_Frame"; gray copies follow the normal
    // sprite's name.
    if (this.resourceId == 0)
    {
      Util.SetSpriteName(this.frameNormalSprite, "Card_Frame");
      if ((UnityEngine.Object) this.frameGraySprite != (UnityEngine.Object) null)
        Util.SetSpriteName(this.frameGraySprite, this.frameNormalSprite.spriteName);
    }
    else
    {
      Util.SetSpriteName(this.frameNormalSprite, string.Format("Foil_{0}_Card_Frame", (object) this.resourceId));
      if ((UnityEngine.Object) this.frameGraySprite != (UnityEngine.Object) null)
        Util.SetSpriteName(this.frameGraySprite, this.frameNormalSprite.spriteName);
    }
    // Reference size 196 x 220; a 98 x 110 portrait gives a scale of (0.5, 0.5).
    this.effectFrontScale.x = (float) this.portraitNormalSprite.width / 196f;
    this.effectFrontScale.y = (float) this.portraitNormalSprite.height / 220f;
    this.AttachFrontEffect(false);
  }

  public void SetPortraitB(int _cardId, int _foilId)
  {
    this.SetCardId(_cardId);
    this.SetFoilId(_foilId);
    StringTable.GetPortraitB(this.portraitNormalSprite, _cardId, -1);
    this.effectFrontScale.x = (float) this.portraitNormalSprite.width / 196f;
    this.effectFrontScale.y = (float) this.portraitNormalSprite.height / 220f;
    this.AttachFrontEffect(false);
  }

  public void SetPortraitC(int _cardId, int _foilId)
  {
    this.SetCardId(_cardId);
    this.SetFoilId(_foilId);
    StringTable.GetPortraitC(this.portraitNormalSprite, _cardId);
    if (this.resourceId == 0)
    {
      if ((UnityEngine.Object) this.frameNormalSprite != (UnityEngine.Object) null)
        Util.SetSpriteName(this.frameNormalSprite, "deck_select_ring");
    }
    else if ((UnityEngine.Object) this.frameNormalSprite != (UnityEngine.Object) null)
      Util.SetSpriteName(this.frameNormalSprite, string.Format("Foil_{0}_Ring_02", (object) this.resourceId));
    // Ring-style portrait uses a 120 x 120 reference size.
    this.effectFrontScale.x = (float) this.portraitNormalSprite.width / 120f;
    this.effectFrontScale.y = (float) this.portraitNormalSprite.height / 120f;
    this.AttachFrontEffect(false);
  }

  public void SetPortraitD(int _cardId, int _foilId)
  {
    this.SetCardId(_cardId);
    this.SetFoilId(_foilId);
    StringTable.GetPortraitD(this.portraitNormalSprite, _cardId);
    if ((UnityEngine.Object) this.portraitGraySprite != (UnityEngine.Object) null)
      StringTable.GetPortraitD(this.portraitGraySprite, _cardId);
    // Wide portrait uses a 392 x 127 reference size.
    this.effectFrontScale.x = (float) this.portraitNormalSprite.width / 392f;
    this.effectFrontScale.y = (float) this.portraitNormalSprite.height / 127f;
    this.AttachFrontEffect(false);
  }

  public void SetPortraitD2(int _cardId, int _foilId)
  {
    this.SetCardId(_cardId);
    this.SetFoilId(_foilId);
    StringTable.GetPortraitD(this.portraitNormalSprite, _cardId);
    if ((UnityEngine.Object) this.portraitGraySprite != (UnityEngine.Object) null)
      StringTable.GetPortraitD(this.portraitGraySprite, _cardId);
    // Same portrait as SetPortraitD but measured against a 489 x 158 reference.
    this.effectFrontScale.x = (float) this.portraitNormalSprite.width / 489f;
    this.effectFrontScale.y = (float) this.portraitNormalSprite.height / 158f;
    this.AttachFrontEffect(false);
  }

  /// <summary>
  /// Sets neither card, foil nor scale, so the effect reuses the resource number and scale left by
  /// the previous call.
  /// </summary>
  public void SetPortraitD2_withoutEffect(int _cardId)
  {
    StringTable.GetPortraitD(this.portraitNormalSprite, _cardId);
    if ((UnityEngine.Object) this.portraitGraySprite != (UnityEngine.Object) null)
      StringTable.GetPortraitD(this.portraitGraySprite, _cardId);
    this.AttachFrontEffect(false);
  }

  public void SetBack(int _cardId, int _foilId)
  {
    this.SetCardId(_cardId);
    this.SetFoilId(_foilId);
    // Resource 0 shows the default back and AttackBackEffect hides the back effect.
    if (this.resourceId == 0)
      Util.SetSpriteName(this.backSprite, "Card_Back_01");
    else
      Util.SetSpriteName(this.backSprite, string.Format("Foil_{0}_Card_Back", (object) this.resourceId));
    this.AttackBackEffect();
  }

  public void SetFrameEffectVisible(bool _isActive)
  {
    // Transform is null when no front effect is attached or the prefab has no "frame" child.
    if (!((UnityEngine.Object) this.effectFrame.transform != (UnityEngine.Object) null))
      return;
    ((Component) this.effectFrame.transform).gameObject.SetActive(_isActive);
  }

  /// <summary>
  /// Frame sprites are not toggled here; the front effect is rebuilt so it uses the gray prefab and
  /// gray sprites.
  /// </summary>
  public void SetGray(bool _isGray)
  {
    this.SetComponentOnOff((Behaviour) this.portraitNormalSprite, !_isGray);
    this.SetComponentOnOff((Behaviour) this.portraitGraySprite, _isGray);
    this.SetComponentOnOff((Behaviour) this.gradeNormalSprite, !_isGray);
    this.SetComponentOnOff((Behaviour) this.gradeGraySprite, _isGray);
    this.AttachFrontEffect(_isGray);
  }

  private void SetComponentOnOff(Behaviour _component, bool _isEnabled)
  {
    if (!((UnityEngine.Object) _component != (UnityEngine.Object) null))
      return;
    _component.enabled = _isEnabled;
  }

  /// <summary>
  /// Only the effect instances are shown or hidden; the sprites are left alone.
  /// </summary>
  public void SetActive(bool _isVisible)
  {
    if ((UnityEngine.Object) this.effectFrontItem != (UnityEngine.Object) null)
      this.effectFrontItem.SetActive(_isVisible);
    if (!((UnityEngine.Object) this.effectBackItem != (UnityEngine.Object) null))
      return;
    this.effectBackItem.SetActive(_isVisible);
  }

  private void AttachFrontEffect(bool _isGray)
  {
    // RemoveFrontRenderEvent also removes the back callback, so it is added again when a back
    // effect is attached.
    this.RemoveFrontRenderEvent();
    if (this.effectBack.rendererList != null)
      this.AddBackRenderEvent();
    // Cleared first so a resource of 0 leaves no renderers for UpdateEffect to touch.
    this.effectPortrait.Clear();
    this.effectFrame.Clear();
    if (this.resourceId == 0)
    {
      if ((UnityEngine.Object) this.effectFrontItem != (UnityEngine.Object) null)
        this.effectFrontItem.SetActive(false);
    }
    else
    {
      // An existing instance of the other variant is destroyed; one of the same variant is reused.
      int num = !_isGray ? 1 : 2;
      if ((UnityEngine.Object) this.effectFrontItem != (UnityEngine.Object) null && this.effectFrontId != num)
      {
        UnityEngine.Object.Destroy((UnityEngine.Object) this.effectFrontItem);
        this.effectFrontItem = (GameObject) null;
      }
      this.effectFrontId = num;
      if ((UnityEngine.Object) this.effectFrontItem == (UnityEngine.Object) null)
      {
        GameObject gameObject = !_isGray ? this.effectNormalPrefab : this.effectGrayPrefab;
        this.effectFrontItem = ResourceManager.Instantiate(gameObject);
        this.effectFrontItem.transform.parent = this.transform;
        this.effectFrontItem.transform.localPosition = Vector3.zero;
        this.effectFrontItem.transform.localScale = Vector3.one;
      }
      // A missing child leaves that EffectItem without renderers, and UpdateEffect then skips it.
      this.effectPortrait.SetTransform(this.effectFrontItem.transform.Find("portrait"));
      this.effectFrame.SetTransform(this.effectFrontItem.transform.Find("frame"));
      // Hooked after the transforms are set, because AddFrontRenderEvent updates the effects at
      // once.
      this.AddFrontRenderEvent(_isGray);
      this.effectFrontItem.SetActive(true);
    }
  }

  private void AttackBackEffect()
  {
    this.RemoveBackRenderEvent();
    this.effectBack.Clear();
    if (this.resourceId == 0)
    {
      if (!((UnityEngine.Object) this.effectBackItem != (UnityEngine.Object) null))
        return;
      this.effectBackItem.SetActive(false);
    }
    else
    {
      // The back effect instance is created once and reused on later calls.
      if ((UnityEngine.Object) this.effectBackItem == (UnityEngine.Object) null)
      {
        this.effectBackItem = ResourceManager.Instantiate(this.effectBackPrefab);
        this.effectBackItem.transform.parent = this.transform;
        this.effectBackItem.transform.localPosition = Vector3.zero;
        this.effectBackItem.transform.localScale = Vector3.one;
      }
      this.effectBack.SetTransform(this.effectBackItem.transform);
      this.AddBackRenderEvent();
      this.effectBackItem.SetActive(true);
    }
  }

  private void AddFrontRenderEvent(bool _isGray)
  {
    // The pair chosen here drives the effect's alpha; a null gray sprite gets no callback.
    if (_isGray)
    {
      this.currentPortraitSprite = this.portraitGraySprite;
      this.currentFrameSprite = this.frameGraySprite;
    }
    else
    {
      this.currentPortraitSprite = this.portraitNormalSprite;
      this.currentFrameSprite = this.frameNormalSprite;
    }
    if ((UnityEngine.Object) this.currentPortraitSprite != (UnityEngine.Object) null)
    {
      UISprite currentPortraitSprite = this.currentPortraitSprite;
      // Delegate.Combine appends, so the earlier removal is what keeps the handler from being
      // added twice.
      currentPortraitSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Combine((Delegate) currentPortraitSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnPortraitSpriteRender));
    }
    if ((UnityEngine.Object) this.currentFrameSprite != (UnityEngine.Object) null)
    {
      UISprite currentFrameSprite = this.currentFrameSprite;
      currentFrameSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Combine((Delegate) currentFrameSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnFrameSpriteRender));
    }
    // Called with no material so scale and sorting order apply now; render queues wait for a real
    // render.
    this.OnPortraitSpriteRender((Material) null);
    this.OnFrameSpriteRender((Material) null);
  }

  private void AddBackRenderEvent()
  {
    if ((UnityEngine.Object) this.backSprite != (UnityEngine.Object) null)
    {
      UISprite backSprite = this.backSprite;
      backSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Combine((Delegate) backSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnBackSpriteRender));
    }
    this.OnBackSpriteRender((Material) null);
  }

  private void RemoveFrontRenderEvent()
  {
    if ((UnityEngine.Object) this.portraitNormalSprite != (UnityEngine.Object) null)
    {
      UISprite portraitNormalSprite = this.portraitNormalSprite;
      // Removal with a new delegate works because delegates compare equal by target and method.
      portraitNormalSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Remove((Delegate) portraitNormalSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnPortraitSpriteRender));
    }
    if ((UnityEngine.Object) this.portraitGraySprite != (UnityEngine.Object) null)
    {
      UISprite portraitGraySprite = this.portraitGraySprite;
      portraitGraySprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Remove((Delegate) portraitGraySprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnPortraitSpriteRender));
    }
    if ((UnityEngine.Object) this.frameNormalSprite != (UnityEngine.Object) null)
    {
      UISprite frameNormalSprite = this.frameNormalSprite;
      frameNormalSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Remove((Delegate) frameNormalSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnFrameSpriteRender));
    }
    if ((UnityEngine.Object) this.frameGraySprite != (UnityEngine.Object) null)
    {
      UISprite frameGraySprite = this.frameGraySprite;
      frameGraySprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Remove((Delegate) frameGraySprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnFrameSpriteRender));
    }
    if (!((UnityEngine.Object) this.backSprite != (UnityEngine.Object) null))
      return;
    UISprite backSprite = this.backSprite;
    backSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Remove((Delegate) backSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnBackSpriteRender));
  }

  private void RemoveBackRenderEvent()
  {
    if (!((UnityEngine.Object) this.backSprite != (UnityEngine.Object) null))
      return;
    UISprite backSprite = this.backSprite;
    backSprite.onRender = (UIDrawCall.OnRenderCallback) Delegate.Remove((Delegate) backSprite.onRender, (Delegate) new UIDrawCall.OnRenderCallback(this.OnBackSpriteRender));
  }

  /// <summary>
  /// Looks up or creates the wrapper for a material's shader; returns null for unknown shaders.
  /// </summary>
  private FoilCardItem.IBaseShader GetBaseShader(Material _material)
  {
    FoilCardItem.IBaseShader ibaseShader = (FoilCardItem.IBaseShader) null;
    if (!this.shaderTable.TryGetValue(_material, out ibaseShader))
    {
      string name = ((UnityEngine.Object) _material.shader).name;
      // Matched by substring of the shader name.
      if (name.Contains("SWFx/[EX] Turbulence Alpha Blended"))
        ibaseShader = (FoilCardItem.IBaseShader) new FoilCardItem.TurbulenceAlphaBlendedShader(_material);
      else if (name.Contains("SWFx/[EX] distort_scroll"))
        ibaseShader = (FoilCardItem.IBaseShader) new FoilCardItem.DistortScrollShader(_material);
      if (ibaseShader == null)
        return (FoilCardItem.IBaseShader) null;
      this.shaderTable[_material] = ibaseShader;
    }
    return ibaseShader;
  }

  private void UpdateEffect(
    UISprite _sprite,
    FoilCardItem.EffectItem _effect,
    Material _src,
    int _queue,
    Vector2 _scaleSprite)
  {
    // No renderers means the effect is absent or cleared.
    if (_effect.rendererList == null)
      return;
    // 1/450. Example: lossyScale.x 0.0022222223 and sprite scale 0.5 give a local x scale of 0.5.
    float num = 0.0022222223f;
    Vector3 one = Vector3.one;
    one.x = this.transform.lossyScale.x / num * _scaleSprite.x;
    one.y = this.transform.lossyScale.y / num * _scaleSprite.y;
    // Depth follows the vertical scale.
    one.z = one.y;
    // A negative x scale mirrors the particles.
    if (this.isFlipHorizontally)
      one.x *= -1f;
    for (int index1 = 0; index1 < _effect.rendererList.Length; ++index1)
    {
      ParticleSystemRenderer renderer = _effect.rendererList[index1];
      ((Component) renderer).transform.localScale = one;
      ((Renderer) renderer).sortingOrder = this.sortingOrder;
      // Renderer.materials returns this renderer's own material instances, so the changes below do
      // not touch shared assets.
      foreach (Material material in ((Renderer) renderer).materials)
      {
        if ((UnityEngine.Object) _src != (UnityEngine.Object) null)
          material.renderQueue = _src.renderQueue + _queue;
        if ((UnityEngine.Object) _sprite != (UnityEngine.Object) null)
        {
          FoilCardItem.IBaseShader baseShader = this.GetBaseShader(material);
          if (baseShader != null)
            baseShader.SetAlpha(material, !_sprite.isVisible ? 0.0f : _sprite.finalAlpha);
        }
      }
    }
  }

  /// <summary>
  /// Unhooks so the sprites do not call into this destroyed component.
  /// </summary>
  private void OnDestroy()
  {
    this.RemoveFrontRenderEvent();
    this.RemoveBackRenderEvent();
  }

  private void OnPortraitSpriteRender(Material _material)
  {
    this.UpdateEffect(this.currentPortraitSprite, this.effectPortrait, _material, -1, this.effectFrontScale);
  }

  private void OnFrameSpriteRender(Material _material)
  {
    this.UpdateEffect(this.currentFrameSprite, this.effectFrame, _material, 1, this.effectFrontScale);
  }

  private void OnBackSpriteRender(Material _material)
  {
    // No sprite is passed, so the back effect gets scale and queue but no alpha fade.
    this.UpdateEffect((UISprite) null, this.effectBack, _material, 1, this.effectBackScale);
  }

  /// <summary>
  /// Struct held in fields: Clear and SetTransform change the field itself, while UpdateEffect
  /// receives a copy.
  /// </summary>
  public struct EffectItem
  {
    public Transform transform;
    public ParticleSystemRenderer[] rendererList;

    public void Clear()
    {
      this.transform = (Transform) null;
      this.rendererList = (ParticleSystemRenderer[]) null;
    }

    public void SetTransform(Transform _transform)
    {
      this.transform = _transform;
      // A null transform leaves rendererList as it was, which is null after Clear.
      if (!((UnityEngine.Object) this.transform == (UnityEngine.Object) null))
        this.rendererList = ((Component) _transform).GetComponentsInChildren<ParticleSystemRenderer>();
    }
  }

  public interface IBaseShader
  {
    void SetAlpha(Material _material, float _value);
  }

  /// <summary>
  /// Fades the _LightenMain value between 0 and the material's starting value.
  /// </summary>
  public class TurbulenceAlphaBlendedShader : FoilCardItem.IBaseShader
  {
    private int lightenMainId;
    private float lightenMain;

    public TurbulenceAlphaBlendedShader(Material _material)
    {
      this.lightenMainId = Shader.PropertyToID("_LightenMain");
      // Starting value is read once, so repeated fades scale from it rather than from an already
      // faded value.
      this.lightenMain = _material.GetFloat(this.lightenMainId);
    }

    public void SetAlpha(Material _material, float _value)
    {
      _material.SetFloat(this.lightenMainId, Mathf.Lerp(0.0f, this.lightenMain, _value));
    }
  }

  /// <summary>
  /// Fades only the alpha of _MainColor, keeping its RGB.
  /// </summary>
  public class DistortScrollShader : FoilCardItem.IBaseShader
  {
    private int mainColorId;
    private Color mainColor;

    public DistortScrollShader(Material _material)
    {
      this.mainColorId = Shader.PropertyToID("_MainColor");
      this.mainColor = _material.GetColor(this.mainColorId);
    }

    public void SetAlpha(Material _material, float _value)
    {
      Color color = this.mainColor;
      // Example: starting alpha 0.8 at sprite alpha 0.5 gives 0.4.
      color.a = Mathf.Lerp(0.0f, this.mainColor.a, _value);
      _material.SetColor(this.mainColorId, color);
    }
  }
}
