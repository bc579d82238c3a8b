/*
 * Darkens the screen with a plane that keeps a hole over the player's leader. Init fills missing
 * cameras, gives the object its own copy of the blind material, finds the leader and scales the
 * plane to the UI camera. Start then fades from BrightColor to BlindColor with DOTween. Each frame
 * SetHole writes _MainTex_ST from the leader's screen position, and SetBlind(false) fades back and
 * destroys the material copy and the object.
 */
using DG.Tweening;
using UnityEngine;


[ExecuteInEditMode]
public class BlindEffect : MonoBehaviour
{
    // -- 블라인드 효과주는 카메라
    [SerializeField]
    Camera UICam;
    // -- 캐릭이 비치되는 카메라.
    [SerializeField]
    Camera CharCam;
    [SerializeField]
    Transform myLeader;

    Material _BlindMat;
    [SerializeField]
    Material BlindMat;
    [SerializeField]
    string MatProperty = "_TintColorA";
    [SerializeField]
    Color BrightColor = Color.white;
    [SerializeField]
    Color BlindColor= Color.black;

    [SerializeField]
    float Desolve = 1.5f;
    [SerializeField]
    Ease EaseType = Ease.Linear;



    [SerializeField]
    float HoleSize = 1.0f;

    float inversHoleSize
    {
        get
        {
            return 1f/HoleSize;
        }
        set
        {
            HoleSize = value;
        }
    }
  [SerializeField]
    Vector2 holeRatio = Vector2.one;

  [SerializeField]
    Vector2 holeOffset = Vector2.zero;

    Vector4 TileOffset = Vector4.one;
    [SerializeField]
    AnimationCurve zFactor;

    [SerializeField]
    float zFactorScale = 1.0f/1000f;

    [SerializeField]
     Vector3 myLeaderScreenPos;


    void Start()
    {
        Init();
        SetBlind(true);
    }

    void Update()
    {
        SetHole();
        
    }

    public void Init()
    {
        gameObject.SetActive(true);

        if (UICam == null)
        {
            
            UICam = MainSystem.ui.camera.GetComponent<Camera>();
        }
        if (CharCam == null)
        {
            CharCam = Camera.main;
        }

        // The null check stops repeated Init calls from making more copies; SetBlind destroys this
        // copy, not the shared asset.
        if (_BlindMat == null && BlindMat != null)
        {
            var blindMat = Instantiate(BlindMat);
            GetComponent<Renderer>().sharedMaterial = blindMat;
            _BlindMat = blindMat;
            // 별도의 블라인드 머티리얼 할당. 블라인드 해제후 메모리 누수 방지
            
        }
        SetMyLeader();
        PlaneFitToUICam();
    }

    public void SetMyLeader()
    {
        Unit myUnit = UnitManager.GetPlayerUnit(true);
        if (myUnit != null)
        {
            
            myLeader = myUnit.transform;
            
        }
    }
    public void PlaneFitToUICam()
    {
        // Example: orthographicSize 5 on a 1920x1080 camera gives s = 1 and a scale of about 1.778
        // by 1. The 1.001 factor slightly enlarges it, and the parent's inverse transform converts
        // it to local scale.
        var s = UICam.orthographicSize*2*0.1f ;
        var scale = new Vector3(s * ((float)UICam.pixelWidth / UICam.pixelHeight), 1.0f, s) * 1.001f;
        if (transform.parent != null)
        {
            scale = transform.parent.InverseTransformVector(scale);
        }
        transform.localScale = scale;
    }

    private void SetHole()
    {
        if (myLeader == null)
        {
            return;
        }
        if (_BlindMat == null)
        {
            return;
        }

        myLeaderScreenPos = CharCam.WorldToScreenPoint(myLeader.position);
        // Tiling shrinks as the curve value at the leader's camera depth grows, which stretches
        // the texture and widens the hole.
        float tileSizeY = inversHoleSize / (zFactor.Evaluate(myLeaderScreenPos.z) * zFactorScale);

        TileOffset.x = tileSizeY * holeRatio.x;
        TileOffset.y = tileSizeY * holeRatio.y;

        // This reduces to 0.5 − Tx + u·Tx, where u is the leader's screen fraction. At screen
        // centre with Tx = 2 it gives −0.5, so UV 0.5 still samples texture coordinate 0.5.
        TileOffset.z = (1f - TileOffset.x) * 0.5f + ( myLeaderScreenPos.x / UICam.pixelWidth) * TileOffset.x + TileOffset.x * -0.5f + holeOffset.x;
        TileOffset.w = (1f - TileOffset.y) * 0.5f + ( myLeaderScreenPos.y / UICam.pixelHeight) * TileOffset.y + TileOffset.y * -0.5f + holeOffset.y;

        _BlindMat.SetVector("_MainTex_ST", TileOffset);
    }

    public void SetBlind(bool blind)
    {
        if (blind)
        {
            // Killing running tweens and resetting the start colour makes each fade begin from a
            // known colour.
            _BlindMat.DOKill();
            _BlindMat.SetColor(MatProperty, BrightColor);
            gameObject.SetActive(true);
            _BlindMat.DOColor(BlindColor, MatProperty, Desolve)
                .SetEase(EaseType);
        }
        else
        {
            _BlindMat.DOKill();
            _BlindMat.SetColor(MatProperty, BlindColor);
            _BlindMat.DOColor(BrightColor, MatProperty, Desolve)
                .SetEase(EaseType).OnComplete(()=>
                                              {
                                                  Destroy(_BlindMat);
                                                  Destroy(gameObject);
                                              });
        }
    }
}
