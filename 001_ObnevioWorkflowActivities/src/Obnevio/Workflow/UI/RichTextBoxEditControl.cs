/*
 * Shows a property value as formatted rich text in a read-only box that acts as a clickable link
 * to an editor. Derived classes supply the content through WriteValueText, the writer setup
 * through InitializeWriter and the editor through ShowEditor. Save and Load do nothing here. Value
 * changes, refreshes and right-to-left switches all re-render through UpdateValueText, which
 * clears the shared RtfWriter and copies its RTF into the box. The box is tinted and shows a hand
 * cursor while it can be clicked, meaning not read-only or allowed to open the editor in read-only
 * mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Project;

namespace Obnevio.Workflow.UI
{
    public class RichTextBoxEditControl : EditPanelControlBase
    {
        /// <summary>
        /// Key under which the constructor registers a 4-point copy of the text box font in the
        /// writer.
        /// </summary>
        protected const string MiniLineBreakFontKey = "MiniLineBreakFontKey";

        bool isHot;
        /// <summary>
        /// When true, the editor can open even in read-only mode, and hover and click stay active.
        /// </summary>
        bool allowShowEditorInReadOnly = true;
        RtfWriter writer;
        /// <summary>
        /// Set once RightToLeft becomes Yes and never cleared here. It keeps later renders
        /// right-to-left.
        /// </summary>
        bool isActuallyRightToLeft;

        IContainer components;
        LfRichTextBox uxTextBox;
        FlowPanel uxContainer;
        Label uxBlankValueMessage;
        Panel uxTextboxContainer;

        public RichTextBoxEditControl()
        {
            InitializeComponent();

            // The writer takes its default color and font from the text box before
            // InitializeWriter runs, so derived classes can override these defaults.
            writer = new RtfWriter();
            writer.DefaultColor = uxTextBox.ForeColor;
            writer.DefaultFont = uxTextBox.Font;
            writer.SetFont(MiniLineBreakFontKey, new Font(uxTextBox.Font.FontFamily, 4));
            InitializeWriter(writer);

            Size clientSize = uxTextBox.ClientSize;
            // Centers the blank-value label over the box's client area. For example, a width of
            // 200 with a client width of 196 gives x = 2.
            int x = (uxTextBox.Width - clientSize.Width) / 2;
            int y = (uxTextBox.Height - clientSize.Height) / 2;
            uxBlankValueMessage.Bounds = new Rectangle(x, y, clientSize.Width, clientSize.Height);
        }

        protected FlowPanel Container
        {
            get
            {
                return uxContainer;
            }
        }

        protected RichTextBox TextBox
        {
            get
            {
                return uxTextBox;
            }
        }

        protected Label BlankValueLabel
        {
            get
            {
                return uxBlankValueMessage;
            }
        }

        protected string BlankValueMessage
        {
            get
            {
                return this.uxBlankValueMessage.Text;
            }
            set
            {
                this.uxBlankValueMessage.Text = value;
            }
        }

        protected bool AllowShowEditorInReadOnly
        {
            get
            {
                return allowShowEditorInReadOnly;
            }
            set
            {
                if (allowShowEditorInReadOnly != value)
                {
                    allowShowEditorInReadOnly = value;
                    UpdateHotTrackingEnabledState();
                }
            }
        }

        bool IsHot
        {
            get
            {
                return isHot;
            }
            set
            {
                if (isHot != value)
                {
                    isHot = value;
                    UpdateBackColor();
                }
            }
        }

        public override void EditProperty()
        {
            if (!ReadOnly || AllowShowEditorInReadOnly)
            {
                ShowEditor();
            }
        }

        public override void EditValue()
        {
            if(!ReadOnly || AllowShowEditorInReadOnly)
            {
                ShowEditor();
            }
            // Unlike EditProperty, this also moves to the next property, whether or not the editor
            // was shown.
            base.SelectNextProperty();
        }

        public override void Save()
        {
        }

        public override void Load()
        {
        }

        public override void RefreshValue()
        {
            base.RefreshValue();
            UpdateValueText();
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            UpdateValueText();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            UpdateBackColor();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            UpdateHotTrackingEnabledState();
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);

            if (this.RightToLeft == RightToLeft.Yes)
            {
                isActuallyRightToLeft = true;
                // Lets pending window messages run before the text is rendered right-to-left.
                Application.DoEvents();
                UpdateValueText();
            }
        }

        protected virtual void ShowEditor()
        {
        }

        protected virtual void InitializeWriter(RtfWriter writer)
        {
        }

        void UpdateHotTrackingEnabledState()
        {
            // Hover is cleared only when the control can no longer be clicked. The cursor is then
            // set to match on the control, the box and the label.
            if (ReadOnly && !AllowShowEditorInReadOnly)
            {
                IsHot = false;
            }

            Cursor = (!ReadOnly || AllowShowEditorInReadOnly) ? Cursors.Hand : Cursors.Default;
            TextBox.Cursor = Cursor;
            BlankValueLabel.Cursor = Cursor;
        }

        void UpdateBackColor()
        {
            // The tint appears only while hovered, enabled and clickable. In every other case the
            // box takes the control's back color, and the label always copies the box's color.
            if (IsHot && uxTextBox.Enabled)
            {
                if (!ReadOnly || AllowShowEditorInReadOnly)
                {
                    uxTextBox.BackColor = DrawingUtil.BlendColors(BackColor, Color.CornflowerBlue, 75);
                }
                else
                {
                    uxTextBox.BackColor = BackColor;
                }
            }
            else
            {
                uxTextBox.BackColor = BackColor;
            }

            uxBlankValueMessage.BackColor = uxTextBox.BackColor;
        }

        protected void UpdateValueText()
        {
            try
            {
                if (writer != null)
                {
                    // Once right-to-left has been set, rendering is skipped while RightToLeft
                    // reads No, so the earlier right-to-left text stays.
                    if (isActuallyRightToLeft && RightToLeft == RightToLeft.No)
                    {
                        return;
                    }

                    writer.Clear();
                    if (isActuallyRightToLeft || RightToLeft == RightToLeft.Yes)
                    {
                        writer.RightToLeft = true;
                    }
                    // With a null Value the writer stays empty after Clear, and the blank label
                    // keeps its previous visibility.
                    if (Value != null)
                    {
                        bool showBlankValueMessage;
                        WriteValueText(writer, out showBlankValueMessage);
                        uxBlankValueMessage.Visible = showBlankValueMessage;
                    }
                    uxTextBox.Rtf = writer.Rtf;
                    if (isActuallyRightToLeft)
                    {
                        uxTextBox.ScrollToCaret();
                    }
                }
            }
            catch (Exception ex)
            {
                // Rendering errors go to the diagnostic handler instead of propagating to the
                // caller.
                ExceptionHandler.DiagnosticException(ex);
            }
        }

        protected virtual void WriteValueText(RtfWriter writer, out bool showBlankValueMessage)
        {
            // The default writes nothing and hides the blank-value message.
            showBlankValueMessage = false;
        }

        void TextBox_MouseEnter(object sender, EventArgs e)
        {
            // Hover tint is only turned on when a click would open the editor.
            IsHot = !ReadOnly || AllowShowEditorInReadOnly;
        }

        void TextBox_MouseLeave(object sender, EventArgs e)
        {
            IsHot = false;
        }

        void TextBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a left click opens the editor, and only when the control has a Context.
            if (e.Button == MouseButtons.Left && this.Context != null)
            {
                if (!ReadOnly || AllowShowEditorInReadOnly)
                {
                    ShowEditor();
                }
            }
        }

        /// <summary>
        /// These label handlers mirror the text box ones because the label can cover the box when
        /// no value is shown.
        /// </summary>
        void uxNoFieldsMessage_MouseEnter(object sender, EventArgs e)
        {
            IsHot = !ReadOnly || AllowShowEditorInReadOnly;
        }

        void uxNoFieldsMessage_MouseLeave(object sender, EventArgs e)
        {
            IsHot = false;
        }

        void uxNoFieldsMessage_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && this.Context != null)
            {
                if (!ReadOnly || AllowShowEditorInReadOnly)
                {
                    ShowEditor();
                }

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label is added to the panel before the text box, which puts it in front of the box.
        /// The text box itself is read-only, so all editing goes through ShowEditor.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RichTextBoxEditControl));
            this.uxTextBox = new LfRichTextBox();
            this.uxContainer = new FlowPanel();
            this.uxTextboxContainer = new Panel();
            this.uxBlankValueMessage = new Label();
            this.uxContainer.SuspendLayout();
            this.uxTextboxContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTextBox
            // 
            this.uxTextBox.BackColor = SystemColors.Window;
            this.uxTextBox.Cursor = Cursors.Hand;
            this.uxTextBox.DetectUrls = false;
            resources.ApplyResources(this.uxTextBox, "uxTextBox");
            this.uxTextBox.Name = "uxTextBox";
            this.uxTextBox.ReadOnly = true;
            this.uxTextBox.UseInternalContextMenu = true;
            this.uxTextBox.MouseClick += new MouseEventHandler(this.TextBox_MouseClick);
            this.uxTextBox.MouseEnter += new EventHandler(this.TextBox_MouseEnter);
            this.uxTextBox.MouseLeave += new EventHandler(this.TextBox_MouseLeave);
            // 
            // uxContainer
            // 
            this.uxContainer.ArrangeByTabOrder = true;
            this.uxContainer.Controls.Add(this.uxTextboxContainer);
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.Name = "uxContainer";
            this.uxContainer.Orientation = Orientation.Vertical;
            this.uxContainer.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.Grow | FlowPanel.AutoResize.Shrink;
            this.uxContainer.ResizeControlsToFitVertically = FlowPanel.AutoResize.Grow | FlowPanel.AutoResize.Shrink;
            // 
            // uxTextboxContainer
            // 
            resources.ApplyResources(this.uxTextboxContainer, "uxTextboxContainer");
            this.uxTextboxContainer.Controls.Add(this.uxBlankValueMessage);
            this.uxTextboxContainer.Controls.Add(this.uxTextBox);
            this.uxTextboxContainer.Cursor = Cursors.Hand;
            this.uxTextboxContainer.Name = "uxTextboxContainer";
            // 
            // uxBlankValueMessage
            // 
            resources.ApplyResources(this.uxBlankValueMessage, "uxBlankValueMessage");
            this.uxBlankValueMessage.BackColor = SystemColors.Window;
            this.uxBlankValueMessage.Cursor = Cursors.Hand;
            this.uxBlankValueMessage.Name = "uxBlankValueMessage";
            this.uxBlankValueMessage.MouseClick += new MouseEventHandler(this.uxNoFieldsMessage_MouseClick);
            this.uxBlankValueMessage.MouseEnter += new EventHandler(this.uxNoFieldsMessage_MouseEnter);
            this.uxBlankValueMessage.MouseLeave += new EventHandler(this.uxNoFieldsMessage_MouseLeave);
            // 
            // RichTextBoxEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxContainer);
            this.Name = "RichTextBoxEditControl";
            this.uxContainer.ResumeLayout(false);
            this.uxTextboxContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
