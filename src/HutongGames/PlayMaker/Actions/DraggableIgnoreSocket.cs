/*
 * While its state is active, this action answers a draggable object's question of whether to skip
 * a given socket. OnEnter adds ShouldIgnoreSocket to the draggable's interrogation delegate and
 * OnExit removes it, so answers only come between those calls. Each query stores the socket, fires
 * the event and returns the IgnoreOptions verdict.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Framework")]
	public class DraggableIgnoreSocket : FsmStateAction
	{
		[RequiredField]
		[ObjectType(typeof(Dollhouse.Core.DHDraggableObject))]
		[UIHint(UIHint.Variable)]
		public FsmObject draggable;

		[RequiredField]
		[ObjectType(typeof(Dollhouse.Core.DHSocket))]
		[UIHint(UIHint.Variable)]
		public FsmObject socket;

		public FsmEvent onIgnoredObject;

		public IgnoreOptions ignore;

		public override void OnEnter()
		{
			if (!draggable.IsNone && draggable.Value != null)
			{
				(draggable.Value as Dollhouse.Core.DHDraggableObject).socketIgnoreInterogations += this.ShouldIgnoreSocket;
			}
		}

		public override void OnExit()
		{
			if (!draggable.IsNone && draggable.Value != null)
			{
				(draggable.Value as Dollhouse.Core.DHDraggableObject).socketIgnoreInterogations -= this.ShouldIgnoreSocket;
			}
		}

		private bool ShouldIgnoreSocket(Dollhouse.Core.DHSocket sock)
		{
			if (!this.socket.IsNone)
				this.socket.Value = sock;

			// Fires on every query, whether or not the socket ends up ignored.
			if (this.onIgnoredObject != null)
				this.Fsm.Event(this.onIgnoredObject);

			return this.ignore.ShouldIgnore(sock);
		}
	}
}
