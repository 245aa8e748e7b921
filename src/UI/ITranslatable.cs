namespace UI
{
    /// <summary>
    /// A view that refreshes its texts when the language changes.
    /// </summary>
    public interface ITranslatable
    {
        void OnLanguageChanged();
    }
}
