using System;
using System.Net;
using System.Runtime.Caching;
using System.Web.Services.Protocols;
using System.Xml;
using Obnevio.Workflow.Activities.SharePoint.Server;
using Obnevio.Workflow.Activities.SharePoint.Server.CopyService;
using Obnevio.Workflow.Activities.SharePoint.Server.User;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// Makes the clients of a SharePoint site's web services (Lists, Copy, UserGroup under /_vti_bin/) for a web
    /// service the workflow server knows: its URL and user (domain\user or user, with the enciphered password),
    /// or the server's own account when it names none; and reads the services' answers and faults.
    /// </summary>
    internal static class SharePointConnector
    {
        private const string SuccessCode = "0x00000000";

        /// <summary>The Lists client of the site, kept in the cache (when one is given) under GetListsKey.</summary>
        public static Lists CreateListsWebService(WebServiceProperties properties, MemoryCache cache)
        {
            string key = GetListsKey(properties);
            Lists lists = cache == null ? null : cache.Get(key) as Lists;
            if (lists == null)
            {
                lists = Connect(new Lists(), properties, "Lists.asmx");
                if (cache != null)
                    cache.Set(key, lists, new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(5) });
            }
            return lists;
        }

        public static Copy CreateCopyWebService(WebServiceProperties properties, MemoryCache cache)
        {
            return Connect(new Copy(), properties, "Copy.asmx");
        }

        public static UserGroup CreateUserGroupService(WebServiceProperties properties)
        {
            return Connect(new UserGroup(), properties, "UserGroup.asmx");
        }

        /// <summary>Whether the activities write values of this column type.</summary>
        public static bool IsSupportedColumnType(SharePointColumnType type)
        {
            return new SharePointFieldActivityData { FieldType = type }.IsSupportedType;
        }

        public static string GetListsKey(WebServiceProperties properties)
        {
            return ("lists:" + properties.ServiceURL + ":" + properties.UserName).ToLowerInvariant();
        }

        /// <summary>
        /// The element of a batch method's result that tells of its success (by name), when its ErrorCode is
        /// 0x00000000. A failed method throws with its error text and code (the given code when it has no text);
        /// no result at all throws with the unknown-error code.
        /// </summary>
        public static XmlElement ProcessSharepointResponse(XmlNode resultNode, int errorCode, string successElementName, int unknownErrorCode)
        {
            if (resultNode == null || resultNode["ErrorCode"] == null)
                throw new SharePointActivityException(WER.FormatErrorMessage(unknownErrorCode));
            string code = resultNode["ErrorCode"].InnerText;
            if (code == SuccessCode)
                return resultNode[successElementName];
            XmlNode errorText = resultNode["ErrorText"];
            int number;
            if (!int.TryParse(code.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? code.Substring(2) : code, System.Globalization.NumberStyles.HexNumber, null, out number))
                number = errorCode;
            throw new SharePointActivityException(errorText != null ? errorText.InnerText : WER.FormatErrorMessage(errorCode), number);
        }

        /// <summary>The service's own message of a SOAP fault (its errorstring), or null when the detail has none.</summary>
        public static Exception RetrieveSoapError(XmlNode details, SoapException soapException)
        {
            XmlNode errorString = details == null ? null : details["errorstring", "http://schemas.microsoft.com/sharepoint/soap/"];
            return errorString == null ? null : new SharePointActivityException(errorString.InnerText.Trim(), soapException);
        }

        private static T Connect<T>(T client, WebServiceProperties properties, string service) where T : SharePointServiceClient
        {
            client.Url = properties.ServiceURL.TrimEnd('/') + "/_vti_bin/" + service;
            if (string.IsNullOrWhiteSpace(properties.UserName))
            {
                client.UseDefaultCredentials = true;
                return client;
            }
            string password = string.IsNullOrEmpty(properties.PasswordCipher) ? string.Empty : new SecureString(properties.PasswordCipher, true).Decrypt();
            string[] domainUser = properties.UserName.Split('\\');
            client.Credentials = domainUser.Length == 2 ? new NetworkCredential(domainUser[1], password, domainUser[0]) : new NetworkCredential(properties.UserName, password);
            return client;
        }
    }

    internal static class SharePointConstants
    {
        /// <summary>The characters SharePoint refuses in a folder or file name.</summary>
        public static readonly char[] InvalidNameCharacters = { '~', '"', '#', '%', '&', '*', ':', '<', '>', '?', '/', '\\', '{', '|', '}' };
    }
}
