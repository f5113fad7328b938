/*
 * Creates objects from either one fixed prefab or a random pick from a PrefabCollection, at a
 * spawn point stored as a Target. Every public spawn method ends in the virtual Spawn. Spawn
 * resolves rotation, position and scale from the spawn point or the prefab, then either takes an
 * instance from the PoolManager or instantiates one, parents it and calls its ISpawnable hook.
 * Awake must run first, because it fills SpawnPoint and checks the prefab for pooling. The prefab
 * can later be replaced through Spawn(GameObject) or ContextChanged. Looping re-schedules Spawn by
 * name with Invoke.
 */
using Zenrovan.Collections;
using Zenrovan.Generation;
using System.Collections;
using UnityEngine;
using UnityEngine.Internal;
using Random = System.Random;

namespace Zenrovan
{
    [System.Serializable]
    public struct SortingSetLayer
    {
        [SerializeField]
        private int id;

        /// <summary>
        /// Copies the serialized layer id onto the renderer's sortingLayerID.
        /// </summary>
        public void Set(MeshRenderer renderer)
        {
            renderer.sortingLayerID = id;
        }
    }
    /// <summary>
    /// Handles the spawning of prefab for us
    /// </summary>
    public class Spawner : MonoBehaviour, IContextListener, IPrefabReferencer
    {
        protected enum SpawnableType
        {
            GAME_OBJECT,
            COLLECTION
        }
        [Tooltip("The type of object we are spawing")]
        [SerializeField]
        protected SpawnableType spawnableType;

        [SerializeField]
        [Tooltip("The prefab to spawn.")]
        [DisplayIf("spawnableType", SpawnableType.GAME_OBJECT)]
        protected GameObject prefabToSpawn;

        [DisplayIf("spawnableType", SpawnableType.COLLECTION)]
        [Tooltip("The prefab collection to select from")]
        [SerializeField]
        protected PrefabCollection prefabCollection;

        [SerializeField]
        [Tooltip("The spawn point to create objects, uses this objects transform as default")]
        protected Transform spawnPoint;

        [Tooltip("If we should spawn objects at the given spawn point or their default position")]
        [SerializeField]
        private bool useSpawnPointPosition = true;

        [Tooltip("If the prefab is poolable then we will try pooling it")]
        [SerializeField]
        private bool shouldPool;

        [Tooltip("The parent to the spawned objects")]
        [SerializeField]
        private Transform spawnParent;

        [SerializeField]
        [Tooltip("If the new object should use its own rotation or the spawn points")]
        private bool useSpawnPointRotation;

        [Tooltip("If we should scale objects")]
        [SerializeField]
        private bool useSpawnPointScale;

        /// <summary>
        /// Cached Poolable of the current prefab. It is null when the prefab has no Poolable; Spawn
        /// then, as when pooling is off, falls back to Instantiate.
        /// </summary>
        private float spawnDelayOffset;
        private Poolable poolablePrefab;

        public Target SpawnPoint { get; set; }
        public GameObject Prefab { get { return prefabToSpawn; } set { prefabToSpawn = value; } }
        /// <summary>
        /// Reads the spawn point's Transform, so it needs a Target built from a transform rather
        /// than from a bare position.
        /// </summary>
        public Quaternion SpawnRotation { get { return SpawnPoint.Transform.rotation; } }
        public bool LoopSpawning { get; set; }
        /// <summary>
        /// Seconds between spawns while LoopSpawning is true.
        /// </summary>
        public float SpawnRate { get; set; }


        private void Awake() {
            // With no spawn point assigned, this object's own transform is used.
            if(!spawnPoint) {
                spawnPoint = transform;
            }
            SpawnPoint = new Target(spawnPoint);
            // Passes the serialized prefab through the pooling check so that poolablePrefab is
            // filled before the first Spawn; a collection spawner has no prefab yet.
            if(prefabToSpawn) {
                SetSpawnObject(prefabToSpawn);
            }
        }

        #region Spawn_Method_Overrides

        public void SetSpawnPoint(Transform transform) {
            SpawnPoint = new Target(transform);
        }

        public void SetSpawnPoint(Vector3 position) {
            SpawnPoint = new Target(position);
        }

