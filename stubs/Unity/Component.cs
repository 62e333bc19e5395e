// Stand-in for the Unity engine's Component, Behaviour, Transform and RectTransform; headless,
// nothing drawn or heard. Not the engine. Positions are kept plain: a world position is the
// parent's world position plus the local position (rotation and scale do not move children).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public bool CompareTag(string tag) => go.CompareTag(tag);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		/// <summary>OnEnable has run and OnDisable has not.</summary>
		internal bool live;

		public bool enabled
		{
			get => enabledField;
			set
			{
				if (enabledField == value) return;
				enabledField = value;
				if (!value) Engine.Disable(this);
				else if (!destroyed && !Engine.loading && awoken && go.activeInHierarchy) Engine.Enable(this);
			}
		}

		public bool isActiveAndEnabled => live;
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentField;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		private Vector3 _localPosition;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Vector3 position
		{
			get => parentField == null ? _localPosition : parentField.position + _localPosition;
			set => _localPosition = parentField == null ? value : value - parentField.position;
		}
		public Quaternion rotation
		{
			get => parentField == null ? _localRotation : parentField.rotation * _localRotation;
			set => _localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}
		public Vector3 localScale { get => _localScale; set => _localScale = value; }
		public Vector3 lossyScale => parentField == null ? _localScale : Vector3.Scale(parentField.lossyScale, _localScale);

		public Transform parent { get => parentField; set => SetParent(value, true); }
		public Transform root => parentField == null ? this : parentField.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>worldPositionStays keeps the world position and rotation; otherwise the local ones are kept.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			for (Transform t = parent; t != null; t = t.parentField)
			{
				if (t == this) { Debug.LogError("Can't set the parent of '" + name + "' to itself or one of its children."); return; }
			}
			Vector3 p = position;
			Quaternion r = rotation;
			bool was = go.activeInHierarchy;
			Detach();
			if (parent != null) Attach(parent);
			if (worldPositionStays) { position = p; rotation = r; }
			if (!was && go.activeInHierarchy && !Engine.loading) Engine.Activate(go);
			else if (was && !go.activeInHierarchy) Engine.Deactivate(go);
		}

		internal void Attach(Transform parent) { parentField = parent; parent.children.Add(this); }
		internal void Detach() { parentField?.children.Remove(this); parentField = null; }

		/// <summary>A child by name, or a path of names ("a/b"); inactive children count.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);
		/// <summary>
		/// Unlike Unity, which also undoes this transform's world rotation and scale, this only
		/// subtracts the world position. For example, a transform at (2, 0, 0) that is scaled by 2
		/// turns the point (4, 0, 0) into (2, 0, 0) here, where Unity gives (1, 0, 0).
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 p) => p - position;

		internal virtual void CopyLocalTo(Transform t)
		{
			t._localPosition = _localPosition;
			t._localRotation = _localRotation;
			t._localScale = _localScale;
		}

		/// <summary>Puts another transform (a RectTransform) in this one's place.</summary>
		internal void ReplaceWith(Transform t)
		{
			CopyLocalTo(t);
			t.go = go;
			t.awoken = awoken;
			go.components[0] = t;
			t.parentField = parentField;
			if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = t;
			t.children = children;
			foreach (Transform c in children) c.parentField = t;
			destroyed = true;
		}
	}

	/// <summary>Plain: anchoredPosition is the local x, y; rect comes from sizeDelta and pivot.</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		/// <summary>Bottom left, top left, top right, bottom right, in world space.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// Unlike Unity, which turns and scales the corners with the transform's world rotation
			// and scale, this only moves the local rect by the world position, so rotated or
			// scaled rectangles get unrotated, unscaled corners.
			Rect r = rect;
			Vector3 p = position;
			fourCornersArray[0] = p + new Vector3(r.xMin, r.yMin);
			fourCornersArray[1] = p + new Vector3(r.xMin, r.yMax);
			fourCornersArray[2] = p + new Vector3(r.xMax, r.yMax);
			fourCornersArray[3] = p + new Vector3(r.xMax, r.yMin);
		}

		internal override void CopyLocalTo(Transform t)
		{
			base.CopyLocalTo(t);
			if (t is RectTransform rt) { rt.sizeDelta = sizeDelta; rt.pivot = pivot; }
		}
	}
}
