/*
 * Builds the script studio window, a tabbed form that registers itself and a project manager in
 * ScriptManager.Instance when Initialize is called. It then hands construction to the
 * ScriptInitializer it gets from CreateInitializer. That initializer makes the commands, document
 * manager, explorer, error list and find window, stores them in ScriptManager.Instance and adds
 * the windows to the form. It also builds the menus from registered command IDs, adds the tool bar
 * and docks the default layout. The form forwards its load, right-to-left, key-assignment and
 * close events to the initializer, and disposes it when closed or disposed, which unregisters the
 * studio's commands. ScriptStudioBackend exposes the form's windows as a list whose removals close
 * windows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Obnevio.Project.CommandManager;
using Obnevio.Project.TabbedUI;
using Obnevio.UI;
using Obnevio.UI.FindReplace;

namespace Obnevio.Project.Script.UI
{
    /// <summary>A script studio window; AllowTesting says whether its scripts may be test-run.</summary>
    public interface IScriptEditor
    {
        /// <summary>
        /// Read by the default key map: false leaves F5 unassigned to the test command.
        /// </summary>
        bool AllowTesting { get; }
    }

    /// <summary>The windows of a studio as a list; removing one closes it.</summary>
    public class ScriptStudioBackend
    {
        internal ScriptStudioBackend(AbstractUIForm form)
        {
            // The list is copied from form.Items when the backend is made, and
            // ScriptStudio.Backend makes a new backend on every read, so each read sees the
            // windows as they are at that moment.
            this.Items = new ItemList(form);
        }

        public IList<IBackendItem> Items { get; private set; }

        /// <summary>
        /// Re-declaring ICollection&lt;IBackendItem&gt; lets this class supply its own Remove for
        /// calls made through IList or ICollection, such as Items.Remove; other changes, such as
        /// Add, affect only the copy.
        /// </summary>
        private sealed class ItemList : List<IBackendItem>, ICollection<IBackendItem>
        {
            private readonly AbstractUIForm form;

            public ItemList(AbstractUIForm form)
                : base(form.Items)
            {
                this.form = form;
            }

            bool ICollection<IBackendItem>.Remove(IBackendItem item)
            {
                // Inside the explicit method this call binds to List<T>.Remove, not to itself, so
                // it removes the item from the copy only; the next line removes it from the form
                // and returns that result.
                this.Remove(item);
                return this.form.Items.Remove(item);
            }
        }
    }

    /// <summary>
    /// The window in which scripts of a project manager's projects are edited, built and tested: the project explorer, the
    /// documents as tabs, the error list and the other windows the initializer (CreateInitializer) gives it, with menus,
    /// tool bar and keys. The studio is ScriptManager.Instance while it is open.
    /// </summary>
    public abstract class ScriptStudio : TabbedUIForm, IScriptEditor
    {
        private ScriptInitializer initializer;

        protected ScriptStudio()
        {
            // The name keys the studio's saved layout.
            this.Name = this.GetType().Name;
            this.Text = "Script Editor";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Size = new Size(900, 650);
        }

        /// <summary>Where the studio's window layout is kept.</summary>
        public LayoutManager LayoutManager { get; set; }

        /// <summary>The studio's settings (the text editor options).</summary>
        public virtual Settings Settings
        {
            // All studios share the settings under the "ScriptStudio" key unless a derived studio
            // overrides this.
            get { return BaseProject.Settings["ScriptStudio"]; }
        }

        public virtual bool AllowTesting
        {
            get { return true; }
        }

        public ScriptStudioBackend Backend
        {
            // The backend wraps the windows present at this read, so read it again after windows
            // are added or closed.
            get { return new ScriptStudioBackend(this); }
        }

        /// <summary>
        /// Called once per Initialize, after ScriptManager.Instance already holds this form and the
        /// project manager.
        /// </summary>
        protected abstract ScriptInitializer CreateInitializer();

        /// <summary>Makes the studio ScriptManager.Instance for the manager's projects and builds its windows, menus and tool bar.</summary>
        public void Initialize(IScriptProjectManager projectManager)
        {
            // Reset drops what a previous studio left in ScriptManager.Instance; the three
            // assignments must come before the initializer is made, because it and the commands
            // read Form, ScriptEditor and ProjectManager from there.
            ScriptManager.Reset();
            ScriptManager manager = ScriptManager.Instance;
            manager.Form = this;
            manager.ScriptEditor = this;
            manager.ProjectManager = projectManager;
            // Until this is set, the key, load, right-to-left and close overrides below skip the
            // initializer.
            this.initializer = this.CreateInitializer();
            this.initializer.Initialize(this, projectManager);
        }

        /// <summary>The assemblies the projects may reference besides those they do.</summary>
        internal AssemblyName[] ResolveAvailableReferences()
        {
            // Reached from the references dialog through ScriptManager.Instance.ScriptEditor; the
            // base studio offers none, so only browsed files can be added there.
            return this.OnResolveAvailableReferences();
        }

        protected virtual AssemblyName[] OnResolveAvailableReferences()
        {
            return new AssemblyName[0];
        }

        protected override void AssignCommandKeys(CommandKeyMap keyMap)
        {
            // Keys asked for before Initialize get only the base form's assignments, because the
            // initializer is still null.
            base.AssignCommandKeys(keyMap);
            if (this.initializer != null)
                this.initializer.AssignKeys(this, keyMap);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.initializer != null)
                this.initializer.OnFormLoaded(this);
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            if (this.initializer != null)
                this.initializer.OnFormRightToLeftChanged(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (this.initializer != null)
            {
                // The initializer sees the close while it still holds its commands; disposing it
                // then unregisters them, and nulling it keeps Dispose(bool) from disposing it
                // again.
                this.initializer.OnFormClosed(this);
                this.initializer.Dispose();
                this.initializer = null;
            }
            base.OnFormClosed(e);
        }

        /// <summary>A studio disposed without being closed takes its commands away too.</summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the initializer isn't touched.
            if (disposing && this.initializer != null)
            {
                this.initializer.Dispose();
                this.initializer = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>What makes a studio's parts and takes part in its life: constructed, loaded, closed.</summary>
    public abstract class ScriptInitializer : IDisposable
    {
        /// <summary>
        /// Builds the studio's parts; ScriptStudio calls it from Initialize with itself and the
        /// project manager.
        /// </summary>
        public abstract void Initialize(ScriptStudio form, IScriptProjectManager manager);

        /// <summary>
        /// Called from the form's AssignCommandKeys once the initializer exists.
        /// </summary>
        public abstract void AssignKeys(AbstractUIForm form, CommandKeyMap keyMap);

        /// <summary>
        /// The default initializer calls this after its windows are on the form and in
        /// ScriptManager.Instance, and before the menus are made.
        /// </summary>
        public virtual void OnFormConstructed(AbstractUIForm form, IScriptProjectManager manager)
        {
        }

        public virtual void OnFormRightToLeftChanged(AbstractUIForm form)
        {
        }

        public virtual void ArrangeDefaultLayout(AbstractUIForm form)
        {
        }

        public virtual void OnFormLoaded(AbstractUIForm form)
        {
        }

        public virtual void OnFormClosed(AbstractUIForm form)
        {
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// The script studio's parts: commands, document manager, project explorer, the processor of project changes, find and
    /// replace, error list, menus and tool bar, key map and the default layout; derived studios replace any of them.
    /// </summary>
    public class ScriptStudioInitializer : ScriptInitializer
    {
        /// <summary>
        /// Kept so that disposing the initializer also disposes the commands, which unregisters
        /// them.
        /// </summary>
        private IScriptCommands commands;

        /// <summary>The types of the projects the studio shows.</summary>
        protected virtual Type[] ProjectTypes
        {
            get { return new Type[] { typeof(IScriptProject) }; }
        }

        public override void Initialize(ScriptStudio form, IScriptProjectManager manager)
        {
            ScriptManager scripts = ScriptManager.Instance;
            // Commands are made first because Menu lists only IDs already registered in
            // BaseProject.CommandManager; made after the menus, they would leave the menus empty.
            this.commands = this.CreateCommandsInternal(form);
            scripts.DocumentManager = this.CreateDocumentManagerInternal();
            IScriptExplorer explorer = this.CreateProjectExplorerInternal();
            scripts.ProjectExplorer = explorer;
            // The project manager must also be an IScriptProcessor, or this cast throws
            // InvalidCastException.
            scripts.UIProcessor = this.CreateUIProcessor((IScriptProcessor)manager);
            scripts.ErrorList = this.CreateErrorList();
            scripts.FindReplace = this.CreateFindReplaceManager();
            // The explorer must also be an IBackendItem to be added as a window; the layout and
            // the view commands cast it the same way.
            form.Items.Add((IBackendItem)explorer);
            form.Items.Add(scripts.ErrorList);
            form.Items.Add(scripts.FindReplace.ResultsControl);
            // Runs once the parts are in ScriptManager.Instance and on the form, so an override
            // can reach them.
            this.OnFormConstructed(form, manager);

            LfMainMenu menu = new LfMainMenu();
            menu.Menus.AddRange(new[] { this.CreateMainFileMenu(form), this.CreateMainEditMenu(form), this.CreateMainViewMenu(form), this.CreateMainScriptMenu(form), this.CreateMainHelpMenu(form) });
            MenuStrip menuStrip = LfMainMenu.GenerateMenuStrip(menu);
            ToolStrip toolStrip = LfToolbar.GenerateToolStrip(this.CreateStandardToolbar(form));
            toolStrip.Dock = DockStyle.Top;
            form.Controls.Add(toolStrip);
            // The tool strip is added before the menu strip: both dock Top and the last-added
            // control docks first, so the menu takes the top edge and the tool bar sits below it.
            form.Controls.Add(menuStrip);
            form.MainMenuStrip = menuStrip;

            Type[] projectTypes = this.ProjectTypes;
            // Only projects that are instances of at least one ProjectTypes entry are shown; with
            // the default IScriptProject every script project shows, while a derived initializer
            // listing only a subtype hides the others.
            explorer.ShowProjects(manager.Projects.Where(project => projectTypes.Any(type => type.IsInstanceOfType(project))));
            // The layout comes last because it docks the windows added above.
            this.ArrangeDefaultLayout(form);
        }

        public override void AssignKeys(AbstractUIForm form, CommandKeyMap keyMap)
        {
            this.CreateDefaultKeyMap(form).Assign(keyMap);
        }

        /// <summary>The explorer on the left, the error list and find results at the bottom.</summary>
        public override void ArrangeDefaultLayout(AbstractUIForm form)
        {
            ScriptManager scripts = ScriptManager.Instance;
            IBackendItem explorer = (IBackendItem)scripts.ProjectExplorer;
            // The size is set before docking, so the explorer docks 220 wide.
            form.SetDockedSize(explorer, new Size(220, 220));
            // Right-to-left forms dock the explorer on the right, the side where reading starts.
            form.DockTo(explorer, null, form.RightToLeft == RightToLeft.Yes ? DockLocation.Fill_Right : DockLocation.Fill_Left);
            IBackendItem errorList = scripts.ErrorList;
            form.SetDockedSize(errorList, new Size(200, 160));
            form.DockTo(errorList, null, DockLocation.Fill_Bottom);
            // Find results become a tab beside the error list at the bottom rather than a pane of
            // their own.
            form.DockTo(scripts.FindReplace.ResultsControl, errorList, DockLocation.Fill_Tab);
        }

        public override void Dispose()
        {
            // Nulling the field makes a second Dispose do nothing.
            if (this.commands != null)
                this.commands.Dispose();
            this.commands = null;
        }

        protected virtual ScriptKeyMap CreateDefaultKeyMap(AbstractUIForm form)
        {
            // A form that isn't an IScriptEditor counts as allowing tests, so F5 is assigned.
            return new ScriptKeyMap(form is IScriptEditor ? ((IScriptEditor)form).AllowTesting : true);
        }

        protected virtual LfMenu CreateMainFileMenu(AbstractUIForm form)
        {
            // Null entries become separators, and IDs no command is registered under are left out,
            // so an unregistered ID leaves no item.
            return Menu("File", "&File", "Scripting.File.NewDocument", "Scripting.File.Import", null, "Scripting.File.Save", "Scripting.File.SaveAll", null, "Scripting.Project.References", null, "Scripting.File.Close");
        }

        protected virtual LfMenu CreateMainEditMenu(AbstractUIForm form)
        {
            return Menu("Edit", "&Edit", "Scripting.Edit.Find", null, "Scripting.Edit.ViewCode", null, "Scripting.Edit.Enabled", "Scripting.Edit.Rename", "Scripting.Edit.Delete");
        }

        protected virtual LfMenu CreateMainViewMenu(AbstractUIForm form)
        {
            return Menu("View", "&View", "Scripting.View.ProjectExplorer", "Scripting.View.ErrorList", "Scripting.View.FindResults");
        }

        protected virtual LfMenu CreateMainScriptMenu(AbstractUIForm form)
        {
            return Menu("Script", "&Script", "Scripting.Script.Build", "Scripting.Script.Test", "Scripting.Script.Run", "Scripting.Script.RunSelected", null, "Scripting.Tools.Options");
        }

        protected virtual LfMenu CreateMainHelpMenu(AbstractUIForm form)
        {
            return Menu("Help", "&Help", "Scripting.Help.Help", "Scripting.Help.About");
        }

        protected virtual LfToolbar CreateStandardToolbar(AbstractUIForm form)
        {
            LfToolbar toolbar = new LfToolbar { Name = "Standard" };
            // Unlike the menus, the tool bar gets an item for every ID, whether or not a command
            // is registered under it.
            foreach (string id in new[] { "Scripting.File.Save", "Scripting.File.SaveAll", "Scripting.Script.Build", "Scripting.Script.Test", "Scripting.View.ProjectExplorer", "Scripting.View.ErrorList", "Scripting.View.FindResults" })
                toolbar.Items.Add(new LfToolbarItem(id));
            return toolbar;
        }

        protected virtual IScriptCommands CreateCommandsInternal(AbstractUIForm form)
        {
            return new ScriptStudioCommands(form.RightToLeft);
        }

        protected virtual IScriptDocumentManager CreateDocumentManagerInternal()
        {
            return new ScriptStudioDocumentManager();
        }

        protected virtual IScriptUIProcessor CreateUIProcessor(IScriptProcessor processor)
        {
            return new ScriptUIProcessor(processor);
        }

        protected virtual IScriptExplorer CreateProjectExplorerInternal()
        {
            return new ScriptProjectExplorer();
        }

        protected virtual IFindReplaceManager<ScriptFindReplaceScope> CreateFindReplaceManager()
        {
            return new ScriptFindReplaceManager();
        }

        protected virtual IScriptErrorList CreateErrorList()
        {
            return new ScriptErrorList();
        }

        /// <summary>A menu of the commands of the IDs; null is a separator (commands not registered are left out).</summary>
        private static LfMenu Menu(string key, string name, params string[] ids)
        {
            LfMenu menu = new LfMenu { Key = key, Name = name };
            foreach (string id in ids)
            {
                if (id == null)
                    menu.Items.AddSeparator();
                else if (BaseProject.CommandManager[id] != null)
                    menu.Items.Add(id);
            }
            return menu;
        }
    }

    /// <summary>The studio's keys; F5 test-runs only where testing is allowed.</summary>
    public class ScriptKeyMap
    {
        private readonly bool allowTesting;

        public ScriptKeyMap(bool allowTesting)
        {
            this.allowTesting = allowTesting;
        }

        public virtual void Assign(CommandKeyMap keyMap)
        {
            keyMap.AssignKey("Scripting.File.Save", Keys.Control | Keys.S);
            keyMap.AssignKey("Scripting.File.SaveAll", Keys.Control | Keys.Shift | Keys.S);
            keyMap.AssignKey("Scripting.Edit.Find", Keys.Control | Keys.F);
            keyMap.AssignKey("Scripting.Script.Build", Keys.F6);
            // Only F5 depends on the flag; Build keeps F6 either way.
            if (this.allowTesting)
                keyMap.AssignKey("Scripting.Script.Test", Keys.F5);
        }
    }
}
