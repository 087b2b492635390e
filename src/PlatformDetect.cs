using System.Runtime.InteropServices;

/// <summary>
/// Names the processor architecture the game runs on, as Android names its native-library ABIs:
/// "armeabi-v7a", "arm64-v8a", "x86" or "x86_64". MainController.Isx86 looks for "86" in it, so
/// both Intel builds count as x86.
/// </summary>
public static class PlatformDetect
{
    public static string GetPlatformCode()
    {
        switch (RuntimeInformation.ProcessArchitecture)
        {
            case Architecture.Arm:
                return "armeabi-v7a";
            case Architecture.Arm64:
                return "arm64-v8a";
            case Architecture.X86:
                return "x86";
            case Architecture.X64:
                return "x86_64";
            default:
                return RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
        }
    }
}
