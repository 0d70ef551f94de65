/*
 * Link options numbered 0 to 13 in declaration order, None being the zero default; values are
 * single choices, not flags.
 */
namespace Obnevio.Workflow.Activities.WebUrl
{
    public enum WebAccessLinkOption
    {
        [SRDisplayName("WebAccessLinkOption_None")]
        None = 0,
        [SRDisplayName("WebAccessLinkOption_ViewFields")]
        ViewFields,
        [SRDisplayName("WebAccessLinkOption_ViewTags")]
        ViewTags,
        [SRDisplayName("WebAccessLinkOption_ViewLinks")]
        ViewLinks,
        [SRDisplayName("WebAccessLinkOption_ViewLinkGroups")]
        ViewLinkGroups,
        [SRDisplayName("WebAccessLinkOption_ViewVersionControl")]
        ViewVersionControl,
        [SRDisplayName("WebAccessLinkOption_ViewDigitalSignatures")]
        ViewDigitalSignatures,
        /// <summary>
        /// ViewInBrowser, ViewAsRoot and Export, values 7 to 9, carry no display-name key, as do
        /// CheckoutExport and OfficePluginCheckout.
        /// </summary>
        ViewInBrowser,
        ViewAsRoot,
        Export,
        [SRDisplayName("WebAccessLinkOption_Checkout")]
        Checkout,
        CheckoutExport,
        [SRDisplayName("WebAccessLinkOption_OfficePlugin")]
        OfficePlugin,
        OfficePluginCheckout
    }
}
