using UnityEngine;

/// <summary>
/// A MonoBehaviour with one instance: the one in the scene, or a new GameObject named after the type when there is none.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
							//	Statics

	protected static T							instance;

							//	Properties

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance								= (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					instance							= new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}

			return instance;
		}
	}
}
