/*
 * Declares an RComponent subclass that carries a single sensitive-type value, named as a socket
 * tag.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
	public class DHCCapac : RComponent 
	{
        public DHTagsDefinitions.SensitiveType socketTag;
	}
}
