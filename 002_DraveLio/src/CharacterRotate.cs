/*
 * Rotates a part of the lobby character model by touch. On press it caches the model and its
 * camera and picks, as the target, the collider whose screen rectangle contains the pointer.
 * Dragging turns that target directly, and Update keeps turning it about its local Y axis by a
 * horizontal amount that decays each frame. A click plays the touch animation on the SimpleActor
 * above the target.
 */
using UnityEngine;

public class CharacterRotate : MonoBehaviour
{
    public float Damping = 100f;
    public float AnimFade = 0.3f;
    public float AccSpeed = 5f;

    public bool IsRestrictedHorizontally;
    public bool IsRestrictedVertically = true;

    private Transform target;
    private float deltaX;
    private float deltaXDiff;
    private Character character;
    private Camera charCam;

    void OnPress(bool isDown)
    {
        if (isDown)
        {
            if (charCam == null)
                charCam = MainSystem.ui.main.Model.camera;
            if (character == null)
                character = MainSystem.ui.main.Model;
            {
                target = GetRotateRoot();
            }
        }
    }

    void OnClick()
    {
        if (target == null)
            target = GetRotateRoot();
        if (target != null)
        {
            character.ShowTouchAni(target.GetComponentInParent<SimpleActor>());
        }
    }

    void OnDrag(Vector2 _delta)
    {
        if (target != null)
        {
            if(IsRestrictedHorizontally)
                _delta.x = 0f;
            if(IsRestrictedVertically)
                _delta.y = 0f;

            // The turn is the rotation from a back vector of length Damping to that vector offset
            // by the drag. With delta.x 10 and Damping 100 it is about atan(10/100), roughly 5.7
            // degrees, so a larger Damping gives a smaller turn.
            Vector3 x = Vector3.back * Damping;
            Vector3 y = x + (Vector3)_delta;
            {
                // The last horizontal drag is kept so AccRotate can carry on the motion after the
                // drag.
                deltaX = _delta.x;
                target.localRotation = Quaternion.FromToRotation(x, y) * target.localRotation;
            }
        }
    }

    void Update()
    {
        AccRotate();
    }

    void AccRotate()
    {
        if (target != null)
        {
            if(System.Math.Abs(deltaX) > 0.01f)
            {
                // Each frame turns by -deltaX·AccSpeed·dt and adds that to deltaX, shrinking it
                // geometrically. With deltaX 10, AccSpeed 5 and dt 0.02, the turn is -1 and deltaX
                // becomes 9; below 0.01 it snaps to zero.
                deltaXDiff = TimerManager.deltaTime * -deltaX * AccSpeed;
                target.Rotate(0, deltaXDiff, 0, Space.Self);
                deltaX += deltaXDiff;
            }
            else
            {
                deltaX = 0f;
            }
        }
    }

    Transform GetRotateRoot()
    {
        // Returns null until OnPress has cached both the camera and the model.
        if (charCam == null || character == null)
            return null;

        // Rectangles are rebuilt first because the model may have moved since they were last
        // computed.
        ResetCharColliderRect();

        Vector3 _viewportPos = charCam.ScreenToViewportPoint(Input.mousePosition);
        Vector2 _touchPos = new Vector2(_viewportPos.x, _viewportPos.y);

        // The first rectangle containing the pointer's viewport position wins. Colliders and
        // CollidersRects are matched by index.
        for (int i = 0; i < character.CollidersRects.Count; ++i)
        {
            if (character.CollidersRects[i].Contains(_touchPos))
            {
                return character.Colliders[i].transform;
            }
        }

        return null;
    }

    void ResetCharColliderRect()
    {
        for (int i = 0; i < character.Colliders.Count; ++i)
        {
            // Writes by index, so CollidersRects needs at least as many entries as Colliders.
            character.CollidersRects[i] = character.RectByCollider(character.Colliders[i]);
        }
    }
}
