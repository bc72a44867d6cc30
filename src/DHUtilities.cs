/*
 * Provides static helpers for the play scene, most of them extension methods on components and
 * game objects. They search the active scene's roots for components, hash strings, turn a y
 * position into a sort order and measure sprite art into a Rectangle. They also decide which of
 * two sprites or sorting groups draws in front, shuffle lists, find or remove equal runs in sorted
 * lists, and place a dragged item on a socket. The only shared state is the random generator used
 * by the unseeded shuffle. The sorted-list helpers need the list already sorted by the comparer
 * passed in, and the bounds helpers change the object's local scale and put it back before
 * returning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

using Dollhouse.Core;

public static class DHUtilities
{
    public static Vector2 PointerWorldPosition
    {
        get
        {
            // Converts the mouse screen position through the main camera and drops z, so the
            // result lies on the camera's 2D plane; it is recomputed on every read.
            return (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    public static string GetDeviceUniqueID()
    {
        // Logs the identifier before returning it; both reads go to the same system value.
        Debug.Log("### DEVICE ID: " + SystemInfo.deviceUniqueIdentifier);
        return SystemInfo.deviceUniqueIdentifier;
    }

    public static uint Hash(string text)
    {
        // Starts from 23 and folds in each UTF-16 char as hash*31 + char; uint arithmetic wraps
        // modulo 2^32 in the default unchecked context. Example for "ab": 23*31+97 = 810, then
        // 810*31+98 = 25208. An empty string returns 23.
        uint hashedValue = 23;

        foreach (char letter in text)
            hashedValue = hashedValue * 31 + letter;

        return hashedValue;
    }

    public static int Hash2(string text)
    {
        // Same recurrence as Hash but in int, so it wraps to negative values once it passes
        // int.MaxValue; its bit pattern always equals Hash's for the same text.
        int hashedValue = 23;

        foreach (char letter in text)
            hashedValue = hashedValue * 31 + letter;

        return hashedValue;
    }

    public static int GetOrderByY(float y)
    {
        // Any negative y gets the top order, 31000, so those items draw over everything handled
        // here.
        if (y < 0)
            return 31000;

        // The small nudge keeps y = 0 just below 31000. Example with orthographicSize 5: y = 0
        // gives (1 - 0.001/10) * 31000 = 30996.9, truncated to 30996; y = 5 gives (1 - 5.001/10) *
        // 31000 = 15496.
        y += 0.001f;

        // Divides by the full camera height (twice the orthographic size), so the fraction falls
        // from about 1 at y = 0 to 0 at the camera height and goes negative above it; higher items
        // get lower orders and draw behind lower ones.
        float i = 1 - y / (MonoSingleton<DHCameraBounds>.Instance.GameCamera.orthographicSize * 2);
        return (int)(i * 31000);
    }

    public static DHIdentifier GetIdentifier(this Component component)
    {
        // Looks only on the component's own game object, not its parents or children; a missing
        // identifier is logged and null is returned.
        DHIdentifier identifier = component.GetComponent<DHIdentifier>();
        if (identifier != null)
            return identifier;

        Debug.Log(component.name + " is missing a DHIdentifier!");
        return null;
    }

    public static bool GetIdentifier(this Component component, out DHIdentifier identifier)
    {
        // Silent variant for callers that expect the identifier may be absent; the out value is
        // null when false is returned.
        identifier = component.GetComponent<DHIdentifier>();
        if (identifier != null)
            return true;
        
        return false;
    }

    public static DHIdentifier GetIdentifier(this GameObject gameObject)
    {
        // Same lookup as the Component overload, starting from a game object.
        DHIdentifier identifier = gameObject.GetComponent<DHIdentifier>();
        if (identifier != null)
            return identifier;

        Debug.Log(gameObject.name + " is missing a DHIdentifier!");
        return null;
    }

    public static bool GetIdentifier(this GameObject gameObject, out DHIdentifier identifier)
    {
        // Silent variant; identifier holds the found component or null.
        identifier = gameObject.GetComponent<DHIdentifier>();
        if (identifier != null)
            return true;

        return false;
    }

    public static int IndexOnGameObject(this Component component)
    {
        // Returns the component's position in GetComponents order on its own object, Transform
        // included, or -1 when no entry compares equal.
        var components = component.gameObject.GetComponents<Component>();
        for (int len = components.Length, i = 0; i < len; i++)
        {
            if (component == components[i])
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Gets the depth of a GameObject
    /// </summary>
    public static float GetDepth(this Transform transform)
    {
        // GetComponentsInChildren includes this transform itself, whose difference is 0, so the
        // result is never below 0.
        var transforms = transform.GetComponentsInChildren<Transform>();
        float highestDepth = 0;

        foreach (var t in transforms)
        {
            // Children more than 10 units away in z are ignored, so the result is the largest z
            // distance within that window. Example: children at z offsets 2, 7 and 15 give 7.
            if (Mathf.Abs(transform.position.z - t.position.z) > 10)
                continue;

            if (Mathf.Abs(transform.position.z - t.position.z) > highestDepth)
                highestDepth = Mathf.Abs(transform.position.z - t.position.z);
        }

        return highestDepth;
    }

    public static bool Fill<T>(this Component obj, ref T reference)
    {
        // Assigns the reference even when nothing is found, so the caller's field is overwritten
        // with the empty result; the return tells whether a component was found.
        reference = obj.GetComponent<T>();
        if (reference != null)
            return true;
        else
            return false;
    }

    public static bool FillFromParrent<T>(this Component obj, ref T reference)
    {
        // Searches this object first and then its ancestors, taking the nearest match.
        reference = obj.GetComponentInParent<T>();
        if (reference != null)
            return true;
        else
            return false;
    }

    public static bool Fill<T>(this GameObject obj, ref T reference)
    {
        // Same as the Component overload; the local copy only serves the null test.
        T a = reference = obj.GetComponent<T>();
        return a == null ? false : true;
    }

    public static void ComponentSetActive<T>(this Component comp, bool enabled) where T : Behaviour
    {
        // Only the first T on the object is touched; when none exists the call does nothing.
        var component = comp.GetComponent<T>() as Behaviour;
        if (component != null)
            component.enabled = enabled;

    }

    public static void ComponentSetActive<T>(this GameObject comp, bool enabled) where T : Behaviour
    {
        // Game-object overload of the same enable/disable step.
        var component = comp.GetComponent<T>() as Behaviour;
        if (component != null)
            component.enabled = enabled;

    }

    public static bool IsPrefab(this GameObject obj)
    {
        // An object that belongs to no valid scene counts as a prefab here, which covers prefab
        // assets that are not instantiated.
        return !obj.scene.IsValid();
    }

    public static bool IsChildOf(this Component obj, Component target)
    {
        // Delegates to Transform.IsChildOf, which tests the whole ancestor chain, not only the
        // direct parent.
        return obj.transform.IsChildOf(target.transform);
    }

    public static void FreeTransform(this Component obj)
    {
        // Moves the object to the scene root.
        obj.transform.SetParent(null);
    }

    public static void SetParent(this Component obj, Component parent)
    {
        // A null parent detaches to the root instead of reading parent.transform.
        if (parent == null)
            obj.transform.SetParent(null);
        else
            obj.transform.SetParent(parent.transform);
    }

    public static bool HasParent(this Component obj)
    {
        return obj.transform.parent != null;
    }

    public static List<Transform> GetAllGameObjects()
    {
        List<Transform> gameObjects = new List<Transform>();

        var sceneObjects = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int len = sceneObjects.Length, i = 0; i < len; i++)
        {
            // Passing true includes inactive objects; only the active scene's roots are walked, so
            // objects in other loaded scenes are left out.
            gameObjects.AddRange(sceneObjects[i].GetComponentsInChildren<Transform>(true));
        }

        return gameObjects;
    }

    public static List<Component> GetAllComponents()
    {
        List<Component> gameObjects = new List<Component>();

        var sceneObjects = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int len = sceneObjects.Length, i = 0; i < len; i++)
        {
            // Collects every component under every root, inactive ones included, in root order and
            // then hierarchy order.
            gameObjects.AddRange(sceneObjects[i].GetComponentsInChildren<Component>(true));
        }

        return gameObjects;
    }

    public static List<T> FindAllComponentsOfType<T>() where T : Component
    {
        List<T> foundObjects = new List<T>();

        GameObject[] sceneObjects = SceneManager.GetActiveScene().GetRootGameObjects();

        for (int len = sceneObjects.Length, i = 0; i < len; i++)
            foundObjects.AddRange(sceneObjects[i].GetComponentsInChildren<T>(true));

        return foundObjects;
    }

    public static List<T> FindAllComponentsOfType<T>(this Scene scene) where T : Component
    {
        List<T> foundObjects = new List<T>();

        // Same search as the parameterless overload, but over the given scene instead of the
        // active one.
        var sceneObjects = scene.GetRootGameObjects();

        for (int len = sceneObjects.Length, i = 0; i < len; i++)
            foundObjects.AddRange(sceneObjects[i].GetComponentsInChildren<T>(true));


        return foundObjects;
    }

    public static T FindComponent<T>(Func<T, bool> isOk) where T : Component
    {
        List<Transform> gameObjects = new List<Transform>();

        var sceneObjects = SceneManager.GetActiveScene().GetRootGameObjects();
        for (int len = sceneObjects.Length, i = 0; i < len; i++)
        {
            // Returns the first component, in root order and then hierarchy order, for which isOk
            // is true; inactive objects are tested too, and null is returned when none passes.
            var objects = sceneObjects[i].GetComponentsInChildren<T>(true);
            if (objects != null)
                for (int lenJ = objects.Length, j = 0; j < lenJ; j++)
                    if (isOk(objects[j]))
                        return objects[j];
        }

        return default(T);
    }

    public static T FindComponent<T>() where T : Component
    {
        Scene scene = SceneManager.GetActiveScene();

        // An unloaded active scene yields null without touching its roots.
        if (scene.isLoaded)
        {
            List<Transform> gameObjects = new List<Transform>();

            var sceneObjects = SceneManager.GetActiveScene().GetRootGameObjects();
            for (int len = sceneObjects.Length, i = 0; i < len; i++)
            {
                // Takes the first T under each root, inactive ones included, and stops at the
                // first root that has one.
                T foundComponent = sceneObjects[i].GetComponentInChildren<T>(true);

                if (foundComponent != null)
                    return foundComponent;
            }
        }
        return default(T);
    }

    public static T[] FindAllComponentsOfTypeRecursive<T>(Transform parent, Func<T, bool> isOk = null) where T : Component
    {
        // The parent's own components are part of the result, and inactive children are included.
        var array = parent.GetComponentsInChildren<T>(true);

        if (isOk == null)
            return array;

        var list = new List<T>(array);

        for (int len = list.Count, i = 0; i < len; i++)
        {
            // After RemoveAt the next element shifts into slot i, so both i and len step back to
            // test that slot again and keep the loop within the shorter list.
            if (!isOk(list[i]))
            {
                list.RemoveAt(i);
                len--;
                i--;
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns a Rectangle from the boundaries of this object's sprite renderers.
    /// </summary>
    public static Rectangle CalculateBoundsFromRenderers(this GameObject gameObject, SpriteRenderer customSpriteRenderer = null)
    {

        Rectangle rectangle = new Rectangle();

        float minx, miny, maxx, maxy;
        minx = miny = float.PositiveInfinity;
        maxx = maxy = float.NegativeInfinity;

        SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
        // An object without any sprite renderer returns an all-default Rectangle.
        if (spriteRenderers.Length == 0)
            return default(Rectangle);
        
        // Local scale is set to one while the vertices are measured and restored before returning,
        // so the size excludes this object's own scale; the scale is not restored if an exception
        // interrupts the measurement.
        Vector3 originalScale = gameObject.transform.localScale;
        gameObject.transform.localScale = Vector3.one;

        if (customSpriteRenderer == null)   
        {
            // Renderers on this layer are left out of the measurement.
            int ignoreLayer = LayerMask.NameToLayer("L_IGNOREBOUNDS");

            foreach (var r in spriteRenderers)
            {
                if (r.gameObject.layer == ignoreLayer)
                    continue;

                if (r.sprite == null)
                    continue;

                // Disabled renderers are skipped here, whereas the Component overload measures
                // them too.
                if (!r.enabled)
                    continue;

                // Starting from the renderer's position with zero size and then encapsulating
                // every sprite mesh vertex in world space gives a box that follows the actual
                // sprite shape, including rotation.
                Bounds min_max = new Bounds(r.transform.position, Vector3.zero);

                foreach (var v in r.sprite.vertices)
                    min_max.Encapsulate(r.transform.TransformPoint(v));

                // Each axis keeps the running minimum and maximum over all measured renderers, so
                // the final box covers all of them.
                if (min_max.min.x < minx)
                    minx = min_max.min.x;

                if (min_max.min.y < miny)
                    miny = min_max.min.y;

                if (min_max.max.x > maxx)
                    maxx = min_max.max.x;

                if (min_max.max.y > maxy)
                    maxy = min_max.max.y;
            }
        }
        else {

            // With a custom renderer only its own bounds are used, taken while the root's scale is
            // temporarily one.
            minx = customSpriteRenderer.bounds.min.x;
            miny = customSpriteRenderer.bounds.min.y;

            maxx = customSpriteRenderer.bounds.max.x;
            maxy = customSpriteRenderer.bounds.max.y;
        }



        // Width and height are the extents of the box, and x and y are its center. Example: minx 1
        // and maxx 4 give width 3 and x = 1 + 1.5 = 2.5.
        rectangle.width = maxx - minx;
        rectangle.height = maxy - miny;


        rectangle.x = minx + rectangle.width / 2;
        rectangle.y = miny + rectangle.height / 2;

        gameObject.transform.localScale = originalScale;

        return rectangle;
    }

    public static Rectangle CalculateBoundsFromRenderers(this Component component, SpriteRenderer customSpriteRenderer = null)
    {

        // Works the same as the GameObject overload starting from a component's object, except
        // that disabled renderers are not skipped.
        Rectangle rectangle = new Rectangle();

        float minx, miny, maxx, maxy;
        minx = miny = float.PositiveInfinity;
        maxx = maxy = float.NegativeInfinity;

        SpriteRenderer[] spriteRenderers = component.GetComponentsInChildren<SpriteRenderer>();
        if (spriteRenderers.Length == 0)
            return default(Rectangle);

        Vector3 originalScale = component.transform.localScale;
        // Scale is reset to one for the measurement and restored at the end, as in the GameObject
        // overload.
        component.transform.localScale = Vector3.one;

        if (customSpriteRenderer == null)
        {
            int ignoreLayer = LayerMask.NameToLayer("L_IGNOREBOUNDS");

            foreach (var r in spriteRenderers)
            {
                if (r.gameObject.layer == ignoreLayer)
                    continue;

                if (r.sprite == null)
                    continue;

                Bounds min_max = new Bounds(r.transform.position, Vector3.zero);

                foreach (var v in r.sprite.vertices)
                    min_max.Encapsulate(r.transform.TransformPoint(v));

                if (min_max.min.x < minx)
                    minx = min_max.min.x;

                if (min_max.min.y < miny)
                    miny = min_max.min.y;

                if (min_max.max.x > maxx)
                    maxx = min_max.max.x;

                if (min_max.max.y > maxy)
                    maxy = min_max.max.y;
            }
        }
        else
        {

            minx = customSpriteRenderer.bounds.min.x;
            miny = customSpriteRenderer.bounds.min.y;

            maxx = customSpriteRenderer.bounds.max.x;
            maxy = customSpriteRenderer.bounds.max.y;
        }



        // Converts the min/max extents into a center-based Rectangle.
        rectangle.width = maxx - minx;
        rectangle.height = maxy - miny;


        rectangle.x = minx + rectangle.width / 2;
        rectangle.y = miny + rectangle.height / 2;

        component.transform.localScale = originalScale;

        return rectangle;
    }

    #region Sorted stuff

    #region IsAInFront

    public static bool IsAInFront(SpriteRenderer a, SpriteRenderer b)
    {
        // A sprite that is a descendant of the other loses; the other way round it wins. These
        // checks come first, so the sorting-group comparison below is used only for unrelated
        // objects.
        if (IsChildOf(b, a))
            return false;

        if (IsChildOf(a, b))
            return true;

        // Each array runs from the nearest enclosing SortingGroup to the outermost; reversing puts
        // the outermost group at index 0, so the loop compares the hierarchy from the top down.
        var groupsOfA = a.GetComponentsInParent<SortingGroup>();
        var groupsOfB = b.GetComponentsInParent<SortingGroup>();

        Array.Reverse(groupsOfA);
        Array.Reverse(groupsOfB);

        for (int len = Mathf.Max(groupsOfA.Length, groupsOfB.Length), i = 0; i < len; i++)
        {
            if (i < groupsOfA.Length && i < groupsOfB.Length)
            {
                // At a shared depth, the higher sortingOrder draws in front; on equal order the
                // smaller z, nearer the camera, wins; fully equal groups move on to the next
                // depth.
                if (groupsOfA[i].sortingOrder > groupsOfB[i].sortingOrder)
                    return true;

                if (groupsOfA[i].sortingOrder < groupsOfB[i].sortingOrder)
                    return false;

                if (groupsOfA[i].transform.position.z < groupsOfB[i].transform.position.z)
                    return true;

                if (groupsOfA[i].transform.position.z > groupsOfB[i].transform.position.z)
                    return false;
            }
            else
            {
                // When A has run out of groups, A's own order and z are compared with B's group at
                // this depth. Example: A order 5 against B's group order 3 returns true.
                if (i >= groupsOfA.Length)
                {
                    if (a.sortingOrder > groupsOfB[i].sortingOrder)
                        return true;

                    if (a.sortingOrder < groupsOfB[i].sortingOrder)
                        return false;

                    return a.transform.position.z < groupsOfB[i].transform.position.z;
                }
                else
                {
                    // When B has run out of groups, B's own values are compared with A's group,
                    // with the result inverted; an equal z counts as A in front.
                    if (b.sortingOrder > groupsOfA[i].sortingOrder)
                        return false;

                    if (b.sortingOrder < groupsOfA[i].sortingOrder)
                        return true;

                    return b.transform.position.z >= groupsOfA[i].transform.position.z;
                }
            }
        }

        // With no sorting groups above either sprite, or when every group level ties, the sprites'
        // own sortingOrder decides, and then the smaller z.
        if (a.sortingOrder > b.sortingOrder)
            return true;

        if (a.sortingOrder < b.sortingOrder)
            return false;

        return a.transform.position.z < b.transform.position.z;
    }

    public static bool IsAInFront(SortingGroup a, SortingGroup b)
    {
        // Same comparison as the SpriteRenderer pair; here each group array also contains the
        // group itself, since the parent search starts on its own object.
        if (IsChildOf(b, a))
            return false;

        if (IsChildOf(a, b))
            return true;

        // Reversed to outermost-first so that each index means the same nesting depth for both
        // sides.
        var groupsOfA = a.GetComponentsInParent<SortingGroup>();
        var groupsOfB = b.GetComponentsInParent<SortingGroup>();

        Array.Reverse(groupsOfA);
        Array.Reverse(groupsOfB);

        for (int len = Mathf.Max(groupsOfA.Length, groupsOfB.Length), i = 0; i < len; i++)
        {
            if (i < groupsOfA.Length && i < groupsOfB.Length)
            {
                if (groupsOfA[i].sortingOrder > groupsOfB[i].sortingOrder)
                    return true;

                if (groupsOfA[i].sortingOrder < groupsOfB[i].sortingOrder)
                    return false;

                if (groupsOfA[i].transform.position.z < groupsOfB[i].transform.position.z)
                    return true;

                if (groupsOfA[i].transform.position.z > groupsOfB[i].transform.position.z)
                    return false;
            }
            else
            {
                if (i >= groupsOfA.Length)
                {
                    if (a.sortingOrder > groupsOfB[i].sortingOrder)
                        return true;

                    if (a.sortingOrder < groupsOfB[i].sortingOrder)
                        return false;

                    return a.transform.position.z < groupsOfB[i].transform.position.z;
                }
                else
                {
                    if (b.sortingOrder > groupsOfA[i].sortingOrder)
                        return false;

                    if (b.sortingOrder < groupsOfA[i].sortingOrder)
                        return true;

                    return b.transform.position.z >= groupsOfA[i].transform.position.z;
                }
            }
        }

        // Final tie-break on the objects' own order and then z.
        if (a.sortingOrder > b.sortingOrder)
            return true;

        if (a.sortingOrder < b.sortingOrder)
            return false;

        return a.transform.position.z < b.transform.position.z;
    }

    public static bool IsAInFront(SortingGroup a, SpriteRenderer b)
    {
        // Mixed overload: A is a group and B a sprite, and the descendant checks and
        // level-by-level rules work the same way.
        if (IsChildOf(b, a))
            return false;

        if (IsChildOf(a, b))
            return true;

        // A's array includes A itself, while B's holds only the groups above the sprite.
        var groupsOfA = a.GetComponentsInParent<SortingGroup>();
        var groupsOfB = b.GetComponentsInParent<SortingGroup>();

        Array.Reverse(groupsOfA);
        Array.Reverse(groupsOfB);

        for (int len = Mathf.Max(groupsOfA.Length, groupsOfB.Length), i = 0; i < len; i++)
        {
            if (i < groupsOfA.Length && i < groupsOfB.Length)
            {
                if (groupsOfA[i].sortingOrder > groupsOfB[i].sortingOrder)
                    return true;

                if (groupsOfA[i].sortingOrder < groupsOfB[i].sortingOrder)
                    return false;

                if (groupsOfA[i].transform.position.z < groupsOfB[i].transform.position.z)
                    return true;

                if (groupsOfA[i].transform.position.z > groupsOfB[i].transform.position.z)
                    return false;
            }
            else
            {
                if (i >= groupsOfA.Length)
                {
                    if (a.sortingOrder > groupsOfB[i].sortingOrder)
                        return true;

                    if (a.sortingOrder < groupsOfB[i].sortingOrder)
                        return false;

                    return a.transform.position.z < groupsOfB[i].transform.position.z;
                }
                else
                {
                    if (b.sortingOrder > groupsOfA[i].sortingOrder)
                        return false;

                    if (b.sortingOrder < groupsOfA[i].sortingOrder)
                        return true;

                    return b.transform.position.z >= groupsOfA[i].transform.position.z;
                }
            }
        }

        // Final tie-break on the objects' own order and then z.
        if (a.sortingOrder > b.sortingOrder)
            return true;

        if (a.sortingOrder < b.sortingOrder)
            return false;

        return a.transform.position.z < b.transform.position.z;
    }

    public static bool IsAInFront(SpriteRenderer a, SortingGroup b)
    {
        // Mixed overload: A is a sprite and B a group, compared with the same rules.
        if (IsChildOf(b, a))
            return false;

        if (IsChildOf(a, b))
            return true;

        // Here B's array includes B itself as its innermost entry.
        var groupsOfA = a.GetComponentsInParent<SortingGroup>();
        var groupsOfB = b.GetComponentsInParent<SortingGroup>();

        Array.Reverse(groupsOfA);
        Array.Reverse(groupsOfB);

        for (int len = Mathf.Max(groupsOfA.Length, groupsOfB.Length), i = 0; i < len; i++)
        {
            if (i < groupsOfA.Length && i < groupsOfB.Length)
            {
                if (groupsOfA[i].sortingOrder > groupsOfB[i].sortingOrder)
                    return true;

                if (groupsOfA[i].sortingOrder < groupsOfB[i].sortingOrder)
                    return false;

                if (groupsOfA[i].transform.position.z < groupsOfB[i].transform.position.z)
                    return true;

                if (groupsOfA[i].transform.position.z > groupsOfB[i].transform.position.z)
                    return false;
            }
            else
            {
                if (i >= groupsOfA.Length)
                {
                    if (a.sortingOrder > groupsOfB[i].sortingOrder)
                        return true;

                    if (a.sortingOrder < groupsOfB[i].sortingOrder)
                        return false;

                    return a.transform.position.z < groupsOfB[i].transform.position.z;
                }
                else
                {
                    if (b.sortingOrder > groupsOfA[i].sortingOrder)
                        return false;

                    if (b.sortingOrder < groupsOfA[i].sortingOrder)
                        return true;

                    return b.transform.position.z >= groupsOfA[i].transform.position.z;
                }
            }
        }

        // Final tie-break on the objects' own order and then z.
        if (a.sortingOrder > b.sortingOrder)
            return true;

        if (a.sortingOrder < b.sortingOrder)
            return false;

        return a.transform.position.z < b.transform.position.z;
    }
    #endregion

    #region Array Shuffle

    // Use a static (or better seeded) rng for all shuffles to minimize risk that 2 shuffles use the exact same seed.
    private static System.Random rng = new System.Random();
    /// <summary>
    /// Shuffles a list using a shared random number generator.
    /// </summary>
    /// <typeparam name="T">Element type of the list to shuffle</typeparam>
    public static void Shuffle<T>(this IList<T> list)
    {
        // Fisher-Yates: walks n down from the end and swaps slot n with a random slot k in 0..n, k
        // possibly equal to n. Example with 3 items: first k is drawn from 0..2 for slot 2, then k
        // from 0..1 for slot 1. Lists with 0 or 1 items are left unchanged.
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Shuffles an array with a seed.
    /// Note that this overload generates a new instance for random number generation, which is slow.
    /// If you are shuffling cards one at a time, do not use this function! 
    /// Use Shuffle(this IList&lt;T&gt; list).
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public static void Shuffle<T>(this IList<T> list, int seed)
    {
        // A new generator with the given seed makes the permutation repeatable: the same seed and
        // the same list length give the same order.
        System.Random rng = new System.Random(seed);
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    #endregion

    public static List<T> BinarySearchRange<T>(this List<T> list, T element, IComparer<T> comparer)
    {
        List<T> range = new List<T>();

        int listSize = list.Count;
        // BinarySearch returns some matching index, not necessarily the first, or a negative value
        // when there is no match, in which case an empty list is returned; the list must be sorted
        // by the same comparer.
        int foundIndex = list.BinarySearch(element, comparer);

        if (foundIndex > -1) //We found atleast 1 item
        {
            //The index of match, with all duplicates to the left
            int leftIndex = foundIndex;
            //The index of match, with all duplicates to the right
            int rightIndex = foundIndex;

            //Add current item
            range.Add(list[foundIndex]);

            //Runs from element[match-1] to list beginning, adds all elements with same prio
            while (leftIndex - 1 >= 0) //This exits us when there is no more elements to the left
            {
                //Get out as soon as we run on to the first element with other priority
                if (comparer.Compare(list[leftIndex - 1], element) != 0)
                    break;

                // The result lists the found item first, then its equal neighbours going left,
                // then going right, so it is not in list order. Example: [1,2,2,2,3] searching 2
                // and finding index 2 gives the items at 2, 1 and 3.
                leftIndex--;

                //Add all with same prio
                range.Add(list[leftIndex]);
            }

            //Runs from element[match+1] to list end, adds all elements with same prio
            while (rightIndex + 1 < listSize) //This exits us when there is no more elements to the right
            {
                //Get out as soon as we run on to the first element with other priority
                if (comparer.Compare(list[rightIndex + 1], element) != 0)
                    break;

                rightIndex++;

                //Add all with same prio
                range.Add(list[rightIndex]);
            }
        }

        return range;
    }

    public static void BinarySearchRemove<T>(this List<T> list, T element, IComparer<T> comparer, Func<T, bool> shouldRemove = null, bool breakAtFirst = false)
    {
        List<int> range = new List<int>();

        // On a miss foundIndex is negative and the method returns without changing the list.
        int foundIndex = list.BinarySearch(element, comparer);
        int leftIndex = foundIndex;
        int rightIndex = foundIndex;


        if (foundIndex > -1) //We found atleast 1 item
        {
            int listSize = list.Count;

            //Add current item
            range.Add(foundIndex);

            //Runs from element[match+1] to list end, adds all elements with same prio
            while (rightIndex + 1 < listSize) //This exits us when there is no more elements to the right
            {
                //Get out as soon as we run on to the first element with other priority
                if (comparer.Compare(list[rightIndex + 1], element) != 0)
                    break;

                rightIndex++;

                //Add all in range
                range.Add(rightIndex);
            }

            //Runs from element[match-1] to list beginning, adds all elements with same prio
            while (leftIndex - 1 >= 0) //This exits us when there is no more elements to the left
            {
                //Get out as soon as we run on to the first element with other priority
                if (comparer.Compare(list[leftIndex - 1], element) != 0)
                    break;

                leftIndex--;

                //Add all in range
                range.Insert(0, leftIndex);
            }

            // size + 1 is the number of slots in the equal run. Removing at leftIndex shifts the
            // next candidate into leftIndex, so the index only moves forward when an item is kept.
            // Example: run at indexes 1..3 with the middle item kept removes index 1, keeps the
            // item now at 1 and moves to 2, then removes the item now at 2.
            int size = rightIndex - leftIndex;
            //Loop trough all array from left to right and remove elements accordingly
            for (int i = 0; i <= size; i++)
            {

                if (shouldRemove != null)
                {
                    if (shouldRemove(list[leftIndex]))
                    {
                        list.RemoveAt(leftIndex);

                        // With breakAtFirst only the first item that gets removed goes; the rest
                        // of the run stays.
                        if (breakAtFirst)
                            return;
                    }
                    else
                    {
                        leftIndex++;
                    }
                }
                else
                {
                    // Without a predicate the whole equal run is removed, one slot at a time.
                    list.RemoveAt(leftIndex);

                    if (breakAtFirst)
                        return;
                }
            }
        }

    }

    #endregion

    public static void SocketTagTransform(DHSocket socket, DHDraggableObject draggable)
    {
        //invalids
        if (socket == null || draggable == null)
            return;

        Transform t = socket.transform;

        var currentSocketData = socket.GetHoverData(draggable);

        if (currentSocketData != null)
            if (currentSocketData.activeTarget != null)
                t = currentSocketData.activeTarget;

        // The draggable must carry a tag matching the socket's tag; otherwise the problem is
        // logged and nothing is moved.
        var socketTag = draggable.ContainsSocketTag(socket.socketTag);

        if (socketTag == null)
        {
            Debug.Log("Something gone horribly wrong with DHUtilities.SocketTagTransform(socket, draggable) on " + draggable.name);
            return;
        }

        // The draggable's collider is turned off once it is placed in the socket.
        draggable.Physics.DraggableCollider.enabled = false;

        Vector2 offset = socketTag.offset;

        // CalcFromBase raises the offset by the distance from the draggable's position down to the
        // bottom of its support collider, so the base rather than the pivot lines up. Example:
        // position y 2, collider min y 1.5 and tag offset y 0.2 give 0.7.
        if (socket.CalcFromBase)
            offset.y += draggable.WorldPosition.y - draggable.Physics.SupportCollider.bounds.min.y;

        //socket local position
        Vector2 sLocalPos = socket.LocalPosition;

        //if we want to go to the offset of the socket in any direction, overwrite the socket position with the socketag offset
        if (socket.GoToAnchorX)
            sLocalPos.x = offset.x;

        if (socket.GoToAnchorY)
            sLocalPos.y = offset.y;

        // Position and rotation are applied as local values, so they are relative to the
        // draggable's current parent.
        draggable.LocalPosition = sLocalPos;
        draggable.LocalRotation = socketTag.rotate;

        //set flipping settings
        draggable.Sprites.SetMirror(socketTag.flipping);
    }
}
