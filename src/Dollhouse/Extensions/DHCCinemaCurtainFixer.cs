/*
 * Puts the attached Animator into its Close state when the object starts.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHCCinemaCurtainFixer : DHInteractive
    {

        void Start()
        {
            GetComponent<Animator>().Play("Close");
        }
    }

}
