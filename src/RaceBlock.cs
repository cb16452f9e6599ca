using UnityEngine;
using System.Collections;

/// <summary>
/// The gate at the race start: BeginMoving puts it back, and Delay seconds later it moves by
/// Offset so the racers can go.
/// </summary>
public class RaceBlock : MonoBehaviour
{
	public Vector3 Offset = new Vector3 (0, -3, 0);
	public float Delay = 3;
	Vector3 Begin;

	void Awake ()
	{
		Begin = transform.position;
	}

	public void BeginMoving ()
	{
		StopAllCoroutines ();
		transform.position = Begin;
		StartCoroutine (Open ());
	}

	IEnumerator Open ()
	{
		yield return new WaitForSeconds (Delay);
		transform.position = Begin + Offset;
	}
}