        public void SpawnAtPoint(Transform position) {
            SetSpawnPoint(position);
            Spawn();
        }

        public void SpawnAtPoint(Vector3 position) {
            SetSpawnPoint(position);
            Spawn();
        }

        public void SpawnAtPositions(Vector3[] positions, float delay = 0) {
            // A nonzero delay spreads the spawns over a coroutine with one spawn per entry; a zero
            // delay spawns them all in the same frame.
            if(delay != 0) {
                StartCoroutine(SpawnAtPostionsWithDelay(positions, delay));
            }
            else {
                for(int i = 0; i < positions.Length; i++) {
                    SpawnPoint = new Target(positions[i]);
                    Spawn();
                }
            }            
        }

        public void SpawnAfterSeconds(float seconds) {
            Invoke("Spawn", seconds);
        }

        public virtual void Spawn() {
            if(spawnableType == SpawnableType.COLLECTION) {
                // In collection mode a new random prefab is drawn on every call, and its Poolable
                // is refreshed with it.
                prefabToSpawn = prefabCollection.RandomPrefab;
                poolablePrefab = prefabToSpawn.GetComponent<Poolable>();
            }
            Quaternion rotation = useSpawnPointRotation ? SpawnRotation : prefabToSpawn.transform.rotation;
            Vector3 position = useSpawnPointPosition ? SpawnPoint.Position: prefabToSpawn.transform.position;
            Vector3 spawnScale = useSpawnPointScale ? SpawnPoint.Transform.localScale : prefabToSpawn.transform.localScale;
            // When the spawner is a UI element, the prefab is not, and the canvas is not in
            // ScreenSpaceCamera mode, the spawn position is treated as a screen point.
            // ScreenToWorldPoint reads z as a distance in front of the camera, so with the camera
            // at z -10 and a point at z 0, z becomes 10 and the object lands on the z 0 plane.
            if(useSpawnPointPosition && transform is RectTransform && !(prefabToSpawn.transform is RectTransform) && !IsRenderMode(RenderMode.ScreenSpaceCamera)) {
                var camera = CameraManager.Current;
                position = camera.ScreenToWorldPoint(position - new Vector3(0, 0, camera.transform.position.z));
            }
            // Pooling is used only when it is enabled and the current prefab carries a Poolable.
            if(shouldPool && poolablePrefab) {
                Poolable spawnedObject = PoolManager.Spawn(poolablePrefab, position, rotation);
                // Parent and scale are applied after creation, and a null spawnParent leaves the
                // object at the scene root.
                spawnedObject.transform.SetParent(spawnParent);
                spawnedObject.transform.localScale = spawnScale;
                InvokeSpawnEvents(spawnedObject.gameObject);
            }
            else {                
                GameObject spawnedObject = Instantiate(prefabToSpawn, position, rotation);
                spawnedObject.transform.SetParent(spawnParent);
                spawnedObject.transform.localScale = spawnScale;
                InvokeSpawnEvents(spawnedObject);
            }
            // Keeps re-scheduling itself every SpawnRate seconds until LoopSpawning is set to
            // false; one chain at a time, however many spawns a call makes.
            if(LoopSpawning && !IsInvoking("Spawn")) {
                Invoke("Spawn", SpawnRate);
            }
        }

                
        public void Spawn(GameObject obj) {
            SetSpawnObject(obj);
            Spawn();
        }

        public void Spawn(int amount) {
            for(int i = 0; i < amount; i++) {
                Spawn();
            }
        }

        public void RandomSpawn(int spawnChance) {
            // The integer Range excludes its upper bound, so a spawnChance of 4 draws 0 to 3 and
            // spawns one time in four; 0 or 1 always spawns.
            if(UnityEngine.Random.Range(0, spawnChance) == 0) {
                Spawn();
            }
        }

        public void RandomSpawn(int spawnChance, Random random) {
            // Same one-in-spawnChance test, drawn from the caller's Random so that results follow
            // its seed.
            if(random.Next(0, spawnChance) == 0) {
                Spawn();
            }
        }

