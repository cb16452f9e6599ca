/*
 * A trigger that pushes entering bodies along its parent's up vector. A body without a Player
 * component optionally has its velocity scaled by StopForce first, then gets Force, halved for a
 * Bike; a Player body gets PForce.
 */
using UnityEngine;

public class ForceThrower : MonoBehaviour {

	public float Force;
	public bool Stopper;
	public float PForce = 5;
	public float StopForce = 0.1f;
	void OnTriggerEnter (Collider other)
	{
	    if(other.attachedRigidbody.gameObject.GetComponent<Player>() == null)
		{
			if(Stopper)
			{
				other.attachedRigidbody.velocity *= StopForce;
			}
			if(other.attachedRigidbody.gameObject.GetComponent<Vehicle>().vehicle == Vehicle.VehicleType.Bike)
			   other.attachedRigidbody.AddForce(transform.parent.up*Force * 0.5f);
			else
			other.attachedRigidbody.AddForce(transform.parent.up*Force);
		}
		else
			other.attachedRigidbody.AddForce(transform.parent.up*PForce);
	}
}
