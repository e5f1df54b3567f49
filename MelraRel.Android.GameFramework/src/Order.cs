namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Sort order of a game mode's scores: ASC ranks the lowest score first, DESC the highest.
    /// </summary>
    public enum Order
    {
        ASC,
        DESC
    }
}
