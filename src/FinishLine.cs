/*
 * Calls Networker.mMain.CheckPrizeRace when a collider whose parent has the current car's
 * Rigidbody enters this trigger.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour {

	void OnTriggerEnter (Collider other)
	{
		if (Networker.mMain.mCar == null || other.transform.parent == null)
			return;
		if(other.transform.parent.GetComponent<Rigidbody>() == Networker.mMain.mCar.mRigidbody)
		{
			Networker.mMain.CheckPrizeRace();
		}
	}
}
