/*
 * Shows one inventory slot of a unit and moves artifacts between it and other slot views by drag
 * and drop. The slot is addressed by index: Init stores the index and a delegate that returns the
 * InventorySlot by reference, so item and itemCount are read and written in the inventory storage.
 * A drop calls SwapSlots, which tries add, then stack, then swap against the dragged view, and
 * each change ends with UpdateView. Drag events are raised so that a container can highlight the
 * equipment slots that fit the dragged artifact.
 */
using System;
using Game.World.Items.Artifacts;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.World.Players.Units.Inventories.Artifacts;

namespace UI.World.PlayerUnits.UnitUI.Info.Items.Inventory {
    public class ArtifactInventorySlotView :
        MonoBehaviour,
        IArtifactSlotView,
        IBeginDragHandler,
        IDragHandler,
        IEndDragHandler,
        IDropHandler,
        IPointerClickHandler
        {
        /// <summary>
        /// Position of this view's slot in the inventory; Init sets it, and every Slot access uses
        /// it.
        /// </summary>
        int _slotIndex;
        GetSlotDelegate _getSlot;

        [SerializeField]
        private Image background;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Sprite emptyBackground;
        [SerializeField]
        private Sprite notEmptyImage;
        /// <summary>
        /// Awake sets this to the icon's parent, and OnEndDrag puts the icon back under it.
        /// </summary>
        public RectTransform iconTransform;

        ref InventorySlot Slot => ref _getSlot(_slotIndex);
        
        public ArtifactData Item => Slot.item;
        public int Count => Slot.itemCount;
        
        
        public ArtifactSlotDoubleClick doubleClick;
        
        public delegate ref InventorySlot GetSlotDelegate(int slotIndex);
        
        public event Action<ArtifactData> OnDragSlot;
        public event Action OnDragEndSlot;
        
        private void Awake() {
            iconTransform = icon.rectTransform.parent.GetComponent<RectTransform>();
            // Runs when the object wakes, before Init, so with no delegate yet it shows the empty
            // look.
            UpdateView();
        }

        public void Init(int slotIndex, GetSlotDelegate getSlotDelegate) {
            _slotIndex = slotIndex;
            _getSlot = getSlotDelegate;
            UpdateView();
        }

        public void UpdateView() {
            if (_getSlot == null) {
                background.sprite = emptyBackground;
                icon.gameObject.SetActive(false);
                return;
            }
            
            var slot = Slot;
            // Both the background and the icon follow whether the slot holds an item.
            background.sprite = slot.item == null ? emptyBackground : notEmptyImage;
            if (slot.item != null) {
                icon.gameObject.SetActive(true);
                icon.sprite = slot.item.icon;
            } else {
                icon.gameObject.SetActive(false);
            }
        }

        public void OnBeginDrag(PointerEventData eventData) {
            if (IsEmpty()) {
                return;
            }
            
            icon.transform.SetParent(DragCanvas.DragObject.transform);
        }

        public void OnDrag(PointerEventData eventData) {
            if (IsEmpty()) {
                return;
            }
            // Raised on every drag event while a non-empty slot is being dragged.
            OnDragSlot?.Invoke(Item);
            var iconTransform = icon.rectTransform;
            iconTransform.position += (Vector3)eventData.delta;
        }

        public void OnEndDrag(PointerEventData eventData) {
            icon.transform.SetParent(iconTransform);
            icon.rectTransform.localPosition = Vector3.zero;
            OnDragEndSlot?.Invoke();
        }
        
        public void OnDrop(PointerEventData eventData) {
            // Ignores a drop back onto the slot that is being dragged.
            if (eventData.pointerDrag.GetInstanceID() == gameObject.GetInstanceID()) {
                return;
            }
            
            var artifactSlotView = eventData.pointerDrag.GetComponent<IArtifactSlotView>();
            if (artifactSlotView == null) {
                return;
            }
            SwapSlots(artifactSlotView);
        }

        public void SwapSlots(IArtifactSlotView artifactSlotView) {
            if (CanAdd(artifactSlotView.Item)) {
                Add(artifactSlotView);
            } else if (CanStack(artifactSlotView)) {
                Stack(artifactSlotView);
            } else if (CanSwap(artifactSlotView.Item)){
                Swap(artifactSlotView);
            }
        }
        
        public void ShowTooltip(Vector3 position, float height) {
            ToolTipManager.Instance.ShowArtifactData(position, Item, height);
        }

        public void Add(IArtifactSlotView other) {
            Slot.item = other.Item;
            // The count is copied along with the item, so a stack keeps its size when it moves
            // here.
            Slot.itemCount = other.Count;
            other.Remove();
            UpdateView();
        }

        public void Stack(IArtifactSlotView other) {
            // Example: 3 here plus 2 in the other view gives 5 here and leaves the other slot
            // empty.
            Slot.itemCount += other.Count;
            other.Remove();
            UpdateView();
        }
        
        public void Swap(IArtifactSlotView other) {
            // A swap happens only if each side can take the other's item.
            if (!CanSwap(other.Item) || !other.CanSwap(Item)) {
                return;
            }

            // Saves the other side before other.Add reads this slot's current item and count; the
            // saved pair is then written here.
            var tempItem = other.Item;
            var tempCount = other.Count;
            other.Remove();
            other.Add(this);
            Slot.item = tempItem;
            Slot.itemCount = tempCount;
            UpdateView();
        }

        public void Remove() {
            Slot.item = null;
            // Clearing sets the count to zero as well as removing the item.
            Slot.itemCount = 0;
            UpdateView();
        }

        public bool CanAdd(ArtifactData artifactData) {
            // True for an empty slot, or when the held item can stack with the incoming one.
            return IsEmpty() || CanStack(artifactData);
        }

        public bool CanSwap(ArtifactData artifactData) {
            // Inventory slots accept any artifact type, so this side never refuses a swap.
            return true;
        }
        
        public bool CanStack(IArtifactSlotView other) {
            return CanStack(other.Item);
        }

        public bool CanStack(ArtifactData artifactData) {
            // An empty slot or a null artifact never stacks.
            if (Item == null || artifactData == null) {
                return false;
            }

            return Item.CanStack(artifactData);
        }

        public bool IsEmpty() {
            return Item == null;
        }
        
        public void OnPointerClick(PointerEventData eventData) {
            if (eventData.clickCount == 2) {
                doubleClick?.Invoke(this);
            }
        }
    }
    
    [Serializable]
    public class ArtifactSlotDoubleClick : UnityEvent<ArtifactInventorySlotView> { }
}
