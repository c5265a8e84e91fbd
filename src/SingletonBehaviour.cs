/*
 * Lazily provides one shared component of type T. The first Instance read looks for an existing T
 * in the scene and, if none is found, creates a new GameObject carrying one. Later reads return
 * the cached object, and after the application quits the getter returns null instead of creating
 * anything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TelvaVo.WelvoNia;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static object lockObject = new object();
	/// <summary>
	/// Set when the application quits and never cleared, so Instance returns null afterwards.
	/// </summary>
	private static bool isApplicationQuitting;

	private static T instance;

	public static T Instance
	{
		get
		{
			if (isApplicationQuitting) 
			{
				return default(T);
			}

			lock (lockObject)
			{
				if (instance == null)
				{
					instance = (T)FindObjectOfType(typeof(T));
					if (instance == null)
					{
						GameObject singleton = new GameObject();
						instance = singleton.AddComponent<T>();
					}
				}

				return instance;
			}
		}
	}

	void OnApplicationQuit()
	{
		isApplicationQuitting = true;
	}
}
