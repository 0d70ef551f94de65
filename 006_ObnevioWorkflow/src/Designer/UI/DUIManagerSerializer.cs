/*
 * Saves and restores the designer's per-user state as XML: an older single-file format,
 * per-culture window layouts, themes, options, recent files, the toolbar and autosave recovery.
 * Many loaders ask DUIManager.Instance.LayoutManager whether a key exists and then pass a reader
 * callback to LoadLayout. Save callbacks such as SaveToolbar and SaveConditionEditorSize are
 * handed to SaveLayout under a key. Two static lists link the startup steps:
 * LoadAdditionalLayoutInfo fills canvasesToOpen and LoadAutoSaveFiles fills autosaveFiles, and
 * both must run before LoadPreviouslyOpenAndAutoSavedCanvases pairs them up.
 */
using Obnevio.Connection;
using Obnevio.Project;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.UI.Toolbox2;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
namespace Obnevio.Workflow.Designer.UI
{


  /// <summary>
  /// Static holder for all load and save helpers; its only state is the three static fields below,
  /// and it is shared by every caller.
  /// </summary>
  static class DUIManagerSerializer
  {
    /// <summary>
    /// Error id passed to WER.NewException when the layout-manager toolbar load in LoadToolbar()
    /// throws.
    /// </summary>
    private const int ToolbarLayoutCouldNotBeLoaded = WFErr.ToolbarLayoutFailedToLoad;

    /// <summary>
    /// Full paths of the top-level files in AutoSaveDirectory that match "~$*", as collected by
    /// LoadAutoSaveFiles; the list is cleared on each call, so it only reflects the last scan.
    /// </summary>
    private static List<string> autosaveFiles = new List<string>();
    /// <summary>
    /// Paths of the documents that were open when the additional layout info was saved;
    /// LoadAdditionalLayoutInfo clears and refills it, and LoadPreviouslyOpenAndAutoSavedCanvases
    /// reads it.
    /// </summary>
    private static List<string> canvasesToOpen = new List<string>();
    /// <summary>
    /// Condition editor size: set to 600 by 375 and then possibly overwritten by
    /// LoadDesignerFileOld, and written back out by SaveConditionEditorSize.
    /// </summary>
    private static Size conditionEditorSize;

    #region Properties

    /// <summary>
    /// Returns the correct file path for the folder containing autosave files
    /// </summary>
    private static string AutoSaveDirectory
    {
      // The per-user roaming application data folder plus a relative path that ends in a
      // separator; LoadAutoSaveFiles only scans it if it already exists.
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF\Autosave\"); }
    }

    #endregion

    #region Old Toolbox Layout Methods

