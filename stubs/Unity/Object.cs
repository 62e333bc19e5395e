// Stand-in for the Unity engine's Object (lifetime, Destroy, Instantiate, Find); headless, nothing
// drawn or heard. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextId;
		private readonly int _id = ++_nextId;
		private string _name = "";
		internal bool destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : _name; }
			set { if (this is Component c) c.gameObject.name = value; else _name = value; }
		}

		public int GetInstanceID() => _id;

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => _id;

		/// <summary>Destroys at the end of the frame, or t seconds of game time later.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj != null) Engine.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Engine.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, position, rotation);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) { Object[] all = Find(type, true); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) => Find(type, false);

		/// <summary>Objects on active game objects only (subclasses count), in creation order.</summary>
		private static Object[] Find(Type type, bool first)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
				if (first && found.Count > 0) break;
			}
			return found.ToArray();
		}

		// ---- Instantiate: clones the game object hierarchy, then points references inside it at the copies.

		private static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, asset, map);
				asset._name = original._name + "(Clone)";
				return asset;
			}

			GameObject root = CloneObject(source, null, map);
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabledField = b.enabledField;
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.rotation = rotation ?? source.transform.rotation;
			if (!Engine.loading && root.activeInHierarchy) Engine.Activate(root);
			return (Object)map[original];
		}

		private static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = GameObject.Make(src.name, src.transform.GetType());
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.activeSelfField = src.activeSelfField;
			map[src] = dst;
			map[src.transform] = dst.transform;
			src.transform.CopyLocalTo(dst.transform);
			if (parent != null) dst.transform.Attach(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				map[c] = dst.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			}
			foreach (Transform child in src.transform.children.ToArray()) CloneObject(child.gameObject, dst.transform, map);
			return dst;
		}

		private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		/// <summary>
		/// Copies what Unity would serialize: for engine types all fields but [NonSerialized] ones; for
		/// scripts public or [SerializeField] fields that are not delegates. Other script fields keep the
		/// values their initializers gave them.
		/// </summary>
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					bool engine = t.Assembly == EngineAssembly;
					if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		private static object CopyValue(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out object m) ? m : o;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
					return na;
				case UnityEventBase e: return e.CloneWith(o => map.TryGetValue(o, out object m) ? m : o);
				case EventTrigger.Entry entry: return new EventTrigger.Entry { eventID = entry.eventID, callback = (EventTrigger.TriggerEvent)CopyValue(entry.callback, map) };
				case IList list when v.GetType().IsGenericType:
					IList nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object item in list) nl.Add(CopyValue(item, map));
					return nl;
				// Dictionaries are copied entry by entry in this stub, unlike Unity, whose
				// serializer keeps no Dictionary fields, so there the clone keeps its
				// initializer's dictionary.
				case IDictionary dict:
					IDictionary nd = (IDictionary)Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry de in dict) nd[de.Key] = CopyValue(de.Value, map);
					return nd;
				// Any other reference, such as an instance of a plain [Serializable] class, is
				// shared by the original and the clone here, unlike Unity, which gives the clone
				// its own copy.
				default: return v;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	/// <summary>AddComponent adds the required components first, as Unity does.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only the one-type form exists in this stub; Unity also takes two or three types, kept in
		/// m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
