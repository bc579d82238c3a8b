/*
 * Spawns pooled FX objects near this transform, one per createTimeRate seconds and at most
 * limitObject since the last Init, which runs in both OnEnable and Start. Each spawn sits at a
 * random offset within plus or minus localPositionRandomSize, shifted by localPositionOffset, and
 * gets lifeTimeObject as its FX life time.
 */
using UnityEngine;

public class ObjectParticleCreator : MonoBehaviour
{
    public GameObject objectCreator;
    public float createTimeRate;
	public float lifeTimeObject =1; 
	public int limitObject = 3;

	public Vector3 localPositionRandomSize = new Vector3(0,0,0);
	public Vector3 localPositionOffset = new Vector3(0,0,0);

	private float timeStamp;
	private int   objcount;
	
	public static float EngineTime()
	{
		// At time zero a small positive value is returned instead of 0.
		if(Time.time == 0)
			return 0.000001f;
		
		return Time.time;
	}
	
	public static float EngineDeltaTime()
	{
		return TimerManager.deltaTime;
	}
	
	public virtual void Init()
	{
		timeStamp = EngineTime();
		objcount  = 0;
	}
	
	void OnEnable()
	{
		Init();
	}
	
	// Use this for initialization
	void Start ()
	{
		Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(EngineTime() > timeStamp + createTimeRate)
		{
            if (objectCreator && objcount < limitObject)
			{
				Vector3 position = new Vector3(
					Random.Range(-localPositionRandomSize.x,localPositionRandomSize.x),
					Random.Range(-localPositionRandomSize.y,localPositionRandomSize.y),
					Random.Range(-localPositionRandomSize.z,localPositionRandomSize.z));

                GameObject newobj = GameObjectPool.New(objectCreator);
				TransformExtention.SetTransform(newobj.transform, transform, position+localPositionOffset, Quaternion.identity, Vector3.one);
				objcount +=1;

				FX fx = newobj.GetComponent<FX>();
				if(fx == null)
				{
					Debug.LogError("Not found FX component [ "+objectCreator.name+" ]");
					// An object without an FX component goes straight back to the pool but still
					// counts toward limitObject.
					GameObjectPool.Delete(newobj);
				}
				else
				{
					fx.lifeTime = lifeTimeObject;
					fx.Stop(); fx.Play();
				}
			}
			
			// The timestamp advances whether or not anything spawned, so checks stay
			// createTimeRate apart.
			timeStamp = EngineTime();
		}
	}
}
