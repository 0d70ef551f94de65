using System;
using System.Linq;
using Obnevio.Project;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer's main window as the program sets it up: the toolbox, and the error log that
    // takes every error reported while the designer runs.
    public class DesignerWindowTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void TheToolboxOffersForEachEntryAndTheDataStepsButNoHelperProxies()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                ActivityToolbox toolbox = DUIManager.Instance.Toolbox;
                Assert.Equal("For Each Entry", toolbox.GetItemRepresentingDataKey(typeof(ForEachEntryActivityProxy).AssemblyQualifiedName).Name);
                Assert.Equal("Insert Data", toolbox.GetItemRepresentingDataKey(typeof(InsertDataActivityProxy).AssemblyQualifiedName).Name);
                Assert.Null(toolbox.GetItemRepresentingDataKey(typeof(Obnevio.Workflow.Activities.Proxies.SequenceActivityProxy).AssemblyQualifiedName));
            }
        }

        [Fact]
        public void AReportedErrorIsLoggedAndItsIdSelectsIt()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                Assert.True(form.IsActive(DUIManager.Instance.Toolbox));
                ErrorLogView log = DUIManager.Instance.ErrorLog;
                Assert.False(form.IsActive(log));

                InvalidOperationException error = new InvalidOperationException("The server did not answer");
                BaseProject.ShowErrorMessage(error, false);

                ErrorLogView.ErrorLogEntry entry = log.Entries.Last();
                Assert.Equal("The server did not answer", entry.Message);
                log.SelectedErrorId = entry.Id;
                Assert.Equal(error.HResult, log.SelectedErrorId);
            }
        }
    }
}
