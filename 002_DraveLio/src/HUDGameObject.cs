/*
 * Places a marker with an icon and particles under HUDRoot and makes it follow a world target,
 * keyed by an ID. Init reparents and resets the object, configures the follower and activates it,
 * which runs OnEnable. In Off_Tutorial mode, OnEnable subscribes HideParticle and ReturnParticle
 * to the tutorial's skip popup and movie events, so the particles are hidden while either is
 * shown. OnDisable removes the same handlers.
 */
using UnityEngine;

public class HUDGameObject : MonoBehaviour
{
    /*
     * Inspecter
     */
    [SerializeField]
    private UIFollowTarget follow;

    [SerializeField]
    private ParticleSystem[] particles;
    public UISprite icon;

    /*
     * Class
     */
    protected int objectID;
    public int ID { get { return objectID; } }
    public void Init(int id, Transform target, float height)
    {
        objectID = id;

        // The object is put under HUDRoot first, so the unit localScale set below is relative to
        // HUDRoot.
        transform.parent = HUDRoot.go.transform;
        transform.position = Vector3.zero;
        transform.localScale = Vector3.one;

        follow.target = target;
        follow.gameCamera = Camera.main;
        follow.uiCamera = MainSystem.ui.camera.cachedCamera;
        follow.height = height;
        follow.enabled = true;

        gameObject.SetActive(true);
    }

    public void OnEnable()
    {
        if (particles == null || MainSystem.level.mode != BattleEnum.Off_Tutorial)
            return;

        // If the tutorial screen is absent, no handlers are attached.
        var tutorial = MainSystem.ui.Get<TutorialGame>();
        if (tutorial != null)
        {
            tutorial.OpenSkipPopup += HideParticle;
            tutorial.CancelSkipPopup += ReturnParticle;

            if (tutorial.easyMovieTexture != null)
            {
                tutorial.easyMovieTexture.Active += HideParticle;
                tutorial.easyMovieTexture.InActive += ReturnParticle;
            }
        }
    }

    public void OnDisable()
    {
        if (particles == null || MainSystem.level.mode != BattleEnum.Off_Tutorial)
            return;

        var tutorial = MainSystem.ui.Get<TutorialGame>();
        if (tutorial != null)
        {
            tutorial.OpenSkipPopup -= HideParticle;
            tutorial.CancelSkipPopup -= ReturnParticle;

            if (tutorial.easyMovieTexture != null)
            {
                tutorial.easyMovieTexture.Active -= HideParticle;
                tutorial.easyMovieTexture.InActive -= ReturnParticle;
            }
        }
    }

    public void HideParticle()
    {
        if (particles != null)
        {
            for (int i = 0; i < particles.Length; ++i)
            {
                particles[i].gameObject.SetActive(false);
            }
        }
    }

    public void ReturnParticle()
    {
        if (particles != null)
        {
            for (int i = 0; i < particles.Length; ++i)
            {
                particles[i].gameObject.SetActive(true);
            }
        }
    }

    public void DestroyObject()
    {
        // Destroying an active object runs OnDisable, which removes the tutorial handlers.
        Destroy(gameObject);
    }
}
