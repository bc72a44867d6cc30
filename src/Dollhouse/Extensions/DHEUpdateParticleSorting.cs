/*
 * An empty class that implements IRequireOrderAndLayerUpdate and declares no members.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEUpdateParticleSorting: IRequireOrderAndLayerUpdate
	{
	
	}
}
