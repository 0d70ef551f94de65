/*
 * Gives connection profiles their design-time behavior: a modal editor, a string converter that
 * trims server names, and a CodeDom serializer. Both the editor and the serializer rely on ToXml,
 * which wraps a profile's IXmlSerializable output in an element named after its type. The editor
 * reads that XML back into a fresh instance, so the original is untouched unless OK is pressed.
 * The serializer emits code that creates the profile and passes the XML string to a named method,
 * and Deserialize replays exactly that pattern through reflection.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Edits a connection profile in a dialog: a property grid over a copy of the profile (read
    /// back from its XML), which replaces the value when the dialog is accepted.
    /// </summary>
    public class ConnectionProfileTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Values that are not IXmlSerializable are returned unchanged and no dialog opens for
            // them.
            IXmlSerializable profile = value as IXmlSerializable;
            if (profile == null)
                return value;
            // The profile type needs a public parameterless constructor, and only the state that
            // WriteXml writes reaches the copy.
            IXmlSerializable copy = (IXmlSerializable)Activator.CreateInstance(value.GetType());
            using (XmlReader reader = XmlReader.Create(new StringReader(ConnectionProfileSerializer.ToXml(profile))))
            {
                // MoveToContent puts the reader on the wrapper element written by ToXml, which is
                // where the profile's ReadXml starts.
                reader.MoveToContent();
                copy.ReadXml(reader);
            }
            using (Form dialog = new Form())
            {
                // The title uses the type's registered class name and falls back to the bare type
                // name.
                dialog.Text = TypeDescriptor.GetClassName(value) ?? value.GetType().Name;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(360, 320);
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = copy };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(ok);
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                dialog.Controls.Add(grid);
                dialog.Controls.Add(buttons);
                // The dialog is shown through the host's editor service when one is available, and
                // otherwise as a plain modal form.
                IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                DialogResult result = service != null ? service.ShowDialog(dialog) : dialog.ShowDialog();
                // Cancel returns the original value, which tells the host nothing changed; OK
                // returns the edited copy as a new object.
                return result == DialogResult.OK ? copy : value;
            }
        }
    }

    /// <summary>A server name: whatever is typed, without surrounding blanks.</summary>
    public class ObnevioServerTypeConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            // Input that is not a string, including null, is left to StringConverter.
            return text != null ? text.Trim() : base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Writes a connection profile in designer code as a new profile filled from its XML
    /// (FromXML), under a comment that says so.
    /// </summary>
    public class ConnectionProfileSerializer : CodeDomSerializer
    {
        internal static string ToXml(IXmlSerializable profile)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                // IXmlSerializable.WriteXml writes only the inner content, so the type-named
                // element supplies the outer one; the XML declaration is omitted so that the
                // string can be embedded as a literal.
                writer.WriteStartElement(profile.GetType().Name);
                profile.WriteXml(writer);
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        public override object Serialize(IDesignerSerializationManager manager, object value)
        {
            IXmlSerializable profile = value as IXmlSerializable;
            if (profile == null)
                return null;
            // Uses a fixed variable name when the manager has no name for the value.
            string name = manager.GetName(value) ?? "connectionProfile";
            CodeStatementCollection statements = new CodeStatementCollection();
            statements.Add(new CodeCommentStatement(Obnevio.Connection.SR.ConnectionProfileSerializerComment));
            // The emitted code is a comment, a declaration that constructs the profile's type, and
            // a call of the named method with the XML as a string literal; Deserialize recognizes
            // exactly this shape.
            statements.Add(new CodeVariableDeclarationStatement(value.GetType(), name, new CodeObjectCreateExpression(value.GetType())));
            statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression(name), Obnevio.Connection.SR.ConnectionProfileSerializerFromXml, new CodePrimitiveExpression(ToXml(profile))));
            return statements;
        }

        public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
        {
            CodeStatementCollection statements = codeObject as CodeStatementCollection;
            object result = null;
            if (statements == null)
                return null;
            foreach (CodeStatement statement in statements)
            {
                CodeVariableDeclarationStatement declaration = statement as CodeVariableDeclarationStatement;
                if (declaration != null)
                {
                    // The declared type is resolved through the manager; if it is unknown, result
                    // stays null and later calls are skipped.
                    Type type = manager.GetType(declaration.Type.BaseType);
                    result = type == null ? null : Activator.CreateInstance(type);
                    if (result != null)
                        manager.SetName(result, declaration.Name);
                    continue;
                }
                CodeExpressionStatement expression = statement as CodeExpressionStatement;
                CodeMethodInvokeExpression invoke = expression == null ? null : expression.Expression as CodeMethodInvokeExpression;
                // Only a one-argument call with the expected method name, made after a successful
                // declaration, is replayed.
                if (result != null && invoke != null && invoke.Method.MethodName == Obnevio.Connection.SR.ConnectionProfileSerializerFromXml && invoke.Parameters.Count == 1)
                {
                    // The method is found by reflection with a single string parameter; if there
                    // is none, the XML is ignored and the profile stays as constructed.
                    MethodInfo fromXml = result.GetType().GetMethod(invoke.Method.MethodName, new[] { typeof(string) });
                    CodePrimitiveExpression xml = invoke.Parameters[0] as CodePrimitiveExpression;
                    if (fromXml != null && xml != null)
                        fromXml.Invoke(result, new[] { xml.Value });
                }
            }
            // If the statements declare more than one object, the last one declared is returned.
            return result;
        }
    }
}
