/*
 * Keeps a static list of every live instance, added in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	public class DHUserInterface : DHMonoBehaviour
	{
		public static List<DHUserInterface> interfaces = new List<DHUserInterface>();

		private void Awake()
		{
			DHUserInterface.interfaces.Add(this);
		}

		private void OnDestroy()
		{
			DHUserInterface.interfaces.Remove(this);
		}
	}
}
