// Stand-in for the device metrics plug-ins (DisplayMetricsAndroid, ScreenMetricsIOS): values come from the engine's Screen.
using UnityEngine;

public static class DisplayMetricsAndroid
{
    // Android's density is dpi / 160 and never 0; an unknown dpi (0) reads as density 1.
    public static float Density { get { return Screen.dpi > 0 ? Screen.dpi / 160f : 1f; } }
    public static int DensityDPI { get { return (int)(Density * 160f); } }
    public static int HeightPixels { get { return Screen.height; } }
    public static int WidthPixels { get { return Screen.width; } }
    public static float ScaledDensity { get { return Density; } }
    public static float XDPI { get { return Density * 160f; } }
    public static float YDPI { get { return Density * 160f; } }
}

public static class ScreenMetricsIOS
{
    public static int WidthPoints { get { return Screen.width; } }
    public static int HeightPoints { get { return Screen.height; } }
}
