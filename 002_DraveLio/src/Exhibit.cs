/*
 * Builds and sets up exhibits: a shared base prefab with, in most cases, the unit's renderer
 * prefab parented beneath it. The static coroutines load the base, optionally load and attach the
 * renderer, fill in the card and entity properties, call Init and leave the object inactive,
 * reporting the result through the output holder. Init places the exhibit, applies the hologram
 * material when an actor exists, turns off every collider and shows the attack range object for
 * cards that need it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Exhibit : MonoBehaviour
{
    /// <summary>
    /// Cached by the transform property below.
    /// </summary>
    Transform mTrans;
    CardProperty cardProp;
    EntityProperty entityProp;
    public Actor actor { get; private set; }

    GameEntityMajorType UnitType;

    List<Exhibit> UnitList = new List<Exhibit>();
    int UnitId = -1;

    [SerializeField] MeshRenderer hologramRenderer;
    [SerializeField] GameObject attackRange;

    public int FormationID { get { return cardProp.COUNT_PRESET; } }
    public float UnitSize { get { return cardProp.UNIT_SIZE.Value; } }
    public int LandingType { get { return cardProp.LANDING_TYPE; } }
    /// <summary>
    /// Maps LANDING_TYPE to tile search flags. A value of 0, or any unlisted value, gives NONE; 1
    /// combines four flags; 2 is terrain only; 3 adds bitmap to terrain.
    /// </summary>
    public Tile.SearchEnum SearchType
    {
        get
        {
            switch (LandingType)
            {
                default:
                case 0: return Tile.SearchEnum.NONE;
                case 1: return Tile.SearchEnum.BITMAP | Tile.SearchEnum.UNIT | Tile.SearchEnum.STRUCTURE | Tile.SearchEnum.TOWERAREA;
                case 2: return Tile.SearchEnum.TERRAIN;
                case 3: return Tile.SearchEnum.BITMAP | Tile.SearchEnum.TERRAIN;
            }
        }
    }
    public List<Exhibit> UNIT_LIST { get { return UnitList; } }
    public int UNIT_ID { get { return UnitId; } }
    public GameEntityMajorType UNIT_TYPE { get { return (GameEntityMajorType)cardProp.TYPE.Value; } }
    public string PREFAB_NAME { get { return entityProp.PREFAB_NAME; } }


    /// <summary>
    /// Hides the inherited transform and caches it on the first read.
    /// </summary>
    public new Transform transform { get {
            if (mTrans == null)
            {
                mTrans = base.transform;
            }
            return mTrans;
        } }


    public void Init(Vector3 center)
    {
        // actor is null for exhibits built by CreateAttackRangeAsync, so the actor setup is
        // skipped for them.
        if (actor != null)
        {
            actor.Init();
            SetMaterial();
        }

        transform.position = center;

        // Turns off every collider under the object, including those of the attached renderer.
        SetColliderOff();

        attackRange.SetActive(false);
        if (ExhibitRoot.NeedShowAttackRange(cardProp.CREATE_EFFECT))
        {
            attackRange.SetActive(true);
            float range = GameBridge.GetMaxSkillRange(cardProp.CARD_ID);
            range += cardProp.UNIT_SIZE.Value;
            // The scale is a diameter: skill range plus unit size, doubled. A skill range of 3 and
            // a unit size of 0.5 give 3.5, so the scale is 7 on each axis.
            Vector3 rangeScale = Vector3.one * (range * 2);
            attackRange.transform.localScale = rangeScale;
        }
    }

    public void SetPosition(Vector3 pos)
    {
        transform.localPosition = pos;
    }

    public void SetMaterial()
    {
        if (actor == null || actor.materialCtrl == null)
            return;

        actor.materialCtrl.SetForcedMaterial(actor, hologramRenderer);
    }

    public void SetColliderOff()
    {
        var list = transform.GetComponentsInChildren<Collider>();
        foreach (var item in list)
        {
            item.enabled = false;
        }
    }

    /// <summary>
    /// Runs as a coroutine. output.exhibit is set to null on any load failure, and to the new,
    /// inactive exhibit on success.
    /// </summary>
    public static IEnumerator CreateExhibitAsync(Vector3 center, CardProperty cardProp, EntityProperty entityProp, ExhibitRoot.AsyncExhibit output)
    {
        GameObject objBase      = null;
        GameObject objRenderer  = null;

        var asyncData = new ResourceManager.AsyncResource();
        yield return ResourceManager.LoadAsync<GameObject>( "exhibit_base.prefab", asyncData );
        if(asyncData.asset == null)
        {
            Debug.LogError("[RESOURCE] Not found prefab (Exhibit_base)");
            output.exhibit = null;
            yield break;
        }
        objBase = asyncData.asset as GameObject;
        // Clears the holder's reference once the prefab has been taken.
        asyncData.asset = null;

        // For FACTION 3, a team-specific prefab for UnitManager.MyTeam is tried first. If that is
        // not found, or for any other faction, the generic prefab path is used.
        if ( cardProp.FACTION.Value == 3 )
        {
            string prefabPath = Unit.GetPrefabPath(entityProp.PREFAB_NAME, UnitManager.MyTeam);
            objRenderer = ResourceManager.Load<GameObject>(prefabPath);
        }

        if (objRenderer == null)
        {
            string prefabPath = Unit.GetPrefabPath(entityProp.PREFAB_NAME);
            objRenderer = ResourceManager.Load<GameObject>(prefabPath);
        }


        if (objRenderer == null)
        {
            Debug.LogError("[RESOURCE] Not found prefab");
            output.exhibit = null;
            yield break;
        }

        GameObject baseObj = ResourceManager.Instantiate(objBase);
        // Waits one frame between the two instantiations, splitting the work over two frames.
        yield return null;
        GameObject rendererObj = ResourceManager.Instantiate(objRenderer);
        rendererObj.SetParent(baseObj);

        // For card TYPE 6 the renderer's rotation is reset to identity.
        if ( 6 == cardProp.TYPE.Value )
        {
            rendererObj.transform.rotation = Quaternion.identity;
        }

        // The properties are assigned before Init, because Init reads cardProp for the attack
        // range check.
        var exhibit = baseObj.GetComponent<Exhibit>();
        exhibit.cardProp    = cardProp;
        exhibit.entityProp  = entityProp;
        exhibit.actor       = rendererObj.GetComponent<Actor>();
        exhibit.UnitType    = (GameEntityMajorType)cardProp.TYPE.Value;
        exhibit.Init(center);
        // Left inactive; activating it is up to the caller.
        exhibit.gameObject.SetActive(false);

        output.exhibit = exhibit;
    }

    /// <summary>
    /// Same as CreateExhibitAsync but without a renderer. actor stays null, so only the base prefab
    /// with its attack range object is built.
    /// </summary>
    public static IEnumerator CreateAttackRangeAsync(Vector3 center, CardProperty cardProp, EntityProperty entityProp, ExhibitRoot.AsyncExhibit output)
    {
        GameObject objBase = null;

        var asyncData = new ResourceManager.AsyncResource();
        yield return ResourceManager.LoadAsync<GameObject>("exhibit_base.prefab", asyncData);
        if (asyncData.asset == null)
        {
            Debug.LogError("[RESOURCE] Not found prefab (Exhibit_base)");
            output.exhibit = null;
            yield break;
        }
        objBase = asyncData.asset as GameObject;
        asyncData.asset = null;

        GameObject baseObj = ResourceManager.Instantiate(objBase);
        yield return null;

        var exhibit = baseObj.GetComponent<Exhibit>();
        exhibit.cardProp    = cardProp;
        exhibit.entityProp  = entityProp;
        exhibit.UnitType    = (GameEntityMajorType)cardProp.TYPE.Value;
        exhibit.Init(center);
        exhibit.gameObject.SetActive(false);

        output.exhibit      = exhibit;
    }

}
