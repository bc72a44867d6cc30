/*
 * Provides a static SetDirty that accepts an Fsm and does nothing.
 */
using UnityEngine;

namespace HutongGames.PlayMaker
{
 public class UpdateHelper
 {
    public static void SetDirty(Fsm fsm)
    {
    }
 }
}
