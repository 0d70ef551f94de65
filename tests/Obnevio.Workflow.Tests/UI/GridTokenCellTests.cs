using System.Collections.Generic;
using Obnevio.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // A grid cell of choices is edited as a checked list; a value that is one entry other than
    // the choices (a token) is edited as text instead. What the editor is given is what it gives back.
    public class GridTokenCellTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void CheckedListCellEditorKeepsCheckedChoicesAndTokenText()
        {
            using (DataGridViewCheckedListWithTokensMenuEditingControl editor = new DataGridViewCheckedListWithTokensMenuEditingControl())
            {
                editor.Items.AddRange(new object[] { "Red", "Green", "Blue" });

                editor.EditingControlFormattedValue = new List<string> { "Blue", "Red" };
                Assert.Equal(new[] { "Red", "Blue" }, (List<string>)editor.EditingControlFormattedValue);

                editor.EditingControlFormattedValue = new List<string> { "%(Color)" };
                Assert.Equal(new[] { "%(Color)" }, (List<string>)editor.EditingControlFormattedValue);

                editor.EditingControlFormattedValue = new List<string> { "Green" };
                Assert.Equal(new[] { "Green" }, (List<string>)editor.EditingControlFormattedValue);
            }
        }
    }
}
