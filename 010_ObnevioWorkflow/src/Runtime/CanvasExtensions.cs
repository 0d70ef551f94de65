/*
 * Loads a stored workflow definition by id and version and deserializes its XML into an IWorkflow.
 * A missing definition throws or yields null, depending on throwErrors. Serialization errors are
 * gathered into one report, which is thrown when any error is fatal or nothing was read; otherwise
 * it is only logged and the canvas is still returned.
 */
using System;
using System.IO;
using System.Text;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    internal static class CanvasExtensions
    {
        internal static IWorkflow CreateWorkflowCanvas(int workflowId)
        {
            // Passes version 0 with throwErrors true, so an empty or missing definition throws
            // instead of returning null.
            return CreateWorkflowCanvas(workflowId, 0, true);
        }

        internal static IWorkflow CreateWorkflowCanvas(
            int workflowId,
            int workflowVersion,
            bool throwErrors)
        {
            IWorkflow canvas = null;

            string workflowCode = WorkflowDbHelper.Instance.GetWorkflowCode(workflowId, workflowVersion);
            if (String.IsNullOrEmpty(workflowCode))
            {
                if (throwErrors)
                {
                    // The exception carries the requested id and version in its Data for logging.
                    Exception ex = WER.NewInvalidOperationException(WFErr.WorkflowVersionHasBeenDeleted);
                    ex.Data["ID"] = workflowId;
                    ex.Data["Version"] = workflowVersion;
                    throw ex;
                }
                else
                {
                    return null;
                }
            }

            using (StringReader stringReader = new StringReader(workflowCode))
            using (LfXmlTextReader reader = new LfXmlTextReader(stringReader))
            {
                // Whitespace nodes are skipped, so the serializer sees only content.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                canvas = WorkflowSerializer.Instance.ReadWorkflowFromXml(reader);

                if (reader.Errors.Count > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    bool hasFatalError = false;
                    foreach (SerializationError error in reader.Errors)
                    {
                        error.GenerateErrorReport(builder);
                        // A null IsFatal counts as non-fatal: with one error whose IsFatal is null
                        // and one that is false, hasFatalError stays false, so a non-null canvas
                        // is returned and the report is only logged.
                        hasFatalError |= error.IsFatal ?? false;
                    }
                    Exception ex = new Exception(builder.ToString());
                    //HACK: Workflow Error, if a workflow is missing, the activity will give a null for any actually missing sub activities.
                    if (hasFatalError || canvas == null)
                    {
                        //Could not load the workflow, must throw.
                        throw ex;
                    }
                    else
                    {
                        //Print this error, the workflow can be edited, it is valid.
                        ExceptionHandler.DiagnosticException(ex);
                    }
                }
            }

            return canvas;
        }
    }
}
