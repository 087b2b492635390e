// Stand-in for the Prime31 Etcetera Android plug-in (EtceteraAndroid, called without a namespace by
// UISettings): there is no mail composer here, so the call writes to the log what would have been sent.
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showEmailComposer(string toAddress, string subject, string body, bool isHTML, string attachmentFilePath)
    {
        Debug.Log(string.Format("EtceteraAndroid.showEmailComposer: to {0}, subject \"{1}\", body \"{2}\", html {3}, attachment {4}",
            toAddress, subject, body, isHTML, attachmentFilePath));
    }
}
