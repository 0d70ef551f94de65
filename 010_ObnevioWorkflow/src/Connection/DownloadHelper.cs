using System.Text;

namespace Obnevio.Workflow.Connection
{
    public static class DownloadHelper
    {
        /// <summary>An XML document (a workflow's or a condition's source) as a file download of its UTF-8 text.</summary>
        public static ItemDownloadBase CreateXmlDownload(string xml)
        {
            BinaryFileDownload download = new BinaryFileDownload();
            using (BinaryFileDownloadStream stream = download.OpenStream())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(xml);
                stream.InnerStream.Write(bytes, 0, bytes.Length);
            }
            return download;
        }
    }

    /// <summary>The kind of a server log file that the diagnostics list shows.</summary>
    public static class KnownEventType
    {
        public const int Information = 0;
        public const int Error = 1;
        public const int Activity = 2;
        public const int Communication = 3;
        public const int NotificationService = 4;
        public const int Database = 5;
    }
}
