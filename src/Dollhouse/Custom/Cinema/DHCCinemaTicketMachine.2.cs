/*
 * A component with no methods that holds a ticket machine's parts. It has a screen renderer, left,
 * right and spawn clickable objects, ticket and spawn transforms, a spawn sound and a video player
 * reference.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
	/// <summary>
	/// Cinema ticket machine.
	/// </summary>
	[FastSerializerIncludeObject(typeof(DHCCinemaTicketMachine))]
	public class DHCCinemaTicketMachine : RComponent
	{
        public SpriteRenderer screen;
        public DHClickableObject leftButton;
        public DHClickableObject rightButton;
        /// <summary>
        /// Screens, thumbnails and urls are separate arrays, and currentScreen starts at 0, the
        /// first entry.
        /// </summary>
        public Sprite[] screens;
        public Texture2D[] thumbnails;
        public string[] urls;
        public int currentScreen = 0;
        public DHClickableObject spawnTicket;
        public Transform ticketPlace;
        public AudioClip spawnSound;
        public Transform spawnPlace;

        /// <summary>
        /// Typed as the base RComponent, not as a concrete player type.
        /// </summary>
        public RComponent videoPlayer;
    }
}
