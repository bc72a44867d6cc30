/*
 * Shows the duck socket only while the assigned bathtub is full. Start hides this object, the
 * sink's onFull event shows it, and onEmptyingTub discards any socketed objects before hiding it
 * again.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEDuckSwimmingArea : DHMonoBehaviour
{
	[TargetType(typeof(Transform))]
	public RComponent bathtub;
	DHEGrandparentsSinkController sink;
	DHSocket sock;
	void Start()
	{
		if (bathtub.IsAssigned())
		{
			sink = bathtub.GetTarget<Transform>().GetComponent<DHEGrandparentsSinkController>();
			sink.onEmptyingTub += HandleEmptyingTub;
			sink.onFull += HandleFull;
			
		}
		sock = GetComponent<DHSocket>();
		gameObject.SetActive(false);
	}

	void HandleEmptyingTub(object sender)
	{	
		if (sock.NumOfChilds > 0)
		{
			sock.DiscardAll();
		}
		sock.gameObject.SetActive(false);
	}

	void HandleFull(object sender)
	{
		sock.gameObject.SetActive(true);
	}
}
}
