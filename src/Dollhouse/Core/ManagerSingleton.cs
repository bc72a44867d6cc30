/*
 * Base for manager assets. Instance stays null until HandleAwake stores this object, and the last
 * manager of the type to call HandleAwake wins. The other Handle hooks are empty for subclasses to
 * override.
 */
using UnityEngine;

namespace Dollhouse.Core {
    public abstract class ManagerSingleton<T> : ScriptableObject, IManager where T : class {

        private static T instance;
        public static T Instance {
            get {
                return ManagerSingleton<T>.instance;
            }
        }

        public virtual void HandleAwake() {
            ManagerSingleton<T>.instance = this as T;
        }

        public virtual void HandleLateUpdate() {
        }

        public virtual void HandleDisable() {
        }

        public virtual void HandleStart() {
        }

        public virtual void HandleUpdate() {
        }
    }
}
