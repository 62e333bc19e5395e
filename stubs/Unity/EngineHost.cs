// Stand-in for the Unity engine's player loop, scene loading and input dispatch, driven by the
// host (the start, tests); headless, nothing drawn or heard. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// What the host does in Unity's place. A frame (Step): Start for scripts that have not started,
	/// FixedUpdate and a physics step per 0.02 s of game time passed, Update, coroutines, Invoke'd
	/// calls, LateUpdate, then the end of the frame: Destroy, level load.
	/// </summary>
	public static class EngineHost
	{
		private static string _dataPath = Environment.CurrentDirectory;
		private static Vector2 _pressPosition;

		/// <summary>Unscaled seconds per frame.</summary>
		public static float FrameTime { get; } = 1 / 60f;

		/// <summary>The build's platform is the web player (Application.isWebPlayer); Reset keeps it.</summary>
		public static bool WebPlayer { get; set; }

		/// <summary>Folder of PlayerPrefs.txt.</summary>
		public static string DataPath
		{
			get => _dataPath;
			set { _dataPath = value; PlayerPrefs.Forget(); }
		}

		public static DeviceOrientation DeviceOrientation { get; set; }

		/// <summary>
		/// Forgets every object (OnDisable is sent, as when the program ends, but no OnDestroy), the
		/// scenes, time, keys, coroutines, invokes and pending loads; reseeds Random. Saved prefs stay.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c is Behaviour b) Engine.Disable(b);
				}
			}
			foreach (GameObject go in Engine.objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			Engine.objects.Clear();
			Engine.behaviours.Clear();
			Engine.coroutines.Clear();
			Engine.invokes.Clear();
			Engine.destroyQueue.Clear();
			Engine.asyncOps.Clear();
			Engine.scenes.Clear();
			Engine.pendingLoad = -1;
			Engine.loading = Engine.inFixed = false;
			Engine.time = Engine.fixedTime = 0;
			Engine.deltaTime = Engine.unscaledDeltaTime = 0;
			Engine.frameCount = 0;
			Engine.loadedLevel = 0;
			Engine.loadedLevelName = "";
			Engine.held.Clear(); Engine.downNext.Clear(); Engine.down.Clear();
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			Random.InitState(Random.DefaultSeed);
			Physics2D.ResetState();
			PlayerPrefs.Forget();
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			DeviceOrientation = DeviceOrientation.Unknown;
			_pressPosition = Vector2.zero;
		}

		/// <summary>
		/// Index = order of registration. Loading destroys all but DontDestroyOnLoad objects and runs
		/// build; Awake/OnEnable of what build creates run after build returns, in creation order.
		/// </summary>
		public static void RegisterScene(string name, Action build) => Engine.scenes.Add(new KeyValuePair<string, Action>(name, build));

		public static void LoadFirstScene() => Engine.LoadScene(0);

		public static void Step() => Engine.Frame();

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++) Engine.Frame();
		}

		/// <summary>GetKey is true while held; GetKeyDown in the first frame after it went down.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held && Engine.held.Add(key)) Engine.downNext.Add(key);
			else if (!held) Engine.held.Remove(key);
		}

		// Pointer events: go to the first object from target up through its parents that has an
		// active handler (all its handlers get it), as Unity's event system does. The pointer is at
		// the target's position; pointerCurrentRaycast.gameObject is the target.

		public static void PointerDown(GameObject target)
		{
			PointerEventData data = Data(target);
			data.pressPosition = _pressPosition = data.position;
			Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
		}

		public static void PointerUp(GameObject target)
		{
			PointerEventData data = Data(target);
			Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
		}

		public static void PointerClick(GameObject target)
		{
			PointerEventData data = Data(target);
			Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
		}

		/// <summary>BeginDrag at the target's position, Drag by delta, EndDrag there.</summary>
		public static void Drag(GameObject target, Vector2 delta)
		{
			PointerEventData data = Data(target);
			data.pressPosition = _pressPosition = data.position;
			Execute<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
			data.position += delta;
			Execute<IDragHandler>(target, h => h.OnDrag(data));
			Execute<IEndDragHandler>(target, h => h.OnEndDrag(data));
		}

		/// <summary>The animation on go reaches an event: the method runs on all its scripts (active objects only).</summary>
		public static void SendAnimationEvent(GameObject go, string method)
		{
			if (go == null || !go.activeInHierarchy) return;
			if (!Engine.SendMessage(go, method, null)) Debug.LogError("AnimationEvent '" + method + "' on '" + go.name + "' has no receiver! Are you missing a component?");
		}

		/// <summary>Every live game object, active or not, in creation order.</summary>
		public static GameObject[] AllObjects() => Engine.objects.Where(o => !o.destroyed).ToArray();

		private static PointerEventData Data(GameObject target) => new PointerEventData
		{
			position = target.transform.position,
			pressPosition = _pressPosition,
			pointerCurrentRaycast = new RaycastResult { gameObject = target }
		};

		private static void Execute<T>(GameObject target, Action<T> call)
		{
			if (target == null || !target.activeInHierarchy) return;
			for (Transform t = target.transform; t != null; t = t.parentField)
			{
				List<T> handlers = t.gameObject.components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
				if (handlers.Count == 0) continue;
				foreach (T h in handlers)
				{
					try { call(h); } catch (Exception e) { Engine.LogException(e); }
				}
				return;
			}
		}
	}

	/// <summary>The engine's state and loop.</summary>
	internal static class Engine
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double due;
			internal bool done;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), downNext = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static int pendingLoad = -1, frameCount, loadedLevel;
		internal static string loadedLevelName = "";
		internal static bool loading, inFixed;
		internal static double time, fixedTime;
		internal static float deltaTime, unscaledDeltaTime;

		internal static void Frame()
		{
			frameCount++;
			unscaledDeltaTime = EngineHost.FrameTime;
			deltaTime = unscaledDeltaTime * Time.timeScale;
			time += deltaTime;
			down.Clear(); down.UnionWith(downNext); downNext.Clear();
			foreach (AsyncOperation op in asyncOps.ToArray())
			{
				if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
				else { op.progress = 1; op.isDone = true; asyncOps.Remove(op); pendingLoad = op.scene; }
			}

			RunStarts();
			while (fixedTime + Time.fixedDeltaTime <= time + 1e-7)
			{
				fixedTime += Time.fixedDeltaTime;
				inFixed = true;
				try
				{
					Broadcast("FixedUpdate");
					Physics2D.Step(Time.fixedDeltaTime);
				}
				finally { inFixed = false; }
			}
			RunStarts();
			Broadcast("Update");
			RunCoroutines();
			RunInvokes();
			Broadcast("LateUpdate");

			for (int pass = 0; pass < 10; pass++)
			{
				List<KeyValuePair<Object, double>> due = destroyQueue.Where(p => p.Value <= time + 1e-7).ToList();
				if (due.Count == 0) break;
				destroyQueue.RemoveAll(p => p.Value <= time + 1e-7);
				foreach (KeyValuePair<Object, double> p in due) if (!p.Key.destroyed) DestroyNow(p.Key);
			}
			if (pendingLoad >= 0)
			{
				int scene = pendingLoad;
				pendingLoad = -1;
				LoadScene(scene);
			}
			down.Clear();
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(i => i.done);
		}

		internal static void LoadScene(int index)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && go.transform.parentField == null && !go.dontDestroy) DestroyObject(go);
			}
			loadedLevel = index;
			loadedLevelName = scenes[index].Key;
			loading = true;
			try { scenes[index].Value(); }
			finally { loading = false; }
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					if (go.destroyed || c.destroyed || !go.activeInHierarchy) continue;
					Awaken(c);
					if (c is Behaviour b) Enable(b);
				}
			}
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (b.destroyed || !b.live || b.started) continue;
					b.started = true;
					any = true;
					Call(b, "Start");
				}
			}
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.live && b.started) Call(b, message);
			}
		}

		// ---- activation

		internal static void Awaken(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			if (c is MonoBehaviour mb) Call(mb, "Awake");
		}

		internal static void Enable(Behaviour b)
		{
			if (b.live || !b.enabledField || b.destroyed || !b.awoken || !b.go.activeInHierarchy) return;
			b.live = true;
			if (b is MonoBehaviour mb) Call(mb, "OnEnable");
			b.OnEngineEnable();
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.live) return;
			b.live = false;
			if (b is MonoBehaviour mb) Call(mb, "OnDisable");
			b.OnEngineDisable();
		}

		/// <summary>Awake then OnEnable per component, parents before children.</summary>
		internal static void Activate(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !go.activeInHierarchy) continue;
				Awaken(c);
				if (c is Behaviour b) Enable(b);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelfField) Activate(child.gameObject);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b) Disable(b);
				if (c is MonoBehaviour mb) foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
			}
			foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
		}

		// ---- destruction

		internal static void DestroyNow(Object o)
		{
			switch (o)
			{
				case GameObject go:
					DestroyObject(go);
					break;
				case Transform t:
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
					break;
				case Component c:
					if (c.destroyed) return;
					if (c is Behaviour b) Disable(b);
					if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
					c.go.components.Remove(c);
					c.destroyed = true;
					break;
				default:
					o.destroyed = true;
					break;
			}
		}

		/// <summary>OnDisable on all, then OnDestroy on all (children too); then they are gone.</summary>
		private static void DestroyObject(GameObject root)
		{
			if (root.destroyed) return;
			List<GameObject> all = new List<GameObject>();
			Tree(root, all);
			foreach (GameObject go in all) foreach (Component c in go.components.ToArray()) if (c is Behaviour b) Disable(b);
			foreach (GameObject go in all) foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
			root.transform.Detach();
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
		}

		private static void Tree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.children) Tree(child.gameObject, all);
		}

		// ---- messages

		private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>An instance method with that name and at most one parameter, on the script's class or its bases.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
			}
			methodCache[(type, name)] = found;
			return found;
		}

		/// <summary>Calls the message if the script has it (an IEnumerator result runs as a coroutine); exceptions are logged.</summary>
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine) StartCoroutine(b, routine);
			}
			catch (Exception e) { LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
			return true;
		}

		internal static bool SendMessage(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Call(mb, name, value);
			}
			return any;
		}

		internal static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

		// ---- coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		private static void Advance(Coroutine co)
		{
			while (co.stack.Count > 0 && !co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.done = true; return; }
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				co.waitFrame = frameCount;
				return;
			}
			co.done = true;
		}

		/// <summary>null and others: next frame; AsyncOperation: isDone; Coroutine: when it ends.</summary>
		private static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				object w = co.wait;
				bool ready = w is AsyncOperation op ? op.isDone
					: w is Coroutine other ? other.done
					: frameCount > co.waitFrame;
				if (ready) Advance(co);
			}
		}

		private static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.done) continue;
				if (i.owner.destroyed) { i.done = true; continue; }
				if (time + 1e-7 < i.due) continue;
				i.done = true;
				if (!Call(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}
	}
}