        private void SetSpawnObject(GameObject prefab) {
            // With pooling on, a prefab that lacks a Poolable is rejected with a warning, and the
            // previous prefab stays in place.
            if(shouldPool) {
                poolablePrefab = prefab.GetComponent<Poolable>();
                if(poolablePrefab) {
                    prefabToSpawn = prefab;
                }
                else {
                    Debug.LogWarning("Should Pool is set to true on " + name + " but the prefab does not contain a poolable component");
                }
            }
            else {
                prefabToSpawn = prefab;
            }
        }

        public void ContextChanged(object obj) {
            // Only GameObject contexts are taken, and they are assigned directly without the
            // pooling check that SetSpawnObject performs; their Poolable is refreshed with them.
            if(obj is GameObject) {
                prefabToSpawn = (GameObject)obj;
                poolablePrefab = prefabToSpawn.GetComponent<Poolable>();
            }            
        }

        private void InvokeSpawnEvents(GameObject obj) {
            ISpawnable spawnable = obj.GetComponent<ISpawnable>();
            if(spawnable != null) {
                spawnable.OnSpawn();
            }
        }

        #endregion

        private IEnumerator SpawnAtPostionsWithDelay(Vector3[] positions, float delay) {
            for(int i = 0; i < positions.Length; i++) {
                SpawnPoint = new Target(positions[i]);
                Spawn();
                // The wait also follows the last spawn, so the coroutine ends one delay after the
                // final object.
                yield return new WaitForSeconds(delay);
            }
        }
        /// <summary>
        /// Checks to see if we to see if we are a canvas above given mode
        /// </summary>
        /// <param name="renderMode"></param>
        /// <returns></returns>
        private bool IsRenderMode(RenderMode renderMode) {
            // GetComponentInParent also checks this object, so a canvas on the spawner itself
            // counts. Objects that are not UI always return false.
            if(transform is RectTransform) {
                return GetComponentInParent<Canvas>().renderMode == renderMode;
            }
            return false;
        }
    }

    /// <summary>
    /// Either a live Transform or a fixed world position. The default value has _notEmpty false,
    /// which is how Empty and IsEmpty tell an unset Target apart.
    /// </summary>
    public struct Target
    {
        private Vector3 _position;
        private Transform _target;

        private bool _notEmpty;

        public Target(Transform target) {
            _notEmpty = true;
            _target = target;
            _position = target.position;
        }

        public Target(Vector3 targetPosition) {
            _notEmpty = true;
            _target = null;
            _position = targetPosition;
        }

        public Vector3 Position {
            get {
                // A destroyed transform tests false, so Position then falls back to the position
                // captured when it was set.
                if(_target) {
                    return _target.position;
                }
                return _position;
            }
        }
               
        public Transform Transform { get { return _target; } }

        public Vector3 Forward { get {
                if(Transform) {
                    return Transform.forward;
                }
                // Without a transform this returns the stored point, not a direction.
                return Position;
            } }

        public static Target Empty { get { return new Target(); } }

        public bool IsEmpty { get { return !_notEmpty; } }

        public static bool operator ==(Target a, Target b) {
            // Boxed copies of a struct are never the same reference and never null, so the result
            // comes from the last line. If either side has a transform, the transforms are
            // compared; otherwise the positions are compared with Unity's approximate Vector3
            // equality.
            if(ReferenceEquals(a, b)) {
                return true;
            }
            if(((object)a == null) || ((object)b == null)) {
                return false;
            }
            return (a._target || b._target) ? a.Transform == b.Transform : a.Position == b.Position;
        }

        public static bool operator !=(Target a, Target b) {
            return !(a == b);
        }

        public override bool Equals(object obj) {
            if(obj is Target) {
                return ((Target)obj) == this;
            }
            return false;
        }

        /// <summary>
        /// Hashes the same member that == compares, so Targets that are equal by transform share a
        /// hash.
        /// </summary>
        public override int GetHashCode() {
            if(Transform) {
                return Transform.GetHashCode();
            }
            return Position.GetHashCode();
        }

        
        public void Set(Transform target) {
            _target = target;
            _position = target.position;
        }

        public void Set (Vector3 targetPosition) {
            _target = null;
            _position = targetPosition;
        }

        public Vector3 DesiredVelocity(Transform transform) {
            // Unnormalized offset from the given transform to the target; a target at (5,0,0) and
            // a transform at (2,0,0) give (3,0,0).
            return (this.Position - transform.position);
        }
    }

    
}
