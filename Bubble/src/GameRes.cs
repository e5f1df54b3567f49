namespace Bubble
{
    /// <summary>
    /// Names of the saved settings, as StateManager keys.
    /// </summary>
    public static class GameRes
    {
        public const string BubbleTypeContainsNum = "BubbleTypeContainsNum";
    }
}
