namespace UI.ToolTips
{
    /// <summary>
    /// Pointer action that shows a UI item's tooltip.
    /// </summary>
    public enum UiToolTipItemDisplayOn
    {
        Hoover,
        RightClick,
    }
}
