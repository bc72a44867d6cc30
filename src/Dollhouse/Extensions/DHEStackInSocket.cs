using Dollhouse.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// A custom script imitating the stacking functionality inside an socket. Use it if the DHEStackable script doesn't
    /// handle the scenario.
    /// </summary>
    public class DHEStackInSocket : DHInteractive
    {
        public DHSocket socket;

        void Start()
        {
            socket = GetComponent<DHSocket>();
            if(socket != null)
            {
                socket.OnBeforeReceivedObject += HandleRecieve;
                socket.draggableIgnoreInterogations += IgnoreObject;
            }
        }

        bool IgnoreObject(DHDraggableObject dho, Vector2 pos)
        {
            //useful for the case when we want to express a preference 
            //for an object of given type, but IF an object of the same type is in the socket
            //we want to make room for that object
            //so in this case we have collision -> this object pops out and immediately the obj 
            //in the socket passes trough, thus freeing space for the new one

            DHEStackable stkFromDho = dho.GetComponent<DHEStackable>();
            if (null == stkFromDho || socket.Count == 0)
                return false;
            foreach(DHDraggableObject tmp in socket.DraggablesList)
            {
                DHEStackable stkInSck = null;
                if(tmp.Fill(ref stkInSck))
                {
                    if (stkInSck.ID == stkFromDho.ID)
                        return false;
                    else
                        return true;
                }
            }
            return false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (socket != null)
            {
                socket.OnBeforeReceivedObject -= HandleRecieve;
                socket.draggableIgnoreInterogations -= IgnoreObject;
            }
        }

        void HandleRecieve(object sender, DHDraggableObject dho)
        {
            //see if the received object is a DHEStackable
            DHEStackable stk = dho.GetComponent<DHEStackable>();
            if (null == stk)
                return;

            //check if there is another stackable of the same ID before this one
            List<DHDraggableObject> deckA = socket.DraggablesList;
            int count = deckA.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    //skip self
                    if (deckA[i] == dho)
                        continue;

                    DHEStackable tmp = null;
                    if (deckA[i].Fill(ref tmp) && tmp.ID == stk.ID)
                    {
                        socket.DraggablesList.Remove(dho);
                        stk.AddToStackParent(tmp);
                        break;
                    }
                }
            }
        }
    }
}
