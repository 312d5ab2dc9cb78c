namespace LorreNix.Debugger
{
    /// <summary>
    /// Tag of a log line; Debug.GetColorHex gives each its colour.
    /// </summary>
    public enum DebugType
    {
        AWAKE,
        START,
        EVENT,
        ACTION,
        IA,
        PLATFORM,
        DEBUG
    }
}
