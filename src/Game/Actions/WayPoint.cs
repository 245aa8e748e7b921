/*
 * Marks a grid cell and tracks which GameObjects lie within searchRange of it. Awake ensures a
 * Guid, names the object after it and snaps it to a cell centre. Init adds a frozen Rigidbody2D
 * and a trigger CircleCollider2D of radius searchRange, whose enter and exit callbacks keep
 * _gameObjects current. The queries read that set for resources, units and buildings, while
 * artifacts are located through ObjectFinder by position and range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings;
using Game.World.Items;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;
using Utils;

namespace Game.Actions
{
    public class WayPoint : MonoBehaviour
    {
        public Guid id = Guid.NewGuid();
        public float searchRange;
        
        [SerializeField]
        private float gridSize = 1f;
        
        public bool ignoreFilter;
        public bool moveFirstToWaypoint;
        public Unit guardedBy;
        
        /// <summary>
        /// Counts every entry in the set, including null or inactive ones that GetItems would skip.
        /// </summary>
        public bool HasObjects => _gameObjects.Any();
        
        private CircleCollider2D _collider2D;
        private HashSet<GameObject> _gameObjects = new HashSet<GameObject>();
        public static bool drawHandles = true;

        private void Awake()
        {
            if (id == default)
            {
                id = Guid.NewGuid();
            }
            
            name = id.ToString();
            
            SnapToGrid();
        }

        private void Start()
        {
            Init();
        }

        public void Init()
        {
            // Init starts from an empty set, so calling it again discards whatever was tracked
            // before.
            _gameObjects = new HashSet<GameObject>();
            
            var rigidbody = GetComponent<Rigidbody2D>();
            
            if (rigidbody == null)
            {
                rigidbody = gameObject.AddComponent<Rigidbody2D>();
            }

            // The Rigidbody2D lets the trigger report contacts; freezing both axes and rotation
            // keeps the waypoint from moving.
            rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY |
                                    RigidbodyConstraints2D.FreezeRotation;
            
            if (_collider2D == null)
            {
                _collider2D = GetComponent<CircleCollider2D>();
                
                if (_collider2D == null)
                {
                    _collider2D = gameObject.AddComponent<CircleCollider2D>();
                }
            }
            
            // The trigger radius follows searchRange each time Init runs.
            _collider2D.radius = searchRange;
            _collider2D.isTrigger = true;
        }
        
        public void SnapToGrid()
        {
            var position = transform.position;

            // With gridSize 1, x = 3.7 floors to 3 and adds 0.5, giving the cell centre 3.5; x =
            // -0.2 floors to -1, giving -0.5.
            float x = (Mathf.Floor(position.x / gridSize) * gridSize) + (gridSize / 2);
            float y = (Mathf.Floor(position.y / gridSize) * gridSize) + (gridSize / 2);
            
            transform.position = new Vector3(x, y, position.z);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            _gameObjects.Add(other.gameObject);
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            _gameObjects.Remove(other.gameObject);
        }

        /// <summary>
        /// Returns the T component of each live, active object in range; objects without one are
        /// dropped.
        /// </summary>
        private IEnumerable<T> GetItems<T>()
        {
            return _gameObjects
                   .Where(x=> x != null && x.activeSelf)
                   .Select(x=>x.GetComponent<T>())
                   .Where(x=> x!=null);
        }

        public List<PickUpItem> GetPickUpsInRange()
        {
            var resources = GetItems<Resource>().Select(x => (PickUpItem) x);
                
            // Artifacts come from a scene search around this position within searchRange, not from
            // the trigger set.
            IEnumerable<PickUpItem> artifacts = ObjectFinder.FindObjectInScene<Artifact>(transform.position, searchRange).Cast<PickUpItem>();
            // Items already picked up are dropped from both sources.
            return resources.Concat(artifacts)
                            .Where(x => !x.pickedUp)
                            .ToList();
        }

        public List<Unit> GetUnitsInRange()
        {
            return GetItems<Unit>().ToList();
        }

        public List<T> GetBuildings<T>() where T: Building
        {
            return GetItems<T>().ToList();
        }
    }
}
