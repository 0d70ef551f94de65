/*
 * Models the try branch of a try-catch block as a sequence. It registers ExceptionCompositeProxy
 * as an allowed parent, is marked as required by that parent, does not publish its own child
 * container, and reports that it is not guaranteed to run. Renaming it regenerates the parent's
 * summary before the base change handling runs.
 */
using Obnevio.Workflow.ComponentModel;
using System.ComponentModel;
using System.Workflow.Activities;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Contains the proxy representation of the try branch of a try-catch block.
    /// </summary>
    [ProxyFor(typeof(SequenceActivity))]
    [SRDisplayName("ExceptionTryProxy_DisplayName")]
    [SRDescription("ExceptionTryProxy_Description")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [SRBitmap("exceptionTryBranch")]
    [Obnevio.ComponentModel.HelpTopic("Try Branch")]
    [BlankSummary]
    public sealed class ExceptionTryProxy : CompositeActivityProxyEx
    {
        #region Constructors

        public ExceptionTryProxy()
        {
            this.AddAllowedParentType(typeof(ExceptionCompositeProxy));

            this.IsRequiredByParent = true;
            this.PublishChildContainer = false;
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override bool IsGuaranteedToRun => false;

        #endregion

        #region Overriden Methods

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            if (property == "DisplayName" && this.Parent != null)
            {
                ((IActivityProxyEx)this.Parent).Description.RefreshSummary();
            }

            base.OnPropertyChanged(property, oldValue, newValue);
        }

        #endregion
    }
}
