/*
 * HTTP methods numbered 0 to 4 in declaration order, Get being the zero default, each with a
 * localized display-name key.
 */
namespace Obnevio.Workflow.Activities.Web
{
    public enum WebRequestHttpMethod
    {
        [SRDisplayName("WebRequestHttpMethod_Get")]
        Get = 0,
        [SRDisplayName("WebRequestHttpMethod_Post")]
        Post,
        [SRDisplayName("WebRequestHttpMethod_Put")]
        Put,
        [SRDisplayName("WebRequestHttpMethod_Delete")]
        Delete,
        [SRDisplayName("WebRequestHttpMethod_Patch")]
        Patch
    }
}
