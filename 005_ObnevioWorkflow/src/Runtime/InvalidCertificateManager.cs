/*
 * Controls which server certificates with validation errors are accepted for outgoing web
 * requests. A process-wide callback is installed on ServicePointManager when the class is first
 * used, and again by Initialize. The callback accepts every certificate while AllowAll is set,
 * accepts certificates with errors only for requests whose host has a live registration, and
 * otherwise accepts only certificates without errors. Registrations live in a shared list guarded
 * by a reader-writer lock, and each one is removed when the IDisposable returned by
 * AddRegistration is disposed. SetupValidationCallback prefers a per-request callback and falls
 * back to a host registration.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using Obnevio.Workflow.Utilities;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Allows bypassing SSL verification for registered hosts.
    /// </summary>
    public static class InvalidCertificateManager
    {
        /// <summary>
        /// Gets or sets whether all invalid certificates are allowed.
        /// </summary>
        public static bool AllowAll { get; set; }

        /// <summary>
        /// Shared by all threads, so always touch it under registrationsLock; compaction can also
        /// replace the whole list.
        /// </summary>
        private static List<CertificateRegistration> registrations = new List<CertificateRegistration>();

        private static ReaderWriterLockSlim registrationsLock = new ReaderWriterLockSlim();

        static InvalidCertificateManager()
        {
            ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;
        }

        /// <summary>
        /// Initializes the validation.
        /// </summary>
        public static void Initialize()
        {
            // Reassigns the same global callback, which restores it if other code has replaced
            // ServicePointManager.ServerCertificateValidationCallback since the static constructor
            // ran.
            ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;
        }

        /// <summary>
        /// Allows untrusted certificates on the specified host.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        public static IDisposable AddRegistration(string host)
        {
            CertificateRegistration registration = new CertificateRegistration(host);
            using (new WriteLock(registrationsLock))
            {
                // Duplicates are allowed; each registration is a separate object, and disposing
                // one removes only that object.
                registrations.Add(registration);
            }
            return registration;
        }

        /// <summary>
        /// Sets up the validation callback for the given request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        public static IDisposable SetupValidationCallback(HttpWebRequest request)
        {
            try
            {
                // Reflection lets the same code run whether or not the running framework's
                // HttpWebRequest exposes a per-request ServerCertificateValidationCallback
                // property.
                PropertyInfo property = request.GetType().GetProperty("ServerCertificateValidationCallback");
                if (property != null)
                {
                    property.GetSetMethod().Invoke(request, new object[] { new RemoteCertificateValidationCallback(AuthorizeCertificateValidationCallback) });
                    // Null means no registration was made and there is nothing to undo; a using
                    // block over the result accepts null.
                    return null;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.DiagnosticException(exception);
            }
            // Reached when the property is missing or setting it threw. The caller must dispose
            // the returned registration, or the host keeps accepting certificates with errors for
            // the rest of the process.
            return AddRegistration(request.RequestUri.Host);
        }

        /// <summary>
        /// Validation callback for SSL cert validation. Always returns true.
        /// </summary>
        public static bool AuthorizeCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        internal static void RemoveRegistration(CertificateRegistration registration)
        {
            using (new WriteLock(registrationsLock))
            {
                registrations.Remove(registration);
                // Example: with capacity 64 and 15 items, 15/64 is about 0.23, so the list is
                // copied into a new one sized to its count; at capacity 50 or below, nothing is
                // reallocated.
                if (registrations.Capacity > 50
                    && (registrations.Count / (float)registrations.Capacity) < 0.25)
                {
                    registrations = new List<CertificateRegistration>(registrations);
                }
            }
        }

        private static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (AllowAll)
            {
                return true;
            }

            // Only HttpWebRequest senders are matched against registrations; any other sender
            // falls through to the plain error check below.
            if (sender is HttpWebRequest)
            {
                bool shareRequest = HasRegistration((HttpWebRequest)sender);
                // If the requested URL is an artifact that we have registered, allow invalid certificates
                // If the requested URL is not an artifact that we registered, but the certificate is invalid, reject it.
                // If neither the above cases are true, but the certificate is valid, allow it nonetheless. 
                if (sslPolicyErrors != SslPolicyErrors.None)
                {
                    return shareRequest;
                }
            }

            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private static bool HasRegistration(HttpWebRequest httpWebRequest)
        {
            using (new ReadLock(registrationsLock))
            {
                foreach (CertificateRegistration registration in registrations)
                {
                    // A request matches when its host equals the lowercased registered string or,
                    // if one was parsed, that string's URI host, ignoring case in both
                    // comparisons.
                    if (string.Equals(httpWebRequest.RequestUri.Host, registration.Host, StringComparison.OrdinalIgnoreCase)
                        || (registration.UriHost.Length > 0
                            && string.Equals(httpWebRequest.RequestUri.Host, registration.UriHost, StringComparison.OrdinalIgnoreCase)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal class CertificateRegistration : IDisposable
        {
            public string Host { get; set; }
            public string UriHost { get; set; }

            public CertificateRegistration(string host)
            {
                Host = host.ToLowerInvariant();
                try
                {
                    var uri = new Uri(host);
                    UriHost = uri.Host;
                }
                catch (Exception e)
                {
                    e.Data["Host"] = host;
                    ExceptionHandler.DiagnosticException(e);
                }
                if (UriHost == null)
                {
                    UriHost = string.Empty;
                }

            }

            void IDisposable.Dispose()
            {
                InvalidCertificateManager.RemoveRegistration(this);
            }
        }
    }
}
