// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. 2D affine: position,
// rotation about z and scale compose through the parent chain; z adds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal readonly List<Transform> kids = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		float a; // local z angle, degrees

		internal Transform() { }

		internal static float Norm(float deg)
		{
			float r = (deg % 360f + 360f) % 360f;
			return r >= 360f ? 0f : r;
		}
		internal static Vector3 Rot(float deg, Vector3 v)
		{
			double r = deg * Math.PI / 180;
			float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
			return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
		}
		static Vector3 Mul(Vector3 u, Vector3 v) => new Vector3(u.x * v.x, u.y * v.y, u.z * v.z);
		static float D(float u, float v) => v == 0 ? 0 : u / v;
		static Vector3 Div(Vector3 u, Vector3 v) => new Vector3(D(u.x, v.x), D(u.y, v.y), D(u.z, v.z));

		float PA => p is null ? 0 : p.WA;
		internal float WA => PA + a;

		public Transform parent { get => p; set => SetParent(value, true); }
		public void SetParent(Transform parent) => SetParent(parent, true);

		// worldPositionStays keeps the world position, rotation and scale, as Unity's parent setter does.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, p)) return;
			for (var t = parent; !(t is null); t = t.p) if (ReferenceEquals(t, this)) return;
			Vector3 wp = position, ws = lossyScale;
			float wa = WA;
			p?.kids.Remove(this);
			p = parent;
			p?.kids.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				a = Norm(wa - PA);
				ls = p is null ? ws : Div(ws, p.lossyScale);
			}
			Host.Refresh(go);
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 position
		{
			get => p is null ? lp : p.TransformPoint(lp);
			set => lp = p is null ? value : p.InverseTransformPoint(value);
		}
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 lossyScale => p is null ? ls : Mul(p.lossyScale, ls);
		public Quaternion localRotation { get => Quaternion.Euler(0, 0, a); set => a = Norm(value.Z); }
		public Quaternion rotation { get => Quaternion.Euler(0, 0, WA); set => a = Norm(value.Z - PA); }
		public Vector3 eulerAngles { get => new Vector3(0, 0, Norm(WA)); set => a = Norm(value.z - PA); }
		public Vector3 right => Rot(WA, Vector3.right);
		public Vector3 up => Rot(WA, Vector3.up);

		public Vector3 TransformPoint(Vector3 v) => position + Rot(WA, Mul(lossyScale, v));
		public Vector3 InverseTransformPoint(Vector3 v) => Div(Rot(-WA, v - position), lossyScale);

		/// <summary>
		/// Only the z angle is used, here and in the overload below; Unity also turns about x and
		/// y.
		/// </summary>
		public void Rotate(Vector3 eulers) => a = Norm(a + eulers.z);
		public void Rotate(float xAngle, float yAngle, float zAngle) => a = Norm(a + zAngle);
		// Relative to self: the move is turned by the object's own rotation.
		public void Translate(Vector3 translation) => position += Rot(WA, translation);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var s in n.Split('/'))
				if ((t = t.kids.Find(k => k.name == s)) is null) return null;
			return t;
		}
		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		internal RectTransform() { }
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}
}
