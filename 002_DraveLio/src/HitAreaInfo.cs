/*
 * Describes one attack hit area, a box or a sphere placed relative to the attacker, and asks Unity
 * physics what it touches. Both Hit overloads first rotate offset into the facing direction and
 * add it to pos. The first returns the first hit object that does not belong to a unit in
 * ignoreUnits. The second reports whether a given target unit is among the hits that are not
 * ignored. Ids in ignoreUnits are resolved to game objects through UnitManager on each check, and
 * trigger colliders are left out.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public struct HitAreaInfo
{
    public eHitAreaType areaType;

    /// <summary>
    /// For a box, radius is its full depth along dir, and width is its full width; the box is
    /// always one unit tall.
    /// </summary>
    public float radius;        // Sphere
    public float width;         // Box

    public Vector3 offset;

    const float maxDistance = 5f;

    /// <summary>
    /// Returns true when obj is the game object of a unit whose id is in the list; ids that
    /// UnitManager cannot resolve are skipped, and each call walks the whole list.
    /// </summary>
    private bool IsIgnoredObject(List<int> ignoreUnits, GameObject obj)
    {
        for ( int i = 0 ; i < ignoreUnits.Count ; ++i )
        {
            Unit unit = UnitManager.GetUnit(ignoreUnits[i]);

            if( unit != null && unit.gameObject == obj )
                return true;
        }
        return false;
    }

    public GameObject Hit(Vector3 dir, Vector3 pos, int layer, List<int> ignoreUnits)
    {
        // offset is in attacker space: facing +x with offset (0,0,1) moves pos one unit along +x.
        pos += Quaternion.LookRotation(dir, Vector3.up)*offset;

        switch (areaType)
        {
            // The cast has distance zero, so only colliders at the box's starting pose can
            // register; the centre is raised 0.5 so the one-unit-tall box sits on pos's height.
            case eHitAreaType.Box:
                {
                    // 히트 박스는 피봇이 중앙이기 때문에, 앞으로 나와야 함
                    RaycastHit[] hit = Physics.BoxCastAll(
                        pos + new Vector3(0f, 0.5f, 0f), // 앞치우기
                        new Vector3(width * 0.5f, 0.5f, radius * 0.5f),
                        dir, Quaternion.LookRotation(dir), 0f, layer,
                        QueryTriggerInteraction.Ignore);

                    if (hit.Length == 0)
                        return null;

                    // Without an ignore list the first array entry is taken as is, not chosen by
                    // distance.
                    if (ignoreUnits == null)
                    {
                        return hit[0].transform.gameObject;
                    }
                    else
                    {
                        for (int i = 0; i < hit.Length; ++i)
                        {
                            if( !IsIgnoredObject(ignoreUnits, hit[i].transform.gameObject) )
                                return hit[i].transform.gameObject;
                        }
                    }
                }
                // Reached only when every hit was ignored, which ends in null below.
                break;
            case eHitAreaType.Sphere:
                {
                    // The centre is lifted by radius so the sphere's bottom touches pos's height:
                    // radius 2 at y 0 covers y 0 to 4.
                    Collider[] hit = Physics.OverlapSphere(pos + new Vector3(0f, radius, 0f), radius, layer, QueryTriggerInteraction.Ignore);
                    if (hit.Length == 0)
                        return null;

                    if (ignoreUnits == null)
                    {
                        return hit[0].gameObject;
                    }
                    else
                    {
                        for (int i = 0; i < hit.Length; ++i)
                        {
                            if (!IsIgnoredObject(ignoreUnits, hit[i].gameObject))
                                return hit[i].gameObject;
                        }
                    }
                }
                break;
        }
        return null;
    }

    // 히트박스와 히트여부를 얻어낸다
    // 전처리된 테이블에서 히트 판정은 유니티 피직스 엔진에서 처리
    public bool Hit(Vector3 dir, Vector3 pos, LayerMask layer, Unit target, List<int> ignoreUnits)
    {
        // A null target gives false before any physics query.
        if (target == null)
            return false;

        pos += Quaternion.LookRotation(dir, Vector3.up) * offset;

        switch (areaType)
        {
            case eHitAreaType.Box:
                {
                    // 히트 박스는 피봇이 중앙이기 때문에, 앞으로 나와야 함
                    RaycastHit[] hit = Physics.BoxCastAll(
                        pos + new Vector3(0f, 0.5f, 0f), // 앞치우기
                        new Vector3(width * 0.5f, 0.5f, radius * 0.5f),
                        dir, Quaternion.LookRotation(dir), 0f, layer,
                        QueryTriggerInteraction.Ignore);

                    if (hit.Length == 0)
                        return false;

                    if (ignoreUnits == null)
                    {
                        for (int i = 0; i < hit.Length; ++i)
                        {
                            if (hit[i].transform.gameObject == target.gameObject)
                                return true;
                        }
                    }
                    else
                    {
                        // An ignored object is skipped even when it is the target, so listing the
                        // target's own id makes this return false.
                        for (int i = 0; i < hit.Length; ++i)
                        {
                            if (!IsIgnoredObject(ignoreUnits, hit[i].transform.gameObject))
                            {
                                if (hit[i].transform.gameObject == target.gameObject)
                                    return true;
                            }
                        }
                    }
                }
                break;
            case eHitAreaType.Sphere:
                {
                    Collider[] hit = Physics.OverlapSphere(pos + new Vector3(0f, radius, 0f), radius, layer, QueryTriggerInteraction.Ignore);
                    if (hit.Length == 0)
                        return false;

                    if ( ignoreUnits == null )
                    {
                        for (int i = 0; i < hit.Length; ++i)
                        {
                            if (hit[i].transform.gameObject == target.gameObject)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < hit.Length; ++i)
                        {
                            if (!IsIgnoredObject(ignoreUnits, hit[i].gameObject))
                            {
                                if (hit[i].transform.gameObject == target.gameObject)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                break;
        }

        return false;
    }
}
