/*
 * Internal contract for sending a web request: options, results, a location header, a warning list
 * and a critical error pair are all settable around SendWebRequest.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Web.Runtime
{
    internal interface IWebRequestService
    {
        string LocationHeader { get; set; }
        HttpWebRequestTaskOptions Options { get; set; }
        HttpWebRequestTaskResults Results { get; set; }
        List<object> Warnings { get; set; }
        Tuple<WebActivityException, HttpExceptionHandler> CriticalError { get; set; }
        void SendWebRequest();
    }
}
