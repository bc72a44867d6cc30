/*
 * Keeps a food item off its stand socket once it has been eaten from. Any state change that
 * leaves the food item's state below 5 sets hasBeenEaten. CanBePlacedBack is the draggable's
 * socket ignore check (true ignores the socket), and dropping the item on the trashCan socket
 * clears the flag.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEHamMuseum : DHInteractive
    {
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType trashCan;
        public RGameObject hamSocket;
        public bool hasBeenEaten;


        DHEFoodItem fi;
        protected override void Awake()
        {
            base.Awake();
            GetObject<DHDraggableObject>().socketIgnoreInterogations += CanBePlacedBack;
        }

        private void Start()
        {
            fi = GetComponent<DHEFoodItem>();
            fi.OnStateChanged += HasBeenEatenFromIt;
        }

        void HasBeenEatenFromIt(float percent)
        {
            // Only the state is checked, and once set the flag stays true until the trash can
            // clears it.
            if(fi.currentState < 5)
            {
                hasBeenEaten = true;
            }
        }

        bool CanBePlacedBack(DHSocket socket)
        {
            // Sockets are compared by tag name, so any socket sharing the ham socket's tag
            // qualifies, not only hamSocket itself.
            if (hamSocket.Target.GetComponent<DHSocket>().socketTag.name == socket.socketTag.name && hasBeenEaten)
            {
                return true;
            }
            return false;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);

            if (socket.socketTag.name == trashCan.name)
            {
                hasBeenEaten = false;
            }
        }
    }
}
