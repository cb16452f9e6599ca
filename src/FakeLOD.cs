using UnityEngine;

public class FakeLOD : MonoBehaviour {
	public Transform[] List;
	public float[] Distances;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	float lastRun;
	/// <summary>
	/// Runs at most once per second to spread the cost.
	/// </summary>
	void FixedUpdate(){
		if(Time.time - lastRun < 1)return;
		lastRun = Time.time;
		for(int i = 0; i < List.Length; i++)
		{
			Transform l = List[i];
			// Distances are compared to squared length, so each entry must be the square of the
			// radius.
			if(Vector3.SqrMagnitude(l.position - transform.position) > Distances[i])
				l.gameObject.SetActive(false);
			else
				l.gameObject.SetActive(true);
		}
	}
}
