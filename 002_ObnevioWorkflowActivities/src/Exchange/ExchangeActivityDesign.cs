/*
 * A modal property-grid editor for auto-reply options, and a holder of a category key string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.Exchange.UI;

namespace Obnevio.Workflow.Activities.Exchange
{
    /// <summary>Edits a <see cref="CreateAutoReplyOptions"/> value in the auto-reply dialog.</summary>
    public class CreateAutoReplyOptionsEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A missing or foreign value opens the dialog with new default options. Cancel returns
            // the original value unchanged, and the dialog is disposed either way.
            using (CreateAutoReplyDialog dialog = new CreateAutoReplyDialog(context, value as CreateAutoReplyOptions ?? new CreateAutoReplyOptions()))
                return dialog.ShowDialog() == DialogResult.OK ? dialog.DialogFieldsToOptions() : value;
        }
    }

    /// <summary>The texts the Exchange task activities' attributes name by key.</summary>
    public static class ActivityResources
    {
        public const string CatMiscellaneous = "Miscellaneous";
    }
}
