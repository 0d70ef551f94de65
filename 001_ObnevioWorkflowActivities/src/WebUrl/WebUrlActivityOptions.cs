/*
 * Holds the designer-side settings for the web URL activity: a list of URL targets and one set of
 * mobile options. Clone builds a separate copy of these settings.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.WebUrl.SearchUrl;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;

#pragma warning disable 1591  // Hide documentation warnings

namespace Obnevio.Workflow.Activities.WebUrl {
    [Serializable]
    [PrimitiveSerializable]
    [DesignerSerializerAttribute(typeof(ObnevioMarkupSerializer),
                                 typeof(WorkflowMarkupSerializer))]
    public class WebUrlActivityOptions: ICloneable {
        private List<UrlOptions> urls = new List<UrlOptions>();
        private MobileOptions mobileOptions = new MobileOptions();

        public WebUrlActivityOptions() {
        }

        public MobileOptions MobileOptions {
            get { return mobileOptions; }
            set { mobileOptions = value; }
        }

        public List<UrlOptions> Urls {
            get { return urls; }
            set { urls = value; }
        }

        /// <summary>
        /// The copy gets a new list filled with each UrlOptions' own Clone result, plus a cloned
        /// MobileOptions. Adding or removing URLs in the copy therefore leaves the original list
        /// unchanged.
        /// </summary>
        public WebUrlActivityOptions Clone() {
            WebUrlActivityOptions newInstance = new WebUrlActivityOptions();

            // Deep copy the List<>
            newInstance.mobileOptions = mobileOptions.Clone();
            foreach (UrlOptions currentURL in Urls) {
                newInstance.Urls.Add((UrlOptions) currentURL.Clone());
            }

            return newInstance;
        }

        /// <summary>
        /// The untyped ICloneable.Clone forwards to the typed Clone above.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
