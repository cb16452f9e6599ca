/*
 * Drives the character on foot. FixedUpdate sets velocity from Dir, and Update fires the auto
 * rifle and any new sniper shot. Shoot casts a ray and reports a hit on another player through
 * Networker.
 */
using UnityEngine;

/// <summary>
/// The character on foot: walks along Dir, jumps from the ground and fires the weapon it holds.
/// </summary>
public class Player : MonoBehaviour
{
	[HideInInspector] public bool Dead;
	[HideInInspector] public bool Riding;
	[HideInInspector] public bool ikActive;
	[HideInInspector] public bool hasWeapon;
	[HideInInspector] public bool FiringAuto;
	[HideInInspector] public int WeaponAmmo;
	[HideInInspector] public int WeaponID;
	[HideInInspector] public int lastSniperBullet;
	[HideInInspector] public Vector3 Dir;
	[HideInInspector] public Vector3 SniperDirection;
	[HideInInspector] public Vector2 InputAxis;
	[HideInInspector] public Bike mBike;
	[HideInInspector] public Rigidbody mRigidbody;

	public float Speed = 3;
	public float JumpSpeed = 4;
	//Per weapon ID: 0 auto rifle, 1 sniper
	public int[] Ammo = { 60, 5 };
	public int[] Damage = { 10, 50 };
	public float FireInterval = 0.1f;
	public float Range = 200;

	Transform Weapon;
	float lastShot;
	int firedSniperBullet;

	void Awake ()
	{
		mRigidbody = GetComponent<Rigidbody> ();
	}

	void FixedUpdate ()
	{
		if (Dead || Riding)
			return;
		// Gravity keeps the vertical speed; the stick sets the rest.
		Vector3 v = Dir * Speed;
		v.y = mRigidbody.velocity.y;
		mRigidbody.velocity = v;
		// Facing changes only when Dir is longer than 0.1 (square 0.01), so releasing the stick
		// keeps the last direction.
		if (Dir.sqrMagnitude > 0.01f)
			transform.forward = Dir;
	}

	void Update ()
	{
		if (ikActive && mBike) {
			transform.position = mBike.Seat.position;
			transform.rotation = mBike.Seat.rotation;
		}
		// With FireInterval 0.1, this fires at most about ten shots a second.
		if (FiringAuto && WeaponID == 0 && Time.time - lastShot > FireInterval) {
			lastShot = Time.time;
			Shoot (transform.forward);
		}
		// Main.Fire counts sniper shots up; each new one is fired once.
		if (lastSniperBullet > firedSniperBullet) {
			firedSniperBullet = lastSniperBullet;
			Shoot (SniperDirection);
		}
	}

	void Shoot (Vector3 direction)
	{
		if (!hasWeapon || WeaponAmmo <= 0)
			return;
		WeaponAmmo--;
		RaycastHit hit;
		// The ray starts 0.4 above the feet and reaches Range on all layers. Networker.Shot sends
		// damage only if the hit transform is another player's copy.
		if (Physics.Raycast (transform.position + Vector3.up * 0.4f, direction, out hit, Range, ~0))
			Networker.mMain.mNetworker.Shot (hit.transform, Damage [WeaponID]);
	}

	public void Jump (int h)
	{
		RaycastHit hit;
		// The ray starts 0.1 up and reaches 0.1 below the feet; with no ground under it, the jump
		// is skipped.
		if (!Physics.Raycast (transform.position + Vector3.up * 0.1f, -Vector3.up, out hit, 0.2f, ~0))
			return;
		// The height grows with h.
		Vector3 v = mRigidbody.velocity;
		// With JumpSpeed 4, h = 1 gives 4 and h = 4 gives 8. Jump height goes with speed squared,
		// so it grows in proportion to h.
		v.y = JumpSpeed * Mathf.Sqrt (h);
		mRigidbody.velocity = v;
	}

	public void Die ()
	{
		Dead = true;
		mRigidbody.velocity = Vector3.zero;
		// The character tips 90 degrees about z to lie down, and Alive levels its forward to stand
		// again.
		transform.Rotate (new Vector3 (0, 0, 90));
	}

	public void Alive ()
	{
		Dead = false;
		Vector3 f = transform.forward;
		f.y = 0;
		transform.forward = f;
	}

	public void SetWeapon (Transform w, int id)
	{
		if (Weapon)
			Destroy (Weapon.gameObject);
		Weapon = w;
		w.SetParent (transform, false);
		WeaponID = id;
		// The weapon keeps its local pose under the character, and the ammo refills from Ammo at
		// this id.
		WeaponAmmo = Ammo [id];
	}

	public void RemoveWeapon ()
	{
		if (Weapon)
			Destroy (Weapon.gameObject);
		hasWeapon = false;
	}
}
