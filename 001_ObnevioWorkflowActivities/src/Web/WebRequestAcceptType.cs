/*
 * Accept types with explicit values 0 to 4; HTML is the zero default and Custom the last choice.
 */
namespace Obnevio.Workflow.Activities.Web
{
    public enum WebRequestAcceptType
    {
        [SRDisplayName("WebRequestAcceptType_HTML")]
        HTML = 0,
        [SRDisplayName("WebRequestAcceptType_Text")]
        Text = 1,
        [SRDisplayName("WebRequestAcceptType_XML")]
        XML = 2,
        [SRDisplayName("WebRequestAcceptType_JSON")]
        JSON = 3,
        [SRDisplayName("WebRequestAcceptType_Custom")]
        Custom = 4
    }
}
