// Stand-in for the Unity engine's MonoBehaviour, coroutines and Invoke; headless, nothing drawn or
// heard. Not the engine. Messages (Awake, Start, Update, ...) are found by name on the script's
// methods, public or not, as Unity does.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>Runs the routine up to its first yield now; see EngineHost for when it resumes.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		/// <summary>Calls the method after time seconds of game (scaled) time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Engine.time + time });
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal bool done;
	}

	/// <summary>A level load in progress: progress rises over a few frames, then isDone, and the level loads at the end of that frame.</summary>
	public class AsyncOperation
	{
		internal int scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}
