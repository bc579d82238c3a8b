/*
 * Turns this object to point from one player unit toward another and tints its first child's
 * material with FriendColor or EnemyColor, depending on whether the two units share a team.
 * Initialze must succeed first. If either unit is missing it returns early and leaves both ids at
 * -1. OnUpdate, called from outside, hides the object whenever either unit can no longer be found
 * and otherwise turns it toward the target.
 */
using System;
using UnityEngine;

public class LeaderTracer : MonoBehaviour {

    int ownEntityID = -1;
    int targetID = -1;

    TeamType team;
    Transform ownTrans;
    Transform targetTrans;
    Vector3 direct;

    public Color FriendColor;
    public Color EnemyColor;
    public void Initialze(int _ownEntityID, int _targetEntityID)
    {
        Unit own = UnitManager.GetPlayerUnit(_ownEntityID);
        if (own == null) { return;  }

        Unit target = UnitManager.GetPlayerUnit(_targetEntityID);
        if (target == null) { return; }

        ownEntityID = _ownEntityID;
        targetID = _targetEntityID;

        ownTrans = own.transform;
        targetTrans = target.transform;

        team = target.team;

        // The shader property id is looked up on every call.
        int _hideColor = Shader.PropertyToID("_HideColor");

        if (own.team == target.team)
        {
            transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].SetColor(_hideColor, FriendColor);
        }
        else
        {
            transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].SetColor(_hideColor, EnemyColor);
        }
    }

    public void OnUpdate()
    {
        // Both units are checked on every call, and the object is switched back on once both exist
        // again.
        if (UnitManager.GetPlayerUnit(targetID, false) == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (UnitManager.GetPlayerUnit(ownEntityID) == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        direct = targetTrans.position - ownTrans.position;
        direct.Normalize();

        Quaternion _rotation= new Quaternion();
        // Uses the default world-up vector, so the object turns to face along the own-to-target
        // direction.
        _rotation.SetLookRotation(direct);
        transform.rotation = _rotation;
    }
}
