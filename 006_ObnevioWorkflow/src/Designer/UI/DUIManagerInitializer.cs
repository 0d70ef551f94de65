/*
 * Builds the designer's main window chrome (main menu, main toolbar and status bar) and sets the
 * default position, size, dock site and open or closed state of each tool window, all through the
 * shared DUIManager.Instance and the BaseProject menu, toolbar and command systems. Menu and
 * toolbar entries are built from command IDs looked up in BaseProject.CommandManager.
 * ConstructToolbar restores the toolbar's saved arrangement and visibility from an XML file under
 * the user's application-data folder when one exists, and otherwise uses the built-in item list.
 * It also replaces the undo and redo split buttons' drop-downs with MultiUndoMenuStrip instances,
 * keeps them in static fields for UndoMenu and RedoMenu, and wires handlers that fill them from
 * the selected workflow's undo manager and undo or redo several steps at once.
 * SetDefaultWindowLayout reads DUIManager.Instance.ToolStrip's height through HeaderSpace, so that
 * strip must be set before the layout is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Drawing;
using Obnevio.UI;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Project.TabbedUI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// A static class that provides access to certain DUI related methods, such as initializing the main UI.
    /// </summary>
    public static class DUIManagerInitializer
    {
        /// <summary>
        /// Default pixel sizes shared by the layout helpers below: 250 wide for the left and right
        /// side panels and 250 high for the bottom panel. Every helper derives its float, docked
        /// and auto-hide sizes from these, so changing one moves each tool window that uses it.
        /// </summary>
        private const int LeftPanelDefaultWidth = 250;
        private const int RightPanelDefaultWidth = 250;
        private const int BottomPanelDefaultHeight = 250;

        /// <summary>
        /// Gets the undo button drop down menu.
        /// </summary>
        public static MultiUndoMenuStrip UndoMenu
        {
            // Null until ConstructToolbar has reached the Edit.Undo split button and stored the
            // MultiUndoMenuStrip it built for it; a later ConstructToolbar call replaces the
            // stored menu.
            get
            {
                return uxUndoMenu;
            }
        }

        /// <summary>
        /// Gets the redo button drop down menu.
        /// </summary>
        public static MultiUndoMenuStrip RedoMenu
        {
            // Same as UndoMenu but for the Edit.Redo split button; null before ConstructToolbar
            // has run.
            get
            {
                return uxRedoMenu;
            }
        }

        /// <summary>
        /// Backing fields written only in ConstructToolbar's item-adjust loop, one for the split
        /// button whose command ID is Edit.Undo and one for Edit.Redo.
        /// </summary>
        private static MultiUndoMenuStrip uxUndoMenu;
        private static MultiUndoMenuStrip uxRedoMenu;

        /// <summary>
        /// Header rows placed at index 0 of the undo and redo drop-downs. Each is built once and
        /// re-added after every clear, which is why the ItemClicked handlers find the first
        /// transaction at index 1.
        /// </summary>
        private static MultiUndoTitleItem uxUndoTitleItem;
        private static MultiUndoTitleItem uxRedoTitleItem;
        private static MultiUndoTitleItem UndoTitleItem
        {
            get
            {
                // Created lazily on first read, so the caption is taken from Resources.UndoTitle
                // once and stays fixed after that.
                if (uxUndoTitleItem == null)
                {
                    uxUndoTitleItem = new MultiUndoTitleItem(Resources.UndoTitle);
                }
                return uxUndoTitleItem;
            }
        }
        /// <summary>
        /// Lazily built counterpart for the redo drop-down, captioned from Resources.RedoTitle on
        /// first use.
        /// </summary>
        private static MultiUndoTitleItem RedoTitleItem
        {
            get
            {
                if (uxRedoTitleItem == null)
                {
                    uxRedoTitleItem = new MultiUndoTitleItem(Resources.RedoTitle);
                }
                return uxRedoTitleItem;
            }
        }

        /// <summary>
        /// Vertical space kept above floating tool windows: 24 plus the current height of
        /// DUIManager.Instance.ToolStrip plus 30, so a 40-pixel toolstrip gives 94. It is
        /// recomputed on every read, so a taller toolbar pushes floating panels further down and
        /// shortens them.
        /// </summary>
        private static int HeaderSpace
        {
            get
            {
                return 24
                    + DUIManager.Instance.ToolStrip.Height                                 // toolbar height
                    + 30;
            }
        }

        /// <summary>
        /// Fixed 24 pixels reserved below floating panels; it enters the same height formula as
        /// HeaderSpace in the layout helpers.
        /// </summary>
        private static int FooterSpace
        {
            get
            {
                return 24;
            }
        }

        /// <summary>
        /// Sets the default window layout of the Obnevio Workflow Designer.
        /// </summary>
        public static void SetDefaultWindowLayout() 
        {
            AbstractUIForm form = DUIManager.Instance.Form;
            // Right-to-left forms mirror the layout: the side panels swap edges and float
            // positions are measured from the form's right edge.
            bool rightToLeft = (form.RightToLeft == RightToLeft.Yes);

            IBackendItem toolbox = DUIManager.Instance.ToolboxContainer;
            IBackendItem search = DUIManager.Instance.SearchControl;
            IBackendItem searchToolbox = DUIManager.Instance.SearchToolbox;
            IBackendItem properties = DUIManager.Instance.PropertiesViewer;
            IBackendItem minimap = DUIManager.Instance.MinimapContainer;
            IBackendItem errorLog = DUIManager.Instance.ErrorLog;
            IBackendItem ruleManager = DUIManager.Instance.RuleManager;
            IBackendItem searchResults = DUIManager.Instance.SearchResults;
            IBackendItem findActivity = DUIManager.Instance.FindReplace;

            // Float positions and float, docked and auto-hide sizes are set for all nine windows
            // before any state change or docking.
            SetDefaultWindowLayoutForProperties(properties, form, rightToLeft);
            SetDefaultWindowLayoutForErrorLog(errorLog, form, rightToLeft);
            SetDefaultWindowLayoutForSearchResults(searchResults, form, rightToLeft);
            SetDefaultWindowLayoutForRuleManager(ruleManager, form, rightToLeft);
            SetDefaultWindowLayoutForToolbox(toolbox, form, rightToLeft);
            SetDefaultWindowLayoutForSearchToolbox(searchToolbox, form, rightToLeft);
            SetDefaultWindowLayoutForSearch(search, form, rightToLeft);
            SetDefaultWindowLayoutForFindActivity(findActivity, form, rightToLeft);
            SetDefaultWindowLayoutForMinimap(minimap, form, rightToLeft);

            // All nine windows are first put into auto-hide; docking follows, and the three bottom
            // windows are set to auto-hide again after they are docked.
            form.SetToolWindowState(properties, ToolWindowState.AutoHiding);
            form.SetToolWindowState(errorLog, ToolWindowState.AutoHiding);
            form.SetToolWindowState(searchResults, ToolWindowState.AutoHiding);
            form.SetToolWindowState(ruleManager, ToolWindowState.AutoHiding);
            form.SetToolWindowState(toolbox, ToolWindowState.AutoHiding);
            form.SetToolWindowState(searchToolbox, ToolWindowState.AutoHiding);
            form.SetToolWindowState(search, ToolWindowState.AutoHiding);
            form.SetToolWindowState(findActivity, ToolWindowState.AutoHiding);
            form.SetToolWindowState(minimap, ToolWindowState.AutoHiding);

            // Properties docks against the right edge (left when right-to-left), the error log,
            // search results and rule manager along the bottom, and the toolbox against the left
            // edge (right when right-to-left). Center docking groups searchToolbox with the
            // toolbox, search with searchToolbox and findActivity with the toolbox, and the
            // minimap goes below the toolbox; each target window is docked before the windows
            // placed relative to it.
            form.DockTo(properties, null, rightToLeft ? DockLocation.Left : DockLocation.Right);
            form.DockTo(errorLog, null, DockLocation.Bottom);
            form.DockTo(searchResults, null, DockLocation.Bottom);
            form.DockTo(ruleManager, null, DockLocation.Bottom);
            form.DockTo(toolbox, null, rightToLeft ? DockLocation.Right : DockLocation.Left);
            form.DockTo(searchToolbox, toolbox, DockLocation.Center);
            form.DockTo(search, searchToolbox, DockLocation.Center);
            form.DockTo(findActivity, toolbox, DockLocation.Center);
            form.DockTo(minimap, toolbox, DockLocation.Bottom);

            // With docking done, the bottom windows return to auto-hide. Find-activity is floated,
            // set to normal and then closed, so it starts hidden with a floating placement, and
            // the error log also starts closed.
            form.SetToolWindowState(errorLog, ToolWindowState.AutoHiding);
            form.SetToolWindowState(searchResults, ToolWindowState.AutoHiding);
            form.SetToolWindowState(ruleManager, ToolWindowState.AutoHiding);
            form.Float(findActivity);
            form.SetToolWindowState(findActivity, ToolWindowState.Normal);
            form.CloseWindow(findActivity);
            form.CloseWindow(errorLog);

            // DesignMode decides which group stays open: each branch closes the other mode's
            // windows, activates its own, and records the window to select first in
            // InitiallySelectedWindow.
            if (DUIManager.Instance.DesignMode)
            {
                // Form opens in design mode, so activate the toolbox and minimap as those are primary in design mode
                form.CloseWindow(search);
                form.CloseWindow(searchResults);
                form.CloseWindow(searchToolbox);
                // The toolbox is activated and then the minimap; the toolbox is the one recorded
                // as initially selected.
                form.Activate(toolbox);
                form.Activate(minimap);
                DUIManager.Instance.InitiallySelectedWindow = toolbox;
            }
            else
            {
                // Form opens in management mode, so activate the search as that is primary in management mode
                form.CloseWindow(toolbox);
                form.CloseWindow(minimap);
                // Activation order is search, search results, then the search toolbox, and the
                // search toolbox becomes InitiallySelectedWindow.
                form.Activate(search);
                form.Activate(searchResults);
                form.Activate(searchToolbox);
                DUIManager.Instance.InitiallySelectedWindow = searchToolbox;
            }
        }

        /// <summary>
        /// Creates the Obnevio Workflow Designer main menu.
        /// </summary>
        /// <returns></returns>
        public static LfMainMenu ConstructMainMenu()
        {
            // MenuRenderer, MenuBackColor and CapitalizeTitles are static members of LfMainMenu,
            // so they are set before the menu is created and are shared by every LfMainMenu in the
            // process. The back color is only overridden when Theme.UseSafeWindowsColors is on;
            // otherwise the existing value is kept.
            LfMainMenu.MenuRenderer = WorkflowToolStripRenderer.Default;
            if (Theme.UseSafeWindowsColors)
            {
                LfMainMenu.MenuBackColor = System.Windows.Forms.ProfessionalColors.ToolStripGradientBegin;
            }
            LfMainMenu.CapitalizeTitles = false;

            // Menus appear in the order they are added: File, Edit, View, Workflow, Tools, Help.
            LfMainMenu mainMenu = new LfMainMenu();

            // File menu
            LfMenu fileMenu = CreateFileMenu();
            mainMenu.Menus.Add(fileMenu);

            // Edit menu
            LfMenu editMenu = CreateEditMenu();
            mainMenu.Menus.Add(editMenu);

            // View menu
            LfMenu viewMenu = CreateViewMenu();
            mainMenu.Menus.Add(viewMenu);

            // Workflow menu
            LfMenu workflowMenu = CreateWorkflowMenu();
            mainMenu.Menus.Add(workflowMenu);

            // Tools menu
            LfMenu toolMenu = CreateToolsMenu();
            mainMenu.Menus.Add(toolMenu);

            // Help menu
            LfMenu helpMenu = CreateHelpMenu();
            mainMenu.Menus.Add(helpMenu);

            // Add menu to system
            BaseProject.MenuSystem.AddMainMenu("DesignerMenu", mainMenu);

            // The menu is registered with BaseProject.MenuSystem under the key DesignerMenu before
            // this same instance is returned to the caller.
            return mainMenu;
        }

        /// <summary>
        /// Creates the Obnevio Workflow Designer toolbar.
        /// </summary>
        /// <returns></returns>
        public static ToolStrip ConstructToolbar()
        {
            // The toolbar is named and registered with BaseProject.ToolbarSystem under IDS_TOOLBAR
            // before any items are loaded into it.
            LfToolbar toolbar = new LfToolbar();
            toolbar.Name = "IDS_TOOLBAR";
            toolbar.LargeIcon = true;
            BaseProject.ToolbarSystem.AddFrameToolbar("IDS_TOOLBAR", toolbar);

            // showToolbar starts true and is replaced only by the Boolean read from the saved
            // toolbar file. toolbarItems is the full default item list in display order; items
            // marked invisible below still take their slot in it.
            bool showToolbar = true;
            List<LfToolbarItem> toolbarItems = new List<LfToolbarItem>();

            // New
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["File.New.ObnevioWorkflow"]));

            // NEW: legacy flowchart
            if (WFSettings.Current.EnableFlowcharts)
            {
                // The flowchart button is listed only when WFSettings.Current.EnableFlowcharts is
                // true, so the default list can differ between runs with different settings.
                toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["File.New.ObnevioFlowchart"]));
            }

            // Open
            LfToolbarItem newItem = new LfToolbarItem(BaseProject.CommandManager["File.Open"]);
            // Open, Save and SaveAll are listed but hidden; newItem is reused for each, so every
            // Visible assignment applies to the item just added.
            toolbarItems.Add(newItem);
            newItem.Visible = false;

            // Save
            newItem = new LfToolbarItem(BaseProject.CommandManager["File.Save"]);
            toolbarItems.Add(newItem);
            newItem.Visible = false;

            // SaveAll
            newItem = new LfToolbarItem(BaseProject.CommandManager["File.SaveAll"]);
            toolbarItems.Add(newItem);
            newItem.Visible = false;

            // Download
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Workflow.Download"]));

            // Publish
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Workflow.Publish.Normal"]));

            // PublishAll
            newItem = new LfToolbarItem(BaseProject.CommandManager["Workflow.Publish.All"]);
            // PublishAll and Validate are also listed hidden, while Download and Publish stay
            // visible.
            toolbarItems.Add(newItem);
            newItem.Visible = false;

            // Validate
            newItem = new LfToolbarItem(BaseProject.CommandManager["Workflow.Validate"]);
            toolbarItems.Add(newItem);
            newItem.Visible = false;

            // Print groups
            toolbarItems.Add(LfToolbarItem.ConstructSeparator("Edit.BeforePrint"));
            // ConstructSeparator takes a group ID and is added before that group's buttons. All
            // three print buttons start hidden.
            newItem = new LfToolbarItem(BaseProject.CommandManager["File.PrintPreview"]);
            toolbarItems.Add(newItem);
            newItem.Visible = false;
            newItem = new LfToolbarItem(BaseProject.CommandManager["File.Print.Print"]);
            toolbarItems.Add(newItem);
            newItem.Visible = false;
            newItem = new LfToolbarItem(BaseProject.CommandManager["File.PrintPageSetup"]);
            toolbarItems.Add(newItem);
            newItem.Visible = false;

            // Edit groups
            toolbarItems.Add(LfToolbarItem.ConstructSeparator("Edit.Before"));
            // Cut, Copy, Paste and Delete are visible; Find/Replace is listed but hidden.
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Edit.Cut"]));
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Edit.Copy"]));
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Edit.Paste"]));
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Edit.Delete"]));
            LfToolbarItem editItem = new LfToolbarItem(BaseProject.CommandManager["Edit.FindReplace"]);
            editItem.Visible = false;
            toolbarItems.Add(editItem);

            // Undo/redo groups
            toolbarItems.Add(LfToolbarItem.ConstructSeparator("Edit.BeforeUndo"));
            // Both items are SplitButton type; the adjust loop after GenerateToolStrip gives
            // generated ToolStripSplitButton items for these two commands the multi-undo
            // drop-downs.
            LfToolbarItem undoItem = new LfToolbarItem(BaseProject.CommandManager["Edit.Undo"]);
            undoItem.ItemType = LfToolbarItemType.SplitButton;
            toolbarItems.Add(undoItem);
            LfToolbarItem redooItem = new LfToolbarItem(BaseProject.CommandManager["Edit.Redo"]);
            redooItem.ItemType = LfToolbarItemType.SplitButton;
            toolbarItems.Add(redooItem);

            // other stuff
            toolbarItems.Add(LfToolbarItem.ConstructSeparator("Edit.After"));
            // The run-current-workflow button sits in its own group between the Edit.After and
            // Edit.BeforeView separators.
            toolbarItems.Add(new LfToolbarItem(BaseProject.CommandManager["Workflow.RunWorkflows.RunCurrentWorkflow"]));
            toolbarItems.Add(LfToolbarItem.ConstructSeparator("Edit.BeforeView"));
            // The view buttons are Toggle items that share the tbiTracking variable. Visibility:
            // Tracking hidden, SearchToolbox shown, InstanceDetails hidden, ActivityToolbox shown,
            // Properties hidden, ErrorLog, Minimap and RuleManager shown.
            LfToolbarItem tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.Tracking"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking.Visible = false;
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.SearchToolbox"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            // This line adds the SearchToolbox toggle and then starts the InstanceDetails toggle,
            // so SearchToolbox stays visible while the next item is hidden.
            toolbarItems.Add(tbiTracking); tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.InstanceDetails"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking.Visible = false;
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.ActivityToolbox"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.Properties"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking.Visible = false;
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.ErrorLog"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.Minimap"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.RuleManager"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);

            // Workflow Properties group
            newItem = new LfToolbarItem(BaseProject.CommandManager["Workflow.CreateReport"]);
            // Create-report and workflow-properties buttons follow the view toggles, visible and
            // with no separator of their own.
            toolbarItems.Add(newItem);
            newItem = new LfToolbarItem(BaseProject.CommandManager["Workflow.ViewProperties"]);
            toolbarItems.Add(newItem);

            // extra stuff in View group
            toolbarItems.Add(LfToolbarItem.ConstructSeparator("View.After"));

            // The pan and selection tools are both Toggle items in the group after the View.After
            // separator.
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.UsePanTool"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["View.UseSelectionTool"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);

            // The View.MaxDescriptionWidth command is cast to CommandChoice, so a command of any
            // other type throws InvalidCastException here. The label is linked to the combo, both
            // start hidden, and the label comes before the combo in the list.
            LfToolbarComboBoxItem tbiDescriptionWidthCombo = new LfToolbarComboBoxItem((CommandChoice)BaseProject.CommandManager["View.MaxDescriptionWidth"]);
            tbiDescriptionWidthCombo.UpdateSelectionsImmediately = true;
            LfToolbarItem tbiDescriptionWidthLabel = new LfToolbarItem(BaseProject.CommandManager["View.MaxDescriptionWidthLabel"]);
            tbiDescriptionWidthLabel.ItemType = LfToolbarItemType.Label;
            tbiDescriptionWidthLabel.LinkedItem = tbiDescriptionWidthCombo;
            tbiDescriptionWidthCombo.Visible = false;
            tbiDescriptionWidthLabel.Visible = false;
            toolbarItems.Add(tbiDescriptionWidthLabel);
            toolbarItems.Add(tbiDescriptionWidthCombo);

            // The zoom combo, also cast to CommandChoice, stays visible, while the ZoomIn and
            // ZoomOut buttons are listed hidden.
            LfToolbarComboBoxItem tbiZoomCombo = new LfToolbarComboBoxItem((CommandChoice)BaseProject.CommandManager["Toolbar.Zoom"]);
            tbiZoomCombo.UpdateSelectionsImmediately = true;
            toolbarItems.Add(tbiZoomCombo);
            LfToolbarItem tbiZoomIn = new LfToolbarItem(BaseProject.CommandManager["View.ZoomIn"]);
            toolbarItems.Add(tbiZoomIn);
            tbiZoomIn.Visible = false;
            LfToolbarItem tbiZoomOut = new LfToolbarItem(BaseProject.CommandManager["View.ZoomOut"]);
            toolbarItems.Add(tbiZoomOut);
            tbiZoomOut.Visible = false;

            // OpenInBrowser is the last default item and is a Toggle.
            tbiTracking = new LfToolbarItem(BaseProject.CommandManager["Debug.OpenInBrowser"]);
            tbiTracking.ItemType = LfToolbarItemType.Toggle;
            toolbarItems.Add(tbiTracking);

            // ApplicationData is joined to the file name with Path.Combine, which adds the
            // separator.
            string toolbarState = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                        "Obnevio\\WorkflowDesigner.xml");

            // A saved layout is used only when the file exists and reads without error; otherwise
            // one of the two default loads below runs.
            if (File.Exists(toolbarState))
            {
                // Default to default state file
                try
                {
                    // Load the project from file
                    using (XmlTextReader reader = new XmlTextReader(toolbarState))
                    {
                        // Whitespace nodes are skipped so the reader moves from element to
                        // element, and with XmlResolver set to null, external resources referenced
                        // by the file are not resolved.
                        reader.WhitespaceHandling = WhitespaceHandling.None;
                        reader.XmlResolver = null;

                        // Expected shape: a Toolbar element whose first child holds the visibility
                        // Boolean, followed by the content toolbar.Load(reader, items) consumes,
                        // then the closing Toolbar tag. ReadToFollowing stops at the first Toolbar
                        // element in the file.
                        if (reader.ReadToFollowing("Toolbar"))
                        {
                            reader.ReadStartElement(); // Toolbar;
                            // ReadElementContentAsBoolean reads the first child element's text, so
                            // true or false sets showToolbar; text that is not a valid xs:boolean
                            // throws and lands in the catch.
                            showToolbar = reader.ReadElementContentAsBoolean();
                            // Load the frame window last layout
                            toolbar.Load(reader, toolbarItems);
                            reader.ReadEndElement(); // Toolbar
                        }
                    }
                }
                catch
                {
                    // Any exception while reading discards the items loaded so far and rebuilds
                    // the toolbar from the default list. showToolbar keeps any value already read
                    // before the failure.
                    toolbar.Items.Clear();
                    toolbar.Load(toolbarItems);
                }
            }
            else
            {
                // Add all the toolbar buttons
                toolbar.Load(toolbarItems);
            }

            // generate the toolstrip
            ToolStrip toolstrip = LfToolbar.GenerateToolStrip(toolbar);
            // The generated strip gets the same renderer as the main menu and the same back color
            // override under safe Windows colors.
            toolstrip.Renderer = WorkflowToolStripRenderer.Default;
            if (Theme.UseSafeWindowsColors)
            {
                toolstrip.BackColor = System.Windows.Forms.ProfessionalColors.ToolStripGradientBegin;
            }

            // Adjust the toolbar buttons
            foreach (ToolStripItem item in toolstrip.Items)
            {
                // add spacing between button groups
                if (!Theme.UseSafeWindowsColors)
                {
                    // Without safe Windows colors, separators gain one pixel of right margin and
                    // every other item gets 2-pixel left and right margins, keeping its top and
                    // bottom margins.
                    if (item is ToolStripSeparator)
                    {
                        item.Margin = new Padding(item.Margin.Left, item.Margin.Top, item.Margin.Right + 1, item.Margin.Bottom);
                    }
                    else
                    {
                        item.Margin = new Padding(2, item.Margin.Top, 2, item.Margin.Bottom);
                    }
                }

                // Each combo's drop-down is made as wide as the box, and MaxDropDownItems is set
                // to the item count so all entries can be listed. The Tag is cast to LfToolbarItem
                // to read the command ID, so generated combo items are expected to carry their
                // LfToolbarItem there.
                if (item is ToolStripComboBox)
                {
                    ToolStripComboBox toolStripComboBox = (item as ToolStripComboBox);
                    toolStripComboBox.DropDownWidth = toolStripComboBox.Width;
                    toolStripComboBox.MaxDropDownItems = toolStripComboBox.Items.Count;

                    if (((LfToolbarItem)item.Tag).Command.ID == "Toolbar.Zoom")
                    {
                        // The zoom box is fixed at 50 pixels, and DropDownWidth is set again
                        // because it was copied from the width before this change.
                        toolStripComboBox.ComboBox.Width = 50;
                        toolStripComboBox.DropDownWidth = toolStripComboBox.Width;
                    }
                    else if (((LfToolbarItem)item.Tag).Command.ID == "View.MaxDescriptionWidth")
                    {
                        // The description-width combo is sized by AutoSizeComboBox instead of a
                        // fixed width.
                        toolStripComboBox.ComboBox.AutoSizeComboBox();
                    }
                }

                // Split buttons are found by their generated WinForms type; only those for
                // Edit.Undo and Edit.Redo are changed, and other split buttons keep the drop-down
                // GenerateToolStrip gave them.
                if (item is ToolStripSplitButton)
                {
                    ToolStripSplitButton toolStripSplitButton = (item as ToolStripSplitButton);
                    LfToolbarItem lfToolbarItem = item.Tag as LfToolbarItem;

                    // the Undo/Redo switches out the default drop down menu for one that's more suited for multiple undo operations
                    if (lfToolbarItem.Command.ID == "Edit.Undo" || lfToolbarItem.Command.ID == "Edit.Redo")
                    {
                        // construct the MultiUndoMenuStrip
                        Obnevio.UI.MultiUndoMenuStrip menu = new MultiUndoMenuStrip();
                        // A quoted loading placeholder is the initial item; the Opening handlers
                        // clear the items each time the menu opens, so it is replaced once the
                        // list is filled.
                        menu.Items.Add(String.Format("'{0}'", CommonWorkflowStrings.LoadingDotDotDot));
                        // The renderer reuses the color table of
                        // WorkflowToolStripRenderer.Default, cast to
                        // ToolStripProfessionalRenderer, and the image margin is turned off.
                        menu.Renderer = new MultiUndoMenuRenderer((WorkflowToolStripRenderer.Default as ToolStripProfessionalRenderer).ColorTable);
                        menu.ShowImageMargin = false;
                        if (lfToolbarItem.Command.ID == "Edit.Undo")
                        {
                            // Undo and redo get separate Opening and ItemClicked handlers; the
                            // pairs differ only in reading UndoTransactions or RedoTransactions
                            // and calling Undo or Redo.
                            menu.Opening += UndoDropDown_Opening;
                            menu.ItemClicked += UndoDropDown_ItemClicked;
                        }
                        else
                        {
                            menu.Opening += RedoDropDown_Opening;
                            menu.ItemClicked += RedoDropDown_ItemClicked;
                        }
                        // A MaximumSize width of 0 leaves the width unbounded, while the height is
                        // capped at a third of the primary screen's working area: a 1040-pixel
                        // working area gives 346 (integer division).
                        menu.MaximumSize = new Size(0, Screen.PrimaryScreen.WorkingArea.Height / 3);
                        toolStripSplitButton.DropDown = menu;

                        // keep a reference to the undo/redo buttons
                        if (lfToolbarItem.Command.ID == "Edit.Undo")
                        {
                            // The menus are stored so UndoMenu and RedoMenu can return them; each
                            // ConstructToolbar call overwrites the stored ones.
                            uxUndoMenu = menu;
                        }
                        else if (lfToolbarItem.Command.ID == "Edit.Redo")
                        {
                            uxRedoMenu = menu;
                        }
                    }
                }
            }

            // Stretch makes the strip span its whole row; visibility is the saved value, or true
            // when none was read.
            toolstrip.Stretch = true;
            toolstrip.Visible = showToolbar;
            return toolstrip;
        }

        /// <summary>
        /// Creates the Obnevio Workflow Designer status bar.
        /// </summary>
        public static void ConstructStatusBar()
        {
            // Status bar construction is delegated to DUIStatus, which receives the main form held
            // by DUIManager.Instance.
            DUIStatus.ConstructStatusBar(DUIManager.Instance.Form);
        }

        /// <summary>
        /// Longest transaction text shown in full in either drop-down, shared by both Opening
        /// handlers. A 75-character description shows its first 60 characters through
        /// Resources.UndoTransaction_Truncate, with the full text as tooltip; one of exactly 60
        /// characters is shown unchanged.
        /// </summary>
        private static int maxLengthOfUndoItemText = 60;

        private static void UndoDropDown_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Items are cleared on every opening so the list matches the current undo stack. The
            // manager is reached through a null-conditional chain from the selected workflow
            // control; if any link is null or the manager is not IMultiUndo, the menu stays empty.
            ContextMenuStrip cms = (ContextMenuStrip)sender;
            cms.Items.Clear();
            IMultiUndo undoManager = DUIManager.Instance.SelectedWorkflowUIControl?.WorkflowUI?.Workflow?.UndoManager as IMultiUndo;
            if (undoManager != null)
            {
                string[] undoTransactions = undoManager.UndoTransactions;
                // With no transactions nothing is added, not even the title, so the title row
                // appears only together with at least one transaction.
                if (undoTransactions.Length > 0)
                {
                    cms.Items.Add(UndoTitleItem);
                    // Transactions are listed in the order UndoTransactions returns them, from
                    // index 1 onward; UndoDropDown_ItemClicked uses that position as the number of
                    // steps.
                    foreach (string undoTransaction in undoTransactions)
                    {
                        if (undoTransaction.Length > maxLengthOfUndoItemText)
                        {
                            // truncate item and add tooltip
                            MultiUndoMenuItem menuItem = new MultiUndoMenuItem(string.Format(Resources.UndoTransaction_Truncate, undoTransaction.Substring(0, maxLengthOfUndoItemText)));
                            menuItem.ToolTipText = undoTransaction;
                            cms.Items.Add(menuItem);
                        }
                        else
                        {
                            // display items normally
                            cms.Items.Add(new MultiUndoMenuItem(undoTransaction));
                        }
                    }
                }
            }
        }        
        
        /// <summary>
        /// Mirror of UndoDropDown_Opening for the redo list: clears, then fills from
        /// RedoTransactions under RedoTitleItem, truncating entries longer than
        /// maxLengthOfUndoItemText in the same way.
        /// </summary>
        private static void RedoDropDown_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStrip cms = (ContextMenuStrip)sender;
            cms.Items.Clear();
            IMultiUndo undoManager = DUIManager.Instance.SelectedWorkflowUIControl?.WorkflowUI?.Workflow?.UndoManager as IMultiUndo;
            if (undoManager != null)
            {
                string[] redoTransactions = undoManager.RedoTransactions;
                if (redoTransactions.Length > 0)
                {
                    cms.Items.Add(RedoTitleItem);
                    foreach (string redoTransaction in redoTransactions)
                    {
                        if (redoTransaction.Length > maxLengthOfUndoItemText)
                        {
                            // truncate item and add tooltip
                            MultiUndoMenuItem menuItem = new MultiUndoMenuItem(string.Format(Resources.UndoTransaction_Truncate, redoTransaction.Substring(0, maxLengthOfUndoItemText)));
                            menuItem.ToolTipText = redoTransaction;
                            cms.Items.Add(menuItem);
                        }
                        else
                        {
                            // display items normally
                            cms.Items.Add(new MultiUndoMenuItem(redoTransaction));
                        }
                    }
                }
            }
        }

        private static void UndoDropDown_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ContextMenuStrip cms = (sender as ContextMenuStrip);
            // Nothing happens when the sender is not a ContextMenuStrip or no workflow control is
            // selected.
            if (cms == null || DUIManager.Instance.SelectedWorkflowUIControl == null)
                return;
            // The clicked item's index is the step count: the title sits at 0, so clicking the
            // first transaction gives 1 and the third gives 3. IndexOf returns -1 for an item not
            // in the menu.
            int times = cms.Items.IndexOf(e.ClickedItem);
            IWorkflowUIControl ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
            try
            {
                // The wait cursor is shown, and property-viewer updates, control drawing and
                // workflow layout are all suspended around the multi-step undo call.
                Cursor.Current = Cursors.WaitCursor;
                DUIManager.Instance.PropertiesViewer.SuspendPropertyValueUpdates();
                ctrl.SuspendDrawing();
                ctrl.WorkflowUI.SuspendLayout(true);
                (ctrl.WorkflowUI.Workflow.UndoManager as IMultiUndo).Undo(times);
            }
            finally
            {
                // The finally block resumes in the reverse order of suspension and returns focus
                // to the control, even when Undo throws. It uses the ctrl captured before the try,
                // so the same control that was suspended is resumed.
                ctrl.WorkflowUI.ResumeLayout(true, true);
                ctrl.ResumeDrawing();
                DUIManager.Instance.PropertiesViewer.ResumePropertyValueUpdates();
                Cursor.Current = Cursors.Default;
                ctrl.Focus();
            }
        }

        /// <summary>
        /// Same flow as UndoDropDown_ItemClicked, passing the clicked index to Redo as the step
        /// count.
        /// </summary>
        private static void RedoDropDown_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ContextMenuStrip cms = (sender as ContextMenuStrip);
            if (cms == null || DUIManager.Instance.SelectedWorkflowUIControl == null)
                return;
            int times = cms.Items.IndexOf(e.ClickedItem);
            IWorkflowUIControl ctrl = DUIManager.Instance.SelectedWorkflowUIControl;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                DUIManager.Instance.PropertiesViewer.SuspendPropertyValueUpdates();
                ctrl.SuspendDrawing();
                ctrl.WorkflowUI.SuspendLayout(true);
                (ctrl.WorkflowUI.Workflow.UndoManager as IMultiUndo).Redo(times);
            }
            finally
            {
                ctrl.WorkflowUI.ResumeLayout(true, true);
                ctrl.ResumeDrawing();
                DUIManager.Instance.PropertiesViewer.ResumePropertyValueUpdates();
                Cursor.Current = Cursors.Default;
                ctrl.Focus();
            }
        }

        /// <summary>
        /// Builds the File menu. The New submenu holds the workflow item (its text replaced by
        /// Resources.Command_NewWorkflow), the flowchart item when EnableFlowcharts is set, and
        /// last the File.New.WorkflowTypes item with its own empty submenu.
        /// </summary>
        private static LfMenu CreateFileMenu()
        {
            LfMenu fileMenu = new LfMenu();
            fileMenu.Key = "File";
            fileMenu.Name = Resources.Command_File;

            LfMenuItem newFileItem = new LfMenuItem(BaseProject.CommandManager["File.New"]);
            newFileItem.Menu = new LfMenu();
            // openItem holds the File.New.WorkflowTypes entry, added after the workflow and
            // flowchart items.
            LfMenuItem openItem;
            openItem = new LfMenuItem(BaseProject.CommandManager["File.New.WorkflowTypes"]);
            openItem.Menu = new LfMenu();

            LfMenuItem obnevioWorkflowItem = new LfMenuItem(BaseProject.CommandManager["File.New.ObnevioWorkflow"]);
            obnevioWorkflowItem.Text = Resources.Command_NewWorkflow;
            newFileItem.Menu.Items.Add(obnevioWorkflowItem);

            // NEW: legacy flowchart
            if (WFSettings.Current.EnableFlowcharts)
            {
                newFileItem.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.New.ObnevioFlowchart"]));
            }

            newFileItem.Menu.Items.Add(openItem);
            
            fileMenu.Items.Add(newFileItem);
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.Open"]));
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.OpenPublishedWorkflows"]));
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.Close"]));
            // Command-less LfMenuItem entries are placed between the New/Open/Close, save,
            // print-and-export, recent-files and Exit groups.
            fileMenu.Items.Add(new LfMenuItem());
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.Save"]));
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.SaveAs"]));
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.SaveAll"]));
            fileMenu.Items.Add(new LfMenuItem());
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.PrintPreview"]));

            // Print opens a submenu with Print and Print Summary, while print preview and page
            // setup sit directly in File.
            LfMenuItem printItem = new LfMenuItem(BaseProject.CommandManager["File.Print"]);
            printItem.Menu = new LfMenu();
            printItem.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.Print.Print"]));
            printItem.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.Print.PrintSummary"]));
            fileMenu.Items.Add(printItem);

            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.ExportAsImage"]));
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.PrintPageSetup"]));

            fileMenu.Items.Add(new LfMenuItem());
            LfMenuItem subMenu = new LfMenuItem(BaseProject.CommandManager["File.RecentFiles"]);
            subMenu.Menu = new LfMenu();
            // One recent-file slot per index from 0 to RecentFilesMax - 1, each bound to
            // File.RecentFile plus the index: a maximum of 4 gives File.RecentFile0 to
            // File.RecentFile3, and 0 leaves the submenu empty.
            for (int i = 0; i < DUIManagerBase.Instance.RecentFilesMax; i++)
            {
                subMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager[string.Concat("File.RecentFile", i.ToString())]));
            }
            fileMenu.Items.Add(subMenu);
            fileMenu.Items.Add(new LfMenuItem());
            fileMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["File.Exit"]));

            return fileMenu;
        }

        private static LfMenu CreateEditMenu()
        {
            // The caption comes from CommonWorkflowSR.Buttons.EditButton instead of Resources, and
            // Key and Name are set through an object initializer.
            LfMenu editMenu = new LfMenu() { Key = "Edit", Name = CommonWorkflowSR.Buttons.EditButton };

            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.Undo"]));
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.Redo"]));
            editMenu.Items.Add(new LfMenuItem());
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.Cut"]));
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.Copy"]));
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.Paste"]));
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.Delete"]));
            editMenu.Items.Add(new LfMenuItem());
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.SelectAll"]));
            editMenu.Items.AddSeparator();
            editMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Edit.FindReplace"]));

            return editMenu;
        }

        private static LfMenu CreateViewMenu()
        {
            LfMenu viewMenu = new LfMenu();
            viewMenu.Key = "View";
            viewMenu.Name = Resources.Command_View;

            // View lists toolbar visibility, then the tool-window commands in the same order as
            // the toolbar toggles, then tool, mode and layout commands.
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.Toolbar"]));
            viewMenu.Items.AddNew();
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.Tracking"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.SearchToolbox"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.InstanceDetails"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.ActivityToolbox"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.Properties"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.ErrorLog"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.Minimap"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.RuleManager"]));

            viewMenu.Items.AddNew();
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.UsePanTool"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.UseSelectionTool"]));
            viewMenu.Items.Add(new LfMenuItem());
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.FullScreenMode"]));
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.SwitchMode"])); 

            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.ResetWindowLayout"]));
            LfMenuItem propertiesPaneItem = new LfMenuItem(BaseProject.CommandManager["View.SwitchPropertiesPaneTo"]);
            propertiesPaneItem.Menu = new LfMenu();
            // Category entries are numbered from 1 through DUIManager.MaxCategoriesLimit
            // inclusive; a limit of 3 gives View.SwitchPropertiesPaneToCategory1 to
            // View.SwitchPropertiesPaneToCategory3.
            for (int i = 1; i <= DUIManager.MaxCategoriesLimit; i++)
            {
                propertiesPaneItem.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.SwitchPropertiesPaneToCategory" + i.ToString()]));
            }
            viewMenu.Items.Add(propertiesPaneItem);



            viewMenu.Items.AddNew();

            LfMenuItem zoomItem = new LfMenuItem(BaseProject.CommandManager["View.Zoom"]);
            zoomItem.Menu = new LfMenu();
            // Zoom entries are added by command ID while walking CanvasUIBase.ZoomLevels in
            // reverse. Each decimal factor is multiplied by 100 and truncated to int, so 1.5 gives
            // View.Zoom.150 and 0.25 gives View.Zoom.25; two levels that truncate to the same
            // integer would give the same ID.
            foreach (decimal zoomLevel in Enumerable.Reverse(CanvasUIBase.ZoomLevels))
            {
                int zoomLevelInt = (int)(zoomLevel * 100);
                zoomItem.Menu.Items.Add( string.Concat("View.Zoom.", zoomLevelInt));
            }
            viewMenu.Items.Add(zoomItem);
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.UseCompactLayout"]));
            viewMenu.Items.AddNew();
            viewMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["View.Refresh"]));
           
            return viewMenu;
        }

        private static LfMenu CreateWorkflowMenu()
        {
            // Workflow menu: Download, a Run submenu, a Publish submenu whose Normal entry takes
            // its text from Resources.Command_PublishWorkflow, Validate, Create Report, then the
            // properties, delete, export, import and control entries.
            LfMenu workflowMenu = new LfMenu() { Key = "Workflow", Name = Resources.Command_Workflow };

            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Download"]));

            LfMenuItem initMenu = new LfMenuItem(BaseProject.CommandManager["Workflow.RunWorkflows"]);
            initMenu.Menu = new LfMenu();
            initMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.RunWorkflows.RunCurrentWorkflow"]));
            initMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.RunWorkflows.RunCurrentWorkflowAgain"]));
            workflowMenu.Items.Add(initMenu);
            LfMenuItem publishMenu = new LfMenuItem(BaseProject.CommandManager["Workflow.Publish"]);
            publishMenu.Menu = new LfMenu();
            LfMenuItem publishItem = new LfMenuItem(BaseProject.CommandManager["Workflow.Publish.Normal"]);
            publishItem.Text = Resources.Command_PublishWorkflow;
            publishMenu.Menu.Items.Add(publishItem);
            publishMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Publish.Wizard"]));
            publishMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Publish.All"]));
            publishMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Publish.Template"]));
            workflowMenu.Items.Add(publishMenu);
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Validate"]));
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.CreateReport"]));

            // This submenu item has no command; only its text and child items are set.
            LfMenuItem workflowPropertiesSubMenu = new LfMenuItem();
            workflowPropertiesSubMenu.Text = CommonWorkflowStrings.WorkflowProperties;
            workflowPropertiesSubMenu.Menu = new LfMenu();

            workflowPropertiesSubMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.ViewProperties"]));
            workflowPropertiesSubMenu.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.TerminationEmailProperties"]));
            workflowMenu.Items.Add(workflowPropertiesSubMenu);

            workflowMenu.Items.Add(new LfMenuItem());
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Delete"]));
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.DeleteTemplate"]));
            workflowMenu.Items.Add(new LfMenuItem());
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Export"]));
            workflowMenu.Items.Add(new LfMenuItem());
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.ImportWithRules"]));
            workflowMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.ExportWithRules"]));
            workflowMenu.Items.Add(new LfMenuItem());

            // The Control submenu's LfMenu gets a Name from Resources.WorkflowControlMenu, unlike
            // the other submenus here, and holds Complete and Terminate.
            LfMenuItem workflowControlItem = new LfMenuItem(BaseProject.CommandManager["Workflow.Control"]);
            workflowControlItem.Menu = new LfMenu();
            workflowControlItem.Menu.Name = Resources.WorkflowControlMenu;
            workflowControlItem.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Control.Complete"]));
            workflowControlItem.Menu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Workflow.Control.Terminate"]));
            workflowMenu.Items.Add(workflowControlItem);

            return workflowMenu;
        }

        private static LfMenu CreateToolsMenu()
        {
            // Tools and Help add items two ways: as LfMenuItem wrapping a command looked up here,
            // or through Items.Add with a bare command ID string.
            LfMenu toolMenu = new LfMenu() { Key = "Tools", Name = Resources.Command_Tools };

            toolMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Tools.UserProviderConfig"]));
            toolMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Tools.Options"]));
            toolMenu.Items.AddSeparator();
            toolMenu.Items.Add("Tools.ConnectToWorkflowServer");
            toolMenu.Items.AddSeparator();
            toolMenu.Items.Add("Tools.WfConsole");
            toolMenu.Items.Add("Tools.LfConsole");

            return toolMenu;
        }

        private static LfMenu CreateHelpMenu()
        {
            LfMenu helpMenu = new LfMenu() { Key = "Help", Name = Resources.Command_Help };

            helpMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Help.Help"]));
            helpMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Help.Activity"]));
            helpMenu.Items.AddSeparator();
            helpMenu.Items.Add("Help.LanguagePortal");
            helpMenu.Items.AddSeparator();
            helpMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Help.SupportSite"]));
            helpMenu.Items.AddSeparator();
            helpMenu.Items.Add(new LfMenuItem(BaseProject.CommandManager["Help.About"]));

            return helpMenu;
        }

        #region Window initialilzation code
        /// <summary>
        /// The toolbox floats 4 pixels inside the form's left edge (LeftPanelDefaultWidth + 4 in
        /// from the right edge when right-to-left) and HeaderSpace below the top. Float height is
        /// form height minus header, bottom panel and footer: a 1000-high form with HeaderSpace 94
        /// gives 1000 - 94 - 250 - 24 = 632. The docked size sets only the 250 width, with height
        /// 0.
        /// </summary>
        private static void SetDefaultWindowLayoutForToolbox(IBackendItem toolbox, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(toolbox, new Point(form.Left + 4, form.Top + HeaderSpace));
            else
                form.SetFloatLocation(toolbox, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Top + HeaderSpace));

            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;
            form.SetFloatSize(toolbox, new Size(LeftPanelDefaultWidth, height));
            form.SetDockedSize(toolbox, new Size(LeftPanelDefaultWidth, 0));
            form.SetAutoHideSize(toolbox, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// Search results float beside the left panel, BottomPanelDefaultHeight + FooterSpace above
        /// the bottom edge. Float and docked widths are form width less both side panels, so a
        /// 1200-wide form gives 700; the auto-hide size uses the 250 side-panel width.
        /// </summary>
        private static void SetDefaultWindowLayoutForSearchResults(IBackendItem searchResults, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(searchResults, new Point(form.Left + 4 + LeftPanelDefaultWidth, form.Bottom - BottomPanelDefaultHeight - FooterSpace));
            else
                form.SetFloatLocation(searchResults, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Bottom - BottomPanelDefaultHeight - FooterSpace));

            int width = form.Width - LeftPanelDefaultWidth - RightPanelDefaultWidth;
            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;
            form.SetFloatSize(searchResults, new Size(width, height));
            form.SetDockedSize(searchResults, new Size(width, BottomPanelDefaultHeight));
            form.SetAutoHideSize(searchResults, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// Same geometry as the toolbox: the left column under the header, 250 wide, float height
        /// form height minus HeaderSpace, BottomPanelDefaultHeight and FooterSpace.
        /// </summary>
        private static void SetDefaultWindowLayoutForSearch(IBackendItem search, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(search, new Point(form.Left + 4, form.Top + HeaderSpace));
            else
                form.SetFloatLocation(search, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Top + HeaderSpace));

            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;
            form.SetFloatSize(search, new Size(LeftPanelDefaultWidth, height));
            form.SetDockedSize(search, new Size(LeftPanelDefaultWidth, 0));
            form.SetAutoHideSize(search, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// The search toolbox also uses the toolbox geometry and is grouped with the toolbox in
        /// SetDefaultWindowLayout.
        /// </summary>
        private static void SetDefaultWindowLayoutForSearchToolbox(IBackendItem searchToolbox, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(searchToolbox, new Point(form.Left + 4, form.Top + HeaderSpace));
            else
                form.SetFloatLocation(searchToolbox, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Top + HeaderSpace));

            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;
            form.SetFloatSize(searchToolbox, new Size(LeftPanelDefaultWidth, height));
            form.SetDockedSize(searchToolbox, new Size(LeftPanelDefaultWidth, 0));
            form.SetAutoHideSize(searchToolbox, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// Properties floats on the side opposite the toolbox: RightPanelDefaultWidth + 4 in from
        /// the right edge, or 4 from the left when right-to-left. Its float height subtracts only
        /// HeaderSpace, so a 1000-high form with HeaderSpace 94 gives 906, taller than the
        /// left-column windows.
        /// </summary>
        private static void SetDefaultWindowLayoutForProperties(IBackendItem properties, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(properties, new Point(form.Right - RightPanelDefaultWidth - 4, form.Top + HeaderSpace));
            else
                form.SetFloatLocation(properties, new Point(form.Left + 4, form.Top + HeaderSpace));

            form.SetFloatSize(properties, new Size(RightPanelDefaultWidth, form.Height - HeaderSpace));
            form.SetDockedSize(properties, new Size(RightPanelDefaultWidth, 0));
            form.SetAutoHideSize(properties, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }
        
        /// <summary>
        /// The minimap floats at the bottom of the left column, BottomPanelDefaultHeight +
        /// FooterSpace above the form's bottom edge, and is 250 by 250 in float, docked and
        /// auto-hide sizes alike.
        /// </summary>
        private static void SetDefaultWindowLayoutForMinimap(IBackendItem minimap, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(minimap, new Point(form.Left + 4, form.Bottom - BottomPanelDefaultHeight - FooterSpace));
            else
                form.SetFloatLocation(minimap, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Bottom - BottomPanelDefaultHeight - FooterSpace));
            form.SetFloatSize(minimap, new Size(RightPanelDefaultWidth, BottomPanelDefaultHeight));
            form.SetDockedSize(minimap, new Size(RightPanelDefaultWidth, BottomPanelDefaultHeight));
            form.SetAutoHideSize(minimap, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// The error log floats just right of the left panel, above the footer. Its width is form
        /// width less both side panels, and its auto-hide size keeps that width, unlike search
        /// results.
        /// </summary>
        private static void SetDefaultWindowLayoutForErrorLog(IBackendItem errorLog, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(errorLog, new Point(form.Left + LeftPanelDefaultWidth + 4, form.Bottom - BottomPanelDefaultHeight - FooterSpace));
            else
                form.SetFloatLocation(errorLog, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Bottom - BottomPanelDefaultHeight - FooterSpace));
            int width = form.Width - LeftPanelDefaultWidth - RightPanelDefaultWidth;
            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;
            form.SetFloatSize(errorLog, new Size(width, height));
            form.SetDockedSize(errorLog, new Size(width, BottomPanelDefaultHeight));
            form.SetAutoHideSize(errorLog, new Size(width, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// Find-activity gets the left-column geometry; SetDefaultWindowLayout floats and then
        /// closes it, so the float location and size set here are the ones in place when it is
        /// floated.
        /// </summary>
        private static void SetDefaultWindowLayoutForFindActivity(IBackendItem findActivity, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(findActivity, new Point(form.Left + 4, form.Top + HeaderSpace));
            else
                form.SetFloatLocation(findActivity, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Top + HeaderSpace));

            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;
            form.SetFloatSize(findActivity, new Size(LeftPanelDefaultWidth, height));
            form.SetDockedSize(findActivity, new Size(LeftPanelDefaultWidth, 0));
            form.SetAutoHideSize(findActivity, new Size(LeftPanelDefaultWidth, BottomPanelDefaultHeight));
        }

        /// <summary>
        /// The rule manager floats top-left under the header but is sized like the bottom windows,
        /// with 4 more pixels taken off the width: a 1200-wide form gives 1200 - 250 - 250 - 4 =
        /// 696. Docked and auto-hide sizes are that width by BottomPanelDefaultHeight.
        /// </summary>
        private static void SetDefaultWindowLayoutForRuleManager(IBackendItem ruleManager, AbstractUIForm form, bool rightToLeft)
        {
            if (!rightToLeft)
                form.SetFloatLocation(ruleManager, new Point(form.Left + 4, form.Top + HeaderSpace));
            else
                form.SetFloatLocation(ruleManager, new Point(form.Right - LeftPanelDefaultWidth - 4, form.Top + HeaderSpace));
            int width = form.Width - LeftPanelDefaultWidth - RightPanelDefaultWidth - 4;
            int height = form.Height - HeaderSpace - BottomPanelDefaultHeight - FooterSpace;

            form.SetFloatSize(ruleManager, new Size(width, height));
            form.SetDockedSize(ruleManager, new Size(width, BottomPanelDefaultHeight));
            form.SetAutoHideSize(ruleManager, new Size(width, BottomPanelDefaultHeight));
        }
        #endregion
    }
}
