using UnityEngine;

/// <summary>
/// Base of the scene-wide managers: the one instance registers itself as Instance when it wakes.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		Instance = this as T;
	}

	/// <summary>
	/// Creates a GameObject holding a T when there is no instance; a destroyed one counts as none.
	/// </summary>
	public static T GetOrCreateInstance()
	{
		if (Instance == null)
		{
			new GameObject(typeof(T).Name).AddComponent<T>();
		}
		return Instance;
	}
}
