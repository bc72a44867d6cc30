/*
 * Lets a socket ask a state machine whether to refuse a dragged object. OnEnter attaches
 * ShouldIgnoreSocket to the socket's interrogation delegate and finishes at once, but the handler
 * stays attached until OnExit detaches it. Each query stores the dragged object, fires the event
 * and returns the IgnoreOptions verdict.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Framework")]
	public class SocketIgnoreDraggable : FsmStateAction
	{
		[ObjectType(typeof(Dollhouse.Core.DHSocket))]
		[UIHint(UIHint.Variable)]
		public FsmObject socket;

		[ObjectType(typeof(Dollhouse.Core.DHDraggableObject))]
		[UIHint(UIHint.Variable)]
		public FsmObject draggable;

		public FsmEvent onIgnoredObject;

		public IgnoreOptions ignore;

		public override void OnEnter()
		{
            if (!socket.IsNone && socket.Value != null)
            {
                (socket.Value as Dollhouse.Core.DHSocket).draggableIgnoreInterogations += this.ShouldIgnoreSocket;
            }
            Finish();
		}

		public override void OnExit()
		{
			if (!socket.IsNone && socket.Value != null)
			{
                                (socket.Value as Dollhouse.Core.DHSocket).draggableIgnoreInterogations -= this.ShouldIgnoreSocket;
			}
		}

		private bool ShouldIgnoreSocket(Dollhouse.Core.DHDraggableObject dragg, Vector2 position)
		{
            if(!this.draggable.IsNone)
                this.draggable.Value = dragg;
			
			// Sent on every query, including those that end up not ignored.
			if (this.onIgnoredObject != null)
                Fsm.Event(onIgnoredObject);
            
			return this.ignore.ShouldIgnore(dragg);
		}
	}
}
