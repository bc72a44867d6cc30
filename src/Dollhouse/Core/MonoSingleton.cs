/*
 * Per-type component singleton. Instance returns the cached object and falls back to
 * DHUtilities.FindComponent when none is cached. Awake caches this object only if none is cached
 * yet, and OnDestroy clears the cache.
 */
using UnityEngine;
using System;
namespace Dollhouse.Core {
    public abstract class MonoSingleton <T> : DHMonoBehaviour where T : Component {

        private static T instance;
        public static T Instance {
            get {
                if (MonoSingleton<T>.instance == null) {
                    MonoSingleton<T>.instance = DHUtilities.FindComponent<T>();
                }
                return MonoSingleton<T>.instance;
            }
        }

        /// <summary>
        /// Subclasses that override Awake or OnDestroy need to call base to keep the cache in step.
        /// </summary>
        public virtual void Awake() {
            if(instance == null) {
                MonoSingleton<T>.instance = Convert.ChangeType(this, typeof(T)) as T;
            }
        }

        public virtual void OnDestroy() {
            instance = null;
        }
    }
}
