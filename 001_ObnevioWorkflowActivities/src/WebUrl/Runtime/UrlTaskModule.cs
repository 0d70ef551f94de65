using System;
using System.Collections.Generic;

using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.WebUrl.Runtime {
	/// <summary>
	/// Runs each configured link in order and appends its tokens to the shared results list. A
	/// failing link becomes a warning (unless handled) and the loop continues with the next one.
	/// </summary>
	internal class UrlTaskModule: ObnevioTaskModuleImpl<ActivityTaskOptions> {
        private UrlTaskOptions currentUrl = null;  // Variable used to contain current url

		/// <summary>
		/// Each link opens its own connection from its profile, so links in one step may target
		/// different repositories.
		/// </summary>
		protected override void OnExecute(List<object> results) {
			foreach (UrlTaskOptions currentUrlOptions in this.Options.URLs) {
				using (LFConnection connection = OpenConnection(currentUrlOptions.Profile) ) {
					this.Connection = connection;
                    this.Database = connection.Repository;
                    try {
                        // Set before dispatch because the helper methods read the link from this
                        // field rather than taking a parameter.
                        currentUrl = currentUrlOptions;
                        if(currentUrl.LinkType == WebAccessLinkType.SearchQuery || currentUrl.LinkType == WebAccessLinkType.SearchName)
                            SearchUrlExecute(results);
                        else
                            EntryUrlExecute(results);
                        // Reached only on success. After an exception the field keeps the failed
                        // link until the next iteration overwrites it.
                        currentUrl = null;
                    } catch (Exception ex) {
                        // HandleExecuteException gets first chance at the exception. Only when it
                        // declines is the exception recorded as a warning, so one bad link does
                        // not stop the others.
                        if (!HandleExecuteException(ex)) {
                            this.AddWarning(ex);
                        }
                    }
				}
                // Cleared after the using block has disposed the connection, so the module keeps
                // no reference to a closed connection between links.
                this.Connection = null;
                this.Database = null;
			}
		}

		// A helper function executes the logic to determine the name and url values for the search url
		private void SearchUrlExecute(List<object> results) {
			// Builds the search link token, then a mobile token with the same name prefixed by
			// "LFMobileURL ".
			UrlTaskOptions currentUrlOptions = currentUrl;

			// Generates search url
			var generator = new SearchUrl.WebAccessSearchUrl(currentUrlOptions.Profile.Profile.Repository, currentUrlOptions.BaseUrl);
            // The generator switches on this value. Only SearchQuery and SearchName produce a
            // query part, which matches the dispatch in OnExecute.
            generator.LinkType = currentUrlOptions.LinkType;
			string url = generator.GenerateSearchWebUrl(currentUrlOptions.Search);
			results.Add(new UrlTaskResult(currentUrlOptions.TokenName, url));

			// Generate mobile url
			string mobileName = "LFMobileURL " + currentUrlOptions.TokenName;  // name of mobile url token
			string mobileURL = string.Empty;  // value of mobile url token, if configured
			// UriBuilder throws on a string it cannot parse, such as an empty base URL that yields
			// a relative "/index.aspx...". Such an exception reaches the catch in OnExecute after
			// the main token has already been added.
			var mobileURLBuilder = new UriBuilder(url);
			// Only an https link gets the "LFMobileS" scheme. Every other scheme maps to
			// "LFMobile".
			mobileURLBuilder.Scheme = (mobileURLBuilder.Scheme == Uri.UriSchemeHttps) ? "LFMobileS" : "LFMobile";

			// Replace the mobile URL host name with the mobile URL host name if necessary
			if (Options.MobileOptions.UseMobileHost)
				mobileURLBuilder.Host = Options.MobileOptions.MobileHost;

			// Remove port number if it is the default port for the specified scheme
			if (mobileURLBuilder.Uri.IsDefaultPort)
				mobileURLBuilder.Port = -1;

			// UriBuilder.ToString never returns empty, so the emptiness check below always passes
			// once this line is reached.
			mobileURL = mobileURLBuilder.ToString();

			// Add mobile url token and url to the results if mobile url is not empty
			if (!String.IsNullOrEmpty(mobileURL))
			    results.Add(new UrlTaskResult(mobileName, mobileURL));
		}

        // A helper function executes the logic to determine the name and url values for the entry url 
        private void EntryUrlExecute(List<object> results) {
            // Builds a viewer link when DatabaseId is negative and a publishing-site link
            // otherwise. Only the viewer link gets a mobile token.
            UrlTaskOptions currentUrlOptions = currentUrl;

			// Generate UrlWebBase mostly for the sake of making the generation easier to read
			EntryWebUrlBase urlGenerator;
            // A negative id means viewer. Note that UrlOptions.IsWebAccessURL also treats 0 as a
            // viewer link, whereas this test sends 0 to the publishing-site generator.
            if (currentUrlOptions.DatabaseId < 0) {
                var webAccessGenerator = new EntryWebAccessUrl(currentUrlOptions.Profile.Profile.Repository, currentUrlOptions.BaseUrl);
                webAccessGenerator.LinkOption = currentUrlOptions.LinkOption;
                webAccessGenerator.LinkType = currentUrlOptions.LinkType;
                urlGenerator = webAccessGenerator;
            } else {
                urlGenerator = new EntryWebLinkUrl(currentUrlOptions.BaseUrl, currentUrlOptions.DatabaseId);
            }

			// Generate the url using the UrlWebBase and the entry id
			string weburl = String.Empty;
			// With no entry or a non-positive id, the token is still added with an empty value so
			// later steps always find the token name.
			if (currentUrlOptions.Entry != null && currentUrlOptions.Entry.Id > 0)
				weburl = urlGenerator.GenerateEntryWebUrl(this.Connection, currentUrlOptions.Entry.Id);
			UrlTaskResult urlResult = new UrlTaskResult(currentUrlOptions.TokenName, weburl);
            results.Add(urlResult);
            
            // Add mobile url if results are for a WebAccess url and not a WebLink url
            if (currentUrlOptions.DatabaseId < 0) {
				string mobileName = "LFMobileURL " + currentUrlOptions.TokenName;  // name of mobile url token
				string mobileURL = string.Empty;  // value of mobile url token, if configured
                // An empty weburl makes UriBuilder throw here after the empty main token was
                // added. The catch in OnExecute then records the failure.
                var mobileURLBuilder = new UriBuilder(weburl);
                mobileURLBuilder.Scheme = (mobileURLBuilder.Scheme == Uri.UriSchemeHttps) ? "LFMobileS" : "LFMobile";

                // Replace the mobile URL host name with the mobile URL host name if necessary
                if (Options.MobileOptions.UseMobileHost)
                    mobileURLBuilder.Host = Options.MobileOptions.MobileHost;

                // Remove port number if it is the default port for the specified scheme
                if (mobileURLBuilder.Uri.IsDefaultPort)
                    mobileURLBuilder.Port = -1;

                mobileURL = mobileURLBuilder.ToString();

                // Add mobile url token and url to the results if mobile url is not empty
                if (!String.IsNullOrEmpty(mobileURL))
					results.Add(new UrlTaskResult(mobileName, mobileURL));
            }
        }
	}
}
