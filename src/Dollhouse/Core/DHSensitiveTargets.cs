/*
 * Lets sockets and other sensitive regions accept only particular draggables. DHObjectsSocket
 * hooks its socket's ignore query and accepts only draggables whose identifier ID appears in its
 * list. DHSensitiveTargetBase says which kinds of sensitive (socket, hover) a target applies to
 * and tests whether a draggable is within a circle around the target, using the draggable's own
 * sweep mode. DHSimpleSensitiveTarget adds a check against a single ID to that radius test.
 */
using UnityEngine;

using System.Collections.Generic;
using Dollhouse.Core;
using System;

namespace Dollhouse.Core
{
[RequireComponent(typeof(DHSocket))]
public class DHObjectsSocket: DHMonoBehaviour
{
    public List<DHIdentifierHolder> IDList;

    DHSocket socket;

    void Awake()
    {
        Fill(ref socket);
        // The socket asks this handler whether to skip a draggable; returning true means skip.
        socket.draggableIgnoreInterogations += ShouldIgnore;
    }

    bool ShouldIgnore(DHDraggableObject draggable, UnityEngine.Vector2 position)
    {
        var item = draggable.GetIdentifier();
        if (item == null)
        {
            // Draggables without an identifier are always skipped, and an empty IDList skips every
            // draggable.
            return true;
        }
        foreach (var idHolder in IDList)
        {
            if (idHolder.ID == item.ID)
            {
                return false;
            }
        }

        return true;
    }
}

[FastSerializer.IgnoreFastSerialize]
public abstract class DHSensitiveTargetBase : DHMonoBehaviour
{
    /// <summary>
    /// Every requested bit must be present in targets.
    /// </summary>
    public bool IsComppatibleWith(SensitiveTarget target)
    {
        if ((targets & target) == target)
        {
            return true;
        }

        return false;
    }

    public bool ShouldValidate(ISensitive sensitive)
    {
        Type type = sensitive.GetType();

        // The exact runtime type is compared, so subclasses of DHSocket or DHHovering never
        // validate.
        if (type == typeof(DHSocket))
        {
            if (IsComppatibleWith(SensitiveTarget.Socket))
            {
                return true;
            }
        }
        else if (type == typeof(DHHovering))
        {
            if (IsComppatibleWith(SensitiveTarget.Hover))
            {
                return true;
            }
        }

        return false;
    }

    [Flags]
    public enum SensitiveTarget:byte
    {
        Socket = 1 << 0,
        Hover = 1 << 1
    }

    [EnumFlags]
    public SensitiveTarget targets;

    public abstract bool ValidateDraggable(DHDraggableObject draggable, UnityEngine.Vector2 pointerPosition);

    public bool animate;
    public float yOffset;
    public float radius = 0.5f;

    protected virtual void Awake()
    {
        ISensitive sensitive = null;

        if (!FillFromParent(ref sensitive))
        {
            Debug.Log(this + " needs a sensitive in parent!", this);
        }
    }

    protected bool IsDraggableInRadius(DHDraggableObject draggable, Vector2 pointerPosition)
    {
        if (!enabled)
        {
            return false;
        }

        if (!gameObject.activeInHierarchy)
        {
            return false;
        }

        // A radius of zero turns off the distance test, so any enabled, active target accepts a
        // draggable at any position.
        if (radius == 0)
        {
            return true;
        }
        
        var center = (Vector2)transform.position + new Vector2(0, yOffset);

        switch (draggable.Physics.sweepType)
        {
            case DHPhysics.SweepType.PhysicsCast:
                // The body is forced to simulated for the cast so its collider can be hit, then
                // the previous setting is restored.
                bool simulated = draggable.Physics.Rigidbody2D.simulated;
                draggable.Physics.Rigidbody2D.simulated = true;
                // A zero-direction cast tests overlap with the circle itself, and only on the
                // interactive layer.
                RaycastHit2D[] rays = Physics2D.CircleCastAll(center, radius, Vector2.zero, float.MaxValue, 1<<PhysicsLayer.L_INTERACTIVE());
                draggable.Physics.Rigidbody2D.simulated = simulated;

                foreach (var ray in rays)
                {
                    if (ray.collider == draggable.Physics.DraggableCollider)
                    {
                        return true;
                    }
                }

                return false;
            case DHPhysics.SweepType.RaycastFromPivot:

                // The comparison is strict, so a pivot exactly radius away is outside.
                if (Vector2.Distance(draggable.transform.position, center) < radius)
                {
                    return true;
                }

                return false;

            case DHPhysics.SweepType.RaycastFromMouse:

                if (Vector2.Distance(center, pointerPosition) < radius)
                {
                    return true;
                }

                return false;   
            case DHPhysics.SweepType.UseCustom:

                if (Intersects(center, draggable.Physics.boxSize, (Vector2)draggable.transform.position + draggable.Physics.boxOffset))
                {
                    return true;
                }

                return false;   

            default:

                throw new System.Exception("This should not happen!!!");
        }
    }

    /// <summary>
    /// Circle against an axis-aligned box, both given by their centres. With radius 0.5, box 2×1
    /// and offset (1.3, 0.8), neither side test settles it, and the corner distance squared 0.18 ≤
    /// 0.25 gives true.
    /// </summary>
    bool Intersects(Vector2 circlePos, Vector2 boxSize, Vector2 boxPos)
    {
        Vector2 distance;
        distance.x = Mathf.Abs(circlePos.x - boxPos.x);
        distance.y = Mathf.Abs(circlePos.y - boxPos.y);

        if (distance.x > (boxSize.x / 2 + radius))
        {
            return false;
        }
        if (distance.y > (boxSize.y / 2 + radius))
        {
            return false;
        }

        // Within the box's half-width on one axis, the earlier checks already bound the other
        // axis, so they overlap.
        if (distance.x <= (boxSize.x / 2))
        {
            return true;
        }
        if (distance.y <= (boxSize.y / 2))
        {
            return true;
        }

        float cornerDistance_sq = (distance.x - boxSize.x / 2) * (distance.x - boxSize.x / 2) +
                             (distance.y - boxSize.y / 2) * (distance.y - boxSize.y / 2);

        return (cornerDistance_sq <= (radius * radius));
    }

    public List<DHDraggableObject> DraggablesList
    {
        get
        {
            // Builds a new list on every read, holding only active components on this object and
            // its children.
            return new List<DHDraggableObject>(GetComponentsInChildren<DHDraggableObject>());
        }
    }
}

public class DHSimpleSensitiveTarget : DHSensitiveTargetBase
{
    public DHIdentifierHolder ID;

    public override bool ValidateDraggable(DHDraggableObject draggable, UnityEngine.Vector2 pointerPosition)
    {
        var draggableItem = draggable.GetIdentifier();

        if (draggableItem != null)
        {
            // ID.ID is 0 for a holder saved under another game hash, so only an identifier with ID
            // 0 would match it.
            if (ID.ID == draggableItem.ID && IsDraggableInRadius(draggable, pointerPosition))
            {
                return true;
            }
        }

        return false;
    }
}
}
