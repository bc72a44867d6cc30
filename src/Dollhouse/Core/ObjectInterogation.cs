/*
 * Holds ordered lists of yes/no checks taking one or two arguments, and reports whether any check
 * accepts the given values. The + and - operators change the target in place and return it. Invoke
 * runs the checks in the order they were added and stops at the first that returns true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace Dollhouse.Core {
    [FastSerializer.IgnoreFastSerialize]
    public class ObjectInterogation <T> {

        private List <Func <T, bool>> interogations = new List <Func <T, bool>> ();

        public bool Invoke (T value) {

            // The count is read once, so a check added during Invoke is not run in that call.
            for (int i = 0, l = interogations.Count; i < l; i++) {
             
                if(interogations[i].Invoke (value)){
                    return true;
                }
            }

            // An empty list always gives false.
            return false;
        }

        public static ObjectInterogation<T> operator + (ObjectInterogation<T> target, Func <T, bool> func) {
            // Delegates compare equal when they have the same method and target, so adding the
            // same one twice keeps a single copy.
            if (!target.interogations.Contains (func)) {
                target.interogations.Add (func);
            }
            return target;
        }

        public static ObjectInterogation<T> operator -(ObjectInterogation<T> target, Func <T, bool> func) {
            // Removing a check that is not in the list does nothing.
            target.interogations.Remove (func);
            return target;
        }
    }

    [FastSerializer.IgnoreFastSerialize]
    public class ObjectInterogation <T, T1> {

        private List <Func <T, T1, bool>> interogations = new List <Func <T, T1, bool>> ();

        public bool Invoke (T value, T1 value1) {

            for (int i = 0, l = interogations.Count; i < l; i++) {

                if (interogations[i].Invoke (value, value1)) {
                    return true;
                }
            }

            return false;
        }

        public static ObjectInterogation<T, T1> operator + (ObjectInterogation<T, T1> target, Func <T, T1, bool> func) {
            if (!target.interogations.Contains (func)) {
                target.interogations.Add (func);
            }
            return target;
        }

        public static ObjectInterogation<T, T1> operator -(ObjectInterogation<T, T1> target, Func <T, T1, bool> func) {
            target.interogations.Remove (func);
            return target;
        }
    }
}
