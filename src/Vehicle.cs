using UnityEngine;

/// <summary>
/// On every vehicle prefab: what kind it is and where its input goes. Props of the Fallout kind
/// that it runs into are knocked over.
/// </summary>
public class Vehicle : MonoBehaviour
{
	public enum VehicleType { Car, Bike, Plane }
	public VehicleType vehicle;
	[HideInInspector] public Rigidbody mRigidbody;
	[HideInInspector] public Car mCar;
	[HideInInspector] public Plane mPlane;

	void Awake ()
	{
		mRigidbody = GetComponent<Rigidbody> ();
		mCar = GetComponent<Car> ();
		mPlane = GetComponent<Plane> ();
	}

	public void SetInputAxis (Vector2 axis)
	{
		if (mCar)
			mCar.InputAxis = axis;
		else
			mPlane.InputAxis = axis;
	}

	public void SetTorqueAxis (Vector2 axis)
	{
		if (mCar)
			mCar.TorqueAxis = axis;
		else
			mPlane.InputAxis = axis;
	}

	void OnCollisionEnter (Collision col)
	{
		Fallout f = col.gameObject.GetComponent<Fallout> ();
		if (f)
			f.activatenow ();
	}
}
