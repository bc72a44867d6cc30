/*
 * Lazily finds and caches the first active object of type T, and searches again once that object
 * is destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T: MonoBehaviour {

	protected static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				_instance = (T)FindObjectOfType (typeof(T));
			}
			return _instance;
		}
	}
}
