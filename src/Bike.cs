using UnityEngine;

/// <summary>
/// A bike drives with its Car; this holds the rider's seat.
/// </summary>
public class Bike : MonoBehaviour
{
	public Transform Seat;
}
