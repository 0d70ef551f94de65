/*
 * Registers a designer-hidden proxy for DeleteShortcutsActivity that adds nothing to
 * SingleEntryActivityProxy beyond a parameterless constructor.
 */
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Routing
{
  [ProxyFor(typeof(DeleteShortcutsActivity)),Obnevio.ComponentModel.DesignerVisible(false)]
  public class DeleteShortcutsActivityProxy : SingleEntryActivityProxy
  {
    public DeleteShortcutsActivityProxy() { }
  }
}
