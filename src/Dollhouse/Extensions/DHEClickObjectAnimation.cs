/*
 * Plays a flip-book animation by showing one GameObject of objects at a time. PlayAnimation
 * schedules GoNext with Invoke. Each GoNext shows the frame at index, steps index forward (or
 * backward when inverse is set) and schedules itself again until it runs past either end. At an
 * end the animation either wraps (circularPlay) or turns round, then repeats if loop is set or
 * stops on the turned frame. Play, stop and reset are passed to the twins with doTwins false so
 * the call does not bounce back.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
  public class DHEClickObjectAnimation : DHInteractive,DHComponentSaver.StaticLoaded
  {

    /// <summary>
    /// Raised when GoNext runs past the last frame; onStartAnimReached is raised when it runs past
    /// the first frame, and onResetAnim after ResetAnimation.
    /// </summary>
    public event DHMonoBehaviour.Delegate onEndAnimReached;
    public event DHMonoBehaviour.Delegate onStartAnimReached;
    public event DHMonoBehaviour.Delegate onResetAnim;

    /**
     * A list of objects that will be enabled and disabled to simulate an animation
     */
    public GameObject[] objects;


    /**
     * Play the animation as a loop or only once.
     */
    public bool loop;


    /**
     * Used when animation is a loop. Circial play uses a startPoint for both first frame and last frame.
     */
    public bool circularPlay;


    /**
     * Determines if the animation starts when the scene starts.
     */
    public bool playFromStart;


    /**
     * Determines if the animation stops when being clicked.
     */
    public bool stopIfLooping;


    /**
     * The sound clip that will play when this object is clicked
     */
    public AudioClip clickSound;
    public AudioClip beginSound;
    public AudioClip endSound;
    public bool playAudioAtAnimationStart;
    public bool persistentAudio;
    /// <summary>
    /// Allocated in Start only when the matching clip is set, so both may stay null.
    /// </summary>
    DHAudioController beginSoundController;
    DHAudioController endSoundController;

    /**
     * The animation speed determines the delay between frames.
     * Small delay = fast speed of animation.
     * Big delay = slow speed of animation.
     */
    public float frameSpeed = 0.1F;


    /**
     * Reference to another animation that is linked with this one to play simultaneously, usually used to
     * play animation on multiple buttons that effect multiple objects.
     */
    [TargetType(typeof(DHEClickObjectAnimation))]
    public RComponent[] twins;
    /**
     * Start index is the initial animation frame of this animation (0 = the first frame)
     */
    public int index;

    /**
     * Determines if the animation is currently playing.
     */
    public bool isPlaying;


    /**
     * Boolean that determines if the animation is invers when played.
     */
    [HideInInspector]
    public bool inverse;


    /**
     * Private funcion that is used to board all functions required for the 
     * play, stop, reset functionalities of this component
     */
    void Start()
    {
      // Shows the frame at index first, which may come from a saved state rather than zero.
      ActivateAt(index);

      if (beginSound != null)
        beginSoundController = DHSoundManager.Instance.AllocForCustomUse(beginSound, true, true, transform);

      if (endSound != null)
        endSoundController = DHSoundManager.Instance.AllocForCustomUse(endSound, true, true, transform);

      if (playFromStart || isPlaying) //check if the animation comes from a saved state (isPlaying = true) or starts from start
      {
        print("Start \nplayFromStart = " + playFromStart + "\nisPlaying = " + isPlaying);
        PlayAnimation(true);
      }
    }


    /**
     * Method that plays the animation.
     */
    public void PlayAnimation(bool doTwins = true)
    {
      //After the first frame is activated a next frame is created 
      //with invoke. On every frame a next frame is created to create 
      //an animation effect.
      StopAnimation(false);
      // isPlaying must be set after StopAnimation clears it, or GoNext returns at once.
      isPlaying = true;
      Invoke("GoNext", frameSpeed);
      if (doTwins && twins!=null)
      {
        for (int i=0;i<twins.Length;i++)
        {
          if (twins[i].IsAssigned())
          {
            twins[i].GetTarget<DHEClickObjectAnimation>().PlayAnimation(false);
          }
        }
      }

      // Index zero means the run goes forward from the start, so the begin sound is used; any
      // other index uses the end sound. If playAudioAtAnimationStart is off, GoNext plays these
      // sounds on reaching an end instead.
      if (index == 0)
      {
        if (beginSoundController != null)
        {
          if (!persistentAudio && beginSoundController.IsPlaying) beginSoundController.Stop();
          if (playAudioAtAnimationStart) beginSoundController.Play();
        }
      }
      else
      {
        if (endSoundController != null)
        {
          if (!persistentAudio && endSoundController.IsPlaying) endSoundController.Stop();
          if (playAudioAtAnimationStart) endSoundController.Play();
        }
      }
    }


    /**
     * Method that Stops the animation
     */
    public void StopAnimation(bool doTwins = true)
    {
      //Remove the loop and stop the animation.
      isPlaying = false;
      // Cancelling the pending GoNext breaks the self-scheduling chain.
      CancelInvoke("GoNext");


      if (beginSoundController != null)
        beginSoundController.Stop();
      if (endSoundController != null) endSoundController.Stop();

      if (doTwins && twins != null)
      {
        for (int i = 0; i < twins.Length; i++)
        {
          if (twins[i].IsAssigned())
          {
            twins[i].GetTarget<DHEClickObjectAnimation>().StopAnimation(false);
          }
        }
      }

    }


    /**
     * Method that resets the animation and displays the starting frame
     */
    public void ResetAnimation(bool doTwins = true)
    {
      // Neither isPlaying nor inverse is changed here, so a running animation carries on from
      // frame 0 in its current direction.
      ActivateAt(0);
      index = 0;
      if (doTwins && twins != null)
      {
        for (int i = 0; i < twins.Length; i++)
        {
          if (twins[i].IsAssigned())
          {
            twins[i].GetTarget<DHEClickObjectAnimation>().ResetAnimation(false);
          }
        }
      }
      if (onResetAnim != null) onResetAnim(this);
    }


    /**
     * Private method that activates the object at an index of the list of objects (objects in unity 2d Prefabs)
     */
    private void ActivateAt(int index)
    {
      // Hides every frame, then shows only the one at index; an index outside the array leaves all
      // frames hidden.
      for (int i = 0; i < objects.Length; ++i)
      {
        objects[i].SetActive(false);
      }

      if (index >= 0 && index < objects.Length)
      {
        objects[index].SetActive(true);
      }
    }


    /**
     * Private method that brances all fuctionality of the animation.
     */
    private void GoNext()
    {
      if (!isPlaying) return;
      // Example with three frames going forward: successive calls show frames 0, 1 and 2 while
      // index moves to 1, 2 and then 3, which is the end case below.
      ActivateAt(index);
      //Check if we have an inverse animation or not.
      if (!inverse)
      {
        index++;
      }
      else
      {
        index--;
      }

      //Go next frame if not at the last or first frame (can't go furher than that anyway).
      if (index != objects.Length && index != -1)
      {
        Invoke("GoNext", frameSpeed);

      }
      //At the first frame.
      else if (index == -1)
      {
        //the animation reached the start.
        if (beginSoundController != null && !playAudioAtAnimationStart)
          beginSoundController.Play();

        if (onStartAnimReached != null) onStartAnimReached(this);
        //Start at the last frame for a circular (loop) aniamtion
        if (circularPlay)
        {
          // Circular play keeps inverse, so a backward run starts again from the last frame.
          index = (byte)(objects.Length - 1);
        }
        //Start from the first or last frame depending on if the animation was played inversed or not.
        else
        {
          // Turning round: with a backward run, index becomes 0 with inverse false, so frame 0 is
          // shown again on the next call.
          inverse = !inverse;
          index = 0;
        }

        //Go next call.
        if (loop)
        {
          Invoke("GoNext", frameSpeed);
        }
        else
        {
          // Without loop the turned frame is shown and play stops, so the next PlayAnimation runs
          // the other way.
          ActivateAt(index);
          isPlaying = false;
        }
      }
      else if (index == objects.Length)
      {
        // Plays the end sound here only when PlayAnimation did not already play it.
        if (endSoundController != null && !playAudioAtAnimationStart)
          endSoundController.Play();

        if (onEndAnimReached != null) onEndAnimReached(this);
        //Start at the first frame for a circular (loop) aniamtion
        if (circularPlay)
        {
          index = 0;
        }
        //Start from the first or last frame depending on if the animation was played inversed or not.
        else
        {
          inverse = !inverse;
          // Turning round from the end: with three frames, index becomes 2 with inverse true, so
          // frame 2 is shown for a second tick before the run goes back.
          index = (byte)(objects.Length - 1);
        }

        //Go next call.
        if (loop)
        {
          Invoke("GoNext", frameSpeed);
        }
        else
        {
          ActivateAt(index);
          isPlaying = false;
        }
      }
    }


    /**
     * Register to mouse click events, to start and stop the animation
     */
    protected override void OnPointerDown(object sender, Vector2 position)
    {

      //Play the click sound if there is one.
      if (clickSound != null)
      {
        DHSoundManager.Instance.Play(clickSound);
      }
      //if it's already playing looping stop
      if (isPlaying && loop && stopIfLooping)
      {
        //And stop
        StopAnimation();
      }
      else
      {
        //otherwise play.
        PlayAnimation();
      }
    }

    public DHEClickObjectAnimation GetTwin(int index)
    {
      // Returns null for an index outside twins.
      if (index >= 0 && index < twins.Length)
      {
        return (DHEClickObjectAnimation)(Component)twins[index];
      }
      return null;
    }



    /// <summary>
    /// Redraws the frame for the index restored from saved data.
    /// </summary>
    public void LoadedStaticData()
    {
      ActivateAt(index);
    }
  }
}
