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

		public void StopCoroutine(IEnumerator routine) => Stop(c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
		public void StopAllCoroutines() => Stop(c => true);

		private void Stop(System.Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Engine.coroutines) if (c.owner == this && match(c)) c.done = true;
		}

		/// <summary>Calls the method after time seconds of game (scaled) time.</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Engine.time + time });
		}

		public void CancelInvoke() => CancelInvoke(null);

		public void CancelInvoke(string methodName)
		{
			foreach (Engine.Invocation i in Engine.invokes) if (i.owner == this && (methodName == null || i.method == methodName)) i.done = true;
		}

		public bool IsInvoking() => IsInvoking(null);

		public bool IsInvoking(string methodName)
		{
			foreach (Engine.Invocation i in Engine.invokes) if (!i.done && i.owner == this && (methodName == null || i.method == methodName)) return true;
			return false;
		}
	}

	public class YieldInstruction { }

	/// <summary>Resumes the coroutine once this many seconds of game (scaled) time have passed.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Resumes the coroutine at the end of the frame, before destroyed objects go.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;
	}

	/// <summary>A level load in progress: progress rises over a few frames, then isDone, and the level loads at the end of that frame.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal int scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		/// <summary>While false, progress stops at 0.9 and the level does not load.</summary>
		public bool allowSceneActivation { get; set; } = true;
	}
}
