using Obnevio.Project;
using Obnevio.Project.Script;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script.Runtime;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Drawing;
using Obnevio.Workflow;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Designer.Scripting;

namespace Obnevio.Workflow.Designer.Scripting
{
    public class WFScriptEditor : ScriptStudio, ILfSerializable
    {
        private IWFScriptActivity scriptActivity;
        private bool scriptHasSaved;
        private bool modified;
        private AssemblyName[] cachedReferences;

        /// <summary>
        /// Initializes a new instance of the <see cref="WFScriptEditor"/> class.
        /// </summary>
        public WFScriptEditor(IWFScriptActivity scriptActivity)
        {
            this.Icon = Resources.ScriptEditor;
            this.scriptActivity = scriptActivity;
            this.LayoutManager = DUIManager.Instance.LayoutManager;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Gets the activity that the script editor edits.
        /// </summary>
        public IWFScriptActivity Activity
        {
            get
            {
                return scriptActivity;
            }
        }

        /// <summary>
        /// Gets whether the script has been modified in light of whether it has been saved.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return modified;
            }
            protected set
            {
                // The change event is raised only on a real transition, so setting the same value
                // twice notifies once.
                if (modified != value)
                {
                    modified = value;
                    OnModifiedChanged();
                }
            }
        }

        /// <summary>
        /// Gets a dictionary of persisted settings for script studio.
        /// </summary>
        /// <returns>The dictionary of persisted LF settings.</returns>
        public override Project.Settings Settings
        {
            get
            {
                return BaseProject.Settings["Scripting"];
            }
        }

        /// <summary>
        /// A protected function that gets/sets whether the script studio form has ever been saved.
        /// Used to determine behavior when disposing, as determines whether form is modified.
        /// </summary>
        protected internal virtual bool ScriptHasSaved
        {
            get
            {
                return scriptHasSaved;
            }
            set
            {
                scriptHasSaved = value;
            }
        }

        /// <summary>
        /// Marks a script as modified.
        /// </summary>
        /// <remarks>
        /// On Expression Engine, we rely on scripting service to detect modified scripts, where we
        /// pretty much use the script script exactly as entered by user without any distortion, so we
        /// can just consider the script is modified upon form load.
        /// However on workflow, the UI code is released for each activity without caching any scripting
        /// code. This means we don't have to worry about the code distortion issue, therefore we can
        /// use the standard script studio login to test modification when calling functions to test. But
        /// this causes unecessary prompting when user closes the window even if user has made no change at
        /// all, thus we alienate this behavior.
        /// </remarks>
        public void MarkModified()
        {
            this.IsModified = true;
        }

        /// <summary>
        /// Raises the load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // This is set before base loading, so the form is already non-minimizable when the
            // base layout logic runs.
            this.MinimizeBox = false;
            base.OnLoad(e);
        }

        /// <summary>
        /// Raises the help requested event.
        /// </summary>
        /// <param name="hevent">The help event.</param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, "Script Editor", true, HelpEventSource.Designer, null);
            // Handled is set before the base call, so the base and later handlers see the request
            // as already served.
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }

        /// <summary>
        /// Raises the location changed event.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Raises the modified changed event.
        /// </summary>
        protected virtual void OnModifiedChanged()
        {
        }

        /// <summary>
        /// Creates a new script initializer for this form.
        /// </summary>
        protected override ScriptInitializer CreateInitializer()
        {
            IWFScriptActivity activity = this.Activity;
            // With no activity, the initializer gets a null runner, so every use of ScriptRunner
            // must allow for null.
            return new WFScriptInitializer(activity != null ? activity.CreateScriptRunner() : null);
        }

        /// <summary>
        /// Loads the form position from the given <paramref name="reader"/>.
        /// </summary>
        public override void LoadFormPosition(XmlReader reader)
        {
            // The form's Name is the layout key, so renaming the form orphans any saved position.
            this.LoadPosition(reader, this.Name);
        }

        /// <summary>
        /// Saves the form position to the given <paramref name="writer"/>.
        /// </summary>
        public override void SaveFormPosition(XmlWriter writer)
        {
            this.SavePosition(writer, this.Name);
        }

        /// <summary>
        /// Provides support for the script studio to resolve all custom references.
        /// </summary>
        /// <returns>The array of avaliable custom references.</returns>
        protected override AssemblyName[] OnResolveAvailableReferences()
        {
            // The list is built once per editor instance and reused on every later call, so
            // server-side changes to the references are not seen until a new editor is opened.
            if (cachedReferences != null)
                return cachedReferences;

            // The server round trip can be slow; the finally block below always restores the
            // default cursor, even if the connection or enumeration throws.
            Cursor.Current = Cursors.WaitCursor;
            List<AssemblyName> list = new List<AssemblyName>();
            try
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    foreach (ScriptReference reference in connection.Settings.Scripting.GetAllItems())
                    {
                        // Only references marked enabled on the server are offered; disabled ones
                        // are skipped without any message.
                        if (reference.Enabled == true)
                        {
                            // A bad entry shows an error and is left out, but the loop goes on, so
                            // one malformed assembly name cannot hide the other references.
                            try
                            {
                                AssemblyName name = new AssemblyName(reference.AssemblyName);
                                // The code base points at the server copy of the assembly, so it
                                // can be located without being installed locally.
                                name.CodeBase = reference.ServerPath;
                                ProcessorArchitecture arch;
                                // An architecture string that does not parse leaves the assembly
                                // name's default architecture in place rather than failing the
                                // reference.
                                if (Enum.TryParse<ProcessorArchitecture>(reference.Architecture, out arch))
                                {
                                    name.ProcessorArchitecture = arch;
                                }
                                list.Add(name);
                            }
                            catch (Exception ex)
                            {
                                BaseProject.ShowErrorMessage(ex);
                            }
                        }
                    }
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // If the connection itself throws, the exception escapes before this line, the cache
            // stays null and the next call tries the server again.
            cachedReferences = list.ToArray();
            return cachedReferences;
        }

        /// <summary>
        /// Only the window position is persisted through this interface; the version and provider
        /// are not used.
        /// </summary>
        void ILfSerializable.ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            LoadFormPosition(reader);
        }

        void ILfSerializable.WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            SaveFormPosition(writer);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Initializes the form's components.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // WFScriptEditor
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(643, 551);
            this.Name = "WFScriptEditor";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
