/*
 * Wraps static zip and unzip methods of an Android Java class, so these calls depend on Unity's
 * Android Java bridge.
 */
using UnityEngine;

public class ZipUtil
{
    public ZipUtil() { }
    public static void Unzip(string zipFilePath, string location)
    {

        // The using block releases the Java class reference after each call.
        using (AndroidJavaClass zipper = new AndroidJavaClass("com.solravik.zipper"))
        {
            zipper.CallStatic("unzip", zipFilePath, location);
        }

    }

    public static void Zip(string zipFileName, params string[] files)
    {
        using (AndroidJavaClass zipper = new AndroidJavaClass("com.solravik.zipper"))
        {
            zipper.CallStatic("zip", zipFileName, (object[])files);
        }
    }
}
