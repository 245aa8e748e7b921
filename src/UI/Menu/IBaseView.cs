namespace UI.Menu
{
    /// <summary>
    /// A view that can be closed, e.g. by the view stack on Escape.
    /// </summary>
    public interface IBaseView
    {
        void Close();
    }
}
