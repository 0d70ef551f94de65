/*
 * Print view of the conditional sequence, using dashed connecting lines to match the on-screen
 * view.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.UI
{
    internal class PrintableConditionalSequenceActivityUI : PrintableCompositeActivityUI
    {
        public PrintableConditionalSequenceActivityUI(ICompositeActivityProxyEx activity) : base(activity)
        {
            this.DrawConnectingLinesDashed = true;
        }
    }
}
