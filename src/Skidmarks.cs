using UnityEngine;

/// <summary>
/// Keeps the skid marks in a ring of fixed size, each joined to the mark before it in its strip
/// (-1 starts a strip). The renderer draws the strips from Marks.
/// </summary>
public class Skidmarks : MonoBehaviour
{
	public struct SkidMark
	{
		public Vector3 Pos;
		public Vector3 Normal;
		public float Intensity;
		public int LastIndex;
	}

	[HideInInspector] public SkidMark[] Marks = new SkidMark[1024];
	int Next;

	public int AddSkidMark (Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int i = Next;
		Marks [i] = new SkidMark { Pos = pos, Normal = normal, Intensity = Mathf.Clamp01 (intensity), LastIndex = lastIndex };
		Next = (Next + 1) % Marks.Length;
		return i;
	}
}
