/*
 * Reuses the base web server edit control for Exchange, overriding only GetWebServiceOptions to
 * return options built by WorkflowWebServiceOptions.CreateForExchange.
 */
using System.Diagnostics.CodeAnalysis;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public class ExchangeServerEditControl : ActivityWebServerEditControl
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExchangeServerEditControl));
            this.SuspendLayout();
            // 
            // ExchangeServerEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "ExchangeServerEditControl";
            this.ResumeLayout(false);

        }
        protected override WorkflowWebServiceOptions GetWebServiceOptions()
        {
            return WorkflowWebServiceOptions.CreateForExchange();
        }
    }
}
