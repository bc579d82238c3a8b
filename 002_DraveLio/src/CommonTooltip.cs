/*
 * Shows and hides an NGUI tooltip by toggling its GameObject. Opening activates the object, then
 * runs a coroutine that keeps child widgets nearly transparent for one frame before restoring them
 * and re-anchoring the background. On each enable, the panel's depth is set relative to the
 * nearest parent panel.
 */
using System.Collections;
using UnityEngine;

public class CommonTooltip : MonoBehaviour
{
    [SerializeField]
    protected UISprite          backgroundSprite;

    [SerializeField]
    private UIPanel             panel;
    
    [SerializeField]
    private int                 depth;

    private Coroutine           showCoroutine;

    /// <summary>
    /// 1 means the widgets are at normal alpha. 0 means they were dimmed and not yet restored.
    /// </summary>
    private int                 flag = 1;

    //
    // Unity Legacy Methods
    //
    public virtual void Awake()
    {
        if( panel == null )
        {
            panel = GetComponent<UIPanel>();
        }
    }

    //
    // Private Methods
    //
    private IEnumerator ShowAsync()
    {
        UIWidget[] _list = GetComponentsInChildren<UIWidget>();

        // Skipping the dim when flag is 0 avoids dimming twice if an earlier run was stopped
        // before restoring. An alpha of 1 becomes 0.01, and the later ×100 brings it back to 1.
        if( flag == 1 )
        {
            for( int i = 0; i < _list.Length; i++ )
            {
                _list[i].alpha *= 0.01f;
            }
            flag = 0;
        }
                        
        yield return null;
        
        for( int i = 0; i < _list.Length; i++ )
        {
            _list[ i ].alpha *= 100;
        }
        flag = 1;

        ResizeBackground();
    }

    //
    // Public Methods
    //
    public virtual void Open()
    {
        // Show comes first because a coroutine cannot start on an inactive GameObject.
        Show();

        if( showCoroutine != null )
        {
            StopCoroutine( showCoroutine );
        }
        showCoroutine = StartCoroutine( ShowAsync() );
    }

    public virtual void Close()
    {
        if( showCoroutine != null )
        {
            StopCoroutine( showCoroutine );
        }

        Hide();
    }

    protected virtual void Show()
    {
        gameObject.SetActive( true );
    }
    

    protected virtual void Hide()
    {
        gameObject.SetActive( false );
    }

    protected virtual void ResizeBackground()
    {
        if( backgroundSprite != null )
        {
            backgroundSprite.ResetAndUpdateAnchors();
        }
    }

    void OnEnable()
    {
        if( panel == null )
        {
            return;
        }

        var _parent = this.transform.parent;

        if( _parent != null )
        {
            // Searching from the parent skips this object's own panel. For example, a parent depth
            // of 5 plus depth 2 gives 7.
            var parentPanel = _parent.GetComponentInParent<UIPanel>();

            if( parentPanel != null )
            {
                panel.depth = parentPanel.depth + depth;
            }
        }

    }

    void OnDestroy()
    {
        if( showCoroutine != null )
        {
            StopCoroutine( showCoroutine );
        }
    }
}
