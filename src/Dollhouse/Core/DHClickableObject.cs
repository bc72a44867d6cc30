/*
 * Turns pointer input on a 2D object into down, up, hold and drag notifications, with optional
 * down, up and looping hold sounds. Down, up and drag are raised both as a C# event carrying the
 * sender and position and as a PlayMaker FSM event; hold is raised only as a C# event. The four
 * pointer methods share the started, delta, lastPosition and lastTime fields. With actAsBackground
 * set, PointerDown only records where and when the press began. The first PointerHold at least 0.1
 * seconds later then treats the press as a click and raises the real down, or as a drag and
 * ignores it until release.
 */
using UnityEngine;

namespace Dollhouse.Core
{
public class DHClickableObject : IRequireOrderAndLayerUpdate, IInput
{
	public event DHMonoBehaviour.DelegatePosition OnPointerDown;

	public event DHMonoBehaviour.DelegatePosition OnPointerUp;

	public event DHMonoBehaviour.DelegatePosition OnPointerHold;

	public event DHMonoBehaviour.DelegatePosition OnPointerDrag;

	public Vector2 PointerPosition
	{
		get
		{
			return this.pointerPosition;
		}
	}

	public Collider2D EventCollider
	{
		get
		{
			return this.eventCollider;
		}
	}

	public Rigidbody2D RigidbodyClickable
	{
		get
		{
			return this.rigidbodyClickable;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();
		this.eventCollider =  this.gameObject.GetComponent<Collider2D>();
		this.rigidbodyClickable = this.gameObject.GetComponent<Rigidbody2D>();
		this.Fill<PlayMakerFSM>(ref this.fsm);
	}

	private void Start ()
	{
		if (this.pointerHoldSound != null)
		{
			// The hold clip is allocated once for the object's lifetime. PointerDown starts it,
			// PointerHold scales its volume and PointerUp stops it.
			this.aud = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.pointerHoldSound, true, true, base.transform);
			this.aud.LockZToCamera = true;
			if (this.aud != null)
			{
				this.aud.is3D = true;
				this.aud.Loop = true;
			}
		}
	}

	public void PointerDown (Vector2 pos)
	{
		// This is the deferred press: with actAsBackground set and no press being classified, only
		// the position and a deadline 0.1 seconds ahead are stored. PointerHold or PointerUp later
		// re-enters this method with delta non-zero so that the else branch runs.
		if (this.actAsBackground && this.delta == Vector2.zero)
		{
			this.lastPosition = pos;
			this.lastTime = Time.time + DHClickableObject.delay;
		}
		else
		{
			this.pointerPosition = pos;
			this.started = true;
			if (this.pointerDownSound != null)
			{
				DHAudioController dhaudioController = ManagerSingleton<DHSoundManager>.Instance.Get(this.pointerDownSound, this.pointerDownSoundvolume, 0f, false, false, null, 1f);
				// A new play is skipped while the controller started by the previous down for this
				// clip is still playing, so rapid taps do not stack the sound. The controller is
				// placed at the object's x and y but at the camera's depth.
				if (!ManagerSingleton<DHSoundManager>.Instance.IsControllerWithIDPlaying(this.pointerDownSound, this.pDownID))
				{
					dhaudioController.is3D = true;
					dhaudioController.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
					dhaudioController.Play();
					this.pDownID = dhaudioController.PlayID;
				}
			}
			if (this.aud != null && !this.aud.IsPlaying)
			{
				this.aud.Play();
				this.aud.Volume = 1f;
			}
			if (this.OnPointerDown != null)
			{
				this.OnPointerDown.DynamicInvoke(new object[]
				{
					this,
					pos
				});
			}
			if (this.fsm != null)
			{
				this.fsm.SendEvent("OnPointerDown");
			}
		}
	}

	/// <summary>
	/// Raises only the down event and the FSM event. No sound plays, and pointerPosition, started
	/// and the background fields are left unchanged.
	/// </summary>
	public void SimulatePointerDown (Vector2 pos)
	{
		if (this.OnPointerDown != null)
		{
			this.OnPointerDown.DynamicInvoke(new object[]
			{
				this,
				pos
			});
		}
		if (this.fsm != null)
		{
			this.fsm.SendEvent("OnPointerDown");
		}
	}

