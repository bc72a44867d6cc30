/*
 * Lets a piece of wood burn when it is dropped onto a lit fire. Start hides the wood unless
 * hasBeenChoppped is set. Awake adds FireIsOn to the draggable's socketIgnoreInterogations, and
 * OnDestroy removes it again. When the wood lands on the fire socket and that socket holds a
 * DHESimpleSensitiveTargetLists, the particle effect plays, the draggable is destroyed and every
 * child BoxCollider2D is enabled.
 */
using Dollhouse.Core;
using UnityEngine;
using Dollhouse;

namespace Dollhouse.Extensions
{

  public class DHEChoppingWood : DHInteractive {

    [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
    public DHTagsDefinitions.SensitiveType fireSocket;

    public bool hasBeenChoppped;
    public RGameObject particle;

    protected override void OnOverSocketRecieve(object sender, DHSocket socket)
    {
      base.OnOverSocketRecieve(sender, socket);
      if (socket.socketTag.name == fireSocket.name)
      {
        if(socket.GetComponentInChildren<DHESimpleSensitiveTargetLists>()!=null)
        {
          Debug.Log("dragalbe");
          particle.Target.GetComponentInChildren<ParticleSystem>().Play();
          GetObject<DHDraggableObject>().DestroyMe();
          // Passing true also reaches colliders on inactive children.
          foreach(var a in GetComponentsInChildren<BoxCollider2D>(true))
          {
            a.enabled = true;
          }
        }

      }
    }

    void Start()
    {
      if(!hasBeenChoppped)
      {
        gameObject.SetActive(false);
      }
    }

    protected override void Awake()
    {
      base.Awake();
      GetObject<DHDraggableObject>().socketIgnoreInterogations += FireIsOn;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      GetObject<DHDraggableObject>().socketIgnoreInterogations -= FireIsOn;

    }

    private bool CanEnterInSocket(DHSocket socket)
    {
      foreach (DHSocketTag tag in GetObject<DHDraggableObject>().socketTags)
      {
        if (tag.socketTag.name == socket.socketTag.name)
        {
          return true;
        }
      }
      return false;
    }

    bool FireIsOn(DHSocket sock)
    {
      // Returns false for the fire socket only while a DHEFire under the same DHECookHam has
      // fireHealth above zero, so with the fire out it falls through to true. Any other socket
      // returns false only when CanEnterInSocket finds a matching tag.
      if(sock.socketTag.name==fireSocket.name && sock.GetComponentInParent<DHECookHam>()!=null && sock.GetComponentInChildren<DHESimpleSensitiveTargetLists>()!=null)
      {

          if(sock.GetComponentInParent<DHECookHam>().GetComponentInChildren<DHEFire>()!=null && sock.GetComponentInParent<DHECookHam>().GetComponentInChildren<DHEFire>().fireHealth > 0)
            {
              return false;
            }
      }
      else
      {
        if(CanEnterInSocket(sock))
        {
          return false;
        }
      }
      return true;
    }

  }

}
