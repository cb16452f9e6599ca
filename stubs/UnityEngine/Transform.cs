// Stand-in for the game engine: Transform and RectTransform, a parent chain of local poses.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform mParent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => mParent; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			mParent?.children.Remove(this);
			mParent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			if (p)
				gameObject.Awaken();
		}

		public Transform GetChild(int i) => children[i];

		public Vector3 position
		{
			get => mParent ? mParent.TransformPoint(localPosition) : localPosition;
			set => localPosition = mParent ? mParent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => mParent ? mParent.rotation * localRotation : localRotation;
			set => localRotation = mParent ? Quaternion.Inverse(mParent.rotation) * value : value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return mParent ? mParent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			p = Quaternion.Inverse(localRotation) * ((mParent ? mParent.InverseTransformPoint(p) : p) - localPosition);
			for (int i = 0; i < 3; i++)
				p[i] = localScale[i] == 0 ? 0 : p[i] / localScale[i];
			return p;
		}

		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Here this is the local position, and a write sets z to 0; in Unity it is measured from
		/// the anchors, not from the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = value; }
	}
}
