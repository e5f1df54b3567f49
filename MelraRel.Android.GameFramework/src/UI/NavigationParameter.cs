namespace MelraRel.Android.GameFramework.UI
{
    /// <summary>
    /// One value handed to a screen on navigation; it is stored in the screen's Parameters under Key.
    /// </summary>
    public class NavigationParameter
    {
        public string Key { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// An empty parameter: Key is "" so that storing it in Parameters does not throw.
        /// </summary>
        public NavigationParameter()
        {
            Key = string.Empty;
        }

        public NavigationParameter(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
