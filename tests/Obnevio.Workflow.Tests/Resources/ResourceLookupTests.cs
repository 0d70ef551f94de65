using System.ComponentModel;
using System.Globalization;
using Xunit;

namespace Obnevio.Workflow.Tests.Resources
{
    // Every resource set of the library answers through the class the code reads it by, instead of
    // throwing MissingManifestResourceException.
    public class ResourceLookupTests
    {
        [Fact]
        public void StringSetsAnswerWithTheTextsTheirClassesShow()
        {
            Assert.Equal("Access Rights", CommonWorkflowStrings.AccessRights);
            Assert.Equal("Link Type Does Not Exist: {0}", WorkflowErrors.LinkTypeNotExist);
            Assert.Equal("Add Page", ObnevioResources.AccessRight_AddPage);
            Assert.Equal("Action", CommonWorkflowTokens.Action);
            Assert.StartsWith("The query returned more than 1000 entries.", ActivityWarnings.TooManyEntries);
            // Two parts' classes show two texts for this key; the one its callers can format is kept.
            Assert.Equal("{0} ({1})", Obnevio.Workflow.Resources.TokenFullNameFormat);
            Assert.Equal("Annotation \"[Id]\"", TokenNameSR.GetString("AnnotationToken"));
            Assert.Equal("manage_tips", Obnevio.Workflow.Designer.InfoTips.Tip1);
        }

        [Fact]
        public void SetsWhoseClassesShowNoTextAnswerNull()
        {
            Assert.Null(Summaries.AddJournalEntry_Summary);
            // GetErrorString turns a failed lookup into "".
            Assert.Null(Obnevio.CrError.GetErrorString(Obnevio.CrErrorEnum.LFCR_E_IO));
            Assert.NotNull(Obnevio.Workflow.Subscriber.Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false));
        }

        [Fact]
        public void ImagesAndFormsFindTheirPlaceholders()
        {
            Assert.NotNull(CommonWorkflowIcons.AdvancedOptions);
            Assert.NotNull(Obnevio.Workflow.Resources.Token);
            Assert.NotNull(Obnevio.Workflow.Designer.Resources.AboutImage);
            Assert.NotNull(Resource.WFserver);
            new ComponentResourceManager(typeof(Obnevio.Workflow.Designer.UI.CreateRulePrompt)).ApplyResources(new object(), "$this");
        }
    }
}
