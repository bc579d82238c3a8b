using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes' UI roots that are loaded (MainSystem.ui): the main scene's shared UI (popups,
/// menu, model) and its UI camera, set by Main, and every SceneUIRoot, which adds itself on Awake
/// and removes itself on destroy. The root added last is the current scene.
/// </summary>
public class UI
{
    public Main main;
    public UICamera camera;

    private readonly List<SceneUIRoot> roots = new List<SceneUIRoot>();

    /// <summary>
    /// The UI's virtual height (the active height of the current scene's UIRoot), by which NGUI
    /// scales the UI to the screen: a UI object's world scale is 2 / height.
    /// </summary>
    public static int height
    {
        get
        {
            SceneUIRoot scene = MainSystem.ui != null ? MainSystem.ui.current : null;
            UIRoot root = scene != null ? scene.GetComponent<UIRoot>() : null;
            if (root == null && UIRoot.list.Count > 0)
            {
                root = UIRoot.list[0];
            }
            return root != null ? root.activeHeight : Screen.height;
        }
    }

    public SceneUIRoot current
    {
        get { return roots.Count > 0 ? roots[roots.Count - 1] : null; }
    }

    public void Add(SceneUIRoot root)
    {
        roots.Remove(root);
        roots.Add(root);
    }

    public void Remove(SceneUIRoot root)
    {
        roots.Remove(root);
    }

    /// <summary>Forgets the scene roots; the main UI stays.</summary>
    public void Clear()
    {
        roots.Clear();
    }

    /// <summary>The most recently added root of type T, or null when none is loaded.</summary>
    public T Get<T>() where T : SceneUIRoot
    {
        for (int i = roots.Count - 1; i >= 0; i--)
        {
            T root = roots[i] as T;
            if (root != null)
            {
                return root;
            }
        }
        return null;
    }
}
