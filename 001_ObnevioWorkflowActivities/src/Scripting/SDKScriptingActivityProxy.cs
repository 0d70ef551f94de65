/*
 * Design-time proxy for the script task activity that keeps each script project referencing the
 * RepositoryAccess assembly and builds the default script for the activity. Initialize walks every
 * script project of the root workflow and registers version 10.4 of that assembly. It also passes
 * the full names of four older versions along with it. GenerateDefaultScript then reads the
 * references of the project for the activity's language. The first recognised older version it
 * finds picks the base class the default script derives from.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using Obnevio.RepositoryAccess;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Project.Script;

namespace Obnevio.Workflow.Activities.Scripting
{
    [SRDisplayName("SDKScriptingActivity_Name")]
    [SRDescription("SDKScriptingActivity_Desc")]
    [CommonWorkflowCategory("CategoryWorkflow")]
    [ProxyFor(typeof(ScriptTaskActivity))]
    [DefaultProperty("ScriptFolders")]
    [SRBitmap("code")]
    [HelpTopic("SDK Script")]
    public class SDKScriptingActivityProxy : ScriptingActivityProxy
    {
        /// <summary>
        /// Base class names for generated scripts; GenerateDefaultScript chooses among the RA ones
        /// and uses RA104BaseType when no older reference is found.
        /// </summary>
        public const string SDK83BaseType = "SDKScriptClass83";
        public const string SDK90BaseType = "SDKScriptClass90";
        public const string RA91BaseType = "RAScriptClass91";
        public const string RA92BaseType = "RAScriptClass92";
        public const string RA100BaseType = "RAScriptClass100";
        public const string RA102BaseType = "RAScriptClass102";
        public const string RA104BaseType = "RAScriptClass104";
        [Browsable(false)]
        public override bool RequiresProfile
        {
            get { return true; }
        }

        public override void Initialize(IWorkflow workflow)
        {
            // The base call runs first, so base initialization is complete before references are
            // changed.
            base.Initialize(workflow);

            LfSequentialWorkflowProxyBase rootActivity = workflow.RootActivity as LfSequentialWorkflowProxyBase;
            // Workflows whose root is not an LfSequentialWorkflowProxyBase get no reference
            // changes.
            if (rootActivity != null)
            {
                foreach (IScriptProject project in rootActivity.ScriptProjects)
                {
                    // Each project gets the 10.4 name as the reference, together with the full
                    // names of versions 10.2, 10.0, 9.1 and 9.2.
                    SetAssemblyAsReference(
                        new AssemblyName("Obnevio.RepositoryAccess, Version=10.4.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6"),
                        project.ReferencesFolder,
                        new string[]
                        {
                            "Obnevio.RepositoryAccess, Version=10.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6",
                            "Obnevio.RepositoryAccess, Version=10.0.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6",
                            "Obnevio.RepositoryAccess, Version=9.1.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6",
                            "Obnevio.RepositoryAccess, Version=9.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6",
                        });
                }
            }

        }

        protected override IScriptDocument GenerateDefaultScript()
        {
            // RA104BaseType is kept when the root is not an LfSequentialWorkflowProxyBase or no
            // reference matches one of the four older full names.
            string baseClass = RA104BaseType;
            string referenceNameSpace = "Obnevio.RepositoryAccess";

            LfSequentialWorkflowProxyBase rootActivity = RootActivity as LfSequentialWorkflowProxyBase;
            if (rootActivity != null)
            {
                // Only the project for this activity's Language is inspected, not every script
                // project.
                IScriptProject project = rootActivity.ScriptProjects[this.Language];
                foreach (IScriptReference reference in project.ReferencesFolder.References)
                {
                    // The loop stops at the first matching reference, so the reference order
                    // decides when several match. For example, a project whose references list
                    // 10.0 before 9.1 gets RA100BaseType.
                    if (reference.FullName == "Obnevio.RepositoryAccess, Version=9.1.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                    {
                        baseClass = RA91BaseType;
                        break;
                    }
                    else if (reference.FullName == "Obnevio.RepositoryAccess, Version=9.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                    {
                        baseClass = RA92BaseType;
                        break;
                    }
                    else if (reference.FullName == "Obnevio.RepositoryAccess, Version=10.0.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                    {
                        baseClass = RA100BaseType;
                        break;
                    }
                    else if (reference.FullName == "Obnevio.RepositoryAccess, Version=10.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6")
                    {
                        baseClass = RA102BaseType;
                        break;
                    }
                }
            }

            // The chosen base class and the RepositoryAccess namespace are the only inputs given;
            // both leading arguments are null.
            return CreateDefaultScript(null, null, baseClass, new string[] { referenceNameSpace });
        }
    }
}
