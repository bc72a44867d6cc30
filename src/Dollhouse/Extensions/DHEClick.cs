/*
 * Toggles an on/off state each time the pointer is released. Switching on plays onSound and the
 * Animator's click state. Switching off stops that sound, plays offSound and returns to the
 * Default state. soundDistance is only drawn as a blue gizmo sphere while the object is selected.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
  public class DHEClick : DHInteractive
  {
    public bool singleState = true;
    public AudioClip onSound;
    [Range(0, 1)]
    public float onSoundVolume;
    public bool isLoop;
    public AudioClip offSound;
    [Range(0, 1)]
    public float offSoundVolume;

    [Range(1, 499)]
    public float soundDistance;
    /// <summary>
    /// Starts false, so the first release switches on.
    /// </summary>
    bool isOn;

    DHAudioController aud;

    DHClickableObject click;

    Animator anim;

    void Start()
    {
      anim = GetComponent<Animator>();
    }
    void PlayOnSound()
    {
      if (onSound == null) return;

      // The returned controller is kept so PlayOffSound can stop the sound, which matters when
      // isLoop makes it repeat.
      aud = DHSoundManager.Instance.Play(onSound, onSoundVolume, 0, isLoop, isLoop, this.transform, false, false, 1f);
    }

    void PlayOffSound()
    {
      if (aud != null)
      {
        aud.Stop();
      }
      if (offSound == null) return;
      DHSoundManager.Instance.Play(offSound, offSoundVolume);
    }

    protected override void OnPointerDown(object sender, Vector2 postition)
    {

    }

    protected override void OnPointerUp(object sender, Vector2 position)
    {
      isOn = !isOn;
      Debug.Log("clicked " + isOn);
      if (isOn)
      {
        PlayOnSound();
        anim.Play("click");
      }
      else
      {
        PlayOffSound();
        anim.Play("Default");
      }

    }

    void OnDrawGizmosSelected()
    {
      Gizmos.color = Color.blue;
      Gizmos.DrawWireSphere(transform.position, soundDistance);

    }

  }
}
