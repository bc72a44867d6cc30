/*
 * Swaps a draggable's sprite based on the tag of the socket that receives it, and shows the
 * default sprite again when it is picked up. After each sprite change it refreshes the drag
 * collider, if a draggable is present.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;
using System.Collections.Generic;
using System;

namespace Dollhouse.Extensions
{
	public class DHEChangeStateInSocket : DHInteractive 
	{
		public Sprite defaultSprite;

		[Serializable]
		public class IntarectedSocketsAndSprites
		{
			[TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
			public DHTagsDefinitions.SensitiveType socketTag;
			
			public Sprite stateInSocket;
		}
		public List<IntarectedSocketsAndSprites> states;

		DHDraggableObject draggable;

		void Start()
		{
			draggable = GetComponent<DHDraggableObject>();
			// Without a draggable, only the sprite swaps happen; the collider refreshes are
			// skipped.
			if(draggable == null) {
				Debug.Log("<color=red><b>DHEChangeStateInSocket needs a draggable on "+name+"</b</color>>");
			}
		}

		protected override void OnPointerUp(object sender, Vector2 position)
		{
			base.OnPointerUp(sender, position);
		}

		protected override void OnPointerDown(object sender, Vector2 position)
		{
			base.OnPointerDown(sender, position);
			GetComponentInChildren<SpriteRenderer>().sprite = defaultSprite;
			if(draggable) {
				draggable.Physics.UpdateDragCollider(true, true);
			}
		}

		protected override void OnOverSocketRecieve(System.Object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve (sender, socket);
			// Every matching entry sets the sprite, so when two entries share a tag the later one
			// wins. If no entry matches, the current sprite stays.
			foreach (IntarectedSocketsAndSprites s in states) {
				if(socket.socketTag.name == s.socketTag.name) {
					GetComponentInChildren<SpriteRenderer>().sprite = s.stateInSocket;
				}
			}
			if(draggable) {
				draggable.Physics.UpdateDragCollider(true, true);
			}
		}
	}
}
