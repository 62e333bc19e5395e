using UnityEngine;

/// <summary>
/// One shared instance of T: the one found in the scene, else a new object kept across level loads.
/// Once the application quits, Instance gives null, so teardown does not create a new one.
/// Subclasses that hide Instance share the storage, the lock and the quitting flag.
/// </summary>
public class SFSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	protected static object Lock = new object();

	protected static bool _applicationIsQuitting;

	public static T Instance
	{
		get
		{
			if (_applicationIsQuitting)
			{
				SFDebug.LogWarning("[Singleton] " + typeof(T) + " already destroyed on application quit. Won't create again - returning null.");
				return null;
			}

			lock (Lock)
			{
				// A destroyed instance compares equal to null, so it is looked up or created again.
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						GameObject singleton = new GameObject("(singleton) " + typeof(T).Name);
						_instance = singleton.AddComponent<T>();
						DontDestroyOnLoad(singleton);
						SFDebug.Log("[Singleton] '" + singleton.name + "' was created with DontDestroyOnLoad.");
					}
				}

				return _instance;
			}
		}
	}

	protected virtual void OnApplicationQuit()
	{
		_applicationIsQuitting = true;
	}
}
