/*
 * Memoizes forms-server lookups in a dictionary supplied by the caller. Every key starts with the
 * connection's application registration, so different registrations never share entries. A value
 * is fetched from the server only when its key is absent, and it is stored as returned, with
 * nothing here removing or expiring it. Lookups chain: GetBusinessProcesses obtains its web
 * service reference through GetWebService, which is cached under its own key.
 */
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects.Forms;
using System.Collections.Generic;
using Obnevio.Workflow;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Forms
{
    public static class FormsCacheUtility
    {
        /// <summary>
        /// Get cached process attributes.
        /// </summary>
        public static IEnumerable<ObnevioFormProcessAttribute> GetProcessAttributes(IDictionary<string, object> cache, WorkflowConnection connection, string processId, string processName,
            WebServiceReference reference)
        {
            // For example, registration "R", process id "12" and name "Intake" give the key
            // "R:FormsAct_Attrs_12_Intake". The other overload builds the identical key, so a list
            // stored by either one is returned by both.
            string key = string.Format("{2}:FormsAct_Attrs_{0}_{1}", processId, processName, connection.Application.Registration.ToString());
            object objectFromCache;
            if (!cache.TryGetValue(key, out objectFromCache))
            {
                var actualForm = new ObnevioFormBusinessProcess(connection, processId, processName, reference);
                IEnumerable<ObnevioFormProcessAttribute> actualFields = actualForm.GetAllAttributes();
                cache[key] = actualFields;
                objectFromCache = actualFields;
            }

            // The stored object is cast back on every hit, so a value of another type under this
            // key would raise InvalidCastException.
            return (IEnumerable<ObnevioFormProcessAttribute>)objectFromCache;
        }

        public static IEnumerable<ObnevioFormProcessAttribute> GetProcessAttributes(IDictionary<string, object> cache, WorkflowConnection connection, ObnevioFormBusinessProcess process)
        {
            string key = string.Format("{2}:FormsAct_Attrs_{0}_{1}", process.Id, process.Name, connection.Application.Registration.ToString());
            object objectFromCache;
            if (!cache.TryGetValue(key, out objectFromCache))
            {
                IEnumerable<ObnevioFormProcessAttribute> actualFields = process.GetAllAttributes();
                cache[key] = actualFields;
                objectFromCache = actualFields;
            }
            return (IEnumerable<ObnevioFormProcessAttribute>)objectFromCache;
        }

        /// <summary>
        /// Looks up a web service by name in the connection settings and caches that reference per
        /// registration and service name.
        /// </summary>
        internal static WebServiceReference GetWebService(IDictionary<string, object> cache, WorkflowConnection connection, string serviceName)
        {
            string key = string.Format("{0}:FormsWebService:{1}", connection.Application.Registration.ToString(), serviceName);
            object objectFromCache;
            if (!cache.TryGetValue(key, out objectFromCache))
            {
                WebServiceReference webServiceReferenceOptions = connection.Settings.WebServices.GetItem(serviceName);
                cache[key] = webServiceReferenceOptions;
                objectFromCache = webServiceReferenceOptions;
            }
            WebServiceReference webServiceReferenceOption =  (WebServiceReference)objectFromCache;
            // The cached reference is shared, so every call reassigns its Connection, leaving it
            // pointed at the most recent caller's connection.
            webServiceReferenceOption.Connection = connection;
            return (WebServiceReference)objectFromCache;
        }

        /// <summary>
        /// Caches the full process list per registration and service name, loading it from a forms
        /// server built on the cached web service reference.
        /// </summary>
        internal static IEnumerable<ObnevioFormBusinessProcess> GetBusinessProcesses(IDictionary<string, object> cache, WorkflowConnection connection, string serviceName)
        {
            string key = string.Format("{0}:FormsBusinessProcesses:{1}", connection.Application.Registration.ToString(), serviceName);
            object objectFromCache;
            if (!cache.TryGetValue(key, out objectFromCache))
            {
                WebServiceReference web = GetWebService(cache, connection, serviceName);
                var server = new ObnevioFormServer(connection, web);
                IEnumerable<ObnevioFormBusinessProcess> actualForms = server.GetAllBusinessProcesses();
                cache[key] = actualForms;
                objectFromCache = actualForms;
            }
            return (IEnumerable<ObnevioFormBusinessProcess>)objectFromCache;
        }
    }
}
