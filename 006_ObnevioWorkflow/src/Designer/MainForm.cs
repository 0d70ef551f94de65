/*
 * Sets up the designer's main tabbed window and its look. The constructor loads the designer
 * resources, then paints the form and its top-level controls off-white, and finally applies the
 * custom theme. The theme is skipped entirely when safe Windows colors are on.
 * PreInitializeComponent shows a wait cursor and disables the form, and OnClosed puts the default
 * cursor back. Command keys come from a key map that is built on first use through an overridable
 * factory and applied before the base class assigns its own keys.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Obnevio.ComponentModel;
using Obnevio.Project.CommandManager;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.UI;
using Obnevio.UI;

namespace Obnevio.Workflow.Designer
{
    public partial class MainForm : Project.TabbedUI.TabbedUIForm
    {
        #region Private Fields
        /// <summary>
        /// Backing field for DefaultKeyMap; stays null until the property is first read or
        /// explicitly set.
        /// </summary>
        private WFDefaultKeys defaultKeyMap;
        #endregion

        #region Constructors
        public MainForm()
        {
            // Runs first so the resource values exist before the icon and background below replace
            // them.
            InitializeComponent();
            this.Icon = Resources.WFdesigner;
            this.BackColor = Obnevio.Workflow.UI.PropertiesTheme.OffWhiteBackground;
            // Controls lists only the form's direct children, so nested controls keep whatever
            // background they already had.
            foreach (Control c in this.Controls)
            {
                c.BackColor = Obnevio.Workflow.UI.PropertiesTheme.OffWhiteBackground;
            }

            // Runs last so the theme colors are set after the form and its controls have their
            // resource and off-white values.
            this.InitializeTheme();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The getter builds the map through CreateDefaultKeyMap the first time it finds the field
        /// null. Setting null therefore makes the next read build a fresh default map.
        /// </summary>
        public WFDefaultKeys DefaultKeyMap
        {
            get
            {
                if (defaultKeyMap == null)
                    defaultKeyMap = this.CreateDefaultKeyMap();
                return defaultKeyMap;
            }
            set
            {
                defaultKeyMap = value;
            }
        }
        #endregion

        /// <summary>
        /// The base close handling runs first, then the cursor is reset so a wait cursor set in
        /// PreInitializeComponent does not stay after the form closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Application.DoEvents processes pending messages so the wait cursor can appear, and the
        /// form is disabled to block input, both before base.PreInitializeComponent runs.
        /// </summary>
        protected override void PreInitializeComponent()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
            this.Enabled = false;
            base.PreInitializeComponent();
        }

        /// <summary>
        /// Overridable factory used only by the DefaultKeyMap getter when no map has been cached or
        /// assigned yet.
        /// </summary>
        protected virtual WFDefaultKeys CreateDefaultKeyMap()
        {
            return new WFDefaultKeys();
        }

        /// <summary>
        /// Reading DefaultKeyMap here creates the map on first use; its assignments go into keyMap
        /// before base.AssignCommandKeys runs.
        /// </summary>
        protected override void AssignCommandKeys(CommandKeyMap keyMap)
        {
            this.DefaultKeyMap.Assign(keyMap);
            base.AssignCommandKeys(keyMap);
        }

        /// <summary>
        /// The form itself implements IAbstractUIFormTheme, so every setting below goes through its
        /// own theme interface.
        /// </summary>
        private void InitializeTheme()
        {
            IAbstractUIFormTheme theme = this;
            // With safe Windows colors on, nothing below runs: no theme colors, fonts or tool
            // strip renderers are changed.
            if (!Theme.UseSafeWindowsColors)
            {
                // Root settings cover the dock containers, the tabbed MDI root container and its
                // borders, the splitters and the dock title bars.
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerBackgroundFill",
                    Color.White);
                theme.SetColor(AbstractUIFormThemeComponent.Root, "TabbedMdiRootContainerBackgroundFill",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "TabbedMdiRootContainerInnerBorderColor",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "TabbedMdiRootContainerOuterBorderColor",
                    Color.FromArgb(255, 160, 160, 160));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockObjectSplitterBackgroundFill",
                    Color.White);
                // These three values go through SetProperty instead of SetColor: a border flag and
                // two window background colors.
                theme.SetProperty(AbstractUIFormThemeComponent.Root, "DrawDockWindowBorder", true);
                theme.SetProperty(AbstractUIFormThemeComponent.Root, "ToolWindowBackgroundColor", Color.FromArgb(255, 246, 246, 246));
                theme.SetProperty(AbstractUIFormThemeComponent.Root, "TabbedWindowBackgroundColor", Color.FromArgb(255, 246, 246, 246));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarActiveBorder",
                    Color.FromArgb(255, 160, 160, 160));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarInactiveBorder",
                    Color.FromArgb(255, 160, 160, 160));
                // A new Font is built from the system caption font family at 8.25 points, bold,
                // with the size given in points.
                theme.SetFont(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarFont",
                    new Font(SystemFonts.CaptionFont.FontFamily, 8.25f,
                        FontStyle.Bold, GraphicsUnit.Point));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarInactiveForeColor",
                    Color.FromArgb(255, 99, 99, 99));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarInactiveBackgroundFill",
                    Color.FromArgb(255, 223, 223, 223));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarActiveForeColor",
                    Color.FromArgb(255, 99, 99, 99));
                theme.SetColor(AbstractUIFormThemeComponent.Root, "DockContainerTitleBarActiveBackgroundFill",
                    Color.FromArgb(255, 208, 208, 208));

                // Primary tab strip: tab containers and unselected tabs share one background
                // color, while the selected tab and page use another. Selected tabs get a bold
                // 9-point font.
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripBackgroundFill",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripPageDefaultBackgroundFill",
                    Color.FromArgb(255, 246, 246, 246));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabContainerBackgroundFill",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabSelectedBackgroundFill",
                    Color.FromArgb(255, 246, 246, 246));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabSelectedBorderColor",
                    Color.FromArgb(255, 160, 160, 160));
                theme.SetFont(AbstractUIFormThemeComponent.Primary, "TabStripTabSelectedFont",
                    new Font(SystemFonts.CaptionFont.FontFamily, 9f,
                        FontStyle.Bold, GraphicsUnit.Point));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabSelectedForeColor",
                    Color.FromArgb(255, 85, 85, 85));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabUnselectedBackgroundFill",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabUnselectedBorderColor",
                    Color.FromArgb(255, 160, 160, 160));
                // No FontStyle is passed here, so unselected primary tabs use the regular style at
                // 9 points.
                theme.SetFont(AbstractUIFormThemeComponent.Primary, "TabStripTabUnselectedFont",
                    new Font(SystemFonts.CaptionFont.FontFamily, 9f,
                        GraphicsUnit.Point));
                theme.SetColor(AbstractUIFormThemeComponent.Primary, "TabStripTabUnselectedForeColor",
                    Color.FromArgb(255, 85, 85, 85));
                
                // Secondary tab strip: the strip, the page and the selected tab are white, and the
                // selected font is regular rather than bold as on the primary strip.
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripBackgroundFill",
                    Color.White);
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripPageDefaultBackgroundFill",
                    Color.White);
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripTabContainerBackgroundFill",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripTabSelectedBackgroundFill",
                    Color.White);
                theme.SetFont(AbstractUIFormThemeComponent.Secondary, "TabStripTabSelectedFont",
                    new Font(SystemFonts.CaptionFont.FontFamily, 9f,
                        GraphicsUnit.Point));
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripTabSelectedForeColor",
                    Color.FromArgb(255, 85, 85, 85));
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripTabUnselectedBackgroundFill",
                    Color.FromArgb(255, 240, 240, 240));
                theme.SetFont(AbstractUIFormThemeComponent.Secondary, "TabStripTabUnselectedFont",
                    new Font(SystemFonts.CaptionFont.FontFamily, 9f,
                        GraphicsUnit.Point));
                theme.SetColor(AbstractUIFormThemeComponent.Secondary, "TabStripTabUnselectedForeColor",
                    Color.FromArgb(255, 85, 85, 85));

                // These renderers are set through the type names, so they change the default for
                // every menu and tool strip type listed, not just this form's.
                RtlContextMenu.DefaultRenderer = WorkflowToolStripRenderer.Default;
                ThemedContextMenuStrip.DefaultRenderer = WorkflowToolStripRenderer.Default;
                ThemedToolStrip.DefaultRenderer = WorkflowToolStripRenderer.Default;
                LfContextMenuStrip.DefaultRenderer = WorkflowToolStripRenderer.Default;
                // The print preview gets its own renderer instance with RoundedEdges off instead
                // of the shared Default instance.
                Obnevio.UI.Printing.LfPrintPreviewDialog.DefaultToolStripRenderer = new WorkflowToolStripRenderer()
                {
                    RoundedEdges = false
                };

            }
        }
    }
}
