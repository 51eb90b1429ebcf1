/// <summary>
/// A monitor's rectangle on the desktop, in pixels. A zero size means the monitor is unknown.
/// </summary>
public struct MonitorInfo
{
    public int Left;
    public int Top;
    public int Width;
    public int Height;
}
