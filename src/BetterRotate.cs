using UnityEngine;

/// <summary>
/// Turns the shop item steadily about its local Torque axis.
/// </summary>
public class BetterRotate : MonoBehaviour
{
	public Vector3 Torque;
	public float Speed = 30;

	void Update ()
	{
		transform.Rotate (Torque * Speed * Time.deltaTime);
	}
}
