/*
 * Turns clock arms to the current local time shifted by hourOffset. Start sets the hour and minute
 * arms once. With updateTime, the time moves on one minute every 60 seconds, and the second arm
 * either turns continuously through iTween or steps once a second.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
  public class DHEClock : DHInteractive
  {
    public Transform arm1;
    public Transform arm2;
    public Transform armSec;
    public float hourOffset;
    public int startRot1 = 0;
    public int startRot2 = 0;
    public int startRot3 = 0;
    public bool linearSecond;
    public bool updateTime;

    private System.DateTime time;
    private int second = 0;


    void Start()
    {
      time = System.DateTime.Now;
      time = time.AddHours(hourOffset);
      // Six degrees per second: at 45 seconds the arm starts at 270.
      second = time.Second * 6;
      SetClock(0);
      if (updateTime)
      {
        InvokeRepeating("SetClockMinute", 60, 60);
        if (armSec != null)
        {
          if (linearSecond)
          {
            armSec.localEulerAngles = new Vector3(0, 0, -second);
            iTween.RotateBy(armSec.gameObject, iTween.Hash("x", 0, "y", 0, "z", -1, "easetype", "linear", "time", 60, "looptype", "loop"));
          }
          else
          {
            InvokeRepeating("SetSeconds", 1, 1);
          }
        }
      }
    }

    void OnDestroy()
    {
      CancelInvoke();
    }

    void SetSeconds()
    {
      armSec.localEulerAngles = new Vector3(0, 0, -second);
      // Wrapping at 360 keeps the angle in one turn.
      second += 6;
      second %= 360;
    }

    void SetClockMinute()
    {
      SetClock(1);
    }


    void SetClock(int minute)
    {
      time = time.AddMinutes(minute);
      // The hour arm moves with the minutes too. At 15:40, 940 % 720 = 220 minutes, and
      // times 0.5 gives 110 degrees before startRot1.
      var hhour = (int)(((time.Hour * 60 + time.Minute) % 720) * 0.5f + startRot1) % 360;
      var mminute = ((time.Minute * 6) + startRot2) % 360;

      arm1.localEulerAngles = new Vector3(0, 0, -hhour);
      arm2.localEulerAngles = new Vector3(0, 0, -mminute);
    }
  }
}
