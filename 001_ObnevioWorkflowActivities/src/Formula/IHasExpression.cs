/*
 * Exposes a read-only formula expression string from an implementing object.
 */
using System.Drawing.Design;
using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.Formula
{
    public interface IHasExpression
    {
        string Expression { get; }
    }
}
