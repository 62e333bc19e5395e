// Stand-in for the Unity engine's UnityEvent and UnityAction (UnityEngine.Events); headless, nothing
// drawn or heard. Not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	/// <summary>Listeners run in the order added.</summary>
	public abstract class UnityEventBase
	{
		internal List<Delegate> listeners = new List<Delegate>();

		/// <summary>
		/// For Instantiate: a copy whose listeners on objects inside the copied hierarchy call the
		/// copies (as Unity does with the listeners set in the editor).
		/// </summary>
		internal UnityEventBase CloneWith(Func<object, object> remap)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (Delegate d in listeners)
			{
				object target = d.Target is Object o ? remap(o) : d.Target;
				copy.listeners.Add(target != d.Target && d.GetInvocationList().Length == 1 ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d);
			}
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)(); }
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}
