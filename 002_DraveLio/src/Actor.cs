/*
 * Exposes the actor's scene-facing properties: transform, game object, name, speed, position and
 * visibility. When a Unit has been bound through Init(Unit), these are routed through that Unit.
 * The actor's root is its parent transform when it has one, so movement and lookups act on that
 * parent rather than on the component's own object. Visible switches the model that the Init
 * methods instantiate, so it needs that setup to have run first.
 */
using UnityEngine;

public partial class Actor : MonoBehaviour, IActor
{
    public Transform transform
    {
        get
        {
            // Caches the parent transform when one exists, otherwise the component's own
            // transform; the result is fixed after the first read even if the hierarchy later
            // changes.
            if (mTrans == null) mTrans = base.transform.parent != null ? base.transform.parent : base.transform;
            return mTrans;
        }
    }

    public GameObject cachedGameObject
    {
        get
        {
            // Comes from the resolved transform, so with a parent this is the parent's GameObject,
            // not the one this component sits on.
            if (mGameObject == null) mGameObject = transform.gameObject;
            return mGameObject;
        }
    }

    public float speed
    {
        get
        {
            // An actor with no bound Unit reports zero speed.
            if (parent == null)
                return 0;

            return parent.property.MoveSpeed;
        }
    }

    public float currSpeed { get; set; }

    public Vector3 position
    {
        get { return transform.position; }
        set
        {
            // With a Unit bound, the write goes through the Unit so it can apply its own
            // positioning; only unbound actors move their transform directly.
            if (parent == null)
                transform.position = value;
            else
                parent.SetPosition(value);
        }
    }

    public bool Visible
    {
        get
        {
            return mObject.activeSelf;
        }
        set
        {
            // Only acts on an actual change, so setting the same value twice does not re-trigger
            // effects or the pose reset.
            if (mObject.activeSelf != value)
            {
                mObject.SetActive(value);

                if (effectCtrl != null)
                {
                    effectCtrl.ShowDefaultEffect(value);
                    effectCtrl.ShowCustomEffectData(value);
                }

                // On becoming visible the model is posed at the first frame of "wait", so it does
                // not reappear in whatever pose it was hidden in.
                if (value == true)
                    SetAnimationSample(animationCtrl, animation, "wait");
            }
        }
    }

    private Transform mTrans;
    private GameObject mGameObject;
    public string name
    {
        get
        {
            // Reports the Unit's name when bound; realObjectName always gives this object's own
            // name.
            if (parent != null)
                return parent.name;

            return base.name;
        }
    }


    public string realObjectName
    {
        get
        {
            return base.name;
        }
    }

    public CallMessageData[] messageDatas
    {
        get
        {
            // Null when no event asset is assigned.
            if (callMessageEvent != null)
                return callMessageEvent.datas;

            return null;
        }
    }

    public CallMessageEventAsset callMessageEvent;

    /// <summary>
    /// One scratch vector shared by every actor, reused when turning toward projectile targets.
    /// </summary>
    static Vector3 lookAtPosition=Vector3.zero;
}
