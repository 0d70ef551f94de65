/*
 * Builds the designer's menu, toolbar and hotkey commands and answers their clicks and state
 * refreshes. The constructor calls one Create method per feature. Each Create method builds a
 * Command, CommandChoice or CommandText, sets its ID, text, metadata and rank, and wires a Clicked
 * and an Update handler. It then registers the command with BaseProject.CommandManager and keeps
 * it in the commands list so Dispose can unregister it. Handlers are shared per menu group and
 * switch on the command ID, so the ID strings set at creation must match the case labels exactly.
 * Update handlers derive Enabled, Checked, Visible and sometimes the label from the current
 * selection in DUIManager.Instance, and click handlers act on that same selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.Designer.UI.Publishing;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Instances;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Canvas;
using Obnevio.Workflow.UI.Canvas.Printing;
using Obnevio.Workflow.UI.Parameters;

using Obnevio.UI;
using Obnevio.UI.Toolbox2;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.UI.Svr;
using Obnevio.Workflow.UI.Search;
using Obnevio.Workflow.Feedback;
using System.IO;
using Obnevio.Workflow.Internal;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Owns every command it registers: the commands list mirrors what each Create method added to
    /// the shared command manager. Dispose removes exactly those entries, so a new command must be
    /// added to both places to be cleaned up with this instance.
    /// </summary>
    public class Commands : IDisposable
    {
        /// <summary>
        /// rtl is fixed at construction and decides whether generated icon bitmaps are mirrored.
        /// busy is set for the length of one edit action and cleared in a finally block, so a
        /// repeated or nested edit click that arrives while it is set returns at once.
        /// </summary>
        private bool rtl, busy;
        /// <summary>
        /// Every command created by this instance, in creation order, including the per-level zoom,
        /// per-category and recent-file slot commands; Dispose walks this list to unregister them.
        /// </summary>
        private List<Command> commands = new List<Command>();

        /// <summary>
        /// Creates a new set of commands
        /// </summary>
        public Commands(RightToLeft rightToLeft)
        {
            // Only RightToLeft.Yes counts as right-to-left; Inherit and No both leave icons
            // unmirrored.
            rtl = rightToLeft == RightToLeft.Yes;

            // Each Create call registers its commands immediately, so every ID exists in the
            // command manager once the constructor returns. Several handlers later fetch commands
            // back by ID (Workflow.WorkflowSearch, View.MaxDescriptionWidth, Toolbar.Zoom), so
            // those Create calls must stay in the constructor.
            this.CreateFileNew();
            this.CreateFileOpen();
            this.CreateFileClose();
            this.CreateFileSave();
            this.CreateFileSaveAs();
            this.CreateFileSaveAll();
            this.CreateFilePrintPreview();
            this.CreateFilePrint();
            this.CreateFileExport();
            this.CreateFilePrintPageSetup();
            // Reads DUIManager.Instance.RecentFilesMax while building the slots, so the number of
            // recent-file commands is fixed for the lifetime of this instance.
            this.CreateFileRecentFiles();
            this.CreateFileExit();

            this.CreateWorkflowRun();

            this.CreateEditUndo();
            this.CreateEditRedo();
            this.CreateEditCut();
            this.CreateEditCopy();
            this.CreateEditPaste();
            this.CreateEditDelete();
            this.CreateEditRename();
            this.CreateEditEnable();
            this.CreateEditSelectAll();
            this.CreateEditFindReplace();

            this.CreateViewToolbar();
            this.CreateViewInfoTips();
            this.CreateViewPanTool();
            this.CreateViewSelectionTool();
            this.CreateViewTrackingTree();
            this.CreateViewSearchToolbox();
            this.CreateViewInstanceDetails();
            this.CreateViewToolbox();
            this.CreateViewProperties();
            this.CreateViewErrorLog();
            this.CreateViewRuleManager();
            this.CreateViewMinimap();
            this.CreateViewSwitchMode();
            this.CreateViewFullScreen();
            this.CreateViewResetWindows();
            this.CreateViewSwitchPropertiesPaneTo();
            this.CreateViewSwitchPropertiesPaneToCategories();
            this.CreateViewToggleNextCategory();
            this.CreateViewRefresh();
            this.CreateViewMaxDescriptionWidth();
            // Creates the zoom commands, including one command per entry of
            // CanvasUIBase.ZoomLevels, so the zoom list is also fixed at construction.
            this.CreateViewZoom();
            this.CreateViewUseCompactLayout();

            this.CreateWorkflowPublish();
            this.CreateWorkflowDelete();
            this.CreateWorkflowDownload();
            this.CreateWorkflowValidate();
            this.CreateWorkflowReporting();
            this.CreateWorkflowExport();
            this.CreateWorkflowImportWithRules();
            this.CreateWorkflowExportWithRules();
            this.CreateWorkflowControl();

            this.CreateWorkflowConfigureParameters();
            this.CreateWorkflowViewProperties();
            this.CreateWorkflowViewTerminationEmailOptions();

            this.CreateWorkflowSearchCommand();

            this.CreateToolsUserProviderConfig();
            this.CreateToolsOptions();
            this.CreateToolsConnectToWorkflowServer();
            this.CreateToolsLfAdminConsole();
            this.CreateToolsWfAdminConsole();

            this.CreateHelpHelp();
            this.CreateHelpActivity();
            this.CreateHelpLanguagePortal();
            this.CreateHelpAbout();
            this.CreateHelpSupportSite();

            this.CreateHotkeyToolbox();
        }

        /// <summary>
        /// Resolves what the print commands act on: the main form's selected item when it
        /// implements ISupportPrinting, otherwise the workflow UI of the selected workflow control
        /// when that UI implements it, otherwise null. The lookup is repeated on every read.
        /// </summary>
        private ISupportPrinting CurrentPrintableItem
        {
            get {
                IBackendItem item = DUIManager.Instance.Form.SelectedItem;
                if (item is ISupportPrinting)
                    return (ISupportPrinting)item;

                // The null-conditional keeps this from throwing when no workflow control is
                // selected; the is-check below then fails on null and the property returns null.
                var ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
                var workflrowUi = ctrl?.WorkflowUI;
                if (workflrowUi is ISupportPrinting)
                    return (ISupportPrinting)workflrowUi;

                return null;
            }
        }

        /// <summary>
        /// Produces 16- and 32-pixel bitmaps from one multi-size icon and registers each size with
        /// the command. The Icon(icon, width, height) constructor picks the closest size the source
        /// icon contains, so a source without an exact match still yields an image. Commands built
        /// this way get mirrored images in right-to-left layouts; commands that set IconFile
        /// instead are not touched here.
        /// </summary>
        protected void AssignIconToCommand(Command cmd, Icon icon)
        {
            // The temporary sized Icon is disposed at the end of the block; ToBitmap returns a
            // separate Bitmap, so the image handed to the command outlives the using block.
            using (Icon i = new Icon(icon, 16, 16))
            {
                Image im = i.ToBitmap();
                // RotateNoneFlipX mirrors the bitmap horizontally without rotating it.
                if (rtl) im.RotateFlip(RotateFlipType.RotateNoneFlipX);
                cmd.SetCommandImage(16, im);
            }
            using (Icon i = new Icon(icon, 32, 32))
            {
                Image im = i.ToBitmap();
                if (rtl) im.RotateFlip(RotateFlipType.RotateNoneFlipX);
                cmd.SetCommandImage(32, im);
            }
        }

        /// <summary>
        /// Registers a hotkey command whose click focuses the toolbox filter; its Update handler
        /// leaves the update arguments as they arrive.
        /// </summary>
        private void CreateHotkeyToolbox()
        {
            Command cmd = new Command();
            cmd.Description = string.Empty;
            cmd.DisplayName = "Focus Toolbox Filter";
            // This ID is the only case HotKey_Clicked handles.
            cmd.ID = "HotKey.Toolbox";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(HotKey_Clicked);
            cmd.Update += new CommandUpdateHandler(HotKey_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #region File commands

        /// <summary>
        /// Registers the New parent entry and its children: a new sequential workflow, an optional
        /// flowchart entry and the template picker. All of them share FileMenuItem_Clicked and
        /// FileMenuItem_Update, which enable and show each of these IDs unconditionally.
        /// </summary>
        private void CreateFileNew()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_New; ;
            cmd.DisplayName = Resources.Command_New;
            cmd.ID = "File.New";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.IconFile = Resources.New;
            cmd.DisplayName = Resources.Command_NewWorkflow_Desc;
            cmd.Description = Resources.Command_NewWorkflow_Desc;
            cmd.Text = Resources.Command_NewWorkflow_Desc;
            // FileMenuItem_Clicked maps this ID to creating a SequentialWorkflowCanvas backed by a
            // new LfSequentialWorkflowProxy.
            cmd.ID = "File.New.ObnevioWorkflow";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            // The flowchart entry exists only when EnableFlowcharts was true while this
            // constructor ran; changing the setting later neither adds nor removes the command.
            if (WFSettings.Current.EnableFlowcharts)
            {
                cmd = new Command();
                cmd.IconFile = Resources.NewFlowchart;
                cmd.DisplayName = Resources.Command_NewFlowchart;
                cmd.Description = Resources.Command_NewFlowchart_Desc;
                cmd.Text = Resources.Command_NewFlowchart_Desc;
                cmd.ID = "File.New.ObnevioFlowchart";
                cmd.AddMetadata(Resources.Command_File);
                cmd.SuggestedRank = 1;
                cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
                cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
                BaseProject.CommandManager.Add(cmd);
                commands.Add(cmd);
            }

            cmd = new Command();
            cmd.DisplayName = Resources.OpenTemplateWorkflowCommand;
            // Clicking this ID starts OpenTemplateAction; it has SuggestedRank 0, while the other
            // New entries use 1.
            cmd.ID = "File.New.WorkflowTypes";
            cmd.Description = Resources.WorkflowTypesDescription;
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 0;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

        }

        /// <summary>
        /// Open is always enabled by FileMenuItem_Update and simply calls
        /// DUIManager.Instance.OpenWorkflow on click.
        /// </summary>
        private void CreateFileOpen()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Open;
            cmd.DisplayName = Resources.Command_Open;
            cmd.IconFile = Resources.Open;
            cmd.ID = "File.Open";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Close acts on the form's selected document of any kind, not only on workflow documents.
        /// </summary>
        private void CreateFileClose()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Close;
            cmd.DisplayName = Resources.Command_Close;
            cmd.ID = "File.Close";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Save is enabled only for a current document that is not read-only, while Save As below
        /// needs only a current document, so a read-only workflow can still be written under a new
        /// name.
        /// </summary>
        private void CreateFileSave()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Save;
            cmd.DisplayName = Resources.Command_Save;
            cmd.IconFile = Resources.Save;
            cmd.ID = "File.Save";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateFileSaveAs()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_SaveAs;
            cmd.DisplayName = Resources.Command_SaveAs;
            cmd.ID = "File.SaveAs";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Save All is enabled whenever any workflow document is open; the click then skips
        /// read-only and unmodified documents.
        /// </summary>
        private void CreateFileSaveAll()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_SaveAll;
            cmd.DisplayName = Resources.Command_SaveAll;
            cmd.IconFile = Resources.SaveAll;
            cmd.ID = "File.SaveAll";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Registers three commands: File.Print as a parent, File.Print.Print for the print dialog
        /// and File.Print.PrintSummary for a read-only metadata dialog. The parent has no click
        /// case, but FileMenuItem_Update enables it by the same CurrentPrintableItem rule as print
        /// preview.
        /// </summary>
        private void CreateFilePrint()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Print_Text;
            cmd.DisplayName = Resources.Command_Print_Text;
            cmd.Text = Resources.Command_Print_Text;
            cmd.ID = "File.Print";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.Command_Print;
            cmd.DisplayName = Resources.Command_Print;
            // Text reuses Command_Print_Text while the description and display name use
            // Command_Print, so the short text and the menu label can differ.
            cmd.Text = Resources.Command_Print_Text;
            cmd.IconFile = Resources.Print;
            cmd.ID = "File.Print.Print";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            // Print Summary has no Update case in FileMenuItem_Update, so its enabled state is
            // never set there; the click checks for a workflow UI itself.
            cmd = new Command();
            cmd.Description = Resources.Command_PrintSummary;
            cmd.DisplayName = Resources.Command_PrintSummary;
            cmd.ID = "File.Print.PrintSummary";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Export as image hands the selected workflow control and the main form to
        /// CanvasImageExporter; like Print Summary it has no Update case.
        /// </summary>
        private void CreateFileExport()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ExportAsImage;
            cmd.DisplayName = Resources.Command_ExportAsImage;
            cmd.ID = "File.ExportAsImage";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Print preview and print page setup both act on CurrentPrintableItem; page setup needs
        /// only a printable item, preview also needs CanPrint.
        /// </summary>
        private void CreateFilePrintPreview()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_PrintPreview;
            cmd.DisplayName = Resources.Command_PrintPreview;
            cmd.IconFile = Resources.PrintPreview;
            cmd.ID = "File.PrintPreview";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateFilePrintPageSetup()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_PrintPageSetup;
            cmd.DisplayName = Resources.Command_PrintPageSetup;
            cmd.IconFile = Resources.PrintPageSetup;
            cmd.ID = "File.PrintPageSetup";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Registers the Recent Files parent and one empty slot command per possible entry.
        /// Enabling the parent needs a non-empty RecentFiles list, and its visibility follows the
        /// recent-files settings.
        /// </summary>
        private void CreateFileRecentFiles()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_RecentFiles;
            cmd.DisplayName = Resources.Command_RecentFiles;
            cmd.ID = "File.RecentFiles";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
            // Slot IDs are File.RecentFile0, File.RecentFile1 and so on, and the loop index is
            // also the rank. Each slot starts with an empty DisplayName, which FileMenuItem_Update
            // treats as hidden; the click handler reads the file position from the display name,
            // not from the ID.
            for (int i = 0; i < DUIManager.Instance.RecentFilesMax; i++)
            {
                cmd = new Command();
                cmd.DisplayName = string.Empty;
                cmd.ID = "File.RecentFile" + i.ToString();
                // Slots carry the RecentFiles resource as metadata, unlike the parent, which
                // carries the File resource.
                cmd.AddMetadata(Resources.Command_RecentFiles);
                cmd.SuggestedRank = i;
                cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
                cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
                BaseProject.CommandManager.Add(cmd);
                commands.Add(cmd);
            }
        }

        /// <summary>
        /// Exit is always enabled and closes the main form on click.
        /// </summary>
        private void CreateFileExit()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Exit;
            cmd.DisplayName = Resources.Command_Exit;
            cmd.ID = "File.Exit";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(FileMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(FileMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #endregion

        #region Edit commands

        /// <summary>
        /// Undo uses AssignIconToCommand rather than IconFile, so its images are generated at 16
        /// and 32 pixels and mirrored in right-to-left layouts; Redo does the same.
        /// </summary>
        private void CreateEditUndo()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Undo;
            cmd.DisplayName = Resources.Command_Undo;
            AssignIconToCommand(cmd, Resources.Undo);
            cmd.ID = "Edit.Undo";
            // The edit commands share EditButton metadata and the EditMenuItem handlers, which
            // route each click to whichever part of the UI currently supports the edit menu.
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateEditRedo()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Redo;
            cmd.DisplayName = Resources.Command_Redo;
            AssignIconToCommand(cmd, Resources.Redo);
            cmd.ID = "Edit.Redo";
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Cut, Copy, Paste and Delete set IconFile directly, so their images are not generated or
        /// mirrored here.
        /// </summary>
        private void CreateEditCut()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Cut;
            cmd.DisplayName = Resources.Command_Cut;
            cmd.IconFile = Resources.Cut;
            cmd.ID = "Edit.Cut";
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateEditCopy()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Copy;
            cmd.DisplayName = Resources.Command_Copy;
            cmd.IconFile = Resources.Copy;
            cmd.ID = "Edit.Copy";
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Find/Replace is handled before the busy guard in EditMenuItem_Clicked and only ever
        /// activates the pane.
        /// </summary>
        private void CreateEditFindReplace()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_FindReplace;
            cmd.Description = Resources.Command_FindReplace;
            cmd.ID = "Edit.FindReplace";
            AssignIconToCommand(cmd, Resources.FindReplace);
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateEditPaste()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Paste;
            cmd.DisplayName = Resources.Command_Paste;
            cmd.IconFile = Resources.Paste;
            cmd.ID = "Edit.Paste";
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateEditDelete()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Delete;
            cmd.DisplayName = Resources.Command_Delete;
            cmd.IconFile = Resources.Delete;
            cmd.ID = "Edit.Delete";
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Rename has no display name, description or rank of its own and carries the HotkeyCommand
        /// resource as metadata. Its click either starts in-place editing in the toolbox or selects
        /// DisplayName in the properties viewer.
        /// </summary>
        private void CreateEditRename()
        {
            Command cmd = new Command();
            cmd.ID = "Edit.Rename";
            cmd.AddMetadata(Resources.HotkeyCommand);
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Enable carries Workflow metadata rather than EditButton, and EditMenuItem_Update
        /// rewrites its label between Enable and Disable from the focused activity.
        /// </summary>
        private void CreateEditEnable()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Enable;
            cmd.DisplayName = Resources.Command_Enable;
            cmd.ID = "Edit.Enable";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Select All is enabled from the resolved target's CanSelectAll.
        /// </summary>
        private void CreateEditSelectAll()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_SelectAll;
            cmd.DisplayName = Resources.Command_SelectAll;
            cmd.ID = "Edit.SelectAll";
            cmd.AddMetadata(CommonWorkflowSR.Buttons.EditButton);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(EditMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(EditMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #endregion

        #region View commands

        /// <summary>
        /// Toolbar toggles the tool strip's visibility, and its Checked state mirrors that
        /// visibility.
        /// </summary>
        private void CreateViewToolbar()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_Toolbar;
            cmd.Description = Resources.Command_Toolbar;
            cmd.ID = "View.Toolbar";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewInfoTips()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_InfoTips;
            cmd.Description = Resources.Command_InfoTips;
            cmd.ID = "View.InfoTips";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Pan tool and selection tool both flip the same PanMode flag on the selected workflow
        /// control; one is checked when PanMode is on, the other when it is off.
        /// </summary>
        private void CreateViewPanTool()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_UsePanTool;
            cmd.Description = Resources.Command_UsePanTool;
            cmd.ID = "View.UsePanTool";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);

            cmd.IconFile = CommonWorkflowIcons.Hand; ;
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewSelectionTool()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_UseSelectionTool;
            cmd.Description = Resources.Command_UseSelectionTool;
            cmd.ID = "View.UseSelectionTool";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            cmd.IconFile = Resources.SelectionTool;
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// The pane commands from here on open or close a docked pane, and each Update case reports
        /// the pane's IsActive state as Checked.
        /// </summary>
        private void CreateViewTrackingTree()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_TrackingSearchPane;
            cmd.Description = Resources.Command_TrackingSearchPane;
            AssignIconToCommand(cmd, Resources.Tracking);
            cmd.ID = "View.Tracking";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewSearchToolbox()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_ViewCommonSearches;
            cmd.Description = Resources.Command_ViewCommonSearches;
            AssignIconToCommand(cmd, Resources.SearchToolbox);
            cmd.ID = "View.SearchToolbox";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewInstanceDetails()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_TrackingResultsPane;
            cmd.Description = Resources.Command_TrackingResultsPane;
            AssignIconToCommand(cmd, Resources.SearchResults);
            cmd.ID = "View.InstanceDetails";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewToolbox()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_Toolbox;
            cmd.Description = Resources.Command_Toolbox;
            AssignIconToCommand(cmd, Resources.Toolbox);
            cmd.ID = "View.ActivityToolbox";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewProperties()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_Properties;
            cmd.Description = Resources.Command_Properties;
            AssignIconToCommand(cmd, Resources.Properties);
            cmd.ID = "View.Properties";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewErrorLog()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_ErrorLog;
            cmd.Description = Resources.Command_ErrorLog;
            AssignIconToCommand(cmd, Resources.ErrorLog);
            cmd.ID = "View.ErrorLog";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Rule Manager is enabled only while DUIManager.Instance.RuleManager is not null.
        /// </summary>
        private void CreateViewRuleManager()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_RuleManager;
            cmd.Description = Resources.Command_RuleManager;
            cmd.ID = "View.RuleManager";
            AssignIconToCommand(cmd, Resources.RuleMgr);
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateViewMinimap()
        {
            var cmd = new Command();
            cmd.DisplayName = Resources.Command_Minimap;
            cmd.Description = Resources.Command_Minimap;
            AssignIconToCommand(cmd, Resources.Minimap);
            cmd.ID = "View.Minimap";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Refresh is enabled only when the form's selected item implements IRefreshView and
        /// reports CanRefresh.
        /// </summary>
        private void CreateViewRefresh()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_WorkflowRefresh;
            cmd.DisplayName = Resources.Command_WorkflowRefresh;
            cmd.ID = "View.Refresh";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Pairs a label-only command, registered without handlers, with a CommandChoice of fixed
        /// widths. Each choice wraps an int? value: null stands for the canvas default and
        /// int.MaxValue for the unlimited entry. The numeric entries format their width into the
        /// label, for example 200 into the Normal resource string.
        /// </summary>
        private void CreateViewMaxDescriptionWidth()
        {
            Command label = new Command();
            label.Description = Resources.Command_MaxDescriptionWidthLabel_Desc;
            label.DisplayName = Resources.Command_MaxDescriptionWidthLabel;
            label.ID = "View.MaxDescriptionWidthLabel";
            label.AddMetadata(Resources.Command_View);
            label.SuggestedRank = 99;
            BaseProject.CommandManager.Add(label);
            commands.Add(label);

            CommandChoice choice = new CommandChoice();
            choice.Description = Resources.Command_MaxDescriptionWidth;
            choice.DisplayName = Resources.Command_MaxDescriptionWidth;
            choice.ID = "View.MaxDescriptionWidth";
            choice.AddMetadata(Resources.Command_View);
            choice.SuggestedRank = 100;
            // Custom edit is turned off. ViewMenuItem_Update maps the canvas value to an entry by
            // equality and falls back to Choices[0] when none matches.
            choice.AllowCustomEdit = false;

            List<Display<int?>> list = new List<Display<int?>>();
            // This null entry must stay first, because ViewMenuItem_Update selects index 0 when
            // the canvas width matches no entry.
            list.Add(new Display<int?>(null, Resources.MaxDescriptionWidth_Default));
            list.Add(new Display<int?>(100, string.Format(Resources.MaxDescriptionWidth_Narrow, 100)));
            list.Add(new Display<int?>(200, string.Format(Resources.MaxDescriptionWidth_Normal, 200)));
            list.Add(new Display<int?>(300, string.Format(Resources.MaxDescriptionWidth_Wide, 300)));
            list.Add(new Display<int?>(500, string.Format(Resources.MaxDescriptionWidth_VeryWide, 500)));
            list.Add(new Display<int?>(int.MaxValue, Resources.MaxDescriptionWidth_Unlimited));
            choice.Choices.AddRange(list);

            // The choice has no Clicked handler; a new selection is applied to the current
            // document's canvas by MaxSummaryWidth_SelectionChanged.
            choice.SelectionChanged += new EventHandler(MaxSummaryWidth_SelectionChanged);
            choice.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(choice);
            commands.Add(choice);
        }

        /// <summary>
        /// The initial label offers search mode; ViewMenuItem_Update replaces it on each update
        /// with the mode the click would switch to.
        /// </summary>
        private void CreateViewSwitchMode()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_SwitchToSearchMode;
            cmd.Description = Resources.Command_SwitchToSearchMode;
            cmd.ID = "View.SwitchMode";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 3;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Full screen is enabled only while the form's selected document is a workflow document.
        /// </summary>
        private void CreateViewFullScreen()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_FullScreenMode;
            cmd.Description = Resources.Command_FullScreenMode;
            cmd.ID = "View.FullScreenMode";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 2;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Reset Window Layout has its label and description rewritten on each update to match
        /// design or search mode, and asks for confirmation before resetting.
        /// </summary>
        private void CreateViewResetWindows()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_ResetDesignLayout;
            cmd.Description = Resources.ResetDesignLayoutDesc;
            cmd.ID = "View.ResetWindowLayout";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 3;
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Parent for the numbered category commands. It has an Update handler but no Clicked
        /// handler, and is enabled only for a workflow document whose properties viewer has at
        /// least two categories.
        /// </summary>
        private void CreateViewSwitchPropertiesPaneTo()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_SwitchPropertiesPaneTo;
            cmd.Description = Resources.ResetDesignLayoutDesc;
            cmd.ID = "View.SwitchPropertiesPaneTo";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 3;
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Only an ID and a Clicked handler are set; a click calls ToggleCategory on the properties
        /// viewer.
        /// </summary>
        private void CreateViewToggleNextCategory()
        {
            Command cmd = new Command();
            cmd.ID = "View.ToggleNextCategory";
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Creates MaxCategoriesLimit commands numbered from 1, with IDs
        /// View.SwitchPropertiesPaneToCategory1 upward, all starting with the same placeholder
        /// label. ViewMenuItem_Update replaces each label with its category and hides the rest.
        /// With a limit of 5 and categories General and Advanced, Category1 shows General,
        /// Category2 shows Advanced, and 3 to 5 are hidden.
        /// </summary>
        private void CreateViewSwitchPropertiesPaneToCategories()
        {
            for (int i = 1; i <= DUIManagerBase.MaxCategoriesLimit; i++)
            {
                Command cmd = new Command();
                cmd.DisplayName = Resources.Command_SwitchPropertiesPaneTo;
                cmd.Description = Resources.ResetDesignLayoutDesc;
                cmd.ID = "View.SwitchPropertiesPaneToCategory" + i;
                cmd.AddMetadata(Resources.Command_View);
                cmd.SuggestedRank = 3;
                cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
                cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
                BaseProject.CommandManager.Add(cmd);
                commands.Add(cmd);
            }
        }

        /// <summary>
        /// Registers zoom in, zoom out, a Zoom parent, one command per entry of
        /// CanvasUIBase.ZoomLevels and a toolbar drop-down listing the same levels. The level
        /// commands and the drop-down entries are built in one loop, so both follow the order of
        /// ZoomLevels.
        /// </summary>
        private void CreateViewZoom()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ZoomIn;
            cmd.DisplayName = Resources.Command_ZoomIn;
            cmd.ID = "View.ZoomIn";
            AssignIconToCommand(cmd, Resources.ZoomIn);
            // Zoom in carries Workflow metadata while zoom out and the other zoom commands carry
            // View metadata.
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 200;
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);


            cmd = new Command();
            cmd.Description = Resources.Command_ZoomOut;
            cmd.DisplayName = Resources.Command_ZoomOut;
            cmd.ID = "View.ZoomOut";
            AssignIconToCommand(cmd, Resources.ZoomOut);
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 201;
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            // The Zoom parent has an Update handler but no Clicked handler; it is enabled for an
            // ICanvasUI canvas outside compact layout.
            cmd = new Command();
            cmd.Description = Resources.Command_Zoom;
            cmd.DisplayName = Resources.Command_Zoom;
            cmd.ID = "View.Zoom";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            int rank = 1;
            List<Display<decimal>> levels = new List<Display<decimal>>();
            foreach (decimal zoomLevel in CanvasUIBase.ZoomLevels)
            {
                // The percentage serves as both ID suffix and resource key: a level of 1.5 gives
                // 150, the ID View.Zoom.150 and the resource name Zoom_Percent150. The int cast
                // drops any fraction of a percent.
                int percent = (int)(zoomLevel * 100);
                // ResourceManager.GetString returns null when no resource exists under that name,
                // which leaves both the command and the drop-down entry without a label.
                string description = Resources.ResourceManager.GetString("Zoom_Percent" + percent);
                levels.Add(new Display<decimal>(zoomLevel, description));

                cmd = new Command();
                cmd.Description = description;
                cmd.DisplayName = description;
                cmd.ID = "View.Zoom." + percent;
                cmd.AddMetadata(Resources.Command_Zoom);
                // rank++ numbers the level commands 1, 2, 3 and so on in ZoomLevels order.
                cmd.SuggestedRank = rank++;
                cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
                cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
                BaseProject.CommandManager.Add(cmd);
                commands.Add(cmd);
            }

            // The toolbar drop-down holds the same levels as Display<decimal>, so
            // Zoom_SelectionChanged can read the decimal straight from the selected entry.
            CommandChoice toolbarCmd = new CommandChoice();
            toolbarCmd.Description = Resources.Command_Zoom;
            toolbarCmd.DisplayName = Resources.Command_Zoom;
            toolbarCmd.ID = "Toolbar.Zoom";
            toolbarCmd.AddMetadata(Resources.Command_View);
            toolbarCmd.SuggestedRank = 100;
            toolbarCmd.AllowCustomEdit = false;

            toolbarCmd.Choices.AddRange(levels);
            toolbarCmd.SelectionChanged += new EventHandler(Zoom_SelectionChanged);

            toolbarCmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(toolbarCmd);
            commands.Add(toolbarCmd);
        }

        /// <summary>
        /// Compact layout is enabled only for a canvas implementing ISupportCompactLayout; while it
        /// is on, every zoom command is disabled by ViewMenuItem_Update.
        /// </summary>
        private void CreateViewUseCompactLayout()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_UseCompactLayout;
            cmd.Description = Resources.Command_UseCompactLayout;
            cmd.ID = "View.UseCompactLayout";
            cmd.AddMetadata(Resources.Command_View);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ViewMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ViewMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #endregion

        #region Workflow commands

        /// <summary>
        /// Registers the Workflow.RunWorkflows parent and two children. WorkflowMenuItem_Clicked
        /// starts RunWorkflowAction for both children and sets RunCurrentWorkflowAgain for the
        /// second; the parent has no click case and is always enabled.
        /// </summary>
        private void CreateWorkflowRun()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_RunWorkflow;
            cmd.DisplayName = Resources.Command_RunWorkflow;
            cmd.ID = "Workflow.RunWorkflows";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.Command_RunCurrentWorkflow_Desc;
            cmd.DisplayName = Resources.Command_RunCurrentWorkflow;
            cmd.ID = "Workflow.RunWorkflows.RunCurrentWorkflow";
            AssignIconToCommand(cmd, Resources.RunWorkflow);
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 0;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.Command_RunCurrentWorkflowAgain_Desc;
            cmd.DisplayName = Resources.Command_RunCurrentWorkflowAgain;
            cmd.ID = "Workflow.RunWorkflows.RunCurrentWorkflowAgain";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 0;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Registers the Publish parent and four children: Normal, All, Wizard and Template. Normal
        /// and Wizard share one click path that checks read-only state and validation first; All
        /// and Template skip that path.
        /// </summary>
        private void CreateWorkflowPublish()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Publish;
            cmd.DisplayName = Resources.Command_Publish;
            cmd.ID = "Workflow.Publish";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.DisplayName = Resources.Command_PublishWorkflow_Desc;
            cmd.Description = Resources.Command_PublishWorkflow_Desc;
            AssignIconToCommand(cmd, Resources.Publish);
            cmd.ID = "Workflow.Publish.Normal";
            // Text holds a shorter caption than the display name, as for Publish All below.
            cmd.Text = Resources.Command_PublishWorkflow_Text;
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 0;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.DisplayName = Resources.Command_PublishWorkflowAll;
            cmd.Description = Resources.Command_PublishWorkflowAll_Desc;
            AssignIconToCommand(cmd, Resources.PublishAll);
            cmd.ID = "Workflow.Publish.All";
            cmd.Text = Resources.Command_PublishWorkflowAll_Text;
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 0;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            // Wizard reuses the Normal click path but opens PublishingWizardDriver instead of
            // publishing directly.
            cmd = new Command();
            cmd.DisplayName = Resources.Command_PublishingWizard;
            cmd.Description = Resources.Command_PublishingWizard;
            cmd.ID = "Workflow.Publish.Wizard";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 0;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.DisplayName = Resources.Command_Template;
            cmd.Description = Resources.Command_Template;
            cmd.ID = "Workflow.Publish.Template";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

        }

        /// <summary>
        /// Two commands with different IDs and metadata share one click case that starts
        /// OpenWorkflowAction; both are always enabled.
        /// </summary>
        private void CreateWorkflowDownload()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_OpenPublishedWorkflows;
            AssignIconToCommand(cmd, Resources.Download);
            cmd.DisplayName = Resources.Command_OpenPublishedWorkflows;
            cmd.Text = Resources.Command_OpenPublishedWorkflows_Text;
            cmd.ID = "File.OpenPublishedWorkflows";
            cmd.AddMetadata(Resources.Command_File);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.Command_DownloadWorkflow;
            AssignIconToCommand(cmd, Resources.Download);
            cmd.DisplayName = Resources.Command_DownloadWorkflow;
            cmd.Text = Resources.Command_DownloadWorkflow_Text;
            cmd.ID = "Workflow.Download";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Workflow.Delete starts DeleteWorkflowsAction with its parameterless constructor, while
        /// Workflow.DeleteTemplate passes true.
        /// </summary>
        private void CreateWorkflowDelete()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_DeleteWorkflow;
            cmd.DisplayName = Resources.Command_DeleteWorkflow;
            cmd.ID = "Workflow.Delete";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.DeleteWorkflowTemplate;
            cmd.DisplayName = Resources.DeleteWorkflowTemplate;
            cmd.ID = "Workflow.DeleteTemplate";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Validate opens the validation form with metadata validation on and the NoPublish form
        /// type, and is enabled only for a writable current document.
        /// </summary>
        private void CreateWorkflowValidate()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ValidateWorkflow;
            cmd.DisplayName = Resources.Command_ValidateWorkflow;
            cmd.ID = "Workflow.Validate";
            AssignIconToCommand(cmd, Resources.validateWorkflow);
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Create Report opens CreateReportDialog and, on OK, runs an activities report with the
        /// chosen filter options.
        /// </summary>
        private void CreateWorkflowReporting()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_CreateReport;
            cmd.DisplayName = Resources.Command_CreateReport;
            cmd.ID = "Workflow.CreateReport";
            AssignIconToCommand(cmd, Resources.CreateReport);
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Export is enabled only when the current document is writable and its workflow reports
        /// CanPublish.
        /// </summary>
        private void CreateWorkflowExport()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_PublishToCode;
            cmd.DisplayName = Resources.Command_PublishToCode;
            cmd.ID = "Workflow.Export";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Import and export with rules each start a wizard action and are always enabled.
        /// </summary>
        private void CreateWorkflowExportWithRules()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ExportWorkflow;
            cmd.DisplayName = Resources.Command_ExportWorkflow;
            cmd.ID = "Workflow.ExportWithRules";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateWorkflowImportWithRules()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ImportWorkflow;
            cmd.DisplayName = Resources.Command_ImportWorkflow;
            cmd.ID = "Workflow.ImportWithRules";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// The parent Workflow.Control has only an Update handler. Complete and Terminate share
        /// WorkflowInstanceMenu_Clicked, which maps them to a terminate flag of false and true
        /// respectively.
        /// </summary>
        private void CreateWorkflowControl()
        {
            Command cmd = new Command();
            cmd.Description = Resources.WorkflowControlMenu;
            cmd.DisplayName = Resources.WorkflowControlMenu;
            cmd.ID = "Workflow.Control";
            cmd.Update += new CommandUpdateHandler(WorkflowInstanceMenu_Update);
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.CompleteWorkflow;
            cmd.DisplayName = Resources.CompleteWorkflow;
            cmd.ID = "Workflow.Control.Complete";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowInstanceMenu_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowInstanceMenu_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = Resources.TerminateWorkflow;
            cmd.DisplayName = Resources.TerminateWorkflow;
            cmd.ID = "Workflow.Control.Terminate";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowInstanceMenu_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowInstanceMenu_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Configure Input Parameters is registered but WorkflowMenuItem_Update sets it hidden and
        /// disabled on every update.
        /// </summary>
        private void CreateWorkflowConfigureParameters()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ConfigureInputParameters;
            cmd.DisplayName = Resources.Command_ConfigureInputParameters;
            cmd.ID = "Workflow.ConfigureInputParameters";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// A CommandText text box rather than a plain command: it raises TextChanged instead of
        /// Clicked, and HandleCommandTextClicked reads the text back from the command manager by
        /// this ID.
        /// </summary>
        private void CreateWorkflowSearchCommand()
        {
            CommandText cmd = new CommandText();
            cmd.Description = "Workflow Search";
            cmd.DisplayName = "Workflow Search";
            cmd.ID = "Workflow.WorkflowSearch";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.TextChanged += new EventHandler(HandleCommandTextClicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            cmd.SuggestedRank = 1;
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// View Properties opens an editable metadata dialog for the selected or
        /// hidden-but-selected workflow control.
        /// </summary>
        private void CreateWorkflowViewProperties()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ViewProperties;
            cmd.DisplayName = Resources.Command_ViewProperties;
            cmd.ID = "Workflow.ViewProperties";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 1;
            cmd.IconFile = Resources.ViewWorkflowProperties;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Enabled under the same rule as View Properties. Its click reads termination and
        /// performance options from the published copy on the server, not from the open document.
        /// </summary>
        private void CreateWorkflowViewTerminationEmailOptions()
        {
            Command cmd = new Command();
            cmd.DisplayName = Resources.Command_ViewTerminationEmailProperties;
            cmd.Description = Resources.Command_ViewTerminationEmailProperties;
            AssignIconToCommand(cmd, Resources.Properties);
            cmd.ID = "Workflow.TerminationEmailProperties";
            cmd.AddMetadata(Resources.Command_Workflow);
            cmd.SuggestedRank = 2;
            cmd.Clicked += new CommandClickHandler(WorkflowMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(WorkflowMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #endregion

        #region Tool commands
        /// <summary>
        /// Tools commands use ToolsMenuItem_Update, whose default case enables any ID it does not
        /// name.
        /// </summary>
        private void CreateToolsUserProviderConfig()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_UserProviderConfig;
            cmd.DisplayName = Resources.Command_UserProviderConfig;
            cmd.ID = "Tools.UserProviderConfig";
            cmd.AddMetadata(Resources.Command_Tools);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ToolsMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ToolsMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateToolsOptions()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Options;
            cmd.DisplayName = Resources.Command_Options;
            cmd.ID = "Tools.Options";
            cmd.AddMetadata(Resources.Command_Tools);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ToolsMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ToolsMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// The display name is prefixed with CommonWorkflowSR.Buttons.KeyboardAcceleratorChar,
        /// unlike the other Tools entries.
        /// </summary>
        private void CreateToolsConnectToWorkflowServer()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_ConnectToWorkflowServer;
            cmd.DisplayName = CommonWorkflowSR.Buttons.KeyboardAcceleratorChar + Resources.Command_ConnectToWorkflowServer;
            cmd.ID = "Tools.ConnectToWorkflowServer";
            cmd.AddMetadata(Resources.Command_Tools);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ToolsMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ToolsMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Both console entries are shown only when MmcHelper reports that console as installed,
        /// checked again on every update.
        /// </summary>
        private void CreateToolsLfAdminConsole()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_LaunchLfAdminConsole_Desc;
            cmd.DisplayName = Resources.Command_LaunchLfAdminConsole;
            cmd.ID = "Tools.LfConsole";
            cmd.AddMetadata(Resources.Command_Tools);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(ToolsMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ToolsMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateToolsWfAdminConsole()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_LaunchWfAdminConsole_Desc;
            cmd.DisplayName = Resources.Command_LaunchWfAdminConsole;
            cmd.ID = "Tools.WfConsole";
            cmd.AddMetadata(Resources.Command_Tools);
            cmd.Clicked += new CommandClickHandler(ToolsMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(ToolsMenuItem_Update);
            cmd.SuggestedRank = 1;
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }
        #endregion

        #region Help commands

        /// <summary>
        /// Help commands share HelpMenuItem_Clicked, which catches any exception and shows it in a
        /// short error dialog.
        /// </summary>
        private void CreateHelpHelp()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_Help;
            cmd.DisplayName = Resources.Command_Help;
            cmd.ID = "Help.Help";
            cmd.IconFile = Resources.Help;
            cmd.AddMetadata(Resources.Command_Help);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(HelpMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(HelpMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Its label is rebuilt on each update from the focused activity's display name, and it is
        /// visible only when that activity type has a HelpTopicAttribute.
        /// </summary>
        private void CreateHelpActivity()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_HelpOnActivity;
            cmd.DisplayName = Resources.Command_HelpOnActivity;
            cmd.ID = "Help.Activity";
            cmd.IconFile = Resources.HelpForActivity;
            cmd.AddMetadata(Resources.Command_Help);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(HelpMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(HelpMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        private void CreateHelpAbout()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_About;
            cmd.DisplayName = Resources.Command_About;
            cmd.ID = "Help.About";
            cmd.AddMetadata(Resources.Command_Help);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(HelpMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(HelpMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Uses CommonWorkflowStrings for its text and metadata instead of Resources, and attaches
        /// the shared Help handlers with method-group syntax. It is shown and enabled only while
        /// ObnevioLanguagePortal reports the portal as available.
        /// </summary>
        private void CreateHelpLanguagePortal()
        {
            var cmd = new Command
            {
                Description = CommonWorkflowStrings.ObnevioLanguagePortal_MenuItem,
                DisplayName = CommonWorkflowStrings.ObnevioLanguagePortal_MenuItem,
            };
            cmd.ID = "Help.LanguagePortal";
            cmd.AddMetadata(CommonWorkflowStrings.ObnevioLanguagePortal_MenuItem);
            cmd.SuggestedRank = 1;
            cmd.Clicked += HelpMenuItem_Clicked;
            cmd.Update += HelpMenuItem_Update;

            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        /// <summary>
        /// Support Site builds a URL from the connection profile or a monitored server and opens it
        /// through Process.Start.
        /// </summary>
        private void CreateHelpSupportSite()
        {
            Command cmd = new Command();
            cmd.Description = Resources.Command_SupportSite;
            cmd.DisplayName = Resources.Command_SupportSite;
            cmd.ID = "Help.SupportSite";
            cmd.AddMetadata(Resources.Command_Help);
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(HelpMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(HelpMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #endregion

        #region Debug commands

        /// <summary>
        /// Builds diagnostic commands handled by DebugMenuItem_Clicked; DebugMenuItem_Update sets
        /// each of them disabled, unchecked and hidden on every update.
        /// </summary>
        private void CreateDebugCommands()
        {
            Command cmd;
            cmd = new Command();
            cmd.Description = "Read-only Mode";
            cmd.DisplayName = "Read-only Mode";
            cmd.ID = "Debug.ReadOnly";
            cmd.IconFile = Resources.Breakpoint;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = "Call Monitor";
            cmd.DisplayName = "Call Monitor";
            cmd.ID = "Debug.CallMonitor";
            cmd.IconFile = Resources.Help;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = "Screenshot";
            cmd.DisplayName = "Screenshot";
            cmd.ID = "Debug.Screenshot";
            cmd.IconFile = Resources.CancelSearch;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = "Test Dialog";
            cmd.DisplayName = "Test Dialog";
            cmd.ID = "Debug.TestDialog";
            cmd.IconFile = Resources.Rule;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = "Open Instances In Browser Mode";
            cmd.DisplayName = "Open Instances In Browser Mode";
            cmd.ID = "Debug.OpenInBrowser";
            cmd.IconFile = CommonWorkflowIcons.InstanceQueue;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = "Format workflow";
            cmd.DisplayName = "Format workflow";
            // This ID lacks the Debug prefix; DebugMenuItem_Clicked matches it as Format.Workflow.
            cmd.ID = "Format.Workflow";
            cmd.IconFile = Resources.Download;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);

            cmd = new Command();
            cmd.Description = "Generate activity report";
            cmd.DisplayName = "Generate activity report";
            cmd.ID = "Debug.GenerateActivityReport";
            cmd.IconFile = Resources.Tracking;
            cmd.SuggestedRank = 1;
            cmd.Clicked += new CommandClickHandler(DebugMenuItem_Clicked);
            cmd.Update += new CommandUpdateHandler(DebugMenuItem_Update);
            BaseProject.CommandManager.Add(cmd);
            commands.Add(cmd);
        }

        #endregion

        #region File commands

        /// <summary>
        /// Dispatches on the command ID. doc is read once before the switch and used only by Save
        /// and Save As; the other cases query DUIManager themselves.
        /// </summary>
        private void FileMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            IWorkflowUIDocument doc = DUIManager.Instance.CurrentDocument;

            switch (args.Command.ID)
            {
                case "File.New.BlankWorkflow":
                    throw new NotSupportedException();

                case "File.New.ObnevioWorkflow":
                    // Opens a new sequential canvas backed by a fresh LfSequentialWorkflowProxy
                    // and named with the default workflow name resource.
                    DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), Resources.DefaultWorkflowName);
                    break;

                case "File.Open":
                    DUIManager.Instance.OpenWorkflow();
                    break;

                case "File.Close":
                    // Closes whatever document the form has selected; FileMenuItem_Update enables
                    // this whenever any document is selected.
                    DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.Form.SelectedDocument);
                    break;

                case "File.Save":
                case "File.SaveAs":
                    if (doc != null)
                    {
                        // A workflow that still contains activity proxy stubs is not saved; a
                        // warning naming the root activity is shown instead. The root is cast to
                        // IActivityProxyEx for its display name, so the root must implement that
                        // interface.
                        if (!doc.Workflow.HasActivityProxyStubs)
                        {
                            // Save and Save As share this branch, and the command ID picks the
                            // SaveType passed to SaveWorkflow.
                            SaveType saveType = args.Command.ID == "File.Save" ? SaveType.Save : SaveType.SaveAs;
                            DUIManager.Instance.SaveWorkflow(doc, saveType);
                        }
                        else
                        {
                            string errMsg = WER.FormatErrorMessage(WFErr.SaveSkippedBecauseWorkflowHasProxyStubs, ((IActivityProxyEx)doc.Workflow.RootActivity).DisplayName);
                            DUIManager.Instance.ShowMessageBox(errMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    break;

                case "File.SaveAll":
                    // Each open workflow document is handled separately. Read-only and unmodified
                    // documents are skipped, and a modified document with proxy stubs gets its own
                    // warning box while the remaining documents are still saved.
                    foreach (IWorkflowUIDocument wpd in DUIManager.Instance.WorkflowDocuments)
                    {
                        // Only a document with a non-null WorkflowUI that is read-only is skipped
                        // here; a null WorkflowUI passes this check.
                        if (wpd.WorkflowUI != null && wpd.WorkflowUI.ReadOnly) continue;
                        if (wpd.Modified)
                        {
                            if (!wpd.Workflow.HasActivityProxyStubs)
                            {
                                DUIManager.Instance.SaveWorkflow(wpd, SaveType.Save);
                            }
                            else
                            {
                                string errMsg = WER.FormatErrorMessage(WFErr.SaveSkippedBecauseWorkflowHasProxyStubs, ((IActivityProxyEx)wpd.Workflow.RootActivity).DisplayName);
                                DUIManager.Instance.ShowMessageBox(errMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                    break;

                case "File.PrintPreview":
                    // The preview and print cases call CurrentPrintableItem directly;
                    // FileMenuItem_Update enables them only when it is non-null and CanPrint is
                    // true.
                    CurrentPrintableItem.ShowPrintPreviewDialog();
                    break;

                case "File.Print.Print":
                    CurrentPrintableItem.ShowPrintDialog();
                    break;

                case "File.Print.PrintSummary":
                    // Uses the visible selected workflow control, or failing that the selected but
                    // not visible one, and does nothing when neither has a workflow UI.
                    var ui = DUIManager.Instance.SelectedWorkflowUIControl ?? DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl;
                    if (ui?.WorkflowUI == null)
                        break;

                    using (var dlg = new WorkflowMetadataProperties(readonlyMode: true)) {
                        var canvas = ui.WorkflowUI;
                        // The root activity is cast to SequentialWorkflowActivityProxy, so another
                        // root type makes this cast throw InvalidCastException.
                        var w = (SequentialWorkflowActivityProxy)(canvas.Workflow.RootActivity);
                        // The dialog edits a clone, so closing it without OK leaves the workflow's
                        // metadata untouched; only DialogResult.OK assigns the edited store back.
                        dlg.MetadataStore = w.MetadataStore.Clone();
                        dlg.ContextActivity = w;
                        dlg.ReadOnly = canvas.ReadOnly;
                        // The root activity is selected on the canvas before the dialog opens, so
                        // the selection reflects the object being shown.
                        canvas.SelectionManager.SelectActivity(w, true);
                        if (dlg.ShowDialogRtl(canvas.Container) == DialogResult.OK)
                        {
                            w.MetadataStore = dlg.MetadataStore;
                        }
                    }
                    break;

                case "File.PrintPageSetup":
                    CurrentPrintableItem.ShowPageSetupDialog();
                    break;

                case "File.ExportAsImage":
                    // The exporter is disposed when the block ends, whether Save returns normally
                    // or throws.
                    using (CanvasImageExporter exporter = new CanvasImageExporter(DUIManager.Instance.SelectedWorkflowUIControl, DUIManager.Instance.Form))
                    {
                        exporter.Save();
                    }
                    break;
                case "File.New.WorkflowTypes":
                    // Started with BeginInvoke, as are the other designer actions in this file
                    // apart from instance completion on a search results list.
                    new OpenTemplateAction().BeginInvoke();
                    break;

                case "File.Exit":
                    DUIManager.Instance.Form.Close();
                    break;
                case "File.New.ObnevioFlowchart":
                    break;

                case "File.RecentFiles":
                    break;

                default:
                    // Slot IDs are matched with Contains, so any ID holding the text
                    // File.RecentFile lands here. File.RecentFiles also contains that text, which
                    // is why it needs its own empty case above.
                    if (args.Command.ID.Contains("File.RecentFile"))
                    {
                        // The first two characters of the display name are parsed as a 1-based
                        // position in RecentFiles. A label starting with '3 ' parses as 3, because
                        // integer parsing allows trailing white space, and selects RecentFiles[2].
                        // A label whose first two characters are not a number makes
                        // Convert.ToInt32 throw FormatException.
                        string selected =
                            args.Command.DisplayName.Substring(0, 2);
                        string file = DUIManager.Instance.RecentFiles[
                            (Convert.ToInt32(selected) - 1)];
                        // A file that exists is opened with OpenWorkflowFileAction. A missing one
                        // is not opened; if the user answers Yes it is removed from RecentFiles
                        // and UpdateRecentFilesList is called.
                        if (File.Exists(file))
                        {
                            new OpenWorkflowFileAction(file, true).BeginInvoke();
                        }
                        else
                        {
                            if (DialogResult.Yes == DUIManager.Instance.ShowMessageBox(string.Format(Resources.FileNotFoundMessage, file),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                            {
                                DUIManager.Instance.RecentFiles.Remove(file);
                                DUIManager.Instance.UpdateRecentFilesList();
                            }
                        }
                        break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets state only for the IDs it names; for any other ID, including Print Summary and
        /// Export as image, Enabled and Visible stay as they arrive in e.
        /// </summary>
        private void FileMenuItem_Update(object source, CommandUpdateArgs e)
        {
            IWorkflowUIDocument doc = DUIManager.Instance.CurrentDocument;
            switch (e.ID)
            {
                case "File.New.BlankWorkflow":
                case "File.New.ObnevioWorkflow":
                case "File.New.ObnevioFlowchart":
                case "File.Open":
                case "File.New.WorkflowTypes":
                    e.Enabled = true;
                    e.Visible = true;
                    break;

                case "File.Close":
                    e.Enabled = DUIManager.Instance.Form.SelectedDocument != null;
                    break;

                case "File.Save":
                    // Save needs a writable document, Save As only a document. doc.WorkflowUI is
                    // read without a null check, so a current document is expected to have a UI.
                    e.Enabled = doc != null && !doc.WorkflowUI.ReadOnly;
                    break;

                case "File.SaveAs":
                    e.Enabled = doc != null;
                    break;

                case "File.SaveAll":
                    // Enabled whenever any workflow document is open, even when none is modified;
                    // the click then saves nothing.
                    e.Enabled = DUIManager.Instance.WorkflowDocuments.Count != 0;
                    break;

                case "File.PrintPageSetup":
                    e.Enabled = CurrentPrintableItem != null;
                    break;

                case "File.PrintPreview":
                case "File.Print":
                    // The File.Print parent shares this rule with print preview: a printable item
                    // must exist and report CanPrint.
                    e.Enabled = (CurrentPrintableItem != null) && CurrentPrintableItem.CanPrint;
                    break;

                case "File.RecentFiles":
                    // Enabling needs at least one remembered file, while visibility depends on
                    // settings alone. With ShowRecentFilesList on and RecentFilesToShow at 0, the
                    // entry is hidden.
                    e.Enabled = DUIManager.Instance.RecentFiles != null &&
                        DUIManager.Instance.RecentFiles.Count > 0;
                    e.Visible =
                        WFSettings.Current.ShowRecentFilesList &&
                        WFSettings.Current.RecentFilesToShow > 0;
                    break;

                case "File.Exit":
                    e.Enabled = true;
                    break;

                default:
                    if (e.ID.Contains("File.RecentFile"))
                    {
                        // A slot becomes visible once its display name is anything other than the
                        // empty string it was created with.
                        e.Visible =  (e.Command.DisplayName != string.Empty);
                    }
                    break;
            }
        }

        #endregion

        #region Edit commands

        /// <summary>
        /// Find/Replace is handled first and outside the busy guard, and only activates the pane
        /// when it is not already active.
        /// </summary>
        private void EditMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            if (args.ID == "Edit.FindReplace")
            {
                if (!DUIManager.Instance.Form.IsActive(DUIManager.Instance.FindReplace))
                {
                    DUIManager.Instance.Form.Activate(DUIManager.Instance.FindReplace);
                }

                return;
            }

            // A second edit click while one is still being processed is dropped here.
            if (busy)
                return;
            try
            {
                busy = true;
                // The edit target is resolved in order: the form's selected item if it supports
                // the edit menu, then the canvas when its control has focus, then whichever of the
                // properties viewer, full-screen properties viewer, toolbox or search results
                // holds focus, then a running-activities results document. The first match wins.
                ISupportEditMenu support = DUIManager.Instance.Form.SelectedItem as ISupportEditMenu;
                if (support == null)
                {
                    if ((DUIManager.Instance.SelectedWorkflowUIControl != null) &&
                        (DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI is ISupportEditMenu) &&
                        (DUIManager.Instance.SelectedWorkflowUIControl.ContainsFocus))
                    {
                        support = (ISupportEditMenu)DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI;
                    }
                    else if (DUIManager.Instance.PropertiesViewer.ContainsFocus)
                    {
                        support = DUIManager.Instance.PropertiesViewer;
                    }
                    else if (DUIManager.Instance.IsInFullScreenMode &&
                        DUIManager.Instance.FullScreenDialog.PropertiesViewer.ContainsFocus)
                    {
                        // In full-screen mode the properties viewer lives in the full-screen
                        // dialog, so its focus is checked separately from the docked viewer.
                        support = DUIManager.Instance.FullScreenDialog.PropertiesViewer;
                    }
                    else if (DUIManager.Instance.ToolboxContainer.ContainsFocus)
                    {
                        support = DUIManager.Instance.ToolboxContainer;
                    }
                    else if (DUIManager.Instance.SearchResults.ContainsFocus)
                    {
                        support = DUIManager.Instance.SearchResults;
                    }
                    else if (DUIManager.Instance.Form.SelectedDocument is DUIRunningActivitiesResults)
                    {
                        support = DUIManager.Instance.Form.SelectedDocument as ISupportEditMenu;
                    }
                }

                // When no target is found the click does nothing.
                if (support != null)
                {
                    switch (args.ID)
                    {
                        case "Edit.Undo": support.Undo(); break;
                        case "Edit.Redo": support.Redo(); break;
                        case "Edit.Cut": support.Cut(); break;
                        case "Edit.Copy": support.Copy(); break;
                        case "Edit.Paste": support.Paste(); break;
                        case "Edit.Delete": support.Delete(); break;
                        // Enable sets every selected activity to the opposite of the focused
                        // activity's state, so a mixed selection becomes uniform: with the focus
                        // enabled, all selected activities become disabled. It acts on the
                        // selected workflow control whatever target was resolved, but only runs
                        // when some target exists.
                        case "Edit.Enable": bool enable = DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI.SelectionManager.SelectionFocus.Enabled; foreach (IActivityUI ac in DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI.SelectionManager.SelectedActivities) { ac.Activity.Enabled = !enable; } break;
                        case "Edit.SelectAll": support.SelectAll(); break;
                        case "Edit.Rename":

                            // In the toolbox, Rename starts in-place editing only for a selected
                            // member that can be renamed and only while no filter is applied;
                            // anywhere else it moves the properties viewer to the DisplayName
                            // property.
                            if (DUIManager.Instance.ToolboxContainer.ContainsFocus)
                            {
                                Obnevio.Workflow.ComponentModel.IActivityToolbox kit = DUIManager.Instance.Toolbox;
                                if (kit.SelectedMember != null && kit.SelectedMember.CanRename && !kit.IsFilterApplied)
                                    kit.SelectedMember.BeginEdit();
                            }
                            else
                            {
                                DUIManager.Instance.PropertiesViewer.SelectProperty("DisplayName");
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the edit action is shown through BaseProject.ShowErrorMessage
                // instead of propagating, and the finally block clears busy either way.
                BaseProject.ShowErrorMessage(ex);
            }
            finally
            {
                busy = false;
            }
        }

        /// <summary>
        /// Resolves the edit target the same way as the click handler, apart from the full-screen
        /// properties viewer, and enables each command from the target's Can methods.
        /// </summary>
        private void EditMenuItem_Update(object source, CommandUpdateArgs e)
        {
            if (e.ID == "Edit.FindReplace")
            {
                e.Enabled = DUIManager.Instance.FindReplace != null;
                e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.FindReplace);
            }

            // Find/Replace sets Enabled and Checked above, yet still passes through the target
            // resolution and the checks that follow.
            ISupportEditMenu support = DUIManager.Instance.Form.SelectedItem as ISupportEditMenu;
            if (support == null)
            {
                if ((DUIManager.Instance.SelectedWorkflowUIControl != null) &&
                        (DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI is ISupportEditMenu) &&
                        (DUIManager.Instance.SelectedWorkflowUIControl.ContainsFocus))
                {
                    support = (ISupportEditMenu)DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI;
                }
                else if (DUIManager.Instance.PropertiesViewer.ContainsFocus)
                {
                    support = DUIManager.Instance.PropertiesViewer;
                }
                else if (DUIManager.Instance.ToolboxContainer.ContainsFocus)
                {
                    support = DUIManager.Instance.ToolboxContainer;
                }
                else if (DUIManager.Instance.SearchResults.ContainsFocus)
                {
                    support = DUIManager.Instance.SearchResults;
                }
                else if (DUIManager.Instance.Form.SelectedDocument is DUIRunningActivitiesResults)
                {
                    support = DUIManager.Instance.Form.SelectedDocument as ISupportEditMenu;
                }
            }

            // With no target, Enabled is set to false for whichever command is being updated.
            if (support == null)
            {
                e.Enabled = false;
            }
            else
            {
                IWorkflowUIControl ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
                switch (e.ID)
                {
                    case "Edit.Undo":
                        e.Enabled = support.CanUndo();
                        // Undo and Redo also reset their description to the plain resource text on
                        // each update.
                        e.Command.Description = Resources.Command_Undo;
                        break;

                    case "Edit.Redo":
                        e.Enabled = support.CanRedo();
                        e.Command.Description = Resources.Command_Redo;
                        break;

                    case "Edit.Cut":
                        e.Enabled = support.CanCut();
                        break;

                    case "Edit.Copy":
                        e.Enabled = support.CanCopy();
                        break;

                    case "Edit.Paste":
                        e.Enabled = support.CanPaste();
                        break;

                    case "Edit.Delete":
                        e.Enabled = support.CanDelete();
                        break;

                    case "Edit.Enable":
                        // Enable has its own readiness test, separate from the target's Can
                        // methods: a focused activity on a writable canvas. The label shows
                        // Disable when the focused activity is enabled and Enable when it is
                        // disabled; otherwise the entry shows Disable and is disabled.
                        if ((ctrl != null) &&
                            (ctrl.WorkflowUI != null) &&
                            (ctrl.WorkflowUI.SelectionManager != null) &&
                            (ctrl.WorkflowUI.SelectionManager.SelectionFocus != null) &&
                            (!ctrl.WorkflowUI.ReadOnly))
                        {
                            e.Command.DisplayName = ctrl.WorkflowUI.SelectionManager.SelectionFocus.Enabled ? Resources.Command_Disable : Resources.Command_Enable;
                            e.Enabled = true;
                        }
                        else
                        {
                            e.Command.DisplayName = Resources.Command_Disable;
                            e.Enabled = false;
                        }
                        break;

                    case "Edit.SelectAll":
                        e.Enabled = support.CanSelectAll();
                        break;

                    case "Edit.Rename":
                        // Rename is enabled whenever the selected canvas has a focused activity,
                        // whichever target was resolved.
                        e.Enabled = (ctrl != null) &&
                            (ctrl.WorkflowUI != null) &&
                            (ctrl.WorkflowUI.SelectionManager != null) &&
                            (ctrl.WorkflowUI.SelectionManager.SelectionFocus != null);
                        break;
                }
            }
        }

        #endregion

        #region View commands

        /// <summary>
        /// canvas is the selected control's workflow UI, or the current document's UI when no
        /// control or UI is found. The zoom and layout cases below cast it without checks and rely
        /// on ViewMenuItem_Update enabling them only for a matching canvas.
        /// </summary>
        private void ViewMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            IWorkflowUIControl ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
            bool focused = ctrl != null ? ctrl.ContainsFocus : false;
            IWorkflowUI canvas = null;
            if (ctrl != null)
            {
                canvas = ctrl.WorkflowUI;
            }
            if ((canvas == null) && (DUIManager.Instance.CurrentDocument != null))
            {
                canvas = DUIManager.Instance.CurrentDocument.WorkflowUI;
            }

            switch (args.ID)
            {
                case "View.Toolbar":
                    DUIManager.Instance.ToolStrip.Visible =
                        !DUIManager.Instance.ToolStrip.Visible;
                    break;

                case "View.UsePanTool":
                case "View.UseSelectionTool":
                    // Both tool commands flip PanMode, so clicking the tool that is already active
                    // switches to the other one; ViewMenuItem_Update checks one or the other from
                    // the same flag.
                    DUIManager.Instance.SelectedWorkflowUIControl.PanMode =
                        !DUIManager.Instance.SelectedWorkflowUIControl.PanMode;
                    break;

                case "View.ActivityToolbox":
                    // Each pane command toggles: an active pane is closed, an inactive one
                    // activated. The matching Update case reports the same IsActive value as
                    // Checked, so the menu tick follows the pane.
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.ToolboxContainer))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.ToolboxContainer);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.ToolboxContainer);
                    }
                    break;

                case "View.Properties":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.PropertiesViewer))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.PropertiesViewer);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.PropertiesViewer);
                    }
                    break;

                case "View.ErrorLog":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.ErrorLog))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.ErrorLog);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.ErrorLog);
                    }
                    break;

                case "View.Minimap":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.MinimapContainer))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.MinimapContainer);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.MinimapContainer);
                    }
                    break;

                case "View.RuleManager":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.RuleManager))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.RuleManager);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.RuleManager);
                    }
                    break;

                case "View.Tracking":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.SearchControl))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.SearchControl);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchControl);
                    }
                    break;

                case "View.SearchToolbox":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.SearchToolbox))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.SearchToolbox);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchToolbox);
                    }
                    break;

                case "View.InstanceDetails":
                    if (DUIManager.Instance.Form.IsActive(DUIManager.Instance.SearchResults))
                    {
                        DUIManager.Instance.Form.CloseWindow(DUIManager.Instance.SearchResults);
                    }
                    else
                    {
                        DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchResults);
                    }
                    break;

                case "View.SwitchMode":
                    // Flips between design and search mode; ViewMenuItem_Update relabels this
                    // command and Reset Window Layout from the new DesignMode value.
                    DUIManager.Instance.DesignMode = !DUIManager.Instance.DesignMode;
                    break;

                case "View.ResetWindowLayout":
                    // Asks first; the layout is reset only when the user answers Yes.
                    if (DialogResult.Yes ==
                      DUIManager.Instance.ShowMessageBox(string.Format(Resources.ResetWindowLayoutCheck),
                      MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        DUIManager.Instance.ResetWindowLayout();
                    }
                    break;

                case "View.FullScreenMode":
                    // ShowFullScreen is reached only while the selected document is a workflow
                    // document, as ViewMenuItem_Update requires.
                    DUIManager.Instance.ShowFullScreen();
                    break;

                case "View.Refresh":
                    // Refresh acts only on a selected item that implements IRefreshView; otherwise
                    // the click does nothing.
                    IRefreshView refreshedItem = DUIManager.Instance.Form.SelectedItem as IRefreshView;
                    if (refreshedItem != null)
                    {
                        refreshedItem.Refresh();
                    }
                    break;

                case "View.ZoomIn":
                    // Zoom in moves one step toward index 0 of ZoomLevels. With levels L0, L1, L2
                    // and the canvas at L1, the loop finds i = 1 and sets L0.
                    decimal d = ((ICanvasUI)canvas).ZoomLevel;
                    decimal[] zoomLevels = CanvasUIBase.ZoomLevels;

                    // The loop starts at 1 because index 0 has no further step. It compares
                    // against the local copy d, so the newly set level is not matched again later
                    // in the loop; a current level absent from the list leaves the zoom unchanged.
                    for (int i = 1; i < zoomLevels.Length; i++)
                    {
                        if (zoomLevels[i] == d)
                        {
                            ((ICanvasUI)canvas).ZoomLevel = zoomLevels[i - 1];
                        }
                    }
                    break;

                case "View.ZoomOut":
                    // Zoom out moves one step toward the last index: with the canvas at L1 of L0,
                    // L1, L2 it sets L2. The loop stops one short of the end because the last
                    // level has no further step.
                    decimal d2 = ((ICanvasUI)canvas).ZoomLevel;
                    decimal[] zoomLevels2 = CanvasUIBase.ZoomLevels;

                    for (int i = 0; i < zoomLevels2.Length - 1; i++)
                    {
                        if (zoomLevels2[i] == d2)
                        {
                            ((ICanvasUI)canvas).ZoomLevel = zoomLevels2[i + 1];
                        }
                    }
                    break;

                // Compact layout flips on the canvas cast to ISupportCompactLayout; Update enables
                // this only when the canvas implements that interface.
                case "View.UseCompactLayout":
                    ((ISupportCompactLayout)canvas).UseCompactLayout = !((ISupportCompactLayout)canvas).UseCompactLayout;
                    break;

                case "View.ToggleNextCategory":
                    DUIManager.Instance.PropertiesViewer.ToggleCategory();
                    break;

                default:
                    if (args.Command.ID.Contains("View.Zoom."))
                    {
                        // Per-level commands carry their percentage in the ID: View.Zoom.150
                        // yields 150, which is divided by 100 as a decimal to give 1.5.
                        // View.ZoomIn and View.ZoomOut never reach here because they have their
                        // own cases and lack the trailing dot.
                        decimal d3 = (decimal)int.Parse(args.Command.ID.Substring("View.Zoom.".Length)) / 100;
                        ((ICanvasUI)canvas).ZoomLevel = d3;
                    }
                    else if (args.Command.ID.Contains("View.SwitchPropertiesPaneToCategory") &&
                        DUIManager.Instance.PropertiesViewer.Categories != null && DUIManager.Instance.PropertiesViewer.Categories.Count >= 2)
                    {
                        // Category commands act only when the viewer has at least two categories.
                        // The clicked command's label, set by ViewMenuItem_Update to a category
                        // name, becomes the active category.
                        DUIManager.Instance.PropertiesViewer.ActiveCategory = args.Command.DisplayName;
                    }
                    break;
            }
        }

        private void ViewMenuItem_Update(object source, CommandUpdateArgs e)
        {
            // Resolves the same canvas as ViewMenuItem_Clicked, so enabling a command here
            // describes the canvas that command's click would act on.
            IWorkflowUIControl ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
            bool focused = ctrl != null ? ctrl.ContainsFocus : false;
            IWorkflowUI canvas = null;
            if (ctrl != null)
            {
                canvas = ctrl.WorkflowUI;
            }
            if ((canvas == null) && (DUIManager.Instance.CurrentDocument != null))
            {
                canvas = DUIManager.Instance.CurrentDocument.WorkflowUI;
            }

            switch (e.ID)
            {
                case "View.Toolbar":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.ToolStrip.Visible;
                    break;

                case "View.UsePanTool":
                    e.Enabled = ctrl != null;
                    // Both tool commands are disabled without a selected workflow control;
                    // otherwise pan is checked when PanMode is on and selection when it is off.
                    e.Checked = ctrl != null ? ctrl.PanMode : false;
                    break;

                case "View.UseSelectionTool":
                    e.Enabled = ctrl != null;
                    e.Checked = ctrl != null ? !ctrl.PanMode : false;
                    break;

                case "View.ActivityToolbox":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.ToolboxContainer);
                    break;

                case "View.Properties":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.PropertiesViewer);
                    break;

                case "View.Tracking":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.SearchControl);
                    break;

                case "View.SearchToolbox":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.SearchToolbox);
                    break;

                case "View.InstanceDetails":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.SearchResults);
                    break;

                case "View.ErrorLog":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.ErrorLog);
                    break;

                case "View.Minimap":
                    e.Enabled = true;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.MinimapContainer);
                    break;

                case "View.RuleManager":
                    // The Rule Manager entry is disabled while no rule manager exists.
                    e.Enabled = DUIManager.Instance.RuleManager != null;
                    e.Checked = DUIManager.Instance.Form.IsActive(DUIManager.Instance.RuleManager);
                    break;

                case "View.SwitchMode":
                    e.Enabled = true;
                    // The label names the mode a click would switch to: in design mode it offers
                    // search mode, otherwise design mode.
                    e.Command.DisplayName = DUIManager.Instance.DesignMode ? Resources.Command_SwitchToSearchMode : Resources.Command_SwitchToDesignMode;
                    break;

                case "View.ResetWindowLayout":
                    e.Enabled = true;
                    // The label and description follow the current mode, so the user sees which
                    // layout would be reset.
                    e.Command.DisplayName = DUIManager.Instance.DesignMode ? Resources.Command_ResetDesignLayout : Resources.Command_ResetSearchLayout;
                    e.Command.Description = DUIManager.Instance.DesignMode ? Resources.ResetDesignLayoutDesc : Resources.ResetSearchLayoutDesc;
                    break;

                case "View.FullScreenMode":
                    // Requires the selected document to be a workflow document, not only any
                    // document.
                    e.Enabled = DUIManager.Instance.Form.SelectedDocument is IWorkflowUIDocument;
                    break;

                case "View.SwitchPropertiesPaneTo":
                    // Requires a workflow document and at least two property categories, the same
                    // threshold the numbered category commands use.
                    e.Enabled = DUIManager.Instance.Form.SelectedDocument is IWorkflowUIDocument
                        && !(DUIManager.Instance.PropertiesViewer.Categories == null || DUIManager.Instance.PropertiesViewer.Categories.Count < 2);
                    break;

                case "View.Refresh":
                    // Starts disabled and is enabled only when the selected item implements
                    // IRefreshView and reports CanRefresh.
                    e.Enabled = false;
                    IRefreshView view = DUIManager.Instance.Form.SelectedItem as IRefreshView;
                    if (view != null) e.Enabled = view.CanRefresh;
                    break;

                case "View.MaxDescriptionWidth":
                    // Enabled only for an ICanvasUI canvas. The loop selects the entry whose value
                    // equals the canvas's MaxDescriptionWidth, comparing int? values, so a null
                    // width matches the default entry.
                    e.Enabled = canvas != null && canvas is Obnevio.Workflow.ComponentModel.ICanvasUI;
                    if (!e.Enabled)
                        break;

                    int? maxDescriptionWidth = ((Obnevio.Workflow.ComponentModel.ICanvasUI)canvas).MaxDescriptionWidth;

                    CommandChoice cmd = (CommandChoice)e.Command;
                    bool found = false;
                    foreach (Display<int?> d in cmd.Choices) {
                        if (d.Value == maxDescriptionWidth) {
                            // SelectedObject is assigned only when it differs, so an update with
                            // an unchanged width does not set the selection again.
                            if (cmd.SelectedObject != d)
                                cmd.SelectedObject = d;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        break;

                    // A width that matches no entry, such as 250, falls back to Choices[0], the
                    // default entry.
                    cmd.SelectedObject = cmd.Choices[0];
                    break;

                case "View.Zoom":
                    // All zoom commands are disabled in compact layout, and the parent also needs
                    // an ICanvasUI canvas.
                    e.Enabled = canvas != null && canvas is ICanvasUI && !((ICanvasUI)canvas).UseCompactLayout;
                    break;

                case "View.ZoomIn":
                    if (canvas != null && canvas is ICanvasUI && !((ICanvasUI)canvas).UseCompactLayout)
                    {
                        decimal[] list = CanvasUIBase.ZoomLevels;
                        // Zoom in is disabled at ZoomLevels[0], the level ViewMenuItem_Clicked
                        // never steps past.
                        e.Enabled = ((ICanvasUI)canvas).ZoomLevel != list[0];
                    }
                    else
                    {
                        e.Enabled = false;
                    }
                    break;

                case "View.ZoomOut":
                    if (canvas != null && canvas is ICanvasUI && !((ICanvasUI)canvas).UseCompactLayout)
                    {
                        decimal[] list = CanvasUIBase.ZoomLevels;
                        // Zoom out is disabled at the last ZoomLevels entry, the end the click
                        // handler steps toward.
                        e.Enabled = ((ICanvasUI)canvas).ZoomLevel != list[list.Length - 1];
                    }
                    else
                    {
                        e.Enabled = false;
                    }
                    break;

                case "View.UseCompactLayout":
                    e.Enabled = canvas != null && canvas is ISupportCompactLayout;
                    e.Checked = canvas != null && canvas is ISupportCompactLayout && ((ISupportCompactLayout)canvas).UseCompactLayout;
                    break;

                case "Toolbar.Zoom":
                    // The cast to ISupportCompactLayout requires every ICanvasUI reaching this
                    // case to implement that interface as well; a canvas that does not makes the
                    // cast throw InvalidCastException during the update.
                    e.Enabled = canvas != null && canvas is ICanvasUI && !((ISupportCompactLayout)(ICanvasUI)canvas).UseCompactLayout;
                    if (!e.Enabled)
                        break;

                    decimal zoomLevel = ((ICanvasUI)canvas).ZoomLevel;
                    CommandChoice toolbarCmd = (CommandChoice)e.Command;
                    found = false;
                    // Same matching as for description width but on decimal levels, and
                    // SelectedObject is again assigned only when it differs.
                    foreach (Display<decimal> d in (List<object>)toolbarCmd.Choices)
                    {
                        if (d.Value == zoomLevel)
                        {
                            if (toolbarCmd.SelectedObject != d)
                                toolbarCmd.SelectedObject = d;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        break;

                    // A level not in the list selects Choices[1], the second ZoomLevels entry, so
                    // this line needs at least two zoom levels.
                    toolbarCmd.SelectedObject = toolbarCmd.Choices[1];
                    break;

                default:
                    if (e.ID.Contains("View.Zoom."))
                    {
                        e.Enabled = canvas != null && canvas is ICanvasUI && !((ISupportCompactLayout)(ICanvasUI)canvas).UseCompactLayout;
                        if (e.Enabled) {
                            // A level command is checked when its ID ends with the current
                            // percentage: at 1.5 the percentage is 150, so View.Zoom.150 is
                            // checked.
                            int zoomPercent = (int)(((ICanvasUI)canvas).ZoomLevel * 100);
                            e.Checked = e.ID.EndsWith(zoomPercent.ToString());
                        }
                    }
                    else if (e.ID.Contains("View.SwitchPropertiesPaneToCategory"))
                    {
                        // With fewer than two categories every numbered category command is
                        // hidden.
                        if (DUIManager.Instance.PropertiesViewer.Categories == null || DUIManager.Instance.PropertiesViewer.Categories.Count < 2)
                        {
                            e.Visible = false;
                            break;
                        }

                        int index;
                        // The number after the prefix is the 1-based category index. With
                        // categories General and Advanced, Category2 is visible, shows Advanced
                        // and is checked when that name equals ActiveCategory.
                        if (int.TryParse(e.ID.Substring("View.SwitchPropertiesPaneToCategory".Length, e.ID.Length - "View.SwitchPropertiesPaneToCategory".Length), out index))
                        {
                            e.Visible = index <= DUIManager.Instance.PropertiesViewer.Categories.Count;
                            if (e.Visible && index > 0)
                            {
                                e.Command.DisplayName = DUIManager.Instance.PropertiesViewer.Categories[index - 1];
                                // string.Compare without options compares culture-sensitively and
                                // case-sensitively; 0 means equal.
                                e.Command.Checked = string.Compare(e.Command.DisplayName, DUIManager.Instance.PropertiesViewer.ActiveCategory) == 0;
                            }
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Workflow commands

        /// <summary>
        /// Bound to the search command's TextChanged event; it starts
        /// SearchWorkflowDefinitionsAction with the command's SelectedText, fetched from the
        /// command manager by ID.
        /// </summary>
        void HandleCommandTextClicked(object sender, EventArgs e)
        {
            new SearchWorkflowDefinitionsAction(((CommandText)BaseProject.CommandManager["Workflow.WorkflowSearch"]).SelectedText).BeginInvoke();
        }

        /// <summary>
        /// Most cases only choose a DesignerAction, which is started after the switch. Publishing,
        /// validation, reports and the property dialogs do their work inline and leave action null.
        /// </summary>
        private void WorkflowMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            DesignerAction action = null;
            // No case sets synchronous, so every action chosen here is started with BeginInvoke.
            bool synchronous = false;

            switch (args.Command.ID)
            {
                case "Workflow.RunWorkflows.RunCurrentWorkflow":
                    action = new RunWorkflowAction();
                    break;
                case "Workflow.RunWorkflows.RunCurrentWorkflowAgain":
                    action = new RunWorkflowAction() { RunCurrentWorkflowAgain = true };
                    break;

                case "File.OpenPublishedWorkflows":
                case "Workflow.Download":
                    action = new OpenWorkflowAction();
                    break;

                case "Workflow.Delete":
                    action = new DeleteWorkflowsAction();
                    break;

                case "Workflow.Publish.Normal":
                case "Workflow.Publish.Wizard":
                    // Wizard sets onlyShowIfValidationFails: when the workflow still cannot
                    // publish, the validation form is shown afterwards as a report.
                    bool onlyShowIfValidationFails = ((CommandArgs)args).ID == "Workflow.Publish.Wizard";

                    IWorkflowUIDocument doc = DUIManager.Instance.CurrentDocument;
                    if (doc == null)
                        break;

                    // A read-only workflow is never published; an error box is shown instead.
                    if (doc != null && DUIManager.Instance.CurrentDocument.WorkflowUI.ReadOnly)
                    {
                        DUIManager.Instance.ShowErrorBox(WER.FormatErrorMessage(WFErr.ErrorReadOnlyWorkflow));
                        break;
                    }

                    // Validation runs before publishing when the settings ask for metadata
                    // validation or the workflow cannot publish. For Normal, publishing stops
                    // unless the validation form returns OK; Wizard skips this form here.
                    if (WFSettings.Current.ValidateMetadataOnPublish || (doc.Workflow.CanPublish() == false))
                    {
                        if
                            ( ((CommandArgs)args).Command.ID == "Workflow.Publish.Normal"
                            && DUIManager.Instance.ShowValidationForm(DUIManager.Instance.CurrentDocument, new ValidationFormOptions(WFSettings.Current.ValidateMetadataOnPublish, ValidationFormType.Publish)) != DialogResult.OK
                            ) break;
                    }

                    // CanPublish is asked again after the validation form closes. Normal then
                    // publishes directly, Wizard opens the publishing wizard, and a Wizard on a
                    // workflow that still cannot publish shows the validation form with NoPublish.
                    if (doc.Workflow.CanPublish())
                    {
                        if (((CommandArgs)args).Command.ID == "Workflow.Publish.Normal")
                            PublishWorkflowToServer(false, DUIManager.Instance.CurrentDocument, false);
                        else
                            DoPublishWizard(DUIManager.Instance.CurrentDocument);
                    }
                    else
                    {
                        if (onlyShowIfValidationFails)
                            DUIManager.Instance.ShowValidationForm(DUIManager.Instance.CurrentDocument, new ValidationFormOptions(WFSettings.Current.ValidateMetadataOnPublish, ValidationFormType.NoPublish));
                    }
                    break;

                case "Workflow.Publish.All":
                    action = new PublishWorkflowsAction();
                    break;

                case "Workflow.Publish.Template":
                    // Publishes the current document as a template without the read-only and
                    // validation checks of the Normal path; WorkflowMenuItem_Update enables it
                    // only for a writable current document.
                    PublishWorkflowToServer(false, DUIManager.Instance.CurrentDocument, true);
                    break;

                case "Workflow.DeleteTemplate":
                    action = new DeleteWorkflowsAction(true);
                    break;
                case "Workflow.Export":
                    action = new ExportToWindowsWorkflowAction(DUIManager.Instance.CurrentDocument);
                    break;
                case "Workflow.ImportWithRules":
                    action = new ShowImportWizardAction();
                    break;

                case "Workflow.ExportWithRules":
                    action = new ShowExportWizardAction();
                    break;

                case "Workflow.Validate":
                    // Validate always turns metadata validation on and uses NoPublish, so it never
                    // leads to publishing.
                    DUIManager.Instance.ShowValidationForm(DUIManager.Instance.CurrentDocument, new ValidationFormOptions(true, ValidationFormType.NoPublish));
                    break;

                case "Workflow.CreateReport":
                    // The report dialog has a fixed help topic string.
                    using (CreateReportDialog dlg = new CreateReportDialog(null, null))
                    {
                        dlg.HelpTopic = "Workflow Statistics Report";
                        // The dialog is seeded with the last used filter options. On OK the chosen
                        // options are saved back to settings before the report runs, so the next
                        // report opens with the same filter.
                        var searchFilterOptions = WFSettings.Current.LastUsedSearchFilterOptions;
                        if (searchFilterOptions != null)
                        {
                            dlg.SearchFilterOptions = searchFilterOptions;
                        }
                        if (DUIManager.Instance.ShowDialog(dlg) == DialogResult.OK)
                        {
                            WFSettings.Current.LastUsedSearchFilterOptions = dlg.SearchFilterOptions;

                            RunningActivitiesManager ram = new RunningActivitiesManager();
                            ram.RunActivitiesReport(dlg.SearchFilterOptions);
                        }
                    }
                    break;

                case "Workflow.ViewProperties":
                    // Same control lookup and cloned-store editing as Print Summary, but the
                    // dialog is editable unless the canvas is read-only.
                    var ui = DUIManager.Instance.SelectedWorkflowUIControl ?? DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl;
                    if (ui?.WorkflowUI == null)
                        break;

                    using (var dlg = new WorkflowMetadataProperties())
                    {
                        var canvas = ui.WorkflowUI;
                        var w = (SequentialWorkflowActivityProxy)(canvas.Workflow.RootActivity);
                        // Editing a clone means a canceled dialog leaves the workflow metadata as
                        // it was.
                        dlg.MetadataStore = w.MetadataStore.Clone();
                        dlg.ContextActivity = w;
                        dlg.ReadOnly = canvas.ReadOnly;
                        canvas.SelectionManager.SelectActivity(w, true);
                        if (dlg.ShowDialogRtl(canvas.Container) == DialogResult.OK)
                        {
                            w.MetadataStore = dlg.MetadataStore;
                        }
                    }
                    break;

                case "Workflow.TerminationEmailProperties":
                    {
                        var control = DUIManager.Instance.SelectedWorkflowUIControl ?? DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl;
                        if (control?.WorkflowUI == null)
                            break;

                        try
                        {
                            // Termination options come from the published workflow on the server,
                            // found by the root activity's display name; when nothing is published
                            // under that name an error names the workflow. Any failure, including
                            // connection errors, is shown in a short error dialog.
                            var md = (SequentialWorkflowActivityProxy)control.WorkflowUI.Workflow.RootActivity;
                            using (var conn = WorkflowConnection.CreateDefaultConnection())
                            {
                                var publishedWorkflow = conn.Database.GetPublishedWorkflow(md.DisplayName, false);
                                if (publishedWorkflow == null)
                                {
                                    DUIManager.Instance.ShowErrorBox(string.Format(CommonWorkflowStrings.WorkflowHasNotBeenPublished, md.DisplayName));
                                }
                                else
                                {
                                    using (var dialog = new ConfigureTerminatedWorkflowOptionsDialog(
                                        publishedWorkflow.GetTerminationOptions(),
                                        publishedWorkflow.GetPerformanceOptions()))
                                    {
                                        dialog.ShowDialog(DUIManager.Instance.Form);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ShortErrorDialog.ShowDialog(ex, DUIManager.Instance.Form);
                        }
                        break;
                    }

                case "Workflow.ConfigureInputParameters":
                    // Expects a current document whose root activity implements
                    // IParameterizedWorkflow; otherwise the cast throws InvalidCastException.
                    var workflow = (IParameterizedWorkflow)DUIManager.Instance.CurrentDocument.Workflow.RootActivity;
                    using (var dlg = new ParametersDialog())
                    {
                        dlg.ContextActivity = workflow;
                        dlg.Parameters = workflow.Parameters;
                        dlg.ReadOnly = DUIManager.Instance.CurrentDocument.WorkflowUI.ReadOnly;

                        if (dlg.ShowDialogRtl(DUIManager.Instance.Form) == DialogResult.OK)
                        {
                            // On OK a new ParameterCollection is built from the dialog's list and
                            // its token flag and replaces the workflow's parameters.
                            workflow.Parameters = new ParameterCollection(dlg.Parameters, dlg.SetOutputValuesViaTokens);
                        }
                    }
                    break;
            }

            if (action != null)
            {
                if (synchronous)
                {
                    action.Invoke();
                }
                else
                {
                    action.BeginInvoke();
                }
            }
        }


        /// <summary>
        /// Compares the open workflow's version metadata with the published copy on the server,
        /// matched by the root activity's display name. It returns Yes without asking when nothing
        /// is published under that name or the server version is not higher; otherwise it returns
        /// the user's answer to a Yes/No prompt.
        /// </summary>
        private DialogResult ValidateWorkflowVersion(IWorkflowUIDocument currentDocument)
        {

            using (WorkflowConnection conn = WorkflowConnection.CreateDefaultConnection())
            {
                IWorkflow workflow = currentDocument.Workflow;
                CanvasMetadataStore store = (workflow.RootActivity as ISupportCanvasMetadata).MetadataStore;
                // The root activity must implement both ISupportCanvasMetadata and
                // IActivityProxyEx; if the as-cast above yields null, reading MetadataStore throws
                // NullReferenceException.
                PublishedWorkflow publishedWorkflow = conn.Database.GetPublishedWorkflow(((IActivityProxyEx)workflow.RootActivity).DisplayName, false);
                if (publishedWorkflow != null)
                {
                    // A store without a version item counts as version 0, so any published version
                    // from 1 up triggers the prompt.
                    int currentVersion = store.GetMetadataItem(CanvasMetadataItem.Version, 0);
                    if (publishedWorkflow.Version > currentVersion)
                    {
                        using (MessagePromptDialog messageDlg = new MessagePromptDialog(
                           string.Format("Current version v{0} is lower than server v{1}  \n Would you like to proceed? ", currentVersion, publishedWorkflow.Version),
                           MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                        {
                            messageDlg.Text = "Workflow Designer";
                            messageDlg.AllowKeyboardCancel = true;
                            messageDlg.AllowDoNotShowAgain = false;
                            // The dialog result is returned from inside the using block, and the
                            // dialog is still disposed as the method leaves it.
                            return DUIManager.Instance.ShowDialog(messageDlg);
                        };
                    }
                }
            }
            return DialogResult.Yes;
        }

        /// <summary>
        /// Workflow.WorkflowSearch also uses this handler and has no case, so its state is left as
        /// it arrives.
        /// </summary>
        private void WorkflowMenuItem_Update(object source, CommandUpdateArgs e)
        {
            switch (e.ID)
            {
                // These entries open dialogs or wizards that do not depend on an open document, so
                // they are always enabled.
                case "File.OpenPublishedWorkflows":
                case "Workflow.Download":
                case "Workflow.RunWorkflows":
                case "Workflow.Delete":
                case "Workflow.Publish":
                case "Workflow.DeleteTemplate":
                case "Workflow.ImportWithRules":
                case "Workflow.ExportWithRules":
                case "Workflow.CreateReport":
                    e.Enabled = true;
                    break;
                case "Workflow.RunWorkflows.RunCurrentWorkflow":
                case "Workflow.RunWorkflows.RunCurrentWorkflowAgain":
                    // Running needs a current document, a selected control with a workflow, or a
                    // selected but not visible control.
                    e.Enabled = DUIManager.Instance.CurrentDocument != null
                        || (DUIManager.Instance.SelectedWorkflowUIControl != null && DUIManager.Instance.SelectedWorkflowUIControl.Workflow != null)
                        || DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl != null;
                    break;
                case "Workflow.Publish.Normal":
                case "Workflow.Publish.Wizard":
                case "Workflow.Publish.Template":
                case "Workflow.Validate":
                    // Publishing, template publishing and validation need a writable current
                    // document.
                    e.Enabled = DUIManager.Instance.CurrentDocument != null && !DUIManager.Instance.CurrentDocument.WorkflowUI.ReadOnly;
                    break;
                case "Workflow.Export":
                    // Export additionally requires the workflow to report CanPublish.
                    e.Enabled = DUIManager.Instance.CurrentDocument != null && !DUIManager.Instance.CurrentDocument.WorkflowUI.ReadOnly && DUIManager.Instance.CurrentDocument.Workflow.CanPublish();
                    break;

                case "Workflow.Publish.All":
                    bool enable = false;
                    // Publish All is enabled as soon as any open workflow can publish and is
                    // writable; the loop stops at the first such document.
                    foreach (IWorkflowUIDocument wpd in DUIManager.Instance.WorkflowDocuments)
                    {
                        if (wpd.Workflow.CanPublish() && !wpd.WorkflowUI.ReadOnly)
                        {
                            enable = true;
                            break;
                        }
                    }
                    e.Enabled = enable;
                    break;
                case "Workflow.ConfigureInputParameters":
                    // Configure Input Parameters is hidden and disabled on every update.
                    e.Enabled = false;
                    e.Visible = false;
                    break;
                case "Workflow.ViewProperties":
                case "Workflow.TerminationEmailProperties":
                    // Both property commands need a selected control, visible or not, with a
                    // workflow UI, matching the check their click cases make.
                    var u = DUIManager.Instance.SelectedWorkflowUIControl ?? DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl;
                    e.Enabled = u != null && u.WorkflowUI != null;
                    break;
            }
        }

        /// <summary>
        /// Takes one of two paths: a search results list as the selected item acts on all its
        /// selected rows; otherwise a single selected item that contains an instance is used.
        /// </summary>
        private void WorkflowInstanceMenu_Clicked(object sender, CommandClickedArgs args)
        {
            var searchResults = DUIManager.Instance.Form.SelectedItem as ISearchResults;
            if (searchResults != null)
            {
                bool? terminate = null;
                switch (((CommandArgs)args).Command.ID)
                {
                    case "Workflow.Control.Terminate":
                        terminate = true;
                        break;
                    case "Workflow.Control.Complete":
                        terminate = false;
                        break;
                    case "Workflow.Control":
                        // Workflow.Control is the parent entry; reaching it returns before any
                        // work.
                        return;
                }

                // The wait cursor is restored in the finally block whether or not completion
                // throws.
                Cursor.Current = Cursors.WaitCursor;
                var instancesToComplete = new List<WorkflowInstance>();

                try
                {
                    if (terminate != null)
                    {
                        foreach (SearchResult res in searchResults.SelectedResults)
                        {
                            // Rows whose instance is already terminated or completed are left out
                            // of the list.
                            if (res.WorkflowInstance.Status != WorkflowInstanceStatus.Terminated && res.WorkflowInstance.Status != WorkflowInstanceStatus.Completed)
                            {
                                instancesToComplete.Add(res.WorkflowInstance);
                            }
                        }
                        // The action runs with Invoke, so the refresh below sees its outcome; it
                        // runs even when no row qualified, with an empty list.
                        new CompleteWorkflowInstanceAction(instancesToComplete, terminate.Value).Invoke();
                    }
                    // Every selected row and then the list itself are refreshed, including rows
                    // that were skipped above.
                    foreach (SearchResult result in searchResults.SelectedResults)
                    {
                        result.Refresh();
                    }
                    searchResults.Refresh();
                }
                catch (Exception ex)
                {
                    DUIManager.Instance.ShowException(ex);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                bool? terminate = null;
                // The single-instance path requires IsValid. Workflow.Refresh only refreshes the
                // instance, while Complete and Terminate start a CompleteWorkflowInstanceAction by
                // instance ID.
                var instance = DUIManager.Instance.Form.SelectedItem as IContainWorkflowInstance;
                if (instance != null && instance.IsValid)
                {
                    switch (((CommandArgs)args).Command.ID)
                    {
                        case "Workflow.Control.Terminate":
                            terminate = true;
                            break;
                        case "Workflow.Control.Complete":
                            terminate = false;
                            break;
                        case "Workflow.Control":
                            return;
                        case "Workflow.Refresh":
                            instance.RefreshInstance();
                            break;
                    }
                    if (terminate != null)
                    {
                        CompleteWorkflowInstanceAction cwia = new CompleteWorkflowInstanceAction(instance.InstanceId, terminate.Value);
                        // Unlike the list path, this action is started with BeginInvoke and no
                        // refresh follows here.
                        cwia.BeginInvoke();
                    }
                }
            }
        }

        /// <summary>
        /// Decides the state of the instance control commands from the form's selected item, viewed
        /// both as a search results list and as a single instance.
        /// </summary>
        private void WorkflowInstanceMenu_Update(object source, CommandUpdateArgs e)
        {
            var searchResults = DUIManager.Instance.Form.SelectedItem as ISearchResults;
            var instance = DUIManager.Instance.Form.SelectedItem as IContainWorkflowInstance;

            // With more than one selected result every command using this handler is enabled
            // without checking status; the click then filters out finished instances itself.
            if (searchResults != null && searchResults.SelectionCount > 1)
            {
                e.Enabled = true;
                return;
            }
            switch (e.ID)
            {
                case "Workflow.Control":
                    e.Enabled = true;
                    return;
                case "Workflow.Control.Terminate":
                case "Workflow.Control.Complete":
                    // With exactly one selected result, Complete and Terminate are enabled only
                    // when the selected item also exposes an instance that is neither terminated
                    // nor completed. When a results list has nothing selected, the switch breaks
                    // and Enabled is left unchanged.
                    if (searchResults != null && searchResults.SelectionCount > 0)
                    {
                        e.Enabled = instance != null && instance.CurrentStatus != WorkflowInstanceStatus.Terminated && instance.CurrentStatus != WorkflowInstanceStatus.Completed;
                        return;
                    }
                    if (searchResults == null)
                    {
                        e.Enabled = instance != null && instance.CurrentStatus != WorkflowInstanceStatus.Terminated && instance.CurrentStatus != WorkflowInstanceStatus.Completed;
                        return;
                    }
                    break;
                case "Workflow.Refresh":
                    // Refresh is shown and enabled only while the selected item contains a
                    // workflow instance.
                    e.Visible = instance != null;
                    e.Enabled = instance != null;
                    break;
            }


        }

        #endregion

        #region Tool commands

        /// <summary>
        /// Dispatches Tools commands; user provider configuration and server selection are started
        /// as actions, the consoles are launched through MmcHelper.
        /// </summary>
        private void ToolsMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            switch (args.Command.ID)
            {
                case "Tools.UserProviderConfig":
                    new ViewTrusteeDirectoriesAction().BeginInvoke();
                    break;
                case "Tools.Options":
                    // Options opens the options dialog on the DUIOptions page type.
                    DUIManager.Instance.ShowOptionsDialog(typeof(Options.DUIOptions));
                    break;
                case "Tools.LfConsole":
                    MmcHelper.GetLfAdminConsole().Launch();
                    break;
                case "Tools.WfConsole":
                    MmcHelper.GetWfAdminConsole().Launch();
                    break;
                case "Tools.ConnectToWorkflowServer":
                    (new SelectWorkflowServerAction(false)).BeginInvoke();
                    break;
            }
        }

        private void ToolsMenuItem_Update(object source, CommandUpdateArgs e)
        {
            switch (e.ID)
            {
                case "Tools.LfConsole":
                    // Only Visible is set for the console entries, so their Enabled state stays as
                    // it arrives.
                    e.Visible = MmcHelper.GetLfAdminConsole().IsInstalled;
                    break;
                case "Tools.WfConsole":
                    e.Visible = MmcHelper.GetWfAdminConsole().IsInstalled;
                    break;
                case "Tools.ConnectToWorkflowServer":
                    e.Visible = true;
                    // Connecting is disabled while the status manager is already in the Connecting
                    // state, so a second connection attempt cannot start from the menu.
                    e.Enabled = !DUIManager.Instance.StatusManager.IsInStatusState(DUIStatusType.Connecting);
                    break;
                default:
                    // Any other Tools ID is simply enabled.
                    e.Enabled = true;
                    break;
            }
        }

        #endregion

        #region Help commands

        private void HelpMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            try
            {
                switch (args.Command.ID)
                {
                    case "Help.Help":
                        // Opens the table of contents of the main help.
                        LfHelpProvider.ShowHelp(DUIManager.Instance.Form, HelpNavigator.TableOfContents,
                            string.Empty, true, HelpEventSource.UI, "Main help");
                        break;

                    case "Help.Activity":
                        ContextHelpRequested();
                        break;

                    case "Help.About":
                        // The About dialog describes the entry assembly and is disposed after it
                        // closes.
                        using (Obnevio.UI.About dlg = new Obnevio.UI.About(System.Reflection.Assembly.GetEntryAssembly(), Resources.AboutImage))
                        {
                            dlg.ShowDialogRtl(DUIManager.Instance.Form);
                        }
                        break;
                    case "Help.LanguagePortal":
                        ObnevioLanguagePortal.AccessLanguagePortal();
                        break;
                    case "Help.SupportSite":
                        // The URL comes, in order, from the default connection profile's server,
                        // else the first monitored server, else the generator's form without
                        // arguments.
                        using (var profileManager = new Obnevio.Connection.ConnectionProfileManager())
                        {
                            var connOpts = new Obnevio.Connection.ConnectionOptionsProvider();
                            var profile = profileManager.FindProfile(connOpts.DefaultProfileName);
                            string url = null;
                            if (profile != null)
                            {
                                url = SupportSiteURLGenerator.Generate(profile.Server);
                            }
                            else
                            {
                                List<string> servers = new List<string>();
                                // Errors while listing monitored servers are swallowed so the
                                // fallbacks below still apply.
                                try
                                {
                                    using (var conn = WorkflowConnection.CreateDefaultConnection())
                                    {
                                        servers.AddRange(conn.Settings.Subscribers.GetAllMonitoredObnevioServers());
                                    }
                                }
                                catch
                                { }
                                // Not sure which server was used to open design. Take the first one.
                                if (servers.Count > 0)
                                {
                                    url = SupportSiteURLGenerator.Generate(servers[0]);
                                }
                                else
                                {
                                    url = SupportSiteURLGenerator.Generate();
                                }
                            }

                            // Nothing is opened when the generated URL is null or blank; otherwise
                            // Process.Start hands it to the shell.
                            if (!string.IsNullOrWhiteSpace(url))
                            {
                                Process.Start(url);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, DUIManager.Instance.Form);
            }
        }

        /// <summary>
        /// Every help command starts enabled on each update, and only the activity and language
        /// portal entries change that below.
        /// </summary>
        private void HelpMenuItem_Update(object source, CommandUpdateArgs e)
        {
            e.Enabled = true;
            if (e.ID == "Help.Activity")
            {
                IWorkflowUIControl control = DUIManager.Instance.SelectedWorkflowUIControl;
                // Without a canvas that has a focused activity, Help on activity is hidden and
                // disabled.
                if ((control != null) && (control.WorkflowUI != null) && (control.WorkflowUI.SelectionManager != null) && (control.WorkflowUI.SelectionManager.SelectionFocus != null))
                {
                    Type type = DUIManager.Instance.SelectedWorkflowUIControl.WorkflowUI.SelectionManager.SelectionFocus.Activity.GetType();
                    string displayName = AttributeHelper.GetDisplayName(type, type.Name);
                    e.Command.DisplayName = string.Format(Resources.Command_HelpOnActivity, displayName);
                    e.Visible = true;
                    Obnevio.ComponentModel.HelpTopicAttribute attribute = AttributeHelper.GetAttribute<Obnevio.ComponentModel.HelpTopicAttribute>(type, false);
                    // GetAttribute is called with false here and in ContextHelpRequested, so the
                    // entry is visible exactly when the click can find a help topic for the
                    // activity type.
                    e.Enabled = (attribute != null);
                    e.Visible = (attribute != null);
                }
                else
                {
                    e.Visible = false;
                    e.Enabled = false;
                }
            }
            else if (e.ID == "Help.LanguagePortal")
            {
                // Visible and Enabled both follow one availability check.
                bool isAvailable = ObnevioLanguagePortal.IsLanguagePortalAvailable();
                e.Visible = isAvailable;
                e.Enabled = isAvailable;
            }
        }

        #endregion

        /// <summary>
        /// Thread entry point that runs its own message loop for a MyUILocalizer bound to the main
        /// form; any exception ends the thread without being reported.
        /// </summary>
        private void StartLocalizer(object state)
        {
            try
            {
                Application.Run(new MyUILocalizer(DUIManagerBase.Instance.Form));
            }
            catch
            {

            }
        }

        #region HotKeys

        private void HotKey_Clicked(object sender, CommandClickedArgs args)
        {
            switch (args.ID)
            {
                case "HotKey.Toolbox":
                    // Focuses the toolbox filter only when a toolbox container exists.
                    if (DUIManager.Instance.ToolboxContainer != null)
                    {
                        DUIManager.Instance.ToolboxContainer.FocusFilter();
                    }
                    break;
            }
        }

        /// <summary>
        /// Leaves the update arguments as they arrive.
        /// </summary>
        private void HotKey_Update(object source, CommandUpdateArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Removes from the shared command manager each command this instance registered.
        /// </summary>
        public void Dispose()
        {
            foreach (Command cmd in commands)
            {
                // Contains is checked first, so a command already removed from the manager is
                // skipped.
                if (BaseProject.CommandManager.Contains(cmd))
                    BaseProject.CommandManager.Remove(cmd);
            }
        }

        #region Debug commands

        /// <summary>
        /// Handles the diagnostic commands created by CreateDebugCommands.
        /// </summary>
        private void DebugMenuItem_Clicked(object sender, CommandClickedArgs args)
        {
            IWorkflowUIDocument doc = DUIManager.Instance.CurrentDocument;

            switch (args.Command.ID)
            {
                case "Debug.ReadOnly":
                    // Flips read-only state on the current document's canvas, which must exist.
                    doc.WorkflowUI.ReadOnly = !doc.WorkflowUI.ReadOnly;
                    break;

                case "Debug.OpenInBrowser":
                    // Flips the setting for showing the web viewer automatically when an instance
                    // is opened.
                    WFSettings.Current.AutoShowWebViewerWhenOpeningAnInstance = !WFSettings.Current.AutoShowWebViewerWhenOpeningAnInstance;
                    break;

                case "Debug.GenerateActivityReport":
                    try
                    {
                        // Works only on a selected instance-details document; any other selection
                        // makes this case do nothing.
                        DUIInstanceDetails currentDoc = DUIManager.Instance.Form.SelectedDocument as DUIInstanceDetails;
                        if (currentDoc != null)
                        {
                            using (var conn = WorkflowConnection.CreateDefaultConnection())
                            {
                                // Builds a report for the selected instance and offers to save it
                                // as XML named after the instance ID.
                                InstanceReport report = InstanceReport.CreateReport(conn, currentDoc.Details.InstanceId, new InstanceReportOptions());
                                report.GenerateActivityReportMap();
                                using (SaveFileDialog dlg = new SaveFileDialog())
                                {
                                    dlg.FileName = string.Format("{0}.xml", currentDoc.Details.InstanceId);
                                    dlg.Filter = CommonWorkflowSR.Files.XmlFileFilter;
                                    dlg.DefaultExt = ".xml";
                                    if (dlg.ShowDialog(DUIManager.Instance.Form) == DialogResult.OK)
                                    {
                                        report.Save(dlg.FileName);
                                    }
                                    // These report calls run after the save dialog whether or not
                                    // the user saved.
                                    report.GetActivityDurationChartPoints();
                                    report.GetInstanceMessages();
                                    report.GetInstanceEntries();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DUIManager.Instance.ShowException(e);
                    }
                    break;

                case "Format.Workflow":
                    try
                    {
                        using (WorkflowConnection conn = WorkflowConnection.CreateDefaultConnection())
                        {
                            using (ChooseWorkflowDialog dlg = new ChooseWorkflowDialog(false, conn))
                            {
                                if (DUIManagerBase.Instance.ShowDialog(dlg) == DialogResult.OK)
                                {
                                    // A single selected workflow goes through a save-file dialog
                                    // as formatted XML; several go to a chosen folder as
                                    // unformatted XML, each named Name_Version.xml, so version 3
                                    // of Invoice becomes Invoice_3.xml.
                                    if (dlg.SelectedWorkflows.Count == 1)
                                    {
                                        using (SaveFileDialog saveDlg = new SaveFileDialog())
                                        {
                                            foreach (PublishedWorkflow workflow in dlg.SelectedWorkflows)
                                            {
                                                saveDlg.FileName = string.Format("{0}_{1}.xml", workflow.Name, workflow.Version);
                                                saveDlg.Filter = CommonWorkflowSR.Files.XmlFileFilter;
                                                saveDlg.DefaultExt = ".xml";
                                                if (saveDlg.ShowDialog(DUIManager.Instance.Form) == DialogResult.OK)
                                                {
                                                    using (var objectStream = saveDlg.OpenFile())
                                                    {
                                                        using (StreamWrapper resource = workflow.GetFormattedWorkflow(PublishedWorkflow.WorkflowFormatType.Formatted))
                                                        {
                                                            resource.StreamToFile(objectStream as FileStream);
                                                        }
                                                    }
                                                }
                                            }
                                            // This break leaves the switch case after the foreach
                                            // has finished, not the loop itself.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The wait cursor covers the folder export and is
                                            // restored in the finally block.
                                            Cursor.Current = Cursors.WaitCursor;
                                            using (FolderBrowserDialog dlg2 = new FolderBrowserDialog())
                                            {
                                                dlg2.ShowNewFolderButton = true;
                                                if (dlg2.ShowDialog(DUIManager.Instance.Form) == DialogResult.OK)
                                                {
                                                    foreach (PublishedWorkflow workflow in dlg.SelectedWorkflows)
                                                    {
                                                        try
                                                        {
                                                            using (StreamWrapper source = workflow.GetFormattedWorkflow(PublishedWorkflow.WorkflowFormatType.Unformatted))
                                                            {
                                                                string file = Path.Combine(dlg2.SelectedPath, string.Format("{0}_{1}.xml", workflow.Name, workflow.Version));
                                                                source.StreamToFile(file);
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // A failure on one workflow is reported with its
                                                            // name and the loop moves on to the next workflow.
                                                            Exception exception = new Exception(string.Format("Failed to export: " + workflow.Name), ex);
                                                            ShortErrorDialog.ShowDialog(exception);
                                                        }
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                        finally
                                        {
                                            Cursor.Current = Cursors.Default;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ShortErrorDialog.ShowDialog(e);
                    }
                    break;

                case "Debug.CallMonitor":
                    // Opens the call monitor on a default connection, then, when the lower-cased
                    // user name is not empty, starts StartLocalizer on a new thread, then shows a
                    // focus diagnostics form.
                    using (var monitor = new ConnectionCallMonitor(WorkflowConnection.CreateDefaultConnection()))
                    {
                        monitor.CreateDialogForShow().Show(DUIManager.Instance.Form);
                    }
                    try
                    {
                        // Errors while starting the localizer thread are ignored so the focus form
                        // still opens.
                        if (!string.IsNullOrEmpty(Environment.UserName.ToLowerInvariant()))
                        {
                            var thread = new Thread(StartLocalizer);
                            thread.Start();
                        }
                    }
                    catch
                    {
                    }

                    Obnevio.Diagnostics.FocusForm dlg3 = new Obnevio.Diagnostics.FocusForm(DUIManager.Instance.Form);
                    dlg3.Show();
                    break;
                case "Debug.Screenshot":
                    // Generates a screenshot of the main form and moves it to a fixed file path.
                    string dir = new ScreenShotGenerator().GenerateScreenShot(DUIManager.Instance.Form);
                    // The old file is deleted first because File.Move fails when the target
                    // exists, while File.Delete does not throw for a missing file.
                    File.Delete(@"C:\screenshot.jpg");
                    File.Move(dir, @"C:\screenshot.jpg");
                    break;
            }
        }

        /// <summary>
        /// Every debug command is disabled, unchecked and hidden on each update.
        /// </summary>
        private void DebugMenuItem_Update(object source, CommandUpdateArgs e)
        {
            e.Enabled = false;
            e.Checked = false;
            e.Visible = false;
        }


        #endregion

        /// <summary>
        /// Publish a workflow to the server
        /// </summary>
        /// <param name="publishOnSave">If a prompt for saving occurs because not enough information exists to automatically save the wofklow, should this workflow be published when saved?</param>
        /// <param name="document">The document to be published</param>
        /// <param name="isTemplate">The document is a template workflow</param>
        private void PublishWorkflowToServer(bool publishOnSave, IWorkflowUIDocument document, bool isTemplate)
        {
            // Focus moves to the document's control first when one exists; a null document is
            // still passed on to the action.
            if (document != null && document.WorkflowUIControl != null)
            {
                document.WorkflowUIControl.Focus();
            }

            // The action always shows progress. PublishOnSave and IsTemplate come from the
            // arguments.
            PublishWorkflowAction action = new PublishWorkflowAction(document, PublishWorkflowActionFlags.ShowProgress);
            action.SetFlag(PublishWorkflowActionFlags.PublishOnSave, publishOnSave);

            // UpdateWithoutPrompt is set exactly when the ConfirmUpdateWorkflow setting is off.
            action.SetFlag(PublishWorkflowActionFlags.UpdateWithoutPrompt, !WFSettings.Current.ConfirmUpdateWorkflow);
            action.SetFlag(PublishWorkflowActionFlags.IsTemplate, isTemplate);

            DUIManagerBase.ProcessAction(action, true);
        }

        /// <summary>
        /// Focuses the document's control, then shows the publishing wizard modally on the main
        /// form.
        /// </summary>
        private void DoPublishWizard(IWorkflowUIDocument document)
        {
            if (document != null && document.WorkflowUIControl != null)
            {
                document.WorkflowUIControl.Focus();
            }

            // The wizard driver is disposed after ShowWizard returns.
            using (PublishingWizardDriver driver = new PublishingWizardDriver(document))
            {
                driver.ShowWizard(DUIManager.Instance.Form);
            }
        }

        /// <summary>
        /// Shows the help topic declared by the focused activity's HelpTopicAttribute. Without one,
        /// or when the lookup throws, it falls back to a general help topic.
        /// </summary>
        private void ContextHelpRequested()
        {
            bool webHelpShown = false;
            try
            {
                IWorkflowUIControl control = DUIManager.Instance.SelectedWorkflowUIControl;
                IWorkflowUI ui = (control != null) ? control.WorkflowUI : null;
                // The focused activity is null when there is no control, no UI or no selection
                // manager, and the topic lookup is then skipped.
                IActivityUI ch = ((ui != null) && (ui.SelectionManager != null)) ? ui.SelectionManager.SelectionFocus : null;
                if (ch != null)
                {
                    var attribute = AttributeHelper.GetAttribute<Obnevio.ComponentModel.HelpTopicAttribute>(ch.Activity.GetType(), false);
                    if (attribute != null)
                    {
                        LfHelpProvider.ShowHelp(DUIManager.Instance.Form, attribute.Navigator, attribute.Keyword, true, HelpEventSource.UI);
                        webHelpShown = true;
                    }
                }
            }
            catch
            {
            }
            // Reached when no activity topic was shown, including after a swallowed exception.
            if (!webHelpShown)
            {
                LfHelpProvider.ShowHelp(DUIManager.Instance.Form, HelpNavigator.Topic,
                    string.Empty, true, HelpEventSource.Other, "Unhandled");
            }
        }

        /// <summary>
        /// Applies the chosen width only when the current document's UI is an ICanvasUI.
        /// </summary>
        private void MaxSummaryWidth_SelectionChanged(object sender, EventArgs e)
        {
            if (DUIManager.Instance.CurrentDocument != null && DUIManager.Instance.CurrentDocument.WorkflowUI is ICanvasUI)
            {
                // The selection is read back from the command manager by ID rather than from
                // sender. A null selection clears the width to null, the same value as the default
                // entry.
                Display<int?> selection = (Display<int?>)(((CommandChoice)BaseProject.CommandManager["View.MaxDescriptionWidth"]).SelectedObject);
                ((ICanvasUI)DUIManager.Instance.CurrentDocument.WorkflowUI).MaxDescriptionWidth = (selection != null ? selection.Value : null);
            }
        }

        /// <summary>
        /// Resolves the canvas the same way as ViewMenuItem_Clicked and applies the toolbar's
        /// selected zoom level.
        /// </summary>
        private void Zoom_SelectionChanged(object sender, EventArgs e)
        {
            IWorkflowUIControl ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
            bool focused = ctrl != null ? ctrl.ContainsFocus : false;
            IWorkflowUI canvas = null;
            if (ctrl != null)
            {
                canvas = ctrl.WorkflowUI;
            }
            if ((canvas == null) && (DUIManager.Instance.CurrentDocument != null))
            {
                canvas = DUIManager.Instance.CurrentDocument.WorkflowUI;
            }

            // Only an ICanvasUI canvas takes the level.
            if (canvas != null && canvas is ICanvasUI)
            {
                // A null selection resets the zoom to 1.0.
                Display<decimal> selection = (Display<decimal>)(((CommandChoice)BaseProject.CommandManager["Toolbar.Zoom"]).SelectedObject);
                ((ICanvasUI)canvas).ZoomLevel = selection != null ? selection.Value : 1.0m;
            }
        }
    }
}
