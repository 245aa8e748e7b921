namespace Spells
{
    /// <summary>
    /// Asked before and during a cast whether casting may go on.
    /// </summary>
    public delegate bool CanCastDelegate();
}
