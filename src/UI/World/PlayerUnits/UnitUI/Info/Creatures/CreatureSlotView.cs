/*
 * Shows one creature slot of a unit's army and handles clicking, dragging and dropping stacks
 * between slots. The slot holds no creature itself. Init gives it an index and delegates that read
 * and write the owner's creature array, return the owner, test removal and free slots, and add
 * creatures, and the Creature property goes through them. On drop, the target slot moves the stack
 * in, merges stacks, swaps them, or takes an amount from a DragSlot, then redraws the slots
 * involved. It also listens to the owner's OnUnitsChanged so its icon, count and background follow
 * changes made elsewhere.
 */
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using TMPro;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class CreatureSlotView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IPointerDownHandler
    {
        /// <summary>
        /// Callbacks supplied by the owning view. slotIndex is this slot's position in the owner's
        /// creature array.
        /// </summary>
        public delegate Creature GetCreatureDelegate(int slotIndex);
        public delegate void SetCreatureDelegate(int slotIndex, Creature creature);
        public delegate bool CanRemoveDelegate(Unit target);
        public delegate Unit GetOwnerDelegate();
        public delegate bool HasEmptySlotDelegate();
        public delegate bool AddCreatureDelegate(CreatureData creatureData, int amount);

        public delegate void OnClickDelegate(CreatureSlotView creatureSlotView);
        public OnClickDelegate OnClick;
        
        /// <summary>
        /// Needs Init to have run first. Unlike Creature, _getOwner is invoked here without a null
        /// check.
        /// </summary>
        public Unit Owner => _getOwner.Invoke();
        public Creature Creature
        {
            get => _getCreature?.Invoke(_slotIndex);
            set => _setCreature?.Invoke(_slotIndex, value);
        }
        
        private int _slotIndex;
        private GetCreatureDelegate _getCreature;
        private SetCreatureDelegate _setCreature;
        private CanRemoveDelegate _canRemove;
        private HasEmptySlotDelegate _hasEmptySlot;
        private AddCreatureDelegate _addCreatureDelegate;
        private GetOwnerDelegate _getOwner;
        /// <summary>
        /// The unit the handler was attached to, kept so the same unit is unsubscribed on a later
        /// Init or on destroy, even if the owner delegate now returns another unit.
        /// </summary>
        private Unit _subscribedOwner;

        
        [SerializeField] private Image background;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI creaturesCount;
        
        [SerializeField] private Sprite emptyBackground;
        [SerializeField] private Sprite notEmptyImage;
        [SerializeField] private Sprite selectedImage;

        [SerializeField] private Image creaturesCountBackground;
        [SerializeField] private Sprite creaturesCountEmptyBackground;
        [SerializeField] private Sprite creaturesCountNotEmptyImage;

        /// <summary>
        /// The icon's original parent, used to put the icon back after a drag has moved it onto the
        /// drag canvas.
        /// </summary>
        private RectTransform _iconTransform;
        /// <summary>
        /// Time of the last accepted drag start. A new drag within 0.1 seconds of it is rejected.
        /// </summary>
        private float lastDrag;
        private bool canDrag;
        private bool isSelected;
        public bool shown;
        
        public void Delete()
        {
            // Clears the array entry through the setter delegate only. No creature object is
            // destroyed here.
            _setCreature?.Invoke(_slotIndex, null);
            UpdateView();
        }
        
        private void Awake()
        {
            // Cached before any drag reparents the icon, so OnEndDrag and OnDisable can restore
            // it.
            _iconTransform = icon.transform.parent.GetComponent<RectTransform>();
            // Before Init the getter is null, so the slot is drawn empty.
            UpdateView();
        }
        
        public void Init(int slotIndex, GetOwnerDelegate getOwner, GetCreatureDelegate getCreature, SetCreatureDelegate setCreature, CanRemoveDelegate canRemove, HasEmptySlotDelegate hasEmptySlot, AddCreatureDelegate addCreatureDelegate)
        {
            _slotIndex = slotIndex;
            _getCreature = getCreature;
            _setCreature = setCreature;
            _canRemove = canRemove;
            _getOwner = getOwner;
            _hasEmptySlot = hasEmptySlot;
            _addCreatureDelegate = addCreatureDelegate;
            var owner = _getOwner?.Invoke();
            if (_subscribedOwner != null)
            {
                _subscribedOwner.OnUnitsChanged -= OnUnitsChanged;
                _subscribedOwner = null;
            }
            if (owner != null)
            {
                // Any earlier subscription is removed above, so calling Init twice registers the
                // handler once.
                owner.OnUnitsChanged += OnUnitsChanged;
                _subscribedOwner = owner;
            }
            UpdateView();
        }

        private void OnUnitsChanged(Unit unit)
        {
            UpdateView();
        }

        private void OnDestroy()
        {
            if (_subscribedOwner != null)
            {
                _subscribedOwner.OnUnitsChanged -= OnUnitsChanged;
                _subscribedOwner = null;
            }
        }

        private void UpdateView()
        {
            // With no getter, the slot shows the empty look. Otherwise SetBackgrounds draws
            // whatever creature the owner array holds.
            if (_getCreature == null)
            {
                background.sprite = emptyBackground;
                icon.gameObject.SetActive(false);
                creaturesCount.text = " ";
                return;
            }
            SetBackgrounds();
        }

        public bool CanHandleDrag()
        {
            return !IsEmpty() && canDrag;
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Example: after a drag is accepted at time 5.00, any new drag is refused until 5.10.
            // The event is consumed and canDrag stays false, so OnDrag ignores the rest of the
            // gesture.
            if (Time.time < lastDrag + 0.1f)
            {
                eventData.Use();
                canDrag = false;
                return;
            }

            // canDrag is set before CanHandleDrag because that check depends on it. An empty slot
            // then clears it again.
            canDrag = true;

            if (!CanHandleDrag())
            {
                canDrag = false;
                return;
            }

            canDrag = true;
            lastDrag = Time.time;
            // Reparenting onto the drag canvas lets the icon follow the pointer. OnDrag adds the
            // pointer delta to its position on each event.
            icon.transform.SetParent(DragCanvas.DragObject.transform);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!CanHandleDrag())
            {
                eventData.Use();
                return;
            }

            var iconTransform = icon.rectTransform;
            var position = iconTransform.position;
            position += (Vector3) eventData.delta;
            iconTransform.position = position;
        }
        
        public void OnEndDrag(PointerEventData eventData)
        {
            // The icon is restored on every drag end, including rejected drags.
            icon.transform.SetParent(_iconTransform);
            var iconTransform = icon.rectTransform;
            iconTransform.localPosition = Vector3.zero;
        }

        public bool CanRemove()
        {
            // Passes null as the destination, so the owner's rule decides without a target unit.
            return _canRemove?.Invoke(null) ?? false;
        }

        public void OnDrop(PointerEventData eventData)
        {
            // Dropping a slot onto itself does nothing.
            if (eventData.pointerDrag.GetInstanceID() == gameObject.GetInstanceID()) 
                return;
            

            if (_getOwner.Invoke() == null)
            {
                eventData.Use();
                return;
            }
            
            // If the dragged object is not a slot that can be dragged, it may be a DragSlot
            // carrying part of a stack. Anything else is consumed and ignored.
            var otherSlotView = eventData.pointerDrag.GetComponent<CreatureSlotView>();
            if (otherSlotView == null || !otherSlotView.CanHandleDrag())
            {
                var dragSlot = eventData.pointerDrag.GetComponent<DragSlot>();
                if (dragSlot != null)
                {
                    Split(dragSlot);
                    return;
                }
                else
                {
                    eventData.Use();
                    return;
                }
            }

            // An empty target or a matching stack receives the whole stack. The source's removal
            // rule is asked first, with this slot's owner as destination, and can veto the move.
            if (CanAdd(otherSlotView.Creature))
            {
                if (otherSlotView != null && !otherSlotView._canRemove.Invoke(_getOwner.Invoke()))
                {
                    eventData.Use();
                    return;
                }
                Add(otherSlotView);
            }
            else if (CanStack(otherSlotView))
            {
                Stack(otherSlotView);
            }
            else
            {
                // if slot is not empty and not same creature type
                if (Creature == null && otherSlotView != null && !otherSlotView._canRemove.Invoke(_getOwner.Invoke()))
                {
                    return;
                }

                // The two slots exchange creatures through their own setters, so each creature
                // ends up in the other array position.
                Swap(otherSlotView);
            }
        }

        public bool CanMove(CreatureSlotView creatureSlotView)
        {
            // Same test as the first two drop branches, but without the source's removal check and
            // without falling back to a swap.
            return CanAdd(creatureSlotView.Creature) || CanStack(creatureSlotView);
        }
        
        public void Move(CreatureSlotView creatureSlotView)
        {
            if (CanAdd(creatureSlotView.Creature))
            {
                Add(creatureSlotView);
            }
            else if (CanStack(creatureSlotView))
            {
                Stack(creatureSlotView);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Holding Delete or Left Shift opens the delete or split dialog for this slot. The
            // button switch below still runs afterwards, so a left click also reports the click
            // for selection.
            if (Input.GetKey(KeyCode.Delete))
            {
                DeleteUnitView.Instance.Open(this);
            }
            if (Input.GetKey(KeyCode.LeftShift))
            {
                SplitUnitView.Instance.Open(this);
            }
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    OnClick?.Invoke(this);
                    break;
                case PointerEventData.InputButton.Right:
                    ShowTooltip();
                    break;
                case PointerEventData.InputButton.Middle:
                    break;
                default:
                    break;
            }
        }
        
        public void OnPointerUp(PointerEventData eventData)
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Right:
                    HideTooltip();
                    break;
            }
        }
        
        private void HideTooltip()
        {
            ToolTipManager.Instance.Hide();
        }
        
        private void OnDisable()
        {
            // Hides a tooltip this slot opened and puts the icon back, in case the slot is
            // disabled in the middle of a drag.
            if (shown)
            {
                ToolTipManager.Instance.Hide(true);
                shown = false;
            }
            Deselect();
            icon.transform.SetParent(_iconTransform);
            var iconTransform = icon.rectTransform;
            iconTransform.localPosition = Vector3.zero;
        }
        public void ShowTooltip()
        {
            shown = true;
            ToolTipManager.Instance.ShowCreature(transform.position, Creature, false);
        }

        public void Split(DragSlot dragSlot)
        {
            // Takes dragSlot.amount from the slot the DragSlot belongs to, but only if this slot
            // is empty or holds a stackable creature.
            if (CanAdd(dragSlot.parent.Creature))
            {
                Add(dragSlot.parent, dragSlot.amount);
            }
        }

        private void Add(CreatureSlotView other)
        {
            // Moves the whole stack. Stackable creatures merge counts; otherwise this slot takes
            // over the source's creature object and the source is cleared.
            if (CanStack(other))
            {
                Stack(other);
            }
            else
            {
                Creature = other.Creature;
                other.Remove();
            }

            UpdateView();
        }
        
        private void Add(CreatureSlotView other, int amount)
        {
            // Example: the source holds 10 and amount is 4. A stackable target holding 3 ends with
            // 7 and the source with 6. An empty target gets a new creature of 4 and the source
            // keeps 6.
            if (CanStack(other))
            {
                Creature.count += amount;
                other.Creature.count -= amount;
            }
            else
            {
                // The new creature takes this slot and is parented under the source unit, and the assigned count then
                // overrides what Create set.
                var created = Creature = Creature.Create(other.Creature.creatureData, amount);
                created.transform.parent = other.Creature.unit.transform;
                Creature.count = amount;
                other.Creature.count -= amount;
            }

            other.UpdateView();
            UpdateView();
        }
        
        private void Stack(CreatureSlotView other)
        {
            // The count is read first because Remove leaves other.Creature null.
            var amount = other.Creature.count;
            other.Remove();
            Creature.count += amount;
            UpdateView();
        }

        private void Swap(CreatureSlotView other)
        {
            // Both creatures are read before either setter runs, so the first write cannot
            // overwrite the value needed by the second.
            var otherCreature = other.Creature;
            var creature = Creature;
            other.Creature = creature;
            Creature = otherCreature;
            other.UpdateView();
            UpdateView();
        }

        private void Remove()
        {
            Creature = null;
            UpdateView();
        }

        private bool CanAdd(Creature creature)
        {
            // A null creature passes only when this slot is empty, because CanStack needs both
            // creatures.
            return IsEmpty() || CanStack(creature);
        }
        

        private bool CanStack(CreatureSlotView other)
        {
            return CanStack(other.Creature);
        }

        private bool CanStack(Creature creature)
        {
            // Whether two stacks match is decided by Creature.CanStack on this slot's creature.
            return Creature != null && creature != null && Creature.CanStack(creature);
        }

        public bool IsEmpty()
        {
            return Creature == null;
        }

        public bool CanSplit()
        {
            // Example: a count of 1 gives false. A count of 5 gives whatever the free-slot
            // delegate reports, or false when none was supplied.
            if (Creature == null || Creature.count <= 1) 
                return false;
            return _hasEmptySlot?.Invoke() ?? false;
        }
        
        public void Split(int amount)
        {
            // The count is reduced only when the add delegate reports success, so a failed add
            // leaves the stack unchanged. The amount is not range-checked here.
            var added = _addCreatureDelegate?.Invoke(Creature.creatureData, amount) ?? false;
            if (added)
            {
                Creature.count -= amount;
                UpdateView();
            }
        }
        
        public void Select()
        {
            if (Creature != null)
            {
                background.sprite = selectedImage;
                isSelected = true;
            }
        }
        
        public void Deselect()
        {
            // SetBackgrounds then overwrites this sprite. With isSelected now false it picks the
            // empty or the not-empty image.
            background.sprite = selectedImage;
            isSelected = false;
            SetBackgrounds();
        }

        private void SetBackgrounds()
        {
            var creature = Creature;
            // Sprite order: empty wins over selected, and selected wins over plain. Without a
            // creature, the count label is set to a space.
            background.sprite = creature == null ? emptyBackground : isSelected ? selectedImage : notEmptyImage;

            if (creature != null)
            {
                icon.gameObject.SetActive(true);
                icon.sprite = creature.creatureData.icon;
                creaturesCount.text = creature.count.ToString();
                creaturesCountBackground.sprite = creaturesCountNotEmptyImage;
            }
            else
            {
                icon.gameObject.SetActive(false);
                creaturesCount.text = " ";
                creaturesCountBackground.sprite = creaturesCountEmptyBackground;
            }
        }
    }
}
