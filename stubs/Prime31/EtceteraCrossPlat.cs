// Stand-in for the Prime31 Etcetera plug-in (Prime31.EtceteraCrossPlat): there is no web view or mail
// composer here, so each call writes to the log what would have been shown or sent.
using UnityEngine;

namespace Prime31
{
    public static class EtceteraCrossPlat
    {
        public static void showWebView(string url)
        {
            Debug.Log("EtceteraCrossPlat.showWebView: " + url);
        }

        public static void inlineWebViewShow(string url, int x, int y, int width, int height)
        {
            Debug.Log(string.Format("EtceteraCrossPlat.inlineWebViewShow: {0} at ({1}, {2}) size {3}x{4}", url, x, y, width, height));
        }

        public static void inlineWebViewClose()
        {
            Debug.Log("EtceteraCrossPlat.inlineWebViewClose");
        }

        public static void showEmailComposer(string toAddress, string subject, string body, bool isHTML, string attachmentFilePath, string attachmentFileName)
        {
            Debug.Log(string.Format("EtceteraCrossPlat.showEmailComposer: to {0}, subject \"{1}\", body \"{2}\", html {3}, attachment {4} ({5})",
                toAddress, subject, body, isHTML, attachmentFilePath, attachmentFileName));
        }
    }
}
