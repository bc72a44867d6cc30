/*
 * Lets draggable items that share an ID stack on top of each other. Awake finds or builds a
 * "Stack" holder under the DHSprites child. The holder gets a kinematic body, a trigger collider
 * and a clickable, so dragging on it pulls the top item off. While an item is held or in the air,
 * StackablesTouching chooses the stack base under it and highlights it. On release, AddToStack
 * parents the item under that base's holder. Membership comes only from that hierarchy:
 * Parent_RefreshStack rebuilds the list from the holder's descendants. An end-of-frame coroutine
 * then places each member, switches off physics on all but the top, and fits the unstack collider
 * to the top item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dollhouse.Core;
using UnityEngine.EventSystems;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Handles adding objects to the stack\stack management
    /// </summary>
    public class DHEStackable : DHInteractive {

        #region Variables
        /// <summary>
        /// unique ID
        /// </summary>
        [Header("Settings")]
        public string ID = string.Empty;
        /// <summary>
        /// Can other objects be added to this stack
        /// </summary>
        public bool canStack = true;
        /// <summary>
        /// when this object is destroyed, the objects stacked on it are destroyed too
        /// </summary>
        public bool unstackWhenDestroyed;
        /// <summary>
        /// can another object stack on top of this one
        /// </summary>
        public bool canStackOnTopOfThis = true;
        /// <summary>
        /// Sound that will be played when added
        /// </summary>
        public AudioClip stackingSound;
        /// <summary>
        /// How high each stack item will be displayed
        /// </summary>
        public float stackHeightOffset = 0.3f;
        /// <summary>
        /// specifies depth of the stacktable item
        /// </summary>
        public float stackDepthOffset = -0.01f;
        /// <summary>
        /// Limits how many object can be stacked together, must be great or equal to 0 else it will
        /// be unlimited
        /// </summary>
        public int stackLimit = -1;
        /// <summary>
        /// Horizontal distance within which another stackable can be stacked on
        /// </summary>
        public float stackCheckDistance = 0.1f;
        /// <summary>
        /// Highlight colour
        /// </summary>
        public Color selectedColor = Color.green;

        /// <summary>
        /// When true, the layout coroutine places each item on the lowest point and collider height
        /// of the item below it, instead of at fixed multiples of stackHeightOffset.
        /// </summary>
        [Header("Visuals")]
        /// <summary>
        /// for precise placement using the collider bounds of the items below
        /// </summary>
        public bool precisePlacement = false;

        /// <summary>
        /// the list of particular stack on this item
        /// </summary>
        [Header("List of Objects in Stack")]
        public List<DHEStackable> stack = new List<DHEStackable>();
        /// <summary>
        /// Rigidbodies disabled while stacked
        /// </summary>
        [SerializeField]
        List<Rigidbody2D> disabledList = new List<Rigidbody2D>();

        /// <summary>
        /// Base of the stack this item sits on, or is about to join. It is cleared at each hold
        /// tick and chosen again by StackablesTouching. While it is set, ShouldIgnoreSocket makes
        /// the draggable ignore sockets.
        /// </summary>
        private DHEStackable stackParent;
        private DHDraggableObject draggable;
        /// <summary>
        /// Clickable on the stack holder; a drag on it runs OnUnstackDown, which pulls the top item
        /// off.
        /// </summary>
        private DHClickableObject unstacker;
        private BoxCollider2D unstackCollider;
        private Rigidbody2D unstackRigidBody;
        /// <summary>
        /// Child transform that stacked items are parented under; Parent_RefreshStack rebuilds the
        /// stack list from its descendants.
        /// </summary>
        private Transform stackHolder;

        private SpriteRenderer[] spriteRenderers;
        /// <summary>
        /// Colours captured in Awake, in the same order as spriteRenderers; SelectOne restores
        /// these when deselecting.
        /// </summary>
        private Color[] spriteColors;
        private Color color;

        bool overrideReparenting = false;
        #endregion

        #region Setup
        /// <summary>
        /// Each failed check logs, disables the component and returns early, so later fields stay
        /// unset. The order matters: ID first, then the draggable, then the DHSprites child.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            #region Some Initialisation
            if (string.IsNullOrEmpty(ID))
            {
                Debug.LogError("<b><color=red>You need to give your stackable a unique ID string: " + name + "</color></b>");
                enabled = false;
                return;
            }
            draggable = GetObject<DHDraggableObject>();
            if (draggable == null)
            {
                Debug.LogError("<b><color=red>You need to have a DHDraggableObject on your item to mark it as stackable : " +name+ "</color></b>");
                enabled = false;
                return;
            }
            
            // Sockets are asked through this callback and are ignored while the item has a stack
            // parent.
            draggable.socketIgnoreInterogations += ShouldIgnoreSocket;

            // Clamps the pickup distance to at least 0.1, so a value of 0.05 becomes 0.1.
            if (stackCheckDistance < 0.1f)
            {
                stackCheckDistance = 0.1f;
            }

            var visibleObject = GetComponentInChildren<DHSprites>();

            if (null == visibleObject)
            {
                Debug.LogError("DHEStackable missing DHSprites on " + name);
                enabled = false;
                return;
            }

            // find / create a holder
            stackHolder = visibleObject.transform.Find("Stack");
            // No "Stack" child exists yet, so one is made. It sits 0.1 toward the camera on the
            // interactive layer, so its clickable can be hit above the sprites.
            if (!stackHolder)
            {
                GameObject sH = new GameObject("Stack");
                stackHolder = sH.transform;
                stackHolder.SetParent(visibleObject.transform, false);
                stackHolder.localPosition = Vector3.back * 0.1f;
                stackHolder.gameObject.layer = LayerMask.NameToLayer("L_INTERACTIVE");
            }
            // The body is added unsimulated and kinematic; SetAsChild and Parent_RefreshStack
            // toggle its simulation later.
            unstackRigidBody = stackHolder.GetComponent<Rigidbody2D>();
            if (unstackRigidBody == null)
            {
                unstackRigidBody = stackHolder.gameObject.AddComponent<Rigidbody2D>();
                unstackRigidBody.simulated = false;
                unstackRigidBody.isKinematic = true;
            }
            // A trigger starting at 0.2 by 0.2; the layout coroutine resizes it to match the top
            // item's BoxCollider2D.
            unstackCollider = stackHolder.GetComponent<BoxCollider2D>();
            if (unstackCollider == null)
            {
                unstackCollider = stackHolder.gameObject.AddComponent<BoxCollider2D>();
                unstackCollider.isTrigger = true;
                unstackCollider.size = Vector2.one * 0.2f;
            }
            unstacker = stackHolder.GetComponent<DHClickableObject>();
            if (unstacker == null)
            {
                unstacker = stackHolder.gameObject.AddComponent<DHClickableObject>();
            }
            unstacker.actAsBackground = false;
            unstacker.SortingGroup.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
            // Highest sorting order on the interactive layer, so the unstacker takes the press
            // over the stack top before the items under it.
            unstacker.SortingGroup.sortingOrder = 32767; // max sorting order
            unstacker.OnPointerDrag += OnUnstackDown;
            draggable.OnDestroyEvent += OnDraggableDestroy;

            // Captured once, so only the renderers present under this object at Awake are ever
            // recoloured.
            spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            spriteColors = new Color[spriteRenderers.Length];
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteColors[i] = spriteRenderers[i].color;
            }
            #endregion
        }

        /// <summary>
        /// A Unity object converts to true when it is set, so any stack parent makes sockets
        /// ignored.
        /// </summary>
        private bool ShouldIgnoreSocket(DHSocket socket)
        {
            return stackParent;
        }

        /// <summary>
        /// Members already in the serialized list are attached here. Skipped are this item itself
        /// and any member that already has a parent. Each one gets a kinematic draggable and this
        /// item as its parent, then AddToStack(false) reparents it without a refresh. A single
        /// refresh lays them all out afterwards.
        /// </summary>
        void Start()
        {
            //refresh any existing stack if any
            if (stack != null)
            {
                if (stack.Count > 0)
                {
                    for (int i = 0; i < stack.Count; ++i)
                    {
                        if (stack[i] == this || stack[i].stackParent)
                            continue;
                        if (stack[i].draggable)
                        {
                            stack[i].draggable.Physics.Kinematic = true;
                        }
                        stack[i].stackParent = this;
                        stack[i].AddToStack(false);
                    }
                    Parent_RefreshStack();
                }
            }
        }

        /// <summary>
        /// Only acts when unstackWhenDestroyed is set; it then destroys every member currently in
        /// the list through its draggable.
        /// </summary>
        private void OnDraggableDestroy(object sender)
        {
            if (unstackWhenDestroyed)
            {
                for (int i = 0; i < stack.Count; ++i)
                {
                    stack[i].draggable.DestroyMe();
                    Debug.Log("DESTROYING STACKABLE CHILD " + stack[i].name);
                }
            }
               
        }

        /// <summary>
        /// Removes the three handlers added in Awake.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            draggable.socketIgnoreInterogations -= ShouldIgnoreSocket;
            unstacker.OnPointerDrag -= this.OnUnstackDown;
            draggable.OnDestroyEvent -= OnDraggableDestroy;
        }


        #endregion
        #region Interface


        /// <summary>
        /// Unstacks this item from the stack and places in position a unstacked instance of this
        /// </summary>
        /// <returns></returns>
        public List<DHEStackable> UnStack(DHEStackable stackable = null)
        {
            // Work always goes to the base of the stack: this item when it has no parent,
            // otherwise its parent. A null argument removes every member.
            if (null == stackParent)
            {
                return Parent_RemoveFromStack(stackable);
            }
            else
            {
                return stackParent.Parent_RemoveFromStack(stackable);
            }
        }
        /// <summary>
        /// Takes the top member, turns its physics back on and hands it to the camera manager as
        /// the object being dragged from the unstacker. It then re-enables that member's socket
        /// bodies and refreshes what remains.
        /// </summary>
        public void OnUnstackDown(object sender, Vector2 position)
        {
            if (stack.Count > 0)
            {
                //should never be null
                DHEStackable theItem = stack[stack.Count - 1];

                theItem.SetAsChild(false, false, false);

                DHClickableObject cacho = sender as DHClickableObject;
                theItem.GetObject<DHDraggableObject>().IgnoreThisTap();
                ManagerSingleton<DHCameraManager>.Instance.SetDraggable(
                                                cacho,
                                                theItem.GetObject<DHDraggableObject>(),
                                                position);

                if (overrideReparenting)
                {
                    theItem.transform.SetParent(transform.parent);
                }

                theItem.SetSubRigidBodies(true);

            }
            // Runs even on an empty stack, which switches the holder's body and collider off
            // again.
            Parent_RefreshStack();

        }

        #endregion

        #region Event Handling
        protected override void OnPointerDown(object sender, Vector2 position)
        { 
            // Clears any highlight left from an earlier hover.
            Select(false);
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // Joins the stack chosen during the hold, if StackablesTouching left a stackParent
            // set.
            AddToStack(true);
        }
        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // Only an item that had a target is unhighlighted. The target is then dropped, so a
            // stale one never survives a hold tick.
            if (stackParent != null)
            {
                Select(false);
            }
            stackParent = null;
            StackablesTouching(GetObject<DHDraggableObject>().Physics.IsOverIInput(GetObject<DHDraggableObject>().WorldPosition));
        }
        protected override void OnAir(object sender)
        {
            // While in the air over a matching stackable, the item joins at once instead of
            // waiting for a release.
            if (StackablesTouching(
                                  draggable.Physics.IsOverIInput(draggable.WorldPosition)
                                  ))
            {
                AddToStack(true);
            }
        }
        #endregion
        #region Stacking - Adding\Removing
        /// <summary>
        /// Only blocks when the target sits in a socket that has RemoveIfDraggableIsBigger set.
        /// Both collider heights are added and compared with the socket's height. For example, 0.5
        /// + 0.6 = 1.1 against a socket 1.0 tall gives false.
        /// </summary>
        private bool CheckIfCanStack(DHEStackable stackable)
        {
            bool canStack = true;
            DHSocket x = stackable.draggable.CurrentSocketParent;
            if (x == null)
                return canStack;
            if (!x.RemoveIfDraggableIsBigger)
            {
                return canStack;
            }
            float height;
            //get my height
            height = draggable.Physics.DraggableCollider.bounds.size.y +
            //get the height of the thingy doing the checking height        
            stackable.draggable.Physics.DraggableCollider.bounds.size.y;
            //get the height of the destination part
            if (height > stackable.draggable.CurrentSocketParent.Collider.bounds.size.y)
            {
                //don't remove it
                canStack = false;
            }
            return canStack;
        }

        /// <summary>
        /// A null parent is ignored; otherwise the parent is recorded and the item joins it with a
        /// refresh.
        /// </summary>
        public void AddToStackParent(DHEStackable parent)
        {
            if (parent == null)
            {
                return;
            }
            stackParent = parent;
            AddToStack(true);
        }
        /// <summary>
        /// Needs a stack parent that is neither moving nor falling. The item is reparented under
        /// the parent's holder, the stacking sound plays and any falling coroutine is stopped.
        /// Members this item carried are moved out, then both stacks are refreshed.
        /// </summary>
        public void AddToStack(bool refresh = true)
        {
            Select(false);

            if (stackParent == null)
                return;

            if (stackParent.draggable.IsMoving || stackParent.draggable.IsFalling)
                return;

            // move under the parent's stack holder
            transform.SetParent(stackParent.stackHolder);

            ManagerSingleton<DHSoundManager>.Instance.Play(stackingSound, 1, 0f, false, true, transform);

            if (null != draggable && null != draggable.FallingCorutine)
            {
                draggable.StopCoroutine(draggable.FallingCorutine);
            }

            //move all children out 
            if (stack.Count > 0)
            {
                for (int i = 0; i < stack.Count; ++i)
                {
                    // transform.parent is already the new base's holder here. Carried items
                    // therefore join that base directly, which keeps every stack one level deep.
                    stack[i].transform.SetParent(transform.parent);
                }
                Parent_RefreshStack();
            }
            stackParent.Parent_AddToStack(this, refresh);
        }
        /// <summary>
        /// Runs its checks in order and rejects on the first failure. The input must be a
        /// draggable, or an unstacker mapped to its owner. That owner must be a stackable with the
        /// same ID within stackCheckDistance horizontally. Its top member must accept items, the
        /// socket height check must pass and the limit must hold. A success sets stackParent and
        /// highlights.
        /// </summary>
        private bool StackablesTouching(IInput input)
        {
            if (input == null)
            {
                return false;
            }

            if (canStack == false)
            {
                return false;
            }
            DHDraggableObject dho = input as DHDraggableObject;

            //if you are not checking a draggable, then maybe it's a clickable you should be checking
            if (dho == null)
            {
                DHClickableObject cacho = input as DHClickableObject;

                if (cacho != null)
                {
                    // An unstacker sits on a holder two levels below the stackable root (root,
                    // DHSprites child, holder), so this steps up to that root's draggable.
                    dho = cacho.transform.parent.parent.GetComponent<DHDraggableObject>();
                }
            }

            if (dho == null)
            {
                return false;
            }
            DHEStackable stackable = dho.GetComponent<DHEStackable>();

            //pure draggable or identifiers don't match
            if (stackable == null || stackable.ID != ID)
                return false;

            // Only x is compared. With the default 0.1, positions 1.00 and 1.08 pass and 1.00 and
            // 1.15 fail.
            if (Mathf.Abs(transform.position.x - stackable.transform.position.x) > stackCheckDistance)
                return false;

            // A hit on a member is redirected to the base, because only the base holds the stack
            // list.
            if (stackable.stackParent)
            {
                stackable = stackable.stackParent;
            }

            DHEStackable lastMember = stackable.GetLastMember();

            if (lastMember)
            {
                if (lastMember.canStackOnTopOfThis == false)
                {
                    return false;
                }
                // A draggable found under the top member's sprites means something already sits on
                // it, so the item cannot join.
                DHDraggableObject kidObject = lastMember.draggable.Sprites.GetComponentInChildren<DHDraggableObject>();
                if (kidObject != null)
                    // the other object already has a child stacked on it. Do no thing
                    return false;
            }

            if (CheckIfCanStack(stackable) == false)
            {
                return false;
            }

            //check that the stack does not exceed the limit
            if(stackable.CheckStackLimit(stack.Count) == false)
            {
                return false;
            }

            // Set before the moving check, so a rejection below still leaves this target recorded;
            // AddToStack repeats the same moving check itself.
            stackParent = stackable;

            if (stackParent == null)
                return false;
            if (stackParent.draggable.IsMoving || stackParent.draggable.IsFalling)
                return false;

            Select(true);
            return true;
        }

        private void Select(bool doit)
        {
            // Transparent black means "no colour given", so SelectOne falls back to selectedColor.
            Select(doit, new Color(0, 0, 0, 0));
        }

        private void Select(bool doit, Color color)
        {
            // This item and every member are recoloured together, so the whole carried stack shows
            // the highlight.
            SelectOne(spriteRenderers, doit);

            for (int i = 0; i < stack.Count; ++i)
            {
                SelectOne(stack[i].spriteRenderers, doit, color);
            }
        }
        private void SelectOne(SpriteRenderer[] renderers, bool doit)
        {
            SelectOne(renderers, doit, new Color(0, 0, 0, 0));
        }

        private void SelectOne(SpriteRenderer[] renderers, bool doit, Color color)
        {
            if (renderers == null)
            {
                return;
            }
            for (int i = 0; i < renderers.Length; ++i)
            {
                // Stops at the number of colours captured for this item, even when the renderers
                // passed in belong to a member.
                if (spriteColors.Length <= i)
                    break;
                if (doit)
                {
                    // Any colour with non-zero alpha replaces selectedColor; alpha 0 uses
                    // selectedColor.
                    color = color.a == 0 ? selectedColor : color;
                }
                else
                {
                    color = spriteColors[i];
                }
                // Stops at the first renderer that already has the target colour, leaving the ones
                // after it as they are.
                if (renderers[i].color == color)
                    break;
                renderers[i].color = color;
            }

        }
        #endregion
        #region Stack Management & Physics Adjustment
        /// <summary>
        /// Membership already comes from the holder hierarchy that AddToStack set up, so this only
        /// refreshes when asked to.
        /// </summary>
        public void Parent_AddToStack(DHEStackable stackable, bool refresh = true)
        {
            if (refresh)
            {
                Parent_RefreshStack();
            }
        }

        /// <summary>
        /// Rebuilds the list from the hierarchy, keeps a snapshot, then removes either every member
        /// or just the given one. With no argument it returns the list rebuilt after the refresh;
        /// with an argument it returns the snapshot taken before removal.
        /// </summary>
        List<DHEStackable> Parent_RemoveFromStack(DHEStackable stackable)
        {
            //refresh first 
            stack = new List<DHEStackable>(stackHolder.GetComponentsInChildren<DHEStackable>());

            List<DHEStackable> newStack = new List<DHEStackable>(stack);
            Transform parent = transform.parent;

            if (stackable == null)
            {
                for (int i = 0; i < stack.Count; ++i)
                {

                    Parent_RemoveOneFromStack(parent, stack[i]);
                }
            }
            else
            {
                Parent_RemoveOneFromStack(parent, stackable);
            }
            if (stackable != null)
            {
                stackable.SetSubRigidBodies(true);
            }

            Parent_RefreshStack();

            if (stackable == null)
            {
                return stack;
            }
            else
            {
                return newStack;
            }
        }

        /// <summary>
        /// Moves the member to this base's parent and re-enables its physics. Through its own
        /// OnUnstackDown it starts a drag with it or refreshes its own holder. Its socket bodies
        /// are then turned back on.
        /// </summary>
        void Parent_RemoveOneFromStack(Transform parent, DHEStackable stackable)
        {
            stackable.transform.SetParent(parent);

            // allow for the dragging to take place
            stackable.SetAsChild(false, false, false);

            //this is naughty
            overrideReparenting = true;
            stackable.OnUnstackDown(stackable, Vector2.zero);

            //re-enable changing parents on If an object is dragged from the stack
            overrideReparenting = false;

            stackable.SetSubRigidBodies(true);
        }
        /// <summary>
        /// The holder is detached while SetSubRigidBodies scans this object's children, so members'
        /// socket bodies are not caught. This item's own socket bodies are enabled only when
        /// nothing is stacked on it. The holder is then reattached under the draggable's sprites.
        /// </summary>
        public void Parent_RefreshStack()
        {
            // refresh myself
            stack = new List<DHEStackable>(stackHolder.GetComponentsInChildren<DHEStackable>());

            unstackRigidBody.simulated = false;
            unstackCollider.enabled = false;

            draggable.ResetTransScaleAndRotationToDefault();

            stackHolder.transform.SetParent(null);
            SetSubRigidBodies(stack.Count == 0);

            stackHolder.transform.SetParent(draggable.Sprites.transform);

            if (stack.Count == 0)
            {
                return;
            }

            StopCoroutine(CR_Parent_RefreshStack());
            // Layout waits until the end of the frame, after the reparenting and transform resets
            // above have taken place.
            StartCoroutine(CR_Parent_RefreshStack());
        }

        IEnumerator CR_Parent_RefreshStack()
        {
            yield return new WaitForEndOfFrame();


            // The base keeps simulated physics and an active unstack collider. It becomes
            // kinematic only when it sits under a placement collider or a socket.
            SetAsChild(false, true, true);
            for (int i = 0; i < stack.Count; ++i)
            {
                // Only the base keeps a member list; the members' lists are emptied.
                stack[i].stack.Clear();
                Vector3 pos;


                if (precisePlacement)
                {
                    // The value named x holds the item's world y. stackedOffset is how far its
                    // pivot sits above its own lowest point.
                    float x = stack[i].draggable.Physics.WorldPositionY;
                    float stackedOffset;
                    stackedOffset = x - stack[i].draggable.Physics.getLowestPoint().y;
                    DHEStackable previous = (i == 0) ? this : stack[i - 1];

                    pos = WorldToLocal(

                    previous.draggable.Physics.getLowestPoint()
                    );
                    float y = pos.y;
                    Vector3 extents = previous.draggable.Physics.DraggableCollider.bounds.extents;
                    // Example: the item below has its lowest point at local y 0 and is 0.4 tall,
                    // stackedOffset is 0.1 and stackHeightOffset is 0.3. That gives y = 0 + 0.8 +
                    // 0.1 + 0.3 = 1.2.
                    pos.y = y + (extents.y * 2 + stackedOffset + stack[i].stackHeightOffset);
                    pos.z = 0;

                    stack[i].transform.localPosition = pos;
                }
                else
                {
                    // With the defaults, member 0 sits at (0, 0.3, -0.01) and member 2 at (0, 0.9,
                    // -0.03).
                    pos = new Vector3(0, (i + 1) * stackHeightOffset, (i + 1) * stackDepthOffset);
                    stack[i].transform.localPosition = pos;
                }

                // Starts at 1000 for the first member and rises by about 10 per level with the
                // default depth offset, so higher members draw on top.
                stack[i].draggable.SortingOrder = Mathf.FloorToInt(i * -stackDepthOffset * 1000) + 1000;
                stack[i].draggable.SortingGroup.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
                stack[i].draggable.ResetTransScaleAndRotationToDefault();

                // Members are not simulated, and their own unstack colliders stay off, so only the
                // base's holder takes unstack drags.
                stack[i].SetAsChild(true, false, false);

                // Only the top member gets its socket bodies back; those of lower members stay
                // disabled.
                stack[i].SetSubRigidBodies(i == stack.Count - 1);

                if (i == stack.Count - 1)
                {
                    // The top member must carry a BoxCollider2D on its root. The unstack trigger
                    // copies that collider's size, offset by the member's position in holder
                    // space, so a press on the top item hits the unstacker.
                    BoxCollider2D bc2 = stack[i].transform.GetComponent<BoxCollider2D>();
                    Vector2 vector;
                    Vector3 localPosition = stack[i].transform.localPosition;
                    vector = new Vector2(localPosition.x, stack[i].transform.localPosition.y);



                    // follow the collider of the last item to set unstacking
                    unstackCollider.offset = vector + bc2.offset;
                    unstackCollider.size = bc2.size;
                }

            }
        }
        /// <summary>
        /// When active is true the item is a stacked member and its draggable physics stops
        /// simulating. Kinematic is set only when checkParentForKinematic is true and a placement
        /// collider or socket is an ancestor. The unstack body simulates only when the item is not
        /// an active member.
        /// </summary>
        public void SetAsChild(bool active = true, bool enableUnstack = false, bool checkParentForKinematic = false)
        {

            bool kinematic = false;
            if (checkParentForKinematic)
            {
                if (GetComponentInParent<DHPlacementCollider>() || GetComponentInParent<DHSocket>())
                {
                    kinematic = true;
                }
            }

            // this is not the first in the list, it is a child so remove all physics
            draggable.Physics.Simulated = !active;
            draggable.Physics.Kinematic = kinematic;
            unstackCollider.enabled = enableUnstack;
            unstackRigidBody.simulated = !active;

        }

        /// <summary>
        /// Disabling records each simulated socket body among this object's descendants. Enabling
        /// turns exactly those recorded bodies back on, adds "-" to each name and empties the
        /// record.
        /// </summary>
        public void SetSubRigidBodies(bool enable)
        {
            if (enable)
            {
                // Nothing was disabled, so there is nothing to restore.
                if (disabledList.Count == 0)
                    return;

                for (int i = 0; i < disabledList.Count; ++i)
                {
                    disabledList[i].name += "-";
                    disabledList[i].simulated = true;
                }
                disabledList.Clear();
            }
            else
            {
                Rigidbody2D[] rigidBodies = GetComponentsInChildren<Rigidbody2D>();
                for (int i = 0; i < rigidBodies.Length; ++i)
                {
                    // only the rigid bodies of sockets are disabled
                    if (rigidBodies[i].GetComponent<DHSocket>() == null)
                        continue;
                    // Bodies already off are not recorded, so a later enable leaves them off.
                    if (rigidBodies[i].simulated == false)
                        continue;
                    rigidBodies[i].simulated = false;
                    disabledList.Add(rigidBodies[i]);

                }

            }

        }

        /// <summary>
        /// Called on the base with the incoming item's own stack count. A negative limit means no
        /// limit, and a base with canStack off refuses. Example: a limit of 3, one member and an
        /// item carrying none gives 1 + 0 + 2 = 3, which is allowed. With two members it gives 4
        /// and is refused, so the limit includes the base itself.
        /// </summary>
        public bool CheckStackLimit(int mystack)
        {
            bool doit = canStack ;
            if (doit)
            {
                if(stackLimit >= 0)
                {
                    if(stackLimit < stack.Count + mystack + 2)
                    {
                        doit = false;
                    }
                }
            }
            return doit;
        }


        /// <summary>
        /// Returns the top member, or this item when nothing is stacked on it.
        /// </summary>
        private DHEStackable GetLastMember()
        {
            if (stack.Count > 0)
                return stack[stack.Count - 1];
            return this;
        }
        #endregion
    }
}
