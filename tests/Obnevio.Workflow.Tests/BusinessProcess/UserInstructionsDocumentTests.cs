using Obnevio.Workflow.BusinessProcess.Instructions;
using Xunit;

namespace Obnevio.Workflow.Tests.BusinessProcess
{
    // The user instructions document that a business process keeps on its entity: the instructions
    // of its steps, saved as XML and loaded again.
    public class UserInstructionsDocumentTests
    {
        [Fact]
        public void StepInstructionsAddedWithTheirMessageReadBackWithIt()
        {
            UserInstructionsDocument document = new UserInstructionsDocument();
            document.AddStepInstructions("Review", 7, "Check the order", null);
            UserInstructionsDocument copy = new UserInstructionsDocument();
            copy.LoadXml(document.SaveXml());

            StepInstructions step = Assert.Single(copy.Instructions);
            Assert.Equal(new[] { "Review", "Check the order" }, new[] { step.StepName, step.Text });
        }
    }
}
