/*
 * Property editor for auto-reply options: it shows a summary in a rich text box and opens a dialog
 * to edit the options. ShowEditor stores a new Value only when the dialog's result differs from
 * the current one, and WriteValueText renders the options' message lines with the colours and
 * fonts InitializeWriter registers, or asks for the disable message when auto-reply is off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exchange.UI
{
    public partial class CreateAutoReplyEditControl : CreateExchangeItemEditControl
    {
        #region Constants

        /// <summary>
        /// Keys under which InitializeWriter registers the bold and regular fonts and the blue and
        /// black colours that WriteValueText uses.
        /// </summary>
        private const string FieldFontKey = "FieldFontKey";
        private const string ListFontKey = "ListFontKey";

        private const string ListColorKey = "ListColorKey";
        private const string FieldColorKey = "FieldColorKey";

        #endregion Constants

        #region Public Methods

        public CreateAutoReplyEditControl()
        {
            InitializeComponent();
            this.BlankValueMessage = Obnevio.Workflow.Resources.AutoReplyActivity_DisableMessage;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Gets the type of the expected value.
        /// </summary>
        /// <value>The type of the expected value.</value>
        public override Type ExpectedValueType
        {
            get { return typeof(CreateAutoReplyOptions); }
        }

        /// <summary>
        /// Shows the editor and updates the value if the OK button is pressed.
        /// </summary>
        protected override void ShowEditor()
        {
            Cursor.Current = Cursors.WaitCursor;
            this.Focus();

            try
            {
                CreateAutoReplyOptions options = (CreateAutoReplyOptions)Value;
                using (CreateAutoReplyDialog dialog = new CreateAutoReplyDialog(Context, options))
                {
                    dialog.ReadOnly = ReadOnly;
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        CreateAutoReplyOptions updatedOptions = dialog.DialogFieldsToOptions();
                        // The original SmtpAddress is copied into the dialog's result, so it
                        // survives the edit and does not count as a difference in the comparison
                        // below.
                        updatedOptions.SmtpAddress = options.SmtpAddress;
                        if (!updatedOptions.Equals(options))
                        {
                            this.Value = updatedOptions;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while opening or reading the dialog are shown to the user instead of
                // propagating.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Initializes the RTF writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void InitializeWriter(Obnevio.RtfWriter writer)
        {
            base.InitializeWriter(writer);
            writer.SetColor(FieldColorKey, Color.Blue);
            writer.SetColor(ListColorKey, Color.Black);
            writer.SetFont(FieldFontKey, new Font(this.TextBox.Font, FontStyle.Bold));
            writer.SetFont(ListFontKey, new Font(this.TextBox.Font, FontStyle.Regular));
        }

        /// <summary>
        /// Writess the value to the RTF constructor.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void WriteValueText(Obnevio.RtfWriter writer, out bool showBlankValueMessage)
        {
            // Replaces the base rendering completely, so no item-type header is written.
            // GetMessage yields (text, isField) pairs: fields are blue bold, other lines black
            // regular. Every pair after the first is preceded by a space in the mini line-break
            // font and a line break, and a field gets one more break. E.g.
            // [(A,true),(b,false),(C,true)] gives A, mini space, break, b, mini space, break,
            // break, C, then the final break.
            CreateAutoReplyOptions options = (CreateAutoReplyOptions)Value;
            if (options.AutoReplyState == OutOfOfficeState.Disabled)
            {
                showBlankValueMessage = true;
                return;
            }
            showBlankValueMessage = false;
            bool first = true;
            foreach (Tuple<string, bool> tuple in options.GetMessage())
            {
                if (!first)
                {
                    writer.Add(" ", RtfWriter.DefaultColorKey, "MiniLineBreakFontKey");
                    writer.AddLineBreak();
                }
                if (tuple.Item2)
                {
                    if (!first)
                    {
                        writer.AddLineBreak();
                    }
                    writer.Add(tuple.Item1, FieldColorKey, FieldFontKey);
                }
                else
                {
                    writer.Add(tuple.Item1, ListColorKey, ListFontKey);
                }
                first = false;
            }
            writer.AddLineBreak();
        }

        #endregion Private Methods
    }
}
