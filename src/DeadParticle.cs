using UnityEngine;

/// <summary>
/// Destroys its object Life seconds after Start.
/// </summary>
public class DeadParticle : MonoBehaviour {

	float mTime;
	public float Life = 2;
	// Use this for initialization
	void Start () {
		mTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - mTime>Life)
			Destroy (gameObject);
	}
}
