namespace MelraRel.Android.GameFramework.Input
{
    /// <summary>
    /// The touch phase passed to CheckInput, taken from the TouchLocationState.
    /// </summary>
    public enum InputType
    {
        Pressed,
        Moved,
        Released
    }
}
