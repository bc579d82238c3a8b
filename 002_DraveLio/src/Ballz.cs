using UnityEngine;

public class Ballz : MonoBehaviour {

    public float yDistanceThreshold;
    float startingY;

    // Use this for initialization
    void Start () {
        startingY = transform.position.y;
    }
	
	// Update is called once per frame
	void Update () {
		// Moving more than yDistanceThreshold up or down from the start height destroys the
		// object.
		if(Mathf.Abs( startingY- transform.position.y) > yDistanceThreshold)
        {
            Destroy(gameObject);
        }
	}
}
