/*
 * Checks that a command's Enabled state comes from its Update handler each time UpdateState runs,
 * and that Execute consults that state before raising Clicked. The handlers close over local
 * flags, so changing a flag changes the next evaluation without any other call.
 */
using Obnevio.Project;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // Commands are registered with the application and take their state from their update handlers.
    public class CommandTests
    {
        [Fact]
        public void EnabledStateFollowsTheUpdateHandler()
        {
            bool documentOpen = false;
            Command save = new Command { ID = "Tests.File.Save", DisplayName = "Save" };
            save.Update += (source, e) => e.Enabled = documentOpen;
            save.UpdateState();
            Assert.False(save.Enabled);

            documentOpen = true;
            save.UpdateState();
            Assert.True(save.Enabled);
        }

        [Fact]
        public void ADisabledCommandDoesNotRun()
        {
            int runs = 0;
            bool allowed = false;
            Command delete = new Command { ID = "Tests.Edit.Delete" };
            delete.Update += (source, e) => e.Enabled = allowed;
            delete.Clicked += (sender, args) => runs++;

            // The first Execute runs while the handler reports disabled, so Clicked must not fire.
            // Only the second Execute counts, which gives one run.
            delete.Execute();
            allowed = true;
            delete.Execute();

            Assert.Equal(1, runs);
        }
    }
}
