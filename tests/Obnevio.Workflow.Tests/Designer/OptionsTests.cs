using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Designer.Options;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // Tools > Options: the designer's general page shows the settings and gives back those the user changed when applied.
    public class OptionsTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void AChangeOnTheGeneralPageReachesTheSettingsWhenApplied()
        {
            WFSettings.Current = new WFSettings { RecentFilesToShow = 3 };
            using (var dialog = new OptionsDialog(new[] { typeof(DUIOptions) }))
            {
                dialog.SelectPage(typeof(DUIOptions));
                var count = (NumericUpDown)dialog.CurrentPage.Controls.Find("uxRecentFilesCount", true).Single();
                Assert.Equal(3, count.Value);
                count.Value = 7;
                Assert.True(dialog.CurrentPage.IsDirty);
                Assert.Equal(3, WFSettings.Current.RecentFilesToShow);

                dialog.Apply();
                Assert.Equal(7, WFSettings.Current.RecentFilesToShow);
                Assert.False(dialog.CurrentPage.IsDirty);
            }
        }
    }
}