    /// <summary>
    /// Reads the older stand-alone toolbox file; returns true only when it exists and ReadXml
    /// completes without throwing. Both a missing file and any exception restore the default
    /// toolbox and return false, so the caller can tell whether anything was loaded.
    /// </summary>
    public static bool LoadToolboxLayoutOld()
    {
      var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WorkflowDesignerToolbox.xml");
      if (File.Exists(filePath))
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external DTDs and entities in the file are not fetched; the other
            // readers in this class are set up the same way.
            reader.XmlResolver = null;
            ((IToolbox)DUIManager.Instance.ToolboxContainer.Toolbox).ReadXml(reader);
          }
          return true;
        }
        catch
        {
          DUIManager.Instance.ToolboxContainer.Toolbox.RestoreDefault(false);
          return false;
        }
      }
      DUIManager.Instance.ToolboxContainer.Toolbox.RestoreDefault(false);
      return false;
    }

    /// <summary>
    /// Loads the toolbox from the layout manager's "Toolbox" entry when there is one, and restores
    /// the default toolbox when there is not. When ReadXml throws, an error message is shown and
    /// RestoreDefault is not called.
    /// </summary>
    public static void LoadToolboxLayout()
    {
      if (DUIManager.Instance.LayoutManager.HasLayout("Toolbox"))
      {
        try
        {
          // ReadXml is passed as the reader callback; this is the only load here that uses
          // LayoutCultureRequirement.Optional, while the others use NotRequired.
          DUIManager.Instance.LayoutManager.LoadLayout("Toolbox", ((IToolbox)DUIManager.Instance.ToolboxContainer.Toolbox).ReadXml, LayoutCultureRequirement.Optional);
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(WID.CannotLoadToolBoxLayout, e));
        }
      }
      else
        DUIManager.Instance.ToolboxContainer.Toolbox.RestoreDefault(false);
    }

    #endregion

    #region Old Designer Layout Methods

    /// <summary>
    /// Returns true iff "WorkflowDesigner.xml" exists
    /// </summary>
    /// <returns></returns>
    public static bool LoadDesignerFileOld()
    {
      // Stays false unless the older designer file exists and is parsed to its closing element.
      // The connection profile migration further down runs whatever this value is.
      bool success = false;
      string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WorkflowDesigner.xml");
      if (File.Exists(filePath))
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            // ReadToFollowing moves to the Designer element, and ReadStartElement then consumes
            // it, so the loop starts at its first child.
            reader.ReadToFollowing("Designer");
            reader.ReadStartElement("Designer");
            //the size of the conditions editor
            conditionEditorSize = new Size(600, 375);
            // The loop ends when the reader reaches the closing Designer tag. Every branch must
            // move the reader past the element it handles; a branch that does not advance would
            // loop forever.
            while (reader.Name != "Designer")
            {
              // Nodes that are not elements, such as text, are skipped one at a time.
              if (reader.NodeType == XmlNodeType.Element)
              {
                string name = reader.Name;
                switch (name)
                {
                  case "DesignMode":
                    //are we in live-view or design-mode at startup?
                    DUIManager.Instance.DesignMode = reader.ReadElementContentAsBoolean(true);
                    break;
                  case "PropertiesViewer":
                    ReadProperties(reader);
                    break;
                  case "Canvases":
                    //load any previously loaded canvases files
                    ReadLegacyCanvases(reader);
                    break;
                  case "SelectedCanvas":
                    // load the last canvases that was active
                    reader.Read();
                    break;
                  case "SelectedWindow":
                    //Several tool windows can stack on top of one another
                    //going to store the value to set the one that was last selected when the designer was closed
                    DUIManager.Instance.IsToolWindowToLoadAsSelectedATabbedDoc = reader.GetAttributeAsBoolean("TabbedDocument", false);
                    DUIManager.Instance.NameOfToolWindowToLoadAsSelected = reader.GetAttribute("Name");
                    // The element carries its data in attributes, so a single Read steps past it.
                    reader.Read();
                    break;
                  case "RecentFiles":
                    ReadRecentFiles(reader);
                    break;
                  case "Minimap":
                    // The Minimap element is read past and its value is ignored.
                    reader.Read();
                    break;
                  case "Autosave":
                    // Both autosave values come from attributes of the Autosave element, with
                    // fallbacks of true and every 15.
                    WFSettings.Current.Autosave = reader.GetAttributeAsBoolean("Autosave", true);
                    WFSettings.Current.AutosaveFrequency = reader.GetAttributeAsInt32("AutosaveFrequency", 15);
                    reader.Read();
                    break;
                  case "ShowEditParametersLink":
                    WFSettings.Current.ShowEditParametersLink = reader.ReadElementContentAsBoolean(false);
                    break;
                  case "EnforceToolboxAlphabeticalOrder":
                    WFSettings.Current.EnforceToolboxAlphabeticalOrder = reader.ReadElementContentAsBoolean(true);
                    break;
                  case "DisableToolTips":
                    WFSettings.Current.DisableToolTips = reader.ReadElementContentAsBoolean(false);
                    break;
                  case "ShowActivityDescriptions":
                    // The older single flag maps to descriptions only, and summaries are always
                    // switched off when this element is present.
                    bool showDescriptions = reader.ReadElementContentAsBoolean(false);
                    WFSettings.Current.ShowActivityDescriptionsByDefault = showDescriptions;
                    WFSettings.Current.ShowActivitySummariesByDefault = false;
                    break;
                  case "UseOnlineHelp":
                    //The contents of this element is not used by WorkflowDesigner.
                    reader.Skip();
                    break;
                  case "CheckHelpConnection":
                    //The contents of this element is not used by WorkflowDesigner.
                    reader.Skip();
                    break;
                  case "SearchResults":
                    //Save the state of SearchResultsDockablePanel
                    reader.ReadStartElement();
                    // The search results panel reads the element's children itself;
                    // ReadStartElement and ReadEndElement frame that content.
                    DUIManager.Instance.SearchResults.LoadLayout(reader);
                    reader.ReadEndElement();
                    break;
                  case "Toolbar":
                    // The toolbar is applied from the older file first, and then SaveToolbar is
                    // handed to the layout manager under "Toolbar", the same key that
                    // LoadToolbar() reads.
                    LoadToolbar(reader);
                    DUIManager.Instance.LayoutManager.SaveLayout("Toolbar", SaveToolbar);
                    break;
                  case "SearchView":
                    //Saving the state of the recursive search and persist options check-boxes
                    reader.ReadStartElement();
                    SearchManager.Instance.Load(reader);
                    reader.ReadEndElement();
                    break;
                  case "FindReplaceSettings":
                    //Save the state of the FindReplacePanel
                    reader.ReadStartElement("FindReplaceSettings");
                    DUIManager.Instance.FindReplace.LoadSettings(reader);
                    reader.ReadEndElement();
                    break;
                  case "PublishingWizard":
                    WFSettings.Current.ReadOldPublishingSettings(reader);
                    // OnLoaded is raised right after the older publishing settings are read, so
                    // listeners see them at once.
                    WFSettings.Current.OnLoaded();
                    break;
                  case "GhostDrag":
                    // The value is read only to move past the element; the setting is discarded.
                    reader.ReadElementContentAsBoolean();
                    break;
                  case "ConditionEditorSize":
                    // The two child elements are read in order with no name check: the first is
                    // taken as width and the second as height. For example,
                    // <Width>800</Width><Height>500</Height> gives an 800 by 500 size.
                    reader.ReadStartElement("ConditionEditorSize");
                    int width = reader.ReadElementContentAsInt();
                    int height = reader.ReadElementContentAsInt();
                    reader.ReadEndElement();
                    conditionEditorSize = new Size(width, height);
                    break;
                  default:
                    // Unknown elements are skipped with their whole subtree, so newer or foreign
                    // entries don't break the parse.
                    reader.Skip();
                    break;
                }
              }
              else
                reader.Skip();
            }
            // Runs after the loop, so the size handed to the layout manager is either the 600 by
            // 375 default or the size read from the file.
            DUIManager.Instance.LayoutManager.SaveLayout("ConditionEditorSize", SaveConditionEditorSize);
            // Consumes the closing Designer tag on which the loop stopped.
            reader.ReadEndElement();
          }
          success = true;
        }
        catch (Exception e)
        {
          // A parse error leaves success false. Settings applied before the failing element stay
          // applied.
          BaseProject.ShowErrorMessage(WER.NewException(WID.DesignerSettingsFileIsNotValid, e));
        }
      }
      //Migrate full logon profiles from Obnevio Workflow 8.2 to Workflow 8.3 commmon settings
      try
      {
        // Profile migration: every system and user profile of the manager built with true is added
        // to the manager built with the default constructor, and that manager is saved. Any
        // exception in this block, including from the user.config read, is swallowed.
        ConnectionProfileManager oldOnlySystemProfiles = new ConnectionProfileManager();
        ConnectionProfileManager oldOnlyUserProfiles = new ConnectionProfileManager(true);
        foreach (ConnectionProfile profile in oldOnlyUserProfiles.SystemProfiles)
        {
          oldOnlySystemProfiles.AddSystemProfile(profile);
        }
        foreach (ConnectionProfile profile in oldOnlyUserProfiles.UserProfiles)
        {
          oldOnlySystemProfiles.AddUserProfile(profile);
        }
        oldOnlySystemProfiles.Save();
        // A fixed path under per-user local application data; it is read only if the file exists,
        // and only to take the default connection profile name.
        string userConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Obnevio\Obnevio.Workflow.Desig_Url_33svaidu4oss4fp1ehk4lgyk3sa5nhq1\8.0.0.0\user.config");
        if (File.Exists(userConfigPath))
        {
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.IgnoreWhitespace = true;
          settings.IgnoreComments = true;
          // With CheckCharacters off, characters that XML does not allow do not stop the read.
          settings.CheckCharacters = false;
          using (XmlReader reader = XmlReader.Create(userConfigPath, settings))
          {
            // The IsEmptyElement test avoids calling ReadStartElement on an empty settings
            // element, which has no children to walk.
            if (reader.ReadToFollowing("Obnevio.Connection.Properties.Settings") && !reader.IsEmptyElement)
            {
              reader.ReadStartElement("Obnevio.Connection.Properties.Settings");
              // Walks the setting siblings until it finds the one named DefaultProfileName; the
              // NodeType check stops the walk at the end of the stream.
              while (reader.Name == "setting" && reader.NodeType != XmlNodeType.None)
              {
                if (string.Equals(reader.GetAttribute("name"), "DefaultProfileName"))
                {
                  // The matching setting's first child holds the value; its text becomes the
                  // default profile name, and the break ends the search.
                  reader.ReadStartElement("setting");
                  WFSettings.Current.DefaultConnectionProfileName = reader.ReadElementContentAsString();
                  break;
                }
                else
                {
                  // When no further setting sibling exists, the reader is left on the parent's end
                  // tag, whose name is not "setting", so the loop ends.
                  reader.ReadToNextSibling("setting");
                }
              }
            }
          }
        }
      }
      catch
      {
      }
      // Reports only whether the older designer file was parsed; the migration result has no
      // effect on it.
      return success;
    }

    #endregion

    #region Tool Window Layout Serialize Methods

    /// <summary>
    /// Empty elements are stepped past with one Read; otherwise the properties viewer reads the
    /// content between the start and end tags.
    /// </summary>
    public static void ReadProperties(XmlTextReader reader)
    {
      if (!reader.IsEmptyElement)
      {
        reader.ReadStartElement();
        DUIManager.Instance.PropertiesViewer.Load(reader);
        reader.ReadEndElement();
      }
      else
        reader.Read();
    }

    /// <summary>
    /// This method exists only to read the old designer xml file.
    /// </summary>
    /// <param name="reader"></param>
    public static void ReadLegacyCanvases(XmlTextReader reader)
    {
      // An empty Canvases element is consumed with a single Read.
      if (!reader.IsEmptyElement)
      {
        reader.ReadStartElement("Canvases");
        do
        {
          string path = reader.GetAttribute("Path");
        }
        while (reader.ReadToNextSibling("Designer"));
        reader.ReadEndElement();
      }
      else
        reader.Read();
    }

    /// <summary>
    /// Clears the recent files list first, so the list ends up empty if the reader is not on a
    /// RecentFiles element. Each setting changes only when its attribute is present, and
    /// UpdateRecentFilesList always runs so the UI matches the list.
    /// </summary>
    public static void ReadRecentFiles(XmlTextReader reader)
    {
      DUIManager.Instance.RecentFiles.Clear();
      if (reader.NodeType == XmlNodeType.Element && reader.Name == "RecentFiles")
      {
        if (reader.GetAttribute("ShowRecentFiles") != null)
        {
          WFSettings.Current.ShowRecentFilesList = reader.GetAttributeAsBoolean("ShowRecentFiles", true);
        }
        if (reader.GetAttribute("RecentFilesCount") != null)
        {
          WFSettings.Current.RecentFilesToShow = reader.GetAttributeAsInt32("RecentFilesCount", 10);
        }
        if (!reader.IsEmptyElement)
        {
          reader.ReadStartElement("RecentFiles");
          // Each RecentFile element is expected to be empty with a Path attribute; Read moves to
          // the next sibling. The loop stops at the first node that is not a RecentFile.
          while (reader.NodeType == XmlNodeType.Element && reader.Name == "RecentFile")
          {
            string path = reader.GetAttribute("Path");
            DUIManager.Instance.RecentFiles.Add(path);
            reader.Read();
          }
          reader.ReadEndElement();
        }
        else
          reader.Read();
      }
      DUIManager.Instance.UpdateRecentFilesList();
    }

    #endregion

    #region Form Position and Window Layout Methods

    /// <summary>
    /// Returns true iff "WorkflowDesignerSettings.xml" exists
    /// </summary>
    public static bool LoadFormPositionOld()
    {
      // Reads the window position from the older settings file. It returns true whenever the file
      // parses without error, even if it has no Location element. A missing file or an error
      // maximizes the form over the working area and returns false.
      string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WorkflowDesignerSettings.xml");
      if (File.Exists(filePath))
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            reader.ReadToFollowing("Location");
            // If there is no Location element, ReadToFollowing ends at end of file, this test
            // fails, and nothing is applied.
            if (reader.IsStartElement("Location"))
            {
              reader.ReadStartElement("Location");
              // Child order is fixed: State, then the X, Y, Width and Height integers, with no
              // name checks for the last four.
              FormWindowState state = XmlUtility.ReadElementContentAsEnum<FormWindowState>(reader, "State");
              int x = reader.ReadElementContentAsInt();
              int y = reader.ReadElementContentAsInt();
              int width = reader.ReadElementContentAsInt();
              int height = reader.ReadElementContentAsInt();
              reader.ReadEndElement();
              // Bounds are set before WindowState, so a stored Maximized state is applied on top
              // of the restored rectangle.
              DUIManager.Instance.Form.Bounds = new Rectangle(x, y, width, height);
              DUIManager.Instance.Form.WindowState = state;
            }
          }
          return true;
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(WID.DesignerSettingsFileIsNotValid, e));
        }
      }
      // Fallback: the form fills the primary working area and is maximized; nothing is done when
      // there is no form yet.
      AbstractUIForm form = DUIManager.Instance.Form;
      if (form != null)
      {
        form.Bounds = SystemInformation.WorkingArea;
        form.StartPosition = FormStartPosition.Manual;
        form.WindowState = FormWindowState.Maximized;
      }
      return false;
    }

    /// <summary>
    /// Restores the form position from the layout manager's "FormPositionKey" entry. A missing
    /// entry or a thrown exception both lead to the same maximized working-area default, and there
    /// is nothing to do without a form.
    /// </summary>
    public static void LoadFormPosition()
    {
      AbstractUIForm form = DUIManager.Instance.Form;
      if (form != null)
      {
        bool useDefault = false;
        if (DUIManager.Instance.LayoutManager.HasLayout("FormPositionKey"))
        {
          try
          {
            // AbstractUIForm.LoadFormPosition will attempt a rollback on failure so no extra call is needed here
            DUIManager.Instance.LayoutManager.LoadLayout("FormPositionKey", form.LoadFormPosition, LayoutCultureRequirement.NotRequired);
          }
          catch
          {
            useDefault = true;
          }
        }
        else
        {
          useDefault = true;
        }
        if (useDefault)
        {
          form.Bounds = SystemInformation.WorkingArea;
          form.StartPosition = FormStartPosition.Manual;
          form.WindowState = FormWindowState.Maximized;
        }
      }
    }

    public static void LoadWindowLayoutDefault()
    {
      // Delegates to DUIManagerInitializer.SetDefaultWindowLayout, which applies the built-in
      // window arrangement.
      DUIManagerInitializer.SetDefaultWindowLayout();
    }

    #endregion

    #region Application Layout Serialize Methods

    /// <summary>
    /// Saves the designer window layout
    /// </summary>
    public static void SaveLayouts()
    {
      //Saving the layout per culture - When we have a new locale, we don't save so that it defaults into the main layout (WF.Designer.Layout.final.xml)
      string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF");
      // The folder is never created here; if it is missing nothing is written. Any write failure
      // is swallowed.
      if (Directory.Exists(folder))
      {
        // The file name carries the current UI culture, so for "de-DE" the layout goes to
        // Layout.de-DE.xml.
        string filePath = Path.Combine(folder, string.Format("Layout.{0}.xml", CultureInfo.CurrentUICulture.Name));
        try
        {
          using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
          {
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            DUIManager.Instance.LayoutManager.SaveApplicationLayout(writer);
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Loads the designer window layout
    /// </summary>
    public static bool LoadLayouts()
    {
      //User specific layout
      string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF");
      // Four places are tried in order: the user folder for the current UI culture, the common
      // folder for it, the user folder for en-US, and the common folder for en-US. For fr-FR, for
      // example, Layout.fr-FR.xml in the user folder wins over all the others.
      string filePath = Path.Combine(folder, string.Format("Layout.{0}.xml", CultureInfo.CurrentUICulture.Name));
      bool filePresent = File.Exists(filePath);
      // Common app data specific layout
      if (!filePresent)
      {
        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obnevio\WF");
        filePath = Path.Combine(folder, string.Format("Layout.{0}.xml", CultureInfo.CurrentUICulture.Name));
        filePresent = File.Exists(filePath);
      }
      // User specific layout for the english culture
      if (!filePresent)
      {
        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF");
        filePath = Path.Combine(folder, string.Format("Layout.{0}.xml", "en-US"));
        filePresent = File.Exists(filePath);
      }
      // Common app data specific layout for the english culture
      if (!filePresent)
      {
        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obnevio\WF");
        filePath = Path.Combine(folder, string.Format("Layout.{0}.xml", "en-US"));
        filePresent = File.Exists(filePath);
      }

      // Returns true only when a candidate exists and the layout manager reads it without
      // throwing; a failure shows an error and returns false.
      if (filePresent)
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            DUIManager.Instance.LayoutManager.LoadApplicationLayout(reader, null);
          }
          return true;
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(WID.LayoutFileCanNotBeLoaded, e));
        }
      }
      return false;
    }

    #endregion

    #region Theme Serialize Methods

    public static bool LoadThemes()
    {
      // An empty or null path means no themes settings file was found, and the method returns
      // false without showing an error.
      string filePath = CommonWorkflowSR.Files.GetSettingsFile("Themes.xml", null, true);
      if (!string.IsNullOrEmpty(filePath))
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            Theme.LoadThemes(reader);
          }
          return true;
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(WID.ThemesCouldNotBeLoaded, e));
        }
      }
      return false;
    }

    public static void SaveThemes()
    {
      // CreateSettingsFile supplies the target path; the file is written only if its folder
      // exists, and write errors are swallowed.
      string filePath = CommonWorkflowSR.Files.CreateSettingsFile("Themes.xml", null, true, false);
      if (Directory.Exists(Path.GetDirectoryName(filePath)))
      {
        try
        {
          XmlWriterSettings settings = new XmlWriterSettings();
          settings.Encoding = Encoding.UTF8;
          settings.Indent = true;
          settings.CheckCharacters = false;

          using (XmlWriter writer = XmlWriter.Create(filePath, settings))
          {
            Theme.SaveThemes(writer);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    #endregion

    #region Tool Window Layout Serialize Methods

    /// <summary>
    /// Writes recent files, search options and find/replace settings under a Designer root, in the
    /// order LoadUserSettings reads them back. There is no try/catch here, so I/O errors reach the
    /// caller; the file is always written to the per-user folder.
    /// </summary>
    public static void SaveUserSettings()
    {
      string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF", "Settings.xml");
      using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
      {
        writer.Formatting = Formatting.Indented;
        writer.Indentation = 4;
        writer.WriteStartElement("Designer");
        writer.WriteStartElement("RecentFiles");
        XmlUtility.WriteAttributeString(writer, "ShowRecentFiles", WFSettings.Current.ShowRecentFilesList);
        XmlUtility.WriteAttributeString(writer, "RecentFilesCount", WFSettings.Current.RecentFilesToShow);
        foreach (string recentfile in DUIManager.Instance.RecentFiles)
        {
          writer.WriteStartElement("RecentFile");
          writer.WriteAttributeString("Path", recentfile);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteStartElement("SearchView");
        //Saving the state of the recursive search and persist options check-boxes
        SearchManager.Instance.Save(writer);
        writer.WriteEndElement();
        writer.WriteStartElement("FindReplaceSettings");
        //Save the state of the FindReplacePanel
        DUIManager.Instance.FindReplace.SaveSettings(writer);
        writer.WriteEndElement();
        writer.WriteEndElement();
      }
    }

    /// <summary>
    /// Reads Settings.xml from the user folder, or from the common folder when the user file is
    /// missing. Each section is optional but must appear in the order SaveUserSettings writes it.
    /// Errors are swallowed, so sections read before a failure stay applied; with no file at all,
    /// only the search filter is reset.
    /// </summary>
    public static void LoadUserSettings()
    {
      string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF", "Settings.xml");
      bool filePresent = File.Exists(filePath);
      if (!filePresent)
      {
        filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obnevio\WF", "Settings.xml");
        filePresent = File.Exists(filePath);
      }
      if (filePresent)
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            // ReadStartElement first moves past the XML declaration to the root, which must be
            // named Designer.
            reader.ReadStartElement("Designer");
            DUIManager.Instance.RecentFiles.Clear();
            if (reader.IsStartElement("RecentFiles"))
            {
              if (reader.GetAttribute("ShowRecentFiles") != null)
              {
                WFSettings.Current.ShowRecentFilesList = reader.GetAttributeAsBoolean("ShowRecentFiles");
              }
              if (reader.GetAttribute("RecentFilesCount") != null)
              {
                WFSettings.Current.RecentFilesToShow = reader.GetAttributeAsInt32("RecentFilesCount");
              }
              if (!reader.IsEmptyElement)
              {
                reader.ReadStartElement("RecentFiles");
                while (reader.IsStartElement("RecentFile"))
                {
                  string path = reader.GetAttribute("Path");
                  DUIManager.Instance.RecentFiles.Add(path);
                  reader.Read();
                }
                reader.ReadEndElement();
              }
              else
                reader.Read();
            }
            // Runs even when there is no RecentFiles element, so the cleared list is shown.
            DUIManager.Instance.UpdateRecentFilesList();
            //this is only here to support old versions of wf.designer.layout, this element
            //is no longer generated or used
            if (reader.IsStartElement("Minimap"))
            {
              reader.Read();
            }
            //load search options
            //Load the state and stored values of the searchbox combo box.
            if (reader.IsStartElement("SearchView"))
            {
              reader.ReadStartElement("SearchView");
              SearchManager.Instance.Load(reader);
              // The end tag is consumed only if SearchManager left the reader on it, which allows
              // Load implementations that already consumed it.
              if (reader.NodeType == XmlNodeType.EndElement)
              {
                reader.ReadEndElement();
              }
            }
            //load FindReplacePanel info
            if (reader.IsStartElement("FindReplaceSettings"))
            {
              reader.ReadStartElement("FindReplaceSettings");
              DUIManager.Instance.FindReplace.LoadSettings(reader);
              reader.ReadEndElement();
            }
          }
        }
        catch
        {
        }
      }
      else
      {
        // With no settings file in either place, the search filter is cleared.
        DUIManager.Instance.SearchControl.SearchFilter = null;
      }
    }

    /// <summary>
    /// Writes Visible first and then the frame toolbar's own content, the order that
    /// LoadToolbar(XmlReader) reads. Visibility comes from DUIManager's ToolStrip, not from the
    /// frame toolbar.
    /// </summary>
    public static void SaveToolbar(XmlWriter writer)
    {
      writer.WriteStartElement("Toolbar");
      XmlUtility.WriteElementString(writer, "Visible", DUIManager.Instance.ToolStrip.Visible);
      LfToolbar toolbar = BaseProject.ToolbarSystem.GetFrameToolbar("IDS_TOOLBAR");
      if (toolbar != null)
      {
        toolbar.Save(writer);
      }
      writer.WriteEndElement();
    }

    public static void LoadToolbar(XmlReader reader)
    {
      if (reader.IsStartElement("Toolbar"))
      {
        reader.ReadStartElement("Toolbar");


        LfToolbar toolbar = BaseProject.ToolbarSystem.GetFrameToolbar("IDS_TOOLBAR");
        if (toolbar != null)
        {
          // The first child, written as Visible by SaveToolbar, sets visibility before the toolbar
          // reads its own content.
          toolbar.Visible = reader.ReadElementContentAsBoolean(true);
          toolbar.Load(reader);
        }
        reader.ReadEndElement();
      }
    }

    /// <summary>
    /// Saves any info that is not specific to any tool window
    /// </summary>
    /// <param name="writer"></param>
    public static void SaveAdditionalLayoutInfo(XmlWriter writer)
    {
      // Writes Canvases, SelectedCanvas, SelectedWindow and DesignMode in the order that
      // LoadAdditionalLayoutInfo(XmlReader) expects. Documents without a FilePath are left out of
      // Canvases, so unsaved documents are not reopened.
      writer.WriteStartElement("AdditionalLayoutInfo");
      //store the state of the tabs so they can be re-openned if they've crashed
      writer.WriteStartElement("Canvases");
      foreach (IWorkflowUIDocument document in DUIManager.Instance.WorkflowDocuments)
      {
        if (!string.IsNullOrEmpty(document.FilePath))
        {
          writer.WriteStartElement("Canvas");
          writer.WriteAttributeString("Path", document.FilePath);
          writer.WriteEndElement();
        }
      }
      writer.WriteEndElement();
      writer.WriteStartElement("SelectedCanvas");
      //store the active document, if there is one
      if (DUIManager.Instance.CurrentDocument == null)
      {
        // An empty Path attribute marks "no active document".
        writer.WriteAttributeString("Path", string.Empty);
      }
      else
        writer.WriteAttributeString("Path", DUIManager.Instance.CurrentDocument.FilePath);
      writer.WriteEndElement();
      writer.WriteStartElement("SelectedWindow");
      // With no selected item, TabbedDocument is written as false and the name as empty.
      if (DUIManager.Instance.Form.SelectedItem == null)
      {
        //store the attributes of the last selected window
        XmlUtility.WriteAttributeString(writer, "TabbedDocument", false);
        writer.WriteAttributeString("Name", string.Empty);
      }
      else
      {
        XmlUtility.WriteAttributeString(writer, "TabbedDocument", DUIManager.Instance.Form.SelectedItem.IsTabbedDocument);
        writer.WriteAttributeString("Name", DUIManager.Instance.Form.SelectedItem.Title);
      }

      writer.WriteEndElement();
      XmlUtility.WriteElementString(writer, "DesignMode", DUIManager.Instance.DesignMode);
      writer.WriteEndElement();
    }

    /// <summary>
    /// Reads the extra layout info
    /// </summary>
    /// <param name="reader"></param>
    public static void LoadAdditionalLayoutInfo(XmlReader reader)
    {
      // Fills canvasesToOpen and the selected-document and selected-window fields that later
      // startup steps use. After Canvases, the sections are optional but order-dependent; the
      // DesignMode setting is applied right away.
      reader.ReadStartElement("AdditionalLayoutInfo");
      //the canvases that were loaded when the designer was closed
      canvasesToOpen.Clear();
      // The empty test runs on whatever element follows AdditionalLayoutInfo, assumed to be
      // Canvases; an empty one is stepped past with Read.
      if (!reader.IsEmptyElement)
      {
        reader.ReadStartElement("Canvases");
        // Each Canvas element is empty with a Path attribute; Read moves to the next one.
        while (reader.IsStartElement("Canvas"))
        {
          string path = reader.GetAttribute("Path");
          canvasesToOpen.Add(path);
          reader.Read();
        }
        reader.ReadEndElement();
      }
      else
        reader.Read();
      if (reader.IsStartElement("SelectedCanvas"))
      {
        //load the last canvases that was active
        DUIManager.Instance.DocumentPathToLoadAsSelected = reader.GetAttribute("Path");
        reader.Read();
      }
      if (reader.IsStartElement("SelectedWindow"))
      {
        //Several tool windows can stack on top of one another
        //going to store the value to set the one that was last selected when the designer was closed
        DUIManager.Instance.IsToolWindowToLoadAsSelectedATabbedDoc = reader.GetAttributeAsBoolean("TabbedDocument", false);
        DUIManager.Instance.NameOfToolWindowToLoadAsSelected = reader.GetAttribute("Name");
        reader.Read();
      }

      //are we in live-view or design-mode at startup?
      if (reader.IsStartElement("DesignMode"))
      {
        DUIManager.Instance.DesignMode = reader.ReadElementContentAsBoolean(true);
      }

      reader.ReadEndElement();
    }

    /// <summary>
    /// Feeds the layout manager's "AdditionalLayoutInfoKey" entry to the reader overload above.
    /// Exceptions are swallowed, which can leave canvasesToOpen empty or only partly filled.
    /// </summary>
    public static void LoadAdditionalLayoutInfo()
    {
      if (DUIManager.Instance.LayoutManager.HasLayout("AdditionalLayoutInfoKey"))
      {
        try
        {
          // The method group resolves to the XmlReader overload of LoadAdditionalLayoutInfo.
          DUIManager.Instance.LayoutManager.LoadLayout("AdditionalLayoutInfoKey", LoadAdditionalLayoutInfo, LayoutCultureRequirement.NotRequired);
        }
        catch { }
      }
    }

    #endregion

    #region Options Serialize Methods

    /// <summary>
    /// Writes the application settings to Options.xml if the target folder exists; write errors are
    /// swallowed.
    /// </summary>
    public static void SaveOptions()
    {
      string filePath = CommonWorkflowSR.Files.CreateSettingsFile("Options.xml", null, true, false);
      if (Directory.Exists(Path.GetDirectoryName(filePath)))
      {
        try
        {
          using (XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8))
          {
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;
            BaseProject.Settings.SaveApplicationSettings(writer, null);
          }
        }
        catch (Exception)
        {

        }
      }
    }

    /// <summary>
    /// Two writes that do not depend on each other: startup settings to Startup.xml, then common
    /// settings to CommonSettingsFile. A failure in the first does not stop the second, and the
    /// second has no folder-existence check.
    /// </summary>
    public static void SaveStartupOptions()
    {
      string filePath = CommonWorkflowSR.Files.CreateSettingsFile("Startup.xml", null, true, false);
      if (Directory.Exists(Path.GetDirectoryName(filePath)))
      {
        try
        {
          XmlWriterSettings settings = new XmlWriterSettings();
          settings.Encoding = Encoding.UTF8;
          settings.Indent = true;
          settings.CheckCharacters = false;

          using (XmlWriter writer = XmlWriter.Create(filePath, settings))
          {
            BaseProject.Settings.SaveStartupSettings(writer, null);
          }
        }
        catch (Exception)
        {
        }
      }
      try
      {
        filePath = CommonWorkflowSR.Files.CommonSettingsFile;
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.UTF8;
        settings.Indent = true;
        settings.CheckCharacters = false;
        using (XmlWriter writer = XmlWriter.Create(filePath, settings))
        {
          BaseProject.Settings.SaveCommonSettings(writer, null);
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Loads Startup.xml and then sets up the common options. OnStartupOptionsLoaded runs only when
    /// a Settings element was found and read without error.
    /// </summary>
    public static void LoadStartupOptions()
    {
      string filePath = CommonWorkflowSR.Files.GetSettingsFile("Startup.xml", null, true);
      // Load system options (Startup.xml)
      if (!string.IsNullOrEmpty(filePath))
      {
        try
        {
          // using Startup.xml for system settings. Ignore comments so we can read both new and old versions of Startup.xml file.
          XmlReaderSettings settings = new XmlReaderSettings();
          settings.IgnoreComments = true;
          settings.IgnoreWhitespace = true;
          settings.CheckCharacters = false;
          using (XmlReader reader = XmlReader.Create(filePath, settings))
          {
            // ReadToFollowing returns false when there is no Settings element; the file is then
            // ignored without an error.
            if (reader.ReadToFollowing("Settings"))
            {
              BaseProject.Settings.LoadApplicationSettings(reader, null, null, true);
              WFSettings.Current.OnStartupOptionsLoaded();
            }
          }
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(WID.SomethingWentWrongWhileReadingOptionsFile, e));
        }
      }
      string commonFilePath = null;
      // Load common options.  This will look for UserCommon.Options.xml first and, if not found, 
      //  then load from Common.Options.xml.
      string saveCommonOptionsLocation = CommonWorkflowSR.Files.GetSettingsFile(CommonWorkflowSR.Files.CommonSettingsFileName, null, true, out commonFilePath);
      if (!string.IsNullOrEmpty(saveCommonOptionsLocation))
      {
        // CommonOptionsFile points at the file that was found while CommonOptions is read, and is
        // then set to commonFilePath whether or not a file was found.
        BaseProject.Settings.CommonOptionsFile = saveCommonOptionsLocation;
        CommonSettings commonSettings = BaseProject.Settings.CommonOptions;
      }
      // Re-set the CommonOptionsFile to the location where the options are being stored. 
      //  so it doesn't get saved to the "UserCommon.Options.xml" file.
      BaseProject.Settings.CommonOptionsFile = commonFilePath;
    }

    /// <summary>
    /// Loads the Options.xml
    /// and tells WFSettings to notify all of its dependents that the open toolbox Layout file has been (re)loaded
    /// </summary>
    public static void LoadOptions()
    {
      // Reads Options.xml when GetSettingsFile finds one; read errors are shown as a message.
      string filePath = CommonWorkflowSR.Files.GetSettingsFile("Options.xml", null, true);
      if (!string.IsNullOrEmpty(filePath))
      {
        try
        {
          using (XmlTextReader reader = new XmlTextReader(filePath))
          {
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            // Read moves onto the first node before LoadApplicationSettings takes over the reader.
            reader.Read();
            BaseProject.Settings.LoadApplicationSettings(reader, null, null);
          }
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(WID.SomethingWentWrongWhileReadingOptionsFile, e));
        }
      }
      // OnLoaded is raised even when the file is missing or failed to load, so dependents are
      // always notified.
      WFSettings.Current.OnLoaded();
    }

    #endregion

    /// <summary>
    /// Autosaves only modified documents: the old autosave file is deleted first, then a new one is
    /// written through SaveWorkflow. Documents that are not modified keep whatever autosave file
    /// they already have.
    /// </summary>
    public static void DoAutoSave()
    {
      foreach (IWorkflowUIDocument document in DUIManager.Instance.WorkflowDocuments)
      {
        if (document.Modified)
        {
          //this deletes any existing autosave file associated with the document, and resets document.AutoSaveFilePath
          WorkflowSerializer.Instance.DeleteAutoSaveFile(document);
          DUIManager.Instance.SaveWorkflow(document, SaveType.SaveAutosaveFile);
        }
      }
    }

    /// <summary>
    /// Rebuilds autosaveFiles from the top level of AutoSaveDirectory. Only names starting with
    /// "~$" match, for example ~$Invoice.ext; a missing folder leaves the list empty.
    /// </summary>
    public static void LoadAutoSaveFiles()
    {
      autosaveFiles.Clear();
      if (Directory.Exists(DUIManagerSerializer.AutoSaveDirectory))
      {
        string[] files = Directory.GetFiles(DUIManagerSerializer.AutoSaveDirectory, "~$*", SearchOption.TopDirectoryOnly);
        autosaveFiles.AddRange(files);
      }
    }

    /// <summary>
    /// Matches each autosave file to a previously open document by file name without extension, and
    /// decides whether to open the autosave copy or the source file. When there are no autosave
    /// files, it only reopens the previous documents, and only if OpenRecentWfx is set.
    /// </summary>
    public static void LoadPreviouslyOpenAndAutoSavedCanvases()
    {
      //load any previously loaded canvases that were auto-saved
      if (DUIManagerSerializer.autosaveFiles.Count > 0)
      {
        // A copy, so matched documents can be removed without changing canvasesToOpen while it is
        // being iterated.
        List<string> listOfCanvasesNotLoadedAsRecovered = new List<string>(canvasesToOpen);
        foreach (string autosavePath in autosaveFiles)
        {
          string sourcePath = null;
          // Removes the "~$" marker so names can be compared: ~$Invoice.ext gives "Invoice", which
          // matches a previously open D:\flows\Invoice.wf. Matching ignores folders and
          // extensions, and the first match wins.
          string requiredFileName = Path.GetFileNameWithoutExtension(autosavePath).Replace("~$", string.Empty);
          if (canvasesToOpen.Count > 0)
          {
            // Which file was autosaved
            foreach (string previouslyOpenedCanvas in canvasesToOpen)
            {
              if (Path.GetFileNameWithoutExtension(previouslyOpenedCanvas) == requiredFileName)
              {
                sourcePath = previouslyOpenedCanvas;
                //remove the canvas from our list, since we're already handling it
                listOfCanvasesNotLoadedAsRecovered.Remove(previouslyOpenedCanvas);
                break;
              }
            }
          }

          // No matching document: the autosave file is opened as a recovered document with no file
          // path.
          if (sourcePath == null)
          {
            // Failed to find an existing open canvas path to load this autosaved canvas into
            try
            {
              IWorkflowUIDocument workflowCanvasOpenedFromCopy = DUIManager.Instance.OpenCanvas(autosavePath, false);
              if (workflowCanvasOpenedFromCopy != null)
              {
                workflowCanvasOpenedFromCopy.FilePath = null;
                workflowCanvasOpenedFromCopy.AutoSaveFilePath = autosavePath;
                workflowCanvasOpenedFromCopy.Recovered = true;
              }
            }
            catch (Exception e)
            {
              BaseProject.ShowErrorMessage(WER.NewException(WID.TheFileCouldNotBeRecovered, e, autosavePath));
            }
            // Moves on to the next autosave file whether or not the open succeeded.
            continue;
          }
          // Compares last-write times; only when the autosave copy is newer is the user asked
          // which version to open.
          if (File.GetLastWriteTime(autosavePath) > File.GetLastWriteTime(sourcePath))
          {
            DialogResult result = RtlMessageBox.Show(DUIManager.Instance.Form
            , string.Format(Resources.OpenMoreRecentDocument, sourcePath),
            "Workflow Designer", MessageBoxButtons.YesNoCancel, MessageBoxIcon.None);
            // No opens the source file and keeps the autosave path linked to it without marking it
            // recovered. Cancel opens neither version.
            if (result == DialogResult.No)
            {
              try
              {
                IWorkflowUIDocument workflowCanvasOpenedFromSource = DUIManager.Instance.OpenCanvas(sourcePath, true);
                if (workflowCanvasOpenedFromSource != null)
                {
                  workflowCanvasOpenedFromSource.FilePath = sourcePath;
                  workflowCanvasOpenedFromSource.AutoSaveFilePath = autosavePath;
                  workflowCanvasOpenedFromSource.Recovered = false;
                }
              }
              catch (Exception e)
              {
                BaseProject.ShowErrorMessage(WER.NewException(WID.FileFromOriginalLocationCouldNotBeOpened, e, sourcePath));
                continue;
              }
            }
            else if (result != DialogResult.Cancel && result == DialogResult.Yes)
            {
              try
              {
                IWorkflowUIDocument workflowCanvasOpenedFromCopy = DUIManager.Instance.OpenCanvas(autosavePath, false);
                if (workflowCanvasOpenedFromCopy != null)
                {
                  // Yes opens the autosave copy under the source path and marks it recovered; the
                  // source path is added to the recent files list.
                  DUIManager.Instance.AddFileToRecentFilesList(sourcePath);
                  workflowCanvasOpenedFromCopy.FilePath = sourcePath;
                  workflowCanvasOpenedFromCopy.AutoSaveFilePath = autosavePath;
                  workflowCanvasOpenedFromCopy.Recovered = true;
                }
              }
              catch (Exception e)
              {
                BaseProject.ShowErrorMessage(WER.NewException(WID.TheFileCouldNotBeRecovered, e, requiredFileName));
              }
            }
          }
          else
          {
            //autosave is not more recent, so load the original file, which we still have, and which saves all previous state
            try
            {
              IWorkflowUIDocument workflowCanvasOpenedFromSource = DUIManager.Instance.OpenCanvas(sourcePath, true);
              if (workflowCanvasOpenedFromSource != null)
              {
                workflowCanvasOpenedFromSource.FilePath = sourcePath;
                workflowCanvasOpenedFromSource.AutoSaveFilePath = autosavePath;
                workflowCanvasOpenedFromSource.Recovered = false;
              }
            }
            catch (Exception e)
            {
              BaseProject.ShowErrorMessage(WER.NewException(WID.TheFileCouldNotBeRecovered, e, sourcePath));
              continue;
            }
          }
        }
        // Previously open documents that matched no autosave file are reopened only when
        // OpenRecentWfx is set.
        if (WFSettings.Current.OpenRecentWfx)
        {
          foreach (string canvas in listOfCanvasesNotLoadedAsRecovered)
          {
            try
            {
              IWorkflowUIDocument workflowCanvasOpened = DUIManager.Instance.OpenCanvas(canvas, false);
              if (workflowCanvasOpened != null)
              {
                workflowCanvasOpened.FilePath = canvas;
              }
            }
            catch (Exception e)
            {
              BaseProject.ShowErrorMessage(WER.NewException(WID.TheFileCouldNotBeRecovered, e, canvas));
            }
          }
        }
      }
      else if (WFSettings.Current.OpenRecentWfx)
      {
        foreach (string path in canvasesToOpen)
        {
          try
          {
            IWorkflowUIDocument workflowCanvasOpened = DUIManager.Instance.OpenCanvas(path, true);
            if (workflowCanvasOpened != null)
            {
              workflowCanvasOpened.FilePath = path;
            }
          }
          catch (Exception e)
          {
            BaseProject.ShowErrorMessage(WER.NewException(WID.TheFileCouldNotBeRecovered, e, path));
          }
        }
      }
    }

    /// <summary>
    /// Applies the layout manager's "Toolbar" entry through LoadToolbar(XmlReader); a failure is
    /// shown using the ToolbarLayoutCouldNotBeLoaded id.
    /// </summary>
    public static void LoadToolbar()
    {
      if (DUIManager.Instance.LayoutManager.HasLayout("Toolbar"))
      {
        try
        {
          DUIManager.Instance.LayoutManager.LoadLayout("Toolbar", LoadToolbar, LayoutCultureRequirement.NotRequired);
        }
        catch (Exception e)
        {
          BaseProject.ShowErrorMessage(WER.NewException(ToolbarLayoutCouldNotBeLoaded, e));
        }
      }
    }

    /// <summary>
    /// Restores the properties viewer's cached states from its layout key; failures are swallowed
    /// and the viewer is left as it was.
    /// </summary>
    public static void LoadPropertiesViewerStates()
    {
      if (DUIManager.Instance.LayoutManager.HasLayout("PropertiesViewerCachedStatesKey"))
      {
        try
        {
          DUIManager.Instance.LayoutManager.LoadLayout("PropertiesViewerCachedStatesKey", DUIManager.Instance.PropertiesViewer.Load, LayoutCultureRequirement.NotRequired);
        }
        catch { }
      }
    }

    /// <summary>
    /// Restores the search results panel layout from its layout key; failures are swallowed.
    /// </summary>
    public static void LoadSearchResultsLayout()
    {
      if (DUIManager.Instance.LayoutManager.HasLayout("SearchResultsLayoutKey"))
      {
        try
        {
          DUIManager.Instance.LayoutManager.LoadLayout("SearchResultsLayoutKey", DUIManager.Instance.SearchResults.LoadLayout, LayoutCultureRequirement.NotRequired);
        }
        catch { }
      }
    }

    /// <summary>
    /// Saves the size of the conditions editor
    /// </summary>
    /// <param name="writer"></param>
    private static void SaveConditionEditorSize(XmlWriter writer)
    {
      // Width is written before Height, the order that the ConditionEditorSize case in
      // LoadDesignerFileOld reads back without checking names.
      writer.WriteStartElement("ConditionEditorSize");
      XmlUtility.WriteElementString(writer, "Width", conditionEditorSize.Width);
      XmlUtility.WriteElementString(writer, "Height", conditionEditorSize.Height);
      writer.WriteEndElement();
    }
  }
}
