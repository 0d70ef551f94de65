/*
 * Keeps a URL with the cookies tied to it and moves them into a CookieContainer, a clone, or XML
 * and back. The constructor and Create keep the Cookie instances they are given, while Clone and
 * AddTo hand out copies made by CopyCookie, so changes to those copies leave the plate's own
 * cookies alone. ReadXml and WriteXml share one format: a CookiePlate element with a URL attribute
 * and one Cookie element per cookie, its fields as attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Web
{
    /// <summary>
    /// The cookies of one web request or response, scoped to the URL they were sent to.
    /// </summary>
    [Serializable]
    public sealed class CookiePlate : ILfSerializable
    {
        private const string XmlElementCookie = "Cookie";
        /// <summary>
        /// Cookies returns this list itself, so callers add to and remove from the plate directly.
        /// </summary>
        private List<Cookie> cookies = new List<Cookie>();

        public CookiePlate()
        {
        }

        public CookiePlate(string url, CookieCollection cookies)
        {
            URL = url;
            if (cookies != null)
            {
                foreach (Cookie cookie in cookies)
                    this.cookies.Add(cookie);
            }
        }

        public string URL { get; set; }

        public IList<Cookie> Cookies { get { return cookies; } }

        /// <summary>
        /// The cookies a redirected request ended with that it did not start with (new or changed),
        /// together with the ones the last response set.
        /// </summary>
        public static CookiePlate Create(string url, CookieCollection prerequestCookies, CookieCollection containerCookies, CookieCollection responseCookies)
        {
            var plate = new CookiePlate(url, responseCookies);
            // containerCookies must not be null. Example: before {a=1, b=2}, container {a=1, b=3,
            // c=4} and response {c=5} give c=5 and b=3; a is unchanged, and the response's c wins
            // over the container's. Matching is by name only.
            foreach (Cookie cookie in containerCookies)
            {
                Cookie before = prerequestCookies[cookie.Name];
                if ((before == null || before.Value != cookie.Value) && !plate.cookies.Exists(c => c.Name == cookie.Name))
                    plate.cookies.Add(cookie);
            }
            return plate;
        }

        /// <summary>A container holding the cookies, those without a domain scoped to the URL.</summary>
        public CookieContainer ToCookieContainer()
        {
            // At most 5000 cookies in all, 500 per domain and 4096 bytes per cookie.
            var container = new CookieContainer(5000, 500, 4096);
            AddTo(container);
            return container;
        }

        internal void AddTo(CookieContainer container)
        {
            foreach (Cookie cookie in cookies)
            {
                // A cookie without a domain can only be scoped by a URI, so URL must then hold an
                // absolute URL or new Uri throws.
                if (string.IsNullOrEmpty(cookie.Domain))
                    container.Add(new Uri(URL), CopyCookie(cookie));
                else
                    container.Add(CopyCookie(cookie));
            }
        }

        public CookiePlate Clone()
        {
            var clone = new CookiePlate { URL = URL };
            foreach (Cookie cookie in cookies)
                clone.cookies.Add(CopyCookie(cookie));
            return clone;
        }

        private static Cookie CopyCookie(Cookie cookie)
        {
            // Only these seven properties carry over; any others take the Cookie defaults.
            return new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain) { Expires = cookie.Expires, Secure = cookie.Secure, HttpOnly = cookie.HttpOnly };
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            URL = reader.GetAttribute("URL");
            cookies.Clear();
            // Read before ReadStartElement moves on: a self-closing plate has no end tag, so
            // ReadEndElement must not run for it.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement(GetType().Name);
            if (isEmpty)
                return;
            // MoveToContent skips whitespace and the loop stops at the closing tag; Skip then
            // moves past each Cookie once its attributes are read.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                var cookie = new Cookie(reader.GetAttribute("Name"), reader.GetAttribute("Value") ?? string.Empty, reader.GetAttribute("Path") ?? string.Empty, reader.GetAttribute("Domain") ?? string.Empty);
                string expires = reader.GetAttribute("Expires");
                if (!string.IsNullOrEmpty(expires))
                    cookie.Expires = DateTime.Parse(expires, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                cookie.Secure = XmlUtility.GetAttributeAsBoolean(reader, "Secure", false);
                cookie.HttpOnly = XmlUtility.GetAttributeAsBoolean(reader, "HttpOnly", false);
                cookies.Add(cookie);
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(GetType().Name);
            writer.WriteAttributeString("URL", URL);
            foreach (Cookie cookie in cookies)
            {
                writer.WriteStartElement(XmlElementCookie);
                writer.WriteAttributeString("Name", cookie.Name);
                writer.WriteAttributeString("Value", cookie.Value);
                writer.WriteAttributeString("Path", cookie.Path);
                writer.WriteAttributeString("Domain", cookie.Domain);
                // A session cookie keeps Expires at DateTime.MinValue, writes no attribute and
                // gets MinValue back on reading; others use the round-trip "o" format that ReadXml
                // parses with RoundtripKind.
                if (cookie.Expires != DateTime.MinValue)
                    writer.WriteAttributeString("Expires", cookie.Expires.ToString("o", CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Secure", XmlConvert.ToString(cookie.Secure));
                writer.WriteAttributeString("HttpOnly", XmlConvert.ToString(cookie.HttpOnly));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
