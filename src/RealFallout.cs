using UnityEngine;

/// <summary>
/// The fallout arena: a tile that someone has stood on for DropDelay seconds drops away, and
/// mReset brings every tile back.
/// </summary>
public class RealFallout : MonoBehaviour
{
	public Rigidbody[] Tiles;
	public float DropDelay = 0.5f;
	Vector3[] Begin;
	float[] Stood;

	public void mReset ()
	{
		// The arena starts hidden, so the tiles' places are taken at the first reset.
		if (Begin == null) {
			Begin = new Vector3[Tiles.Length];
			Stood = new float[Tiles.Length];
			for (int i = 0; i < Tiles.Length; i++)
				Begin [i] = Tiles [i].transform.position;
		}
		for (int i = 0; i < Tiles.Length; i++) {
			Tiles [i].isKinematic = true;
			Tiles [i].velocity = Vector3.zero;
			Tiles [i].transform.position = Begin [i];
			Stood [i] = 0;
		}
	}

	void FixedUpdate ()
	{
		RaycastHit hit;
		for (int i = 0; i < Tiles.Length; i++) {
			// Whoever stands on a tile is hit by a short ray up from its centre.
			if (Physics.Raycast (Tiles [i].transform.position, Vector3.up, out hit, 1, ~0))
				Stood [i] += Time.deltaTime;
			if (Stood [i] > DropDelay)
				Tiles [i].isKinematic = false;
		}
	}
}
