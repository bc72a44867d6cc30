/*
 * A cannonball that destroys itself three seconds after Start. When it enters a trigger named
 * "target", it spawns an explosion particle copy at that trigger and plays a sound. RBody and
 * Sprite look up their components on first use. This lets the cannon set the color and velocity
 * right after Instantiate, before Start has run.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCCannonBall : DHMonoBehaviour
    {
        public ParticleSystem ps;
        public AudioClip explosionSound;
        public AudioClip fallSound;
        SpriteRenderer _sprite;
        Rigidbody2D _rigid;

        public Rigidbody2D RBody
        {
            get
            {
                if (_rigid == null)
                    _rigid = GetComponent<Rigidbody2D>();
                return _rigid;
            }
        }
        public SpriteRenderer Sprite
        {
            get
            {
                if (_sprite == null)
                    _sprite = GetComponent<SpriteRenderer>();
                return _sprite;
            }
        }

        void Start()
        {
            // DestroyThis is scheduled by name after 3 seconds, whether or not the ball hits
            // anything.
            Invoke("DestroyThis", 3);
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            // The check is by GameObject name only; any other trigger is ignored.
            if (coll.name == "target")
            {
                var particle = Instantiate(ps, coll.transform.position, new Quaternion(0, 0, 0, 0));
                Dollhouse.Core.ManagerSingleton<DHSoundManager>.Instance.Play(explosionSound,0.9f);
                particle.gameObject.SetActive(true);
                particle.transform.position = new Vector3(particle.transform.position.x, particle.transform.position.y, -1.1f);
                // The explosion copy is destroyed after 2 seconds, separately from the ball's own
                // 3-second lifetime.
                GameObject.Destroy(particle.gameObject, 2);
            }
        }
        void OnCollisionEnter2D(Collision2D col)
        {
        }

        void DestroyThis()
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
