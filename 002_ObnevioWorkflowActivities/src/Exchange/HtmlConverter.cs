using System.Net;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>Turns plain text (an automatic reply as typed) into the HTML body the mail server keeps.</summary>
    internal static class HtmlConverter
    {
        public static string ToHtml(string text)
        {
            string encoded = WebUtility.HtmlEncode(text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "<br>");
            return "<html><body>" + encoded + "</body></html>";
        }
    }
}
