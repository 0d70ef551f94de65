using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using Microsoft.CSharp;
using Obnevio.ComponentModel;
using Obnevio.Project.Script;
using Obnevio.Project.Script.Runtime;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Designer.Scripting;

namespace Obnevio.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// Turns a designer source (.wfx) into the workflow assembly that the server stores and the
    /// runtime loads: the design-time activities are read, published into the runtime activities
    /// they stand for, and the runtime tree is kept as workflow markup in one class, named after the
    /// workflow id, deriving from the root activity's type. The class's constructor rebuilds the tree
    /// from the markup (WorkflowMarkup.Load), so the assembly's first type is the workflow type.
    /// </summary>
    public static class WorkflowCompiler
    {
        public static CompileResult Compile(CompilerCommandLine commandLine)
        {
            CompileResult result = new CompileResult();
            try
            {
                if (!string.IsNullOrEmpty(commandLine.CultureInfo))
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(commandLine.CultureInfo);
                List<string> references = LoadReferences(commandLine.ReferenceFile);

                // Read as the designer reads a workflow file: the root within its workflow, whose token service the activities ask.
                IWorkflow designed;
                using (XmlReader reader = XmlReader.Create(commandLine.WfxFile, new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true, CheckCharacters = false }))
                {
                    designed = WorkflowSerializer.Instance.ReadWorkflowFromXml(reader);
                }
                ActivityProxyEx root = (ActivityProxyEx)designed.RootActivity;
                result.Name = root.DisplayName;
                result.Description = root.Description.Description;
                result.WorkflowId = int.Parse(commandLine.WorkflowId, CultureInfo.InvariantCulture);

                Activity workflow = new ProxyPublisher().Publish(root);
                StringBuilder markup = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(markup, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    new WorkflowMarkupSerializer().Serialize(writer, workflow);
                }
                CompileAssembly(result, commandLine, workflow.GetType(), markup.ToString(), references);
                CompileScripts(result, designed, AllowedScriptReferences.Load(commandLine.ScriptReferencesFile));
            }
            catch (Exception exception)
            {
                result.Exceptions.Add(exception);
            }
            result.Success = result.Exceptions.Count == 0;
            return result;
        }

        private static List<string> LoadReferences(string referenceFile)
        {
            List<string> references = new List<string>();
            if (string.IsNullOrEmpty(referenceFile) || new FileInfo(referenceFile).Length == 0)
                return references;
            using (XmlReader reader = XmlReader.Create(referenceFile))
            {
                foreach (string path in AssemblyList.Load(reader).Assemblies)
                {
                    if (File.Exists(path))
                        references.Add(Assembly.LoadFrom(path).Location);
                }
            }
            return references;
        }

        private static void CompileAssembly(CompileResult result, CompilerCommandLine commandLine, Type rootType, string markup, List<string> references)
        {
            string className = "Workflow" + result.WorkflowId.ToString("D10", CultureInfo.InvariantCulture);
            string source = string.Format(CultureInfo.InvariantCulture,
                "[assembly: System.Reflection.AssemblyVersion(\"{0}\")]\n" +
                "namespace Obnevio.Workflow.DynamicallyGenerated\n{{\n" +
                "public sealed class {1} : global::{2}\n{{\n" +
                "    public {1}() {{ global::{3}.Load(this, @\"{4}\"); }}\n}}\n}}\n",
                commandLine.Version, className, rootType.FullName, typeof(WorkflowMarkup).FullName, markup.Replace("\"", "\"\""));

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            CompilerParameters parameters = new CompilerParameters
            {
                OutputAssembly = Path.Combine(folder, result.WorkflowId.ToString("D10", CultureInfo.InvariantCulture) + ".dll"),
                GenerateInMemory = false
            };
            parameters.ReferencedAssemblies.Add("System.dll");
            // The root type's base types (SequentialWorkflow : SequenceActivity : ...) are needed too.
            for (Type type = rootType; type != null; type = type.BaseType)
                references.Add(type.Assembly.Location);
            foreach (Assembly assembly in new[] { typeof(Activity).Assembly, typeof(WorkflowMarkup).Assembly })
            {
                if (!parameters.ReferencedAssemblies.Contains(assembly.Location))
                    parameters.ReferencedAssemblies.Add(assembly.Location);
            }
            foreach (string reference in references)
            {
                if (!parameters.ReferencedAssemblies.Contains(reference))
                    parameters.ReferencedAssemblies.Add(reference);
            }

            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults compiled = provider.CompileAssemblyFromSource(parameters, source);
                foreach (CompilerError error in compiled.Errors)
                {
                    Exception exception = new InvalidOperationException(error.ToString());
                    if (error.IsWarning)
                        result.Warnings.Add(exception);
                    else
                        result.Exceptions.Add(exception);
                }
            }
            result.OutputFile = parameters.OutputAssembly;
        }

        /// <summary>
        /// The script steps' scripts: per language, the steps' folders are built within the workflow's script
        /// project (whose references the steps set) into CSharpScriptAssembly or VBScriptAssembly. A reference the
        /// server does not allow is an error.
        /// </summary>
        private static void CompileScripts(CompileResult result, IWorkflow workflow, AllowedScriptReferences allowed)
        {
            LfSequentialWorkflowProxyBase designed = workflow.RootActivity as LfSequentialWorkflowProxyBase;
            if (designed == null)
                return;
            foreach (IScriptProject project in designed.ScriptProjects)
            {
                IWFScriptActivity[] steps = workflow.GetAllActivities().OfType<IWFScriptActivity>().Where(step => step.Language == project.Language).ToArray();
                if (steps.Length == 0)
                    continue;
                foreach (IWFScriptActivity step in steps)
                    ScriptProjectBuilder.AddItem(project, step.ScriptFolders[project.Language]);
                foreach (IScriptReference reference in project.ReferencesFolder.References)
                {
                    if (!allowed.Allows(reference.FullName))
                        result.Exceptions.Add(new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The scripts reference {0}, which the server does not allow.", reference.FullName)));
                }
                CompilerResults compiled = ScriptCompiler.Compile(project);
                foreach (CompilerError error in compiled.Errors)
                    (error.IsWarning ? result.Warnings : result.Exceptions).Add(new InvalidOperationException(error.ToString()));
                if (project.Language == ScriptLanguage.CSharp)
                    result.CSharpScriptAssembly = compiled.PathToAssembly;
                else
                    result.VBScriptAssembly = compiled.PathToAssembly;
            }
        }
    }

    /// <summary>
    /// What a compiled workflow's constructor calls: the workflow markup is read into the workflow
    /// being made, which stands for the markup's root activity.
    /// </summary>
    public static class WorkflowMarkup
    {
        public static void Load(Activity workflow, string markup)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(markup)))
            {
                new IntoSerializer(workflow).Deserialize(reader);
            }
        }

        private sealed class IntoSerializer : WorkflowMarkupSerializer
        {
            private Activity target;

            public IntoSerializer(Activity target)
            {
                this.target = target;
            }

            protected override object CreateInstance(WorkflowMarkupSerializationManager serializationManager, Type type)
            {
                Activity workflow = this.target;
                this.target = null;
                return workflow != null && type.IsInstanceOfType(workflow) ? workflow : base.CreateInstance(serializationManager, type);
            }
        }
    }

    /// <summary>
    /// Publishes design-time activities into the runtime activities their classes name
    /// ([ProxyFor]): the runtime tree is made first, one activity per enabled design-time activity,
    /// named by its safe name; then each design-time activity publishes its values into its own.
    /// </summary>
    internal sealed class ProxyPublisher : IWorkflowProxyPublisher
    {
        private readonly Dictionary<IActivityProxyEx, Activity> activities = new Dictionary<IActivityProxyEx, Activity>();
        private readonly Stack<object> context = new Stack<object>();
        private readonly TokenBindingMap tokens = new TokenBindingMap();

        public Stack<object> Context
        {
            get { return this.context; }
        }

        /// <summary>The runtime tree; then each published activity's tokens go into the root's token bindings (PublishToken).</summary>
        public Activity Publish(IActivityProxyEx rootProxy)
        {
            Activity workflow = this.Create(rootProxy);
            rootProxy.Publish(this);
            workflow.SetValue(TokenBindingMap.TokenBindingMapProperty, this.tokens);
            foreach (ActivityProxyEx proxy in this.activities.Keys.OfType<ActivityProxyEx>().ToList())
            {
                foreach (Token token in ActivityTokenUtil.GetDeclaredTokens(proxy, CultureInfo.CurrentUICulture))
                    proxy.PublishToken(this, token);
            }
            return workflow;
        }

        private Activity Create(IActivityProxyEx proxy)
        {
            ProxyForAttribute proxyFor = (ProxyForAttribute)Attribute.GetCustomAttribute(proxy.GetType(), typeof(ProxyForAttribute), true);
            if (proxyFor == null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The activity {0} ({1}) names no runtime activity.", proxy.DisplayName, proxy.GetType().Name));
            Activity activity = (Activity)Activator.CreateInstance(proxyFor.ActivityType);
            activity.Name = proxy.SafeName;
            this.activities[proxy] = activity;
            ICompositeActivityProxyEx composite = proxy as ICompositeActivityProxyEx;
            if (composite != null)
            {
                // A loop runs its children in the container it names (the for-each body).
                CompositeActivity holder = (CompositeActivity)activity;
                CompositeActivityProxyEx container = (proxy as CompositeActivityProxyEx)?.CreatePublishedChildContainer();
                if (container != null)
                {
                    Activity body = this.Create(container);
                    holder.Activities.Add(body);
                    holder = (CompositeActivity)body;
                }
                // A business process runs its steps in its root sequence, which records the process instance.
                else if ((proxy as ISupportBusinessProcessOptions)?.Options?.Enabled == true)
                {
                    Activity process = new BusinessProcessRootSequence { Name = proxy.SafeName + "_BusinessProcess" };
                    holder.Activities.Add(process);
                    holder = (CompositeActivity)process;
                }
                foreach (IActivityProxyEx child in composite.Children)
                {
                    if (child.Enabled)
                        holder.Activities.Add(this.Create(child));
                }
            }
            return activity;
        }

        private Activity ActivityOf(IActivityProxyEx proxy)
        {
            Activity activity;
            if (!this.activities.TryGetValue(proxy, out activity))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The activity {0} is not part of the published workflow.", proxy.DisplayName));
            return activity;
        }

        public void AssignToProperty(IActivityProxyEx proxy, string property, object value)
        {
            Activity activity = this.ActivityOf(proxy);
            DependencyProperty dependencyProperty = DependencyProperty.FromName(property, activity.GetType());
            if (dependencyProperty != null)
                activity.SetValue(dependencyProperty, value);
            else
                activity.GetType().GetProperty(property).SetValue(activity, value);
        }

        public void SetDependencyProperty(IActivityProxyEx proxy, DependencyProperty property, object value)
        {
            this.ActivityOf(proxy).SetValue(property, value);
        }

        public void AddBinding(IActivityProxyEx proxy, string property, Type bindingType, string sourceActivity, string sourceProperty)
        {
            this.AddBinding(this.ActivityOf(proxy), property, bindingType, sourceActivity, sourceProperty);
        }

        public void AddBinding(string proxy, string property, Type bindingType, string sourceActivity, string sourceProperty)
        {
            Activity activity = null;
            foreach (Activity each in this.activities.Values)
            {
                if (each.Name == proxy)
                    activity = each;
            }
            if (activity == null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The activity {0} is not part of the published workflow.", proxy));
            this.AddBinding(activity, property, bindingType, sourceActivity, sourceProperty);
        }

        /// <summary>The property is the activity's own, or one attached by the bound value's type (EntryInformation82, CookieJar, ...).</summary>
        private void AddBinding(Activity activity, string property, Type bindingType, string sourceActivity, string sourceProperty)
        {
            DependencyProperty dependencyProperty = DependencyProperty.FromName(property, activity.GetType());
            if (dependencyProperty == null && bindingType != null)
                dependencyProperty = DependencyProperty.FromName(property, bindingType);
            activity.SetBinding(dependencyProperty, new ActivityBind(sourceActivity, sourceProperty));
        }

        public void AddBinding(IActivityProxyEx proxy, string property, IActivityProxyEx source, string sourceProperty)
        {
            this.AddBinding(proxy, property, null, source.SafeName, sourceProperty);
        }

        public void AddBinding(IActivityProxyEx proxy, string property, Type bindingType, IActivityProxyEx source, string sourceProperty)
        {
            this.AddBinding(proxy, property, bindingType, source.SafeName, sourceProperty);
        }

        /// <summary>
        /// A token that reads a value of the runtime tree: its name ("Activity_Name") and the path it reads
        /// ("Activity.Property.Part") go into the root's token bindings, which the runtime's token manager resolves.
        /// A token without a path is one the running activity sets itself.
        /// </summary>
        public void AddToken(string name, string activityName, Type tokenType, string bindingPath)
        {
            if (!string.IsNullOrEmpty(bindingPath))
                this.tokens[new Token(activityName, name, tokenType).FullName] = bindingPath;
        }

        public void AddToken(Token token)
        {
            this.AddToken(token.Name, token.ActivityName, token.TokenType, token.Expression);
        }

        /// <summary>
        /// An activity of the workflow published under the name, found among those published; asked to
        /// create, one named so that its owner publishes later (ActivityPublisher names its steps as given).
        /// </summary>
        public IActivityProxyEx GetDynamicActivity(IActivityProxyEx owner, string name, bool create)
        {
            foreach (IActivityProxyEx proxy in this.activities.Keys)
            {
                if (proxy.SafeName == name)
                    return proxy;
            }
            if (!create)
                return null;
            SequentialWorkflowActivityProxy named = new SequentialWorkflowActivityProxy();
            named.InitializeDynamicActivity(owner.RootActivity, name);
            return named;
        }

        public void AddDynamicActivity(IActivityProxyEx owner, IActivityProxyEx activity)
        {
            ((CompositeActivity)this.ActivityOf(owner)).Activities.Add(this.Create(activity));
        }
    }
}
