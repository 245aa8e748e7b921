/*
 * Shows a reward's sprite, name and rounded count, and marks a selected state by swapping the
 * background sprites. Init must run before Select or Unselect. When the view is selectable, Select
 * toggles the state and lets the OnSelect callback decide the final value.
 */
using System;
using Game.World.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardView : MonoBehaviour
{
    [SerializeField] private BaseReward reward;
    [SerializeField] private Image reawardImage;
    [SerializeField] private Image bgImage;
    [SerializeField] private Image bgcCountImage;
    [SerializeField] private TextMeshProUGUI rewardName;
    [SerializeField] private TextMeshProUGUI rewardCount;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite notSelectedSprite;

    // Функция должна возвращить стоит ли выделить
    private Func<bool, RewardView, bool> OnSelect;

    private bool isSelectable = true;
    private bool isSelected = true;

    public bool IsSelected => isSelected;
    public BaseReward Reward => reward;

    public void Init(BaseReward baseReward, bool selectable = false, Func<bool, RewardView, bool> onSelect = null)
    {
        OnSelect = onSelect;
        reward = baseReward;
        isSelectable = selectable;
        isSelected = !isSelectable;
        reawardImage.sprite = baseReward.sprite;
        if (rewardName != null)
        {
            rewardName.text = baseReward.rewardName;
        }

        if (rewardCount != null)
        {
            // The count is rounded to the nearest integer, so 2.6 shows as 3.
            rewardCount.text = Mathf.RoundToInt(baseReward.count).ToString();
        }

        // Views that can't be selected start and stay selected, while selectable ones start
        // unselected.
        if (!isSelectable)
        {
            isSelected = true;
            bgImage.sprite = selectedSprite;
            bgcCountImage.sprite = selectedSprite;
        }
        else
        {
            bgImage.sprite = notSelectedSprite;
            bgcCountImage.sprite = notSelectedSprite;
        }
    }

    public void Unselect()
    {
        // Clears the selection directly, without checking isSelectable or calling OnSelect.
        isSelected = false;
        bgImage.sprite = notSelectedSprite;
        bgcCountImage.sprite = notSelectedSprite;
    }

    public void Select()
    {
        // A view that can't be selected skips the toggle and only refreshes its sprites.
        if (isSelectable)
        {
            isSelected = !isSelected;
            // The callback gets the toggled value and returns the value to keep. With no callback,
            // the toggle stands.
            isSelected = OnSelect?.Invoke(isSelected, this) ?? isSelected;
        }

        if (isSelected)
        {
            bgImage.sprite = selectedSprite;
            bgcCountImage.sprite = selectedSprite;
        }
        else
        {
            bgImage.sprite = notSelectedSprite;
            bgcCountImage.sprite = notSelectedSprite;
        }
    }
}
