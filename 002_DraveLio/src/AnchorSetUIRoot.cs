/*
 * When enabled, finds the root object named "UI Root" in this object's own scene and anchors the
 * widget to it. Each side uses a serialized relative position and a pixel offset. Only root
 * objects are searched, and the first match is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnchorSetUIRoot : MonoBehaviour
{
    [SerializeField]
    [Header("left Target = 0, Right Target = 1, Bottom Target = 0, Top Target = 1")]
    private UIWidget widget;
    [SerializeField]
    private float leftTarget;
    [SerializeField]
    private int left;
    [SerializeField]
    private float rightTarget;
    [SerializeField]
    private int right;
    [SerializeField]
    private float topTarget;
    [SerializeField]
    private int top;
    [SerializeField]
    private float bottomTarget;
    [SerializeField]
    private int bottom;

    private void OnEnable()
    {
        Transform UIRootTransform;

        Scene currentScene = gameObject.scene;

        var rootList = currentScene.GetRootGameObjects();
        UIRootTransform = null;
        foreach (var gameObj in rootList)
        {
            if (gameObj.name == "UI Root")
                UIRootTransform = gameObj.transform;
            if (null != UIRootTransform)
                break;
        }

        // The SetAnchor arguments go left, bottom, right, top, with each relative value followed
        // by its pixel offset.
        widget.SetAnchor(UIRootTransform.gameObject, leftTarget, left, bottomTarget, bottom, rightTarget, right, topTarget, top);
    }
}
