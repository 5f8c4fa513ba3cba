// Stand-in for the engine's Transform and RectTransform (hierarchy, local and world placement).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform up_;

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return up_; } set { SetParent(value, true); } }
		public Transform root { get { return up_ == null ? this : up_.root; } }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public Vector3 position
		{
			get { return up_ == null ? localPosition : up_.TransformPoint(localPosition); }
			set { localPosition = up_ == null ? value : up_.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return up_ == null ? localRotation : up_.rotation * localRotation; }
			set { localRotation = up_ == null ? value : Quaternion.Inverse(up_.rotation) * value; }
		}

		/// <summary>
		/// Multiplies scales axis by axis and ignores rotation, while Unity derives lossyScale from
		/// the world matrix, so a rotated parent with non-uniform scale gives other values there.
		/// </summary>
		public Vector3 lossyScale { get { return up_ == null ? localScale : Vector3.Scale(up_.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return up_ == null ? p : up_.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (up_ != null)
				p = up_.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}

		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			for (Transform t = p; t != null; t = t.up_)
				if (t == this)
					return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			if (up_ != null)
				up_.children.Remove(this);
			up_ = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Changed(go, was);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) { Turn(Quaternion.Euler(eulers), relativeTo); }
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Turn(Quaternion.Euler(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { Turn(Quaternion.AngleAxis(angle, axis), relativeTo); }

		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self)
				localRotation = localRotation * q;
			else
				rotation = q * rotation;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public void SetAsLastSibling()
		{
			if (up_ == null)
				return;
			up_.children.Remove(this);
			up_.children.Add(this);
		}

		// Replaces this transform by a RectTransform in its place (AddComponent<RectTransform>).
		internal RectTransform BecomeRect()
		{
			RectTransform r = new RectTransform { localPosition = localPosition, localRotation = localRotation, localScale = localScale, up_ = up_ };
			r.go = go;
			go.comps[go.comps.IndexOf(this)] = r;
			if (up_ != null)
				up_.children[up_.children.IndexOf(this)] = r;
			foreach (Transform c in children)
				c.up_ = r;
			r.children.AddRange(children);
			destroyed = true;
			return r;
		}
	}

	/// <summary>
	/// Adds nothing to Transform here, while Unity's RectTransform has anchors, pivot, sizeDelta
	/// and rect.
	/// </summary>
	public class RectTransform : Transform
	{
	}
}