	public void PointerUp (Vector2 pos)
	{
		if (this.actAsBackground)
		{
			// A delta above 0.1 means PointerHold judged this press a drag, so the release is
			// swallowed and delta is reset for the next press.
			if (this.delta.magnitude > DHClickableObject.delay)
			{
				this.delta = Vector2.zero;
				return;
			}
			// The pointer was released before PointerHold decided. Delta is set non-zero so the
			// re-entrant PointerDown takes its normal path and fires down, and the up event
			// follows below.
			if (!this.started)
			{
				this.delta = Vector2.one;
				this.PointerDown(pos);
			}
			this.delta = Vector2.zero;
		}
		this.pointerPosition = pos;
		this.started = false;
		if (this.pointerUpSound != null)
		{
			DHAudioController dhaudioController = ManagerSingleton<DHSoundManager>.Instance.Get(this.pointerUpSound, this.pointerUpSoundvolume, 0f, false, false, null, 1f);
			if (!ManagerSingleton<DHSoundManager>.Instance.IsControllerWithIDPlaying(this.pointerUpSound, this.pUpID))
			{
				dhaudioController.is3D = true;
				dhaudioController.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
				dhaudioController.Play();
				this.pUpID = dhaudioController.PlayID;
			}
		}
		if (this.aud != null && this.aud.IsPlaying)
		{
			this.aud.Stop();
		}
		if (this.OnPointerUp != null)
		{
			this.OnPointerUp.DynamicInvoke(new object[]
			{
				this,
				pos
			});
		}
		if (this.fsm != null)
		{
			this.fsm.SendEvent("OnPointerUp");
		}
	}

	public bool PointerHold (Vector2 pos, int index)
	{
		if (this.actAsBackground)
		{
			if (Time.time < this.lastTime)
			{
				return true;
			}
			// The offset from the deferred press position is measured once per press. A zero
			// offset becomes (0.01, 0.01), magnitude about 0.014, which is still under the 0.1
			// limit but non-zero, so this block does not measure again.
			if (this.delta == Vector2.zero)
			{
				this.delta = this.lastPosition - pos;
				if (this.delta == Vector2.zero)
				{
					this.delta = new Vector2(0.01f, 0.01f);
				}
			}
			// Returning false rejects the hold, for example when the finger moved 0.3 units from
			// the press.
			if (this.delta.magnitude > DHClickableObject.delay)
			{
				return false;
			}
			if (!this.started)
			{
				this.PointerDown(pos);
				return true;
			}
		}
		if (this.aud != null)
		{
			float magnitude = (this.pointerPosition - pos).magnitude;
			if (magnitude > 0.001f)
			{
				// Volume follows pointer movement per call. A move of 0.05 units gives half of
				// pointerHoldSoundvolume, 0.1 or more gives the full value, and 0.001 or less
				// gives silence.
				this.aud.Volume = this.pointerHoldSoundvolume * Mathf.Clamp(magnitude * 10f, 0f, 1f);
			}
			else
			{
				this.aud.Volume = 0f;
			}
		}
		this.pointerPosition = pos;
		if (this.OnPointerHold != null)
		{
			this.OnPointerHold.DynamicInvoke(new object[]
			{
				this,
				pos
			});
		}
		return true;
	}

	public void PointerDrag (Vector2 pos, Vector2 delta)
	{
		if (this.actAsBackground)
		{
			// Here delta is the parameter, not the field. Drags before the press deadline or with
			// a step longer than 0.1 units are dropped, and the event passes pos rather than the
			// delta.
			if (Time.time < this.lastTime)
			{
				return;
			}
			if (delta.magnitude > DHClickableObject.delay)
			{
				return;
			}
		}
		if (this.OnPointerDrag != null)
		{
			this.OnPointerDrag.DynamicInvoke(new object[]
			{
				this,
				pos
			});
		}
		if (this.fsm != null)
		{
			this.fsm.SendEvent("OnPointerDrag");
		}
	}

	[Tooltip("If this is checked clickable won't receive any events when dragged!")]
	public bool actAsBackground = true;

	public AudioClip pointerDownSound;

	[Range(0f, 1f)]
	public float pointerDownSoundvolume;

	public AudioClip pointerUpSound;

	[Range(0f, 1f)]
	public float pointerUpSoundvolume;

	public AudioClip pointerHoldSound;

	[Range(0f, 1f)]
	public float pointerHoldSoundvolume;

	private Vector2 pointerPosition;

	private DHAudioController aud;

	private float lastTime;

	private bool started;

	/// <summary>
	/// Serves as both the press deadline in seconds and the distance limit in world units between a
	/// click and a drag.
	/// </summary>
	private const float delay = 0.1f;

	private Collider2D eventCollider;

	private Rigidbody2D rigidbodyClickable;

	private int pDownID;

	private int pUpID;

	private PlayMakerFSM fsm;

	private Vector2 delta = Vector2.zero;

	private Vector2 lastPosition = Vector2.zero;
}
}
