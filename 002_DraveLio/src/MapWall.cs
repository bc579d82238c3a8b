/*
 * Creates one copy of the assigned wall prefab at start. It is parented under this object with the
 * configured local position and scale and an identity rotation. If no prefab is assigned, nothing
 * is created.
 */
using UnityEngine;
public class MapWall : MonoBehaviour {

    [SerializeField]
    private GameObject wallPrefab;

    [SerializeField]
    private Vector3 wallPosition = new Vector3(0, 0, 0);
    [SerializeField]
    private Vector3 wallScale = new Vector3(1, 1, 1);

	// Use this for initialization
	void Start ()
    {
        if (wallPrefab!=null)
        {
            GameObject copyed = (GameObject)ResourceManager.Instantiate(wallPrefab);
            copyed.transform.parent = transform;
            copyed.transform.localPosition = wallPosition;
            copyed.transform.localRotation = Quaternion.identity;
            copyed.transform.localScale = wallScale;
        }
	}
}
