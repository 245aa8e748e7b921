/*
 * Gives a map object its shared behaviour: a stable Guid id, an owner that sets the fog-of-war
 * team and picks the enemy, neutral or ally hover outline, mouse handling that ignores the pointer
 * over UI, plus camera focus and grid snapping. Awake caches components and makes sure an id
 * exists, OnEnable pushes the owner's team to the fog-of-war unit, and Start falls back to a
 * parent Player or the game's neutral player when no owner was set, then blocks its pathfinding
 * node. SetOwner, SetStartOwner and SilentSetOwnerOrNeutral differ in which event fires and
 * whether the team is updated.
 */
using Game.World.Cameras;
using Game.World.Indicators;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Game.World
{
    [RequireComponent(typeof(SpriteOutline))]
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    public class BaseWorldObject : MonoBehaviour
    {
        [HideInInspector]
        public float GridSize { get; set; } = 1f;

        public bool outLine = true;
        public bool passMouseClickToInteractable = true;
        public Color neutralColor = Color.yellow;
        public Color allyColor = Color.green;
        public Color enemyColor = Color.red;
        private SpriteOutline _spriteOutline;
        public float outLineWidth = 4f;
        [SerializeField] private Players.Player owner;
        public Collider2D objectCollider2D;

        [SerializeField]
        private Interactables.Interactable interactable;
        
        public Players.Units.Unit guardedBy;
        public bool isHidden;

        /// <summary>
        /// Lets a neutral-owned object count as an enemy in IsEnemyTo and take the enemy hover
        /// colour.
        /// </summary>
        public bool neutralIsEnemy;
        
        /// <summary>
        /// Events raised by the mouse handlers below; the click and right-button events receive the
        /// player whose turn it is.
        /// </summary>
        public BaseWorldObjectOnMouseEnter mouseEnter;
        public BaseWorldObjectOnMouseExit mouseExit;
        public BaseWorldObjectOnMouseUp mouseUp;
        public BaseWorldObjectOnMouseRightDown mouseRightDown;
        public BaseWorldObjectOnMouseRightUp mouseRightUp;
        public BaseWorldObjectOwnerChanged ownerChanged;
        public BaseWorldObjectOwnerSetOnStart ownerSetOnStart;

        private FoW.FogOfWarUnit _fogOfWarUnit;
        private FoW.HideInFog _hideInFog;
  
        [SerializeField]
        private GameObject obstacleGo;

        /// <summary>
        /// Falls back to a component on this object only; Awake also searches children.
        /// </summary>
        public Interactables.Interactable Interactable
        {
            get
            {
                if (interactable == null)
                {
                    interactable = GetComponent<Interactables.Interactable>();
                }

                return interactable;
            }
        }

        public void HideInFog()
        {
            // Only the flag changes; no fog component is touched here.
            if(isHidden) return;
            isHidden = true;
        }

        public void UnHide()
        {
            if(!isHidden) return;
            isHidden = false;
        }
        
        [SerializeField] private System.Guid id;

        public System.Guid Id
        {
            // An unset id is replaced by a new Guid on first read; assigning default through the
            // setter makes the next read generate a fresh one.
            get
            {
                if (id == default)
                {
                    id = System.Guid.NewGuid();
                }

                return id;
            }
            set => id = value;
        }

        public void OnMouseEnter()
        {
            // With the pointer over UI in front of the object, no outline shows and no event is
            // raised.
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            
            if (outLine)
            {
                _spriteOutline.OutlineOn(GetHooverColor());
            }

            mouseEnter?.Invoke();
        }

        public void OnMouseExit()
        {
            // Not guarded by the UI check, so the outline is always removed when the pointer
            // leaves.
            _spriteOutline.OutlineOff();
            mouseExit?.Invoke();
        }

        public void OnMouseUp()
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            Players.Player currentPlayer = GameManagers.TurnManager.Instance.GetCurrentPlayer();

            // A click on the object stops the current player's active unit before the click is
            // passed on.
            if (currentPlayer != null && currentPlayer.ActiveUnit != null)
            {
                currentPlayer.ActiveUnit.turnBasedNavAgent.Stop();
            }

            // Uses the field cached in Awake, which may come from a child object.
            if (passMouseClickToInteractable && interactable != null)
            {
                interactable.OnMouseUp();
            }

            mouseUp?.Invoke(currentPlayer);
        }

        private void OnMouseOver()
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            
            // Polled each frame while hovered, because Unity's OnMouseUp callback covers only the
            // primary button.
            if (Input.GetMouseButtonDown(1))
            {
                mouseRightDown?.Invoke(GameManagers.TurnManager.Instance.GetCurrentPlayer());
            }
            if (Input.GetMouseButtonUp(1))
            {
                mouseRightUp?.Invoke(GameManagers.TurnManager.Instance.GetCurrentPlayer());
            }
        }

        private Color GetHooverColor()
        {
            // Enemy is checked before neutral: a neutral owner with neutralIsEnemy set gets
            // enemyColor.
            if (IsEnemyTo(GameManagers.TurnManager.Instance.GetCurrentPlayer()))
            {
                return enemyColor;
            }

            return IsNeutral() ? neutralColor : allyColor;
        }

        private void OnEnable()
        {
            SetTeam();
        }

        private void SetTeam()
        {
            // Team 0 is used while no owner is set; OnEnable runs before Start, so an object
            // without a serialized owner stays in team 0 until Start assigns one.
            int team = 0;
            if (owner != null)
            {
                team = owner.playerData.team;
            }

            if(_fogOfWarUnit!=null)
                _fogOfWarUnit.Team = team;
        }

        private void Awake()
        {
            // An id exists from Awake on, so the lazy branch in Id matters only after the id is
            // reset.
            if (id == default)
            {
                id = System.Guid.NewGuid();
            }

            _fogOfWarUnit = GetComponent<FoW.FogOfWarUnit>();
            _hideInFog = GetComponent<FoW.HideInFog>();
            if (obstacleGo)
            {
                obstacleGo.SetActive(false);
            }

            objectCollider2D = GetComponent<Collider2D>();
            if (interactable == null)
            {
                interactable = GetComponent<Interactables.Interactable>();
                if (interactable == null)
                {
                    interactable = GetComponentInChildren<Interactables.Interactable>();
                }
            }

            _spriteOutline = GetComponent<SpriteOutline>();
        }

        private void Start()
        {
            // Owner order: serialized owner, then a Player among the parents, then the neutral
            // player. SetStartOwner runs only in the fallback cases, so an inspector-set owner
            // raises no ownerSetOnStart.
            if (owner == null)
            {
                owner = GetComponentInParent<Players.Player>();
                if (owner == null)
                {
                    owner = GameManager.Instance.neutralPlayer;
                }

                SetStartOwner(owner);
            }

            Pathfinding.SingleNodeBlocker block = GetComponent<Pathfinding.SingleNodeBlocker>();
            // Marks the object's current node as blocked for pathfinding.
            if (block != null)
            {
                Debug.Log($"{gameObject.name} Lock");
                block.BlockAtCurrentPosition();
            }
        }

        public bool IsNeutral()
        {
            return owner == GameManager.Instance.neutralPlayer;
        }

        public bool IsEnemyTo(BaseWorldObject other)
        {
            return IsEnemyTo(other.owner);
        }

        public bool IsEnemyTo(Players.Player other)
        {
            if (owner == null || other == null)
            {
                return false;
            }

            // Because | binds tighter than &&, the result is: different owners and (owner not
            // neutral or neutralIsEnemy). Example: a neutral object and a human player give true
            // && (false | false) = false; with neutralIsEnemy set it is true. Objects with the
            // same owner are never enemies.
            bool nIsEnemy = IsNeutral() && neutralIsEnemy;
            return owner.gameObject.GetInstanceID() != other.gameObject.GetInstanceID() &&
                   !IsNeutral() | nIsEnemy;
        }

        public Players.Player GetOwner()
        {
            return owner;
        }

        public void SetOwner(Players.Player newOwner)
        {
            // Owners are compared by GameObject instance id; reassigning the same owner returns
            // before any event or team change.
            if (owner != null && newOwner != null &&
                newOwner.gameObject.GetInstanceID() == owner.gameObject.GetInstanceID())
            {
                return;
            }

            Players.Player old = owner;
            owner = newOwner;

            // Listeners receive the previous and new owner, then the fog-of-war team follows the
            // new owner.
            ownerChanged.Invoke(old, newOwner);
            SetTeam();
        }

        public void SetStartOwner(Players.Player newOwner)
        {
            // Raises ownerSetOnStart instead of ownerChanged, even when an owner was already set.
            owner = newOwner;

            ownerSetOnStart?.Invoke(owner);
            SetTeam();
        }

        public void SilentSetOwnerOrNeutral(Players.Player newOwner)
        {
            // Raises no event and leaves the fog-of-war team as it was; a null owner becomes the
            // neutral player.
            owner = newOwner;
            if (owner == null)
            {
                owner = GameManager.Instance.neutralPlayer;
            }
        }

        private void OnDisable()
        {
        }

        public bool Focus()
        {
            // Returns the camera movement's result for focusing on this transform.
            return GameManagers.WorldManager.Instance.WorldCamera.GetComponent<CameraMovement>().Focus(transform);
        }

        public void Follow()
        {
            GameManagers.WorldManager.Instance.WorldCamera.GetComponent<CameraMovement>().Follow(transform);
        }

        public void SnapToGrid()
        {
            Vector3 pos = transform.position;
            // Example with GridSize 1: x 3.7 gives Floor(3.7) + 0.5 = 3.5, and x -0.2 gives -1 +
            // 0.5 = -0.5; z is kept.
            float x = Mathf.Floor(pos.x / GridSize) + GridSize / 2f;
            float y = Mathf.Floor(pos.y / GridSize) + GridSize / 2f;

            transform.position = new Vector3(x, y, pos.z);
        }
    }
}
