/*
 * Joins a hose to a tap. While held over the socket whose tag matches hoseTapSocket, it snaps to
 * that socket's position. When dropped there, it hides itself and activates the hose, the
 * clickable object and the hose end in its place. The pointer handlers are empty, so pressing and
 * releasing do nothing else.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{

  public class DHECircleHose : DHInteractive
  {

    public DHSocketTag hoseTapSocket;

    [TargetType(typeof(Transform))]
    public RComponent hose;

    [TargetType(typeof(DHClickableObject))]
    public RComponent click;

    public RGameObject hoseEnd;



    protected override void OnPointerUp(object sender, Vector2 position)
    {

    }

    protected override void OnPointerDown(object sender, Vector2 postition)
    {

    }

    protected override void OnOverSocketHold(object sender, DHSocket socket)
    {
      base.OnOverSocketHold(sender, socket);
      if (socket.socketTag.name == hoseTapSocket.socketTag.name)
      {

        transform.position = socket.transform.position;
      }
    }

    protected override void OnOverSocketRecieve(object sender, DHSocket socket)
    {
      base.OnOverSocketRecieve(sender, socket);
      if (socket.socketTag.name == hoseTapSocket.socketTag.name)
      {
        // Hiding this object first leaves the activated objects to stand in for it on the tap.
        gameObject.SetActive(false);
        if (hose.IsAssigned())
        {
          hose.GetTarget<Transform>().gameObject.SetActive(true);
        }
        click.GetTarget<DHClickableObject>().gameObject.SetActive(true);
        if (hoseEnd.IsAssigned())
        {
          hoseEnd.Target.SetActive(true);
        }
      }
    }

    void Start() { }

  }
}
