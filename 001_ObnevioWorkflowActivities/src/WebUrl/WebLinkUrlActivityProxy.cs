/*
 * Designer proxy for the WebLink URL activity. It offers only entry URLs for editing, hides the
 * search URL and mobile option properties from the property grid, and publishes one token per
 * entry URL with no mobile variant.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.WebUrl
{
    [ProxyFor(typeof(WebUrlActivity))]
    [SRDisplayName("WebLinkActivity_Name")]
    [SRDescription("WebLinkActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("webLink")]
    [Obnevio.ComponentModel.DesignerVisible(true)]
    [Obnevio.ComponentModel.HelpTopic("Generate WebLink URLs")]
    [CombinedPropertiesSummary("WebUrls")]
    [Designer(typeof(WebLinkUrlActivityValidator), typeof(LFValidatorBase))]
    public class WebLinkUrlActivityProxy : WebUrlActivityProxy
    {
        #region Constructors

        public WebLinkUrlActivityProxy()
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Overridden only to attach the WebLink edit control and display attributes; the list
        /// stays in the base.
        /// </summary>
        [SortableAttribute(11)]
        [SRDisplayName("WebLinkActivity_Urls_Name")]
        [EditControlAttribute(typeof(Obnevio.Workflow.Activities.WebUrl.UI.WebLinkUrlEditControl), false)]
        [ListSummary(UseExtraLine = true)]
        public override List<EntryWebUrlProxy> WebUrls
        {
            get
            {
                return base.WebUrls;
            }
            set
            {
                base.WebUrls = value;
            }
        }

        /// <summary>
        /// Hidden with Browsable(false); the values still live in the base and no tokens are
        /// published for them here.
        /// </summary>
        [Browsable(false)]
        public override List<Obnevio.Workflow.Activities.WebUrl.SearchUrl.SearchUrlProxyOptions> SearchWebUrls
        {
            get
            {
                return base.SearchWebUrls;
            }
            set
            {
                base.SearchWebUrls = value;
            }
        }


        /// <summary>
        /// Hidden because this activity publishes no mobile tokens.
        /// </summary>
        [Browsable(false)]
        public override MobileOptions MobileOptions
        {
            get
            {
                return base.MobileOptions;
            }
            set
            {
                base.MobileOptions = value;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// One string token per entry URL under its configured name, flagged as a URL. Search URLs
        /// produce none here, so three entry URLs give exactly three tokens.
        /// </summary>
        public override IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> managedTokens = new List<Token>();
            foreach (EntryWebUrlProxy p in this.WebUrls)
            {
                managedTokens.Add(new Token(this.SafeName, p.TokenName, typeof(string), null, false, TokenMetaTypes.ExternalUrl | TokenMetaTypes.Url));
            }
            return managedTokens;
        }

        #endregion
    }
}
