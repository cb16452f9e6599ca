/*
 * Simulates an arcade car on a Rigidbody, using one downward ray per wheel in place of wheel
 * colliders. Update turns the wheel meshes and stores the forward speed in curSpeed. FixedUpdate
 * reads that speed and the input axes set from outside, then pushes the body up at each grounded
 * wheel, drives it along the averaged ground normal, brakes, trims sideways slip and steers. It
 * also drives skid marks, the shadow plane, and the engine and drift sounds. Slots 0 and 1 give
 * drive, slots 2 and 3 steer, carStatus reports the resulting state, and the collision callbacks
 * play impact sound and sparks.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
	public Renderer mRenderer;
	public int Colors;

	//Atributos
	[HideInInspector] public Vector2 InputAxis = new Vector2();
	/// <summary>
	/// Smoothed copy of InputAxis, eased toward it every physics step by smoothGas for y and
	/// smoothSteer for x; drive force and steering torque read this rather than the raw input.
	/// </summary>
	[HideInInspector] public Vector2 LerpedInputAxis = new Vector2();
	/// <summary>
	/// Air-control input, applied as roll and pitch torque only while neither slot 0 nor slot 1
	/// touches the ground.
	/// </summary>
	[HideInInspector] public Vector2 TorqueAxis = new Vector2();

	//Rotaciones
	float RotX;
	/// <summary>
	/// Update writes the signed speed along forward here and then stores its absolute value, which
	/// FixedUpdate uses for slip, acceleration and steering.
	/// </summary>
	float curSpeed;
	/// <summary>
	/// Share of the sideways velocity removed each physics step while all four wheels are grounded.
	/// </summary>
	float SlipLerp;
	
	//Resortes
	Vector3[] WheelsBegin = new Vector3[4];
	/// <summary>
	/// Grounded flag per wheel from the latest FixedUpdate raycast; Update reads it to decide which
	/// wheels spin.
	/// </summary>
	public bool[] WheelStatus = new bool[4];
	Vector3[] WheelsNormals = new Vector3[4];

	//Fisica
	Rigidbody mRigidbody;
	/// <summary>
	/// Holds a layer number set in the Inspector; Start turns it into a mask of every layer except
	/// that one.
	/// </summary>
	public int layerMask = 8;

	/// <summary>
	/// Smoothed speed used only to set engine volume and pitch.
	/// </summary>
	float GasBurning;
	public float GasLerp;

	Skidmarks Skid;
	/// <summary>
	/// Per-wheel index returned by Skid.AddSkidMark and passed back as its last argument on the
	/// next call; -1 is stored while a wheel leaves no mark.
	/// </summary>
	int[] WheelSkids = new int[4];

	public AudioClip mSplash;
	public AudioClip mCollision;
	public AudioClip mNitroStart;
	public AudioSource mEngine;
	public float EngineVolume = 0.1f;
	public AudioSource mDrift;
	public AudioSource mNitro;
	public AudioSource mBase;
	public float MaxVolumeVel = 15f;

	public float SlipMax;
	public float SkidFxMin;
	public float SkidMaxIn;

	public float Acceleration = 1;
	public float MaxAcceleration = 40f;
	public float MaxAccelerationVelocity = 15f;
	public float Brakes = 0.5f;

	public float smoothGas = 0.05f;
	public float smoothSteer = 0.1f;

	public float Torque = 10;
	public float FakeTorque = 10;
	public AnimationCurve cSteer = new AnimationCurve();
	public AnimationCurve cSlip = new AnimationCurve();
	public float SlipMaxMax = 1f;

	public float TorqueForce = 9;
	public float SuspensionForce = 9;
	public float SuspensionLength = 0.2f;
	public float WheelOffset = 0.1f;
	public float WheelWidth = 0.01f;
	public float WheelRadius = 0.13f;

	public Transform[] Wheels;
	public Transform ShadowPlane;
	public Transform mSpark;
	public Transform mSplashParticle;

	public float MaxMaxVelocity = 45f;
	public float MaxVelocity = 5;
	public float MaxWheelRotation = 1f;
	public float ShadowOffset = 0.002f;

	public Transform Center;


	/// <summary>
	/// 0 while no wheel ray hits anything, otherwise 1; carStatus reads it.
	/// </summary>
	int carStatusInt = 1;


	Transform[] WheelsUp;
	/// <summary>
	/// Drag values cached in Start so they can be restored on landing after being changed in the
	/// air.
	/// </summary>
	float rDrag;
	float rADrag;


	//HackSkid
	bool hackDrifted;

	/// <summary>
	/// Last ground hit of each wheel, reused by the brake branch to place skid marks for slots 0
	/// and 1.
	/// </summary>
	Vector3[] hitPoints = new Vector3[4];
	


	// Use this for initialization
	
	void Start ()
	{
		// Needs a scene object named Skidmaker that has a Skidmarks component.
		Skid = GameObject.Find ("Skidmaker").GetComponent<Skidmarks> ();
		gameObject.layer = 30;
		// With the default 8 this gives 1 << 8 = 256, and after inversion the rays hit every layer
		// except layer 8.
		layerMask = 1 << layerMask;
		layerMask = ~layerMask;
		// Wheel rest positions in car-local space, captured before the suspension moves the
		// meshes; every raycast starts from these.
		for (int i = 0; i < Wheels.Length; i++)
			WheelsBegin [i] = transform.InverseTransformPoint (Wheels [i].transform.position);
		mRigidbody = GetComponent<Rigidbody> ();
		
		//Create WheelsUp (nose)
		WheelsUp = new Transform[2];
		WheelsUp[0] = new GameObject("BWheel").transform;
		WheelsUp[0].transform.parent = transform;
		WheelsUp[0].position = WheelsBegin[0];
		WheelsUp[1] = new GameObject("FWheel").transform;
		WheelsUp[1].transform.parent = transform;
		WheelsUp[1].position = WheelsBegin[1];


		// Uses the Center transform's local position as the centre of mass if one is assigned.
		if (Center)
			mRigidbody.centerOfMass = Center.localPosition;
		for (int i = 0; i < Wheels.Length; i++)
			WheelSkids [i] = -1;

		rDrag = mRigidbody.drag;
		rADrag = mRigidbody.angularDrag;
	}
	
	public void StopMoving ()
	{
		mRigidbody.isKinematic = false;
		mRigidbody.velocity = Vector3.zero;
		mRigidbody.angularVelocity = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		//Rotar las ruedas
		curSpeed = Vector3.Dot (transform.forward, mRigidbody.velocity);
		// Slots 2 and 3 get a yaw of up to 33 degrees from the smoothed steer input. Slots 0 and 1
		// always spin, while slots 2 and 3 spin only while grounded. One RotX accumulator is
		// shared, so each spinning wheel advances it in turn.
		for (int i = 0; i < 4; i++) {
			Vector3 Ea = Wheels [i].transform.localEulerAngles;
			Ea.z = 0;
			Ea.y = 0;
			if (i > 1) {
				Ea.y = LerpedInputAxis.x * 33;
			}
			if (i < 2 || WheelStatus [i]) {
				RotX += curSpeed * MaxWheelRotation;
				RotX = RotX > 360 ? RotX - 360 : RotX;
				RotX = RotX < 360 ? RotX + 360 : RotX;
				Ea.x = RotX;
			}
			Wheels [i].transform.localEulerAngles = Ea;
		}
		curSpeed = Mathf.Abs (curSpeed);
	}
	
	void FixedUpdate ()
	{
		// Below MaxVelocity grip stays at SlipMax. Above it, grip moves toward SlipMaxMax: with
		// MaxMaxVelocity 45 and curSpeed 9, t = 0.2, so SlipLerp = SlipMax + 0.2 * (SlipMaxMax -
		// SlipMax).
		if (curSpeed < MaxVelocity)
			SlipLerp = SlipMax;
		else
			SlipLerp = Mathf.Lerp (SlipMax, SlipMaxMax, curSpeed / (MaxMaxVelocity < curSpeed ? curSpeed : MaxMaxVelocity));
		
		// Each step closes a fixed share of the gap, so smoothGas 0.05 closes 5% of it.
		LerpedInputAxis.y = Mathf.Lerp (LerpedInputAxis.y, InputAxis.y, smoothGas);
		LerpedInputAxis.x = Mathf.Lerp (LerpedInputAxis.x, InputAxis.x, smoothSteer);
		//Posiciones de ruedas
		//RayCast WheelsBase
		RaycastHit Hit;
		Vector3 Nor = new Vector3 ();
		int NumHits = 0;
		bool drifty = false;
		Vector3 lVelocity = transform.InverseTransformDirection (mRigidbody.velocity);
		for (int i = 0; i < Wheels.Length; i++) {
			Vector3 wPos = transform.TransformPoint (WheelsBegin [i]);
			// The ray runs down from the wheel's rest point for at most SuspensionLength, so a
			// miss means that wheel is in the air.
			if (Physics.Raycast (wPos, -transform.up, out Hit, SuspensionLength, layerMask)) {
				NumHits++;
				// Compression ratio: with SuspensionLength 0.2, a hit at 0.05 gives 0.75, so the
				// push is normal * SuspensionForce * 0.75 * mass, applied at the wheel.
				float SLerp = 1 - (Hit.distance / SuspensionLength);
				hitPoints[i] = Hit.point;
				Vector3 n = Hit.normal;
				Nor += n;
				WheelsNormals [i] = n;
				mRigidbody.AddForceAtPosition (n * SuspensionForce * SLerp * mRigidbody.mass, wPos);
				Wheels [i].transform.position = wPos - transform.up * Hit.distance + transform.up * WheelOffset;

				//Rotacion offset
				if (Wheels [i].transform.localPosition.y > WheelsBegin [i].y) {
					Wheels [i].transform.localPosition = WheelsBegin [i];
				}
				float skid = Mathf.Abs (lVelocity.x);
				
				// Sideways local speed above SkidFxMin counts as drifting. Otherwise the mark
				// index is cleared, unless the brake branch set hackDrifted in the previous step,
				// which keeps the brake marks linked for one more step.
				if (skid > SkidFxMin) {
							
					// At a skid of half SkidMaxIn, sLerp is 0.5, which gives pitch 0.8 and volume
					// 0.5.
					float sLerp = Mathf.Clamp01 (skid / SkidMaxIn);
					float pitchDrift = Mathf.Lerp (0.6f, 1f, sLerp);
					
					drifty = true;
					
					//Sound
					mDrift.pitch  = pitchDrift;
					mDrift.volume = Mathf.Clamp (sLerp, 0, 0.5f);
					
					WheelSkids [i] = Skid.AddSkidMark (Hit.point, Hit.normal, sLerp, WheelSkids [i]);
				} else if (!hackDrifted)
					WheelSkids [i] = -1;

				WheelStatus [i] = true;
			} else {
				WheelStatus [i] = false;
				WheelSkids [i] = -1;
			}
		}
		// Cleared after the wheel loop, so a brake mark protects the indices only during the next
		// step's loop.
		hackDrifted = false;
		
		// In the air, linear drag drops to 0 and angular drag to 0.05; both go back to the cached
		// values once any wheel touches ground.
		if (NumHits == 0) {
			carStatusInt = 0;
			mRigidbody.drag = 0;
			mRigidbody.angularDrag = 0.05f;
		} else {
			carStatusInt = 1;
			mRigidbody.angularDrag = rADrag;
			mRigidbody.drag = rDrag;
		}
		Nor.Normalize ();
		// Forward direction that follows the ground: the cross product of the car's right vector
		// and the averaged hit normal.
		Vector3 Head = Vector3.Cross (transform.right, Nor).normalized;
		// The shadow shows only with all four wheels down and a short centre ray (from 0.2 above,
		// length 0.3) hitting; if that ray misses, the shadow keeps its last state.
		if (NumHits == 4) {
			if (Physics.Raycast (transform.position + transform.up * 0.2f, -transform.up, out Hit, 
                0.3f, layerMask)) {
				ShadowPlane.gameObject.SetActive (true);
				ShadowPlane.transform.position = Hit.point + Hit.normal * ShadowOffset;
				Quaternion q = ShadowPlane.rotation;
				q.SetLookRotation (Head, Hit.normal);
				ShadowPlane.transform.rotation = q;
			}
		} else {
			ShadowPlane.gameObject.SetActive (false);
		}
		//Real Movement
		if (WheelStatus [0] || WheelStatus [1]) {

			// With the defaults 1, 40 and 15, curSpeed 7.5 gives 0.5 and an acceleration of 20.5,
			// which is then scaled by the smoothed throttle.
			Vector3 moveForce = Head * Mathf.Lerp (Acceleration, MaxAcceleration, 
				Mathf.Clamp01 (curSpeed / MaxAccelerationVelocity)) * LerpedInputAxis.y;
			// Drive force is applied only when the raw input is exactly 1 or -1; any value in
			// between falls to the last branch, which only lets GasBurning decay.
			if (InputAxis.y == 1) {
				if (!mEngine.isPlaying) {
					mEngine.Play ();
					mDrift.Play();
				}

				mRigidbody.AddForce (moveForce * mRigidbody.mass);
				// GasBurning follows the real speed at GasLerp per second while throttling, and
				// decays toward 0 at a tenth of that rate elsewhere.
				GasBurning = Mathf.Lerp (GasBurning, mRigidbody.velocity.magnitude, GasLerp * Time.deltaTime);
			} else if (InputAxis.y == -1) {
				float ez = lVelocity.z;
				// Braking applies only while moving forward faster than SkidFxMin * 7. It marks
				// slots 0 and 1 at their last hit points if no wheel drifted this step, and
				// removes 1% of forward speed each step.
				if(ez > SkidFxMin * 7)
				{
					float sLerp = Mathf.Clamp01 (ez / SkidMaxIn * 20);
					float pitchDrift = Mathf.Lerp (0.6f, 1f, sLerp);
					
					mDrift.pitch = pitchDrift;
					mDrift.volume = Mathf.Clamp (sLerp, 0, 0.5f);
					
					if(!drifty)
					{
						WheelSkids [0] = Skid.AddSkidMark (
							hitPoints[0], WheelsNormals [0], sLerp, WheelSkids [0]);
						WheelSkids [1] = Skid.AddSkidMark (
							hitPoints[1], WheelsNormals [1], sLerp, WheelSkids [1]);
						
						hackDrifted = true;
						drifty = true;
					}
					
					mRigidbody.velocity -= transform.forward*lVelocity.z*0.01f;
					GasBurning = Mathf.Lerp (GasBurning, 0f, (GasLerp/ 10) * Time.deltaTime);
				}
				else
				{
					if(!drifty){	
						WheelSkids [0] = -1;
						WheelSkids [1] = -1;
					}
					// Below the braking threshold, moveForce points backward because the smoothed
					// input is negative, so the car reverses.
					mRigidbody.AddForce (moveForce * mRigidbody.mass);
				}
			} else {
				GasBurning = Mathf.Lerp (GasBurning, 0f,
                    (GasLerp / 10) * Time.deltaTime);
			}
		} else {
			GasBurning = Mathf.Lerp (GasBurning, 0f, 
				(GasLerp / 10) * Time.deltaTime);
			// With both front slots airborne, TorqueAxis rolls the car about its forward axis and
			// pitches it about its right axis.
			mRigidbody.AddTorque(transform.forward * -TorqueAxis.x * 0.2f);
			mRigidbody.AddTorque(transform.right * TorqueAxis.y * 0.2f);
		}


		// Both values use the ratio GasBurning / MaxVolumeVel: 7.5 / 15 = 0.5 gives volume 0.05
		// with EngineVolume 0.1, and pitch 0.7.
		mEngine.volume = Mathf.Lerp(0f, EngineVolume, Mathf.Clamp01(GasBurning / MaxVolumeVel));
		mEngine.pitch = Mathf.Lerp(0.6f, 0.8f, Mathf.Clamp01(GasBurning / MaxVolumeVel));
		
		if(drifty){
			mDrift.enabled = true;
			if(!mDrift.isPlaying)mDrift.Play();
			
		}
		else mDrift.enabled = false;

		
		if (WheelStatus [0] && WheelStatus [1] && WheelStatus [2] && WheelStatus [3]) {
			// SlipLerp 1 removes all sideways velocity each step and 0 removes none.
			mRigidbody.velocity -= transform.right * lVelocity.x * SlipLerp;
		}
		if (WheelStatus [2] || WheelStatus [3]) {
			Head = Nor;
			// Steering turns about the averaged ground normal, scaled by cSteer at the speed
			// fraction capped at 1. The sign flips when moving backward, so steering also follows
			// the input in reverse.
			float steerSpeed = Mathf.Clamp (curSpeed, 0, MaxVelocity);
			float d = Vector3.Dot (mRigidbody.velocity, transform.forward);
			if (d > 0)
				mRigidbody.AddTorque (cSteer.Evaluate (steerSpeed / MaxVelocity) * LerpedInputAxis.x * Torque *
                    Head * mRigidbody.mass);
			else
				mRigidbody.AddTorque (cSteer.Evaluate (steerSpeed / MaxVelocity) * -LerpedInputAxis.x * Torque *
                    Head * mRigidbody.mass);
		}

	}
	
	/// <summary>
	/// Returns 0 when airborne, 1 on full throttle, -1 on full brake or reverse, and 2 when
	/// grounded with any other input.
	/// </summary>
	public int carStatus(){
		if(carStatusInt == 0)return 0;
		if(InputAxis.y == 1)return 1;
		if(InputAxis.y == -1)return -1;
		return 2;
	}
	
	void OnCollisionEnter (Collision col)
	{
		float impulse = col.impulse.magnitude;

	
		// An impulse of 3 gives pitch 0.72 and volume 0.2. A spark facing backward is spawned at
		// every contact point.
		if (impulse > 0.9f) {

			mBase.pitch = Mathf.Lerp(0.6f, 0.8f, Mathf.Clamp(impulse/5, 0, 1));
			mBase.PlayOneShot(mCollision, Mathf.Clamp(impulse/15, 0, 0.8f));


			for (int c = 0; c < col.contacts.Length; c++) {

                Transform particula = Instantiate(mSpark, col.contacts[c].point, Quaternion.identity);
				particula.transform.forward = -transform.forward;
			}
		}
	}
    void OnCollisionStay(Collision col)
	{
		float impulse = col.impulse.magnitude;
		
		// Grinding contact uses a lower threshold and is limited by lastSlide to once every 0.1
		// seconds.
		if (impulse > 0.5f && Time.time - lastSlide > 0.1f) {
			lastSlide = Time.time;
			mBase.pitch = Mathf.Lerp(0.6f, 0.8f, Mathf.Clamp(impulse/5, 0, 1));
			mBase.PlayOneShot(mCollision, Mathf.Clamp(impulse/15, 0, 0.8f));

			for (int c = 0; c < col.contacts.Length; c++) {
				Transform particula = Instantiate(mSpark, col.contacts[c].point, Quaternion.identity);
				particula.transform.forward = -transform.forward;
			}
		}
	}
	float lastSlide = 0;
	bool inCollision = false;
}
