/*
 * Runs an assign-template step end to end and returns what the entry or the step's tokens hold
 * afterwards. Each scenario adds a field and a template to the repository and designs a one-step
 * workflow through DesignedRun. It then completes that workflow on an entry. The scenarios sit in
 * a MarshalByRefObject so that ManagementHost.InServerDomain can run them in another application
 * domain, and only strings cross back to the facts. A third fact checks decimal validation
 * directly. All walks a control tree so a test can reach a nested edit box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.AssignTemplate.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The assign-template step as the designer makes it: its field values edited in the field-values control (the
    // field's definition read from the repository through the workflow's profile), published and run on an entry.
    public class AssignTemplateTests : IClassFixture<EditControlTests.Display>
    {
        /// <summary>
        /// A call from the test domain runs inside the domain InServerDomain creates, so every
        /// method here returns plain strings that can cross back by value.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The entry's template name and its field's values after the run.</summary>
            public string[] AssignTypedValue()
            {
                // Results are gathered inside the using block, before the run is disposed.
                using (DesignedRun run = new DesignedRun(19100))
                {
                    run.Repository.AddField("Customer", 1);
                    // The template names the field added just above, so the field must exist
                    // first; the entry made next has no template until the step runs.
                    run.Repository.AddTemplate("Invoice", "Customer");
                    Entry entry = run.Repository.Create(null, run.Repository.Root, "Bill", EntryKind.Document, false);
                    AssignTemplateActivityProxy assign = new AssignTemplateActivityProxy { DisplayName = "Assign", ProfileId = run.Profile.ProfileId };
                    assign.Template = new TemplateProxyOptions { Action = AssignTemplateAction.AssignByName, TemplateName = "Invoice" };
                    LfSequentialWorkflowProxy designed = run.Design(assign);
                    using (EditFieldValuesControl fields = new EditFieldValuesControl { Activity = assign })
                    {
                        // Setting FieldValues builds the edit boxes; Customer starts with no
                        // values, so Single fails the test unless the control made exactly one
                        // text box.
                        fields.FieldValues = new List<FieldValue> { new FieldValue(new FieldDefinition("Customer"), new string[0], false) };
                        All(fields).OfType<TextFieldControl>().Single().Text = "Acme";
                        // The step only receives the typed text through this read-back of the
                        // control's values after typing.
                        assign.FieldData = fields.FieldValues;
                    }
                    run.Complete(designed, entry);
                    // The template name comes first, followed by every value of Customer, so a
                    // good run yields "Invoice", "Acme"; an extra value would lengthen the array
                    // and fail the equality check.
                    return new[] { run.Repository.GetTemplate(entry.TemplateId).Name }.Concat(entry.Fields["Customer"].Select(value => (string)value)).ToArray();
                }
            }

            /// <summary>The template name the step reports when the entry already has the template it assigns.</summary>
            public string AssignTheTemplateTheEntryHas()
            {
                using (DesignedRun run = new DesignedRun(19117))
                {
                    run.Repository.AddField("Customer", 1);
                    Entry entry = run.Repository.Create(null, run.Repository.Root, "Bill", EntryKind.Document, false);
                    // AddTemplate returns the new template, and its Id is set on the entry before
                    // the workflow is designed, so the step assigns a template the entry already
                    // has.
                    run.Repository.SetTemplate(null, entry, run.Repository.AddTemplate("Invoice", "Customer").Id);
                    AssignTemplateActivityProxy assign = new AssignTemplateActivityProxy { DisplayName = "Assign", ProfileId = run.Profile.ProfileId };
                    assign.Template = new TemplateProxyOptions { Action = AssignTemplateAction.AssignByName, TemplateName = "Invoice" };
                    LfSequentialWorkflowProxy designed = run.Design(assign);
                    System.Workflow.ComponentModel.Activity root = run.Complete(designed, entry).WorkflowDefinition;
                    // The token name joins the step's DisplayName and the property with an
                    // underscore, and is resolved against the completed workflow's root.
                    return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Assign_Template Name)");
                }
            }
        }

        [Fact]
        public void ValueTypedForATemplateFieldIsAssignedWithTheTemplate()
        {
            Assert.Equal(new[] { "Invoice", "Acme" }, ManagementHost.InServerDomain<IsolatedRun>("Assign").AssignTypedValue());
        }

        [Fact]
        public void AssigningTheTemplateTheEntryHasReportsThatTemplate()
        {
            Assert.Equal("Invoice", ManagementHost.InServerDomain<IsolatedRun>("Assign").AssignTheTemplateTheEntryHas());
        }

        [Fact]
        public void NumberValueWithMoreThanFiveDecimalsIsRefused()
        {
            // The current culture is saved and replaced with the invariant one so the dot in
            // "12.34567" is read as the decimal separator on any machine; the finally block
            // restores it even when an assertion throws.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                FieldDefinition amount = new FieldDefinition("Amount") { FieldType = Obnevio.ComponentModel.FieldType.Decimal };
                string error;
                // Five decimals pass and six fail, which puts the limit exactly at five; the error
                // text is not checked.
                Assert.True(new FieldValidation().ValidateField(amount, "12.34567", out error));
                Assert.False(new FieldValidation().ValidateField(amount, "12.345678", out error));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        internal static IEnumerable<System.Windows.Forms.Control> All(System.Windows.Forms.Control parent)
        {
            // Recurses through Controls and yields each child before its own descendants, so every
            // level is reached depth first; the parent itself is never yielded.
            return parent.Controls.Cast<System.Windows.Forms.Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }
    }
}
