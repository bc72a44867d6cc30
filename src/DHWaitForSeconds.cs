/*
 * Coroutine yield instruction that waits until Time.time reaches the target time, ending early as
 * soon as the optional break callback returns true.
 */
using System;
using UnityEngine;

public class DHWaitForSeconds : CustomYieldInstruction {

    private float targetTime;
    private Func<bool> breakCallback;

    public DHWaitForSeconds(float time, Func<bool> breakCallback = null) : base() {
        targetTime = Time.time + time;
        this.breakCallback = breakCallback;
    }

    public override bool keepWaiting {
        // Unity polls this every frame, so the callback also runs every frame while the wait
        // lasts.
        get {
            if(breakCallback != null) {
                if(breakCallback()) {
                    return false;
                }
            }
            return Time.time < targetTime;
        }
    }

    private void Break() {
        targetTime = Time.time;
    }

}
