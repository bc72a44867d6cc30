/*
 * Stores per-character pose and sprite presets and applies them to character controllers.
 * PositionInfos walks a controller's public class-typed fields by reflection. It records the local
 * position, rotation and scale of each Component field marked with PostitionSaveAttribute under
 * its field-name path, keyed by body type, gender and state; LoadData later follows the same paths
 * back and restores those transforms. GetData first restores the saved pose and then applies the
 * sprite preset matched by gender and body type, which also rescales the body renderer and
 * rewrites the draggable's polygon collider paths. The shoes overload briefly exposes the shoe
 * renderers through the controller's visual data so the same lookup reaches them.
 */
using Dollhouse;
using Dollhouse.Code.Localization.SmartString;
using Dollhouse.Core;
using Parse;
using System;
using System.Collections.Generic;
using System.Linq;
using RALREREX.DH.Core.Utilities.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Singleton holding the two preset lists. statesSprites is searched by gender and body type
    /// only, while positionInfos is searched by body type, gender and state.
    /// </summary>
    [CommonManager]
    public class DHECharacterDataHolder : ManagerSingleton<DHECharacterDataHolder>
    {
        #region Types

        /// <summary>
        /// One sprite preset per body type and gender. Each pose has two point lists, written to
        /// collider paths 0 and 1 (the list ending in H goes to path 1).
        /// </summary>
        [Serializable]
        public class SpritesSave
        {
            public CharacterBodyType charType;
            public CharacterGender charGender;

            public Sprite sitting;
            public Sprite standing;

            public List<Vector2> sittingPoints;
            public List<Vector2> sittingPointsH;

            public List<Vector2> standingPoints;
            public List<Vector2> standingPointsH;

            public float scale;
            
            /// <summary>
            /// Only type and gender are compared, so two presets with the same pair count as equal
            /// whatever their sprites, points or scale.
            /// </summary>
            public override bool Equals(object obj)
            {
                SpritesSave b = obj as SpritesSave;

                return charType == b.charType && charGender == b.charGender;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Saved poses for every body type, gender and state combination, built by SetData and read
        /// back by LoadData.
        /// </summary>
        [Serializable]
        public class PositionInfos
        {
            [Serializable]
            public class StateSave
            {
                /// <summary>
                /// Stored values are local transform values, so they stay relative to each
                /// component's parent when restored.
                /// </summary>
                [Serializable]
                public class ComponentData
                {
                    // E.g. StateSave -> spriteRoot -> bodyRenderer
                    public string[] path;

                    public Vector3 localPosition;
                    public Quaternion localRotation;
                    public Vector3 localScale;
                }

                public bool ui_see;

                public CharacterBodyType charType;

                public CharacterGender charGender;

                public CharState charState;

                public List<ComponentData> data = new List<ComponentData>();

                /// <summary>
                /// Matches on the same three keys that SetData uses to replace an older entry and
                /// LoadData uses to find one.
                /// </summary>
                public override bool Equals(object obj)
                {
                    StateSave b = obj as StateSave;

                    return charType == b.charType && charGender == b.charGender && charState == b.charState;
                }

                public override int GetHashCode()
                {
                    return base.GetHashCode();
                }
            }

            /// <summary>
            /// SetData removes a matching entry before adding, so each key combination appears here
            /// at most once when built through it.
            /// </summary>
            public List<StateSave> allStates = new List<StateSave>();

            /// <summary>
            /// Recursive depth-first walk over public instance fields only; properties and
            /// non-public fields never appear in a path. The path list carries the field names from
            /// the root object down to the current one.
            /// </summary>
            private void GetFields(object target, List<string> path, Action<Component, string[]> found)
            {
                var type = target.GetType();

                var all = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                foreach (var f in all)
                {
                    // Structs, enums and primitives are skipped, so value-type fields such as
                    // vectors are never descended into.
                    if (!f.FieldType.IsClass)
                        continue;

                    // A marked field whose type is a Component is reported. An unmarked field, or
                    // a marked field of any other class type, falls to the else branch and is
                    // searched through instead.
                    if (Attribute.IsDefined(f, typeof(PostitionSaveAttribute)) && f.FieldType.IsSubclassOf(typeof(Component)))
                    {
                        // Each field gets its own copy of the path, so sibling fields never share
                        // or extend each other's list.
                        var subPath = new List<string>(path);
                        subPath.Add(f.Name);

                        string str = string.Empty;

                        for (int i = 0; i < subPath.Count; i++)
                            str += subPath[i];
                        
                        var v = f.GetValue(target);
                        
                        // Unassigned fields are neither reported nor searched, so they leave no
                        // entry in the saved data.
                        if (v != null)
                            found((Component)v, subPath.ToArray());
                    }
                    else
                    {
                        var subPath = new List<string>(path);
                        subPath.Add(f.Name);

                        var v = f.GetValue(target);

                        if (v != null)
                            GetFields(v, subPath, found);

                    }
                }
            }

            /// <summary>
            /// Captures the controller's current transforms under its current body type, gender and
            /// state.
            /// </summary>
            public void SetData(DHECharacterController target)
            {
                StateSave toSave = new StateSave
                {
                    charGender = target.gender,
                    charState = target.charState,
                    charType = target.bodyType
                };
                GetFields(target, new List<string>(),
                    (component, fieldPath) =>
                    {
                        // Unity's boolean check also drops components that were destroyed but are
                        // still referenced.
                        if (!component)
                            return;

                        toSave.data.Add(new StateSave.ComponentData()
                        {
                            path = fieldPath,
                            localPosition = component.transform.localPosition,
                            localRotation = component.transform.localRotation,
                            localScale = component.transform.localScale,

                        });
                    });

                // An existing entry for the same key is replaced, and the new one is appended at
                // the end of the list.
                int index = allStates.FindIndex(b => b.Equals(toSave));

                if (index != -1)
                {
                    allStates.RemoveAt(index);
                }

                allStates.Add(toSave);
            }

            /// <summary>
            /// Follows a field-name path one step per call and removes names from the list it is
            /// given, so callers pass a copy. It returns null for an empty path, a missing field or
            /// a null value along the way. Example: with the path {"a","b"}, it reads target.a and
            /// then a.b.
            /// </summary>
            private object GetObjectFromPath(object target, List<string> path)
            {
                if (path.Count == 0)
                    return null;

                string name = path[0];

                // GetField(name) with no binding flags finds public instance or static fields
                // only.
                System.Reflection.FieldInfo field = target.GetType().GetField(name);

                if (field == null)
                    return null;

                path.RemoveAt(0);

                target = field.GetValue(target);

                if (target == null)
                    return null;
                
                if (path.Count == 0)
                    return target;
                else
                    return GetObjectFromPath(target, path);
            }

            /// <summary>
            /// Restores a saved pose onto the controller. It does nothing when no entry matches its
            /// current body type, gender and state.
            /// </summary>
            public void LoadData(DHECharacterController target)
            {
                var state = allStates.Find(b =>
                {
                    return target.bodyType == b.charType &&
                    target.gender == b.charGender
                    && target.charState == b.charState;
                });

                if (state == null)
                    return;

                for (int c = 0; c < state.data.Count; c++)
                {
                    var componentData = state.data[c];

                    // A fresh copy of the path is passed because GetObjectFromPath empties the
                    // list it receives.
                    object target2 = GetObjectFromPath(target, new List<string>(componentData.path));

                    if (target2 == null)
                        continue;

                    // Path targets that are not Components, or that have been destroyed, are
                    // skipped without stopping the loop.
                    Component component = target2 as Component;

                    if (!component)
                        continue;

                    component.transform.localPosition = componentData.localPosition;
                    component.transform.localRotation = componentData.localRotation;
                    component.transform.localScale = componentData.localScale;
                }
            }
        }

        #endregion
        
        public PositionInfos positionInfos = new PositionInfos();
        public List<SpritesSave> statesSprites = new List<SpritesSave>();

        public DHECharacterDataHolder() : base()
        {
        }

        /// <summary>
        /// LoadSprites runs after LoadData, so its body renderer scale replaces any scale that
        /// LoadData restored on that same transform.
        /// </summary>
        public void GetData(DHECharacterController contr)
        {
            positionInfos.LoadData(contr);
            LoadSprites(contr);
        }

        /// <summary>
        /// Sets up the shoes for the character's state before their renderers are read, then
        /// reloads the character's data.
        /// </summary>
        public void GetData(DHEShoes shoes)
        {
            if (shoes != null && shoes.Character != null)
            {
                if (shoes.Character.charState == CharState.Sleeping)
                {
                    shoes.shoesStates.SleepSetup();
                }
                else
                {
                    shoes.shoesStates.NormalSetup();
                }

                // The shoe renderers are exposed through visualData only while GetData runs, then
                // set back to null.
                shoes.Character.visualData.rightShoe = shoes.shoesStates.RightRenderer;
                shoes.Character.visualData.leftShoe = shoes.shoesStates.LeftRenderer;

                GetData(shoes.Character);
                shoes.Character.visualData.rightShoe = shoes.Character.visualData.leftShoe = null;
            }
        }

        /// <summary>
        /// Builds one collider path per renderer. The transform's rotation is zeroed during the
        /// build so the offsets are measured unrotated, then restored. With no renderers the
        /// collider ends up with zero paths.
        /// </summary>
        public PolygonCollider2D UpdatePolygonColliders(Transform transform, PolygonCollider2D polygonCollider, params SpriteRenderer[] renderers)
        {
            Quaternion rotation = transform.rotation;

            transform.rotation = Quaternion.identity;

            int length = renderers.Length;
            polygonCollider.pathCount = length;

            for (int c = 0; c < length; c++)
            {
                polygonCollider.SetPath(c, GetSpritePointsForPoligon(transform, renderers[c]));
            }

            transform.rotation = rotation;

            return polygonCollider;
        }

        /// <summary>
        /// A temporary PolygonCollider2D is added so Unity generates an outline from the sprite.
        /// Its points are copied and the collider is destroyed at once, and the points are then
        /// scaled by the renderer's local scale and shifted by its world offset. Example: the point
        /// (1,2) with scale (0.5,0.5) and offset (0.3,0) becomes (0.8,1.0).
        /// </summary>
        private Vector2[] GetSpritePointsForPoligon(Transform target, SpriteRenderer renderer)
        {
            PolygonCollider2D poly2d = renderer.gameObject.AddComponent<PolygonCollider2D>();

            Vector2[] points = poly2d.points;

            GameObject.DestroyImmediate(poly2d);

            // This is a world-space difference; the Vector3 to Vector2 conversion drops z.
            Vector2 offset = renderer.transform.position - target.position;
            
            for (int c = 0; c < points.Length; c++)
            {
                points[c].x *= renderer.transform.localScale.x;
                points[c].y *= renderer.transform.localScale.y;
            }

            for (int c = 0; c < points.Length; c++)
            {
                points[c] += (Vector2)offset;
            }

            return points;
        }

        /// <summary>
        /// Applies the first sprite preset matching the controller's gender and body type. Nothing
        /// changes when none matches.
        /// </summary>
        public void LoadSprites(DHECharacterController contr)
        {
            SpritesSave data = statesSprites.Find(val =>
            {
                return val.charGender == contr.gender && val.charType == contr.bodyType;
            });

            if (data != null)
            {
                contr.visualData.sitSprite = data.sitting;
                contr.visualData.standSprite = data.standing;

                // The preset's single scale value is applied to all three axes.
                contr.visualData.bodyRenderer.transform.localScale = new Vector3(data.scale, data.scale, data.scale);

                DHDraggableObject draggable = contr;

                PolygonCollider2D poly2d = null;

                if (draggable)
                {
                    // The as cast yields null for a non-polygon collider, in which case the
                    // collider paths are left unchanged.
                    poly2d = draggable.Physics.DraggableCollider as PolygonCollider2D;
                }

                if (poly2d != null)
                {
                    poly2d.pathCount = 2;

                    switch (contr.charState)
                    {
                        case CharState.Standing:

                            poly2d.pathCount = 2;

                            poly2d.SetPath(0, data.standingPoints.ToArray());
                            poly2d.SetPath(1, data.standingPointsH.ToArray());

                            break;

                        case CharState.Sitting:

                            poly2d.pathCount = 2;

                            poly2d.SetPath(0, data.sittingPoints.ToArray());
                            poly2d.SetPath(1, data.sittingPointsH.ToArray());

                            break;

                        // Sleeping reuses the standing outlines.
                        case CharState.Sleeping:

                            goto case CharState.Standing;
                    }
                }
            }
        }
        #region ManagerSingleton implementation

        /// <summary>
        /// Only Awake forwards to the base manager; the other lifecycle hooks are empty.
        /// </summary>
        public override void HandleAwake()
        {
            base.HandleAwake();
        }

        public override void HandleLateUpdate()
        {
        }

        public override void HandleDisable()
        {
        }

        public override void HandleStart()
        {
        }

        public override void HandleUpdate()
        {
        }

        #endregion
    }
}
