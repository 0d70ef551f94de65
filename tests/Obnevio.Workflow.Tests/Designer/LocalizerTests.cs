/*
 * Test of the MyUILocalizer window over a form with one button: it types the language "xx-test",
 * enters a translation in the grid row for "TestForm.uxOk", applies it to the form, clears the
 * cell and loads the dictionary back from disk. The dictionary file is deleted afterwards.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer's translation window: a translation typed for a text of a form goes onto the
    // form and into the dictionary file of the language, from which it is read back.
    public class LocalizerTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void ATranslationIsAppliedToTheFormAndReadBackFromTheDictionary()
        {
            using (Form form = new Form { Name = "TestForm", Text = "Workflow" })
            {
                Button ok = new Button { Name = "uxOk", Text = "OK" };
                form.Controls.Add(ok);
                using (MyUILocalizer localizer = new MyUILocalizer(form))
                {
                    // The language is the text of the only TextBox in the only FlowLayoutPanel,
                    // and "xx-test" keeps the dictionary away from real languages.
                    localizer.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<TextBox>().Single().Text = "xx-test";
                    DataGridView grid = localizer.Controls.OfType<DataGridView>().Single();
                    // Rows are keyed in column 0 by form name and control name joined with a dot;
                    // column 2 holds the translation.
                    DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "TestForm.uxOk");
                    row.Cells[2].Value = "D'accord";
                    try
                    {
                        localizer.ApplyDictionary();
                        Assert.Equal("D'accord", ok.Text);

                        // The cell is cleared before LoadDictionary, so the value found there
                        // afterwards came from the file.
                        row.Cells[2].Value = null;
                        localizer.LoadDictionary();
                        Assert.Equal("D'accord", row.Cells[2].Value);
                    }
                    finally
                    {
                        // The file deleted is the path CreateSettingsFile returns for
                        // "xx-test_manual.xml" in "Localization", the language name followed by
                        // "_manual.xml".
                        File.Delete(CommonWorkflowSR.Files.CreateSettingsFile("xx-test_manual.xml", "Localization", true, false));
                    }
                }
            }
        }
    }
}
