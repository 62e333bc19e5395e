using System;
using UnityEngine;

/// <summary>
/// Lets scripts react to points of an animation: the animation's events call OnTriggeredAction1..4,
/// which run whatever TriggeredAction1..4 holds at that moment (each assignment replaces the last).
/// </summary>
public class SFAnimatorNotifier : MonoBehaviour
{
	public Action TriggeredAction1;
	public Action TriggeredAction2;
	public Action TriggeredAction3;
	public Action TriggeredAction4;

	public void OnTriggeredAction1()
	{
		Run(TriggeredAction1);
	}

	public void OnTriggeredAction2()
	{
		Run(TriggeredAction2);
	}

	public void OnTriggeredAction3()
	{
		Run(TriggeredAction3);
	}

	public void OnTriggeredAction4()
	{
		Run(TriggeredAction4);
	}

	private static void Run(Action action)
	{
		if (action != null)
		{
			action();
		}
	}
}
