/*
 * Handles a piece of clothing dragged onto a character or mannequin. While it hovers over a
 * matching socket, it fades itself out, puts a preview copy into the socket that fades in, and
 * hides the renderers of any item already there. Leaving the socket or releasing the pointer
 * destroys the preview and shows those renderers again. Dropping on a matching socket restores the
 * item's color, disables its colliders, records the character or mannequin and subscribes to the
 * socket's removal event. The removal handler re-enables the colliders and restores the
 * character's hair or wig.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Extensions
{
  public class DHEClothItem : DHInteractive
  {

    public enum BaseClothState
    {
      NORMAL,FOLDED,HANGED
    }

    /// <summary>
    /// Compared with == in CheckSocket, so a combined value matches no socket, and SHOE matches
    /// none either.
    /// </summary>
    [System.Flags]
    public enum ClothType
    {
      NONE = 0,
      SHOE = 1 << 0,
      CLOTH = 1 << 1,
      WIG = 1 << 2,
      HAT = 1 << 3,
      NECK = 1 << 4,
      MASK = 1 << 5,
      GLOVE = 1 << 6
    }

    public ClothType type;

    /// <summary>
    /// The preview copy created on socket enter and destroyed on exit or pointer release.
    /// </summary>
    protected DHEClothItem temporaryCloth;

    protected DHECharacterController currentCharacter;
    protected DHECharacterMannequin currentMannequin;

    public BaseClothState dragState = BaseClothState.HANGED;

    protected DHDraggableObject draggableObject;

    public DHDraggableObject DraggableObject
    {
      get { return draggableObject; }
      set { draggableObject = value; }
    }

    protected DHSocket socketImIn;

    /// <summary>
    /// Renderers of the item already in the hovered socket, hidden during the preview and set to
    /// null once restored.
    /// </summary>
    protected SpriteRenderer[] originalRenderers;

    /// <summary>
    /// Tint used for every fade and restore; it is white except for wigs, which keep their main
    /// sprite's color.
    /// </summary>
    protected Color itemColor = Color.white;

    protected DHEClothing cloth;

    /// <summary>
    /// True when the hovered character socket already held something, in which case leaving it does
    /// not reset the hair.
    /// </summary>
    private bool notFirstInSocket = false;

    /// <summary>
    /// Read only on socket enter, so it allows a preview but not a drop, which still needs
    /// CheckSocket.
    /// </summary>
    [HideInInspector]
    [FastSerializer.IgnoreFastSerialize]
    public bool overrideSocketTagCheck;

    protected override void Awake()
    {
      base.Awake();
      FillInteractiveObject(ref draggableObject);
      cloth = DraggableObject.GetComponent<DHEClothing>();
      DraggableObject.Physics.UpdateDragCollider(false, true);
      DraggableObject.Physics.UpdateSupportCollider();
      if (type == ClothType.WIG)
      {
        itemColor = DraggableObject.Sprites.MainSprite.color;
      }
    }

    protected bool  CheckSocket(string sname)
    {
      // Both glove sockets accept a GLOVE; every other socket needs its single matching type.
      if (sname == "Default\\CharOutfit" && type == ClothType.CLOTH) { return true; }
      if (sname == "Default\\CharHat" && type == ClothType.HAT) { return true; }
      if (sname == "Default\\CharWig" && type == ClothType.WIG) { return true; }
      if (sname == "Default\\CharNeck" && type == ClothType.NECK) { return true; }
      if (sname == "Default\\CharMask" && type == ClothType.MASK) { return true; }
      if (sname == "Default\\CharGloveLeft" && type == ClothType.GLOVE) { return true; }
      if (sname == "Default\\CharGloveRight" && type == ClothType.GLOVE) { return true; }
      return false;
    }

    protected override void OnOverSocketEnter(object sender, DHSocket socket)
    {
      bool canIPlace = CheckSocket(socket.socketTag.name);
      if (canIPlace||overrideSocketTagCheck)
      {
        DHECharacterController currentChar = socket.GetComponentInParent<DHECharacterController>();
        StartFadeOut();
        // A wig gets no preview while the character's hat socket holds something.
        bool tooBigHair = false;
        if (currentChar!=null && currentChar.socketData.hat.DraggablesList.Count > 0)
        {
          tooBigHair = true;
        }
        if((!tooBigHair&&type==ClothType.WIG)||type!=ClothType.WIG)
        {
          // The copy is this same object, so it carries its own DHEClothItem; its colliders are
          // turned off so it cannot be grabbed or support anything.
          var tem = Instantiate(gameObject, socket.WorldPosition, Quaternion.identity) as GameObject;
          tem.transform.parent = socket.transform;
          tem.transform.localRotation = Quaternion.identity;
          temporaryCloth = tem.GetComponent<DHEClothItem>();
          temporaryCloth.GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = false;
          temporaryCloth.GetObject<DHDraggableObject>().Physics.SupportCollider.enabled = false;
          DHUtilities.SocketTagTransform(socket, temporaryCloth.GetObject<DHDraggableObject>());
          // For items with DHEClothing outside the outfit socket, the preview shows the main
          // sprite and hides the state objects.
          if (cloth != null && !socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharOutfit))
          {
            temporaryCloth.GetComponent<DHDraggableObject>().Sprites.MainSprite.enabled = true;
            temporaryCloth.GetComponent<DHEClothing>().CurrentStateObjects.HideAll();
          }
          temporaryCloth.StartFadeIn();
          // For example, Scarf(Clone) becomes Scarf(Preview).
          tem.name = tem.name.Replace("(Clone)", string.Empty) + "(Preview)";
          tem.SetActive(true);
        }
        
        if (socket.DraggablesList.Count > 0)
        {
          // A null entry is passed to socket.Discard instead of having its renderers hidden.
          if (socket.DraggablesList[0] == null)
          {
            socket.Discard(socket.DraggablesList[0]);
          }
          else
          {
            originalRenderers = socket.DraggablesList[0].GetComponentsInChildren<SpriteRenderer>(true);
            if (originalRenderers != null)
            {
              foreach (var renderer in originalRenderers)
              {
                renderer.enabled = false;
              }
            }
          }
        }
        if (currentChar)
        {
          // Set only over a character, the only case in which OnOverSocketExit reads it.
          notFirstInSocket = socket.Count > 0;
          if ((!tooBigHair && type == ClothType.WIG) || type != ClothType.WIG) temporaryCloth.LocalPositionZ = 0;
        }
      }
    }

    protected override void OnOverSocketRecieve(object sender, DHSocket socket)
    {
      bool canIPlace = CheckSocket(socket.socketTag.name);
      if (canIPlace)
      {
        StopAllCoroutines();
        // Brings back the renderers hidden during the preview before the dropped item's color is
        // reset to full itemColor.
        ActivateOriginalRenderers();
        DraggableObject.Physics.UpdateDragCollider(false,true);
        var arr = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var item in arr)
        {
          item.color = itemColor;
        }
        LocalPositionZ = 0;
        currentCharacter = socket.GetComponentInParent<DHECharacterController>();
        // The mannequin is looked up only when no character owns the socket; RemovedFromSocket
        // handles either case.
        if (currentCharacter == null)
        {
          currentMannequin = socket.GetComponentInParent<DHECharacterMannequin>();
        }
        DraggableObject.Physics.DraggableCollider.enabled = false;
        DraggableObject.Physics.SupportCollider.enabled = false;
        socketImIn = socket;
        socket.OnRemovedObject += RemovedFromSocket;
      }
      else
      {
        currentCharacter = null;
      }
    }

    protected override void OnOverSocketExit(object sender, DHSocket socket)
    {
      if (temporaryCloth != null)
      {
        var currentChar = socket.GetComponentInParent<DHECharacterController>();
        // The hair is reset only if the socket was empty when it was entered.
        if (currentChar && !notFirstInSocket)
        {
          if (type == ClothType.WIG)
          {
            currentChar.visualData.NormalHair();
          }
          if (type == ClothType.HAT)
          {
            currentChar.ShowWig();
            currentChar.visualData.NormalHair();
          }
        }
        Destroy(temporaryCloth.gameObject);
      }
      StartFadeIn();
      ActivateOriginalRenderers();
    }

    protected override void OnPointerUp(object sender, Vector2 position)
    {
      if (temporaryCloth != null)
      {
        // The preview is destroyed at once rather than at the end of the frame, so no preview copy
        // remains for the rest of this frame.
        DestroyImmediate(temporaryCloth.gameObject);
      }
      ActivateOriginalRenderers();
    }

    protected override void OnPointerDown(object sender, Vector2 position)
    {
      this.currentCharacter = null;
      GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true,true);
    }

    protected void StartFadeOut()
    {
      // Stopping all coroutines keeps a fade-out and a fade-in from fighting over the alpha.
      StopAllCoroutines();
      StartCoroutine(YFadeOut());
    }

    protected void StartFadeIn()
    {
      StopAllCoroutines();
      StartCoroutine(YFadeIn());
    }

    private void RemovedFromSocket(object sender, DHDraggableObject draggable)
    {
      DHSocket socket = sender as DHSocket;
      DHECharacterMannequin characM = null;
      if(socket!=null)
      {
        characM = socket.GetComponentInParent<DHECharacterMannequin>();
      }
      GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true,true);
      GetObject<DHDraggableObject>().Physics.UpdateSupportCollider();
      // Unsubscribes from the socket stored at drop time, not from the sender.
      socketImIn.OnRemovedObject -= RemovedFromSocket;
      if(currentCharacter != null || characM!=null)
      {
        // Colliders are re-enabled only when the removed object is this item.
        if (draggable == DraggableObject)
        {
          DraggableObject.Physics.DraggableCollider.enabled = true;
          DraggableObject.Physics.SupportCollider.enabled = true;
          DraggableObject.dropSoundVolume = 1.0f;
        }
        if (currentCharacter != null)
        {
          if (type == ClothType.WIG)
          {
            currentCharacter.visualData.hairRenderer.gameObject.SetActive(true);
          }
          if (type == ClothType.HAT)
          {
            currentCharacter.ShowWig();
            currentCharacter.visualData.NormalHair();
          }
          // Passes the lower edge of the character's support collider together with the
          // character's draggable.
          DraggableObject.IngoreTo(currentCharacter.DraggableObject.Physics.SupportCollider.bounds.min.y, currentCharacter.GetObject<DHDraggableObject>());
        }
        currentCharacter = null;
      }

    }

    /// <summary>
    /// Fades alpha from 1 down to 0.4 at 2 per second, about 0.3 seconds, and stops at once if
    /// DHUtilities.HasParent reports a parent.
    /// </summary>
    IEnumerator YFadeOut()
    {
      var arrs = GetComponentsInChildren<SpriteRenderer>(true);
      float i = 1;
      while (i > 0.4f)
      {
        if (DHUtilities.HasParent(this))
          yield break;
        i -= 2f * Time.deltaTime;
        if (arrs != null)
        {
          foreach (var item in arrs)
          {
            item.color = new Color(itemColor.r, itemColor.g, itemColor.b, i);
          }
        }
        yield return null;
      }
    }

    void ActivateOriginalRenderers()
    {
      if (originalRenderers != null)
      {
        foreach (var renderer in originalRenderers)
        {
          renderer.enabled = true;
          // Keeps the renderer's own color and only resets alpha to 1; clearing the array makes a
          // second call do nothing.
          var c = renderer.color;
          renderer.color = new Color(c.r, c.g, c.b, 1);
        }
        originalRenderers = null;
      }
    }


    /// <summary>
    /// Fades alpha from 0.4 up to 1 at 8 per second, about 0.075 seconds; the last step can land
    /// above 1.
    /// </summary>
    IEnumerator YFadeIn()
    {
      var arrs = GetComponentsInChildren<SpriteRenderer>(true);
      float i = 0.4f;
      while (i < 1)
      {
        i += 8 * Time.deltaTime;
        if (arrs != null)
        {
          foreach (var item in arrs)
          {
            item.color = new Color(itemColor.r, itemColor.g, itemColor.b, i);
          }
        }
        yield return null;
      }
    }
  }
}
