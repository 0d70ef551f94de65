using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.FormsServer;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Forms;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;
using FormsHost = Obnevio.FormsServer.Server;

namespace Obnevio.Workflow.Tests.Forms
{
    // A workflow of forms steps made in the designer (their server one of the workflow's web services, which the
    // workflow server's settings point at the forms server's stand-in), published and started as the forms server
    // starts it, for a submission of a process: the Retrieve step reads the submission's values and submitter into
    // tokens, the Start step starts another instance of the process with the values of its query, which uses them.
    public class FormsDesignerTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The values of the instance that the workflow started, as "member path=value", and its process.</summary>
            public string[] RetrieveAndStart()
            {
                using (FormsHost forms = new FormsHost(19711, "7", "Leave request"))
                using (DesignedRun run = new DesignedRun(19710))
                {
                    WorkflowWebService service = new WorkflowWebService { Name = "Forms" + run.Name };
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = service.Name, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = forms.Url }.SaveXml() });
                    Instance submitted = new Instance { ProcessId = "7", Id = 101 };
                    submitted.Submissions[102] = new Submission { Submitter = new Submitter { FullName = "Ada Lovelace" }, SubmissionAttributeData = new[]
                    {
                        new SubmittedValue { AttributeId = 1, MemberPath = "Days", Value = "3" }, new SubmittedValue { AttributeId = 2, MemberPath = "Reason", Value = "Conference" },
                    } };
                    forms.Instances.Add(submitted);

                    RetrieveFormFieldValueProxy get = new RetrieveFormFieldValueProxy { DisplayName = "Get", WebServiceId = service.InternalId };
                    ObnevioFormFieldOptions read = new ObnevioFormFieldOptions { Form = new ObnevioFormBusinessProcessReferenceOptions("Leave request", "7") };
                    read.Add(new FormAttributeInfo { AttributeId = "1", AttributeName = "Days", MemberPath = "Days", FieldType = FormFieldType.Number });
                    read.Add(new FormAttributeInfo { AttributeId = "2", AttributeName = "Reason", MemberPath = "Reason", FieldType = FormFieldType.Text });
                    // A field the submission lacks still gets its token, empty.
                    read.Add(new FormAttributeInfo { AttributeId = "3", AttributeName = "Manager", MemberPath = "Manager", FieldType = FormFieldType.Text });
                    get.Fields = read;
                    StartFormProcessActivityProxy start = new StartFormProcessActivityProxy { DisplayName = "Start" };
                    start.TrusteeOptions.UseWorkflowAccount = true;
                    ObnevioFormFieldOptions fields = new ObnevioFormFieldOptions { Form = new ObnevioFormBusinessProcessReferenceOptions("Leave request", "7") };
                    fields.Add(new FormAttributeInfo { AttributeId = "1", AttributeName = "Days", MemberPath = "Days", FieldType = FormFieldType.Number });
                    fields.Add(new FormAttributeInfo { AttributeId = "2", AttributeName = "Reason", MemberPath = "Reason", FieldType = FormFieldType.Text });
                    LfSequentialWorkflowProxy designed = run.Design(get, start);
                    designed.GetWebServices(true).Add(service);
                    start.WebServiceId = service.InternalId;
                    start.Fields = fields;
                    // The query's tokens are resolved when the step runs; a line naming no field of the process is left out.
                    start.Query = new AdvancedSubmissionOption { Enabled = true, Value = "Days = %(Get_Days)\nReason = %(Get_Reason) of %(Get_Submitter)%(Get_Manager)\nBudget = 100" };
                    InstanceParameterCollection parameters = new InstanceParameterCollection
                    {
                        new InstanceParameterData { Name = "FormsBPInstanceID", Value = "101" }, new InstanceParameterData { Name = "FormsSubmissionID", Value = "102" },
                        new InstanceParameterData { Name = "$AppType", Value = "Forms" },
                    };
                    run.Complete(designed, null, parameters);
                    Instance started = forms.Instances.Single(instance => instance != submitted);
                    return new[] { started.ProcessId }.Concat(started.Submissions.Single().Value.SubmissionAttributeData.Select(v => v.MemberPath + "=" + v.Value).OrderBy(v => v)).ToArray();
                }
            }
        }

        [Fact]
        public void DesignedStepsReadASubmissionAndStartTheProcessWithItsValues()
        {
            Assert.Equal(new[] { "7", "Days=3", "Reason=Conference of Ada Lovelace" }, ManagementHost.InServerDomain<IsolatedRun>("Forms").RetrieveAndStart());
        }
    }
}
