using UnityEngine;

/// <summary>
/// Flies the plane: OnA holds the throttle (1 up, -1 down, 0 none) and InputAxis pitches (y) and
/// rolls (x) it.
/// </summary>
public class Plane : MonoBehaviour
{
	[HideInInspector] public int OnA;
	[HideInInspector] public Vector2 InputAxis;
	public float Thrust = 20;
	public float Lift = 1;
	public float PitchTorque = 4;
	public float RollTorque = 4;

	float Throttle;
	Rigidbody mRigidbody;

	void Start ()
	{
		mRigidbody = GetComponent<Rigidbody> ();
	}

	void FixedUpdate ()
	{
		Throttle = Mathf.Clamp01 (Throttle + OnA * Time.deltaTime * 0.5f);
		float speed = Vector3.Dot (mRigidbody.velocity, transform.forward);
		mRigidbody.AddForce (transform.forward * Thrust * Throttle * mRigidbody.mass);
		// Lift grows with forward speed, up to three times gravity.
		mRigidbody.AddForce (transform.up * Mathf.Clamp (speed * Lift, 0, 30) * mRigidbody.mass);
		mRigidbody.AddTorque (transform.right * InputAxis.y * PitchTorque * mRigidbody.mass);
		mRigidbody.AddTorque (transform.forward * -InputAxis.x * RollTorque * mRigidbody.mass);
	}
}
