// Stands in for the workflow migrators (see MigrationContext.cs).
using System;
using System.IO;
using System.Xml;
using Obnevio.Workflow.Migration.Activities;

namespace Obnevio.Workflow.Migration.Migrators
{
    /// <summary>Migrates a workflow file (.wfx): every activity element is read, its type mapped and written back.</summary>
    public class WfxMigrator
    {
        private const string DisplayNameAttribute = "DisplayName";
        /// <summary>
        /// One document per migrator: the constructor loads it, Run renames elements in place, and
        /// Save writes it, so Run comes before Save.
        /// </summary>
        private readonly XmlDocument document = new XmlDocument();

        public WfxMigrator(string sourcePath)
        {
            this.document.Load(sourcePath);
        }

        public MigrationContext Context { get; } = new MigrationContext();

        public void Run()
        {
            XmlElement root = this.document.DocumentElement;
            // An absent DisplayName on the root gives the empty string as the workflow name.
            Context.WorkflowName = root.GetAttribute(DisplayNameAttribute);
            // descendant-or-self includes the root, so a root with DisplayName is migrated as an
            // activity too.
            foreach (XmlElement element in root.SelectNodes("descendant-or-self::*[@" + DisplayNameAttribute + "]"))
            {
                MigrateActivity(element);
            }
        }

        private void MigrateActivity(XmlElement element)
        {
            string name = element.GetAttribute(DisplayNameAttribute);
            Context.OnReadingActivity(name);
            // The report starts as unchanged: the original and new type names are equal and no
            // flags are set.
            ActivityMigrationReport report = new ActivityMigrationReport { ActivityName = name, OriginalTypeName = element.LocalName, NewTypeName = element.LocalName };
            string newTypeName;
            // A mapping registered in the context takes precedence over the type lookup below.
            if (Context.TryGetMigration(element.LocalName, out newTypeName))
            {
                report.NewTypeName = newTypeName;
                report.Flags |= ActivityMigrationFlags.CustomActivityMigration;
            }
            else if (TypeGetter.GetType(element.NamespaceURI.Length == 0 ? element.LocalName : element.NamespaceURI + "." + element.LocalName) == null && !IsKnownProxyType(element.LocalName))
            {
                // Reached when TypeGetter finds no type for the name and no loaded proxy type has
                // it. Element Foo in namespace ns is looked up as "ns.Foo", or plain "Foo" with no
                // namespace. The element keeps its old name.
                report.Flags |= ActivityMigrationFlags.UnknownActivity;
            }
            // Reading and writing are reported for every activity, whether mapped or not.
            Context.OnFinishedReadingActivity(report);

            Context.OnWritingActivity(name);
            // Only a mapped name makes a new element; unknown activities stay as they are.
            if (report.NewTypeName != element.LocalName)
            {
                // An XML element can't be renamed, so one with the same prefix and namespace is
                // built and everything is moved into it.
                XmlElement renamed = this.document.CreateElement(element.Prefix, report.NewTypeName, element.NamespaceURI);
                // Each Append takes the attribute off the old element, so the loop ends when none
                // remain; children are moved the same way and keep their order.
                while (element.HasAttributes)
                    renamed.Attributes.Append(element.Attributes[0]);
                while (element.HasChildNodes)
                    renamed.AppendChild(element.FirstChild);
                element.ParentNode.ReplaceChild(renamed, element);
            }
        }

        /// <summary>A proxy type of this name is loaded (the workflow file names activities by their proxy type's name).</summary>
        private static bool IsKnownProxyType(string typeName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                // A partly loadable assembly still yields the types that did load; the ones that
                // failed are null in e.Types, hence the null check below.
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type type in types)
                {
                    // Only the short type name is compared, across all loaded assemblies, and only
                    // for types assignable to ActivityProxyEx.
                    if (type != null && type.Name == typeName && typeof(ComponentModel.ActivityProxyEx).IsAssignableFrom(type))
                        return true;
                }
            }
            return false;
        }

        public void Save(string path)
        {
            this.document.Save(path);
        }
    }

    /// <summary>The .wfi workflow format of the oldest versions: no reader of it is known here, so it is refused.</summary>
    public class WfiMigrator
    {
        private readonly string sourcePath;

        public WfiMigrator(string sourcePath)
        {
            this.sourcePath = sourcePath;
        }

        public MigrationContext Context { get; } = new MigrationContext();

        public void Run()
        {
            NotSupportedException error = new NotSupportedException(string.Format("'{0}': workflow files of the .wfi format cannot be migrated by this server.", Path.GetFileName(this.sourcePath)));
            // The error goes into the context before it is thrown, so a caller inspecting Context
            // sees it as well.
            Context.RecordError(error);
            throw error;
        }

        public void Save(string path)
        {
        }
    }

    /// <summary>Migrates a starting rule's XML: the rule format is unchanged, so the rule is read and written as it is.</summary>
    public class RuleMigrator
    {
        private readonly XmlDocument document = new XmlDocument();

        public RuleMigrator(string sourcePath)
        {
            this.document.Load(sourcePath);
        }

        public MigrationContext Context { get; } = new MigrationContext();

        public void Run()
        {
            // The root's local name is reported as the one activity read and written; the document
            // is not changed, so Save writes it back as loaded.
            string name = this.document.DocumentElement.LocalName;
            Context.OnReadingActivity(name);
            Context.OnWritingActivity(name);
        }

        public void Save(string path)
        {
            this.document.Save(path);
        }
    }
}
