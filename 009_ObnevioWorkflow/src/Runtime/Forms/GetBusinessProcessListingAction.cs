/*
 * Fetches the list of business processes from the forms web service and returns one
 * ObnevioFormBusinessProcessData for each process that is neither deleted nor archived, sorted by
 * name. Each BusinessProcess element under the child named by the Response's Type attribute
 * supplies an ID and a Name. Processes that are activated get the active flag, with true passed as
 * IsActivated's default. An XML error mentioning DOCTYPE is reported as
 * FormsServerNotConfiguredException; other XML errors are rethrown.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using System.Collections.Generic;
using System.Net;
using System;
using System.IO;
using System.Xml;

namespace Obnevio.Workflow.Runtime.Forms
{
    public class GetBusinessProcessListingAction : FormActionBase
    {
        private const string APIPath = "api/BusinessProcess/Listing";

        public GetBusinessProcessListingAction(WebServiceProperties webService)
            : base(webService)
        {
        }

        public List<ObnevioFormBusinessProcessData> RetrieveForms()
        {
            List<ObnevioFormBusinessProcessData> results = new List<ObnevioFormBusinessProcessData>();

            using (HttpWebResponse response = this.GetResponse(APIPath))
            {
                using (StreamReader readerStream = new StreamReader(response.GetResponseStream()))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(readerStream);
                        XmlElement response_element = xmlDoc["Response"];
                        if (response_element != null)
                        {
                            string type = response_element.GetAttribute("Type");

                            XmlElement businessProcessesElement = response_element[type];
                            if (businessProcessesElement != null)
                            {
                                // Matches BusinessProcess elements at any depth below the chosen
                                // element.
                                XmlNodeList businessProcessElements = businessProcessesElement.GetElementsByTagName("BusinessProcess");
                                foreach (XmlElement businessProcessElement in businessProcessElements)
                                {
                                    ObnevioFormBusinessProcessData data = new ObnevioFormBusinessProcessData();

                                    data.ProcessId = businessProcessElement.GetAttribute("ID");
                                    data.ProcessName = businessProcessElement.GetAttribute("Name");

                                    bool isDeleted = XmlUtility.GetAttributeAsBoolean(businessProcessElement, "IsDeleted", false);
                                    bool isArchived = XmlUtility.GetAttributeAsBoolean(businessProcessElement, "IsArchived", false);
                                    bool isActivated = XmlUtility.GetAttributeAsBoolean(businessProcessElement, "IsActivated", true);

                                    // Deleted or archived processes are dropped entirely; inactive
                                    // ones are kept, but without ACTIVE_IDENTIFIER.
                                    if (!isDeleted && !isArchived)
                                    {
                                        if (isActivated)
                                        {
                                            data.Flags |= ObnevioFormBusinessProcessData.ACTIVE_IDENTIFIER;
                                        }

                                        results.Add(data);
                                    }
                                }
                            }
                        }
                    }
                    catch (XmlException ex)
                    {
                        if (ex.Message.Contains("DOCTYPE"))
                        {
                            throw new FormsServerNotConfiguredException(Host, ex);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }

            results.Sort(new DefaultComparer());
            return results;
        }
        private class DefaultComparer : IComparer<ObnevioFormBusinessProcessData>
        {
            public int Compare(ObnevioFormBusinessProcessData x, ObnevioFormBusinessProcessData y)
            {
                // Names use culture-sensitive string.Compare, and ties fall back to ProcessId
                // compared as strings and then reversed. Because ids are text, "10" compares
                // before "9", and the sign flip puts "9" ahead of "10" in the result.
                int result = string.Compare(x.ProcessName, y.ProcessName);
                if (result == 0)
                {
                    // process versions with the same name are sorted in descending order by id
                    result = -1 * x.ProcessId.CompareTo(y.ProcessId);
                }
                return result;
            }
        }
    }

}
