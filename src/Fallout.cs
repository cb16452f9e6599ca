/*
 * Holds an object in place until activatenow releases it to physics. After 60 seconds it puts the
 * object back at the position and rotation recorded in Start and makes it kinematic again.
 */
using UnityEngine;
using System.Collections;

public class Fallout : MonoBehaviour {

	Vector3 StartPosition = new Vector3();
	Vector3 StartEulers = new Vector3();
	bool dead;
	
	// Use this for initialization
	void Start () {
		StartPosition = transform.position;
		StartEulers = transform.eulerAngles;
	}
	public void activatenow() {
		if (!dead) {
			GetComponent<Rigidbody> ().isKinematic = false;
			StartCoroutine (sleep ());
			dead = true;
		}
	}
    private IEnumerator sleep(){
		yield return new WaitForSeconds(60);
		transform.position = StartPosition;
		transform.eulerAngles = StartEulers;
		GetComponent<Rigidbody>().isKinematic = true;
		dead = false;
		yield return null;
	}
}
