/*
 * Prepares a physics chunk of a fractured object and gives it impact and motion effects. Awake
 * caches the chunk's components. Initialize activates the chunk, records its starting position,
 * starts a timer that disables its colliders and schedules its return to its pool, and starts a loop that
 * emits debris whenever the chunk moves far enough between ticks. Meanwhile, collisions stronger
 * than minCollisionForce play a random world sound, with volume scaled by force up to
 * maxVolumeForce, and emit dust.
 */
using UnityEngine;
using Zenrovan.Audio;
using Zenrovan.Particles;

namespace Zenrovan.Generation.Demolition
{
    /// <summary>
    /// Used to initialize chunks spawned that have physics
    /// </summary>
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(Rigidbody))]
    public class ChunkInitializer : MonoBehaviour
    {
        #region General Header
        /// <summary>
        /// If we should debug this component
        /// </summary>
        [Tooltip("If we should debug this component")]
        [SerializeField]
        [Header("General")]
        private bool debug = false;

        /// <summary>
        /// The time that the chunk stays alive for
        /// </summary>
        [Tooltip("The time that the chunk stays alive for")]
        [SerializeField]
        private float aliveTime = 5;

        /// <summary>
        /// The minimum force required for an effect
        /// </summary>
        [Tooltip("The minimum force required for an effect")]
        [SerializeField]
        private float minCollisionForce = 10;

        /// <summary>
        /// The sounds to make when colliding with something
        /// </summary>
        [Tooltip("The sounds to make when colliding with something")]
        [SerializeField]
        private AudioCollection collisionSounds;

        /// <summary>
        /// The setting to use when playing sounds
        /// </summary>
        [Tooltip("The setting to use when playing sounds")]
        [SerializeField]
        private AudioSetting audioSetting;
        #endregion

        #region Audio Header
        /// <summary>
        /// The max force needed for full volume effects
        /// </summary>
        [Tooltip("The max force needed for full volume effects")]
        [Header("Audio"), SerializeField]
        private float maxVolumeForce = 100;
        #endregion

        #region Effects Header
        /// <summary>
        /// The dust particle system
        /// </summary>
        [Tooltip("The dust particle system")]
        [Header("Effects"), SerializeField]
        private GlobalParticleWorker dustSystem;

        /// <summary>
        /// The debris particle system
        /// </summary>
        [Tooltip("The debris particle system")]
        [SerializeField]
        private GlobalParticleWorker debrisSystem;

        /// <summary>
        /// The rate at which to emit from the debris system
        /// </summary>
        [Tooltip("The rate at which to emit from the debris system")]
        [SerializeField]
        private float debrisDropRate = 1;
        #endregion

        /// <summary>
        /// The min amount of movement required for debris
        /// </summary>
        [Tooltip("The min amount of movement required for debris")]
        [SerializeField]
        private float minDebrisMoveAmount = 5;

        /// <summary>
        /// The last position of the chunk
        /// </summary>
        private Vector3 lastPosition;

        #region Properties
        /// <summary>
        /// The transform component
        /// </summary>
        public Transform Transform
        {
            get;
            private set;
        }

        /// <summary>
        /// The mesh filter component
        /// </summary>
        public MeshFilter MeshFilter
        {
            get;
            private set;
        }

        /// <summary>
        /// The mesh renderer component
        /// </summary>
        public MeshRenderer MeshRenderer
        {
            get;
            private set;
        }

        /// <summary>
        /// The rigidbody component
        /// </summary>
        public Rigidbody Rigidbody
        {
            get;
            private set;
        }

        /// <summary>
        /// The mesh collider component
        /// </summary>
        public MeshCollider MeshColl
        {
            get;
            private set;
        }

        /// <summary>
        /// The box collider component
        /// </summary>
        public BoxCollider BoxColl
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Awake is called when the object is created
        /// </summary>
        private void Awake()
        {
            // set all the components
            Transform = transform;
            // MeshFilter, MeshRenderer and Rigidbody are required components, but MeshColl and
            // BoxColl may be null, and later code checks them before use.
            MeshFilter = GetComponent<MeshFilter>();
            MeshRenderer = GetComponent<MeshRenderer>();
            Rigidbody = GetComponent<Rigidbody>();
            MeshColl = GetComponent<MeshCollider>();
            BoxColl = GetComponent<BoxCollider>();
        }

        /// <summary>
        /// If the object is colliding with something
        /// </summary>
        /// <param name="collision"></param>
        private void OnCollisionEnter(Collision collision)
        {
            // get the force when colliding
            float force = collision.GetForce();

            // if we should play sounds
            if (force > minCollisionForce)
            {
                // calculate local volume based on force
                float localVolume = Mathf.Clamp01(force / maxVolumeForce);

                // play the sound
                AudioSource source = AudioManager.Instance.PlayWorldAudio(collisionSounds.RandomClip, transform.position,
                    audioSetting, 0);

                // set the volume
                source.volume = localVolume;

                // emit particles
                dustSystem.Emit();
            }

            // log the force
            if (debug)
            {
                // Every collision is logged, including those at or below minCollisionForce, so the
                // raw values can be compared with both thresholds. With the defaults, a force of
                // 50 plays at volume 0.5, and anything from 100 up plays at full volume.
                Debug.Log("Force applied to "+name+" = "+force);
            }
        }

        /// <summary>
        /// Initializes the chunk object
        /// </summary>
        public void Initialize()
        {
            // activate the chunk
            gameObject.SetActive(true);
            // The position is recorded at activation, so the first debris tick measures movement
            // from the spawn point.
            lastPosition = Transform.position;

            // if we need to disable the collider
            if (aliveTime != 0)
            {
                // An aliveTime of 0 skips both collider disabling and destruction, so the chunk
                // persists.
                StartCoroutine(DisableCollider());
            }

            // if we're dropping debris
            if (debrisDropRate != 0)
            {
                // A drop rate of 0 starts no debris loop. The value is the number of seconds
                // between checks, not emissions per second.
                StartCoroutine(DropDebris());
            }
        }

        /// <summary>
        /// Disables the colliders of the object after the alive time
        /// </summary>
        private System.Collections.IEnumerator DisableCollider()
        {
            // wait the time
            yield return Yielder.Get(aliveTime);

            // remove these colliders so we can clear the mesh just in case the object sticks around
            if (MeshColl)
            {
                // Colliders are switched off after aliveTime, so the chunk stops colliding and
                // raising impact effects.
                MeshColl.enabled = false;
            }

            // The return to the pool is scheduled a second aliveTime later, so the chunk lives for
            // twice aliveTime in total; for example, 5 gives 5 s with colliders and then 5 s
            // without. StopAllCoroutines then also ends the debris loop.
            if (BoxColl)
            {
                BoxColl.enabled = false;
            }

            // return the object to its pool
            GetComponent<Poolable>().Invoke(nameof(Poolable.Kill), aliveTime);

            // stop this coroutine
            StopAllCoroutines();
        }

        /// <summary>
        /// Drops debris when moving fast
        /// </summary>
        private System.Collections.IEnumerator DropDebris()
        {
            // This loops until DisableCollider stops it or the object is destroyed. With aliveTime
            // 0 neither happens while the chunk lives.
            while (true)
            {
                // wait a short time
                yield return Yielder.Get(debrisDropRate);

                // get the distance traveled since last tick
                if ((Transform.position - lastPosition).magnitude > minDebrisMoveAmount)
                {
                    // The threshold is a distance per tick, so it acts as a speed. With a rate of
                    // 1 and a minimum of 5, a chunk must cover more than 5 units in the second
                    // since the last check.
                    debrisSystem.Emit();
                }

                // update the last position
                lastPosition = Transform.position;
            }
        }
        #endregion
    }
}
