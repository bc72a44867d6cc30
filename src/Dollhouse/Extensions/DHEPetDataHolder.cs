/*
 * Keeps saved pet poses and collider outlines per body type and reapplies them to a
 * DHEPetController. SetData walks the controller's public fields by reflection and records the
 * local position, rotation and scale of each non-null Component field marked with
 * PostitionSaveAttribute under its field-name path. It stores the snapshot keyed by body type and
 * CharState, replacing any earlier one for the same pair. GetData resolves each stored path back
 * to a Component, restores its transforms, and then loads the body type's polygon outlines into
 * the pet's drag collider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions {
    /// <summary>
    /// Script to store the pet's onstates properties
    /// </summary>
    [CommonManager]
    public class DHEPetDataHolder : ManagerSingleton<DHEPetDataHolder> {
        /// <summary>
        /// the position and rotations of the transofroms
        /// </summary>
        public PositionInfos positionInfos = new PositionInfos();

        /// <summary>
        /// Collider outlines per body type; LoadSprites uses the first entry whose charType
        /// matches, so later entries for the same type are never read.
        /// </summary>
        public List<SpritesSave> statesSprites = new List<SpritesSave>();

        [Serializable]
        public class SpritesSave {
            /// <summary>
            /// the type of pet this is
            /// </summary>
            public DHEPetController.PetBodyType charType;

            /// <summary>
            /// the polygone collider offset of when it is sitting
            /// </summary>
            public List<Vector2> sittingPoints;

            /// <summary>
            /// the polygone collider offset of when it is sitting when facing horizontally
            /// </summary>
            public List<Vector2> sittingPointsH;

            /// <summary>
            /// the polygone collider offset of when it is standing
            /// </summary>
            public List<Vector2> standingPoints;

            /// <summary>
            /// the polygone collider offset of when it is standing when facing horizontally
            /// </summary>
            public List<Vector2> standingPointsH;

            /// <summary>
            /// the scale of the collider
            /// </summary>
            public float scale;

            /// <summary>
            /// Two saves count as equal when their body types match, whatever points or scale they
            /// hold.
            /// </summary>
            public override bool Equals(object obj) {
                SpritesSave other = obj as SpritesSave;
                return charType == other.charType;
            }

            public override int GetHashCode() {
                return base.GetHashCode();
            }
        }

        [Serializable]
        public class PositionInfos {
            [Serializable]
            public class StateSave {
                public DHEPetController.PetBodyType charType;
                public CharState charState;

                [Serializable]
                public class ComponentData {
                    /// <summary>
                    /// Field names from the controller down to the saved Component, e.g. {"body",
                    /// "head"} for target.body.head; LoadData resolves them by name again, so a
                    /// renamed field leaves its entry unresolved and skipped.
                    /// </summary>
                    public string[] path;
                    public Vector3 localPosition;
                    public Quaternion localRotation;
                    public Vector3 localScale;
                }

                public List<ComponentData> data = new List<ComponentData>();

                /// <summary>
                /// Equality uses body type and state together, which lets SetData find and replace
                /// the earlier save for the same pose.
                /// </summary>
                public override bool Equals(object obj) {
                    StateSave other = obj as StateSave;
                    return charType == other.charType && charState == other.charState;
                }

                public override int GetHashCode() {
                    return base.GetHashCode();
                }
            }

            public List<StateSave> allStates = new List<StateSave>();

            /// <summary>
            /// Depth-first walk over public instance fields of reference type. A field that carries
            /// PostitionSaveAttribute and whose declared type derives from Component is reported
            /// with its path when non-null; any other reference-type field is descended into with
            /// its name appended. Value-type fields are skipped, and each branch copies the path so
            /// sibling fields don't share names.
            /// </summary>
            private void GetFields(object target, List<string> path, Action<Component, string[]> found) {
                FieldInfo[] infos = target.GetType()
                    .GetFields(BindingFlags.Public
                               | BindingFlags.Instance);

                foreach (FieldInfo info in infos) {
                    if (!info.FieldType.IsClass) {
                        continue;
                    }

                    if (Attribute.IsDefined(info, typeof(PostitionSaveAttribute))
                        && info.FieldType.IsSubclassOf(typeof(Component))) {
                        List<string> newPath = new List<string>(path);
                        newPath.Add(info.Name);

                        Component comp = (Component) info.GetValue(target);
                        if (comp != null) {
                            found(comp, newPath.ToArray());
                        }
                    } else {
                        List<string> newPath = new List<string>(path);
                        newPath.Add(info.Name);
                        object obj = info.GetValue(target);
                        if (obj != null) {
                            GetFields(obj, newPath, found);
                        }
                    }
                }
            }

            public void SetData(DHEPetController target) {
                StateSave state = new StateSave {
                    charState = target.charState,
                    charType = target.bodyType
                };

                GetFields(target, new List<string>(), (component, fieldPath) => {
                    state.data.Add(new StateSave.ComponentData {
                        path = fieldPath,
                        localPosition = component.transform.localPosition,
                        localRotation = component.transform.localRotation,
                        localScale = component.transform.localScale
                    });
                });

                // Drops the previous save for the same body type and state so each pair holds one
                // entry; the new save always goes to the end of the list.
                int index = allStates.FindIndex((b) => {
                    return b.Equals(state);
                });
                if (index != -1) {
                    allStates.RemoveAt(index);
                }

                allStates.Add(state);
            }

            /// <summary>
            /// Resolves one path step at a time by public field name and removes each consumed name
            /// from the list, so callers must pass a copy. Returns null for an empty path, an
            /// unknown name or a null field value anywhere along the way.
            /// </summary>
            private object GetObjectFromPath(object target, List<string> path) {
                if (path.Count == 0) {
                    return null;
                }

                FieldInfo info = target.GetType().GetField(path[0]);
                if (info == null) {
                    return null;
                }

                path.RemoveAt(0);

                target = info.GetValue(target);
                if (target == null) {
                    return null;
                }

                if (path.Count == 0) {
                    return target;
                }

                return GetObjectFromPath(target, path);
            }

            /// <summary>
            /// Restores the pose saved for the pet's current body type and state. Nothing changes
            /// if no save exists, and entries whose path no longer resolves to a Component are
            /// skipped.
            /// </summary>
            public void LoadData(DHEPetController target) {
                StateSave save = allStates.Find(
                    (b) => {
                        return target.bodyType == b.charType && target.charState == b.charState;
                    });
                if (save == null) {
                    return;
                }

                for (int i = 0; i < save.data.Count; i++) {
                    // A copy is passed because GetObjectFromPath empties the list it is given.
                    object obj = GetObjectFromPath(target, new List<string>(save.data[i].path));
                    if (obj == null) {
                        continue;
                    }

                    Component component = obj as Component;
                    if (component == null) {
                        continue;
                    }

                    component.transform.localPosition = save.data[i].localPosition;
                    component.transform.localRotation = save.data[i].localRotation;
                    component.transform.localScale = save.data[i].localScale;
                }
            }
        }

        public void GetData(DHEPetController contr) {
            positionInfos.LoadData(contr);
            LoadSprites(contr);
        }

        /// <summary>
        /// Rotation is cleared while the outlines are built, so each renderer's world offset from
        /// this transform is measured unrotated, and it is restored afterwards. The collider gets
        /// exactly one path per renderer, in the order passed.
        /// </summary>
        public PolygonCollider2D UpdatePolygonColliders(Transform transform, PolygonCollider2D polygonCollider, params SpriteRenderer[] renderers) {
            Quaternion rot = transform.rotation;
            transform.rotation = Quaternion.identity;

            int pathCount = renderers.Length;
            polygonCollider.pathCount = pathCount;

            for (int i = 0; i < pathCount; i++) {
                polygonCollider.SetPath(i, GetSpritePointsForPoligon(transform, renderers[i]));
            }

            transform.rotation = rot;
            return polygonCollider;
        }

        private Vector2[] GetSpritePointsForPoligon(Transform target, SpriteRenderer renderer) {
            // A temporary PolygonCollider2D on the renderer's object lets Unity generate an
            // outline from the sprite; its points are copied and the collider is removed at once.
            PolygonCollider2D tempColl = renderer.gameObject.AddComponent<PolygonCollider2D>();
            Vector2[] newPoints = tempColl.points;
            DestroyImmediate(tempColl);

            // Points are scaled by the renderer's local scale and then shifted by its world offset
            // from the target. Example: point (0.5, 0.5), local scale (2, 1) and offset (1, 0)
            // give (2, 0.5).
            Vector2 offset = renderer.transform.position - target.position;
            for (int i = 0; i < newPoints.Length; i++) {
                newPoints[i].x *= renderer.transform.localScale.x;
                newPoints[i].y *= renderer.transform.localScale.y;
            }

            for (int i = 0; i < newPoints.Length; i++) {
                newPoints[i] += offset;
            }

            return newPoints;
        }


        /// <summary>
        /// Overwrites the drag collider's two paths with the stored outlines for the pet's body
        /// type and state: path 0 gets the regular outline and path 1 the horizontal one. Sleeping
        /// reuses the standing outlines. A non-polygon collider or a body type with no entry leaves
        /// the collider as is.
        /// </summary>
        public void LoadSprites(DHEPetController contr) {
            SpritesSave save = statesSprites.Find(
                (val) => {
                    return val.charType == contr.bodyType;
                });

            if (save == null) {
                return;
            }

            // The controller is cast through DHInteractive to DHDraggableObject, so it must be
            // that type at runtime or the cast throws.
            DHDraggableObject draggable = (DHDraggableObject) (DHInteractive) contr;
            PolygonCollider2D coll = draggable.Physics.DraggableCollider as PolygonCollider2D;

            if (coll != null) {
                coll.pathCount = 2;

                switch (contr.charState) {
                    case CharState.Standing:
                        coll.pathCount = 2;
                        coll.SetPath(0, save.standingPoints.ToArray());
                        coll.SetPath(1, save.standingPointsH.ToArray());
                        break;
                    case CharState.Sitting:
                        coll.pathCount = 2;
                        coll.SetPath(0, save.sittingPoints.ToArray());
                        coll.SetPath(1, save.sittingPointsH.ToArray());
                        break;
                    case CharState.Sleeping:
                        coll.pathCount = 2;
                        coll.SetPath(0, save.standingPoints.ToArray());
                        coll.SetPath(1, save.standingPointsH.ToArray());
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps only renderers that are enabled and have a sprite assigned.
        /// </summary>
        private void AddSpriteRendererToList(List<SpriteRenderer> list, SpriteRenderer renderer) {
            if (renderer.sprite != null && renderer.enabled) {
                list.Add(renderer);
            }
        }

        /// <summary>
        /// The lifecycle hooks add nothing beyond the base awake handling; the work happens when
        /// the public methods are called.
        /// </summary>
        public override void HandleAwake() {
            base.HandleAwake();
        }

        public override void HandleLateUpdate() {
        }

        public override void HandleDisable() {
        }

        public override void HandleStart() {
        }

        public override void HandleUpdate() {
        }
    }
}
