namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// Kind of login; sent to the server lower-cased.
    /// </summary>
    public enum UserType
    {
        Guest
    }
}
