/*
 * Link types numbered 0 to 9 in declaration order, Default being the zero default; DownloadEdoc
 * and BaseUrl carry no display-name key.
 */
namespace Obnevio.Workflow.Activities.WebUrl
{
	public enum WebAccessLinkType
	{
        [SRDisplayName("WebAccessLinkType_Default")]
        Default = 0,
        [SRDisplayName("WebAccessLinkType_ViewEntry")]
        ViewEntry,
		DownloadEdoc,
        [SRDisplayName("WebAccessLinkType_ViewMetadata")]
        ViewMetadata,
        [SRDisplayName("WebAccessLinkType_ViewFolder")]
        ViewFolder,
        [SRDisplayName("WebAccessLinkType_CheckinDocument")]
        CheckinDocument,
        [SRDisplayName("WebAccessLinkType_CheckoutDocument")]
        CheckoutDocument,
		[SRDisplayName("WebAccessLinkType_SearchQuery")]
		SearchQuery,
		[SRDisplayName("WebAccessLinkType_SearchName")]
		SearchName,
		/// <summary>
		/// BaseUrl is last at value 9, so appending after it keeps existing numbers unchanged.
		/// </summary>
		BaseUrl
	}
}
