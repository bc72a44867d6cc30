/*
 * Component holding only a CharacterBodyType value, with no behaviour of its own.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEMannequin : DHMonoBehaviour
    {
        public CharacterBodyType bodyType;
    }
}
