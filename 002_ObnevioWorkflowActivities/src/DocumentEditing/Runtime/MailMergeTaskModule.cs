/*
 * Loads a Word document with Aspose.Words, applies find/replace and mail-merge items in the order
 * the options return them, saves the result into the task's directory, and can also write HTML and
 * plain-text copies for an email body. Execute drives the flow: OpenDocument, then RunFindReplace
 * or a merge setup followed by RunSimpleMerge or RunRegionMerge for each item, then SaveDocument
 * and CreateBookmark, then SaveHtmlDocument if requested. The warnings list is shared state. Load
 * and save warning callbacks, barcode creation, image decoding failures and a missing region-merge
 * data file all append to it. The static constructor sets up Aspose licensing before any document
 * is opened.
 */
using Aspose.Words;
using Aspose.Words.MailMerging;
using Aspose.Words.Saving;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Email;
using static Obnevio.Workflow.CommonWorkflowSR;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime.DocumentEditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Obnevio.Workflow.Activities.DocumentEditing.Runtime
{
  public class MailMergeTaskModule
  {
    /// <summary>
    /// Holds both Exception and string entries, because the two AddWarning overloads and
    /// RunRegionMerge append to it directly.
    /// </summary>
    private List<object> warnings = new List<object>();
    /// <summary>
    /// A static constructor runs once, before the first instance is created, so licensing is in
    /// place before any Document is built.
    /// </summary>
    static MailMergeTaskModule()
    {
      LicenseUtil.InitializeAspose();
    }

    public List<object> Warnings
    {
      get { return warnings; }
    }

    /// <summary>
    /// Items run in sequence on one in-memory document, so a replace placed before a merge changes
    /// the text the merge sees. The returned EmailToken stays null unless SaveEmailToken is set.
    /// </summary>
    public ManipulateWordDocumentTaskResults Execute(ManipulateWordDocumentTaskOptions options)
    {
      Document doc = OpenDocument(options.InputDocument, new LoadDocumentOptions(), options);

      int replaceWordCount = 0;
      foreach (var item in options.ManipulationOptions.GetManipulationItems())
      {
        if (item is FindReplaceItemOption)
        {
          replaceWordCount += RunFindReplace(doc, (FindReplaceItemOption)item);
        }
        else if (item is MailMergeOptions)
        {
          var mergeOptions = (MailMergeOptions)item;
          var merge = doc.MailMerge;
          // Each merge item gets a fresh callback built from its own items, so checkbox, barcode
          // and image rules do not leak between merges.
          merge.FieldMergingCallback = new FieldCallback(this, mergeOptions.SimpleMergeItems, mergeOptions.ItemType);
          SetCleanupOptions(mergeOptions.Flags, merge);
          if (mergeOptions.Flags.HasFlag(MailMergeFlags.ClearMergeSettings))
          {
            doc.MailMergeSettings.Clear();
          }
          // Mappings from an earlier merge item would otherwise remain on the shared MailMerge
          // object; RunRegionMerge adds its own mappings again.
          merge.MappedDataFields.Clear();

          // For any other ItemType, only the callback and cleanup settings are applied and nothing
          // is merged.
          if (mergeOptions.ItemType == ManipulationItemType.SimpleMerge)
          {
            RunSimpleMerge(mergeOptions, merge);
          }
          else if (mergeOptions.ItemType == ManipulationItemType.RegionMerge)
          {
            RunRegionMerge(mergeOptions, merge);
          }
        }
      }
      // The main save runs first and creates FileDirectory if it is missing; SaveHtmlDocument
      // writes into that directory without creating it.
      FileBookmark fileBookmark = SaveDocument(options, doc);
      EmailBodyToken emailToken = null;
      if (options.SaveOptions.SaveEmailToken)
      {
        emailToken = SaveHtmlDocument(options, doc);
      }
      return new ManipulateWordDocumentTaskResults() { FileBookmark = fileBookmark, EmailToken = emailToken };
    }

    /// <summary>
    /// Cleanup is reset to None and rebuilt from the flags, so options from a previous merge item
    /// never accumulate. Each flag sets exactly one cleanup bit.
    /// </summary>
    private void SetCleanupOptions(MailMergeFlags mailMergeFlags, MailMerge merge)
    {
      merge.CleanupOptions = MailMergeCleanupOptions.None;
      merge.UseNonMergeFields = mailMergeFlags.HasFlag(MailMergeFlags.UseNonMergeFields);
      merge.MergeDuplicateRegions = mailMergeFlags.HasFlag(MailMergeFlags.MergeDuplicateRegions);

      if (mailMergeFlags.HasFlag(MailMergeFlags.RemoveEmptyParagraphs))
      {
        merge.CleanupOptions |= MailMergeCleanupOptions.RemoveEmptyParagraphs;
      }
      if (mailMergeFlags.HasFlag(MailMergeFlags.RemoveUnusedRegions))
      {
        merge.CleanupOptions |= MailMergeCleanupOptions.RemoveUnusedRegions;
      }
      if (mailMergeFlags.HasFlag(MailMergeFlags.RemoveUnusedFields))
      {
        merge.CleanupOptions |= MailMergeCleanupOptions.RemoveUnusedFields;
      }
      if (mailMergeFlags.HasFlag(MailMergeFlags.RemoveContainingFields))
      {
        merge.CleanupOptions |= MailMergeCleanupOptions.RemoveContainingFields;
      }
      if (mailMergeFlags.HasFlag(MailMergeFlags.RemoveStaticFields))
      {
        merge.CleanupOptions |= MailMergeCleanupOptions.RemoveStaticFields;
      }
    }

    /// <summary>
    /// Returns silently when no data file is given, and records FailedToGetResults when the file
    /// does not exist. Otherwise each named item maps a template field (FieldName) to a data column
    /// (FieldValue), and rows are read into a table named TableName. With no TableName, a plain
    /// Execute merges the document fields; with one, ExecuteWithRegions fills the regions named
    /// after the table.
    /// </summary>
    private void RunRegionMerge(MailMergeOptions mergeOptions, MailMerge merge)
    {
      if (mergeOptions.FileData == null)
      {
        return;
      }
      DataTable table = new DataTable(mergeOptions.TableName);
      WorkflowFileData exportData = mergeOptions.FileData;
      WFFileInfo file = new WFFileInfo(exportData.WorkflowPath);
      if (file.Exists)
      {
        foreach (SimpleMergeItem mergeItem in mergeOptions.SimpleMergeItems)
        {
          if (!string.IsNullOrEmpty(mergeItem.FieldName))
          {
            merge.MappedDataFields.Add(mergeItem.FieldName, mergeItem.FieldValue);
          }
        }
        table = WorkflowDataTableReader.FromFileToDataTable(file, mergeOptions.TableName);

        if (string.IsNullOrEmpty(mergeOptions.TableName))
        {
          merge.Execute(table);
        }
        else
        {
          merge.ExecuteWithRegions(table);
        }
      }
      else
      {
        warnings.Add(new Exception(WorkflowErrors.FailedToGetResults));
      }
    }

    /// <summary>
    /// Builds parallel name and value arrays from the items that have a name, typing each value
    /// with GetFieldValue.
    /// </summary>
    private static void RunSimpleMerge(MailMergeOptions mergeOptions, MailMerge merge)
    {
      List<string> fieldNames = new List<string>();
      List<object> fieldValues = new List<object>();
      foreach (SimpleMergeItem mergeItem in mergeOptions.SimpleMergeItems)
      {
        if (!string.IsNullOrEmpty(mergeItem.FieldName))
        {
          var stringValue = mergeItem.FieldValue;
          object fieldValue = GetFieldValue(mergeItem, stringValue);

          fieldNames.Add(mergeItem.FieldName);
          fieldValues.Add(fieldValue);
        }
      }
      // Execute still runs when there are no fields but cleanup is requested, so options such as
      // RemoveUnusedFields take effect. With neither, the document is left untouched.
      if (fieldNames.Count > 0 || merge.CleanupOptions != MailMergeCleanupOptions.None)
      {
        merge.Execute(fieldNames.ToArray(), fieldValues.ToArray());
      }
    }

    /// <summary>
    /// The name defaults to "Document" and is cleaned. For example, FileName "Letter" produces
    /// Letter.html and Letter.txt in FileDirectory, with images in an Images subfolder that is
    /// created when absent. FileMode.Create overwrites existing files.
    /// </summary>
    private EmailBodyToken SaveHtmlDocument(ManipulateWordDocumentTaskOptions options, Document document)
    {
      var directory = options.FileDirectory;
      var actualFilename = options.SaveOptions.FileName;
      if (string.IsNullOrEmpty(actualFilename))
      {
        actualFilename = "Document";
      }
      actualFilename = CommonWorkflowSR.Files.CleanFileName(actualFilename);

      var htmlFilename = actualFilename + ".html";
      var htmlFilePath = Path.Combine(options.FileDirectory, htmlFilename);

      var textFilename = actualFilename + ".txt";
      var textFilePath = Path.Combine(options.FileDirectory, textFilename);

      var imageDirectory = Path.Combine(options.FileDirectory, "Images");
      var imageDirectoryInfo = new WFDirectoryInfo(imageDirectory);
      if (!imageDirectoryInfo.Exists)
      {
        imageDirectoryInfo.Create();
      }

      var isDebugging = options.SaveOptions.ReportSerializationWarnings;

      HtmlSaveOptions htmlSaveOptions = new HtmlSaveOptions
      {
        WarningCallback = new WarningCallback(this, true, isDebugging) { IsHtml = true },
      };
      // Aspose needs an operating-system folder path for images, so the path is taken from the
      // directory's Windows file reference.
      using (var imageWindowsReference = imageDirectoryInfo.GetWindowsFileReference())
      {
        htmlSaveOptions.ImagesFolder = imageWindowsReference.WindowsPath;
      }
      using (Stream stream = WFFile.Open(htmlFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
      {
        document.Save(stream, htmlSaveOptions);
      }

      var textSaveOptions = new TxtSaveOptions();
      using (Stream stream = WFFile.Open(textFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
      {
        document.Save(stream, textSaveOptions);
      }

      // The token points at the written files by path (BodyIsFile) instead of carrying their
      // content.
      var emailToken = new EmailBodyToken()
      {
        ImageDirectory = imageDirectoryInfo.FullName,
        HtmlBody = htmlFilePath,
        BodyIsFile = true,
        TextBody = textFilePath,
      };
      return emailToken;
    }

    /// <summary>
    /// The name starts as the input file's name without extension. RenameFile replaces it with
    /// SaveOptions.FileName; OverwriteInputDocument or an empty name forces "Document". The input
    /// extension is then appended. Example: input /in/Report.docx with PDF requested gives
    /// Report.pdf; with OverwriteInputDocument it gives Document.docx in FileDirectory.
    /// </summary>
    private FileBookmark SaveDocument(ManipulateWordDocumentTaskOptions options, Document document)
    {
      var directory = options.FileDirectory;

      //: Get output filename
      var extension = Path.GetExtension(options.InputDocument.WorkflowPath);
      SaveOutputParameters result = null;
      // The output keeps the format the document was loaded in, unless the PDF branch below
      // replaces it.
      SaveFormat saveFormat = GetSaveFormat(document.OriginalLoadFormat);
      SaveOptions saveOptions = SaveOptions.CreateSaveOptions(saveFormat);
      bool overwriteInputDocument = options.SaveOptions.OverwriteInputDocument;
      string filename = Path.GetFileNameWithoutExtension(options.InputDocument.WorkflowPath);
      if (options.SaveOptions.RenameFile) {
        filename = options.SaveOptions.FileName;
      }
      if (overwriteInputDocument || string.IsNullOrEmpty(filename)) {
        filename = "Document";
      }
      filename += extension;
      filename = CommonWorkflowSR.Files.CleanFileName(filename);
      if (!overwriteInputDocument && options.SaveOptions.Format == SaveDocumentFormat.PDF) {
        filename = Path.ChangeExtension(filename, ".pdf");
        saveOptions = SaveOptions.CreateSaveOptions(SaveFormat.Pdf);
      }
      bool reportSerializationWarnings = options.SaveOptions.ReportSerializationWarnings;
      var outputFile = Path.Combine(options.FileDirectory, filename);
      // The callback is attached after the PDF branch, so it lands on the save options actually
      // used.
      saveOptions.WarningCallback = new WarningCallback(this, true, reportSerializationWarnings);
      var outputDir = new WFDirectoryInfo(options.FileDirectory);
      if (!outputDir.Exists) {
        outputDir.Create();
      }
      using (var stream = WFFile.Open(outputFile, FileMode.Create, FileAccess.Write, FileShare.None)) {
        result = document.Save(stream, saveOptions);
      }

      return CreateBookmark(options, result, outputFile);
    }

    /// <summary>
    /// Maps each listed load format to the save format of the same name. DocPreWord60 is written as
    /// Doc, and Auto, Unknown or any other load format falls back to Docx.
    /// </summary>
    private SaveFormat GetSaveFormat(LoadFormat loadFormat)
    {
      switch (loadFormat)
      {
        case LoadFormat.Doc:
        case LoadFormat.DocPreWord60:
          return SaveFormat.Doc;
        case LoadFormat.Dot:
          return SaveFormat.Dot;
        case LoadFormat.Docx:
          return SaveFormat.Docx;
        case LoadFormat.Docm:
          return SaveFormat.Docm;
        case LoadFormat.Dotx:
          return SaveFormat.Dotx;
        case LoadFormat.Dotm:
          return SaveFormat.Dotm;
        case LoadFormat.FlatOpc:
          return SaveFormat.FlatOpc;
        case LoadFormat.FlatOpcMacroEnabled:
          return SaveFormat.FlatOpcMacroEnabled;
        case LoadFormat.FlatOpcTemplate:
          return SaveFormat.FlatOpcTemplate;
        case LoadFormat.FlatOpcTemplateMacroEnabled:
          return SaveFormat.FlatOpcTemplateMacroEnabled;
        case LoadFormat.Rtf:
          return SaveFormat.Rtf;
        case LoadFormat.WordML:
          return SaveFormat.WordML;
        case LoadFormat.Html:
          return SaveFormat.Html;
        case LoadFormat.Mhtml:
          return SaveFormat.Mhtml;
        case LoadFormat.Odt:
          return SaveFormat.Odt;
        case LoadFormat.Ott:
          return SaveFormat.Ott;
        case LoadFormat.Text:
          return SaveFormat.Text;
        case LoadFormat.Auto:
        case LoadFormat.Unknown:
        default:
          return SaveFormat.Docx;
      }
    }

    /// <summary>
    /// Reads the written file back through WFFileInfo to get its real length and extension. The
    /// MIME type comes from Aspose's save result, and FileName is stored without extension.
    /// </summary>
    private static FileBookmark CreateBookmark(ManipulateWordDocumentTaskOptions options, SaveOutputParameters result, string outputFile)
    {
      var fileInfo = new WFFileInfo(outputFile);

      FileBookmark fileBookmark = new FileBookmark();
      fileBookmark.SetFlag(WorkflowFileFlags.SourceIsBookmark, true);
      fileBookmark.Extension = fileInfo.Extension;
      fileBookmark.FileLength = fileInfo.Length;
      fileBookmark.FileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
      fileBookmark.SourceType = "File";
      fileBookmark.WorkflowPath = outputFile;
      fileBookmark.MimeType = result.ContentType;
      return fileBookmark;
    }

    protected virtual void AddWarning(Exception warning)
    {
      warnings.Add(warning);
    }

    protected virtual void AddWarning(string warning)
    {
      warnings.Add(warning);
    }

    /// <summary>
    /// Temporary files are opened straight from the local file system with shared read access;
    /// other paths go through WFFile. The caller disposes the stream.
    /// </summary>
    private Stream OpenRead(WorkflowFileData data)
    {
      if (data.Flags.HasFlag(WorkflowFileFlags.TemporaryFile))
      {
        var reader = new FileInfo(data.WorkflowPath);
        return reader.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
      }
      return WFFile.OpenRead(data.WorkflowPath);
    }
    /// <summary>
    /// The Document is built inside the using block, so the stream can be closed on return.
    /// Password, encoding and base URI are copied only when set, which leaves Aspose's defaults in
    /// place otherwise.
    /// </summary>
    private Document OpenDocument(WorkflowFileData inputData, LoadDocumentOptions loadOptions, ManipulateWordDocumentTaskOptions taskOptions)
    {
      Document reader = null;
      using (Stream stream = OpenRead(inputData))
      {
        LoadOptions loadOption = new LoadOptions();
        var isDebugging = taskOptions.SaveOptions.ReportSerializationWarnings;
        loadOption.WarningCallback = new WarningCallback(this, false, isDebugging);
        if (loadOptions.DocumentPassword != null)
        {
          loadOption.Password = loadOptions.DocumentPassword;
        }
        if (loadOptions.Encoding != null)
        {
          loadOption.Encoding = (Encoding)loadOptions.Encoding;
        }
        if (loadOptions.BaseUri != null)
        {
          loadOption.BaseUri = loadOptions.BaseUri;
        }
        reader = new Document(stream, loadOption);
      }
      return reader;
    }
    /// <summary>
    /// Returns the number of replacements Aspose reports. In regex mode MatchCase false adds
    /// IgnoreCase, and MatchWholeWord is not applied.
    /// </summary>
    private static int RunFindReplace(Document document, FindReplaceItemOption item)
    {
      if (item.IsRegex)
      {
        var isMatchCase = item.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
        var regex = new Regex(item.OldValue, isMatchCase);
        return document.Range.Replace(regex, item.NewValue);
      }
      return document.Range.Replace(item.OldValue, item.NewValue, item.MatchCase, item.MatchWholeWord);
    }

    /// <summary>
    /// Starts from the raw string and switches to a typed value only when parsing succeeds, so an
    /// unparsable value merges as text. Number and Integer use invariant culture with
    /// NumberStyles.Any: "1,234.50" becomes 1234.50m, and for Integer "12.0" gives 12 while "12.5"
    /// stays a string. DateTime uses the current culture. Boolean accepts only true or false, in
    /// any case.
    /// </summary>
    private static object GetFieldValue(SimpleMergeItem mergeItem, string stringValue)
    {
      object fieldValue = stringValue;
      switch (mergeItem.FieldType)
      {
        case MergeFieldType.Number:
          {
            decimal value;
            if (decimal.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
              fieldValue = value;
            }
            break;
          }
        case MergeFieldType.Integer:
          {
            int value;
            if (int.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
              fieldValue = value;
            }
            break;
          }
        case MergeFieldType.DateTime:
          {
            DateTime value;
            if (DateTime.TryParse(stringValue, out value))
            {
              fieldValue = value;
            }
            break;
          }
        case MergeFieldType.Boolean:
          {
            bool value;
            if (bool.TryParse(stringValue, out value))
            {
              fieldValue = value;
            }
            break;
          }
        case MergeFieldType.Default:
        case MergeFieldType.String:
        default:
          break;
      }
      return fieldValue;
    }
    #region Inner Classes
    /// <summary>
    /// A name is registered only when its render type is not Standard or it starts with "image:".
    /// In region merges, every item with a non-null FieldValue is also registered under that value,
    /// the data column name. Keys ignore case, and a later item with the same key replaces an
    /// earlier one.
    /// </summary>
    private class FieldCallback : IFieldMergingCallback
    {
      private readonly MailMergeTaskModule module;
      private readonly Dictionary<string, SimpleMergeItem> callbackItems = new Dictionary<string, SimpleMergeItem>(StringComparer.OrdinalIgnoreCase);
      /// <summary>
      /// Created on the first merge event, because the target document is reachable only through
      /// the event arguments.
      /// </summary>
      private DocumentBuilder builder;
      public FieldCallback(MailMergeTaskModule module, IEnumerable<SimpleMergeItem> items, ManipulationItemType itemType)
      {
        this.module = module;
        foreach (var item in items)
        {
          if (!string.IsNullOrEmpty(item.FieldName) && (item.FieldOptions.RenderType != MailMergeRenderType.Standard || item.FieldName.StartsWith("image:", StringComparison.OrdinalIgnoreCase)))
          {
            callbackItems[item.FieldName] = item;
          }
          if (itemType == ManipulationItemType.RegionMerge && item.FieldValue != null)
          {
            callbackItems[item.FieldValue] = item;
          }
        }
      }

      /// <summary>
      /// Names not registered, or with other render types, merge normally. A checkbox is inserted
      /// before the field and named field name plus record index, for example Agree0 and Agree1, so
      /// each record's box is distinct. A barcode is inserted after the field using "key=value;..."
      /// options. Setting args.Text to empty stops the field from also emitting text.
      /// </summary>
      public void FieldMerging(FieldMergingArgs args)
      {
        if (builder == null)
        {
          builder = new DocumentBuilder(args.Document);
        }

        SimpleMergeItem item;
        if (callbackItems.TryGetValue(args.FieldName, out item))
        {
          if (item.FieldOptions.RenderType == MailMergeRenderType.Checkbox)
          {
            bool value = ConvertValueToBoolean(args.FieldValue, item.FieldOptions.OptionValue);
            builder.MoveToField(args.Field, false);
            string name = string.Format("{0}{1}", args.FieldName, args.RecordIndex);
            builder.InsertCheckBox(name, value, 0);
            args.Text = string.Empty;
          }
          else if (item.FieldOptions.RenderType == MailMergeRenderType.Barcode)
          {
            builder.MoveToField(args.Field, true);
            Dictionary<string, string> options = MapUtils.SplitToOptionsMap(item.FieldOptions.OptionValue, StringComparer.OrdinalIgnoreCase, ';', '=');
            using (Image image = BarcodeUtil.CreateBarcode(item.FieldOptions.BarcodeType, System.Convert.ToString(args.FieldValue), module.warnings, options))
            {
              builder.InsertImage(image);
              args.Text = string.Empty;
            }
          }
        }
      }

      /// <summary>
      /// args.FieldName comes without the Image: prefix, so it is added back for the lookup; keys
      /// ignore case, so it also matches "image:" entries. The image comes from the item's
      /// configured FieldValue rather than the merge data. Only data URIs are handled: in
      /// "data:image/png;base64,AAAA" the text after the first comma is decoded. A decoding failure
      /// becomes a warning and no image is set here.
      /// </summary>
      public void ImageFieldMerging(ImageFieldMergingArgs args)
      {
        SimpleMergeItem item;
        var fieldName = string.Format("Image:{0}", args.FieldName);
        if (callbackItems.TryGetValue(fieldName, out item))
        {
          var value = item.FieldValue;
          if (!string.IsNullOrEmpty(value) && value.StartsWith("data:image"))
          {
            int index = value.IndexOf(',');
            if (index != -1)
            {
              var imageContent = value.Substring(index + 1);

              try
              {
                args.ImageStream = new MemoryStream(System.Convert.FromBase64String(imageContent));
              }
              catch (Exception e)
              {
                module.AddWarning(e);
              }
            }
          }
        }
      }
      /// <summary>
      /// A bool passes through, and "true" or "false" parse directly. Any other value is true
      /// unless it appears, case-insensitively, in the semicolon-separated false list, which
      /// defaults to no;0;false;off. So "OFF" is false, "Yes" is true, and a null or empty value is
      /// true. With a custom list such as "N;Nein", "0" counts as true.
      /// </summary>
      private bool ConvertValueToBoolean(object actualValue, string formatOptions)
      {
        if (actualValue is bool)
        {
          return (bool)actualValue;
        }
        string value = System.Convert.ToString(actualValue);
        bool valueAsBoolean;
        if (bool.TryParse(value, out valueAsBoolean))
        {
          return valueAsBoolean;
        }
        if (string.IsNullOrEmpty(formatOptions))
        {
          formatOptions = "no;0;false;off";
        }
        var falseValues = new HashSet<string>(formatOptions.Split(';'), StringComparer.OrdinalIgnoreCase);
        return !falseValues.Contains(value);
      }
    }

    /// <summary>
    /// Every Aspose warning is traced, for example "Saving HTML [type]: description". It is added
    /// to the module's list only when reportWarnings is true.
    /// </summary>
    private class WarningCallback : IWarningCallback
    {
      private readonly MailMergeTaskModule module;
      private bool forSave;
      private bool isDebugging;
      private bool isHtml;
      public WarningCallback(MailMergeTaskModule module, bool forSave, bool reportWarnings)
      {
        this.module = module;
        this.forSave = forSave;
        this.isDebugging = reportWarnings;
      }
      public bool IsHtml
      {
        get { return isHtml; }
        set { isHtml = value; }
      }

      public void Warning(WarningInfo info)
      {
        string operation = forSave ? "Saving" : "Loading";
        if (isHtml)
        {
          operation += " HTML";
        }
        var warning = string.Format("{0} [{1}]: {2}", operation, info.WarningType, info.Description);
        WfLog.TraceActivity(warning);
        if (isDebugging)
        {
          module.AddWarning(warning);
        }
      }
    }
    #endregion
  }
}
