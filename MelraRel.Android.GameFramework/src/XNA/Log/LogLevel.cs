namespace MelraRel.Android.GameFramework.XNA.Log
{
    /// <summary>
    /// Level names as they start a log line, e.g. "[Error ...".
    /// </summary>
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }
}
