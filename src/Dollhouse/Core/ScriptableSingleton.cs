/*
 * Instance holds the asset of this type that was enabled most recently and stays null until one
 * is; an override of OnEnable must call base.
 */
using UnityEngine;

namespace Dollhouse.Core {
    public abstract class ScriptableSingleton<T> : ScriptableObject where T : class {

        private static T instance;
        public static T Instance {
            get {
                return ScriptableSingleton<T>.instance;
            }
        }

        public virtual void OnEnable() {
            ScriptableSingleton<T>.instance = this as T;
        }
    }
}
