/*
 * Shows one equipment slot of a unit and lets the player move artifacts into and out of it by drag
 * and drop or by double click. The slot data is not held here: the delegate given to Init returns
 * the EquipmentSlot by reference for this view's slotType, so every read and write goes straight
 * to the equipment storage. A drop on this view runs SwapSlots against the dragged
 * IArtifactSlotView, which tries add, then stack, then swap, and each change ends in UpdateView.
 * While an icon is dragged, OnDragSlot and OnDragEndSlot let a container highlight slots, which
 * Select and Deselect show through the background sprite.
 */
using System;
using Game.World.Items.Artifacts;
using UI.ToolTips;
using UI.World.PlayerUnits.UnitUI.Info.Items.Inventory;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.World.Players.Units.Inventories.Artifacts;

namespace UI.World.PlayerUnits.UnitUI.Info.Items.Equipment {
    public class EquipmentSlotView :
MonoBehaviour,
    IArtifactSlotView,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IDropHandler,
    IPointerClickHandler {

        [SerializeField]
        Image icon;
        [SerializeField]
        private Image background;
        [SerializeField]
        private Sprite notEmpty;
        [SerializeField]
        private Sprite empty;
        [SerializeField]
        private Sprite canEquip;

        /// <summary>
        /// Parent of the icon, cached in Awake so that OnEndDrag can put the icon back after it was
        /// moved to the drag canvas.
        /// </summary>
        private RectTransform _iconTransform;

        public EquipmentSlotType slotType;
        GetSlotDelegate _getSlot;
        
        /// <summary>
        /// Each access calls the delegate again, so it throws if Init has not run yet; UpdateView
        /// checks for that case first.
        /// </summary>
        ref EquipmentSlot Slot => ref _getSlot(slotType);

        public ArtifactData Item => Slot.Item;
        /// <summary>
        /// An equipment slot holds at most one artifact, so the count it reports is always 1.
        /// </summary>
        public int Count => 1;

        public EquipmentSlotDoubleClick doubleClick;
        public delegate ref EquipmentSlot GetSlotDelegate(EquipmentSlotType slotType);

        public event Action<ArtifactData> OnDragSlot;
        public event Action OnDragEndSlot;

        bool _selected;
        
        void SetBackground() {
            // Selection takes priority over content: a highlighted slot shows canEquip whether it
            // is empty or not.
            background.sprite = _selected ? canEquip : IsEmpty() ? empty : notEmpty;
        }

        private void Awake() {
            _iconTransform = icon.rectTransform.parent.GetComponent<RectTransform>();
        }

        public void Init(GetSlotDelegate getSlot) {
            _getSlot = getSlot;
            UpdateView();
        }

        public void UpdateView() {
            if (_getSlot == null) {
                icon.gameObject.SetActive(false);
                return;
            }
            
            var slot = Slot;
            if (slot.Item != null) {
                icon.gameObject.SetActive(true);
                icon.sprite = slot.Item.icon;
            } else {
                icon.gameObject.SetActive(false);
            }

            SetBackground();
        }

        public void Add(IArtifactSlotView other) {
            Slot.Item = other.Item;
            other.Remove();
            UpdateView();
        }
        
        /// <summary>
        /// Saves the other view's item and count, empties that view, hands it this slot's current
        /// item through other.Add, then writes the saved pair here. The order matters because
        /// other.Add reads this.Item, so this slot must still hold its old item at that point.
        /// </summary>
        public void Swap(IArtifactSlotView other) {
            var tempItem = other.Item;
            var tempCount = other.Count;
            other.Remove();
            other.Add(this);
            Slot.count = tempCount;
            Slot.Item = tempItem;
            UpdateView();
        }
        
        /// <summary>
        /// Adds the other view's count to this slot's count and empties the other view; SwapSlots
        /// checks CanStack before calling this.
        /// </summary>
        public void Stack(IArtifactSlotView other) {
            Slot.count += other.Count;
            other.Remove();
            UpdateView();
        }

        public void Remove() {
            Slot.Item = null;
            UpdateView();
        }

        /// <summary>
        /// True only when the artifact is not null, this slot is empty and the slot accepts the
        /// artifact's type.
        /// </summary>
        public bool CanAdd(ArtifactData artifactData) {
            // A null artifact cannot be added.
            return artifactData != null && IsEmpty() && Slot.IsItemTypeValid(artifactData.type);
        }

        /// <summary>
        /// Unlike CanAdd, this ignores whether the slot already holds an item; only the artifact's
        /// type has to fit.
        /// </summary>
        public bool CanSwap(ArtifactData artifactData) {
            return artifactData != null && Slot.IsItemTypeValid(artifactData.type);
        }

        public bool IsEmpty() {
            return Item == null;
        }

        public bool CanStack(IArtifactSlotView other) {
            return CanStack(other.Item);
        }

        public bool CanStack(ArtifactData artifactData) {
            if (Item == null || artifactData == null) {
                return false;
            }

            return Item.CanStack(artifactData);
        }

        public void OnBeginDrag(PointerEventData eventData) {
            if (IsEmpty()) {
                return;
            }
            
            // Moving the icon under the drag canvas lets it be drawn above the other UI while it
            // follows the pointer.
            icon.transform.SetParent(DragCanvas.DragObject.transform);
        }

        public void OnDrag(PointerEventData eventData) {
            if (IsEmpty()) {
                return;
            }
            // Raised on every drag event, not only at the start, so listeners re-select slots
            // throughout the drag.
            OnDragSlot?.Invoke(Item);
            var iconTransform = icon.rectTransform;
            // Adds the pointer movement since the last event, so the icon keeps its offset from
            // the point where the drag began.
            iconTransform.position += (Vector3)eventData.delta;
        }

        public void OnEndDrag(PointerEventData eventData) {
            // Runs even when the slot was empty; in that case the icon was never moved and this
            // only resets it.
            icon.transform.SetParent(_iconTransform);
            icon.rectTransform.localPosition = Vector3.zero;
            OnDragEndSlot?.Invoke();
        }
        
        public void OnDrop(PointerEventData eventData) {
            // Dropping a slot onto itself does nothing.
            if (eventData.pointerDrag.GetInstanceID() == gameObject.GetInstanceID()) {
                return;
            }

            var artifactSlotView = eventData.pointerDrag.GetComponent<IArtifactSlotView>();
            if (artifactSlotView == null) {
                return;
            }

            SwapSlots(artifactSlotView);
        }

        /// <summary>
        /// Attempts run in order: an empty slot of the right type takes the item, else a stackable
        /// item is merged, else the two items trade places if the type fits. When none applies,
        /// nothing changes.
        /// </summary>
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

        public void OnPointerClick(PointerEventData eventData) {
            // Only a second click counted as part of the same click sequence fires the
            // double-click event; single clicks are ignored.
            if (eventData.clickCount == 2) {
                doubleClick?.Invoke(this);
            }
        }

        public void Select() {
            _selected = true;
            SetBackground();
        }

        public void Deselect() {
            _selected = false;
            SetBackground();
        }
    }
    
    [Serializable]
    public class EquipmentSlotDoubleClick : UnityEvent<EquipmentSlotView> { }
}
