using System;
using System.Collections.Generic;
using System.Net;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// The cookies that web request activities hand on to each other: the plates of their
    /// responses, later ones overriding earlier cookies of the same name, domain and path.
    /// </summary>
    [Serializable]
    public sealed class CookieJar
    {
        public static readonly DependencyProperty InputCookiesProperty = DependencyProperty.RegisterAttached("InputCookies", typeof(CookieJar), typeof(CookieJar));
        public static readonly DependencyProperty OutputCookiesProperty = DependencyProperty.RegisterAttached("OutputCookies", typeof(CookieJar), typeof(CookieJar));
        public static readonly DependencyProperty WorkflowCookiesProperty = DependencyProperty.RegisterAttached("WorkflowCookies", typeof(CookieJar), typeof(CookieJar));

        private List<CookiePlate> plates = new List<CookiePlate>();

        /// <summary>The cookies of the jar that a request to the URL would send, or null when there are none.</summary>
        public CookiePlate FindCookies(string url)
        {
            CookieCollection found = ToCookieContainer().GetCookies(new Uri(url));
            return found.Count == 0 ? null : new CookiePlate(url, found);
        }

        public void UpdateCookies(CookiePlate plate)
        {
            plates.Add(plate.Clone());
        }

        public CookieJar Clone()
        {
            var clone = new CookieJar();
            foreach (CookiePlate plate in plates)
                clone.plates.Add(plate.Clone());
            return clone;
        }

        /// <summary>Tracks each cookie of the jar as "name=value" under its plate's URL.</summary>
        public void TrackCookies(ActivityExecutionContext executionContext)
        {
            TrackCookies(executionContext.TrackData);
        }

        public void TrackCookies(Action<string, object> track)
        {
            foreach (CookiePlate plate in plates)
            {
                foreach (Cookie cookie in plate.Cookies)
                    track(plate.URL, cookie.Name + "=" + cookie.Value);
            }
        }

        private CookieContainer ToCookieContainer()
        {
            var container = new CookieContainer(5000, 500, 4096);
            foreach (CookiePlate plate in plates)
                plate.AddTo(container);
            return container;
        }
    }
}
