using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Workflow.ComponentModel;
using Microsoft.CSharp;

namespace Obnevio.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// Writes a designed workflow as C#: its design-time activities are published into the runtime
    /// tree (as the workflow compiler does), and one class, deriving from the root activity's type
    /// and named after the workflow, builds that tree in its constructor: each activity made and
    /// named, its dependency properties that hold a value other than their default set: a literal
    /// or an enum value, an ActivityBind where it is bound, an object made with its public settable
    /// properties; what cannot be written so is named in a comment.
    /// </summary>
    public static class WorkflowCodeWriter
    {
        public static void Write(ICompositeActivityProxyEx root, string fileName)
        {
            Activity workflow = new ProxyPublisher().Publish(root);
            string className = CodeIdentifier(root.DisplayName);
            CodeTypeDeclaration type = new CodeTypeDeclaration(className) { IsClass = true, IsPartial = true };
            type.BaseTypes.Add(Reference(workflow.GetType()));
            CodeConstructor constructor = new CodeConstructor { Attributes = MemberAttributes.Public };
            WriteProperties(constructor.Statements, new CodeThisReferenceExpression(), workflow);
            WriteChildren(constructor.Statements, new CodeThisReferenceExpression(), workflow);
            type.Members.Add(constructor);
            CodeNamespace space = new CodeNamespace();
            space.Types.Add(type);
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(space);
            using (StreamWriter writer = new StreamWriter(fileName))
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
                provider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions { BracingStyle = "C" });
        }

        private static void WriteChildren(CodeStatementCollection statements, CodeExpression parent, Activity activity)
        {
            CompositeActivity composite = activity as CompositeActivity;
            if (composite == null)
                return;
            foreach (Activity child in composite.Activities)
            {
                string variable = Unique(statements, CodeIdentifier(child.Name));
                statements.Add(new CodeVariableDeclarationStatement(Reference(child.GetType()), variable, new CodeObjectCreateExpression(Reference(child.GetType()))));
                CodeExpression reference = new CodeVariableReferenceExpression(variable);
                statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(reference, "Name"), new CodePrimitiveExpression(child.Name)));
                WriteProperties(statements, reference, child);
                WriteChildren(statements, reference, child);
                statements.Add(new CodeMethodInvokeExpression(new CodePropertyReferenceExpression(parent, "Activities"), "Add", reference));
            }
        }

        /// <summary>The dependency properties the activity's type (and its bases) declare as public static fields.</summary>
        private static void WriteProperties(CodeStatementCollection statements, CodeExpression target, Activity activity)
        {
            foreach (FieldInfo field in activity.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
            {
                DependencyProperty property = field.GetValue(null) as DependencyProperty;
                if (property == null || property.Name == "Name")
                    continue;
                object value = activity.GetValueBase(property);
                if (value == null || Equals(value, property.DefaultMetadata.DefaultValue))
                    continue;
                CodeExpression propertyField = new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(Reference(field.DeclaringType)), field.Name);
                ActivityBind bind = value as ActivityBind;
                CodeExpression expression = bind != null ? null : ValueOf(value, statements, CodeIdentifier(activity.Name + property.Name), 0);
                if (bind != null)
                    statements.Add(new CodeMethodInvokeExpression(target, "SetBinding", propertyField, new CodeObjectCreateExpression(typeof(ActivityBind), new CodePrimitiveExpression(bind.Name), new CodePrimitiveExpression(bind.Path))));
                else if (expression != null)
                    statements.Add(new CodeMethodInvokeExpression(target, "SetValue", propertyField, expression));
                else
                    statements.Add(new CodeCommentStatement(string.Format("{0}.{1}: a {2} value, not written as code", activity.Name, property.Name, value.GetType().FullName)));
            }
        }

        /// <summary>
        /// The value as code: a literal, an enum value, or an object made with its public
        /// parameterless constructor and its public settable properties that differ from a new
        /// one's set (in variables named after the hint); null where it cannot be written so.
        /// </summary>
        private static CodeExpression ValueOf(object value, CodeStatementCollection statements, string hint, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive)
                return new CodePrimitiveExpression(value);
            Type type = value.GetType();
            if (type.IsEnum)
                return new CodeCastExpression(Reference(type), new CodePrimitiveExpression(Convert.ChangeType(value, Enum.GetUnderlyingType(type))));
            if (depth > 3 || !type.IsPublic || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            object fresh = Activator.CreateInstance(type);
            hint = Unique(statements, hint);
            statements.Add(new CodeVariableDeclarationStatement(Reference(type), hint, new CodeObjectCreateExpression(Reference(type))));
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                    continue;
                object propertyValue = property.GetValue(value, null);
                if (Equals(propertyValue, property.GetValue(fresh, null)))
                    continue;
                CodeExpression expression = ValueOf(propertyValue, statements, hint + property.Name, depth + 1);
                if (expression != null)
                    statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(hint), property.Name), expression));
                else
                    statements.Add(new CodeCommentStatement(string.Format("{0}.{1}: a {2} value, not written as code", hint, property.Name, propertyValue.GetType().FullName)));
            }
            return new CodeVariableReferenceExpression(hint);
        }

        /// <summary>The name, or the name with a number, that no variable of the statements has yet.</summary>
        private static string Unique(CodeStatementCollection statements, string name)
        {
            string unique = name;
            for (int i = 1; statements.OfType<CodeVariableDeclarationStatement>().Any(declaration => declaration.Name == unique); i++)
                unique = name + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return unique;
        }

        private static CodeTypeReference Reference(Type type)
        {
            return new CodeTypeReference(type, CodeTypeReferenceOptions.GlobalReference);
        }

        private static string CodeIdentifier(string name)
        {
            return System.Xml.Serialization.CodeIdentifier.MakeValid(string.IsNullOrEmpty(name) ? "Workflow" : name);
        }
    }
}
