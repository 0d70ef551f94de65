/*
 * Runs a PDF form field task through IPDFFormFieldService and turns its output into workflow
 * tokens. CreateTask builds task options from copies of the configured fields and groups and
 * resolves their tokens. It also sets an absolute target path and a fresh result-file path held in
 * RuntimeData, then either waits on a created task or handles direct results. ProcessResults reads
 * that file: for reader and writer tasks it loads fields, groups and metadata from XML and sets
 * tokens, and for signature verification it sets summary and per-signature tokens. The options
 * holder and proxy below keep, serialize and publish the designer-side settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.PDF
{
  /// <summary>
  ///  Represents a process activity for the LF.PDFFormField.
  /// </summary>
  public class PDFFieldActivity : SingleEntryTaskGenericActivityBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PDFFieldActivity"/> class.
    /// </summary>
    public PDFFieldActivity()
    {
    }

    #region Public Properties

    /// <summary>
    ///  Specify pdf form field required options.
    /// </summary>
    public PDFFormFieldOptions Options
    {
      get { return (PDFFormFieldOptions)OptionsBase; }
      set { OptionsBase = value; }
    }

    /// <summary>
    /// Store the signature information when <see cref="Options"/> is <see cref="PDFFormFieldTaskType.SignatureVerification"/>.
    /// </summary>
    public PDFSignatureListing Signatures
    {
      get { return GetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileDataProperty) as PDFSignatureListing; }
    }

    /// <summary>
    /// Gets or sets the runtime data for this activity
    /// </summary>
    public PDFFieldRuntimeData RuntimeData
    {
      get { return RuntimeDataBase as PDFFieldRuntimeData; }
      set { RuntimeDataBase = value; }
    }

    #endregion

    #region Overridden Methods

    /// <summary>
    /// Executes the task represented by this activity.
    /// </summary>
    /// <param name="executionContext">The execution context.</param>
    /// <returns>The ActivityExecutionStatus for this activity.</returns>
    protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
    {
      // A missing service is reported as a warning, not an error, and the activity closes at once
      // without doing any work.
      var service = (IPDFFormFieldService)GetTaskService(executionContext);

      if (service == null)
      {
        TrackWarning(Obnevio.Workflow.WER.NewInvalidOperationException(Obnevio.Workflow.WFErr.FailedToFindService, "IPDFFormFieldService"));
        return ActivityExecutionStatus.Closed;
      }

      return CreateTask(executionContext, service);
    }

    /// <summary>
    /// The entry is verified against the profile's repository before any options are built, so a
    /// failure there stops the task before the service is called.
    /// </summary>
    protected ActivityExecutionStatus CreateTask(ActivityExecutionContext executionContext, IPDFFormFieldService service)
    {
      ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
      EntryInformation82 entryInformation = GetEntryInformation(executionContext);
      ConnectionProfile connectionProfile = ActivityUtils.GetConnectionProfile(executionContext, this.ProfileId);

      ActivityUtils.VerifyEntry(entryInformation, connectionProfile.Repository, executionContext);

      // SSL follows ConnectionManager.CreateWithSSL when it has a value, and otherwise the
      // profile's own setting. Fields and groups are copies, so the token resolution below writes
      // into this run's options and not into the configured Options.
      var taskOptions = new PDFFormFieldTaskOptions()
      {
        TaskType = Options.TaskType,
        UseSSLForProfile = ConnectionManager.CreateWithSSL.HasValue ? ConnectionManager.CreateWithSSL.GetValueOrDefault() : connectionProfile.UseSSL,
        ConnectionProfile = connectionProfile,
        EntryInformation = entryInformation,
        FlattenFields = Options.FlattenFields,
        ReplaceNonBreakingSpaces = Options.ReplaceNonBreakingSpaces,
        GenerateAppearances = Options.GenerateAppearances,
        UseAdvancedFont = Options.EmbedCustomFont,
        AdvancedFont = tokenService != null ? tokenService.ResolveTokens(executionContext.Activity, Options.CustomFont) : Options.CustomFont,
        Password = Options.Password != null ? Options.Password.Decrypt() : null,
        PDFFields = Options.PDFFields.Clone(),
        PDFGroups = Options.CloneGroups(),
        ReadStandardMetadata = Options.ReadStandardMetadata
      };

      // Without a token service, group Values stay as the cloned groups carry them and field
      // tokens stay unresolved.
      if (tokenService != null)
      {
        taskOptions.PDFFields.ResolveTokens(tokenService, this);
        foreach (PDFFieldGroup fieldGroup in taskOptions.PDFGroups)
        {
          // Each group's Value is resolved with wildcards and flattened into strings, and a result
          // item that is itself an enumerable adds one entry per element. For example, objs
          // holding a two-item list and one scalar gives Values three strings.
          ResolveTokenResults res = tokenService.ResolveTokens(this, fieldGroup.Value, ResolveTokenMethod.ResolveWildcards, true);
          List<object> objs = new List<object>();
          res.AddResultValuesToList(objs, true);
          fieldGroup.Values = new List<string>();
          foreach (object obj in objs)
          {
            if (obj is IEnumerable<object>)
            {
              var enumurator = obj as IEnumerable<object>;
              foreach (var e in enumurator)
              {
                fieldGroup.Values.Add(e.ToString());
              }
            }
            else
            {
              fieldGroup.Values.Add(obj.ToString());
            }
          }
        }
      }

      var targetFile = Options.TargetPDFFile;
      // An empty target leaves TargetPDFDestination empty. Otherwise the path is made absolute and
      // its deletion mark is cleared before the service receives it.
      if (!String.IsNullOrEmpty(targetFile))
      {
        targetFile = WFPath.CreateAbsolutePath(this, targetFile);
        WFPath.ClearDeletionMark(targetFile);

      }

      taskOptions.TargetPDFDestination = targetFile;

      // A new GUID-based name gives each run its own result file. RuntimeData is built from this
      // path, and ProcessResults reads the output file back from RuntimeData.
      taskOptions.ResultPath = WFPath.CreateAbsolutePath(this, System.Guid.NewGuid().ToString() + ".xml");

      this.RuntimeData = new PDFFieldRuntimeData(taskOptions.ResultPath);

      {
        // TaskToken is stored for both outcomes. TaskCreated means the work was queued, so the
        // activity stays Executing. Any other status means the task ran directly, and its results
        // are handled now.
        ExecuteTaskResult result = service.Execute(CreateExecuteOptions(executionContext), taskOptions);
        TaskToken = result.TaskToken;

        if (result.Status == ExecuteTaskStatus.TaskCreated)
        {
          return ActivityExecutionStatus.Executing;
        }
        else
        {
          return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }
      }
    }

    protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
    {
      var opts = base.CreateExecuteOptions(context);
      // The server option is unboxed to bool, so it must hold a bool. When it is true, the execute
      // options ask the service never to run the task directly.
      opts.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunPDFActivitiesOutOffProcess);
      return opts;
    }

    protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
    {
      // Nothing is done unless the task succeeded with results. Every exception below, including
      // an unreadable result file, is tracked as a warning and does not fail the activity.
      if (results.SuccessWithResults)
      {
        try
        {
          PDFFieldRuntimeData runtimeData = this.RuntimeData;

          var outputFile = runtimeData.OutputFile;
          PDFFieldProxyCollection pdfFields = null;
          List<PDFFieldGroup> groups = null;
          Hashtable metadata = new Hashtable();

          // For signature verification the output file is not parsed here, so pdfFields and groups
          // stay null and only the signature branch below reads that file.
          if(Options.TaskType != PDFFormFieldTaskType.SignatureVerification){

            var resultFile = new ExecutorResultFile();
            
            var settings = new System.Xml.XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            // CheckCharacters is off so that characters not allowed in XML do not stop the file
            // from loading.
            settings.CheckCharacters = false;

            using (var stream = WFFile.OpenRead(outputFile))
            using (var reader = XmlReader.Create(stream, settings))
            {
              resultFile.Load(reader);
              pdfFields = resultFile.Fields;
              groups = resultFile.Groups;
              metadata = resultFile.Metadata;
            }

            // Each field error is tracked as a warning or as an error according to its IsWarning
            // flag.
            foreach (PDFFieldError error in pdfFields.Errors)
            {
              Exception err = new Exception(error.ToString());
              if (error.IsWarning)
              {
                TrackWarning(err);
              }
              else
              {
                TrackError(err);
              }
            }
          }

          // place the results...

          ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
          // Without a token service no tokens are set, so the results are dropped apart from the
          // errors tracked above.
          if (tokenService != null)
          {
            switch (Options.TaskType)
            {
              case PDFFormFieldTaskType.FieldReader:
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, Parent, "PDFMatchTokenName", pdfFields.IsMatched);

                // Every standard metadata key gets a token, set to an empty string when the
                // metadata lacks that key, so the same tokens exist for every document.
                if (Options.ReadStandardMetadata && metadata != null)
                {
                  foreach (var key in PDFFormFieldOptions.GetStandardMetadata)
                  {
                    var metaValue = string.Empty;
                    if (metadata.ContainsKey(key))
                    {
                      metaValue = Convert.ToString(metadata[key]);
                    }
                    tokenService.SetTokenValue(Parent, key, metaValue);
                  }
                }

                // Each group token is a list with one entry per result, in result order. A null
                // value becomes an empty string so positions stay aligned, and a string collection
                // is joined, for example A and B become "A; B".
                foreach (var group in groups)
                {
                  var values = new List<object>(group.Results.Count);
                  foreach (var pdfField in group.Results)
                  {
                    var data = pdfField.FieldData;

                    if (data == null)
                    {
                      values.Add(string.Empty);
                      continue;
                    }

                    if (data is ICollection<string>)
                    {
                      var lista = new List<object>();
                      foreach (var item in (ICollection<string>)data)
                      {
                        lista.Add(item);
                      }
                      data = string.Join("; ", lista);
                    }
                    values.Add(data);
                  }
                  tokenService.SetTokenValue(Parent, group.Name, values);
                }

                // Per-field tokens are set only when the form matched. Otherwise a not-matched
                // warning is tracked instead.
                if (pdfFields.IsMatched)
                {
                  pdfFields.SetTokens(Obnevio.Workflow.Resources.ResourceManager, tokenService, Parent);
                }
                else
                {
                  TrackWarning(Obnevio.Workflow.Resources.PDFNotMatch_Error);
                }
                break;
              // The writer case only reports whether the form matched, and no field values are
              // turned into tokens.
              case PDFFormFieldTaskType.FieldWriter:
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, Parent, "PDFMatchTokenName", pdfFields.IsMatched);

                if (!pdfFields.IsMatched)
                {
                  TrackWarning(Obnevio.Workflow.Resources.PDFNotMatch_Error);
                }
                break;
              case PDFFormFieldTaskType.SignatureVerification:
                ProcessSignaturesDataFile(outputFile, tokenService);
                break;
            }
          }
        }
        catch (Exception ex)
        {
          TrackWarning(ex);
        }
      }

    }

    #endregion

    #region Protected Method

    protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
    {
      return ActivityUtils.GetService<IPDFFormFieldService>(context);
    }

    #endregion

    #region Privated Method

    /// <summary>
    /// If the result file is missing, no tokens are set and the signature listing stays unset.
    /// </summary>
    private void ProcessSignaturesDataFile(string resultsFile, ITokenService tokenService)
    {
      var file = new WFFileInfo(resultsFile);

      if (file.Exists)
      {
        using (var resultReference = file.GetWindowsFileReference())
        {
          PDFSignatureListing data = PDFSignatureListing.CreateForRead(resultReference.WindowsPath, resultsFile);
          int nSignatures = 0;
          // The summary starts as trusted and unmodified, so a document with no signatures gives
          // SignatureCount 0, IsTrusted true and IsModified false.
          bool isTrusted = true;
          bool isModified = false;
          PDFSignatureValue signature = null;

          List<DateTime> signDate = new List<DateTime>();
          List<bool> signIsTrusted = new List<bool>();
          List<bool> sigjnIsModified = new List<bool>();
          List<string> signer = new List<string>();
          List<string> signReason = new List<string>();

          // Reads signatures until GetNextSignature returns null. The five lists are filled in the
          // same order, so index i of each describes the same signature. One invalid or modified
          // signature flips the summary flag: two signatures with the second invalid give
          // IsTrusted false and SignatureIsTrusted [true, false].
          do
          {
            signature = data.GetNextSignature();
            if (signature != null)
            {
              signDate.Add(signature.SignDate);
              signer.Add(signature.Signer);
              signReason.Add(signature.SignReason);
              signIsTrusted.Add(signature.IsValid);
              sigjnIsModified.Add(signature.IsModified);
              if (signature.IsModified)
                isModified = true;
              if (!signature.IsValid)
                isTrusted = false;
              nSignatures++;
            }
          } while (signature != null);

          // The listing is stored under WorkflowFileDataProperty, which is where the Signatures
          // property reads it from.
          SetValue(Obnevio.Workflow.ComponentModel.WorkflowFileData.WorkflowFileDataProperty, data);

          // Set tokens
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "SignatureCount", nSignatures);
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "IsTrusted", isTrusted);
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "IsModified", isModified);
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "SignDate", signDate.ToArray());
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "SignReason", signReason.ToArray());
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "Signer", signer.ToArray());
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "SignatureIsTrusted", signIsTrusted.ToArray());
          tokenService.SetTokenValue(Obnevio.Workflow.CommonWorkflowTokens.ResourceManager, Parent, "SignatureIsModified", sigjnIsModified.ToArray());
        }
      }
    }

    #endregion
  }


  /// <summary>
  /// Defaults are to generate appearances and replace non-breaking spaces, with no embedded font.
  /// Equals compares all four settings and never treats null as equal.
  /// </summary>
  public class PDFFieldActivityAdvancedOptions : ICloneable, IEquatable<PDFFieldActivityAdvancedOptions>
  {
    private bool generateAppearances = true;
    private bool replaceNonBreakingSpaces = true;
    private bool embedFont = false;
    private string customFont;

    #region Public Properties

    public bool ReplaceNonBreakingSpaces
    {
      get { return replaceNonBreakingSpaces; }
      set { replaceNonBreakingSpaces = value; }
    }

    public bool GenerateAppearances
    {
      get { return generateAppearances; }
      set { generateAppearances = value; }
    }

    public bool EmbedCustomFont
    {
      get { return embedFont; }
      set { embedFont = value; }
    }

    public string CustomFont
    {
      get { return customFont; }
      set { customFont = value; }
    }
    #endregion

    #region Public Method

    public PDFFieldActivityAdvancedOptions Clone()
    {
      // All fields are bools or a string, so a memberwise copy shares nothing that can be changed.
      return (PDFFieldActivityAdvancedOptions)this.MemberwiseClone();
    }

    object ICloneable.Clone()
    {
      // explicite implementation of ICloneable.Clone in terms of type-safe
      // public Clone method.
      return this.Clone();
    }

    public bool Equals(PDFFieldActivityAdvancedOptions other)
    {
      if (other == null)
      {
        return false;
      }
      return ((this.GenerateAppearances == other.GenerateAppearances)
          && (this.ReplaceNonBreakingSpaces == other.ReplaceNonBreakingSpaces)
          && (this.embedFont == other.embedFont)
          && (string.Equals(this.customFont, other.customFont)));
    }

    #endregion
  }

  [DefaultProperty("Options")]
  [DesignerVisible(false)]
  [ProxyFor(typeof(PDFFieldActivity))]
  public class PDFFieldActivityProxy : SingleEntryActivityProxy
  {
    private const string OptionsPropertyName = "Options";
    private PDFFormFieldOptions options = new PDFFormFieldOptions();

    /// <summary>Initializes a new instance of the <see cref="PDFFieldActivityProxy" /> class.</summary>
    public PDFFieldActivityProxy()
    {
    }

    #region Properties

    /// <summary>Gets or sets the base options which are implemented in the base class.</summary>
    /// <value>The base options.</value>
    public PDFFormFieldOptions Options
    {
      get { return options; }
      set
      {
        // Change notification, with the old and new values, is raised only when the assigned
        // options differ by !=.
        if (this.options != value)
        {
          var oldValue = this.options;
          options = value;
          OnPropertyChanged(OptionsPropertyName, oldValue, value);
        }
      }
    }

    #endregion

    #region Overridden Methods

    /// <summary>Publishes state to the specified serializer.</summary>
    /// <param name="publisher">The publisher.</param>
    public override void Publish(IWorkflowProxyPublisher publisher)
    {
      base.Publish(publisher);

      //There are two unpublished elements that actaully should not be published, remove them.
      var clonedOptions = Options.Clone();
      // Each field of the cloned options is prepared for publishing before the copy is assigned to
      // the publisher.
      foreach (var field in clonedOptions.PDFFields)
      {
        field.PrepareForPublish();
      }

      // RealFields and OldFields are nulled on the clone only, so the proxy's own Options keep
      // them.
      clonedOptions.RealFields = null;
      clonedOptions.OldFields = null;
      publisher.AssignToProperty(this, OptionsPropertyName, clonedOptions);
    }

    #endregion

    #region Proxy Reader/Writer Implementation

    /// <summary>
    /// Base properties are read before the options, mirroring WriteProperties. A new options object
    /// replaces the old one instead of being read into.
    /// </summary>
    protected override void ReadProperties(XmlReader reader)
    {
      base.ReadProperties(reader);

      options = new PDFFormFieldOptions();
      options.ReadXml(reader, null, null);
    }

    protected override void WriteProperties(XmlWriter writer)
    {
      base.WriteProperties(writer);
      options.WriteXml(writer, null);
    }

    #endregion
  }
}
