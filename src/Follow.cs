/*
 * Drives a chase camera through two helper objects. R1 orbits the target at MaxMaxDistance, and R2
 * sits OffsetY above R1 along the target's up vector. The camera copies R2's position and its
 * rotation with OffsetZ added to the pitch angle. Drag lets the user swing R1 around the target;
 * Update keeps that placement for one second after each drag and then goes back to following. The
 * Set methods only change these three distances.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
	public Transform Target;
	public float OffsetY;
	public float OffsetZ;
	public float Speed;
	public float MaxMaxDistance = 5f;
	Vector3 rotation= new Vector3();
	Vector3 Direction = new Vector3();
	// Use this for initialization
	void Start ()
	{
		lastDrag = -5000f;
	
	}
	public void SetForChar()
	{
		MaxMaxDistance = 1.52f;
		OffsetY = 0.86f;
		OffsetZ = -8.98f;
	}
	public void SetForCar()
	{
		MaxMaxDistance = 2f;
		OffsetY = 0.8f;
		OffsetZ = -10f;
	}
	public void SetForBike()
	{
		MaxMaxDistance = 1.52f;
		OffsetY = 0.86f;
		OffsetZ = -8.98f;
	}
	public void SetForPlane(int BigOrSmall){
		if(BigOrSmall == 0)
		{
			MaxMaxDistance = 3.58f;
			OffsetY = 1.84f;
			OffsetZ = -8.21f;
		}
		else 
		{
			MaxMaxDistance = 8.91f;
			OffsetY = 3.69f;
			OffsetZ = -6.16f;
		}
	}
	public float LerpAngle;
	public GameObject R1;
	public GameObject R2;
	Vector3 oldUp;

	/// <summary>
	/// R1 and R2 are created here, so this must run before Update or any centering or drag call
	/// uses them.
	/// </summary>
	public void Retarget (Transform Car)
	{ 
		if(R1 == null)
		{
			R1 = new GameObject("R1");
			R2 = new GameObject("R2");
			R1.transform.position=R2.transform.position=transform.position;
		}
		Target = Car; 
		CenterCamera ();
	}

	public void CenterCamera ()
	{
		
		// Puts the camera straight behind the target at MaxMaxDistance, raised by OffsetY, looking
		// at the target.
		R1.transform.position = Target.position + -Target.forward * MaxMaxDistance;
		R2.transform.position = R1.transform.position + Target.up * OffsetY;
		transform.position = R2.transform.position;
		R2.transform.LookAt (Target);
		transform.rotation = R2.transform.rotation;
	}
	public void CenterCamera (Vector3 Direction)
	{
		
		R1.transform.position = Target.position + Direction * MaxMaxDistance;
		// The height offset eases toward the target's up vector at Speed per second, and the
		// rotation eases at LerpAngle per second.
		oldUp = Vector3.Lerp (oldUp, Target.up * OffsetY, Speed * Time.deltaTime);
		R2.transform.position = R1.transform.position + oldUp;
		Quaternion q = Quaternion.LookRotation (Target.position - R2.transform.position);
		R2.transform.rotation = Quaternion.Slerp (R2.transform.rotation, q, LerpAngle * Time.deltaTime);
		transform.position = R2.transform.position;
		rotation = R2.transform.localEulerAngles;
		rotation.x += OffsetZ;
		transform.localEulerAngles = rotation;
	}

    void Update()
	{
		if (!Target)
			return;
		// Start sets lastDrag to -5000, so following runs from the first frame; within one second
		// of a drag the camera instead holds the dragged direction.
		if(Time.time - lastDrag > 1)
		{
			// R1 keeps its current bearing from the target but is pulled back to exactly
			// MaxMaxDistance, so the camera trails the target like a rope.
			R1.transform.position = Target.position + (R1.transform.position-Target.position).normalized*MaxMaxDistance;
			Quaternion q;
			// Off the ground, the height offset keeps its last value, so the camera doesn't tilt
			// with a tumbling target.
			if(Main.isGrounded)
			{
				oldUp = Vector3.Lerp (oldUp, Target.up * OffsetY, Speed * Time.deltaTime);
				R1.transform.forward = (Target.position-R1.transform.position).normalized;
				R2.transform.position = R1.transform.position + oldUp;
				q = Quaternion.LookRotation (Target.position - R2.transform.position);
			}
			else
			{
				R2.transform.position = R1.transform.position + oldUp;
				q = Quaternion.LookRotation (Target.position - R2.transform.position);
			}
			
			R2.transform.rotation = Quaternion.Slerp (R2.transform.rotation, q, LerpAngle * Time.deltaTime);
			rotation = R2.transform.localEulerAngles;
			rotation.x += OffsetZ;
			transform.localEulerAngles = rotation;
			transform.position = R2.transform.position;
		}
		else
		{
			CenterCamera(-Direction);
		}
	}
	float lastDrag;
	bool Dragged = false;
	/// <summary>
	/// The swipe's x rotates R1 about R2's up axis, and its y rotates R1 about R2's right axis,
	/// both around the target. Direction stores R1's facing, and Update negates it to keep the
	/// camera on the dragged side.
	/// </summary>
	public void Drag (Vector3 Drag)
	{
		if(!Dragged)
		{
			R1.transform.forward = (Target.position - R1.transform.position).normalized;
		}
		Dragged = true;
		lastDrag = Time.time;
		R1.transform.position = Target.position - R1.transform.forward * MaxMaxDistance;
		R2.transform.position = R1.transform.position + oldUp;
		R1.transform.forward = (Target.position-R1.transform.position).normalized;
		R1.transform.RotateAround (Target.position, R2.transform.up, - Drag.x );
		R1.transform.RotateAround (Target.position, R2.transform.right, Drag.y);
		R2.transform.position = R1.transform.position + oldUp;
		R2.transform.forward = Target.position - R2.transform.position;
		Direction = R1.transform.forward;
	}
}
