/*
 * Design-time proxy for a script-running workflow activity. It keeps a C# and a VB script folder,
 * per-language editor UI state and per-language compiler messages in LanguageSet pairs, and the
 * chosen Language picks which member of each pair is active. Property getters create a default
 * folder and skeleton script on demand for the active language. The generic
 * GetProperty/SetProperty name dispatch goes through the typed setters so change notifications and
 * validation refreshes still fire. ReadProperties and WriteProperties persist options, folders,
 * messages and tokens in one fixed element order, and also convert an older single-script element.
 * Clone deep-copies folders and remaps document keys so UI state and messages point at the copies.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.Connection;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Project.Script;
using Obnevio.Project.Script.Runtime;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.Scripting.Design;
using Obnevio.Workflow.Activities.Scripting.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Scripting;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.Scripting
{
    /// <summary>
    /// A proxy class for <see cref="ScriptTaskActivity"/>.
    /// </summary>
    [SRDisplayName("WFScriptActivity_Name")]
    [SRDescription("WFScriptActivity_Desc")]
    [CommonWorkflowCategory("CategoryWorkflow")]
    [ProxyFor(typeof(ScriptTaskActivity))]
    [DefaultProperty("ScriptFolders")]
    [SRBitmap("code")]
    [HelpTopic("Script")]
    [Designer(typeof(ScriptActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary(new string[] { "ProfileId", "EntryInformation","Language","CurrentScriptFolder", "Advanced"})]
    public class ScriptingActivityProxy : SingleEntryActivityProxy, IWFScriptActivity, IManageTokens,
        IFilterPropertyChangeUndoEvents, IComparer<ScriptCompilerMessage>, ITokenRenamedSource
    {
        /// <summary>
        /// The name of the XML attribute holding the script base type.
        /// </summary>
        public const string XmlAttributeBaseType = "BaseType";
        /// <summary>
        /// The default base type name.
        /// </summary>
        public const string DefaultBaseTypeName = "ScriptClass90";
        /// <summary>
        /// The name of the <see cref="ScriptTokens"/> property.
        /// </summary>
        public const string ScriptTokensName = "ScriptTokens";
        /// <summary>
        /// The name of the <see cref="Language"/> property
        /// </summary>
        protected const string LanguagePropertyName = "Language";
        /// <summary>
        /// The name of the <see cref="ScriptFolders"/> property
        /// </summary>
        protected const string ScriptFoldersPropertyName = "ScriptFolders";
        /// <summary>
        /// The name of the <see cref="CurrentScriptFolder"/> property.
        /// </summary>
        protected const string CurrentScriptFolderPropertyName = "CurrentScriptFolder";
        /// <summary>
        /// Specifies that the script projects should reference the LFSO 8.0 interop library.
        /// </summary>
        private bool referenceLfso80;
        // Built lazily by Parameters. After the first read only ActivityName is refreshed, so
        // profile, workflow name and the other fields keep the values captured on that first
        // access.
        private TestParameters parameters;
        protected const string AdvancedScriptOptionsPropertyName = "Advanced";
        // Both slots start null. The ScriptFolders getter fills only the slot of the active
        // language, so the other slot can stay null until Language switches and the getter is read
        // again.
        private LanguageSet<IScriptFolder> scriptFolders = new LanguageSet<IScriptFolder>(null, null);
        // Unlike the folders, both UI states start as empty non-null objects. Reading the Folders
        // element replaces the whole pair with the states returned by the serializer.
        private LanguageSet<WFScriptEditorUIState> scriptUIStates = new LanguageSet<WFScriptEditorUIState>(new WFScriptEditorUIState(), new WFScriptEditorUIState());
        // A null slot means no messages are recorded for that language.
        // RecordCompilerValidationErrors writes only the slot of the current Language, and
        // ValidateProperty reads only that slot.
        private LanguageSet<ScriptCompilerMessage[]> compilerErrors = new LanguageSet<ScriptCompilerMessage[]>(null, null);
        // Holds Language and Advanced together. It is published as one object under "Options" and
        // serialized through its own ReadXml/WriteXml, so neither property has a separate XML
        // element.
        private ScriptActivityOptions options = new ScriptActivityOptions();
        // Tokens declared for or detected in the scripts. Only tokens flagged Advertised are
        // exposed by GetManagedTokens; the rest stay local to this activity.
        private List<ScriptToken> scriptTokens = new List<ScriptToken>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptingActivityProxy"/> class.
        /// </summary>
        public ScriptingActivityProxy()
        {
        }

        /// <summary>
        /// Occurs when the <see cref="Language"/> property changes.
        /// </summary>
        public event EventHandler<ChangedEventArgs<ScriptLanguage>> LanguageChanged;

        /// <summary>
        /// Gets whether this activity requires a valid profile.
        /// </summary>
        [Browsable(false)]
        public virtual bool RequiresProfile
        {
            // GetProperty reports the negation of this value for one special key, so a subclass
            // that returns true changes what that key reports.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the default language used by the ScriptActivity.
        /// </summary>
        [SRDisplayName("WFScriptActivity_Language_Name")]
        [Sortable(20)]
        [EditControl(typeof(EditRadioEnumControl), new object[] { typeof(ScriptLanguage) }, false)]
        public ScriptLanguage Language
        {
            // Language is stored inside options, which is why it is written with the options
            // element rather than on its own.
            get { return options.Language; }
            set
            {
                // The equality guard keeps a repeated assignment of the same language from raising
                // LanguageChanged, a property change or a validation refresh.
                if (options.Language != value)
                {
                    ScriptLanguage oldValue = options.Language;
                    // options is updated before OnLanguageChanged runs, so LanguageChanged
                    // handlers already see the new Language.
                    options.Language = value;
                    this.OnLanguageChanged(oldValue, value);
                    OnPropertyChanged(LanguagePropertyName, oldValue, value);
                    // ScriptFolders validation is recomputed because ValidateProperty reports the
                    // messages and references of whichever language is now active.
                    this.RefreshPropertyValidationErrors(ScriptFoldersPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the script project for this activity.
        /// </summary>
        [SRDisplayName("WFScriptActivity_Script_Name")]
        [Sortable(30)]
        [EditControl(typeof(WFScriptEditControl), false)]
        public LanguageSet<IScriptFolder> ScriptFolders
        {
            // Reading this getter has side effects: the first read for a language creates its
            // folder, adds a generated skeleton script and refreshes the activity summary.
            get
            {
                // Ensure the persistent folder exists
                if (Language == ScriptLanguage.CSharp && scriptFolders.CSharp == null)
                {
                    // The folder must be stored before GenerateDefaultScript runs, because
                    // CreateDefaultScript reads scriptFolders.CSharp.Name to build the generator
                    // options.
                    scriptFolders.CSharp = CreateDefaultFolder();
                    IScriptDocument script = GenerateDefaultScript();
                    ScriptProjectBuilder.AddItem(scriptFolders.CSharp, script);
                    // The summary is refreshed because it shows the current script folder, which
                    // has just come into existence.
                    this.Description.RefreshSummary();
                }

                // The same lazy creation for VB. Only the active language is filled, so after
                // switching from C# to VB both slots become populated.
                if (Language == ScriptLanguage.VisualBasic && scriptFolders.VB == null)
                {
                    scriptFolders.VB = CreateDefaultFolder();
                    IScriptDocument script = GenerateDefaultScript();
                    ScriptProjectBuilder.AddItem(scriptFolders.VB, script);
                    this.Description.RefreshSummary();
                }

                return scriptFolders;
            }
            set
            {
                // A null set is rejected, so every read path can index the LanguageSet without a
                // null check on the set itself.
                if (value == null)
                    throw new ArgumentNullException("value");

                // This compares references, not contents. Callers that change folders in place
                // must pass a new LanguageSet instance to get a change notification, as
                // OnPropertyChanged does after a rename.
                if (scriptFolders != value)
                {
                    object oldValue = scriptFolders;
                    scriptFolders = value;
                    // ScriptFolders changes raise property-change events but are kept out of undo
                    // by ShouldAddPropertyChangeToUndo.
                    OnPropertyChanged(ScriptFoldersPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the advanced script options.
        /// </summary>
        [SRDisplayName("WFScriptActivity_Script_Advanced")]
        [Sortable(30)]
        [EditControl(typeof(AdvancedScriptingOptionsEditControl), false)]
        [SRCategory("Advanced")]
        [AdvancedScriptOptionsSummary]
        public AdvancedScriptingOptions Advanced
        {
            get
            {
                return options.Advanced;
            }
            set
            {
                // The change check uses whatever equality AdvancedScriptingOptions defines; an
                // equal value raises no notification.
                if (options.Advanced != value)
                {
                    AdvancedScriptingOptions oldValue = options.Advanced;
                    options.Advanced = value;
                    OnPropertyChanged(AdvancedScriptOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the UI state of the script editor.
        /// </summary>
        /// <value>The UI state of the script editor.</value>
        [Browsable(false)]
        public LanguageSet<WFScriptEditorUIState> ScriptFoldersUIStates
        {
            // No change notification and no null check here; a null set would make Clone pass null
            // into CloneUIState and WriteProperties pass null into the serializer.
            get { return scriptUIStates; }
            set { scriptUIStates = value; }
        }

        /// <summary>
        /// Gets the current script folder based on the <see cref="Language"/> of the proxy.
        /// </summary>
        /// <value>The current script folder.</value>
        [Browsable(false)]
        [ScriptFolderSummary]
        public IScriptFolder CurrentScriptFolder
        {
            // Going through the ScriptFolders getter means that reading this property can create
            // the default folder and script for the active language.
            get { return this.ScriptFolders[this.Language]; }
        }

        /// <summary>
        /// The entry information for a bound entry.
        /// </summary>
        [SRDisplayName("WFScriptActivity_EntryInformation_Name")]
        [Sortable(40)]
        [BindingTarget(true)]
        [EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), false)]
        [SingleEntrySummary]
        public override EntryInformation82 EntryInformation
        {
            // The override only passes through to the base; it exists to attach the binding,
            // editor and summary attributes.
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        /// <summary>
        /// Gets or sets the script tokens for this activity.
        /// </summary>
        /// <value>The script tokens.</value>
        [Browsable(false)]
        public IEnumerable<ScriptToken> ScriptTokens
        {
            // Returns the live internal list rather than a copy.
            get { return scriptTokens; }
            set
            {
                // The previous list is kept intact and passed as oldValue, which GetRenamedTokens
                // compares against the new list to detect renames.
                List<ScriptToken> oldValue = scriptTokens;

                // The input is copied into a fresh list, so later changes to the caller's
                // collection do not reach this proxy; null becomes an empty list.
                if (value != null)
                    scriptTokens = new List<ScriptToken>(value);
                else
                    scriptTokens = new List<ScriptToken>();

                // Raised on every assignment, even when the new tokens match the old ones.
                OnPropertyChanged(ScriptTokensName, oldValue, scriptTokens);
            }
        }

        /// <summary>
        /// Gets test parameters used for script execution testing.
        /// </summary>
        /// <value>The test parameters.</value>
        [Browsable(false)]
        internal TestParameters Parameters
        {
            get
            {
                // Test defaults: the bound entry is treated as the starting entry, the current OS
                // user is the initiator, the instance id is Guid.Empty and the script timeout is
                // 30 seconds.
                if (parameters == null)
                {
                    parameters = new TestParameters();
                    parameters.BoundEntryIsSameAsStarting = true;
                    parameters.Initiator = Environment.UserName;
                    parameters.InstanceId = Guid.Empty;
                    parameters.Profile = new ObnevioTaskProfile();
                    // ProfileId and ConnectionProfile are copied once, when the parameters are
                    // first created.
                    parameters.Profile.ProfileId = this.ProfileId;
                    parameters.Profile.Profile = this.ConnectionProfile;
                    parameters.ShowDesignMessageBoxes = true;
                    parameters.WorkflowName = RootActivity.SafeName;
                    parameters.ScriptExecutionTimeout = TimeSpan.FromSeconds(30);
                }

                // Always update
                parameters.ActivityName = this.SafeName;

                return parameters;
            }
        }

        /// <summary>
        /// Creates an <see cref="IWFScriptRunner"/> that runs scripts in a separate AppDomain.
        /// </summary>
        /// <returns>A new <see cref="IWFScriptRunner"/></returns>
        public IWFScriptRunner CreateScriptRunner()
        {
            // The runner receives this proxy itself, so it works with the proxy's current state
            // rather than a snapshot.
            return new ScriptRunner(this);
        }

        /// <summary>
        /// Records the compiler errors that occurred during design-time validation.
        /// </summary>
        /// <param name="errors">The errors.</param>
        public void RecordCompilerValidationErrors(ScriptCompilerMessage[] errors)
        {
            // Sorting is skipped for null or single-message arrays. Otherwise messages are ordered
            // by Number through the Compare below; for example numbers 120, 5, 43 become 5, 43,
            // 120.
            if (errors != null && errors.Length > 1)
            {
                List<ScriptCompilerMessage> sortedErrors = new List<ScriptCompilerMessage>(errors);
                sortedErrors.Sort(this);
                errors = sortedErrors.ToArray();
            }

            // The messages are stored under the current Language, so callers must pass the
            // messages for the language that is active at the time of the call.
            if (Language == ScriptLanguage.CSharp)
                compilerErrors.CSharp = errors;
            else
                compilerErrors.VB = errors;
            // Refreshing ScriptFolders validation is what turns the stored messages into activity
            // warnings and errors via ValidateProperty.
            this.RefreshPropertyValidationErrors(ScriptFoldersPropertyName);
        }

        #region IComparer<ScriptCompilerError> Members

        int IComparer<ScriptCompilerMessage>.Compare(ScriptCompilerMessage first, ScriptCompilerMessage second)
        {
            // Only Number is compared. List.Sort is not stable, so messages with equal numbers
            // have no defined relative order.
            return first.Number.CompareTo(second.Number);
        }

        #endregion

        /// <inheritdoc />
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Only Language, ScriptFolders and Advanced are added. CurrentScriptFolder and the
            // special key are still readable through GetProperty but are not listed.
            List<string> newNames = new List<string>(base.GetPropertyNames());
            newNames.Add(LanguagePropertyName);
            newNames.Add(ScriptFoldersPropertyName);
            newNames.Add(AdvancedScriptOptionsPropertyName);
            return newNames.AsReadOnly();
        }

        /// <inheritdoc />
        public override object GetProperty(string propertyName)
        {
            // Each name is routed to its typed property, so ScriptFolders and CurrentScriptFolder
            // can create the default folder on read; unknown names fall through to the base.
            if (propertyName == LanguagePropertyName)
                return Language;
            if (propertyName == ScriptFoldersPropertyName)
                return ScriptFolders;
            else if (propertyName == "{F207C146-15D2-4DCB-8A44-A47D34EF847E}")
                return !RequiresProfile;
            else if (propertyName == CurrentScriptFolderPropertyName)
                return CurrentScriptFolder;
            else if (propertyName == AdvancedScriptOptionsPropertyName)
                return Advanced;

            return base.GetProperty(propertyName);
        }

        /// <inheritdoc />
        public override bool SetProperty(string propertyName, object value)
        {
            // Values are cast directly. A value of the wrong type throws InvalidCastException,
            // null for Language fails on unboxing, and null for ScriptFolders throws from its
            // setter.
            if (propertyName == LanguagePropertyName)
            {
                Language = (ScriptLanguage)value;
                return true;
            }
            else if (propertyName == ScriptFoldersPropertyName)
            {
                ScriptFolders = (LanguageSet<IScriptFolder>)value;
                return true;
            }
            else if (propertyName == AdvancedScriptOptionsPropertyName)
            {
                Advanced = (AdvancedScriptingOptions)value;
                return true;
            }

            // Names not handled here are left to the base, whose return value says whether it
            // recognised the name.
            return base.SetProperty(propertyName, value);
        }

        /// <inheritdoc />
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Language and Advanced reach the runtime activity only through this single Options
            // assignment.
            publisher.AssignToProperty(this, "Options", options);
        }

        /// <summary>
        /// Gets a list of ManagedTokens.
        /// </summary>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns>A IEnumerable of tokens.</returns>
        public IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            // A new list is built on each call, so callers can keep or change it without affecting
            // the proxy.
            List<Token> tokens = new List<Token>();
            foreach (ScriptToken token in scriptTokens)
            {
                // Tokens without Advertised set are skipped, so they never appear in the
                // workflow's token list.
                if (token.Advertised)
                {
                    // Each token is reported under this activity's SafeName as its source, with
                    // its type, global flag and meta information taken from the ScriptToken.
                    tokens.Add(new Token(this.SafeName,
                                         token.Name,
                                         token.GetActualTokenType(),
                                         null,
                                         token.GlobalToken,
                                         token.GetMetaTypes(),
                                         token.GetMetaFlags()));
                }
            }
            return tokens;
        }

        /// <inheritdoc />
        public override void Initialize(IWorkflow workflow)
        {
            // Roots of any other type get no reference setup; only the base initialization runs.
            LfSequentialWorkflowProxyBase rootWorkflow = workflow.RootActivity as LfSequentialWorkflowProxyBase;

            // The assembly containing this proxy is added as a reference so scripts can compile
            // against its script base classes.
            AssemblyName scriptActivityAssembly = Assembly.GetExecutingAssembly().GetName();

            if (rootWorkflow != null)
            {
                foreach (IScriptProject project in rootWorkflow.ScriptProjects)
                {
                    // The reference is added to every script project of the root workflow, whether
                    // C# or VB.
                    this.SetAssemblyAsReference(scriptActivityAssembly, project.ReferencesFolder);
                    // This flag is set only when ReadProperties converts the old single-script
                    // element, so the interop reference is added only after such a document has
                    // been read.
                    if (referenceLfso80)
                    {
                        this.SetAssemblyAsReference(new AssemblyName("Interop.LFSO80Lib, Version=8.0.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00"), project.ReferencesFolder);
                    }
                }
            }

            // The base initialization runs after the script project references are in place.
            base.Initialize(workflow);
        }

        ///<inheritdoc/>
        public override IActivityProxyEx Clone()
        {
            // Copy all of our references and then switch out the folders
            // we need to cleanly clone the composite folders, as well as
            // update the editor UI state and the compiler messages to match
            // the new folders.
            ScriptingActivityProxy result = (ScriptingActivityProxy)base.Clone();

            // Maps each original folder or document key to its copy's key. It is filled by
            // CloneFolderRecursively and must be complete before UI state and messages are cloned,
            // since those lookups depend on it.
            Dictionary<string, string> keyMapping = new Dictionary<string, string>();

            // One map serves both languages. Dictionary.Add throws if the same key appears twice
            // across or within the two folder trees.
            IScriptFolder csharp = this.CloneFolderRecursively(scriptFolders.CSharp, keyMapping);
            IScriptFolder vb = this.CloneFolderRecursively(scriptFolders.VB, keyMapping);
            // The fields of the copy are assigned directly, bypassing the setters, so no change
            // notifications fire on the clone.
            result.scriptFolders = new LanguageSet<IScriptFolder>(csharp, vb);

            // UI states are rebuilt with the new keys so the copy's editor opens and expands its
            // own documents, not the originals.
            WFScriptEditorUIState csharpState = this.CloneUIState(scriptUIStates.CSharp, keyMapping);
            WFScriptEditorUIState vbState = this.CloneUIState(scriptUIStates.VB, keyMapping);
            result.scriptUIStates = new LanguageSet<WFScriptEditorUIState>(csharpState, vbState);

            // clone the compiler errors
            ScriptCompilerMessage[] newCSharpErrors = this.CloneCompilerErrors(compilerErrors.CSharp, keyMapping);
            // Compiler messages are rebuilt so their file references point at the cloned
            // documents.
            ScriptCompilerMessage[] newVBErrors = this.CloneCompilerErrors(compilerErrors.VB, keyMapping);
            result.compilerErrors = new LanguageSet<ScriptCompilerMessage[]>(newCSharpErrors, newVBErrors);

            // Each token is cloned and appended to the copy's token list.
            foreach (ScriptToken itemOld in ScriptTokens)
            {
                ScriptToken itemNew = itemOld.Clone();
                result.scriptTokens.Add(itemNew);
            }

            return result;
        }

        /// <summary>
        /// Should the change to the given property be managed by the property change
        /// undo framework?
        /// </summary>
        /// <param name="propertyName">The name of the property to check.</param>
        /// <returns>Whether to add the property change to undo.</returns>
        bool? IFilterPropertyChangeUndoEvents.ShouldAddPropertyChangeToUndo(string propertyName)
        {
            // Only ScriptFolders changes are kept out of undo. Returning null leaves every other
            // property to the framework's default handling.
            if (propertyName == ScriptFoldersPropertyName)
                return false;
            return null;
        }

        /// <inheritdoc />
        protected override object CopyProperty(string propertyName, object originalValue, IActivityProxyEx copy)
        {
            // The folder set is passed through unchanged rather than copied by the base logic.
            if (propertyName == ScriptFoldersPropertyName)
                return originalValue;
            return base.CopyProperty(propertyName, originalValue, copy);
        }

        /// <summary>
        /// Adds an assembly reference if the reference folder doesn't already contain
        /// the specified reference.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="folder"></param>
        /// <param name="excludeIfAnyFound">If any reference in the folder matches one of these FullName values, the assembly is not added.</param>
        protected virtual void SetAssemblyAsReference(AssemblyName assembly, IScriptReferencesFolder folder, params string[] excludeIfAnyFound)
        {
            // found is set only by an exact FullName match. A reference matching an excluded name
            // aborts the whole call before anything is added.
            bool found = false;
            foreach (IScriptReference reference in folder.References)
            {
                // The first matching reference ends the scan. This means an excluded name that
                // appears later in the list is not checked once an exact match has been found
                // earlier.
                if (string.Equals(reference.FullName, assembly.FullName))
                {
                    found = true;
                    break;
                }
                else
                {
                    // With no exclusions passed, params gives an empty array and this loop does
                    // nothing. Example: with references [X, A] and exclusion X, the call returns
                    // at X without ever seeing A.
                    foreach (string excluded in excludeIfAnyFound)
                    {
                        if (reference.FullName == excluded)
                        {
                            return;
                        }
                    }
                }
            }

            if (!found)
            {
                // The folder creates the reference object itself, and AddItem then attaches it;
                // the reference is added only when no exact match was found.
                IScriptReference item = folder.CreateReference(assembly);
                ScriptProjectBuilder.AddItem(folder, item);
            }
        }

        ///<inheritdoc/>
        protected override void ReadProperties(XmlReader reader)
        {
            // The base reads its own elements first, leaving the reader on this proxy's first
            // element.
            base.ReadProperties(reader);

            // Both C# and VB default to the same script base class.
            if (reader.IsStartElement("Script"))
            {
                // A missing BaseClass attribute falls back to DefaultBaseTypeName.
                string baseTypeName = XmlUtility.GetAttributeAsString(reader, "BaseClass", DefaultBaseTypeName);
                // Assigning through the Language property raises LanguageChanged and the other
                // change notifications during reading.
                Language = XmlUtility.GetAttributeAsEnum<ScriptLanguage>(reader, LanguagePropertyName);

                // Always reference 8.0
                referenceLfso80 = true;

                // This tag is only present for previous version support
                string methodCode = reader.ReadElementString("Script");
                // The folder is stored before CreateDefaultScript runs, because that method reads
                // the active folder's Name.
                IScriptFolder folder = CreateDefaultFolder();
                scriptFolders[Language] = folder;
                // The converted document is named after the folder, takes the old method body as a
                // member snippet, and gets one extra namespace import.
                IScriptDocument document = CreateDefaultScript(folder.Name, methodCode, baseTypeName, "LFSO80Lib");
                ScriptProjectBuilder.AddItem(folder, document);

                // Extract the tokens from the converted script
                try
                {
                    // If token detection throws, the error is recorded on the reader instead of
                    // aborting the load, so the converted script is still kept.
                    scriptTokens.Clear();
                    TokenDetector detector = new TokenDetector();
                    foreach (ScriptToken t in detector.GetAllLegacyScriptTokens(methodCode))
                        scriptTokens.Add(t);
                }
                catch(Exception exc)
                {
                    XmlUtility.AddError(reader, exc);
                }
            }
            else
            {
                // The expected order is Options, Folders, CompilerErrors, ScriptTokens. Each
                // element is optional, but each is tested only once in this sequence, so an
                // element out of order is not read.
                if (reader.IsStartElement("Options"))
                {
                    options.ReadXml(reader, null, null);
                }

                if (reader.IsStartElement("Folders"))
                {
                    // ReadActivityScripts is called for the C# folder and then the VB folder, and
                    // returns each folder's editor state through out parameters.
                    reader.ReadStartElement("Folders");
                    
                    WFScriptEditorUIState csharpState;
                    scriptFolders.CSharp = WFScriptSerializer.ReadActivityScripts(reader, "CSharpFolder", out csharpState);
                    
                    WFScriptEditorUIState vbState;
                    scriptFolders.VB = WFScriptSerializer.ReadActivityScripts(reader, "VBFolder", out vbState);

                    // Both UI states are replaced as a pair, even if the serializer returns null
                    // for a missing folder.
                    scriptUIStates = new LanguageSet<WFScriptEditorUIState>(csharpState, vbState);

                    reader.ReadEndElement();
                }

                // This checks reader.Name directly instead of IsStartElement, so it matches only
                // when the reader is already on this element with no whitespace to skip.
                if (reader.Name == "CompilerErrors")
                {
                    // C# messages are read before VB messages, matching the order WriteProperties
                    // writes them.
                    reader.ReadStartElement("CompilerErrors");
                    compilerErrors.CSharp = WFScriptSerializer.ReadScriptCompilerErrors(reader, "CSharpCompilerErrors");
                    compilerErrors.VB = WFScriptSerializer.ReadScriptCompilerErrors(reader, "VBCompilerErrors");
                    reader.ReadEndElement();
                }
                
                // Tokens are cleared even when the element is absent, so loading a document
                // without tokens never keeps stale ones.
                scriptTokens.Clear();
                if (reader.Name == ScriptTokensName)
                {
                    // An empty <ScriptTokens/> has no end tag, so ReadEndElement must be skipped
                    // in that case.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // The do-while assumes at least one token child. It stops when the reader
                        // reaches the ScriptTokens end tag, which ReadEndElement then consumes.
                        do
                        {
                            ScriptToken token = new ScriptToken();
                            token.ReadXml(reader, null, null);
                            scriptTokens.Add(token);
                        }
                        while (reader.Name != ScriptTokensName);

                        reader.ReadEndElement();
                    }
                }

                // Re-sorts and stores the messages of the active language and refreshes
                // validation, so loaded messages show up right away.
                RecordCompilerValidationErrors(compilerErrors[Language]);
            }
        }

        ///<inheritdoc/>
        protected override void WriteProperties(XmlWriter writer)
        {
            // The order written here matches the order ReadProperties expects: options, Folders,
            // CompilerErrors, ScriptTokens.
            base.WriteProperties(writer);

            options.WriteXml(writer, null);

            writer.WriteStartElement("Folders");
            // Folders are cast to WFScriptFolder, so an IScriptFolder of another type cannot be
            // written. Each folder is written together with its UI state.
            WFScriptSerializer.WriteActivityScripts(writer, (WFScriptFolder)scriptFolders.CSharp, scriptUIStates.CSharp, "CSharpFolder");
            WFScriptSerializer.WriteActivityScripts(writer, (WFScriptFolder)scriptFolders.VB, scriptUIStates.VB, "VBFolder");
            writer.WriteEndElement();

            writer.WriteStartElement("CompilerErrors");
            WFScriptSerializer.WriteScriptCompilerErrors(writer, compilerErrors.CSharp, "CSharpCompilerErrors");
            WFScriptSerializer.WriteScriptCompilerErrors(writer, compilerErrors.VB, "VBCompilerErrors");
            writer.WriteEndElement();

            // The ScriptTokens element is always written, even when the list is empty.
            writer.WriteStartElement(ScriptTokensName);
            foreach (ScriptToken token in scriptTokens)
            {
                token.WriteXml(writer, null);
            }
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // The base validation runs first; the script checks below only add to the same
            // collection.
            base.ValidateProperty(propertyName, collection);

            if (propertyName == ScriptFoldersPropertyName)
            {
                // Only the messages of the active language are reported; the other language's
                // messages stay stored but are hidden.
                ScriptCompilerMessage[] errors = compilerErrors[this.Language];
                // Copy warnings/errors from C# to activity
                if (errors != null && errors.Length > 0)
                {
                    foreach (ScriptCompilerMessage error in errors)
                    {
                        // Messages with any other severity are dropped. Each reported message
                        // carries its compiler number.
                        if (error.Severity == ScriptErrorSeverity.Warning)
                        {
                            collection.AddWarning(error.Description, error.Number);
                        }
                        else if (error.Severity == ScriptErrorSeverity.Error)
                        {
                            collection.AddError(error.Description, error.Number);
                        }
                    }
                }

                // Check for warnings about Server/Client version mismatches.
                AnalyzeReferences(this.Language, collection);
            }
        }

        // For each script project of the given language, groups references by three name prefixes
        // and warns on duplicate versions, on companion assemblies that do not match the
        // repository assembly, and on script base classes numbered for another version.
        private void AnalyzeReferences(ScriptLanguage scriptLanguage, IValidationErrorCollection collection)
        {
            LfSequentialWorkflowProxyBase rootWorkflow = this.RootActivity as LfSequentialWorkflowProxyBase;

            if (rootWorkflow != null)
            {
                foreach (IScriptProject project in rootWorkflow.ScriptProjects)
                {
                    if (project.Language == scriptLanguage)
                    {
                        var referenceFolder = project.ReferencesFolder;

                        Version repoServicesVersion = null;

                        HashSet<string> documentServicesNames = new HashSet<string>();
                        HashSet<string> repoServicesNames = new HashSet<string>();
                        HashSet<string> pdfServicesNames = new HashSet<string>();

                        foreach (IScriptReference scriptReference in referenceFolder.References)
                        {
                            // Prefixes are compared case-insensitively. A reference matching none
                            // of the three prefixes is ignored.
                            if (scriptReference.FullName.StartsWith("Obnevio.RepositoryAccess", StringComparison.OrdinalIgnoreCase))
                            {
                                repoServicesNames.Add(scriptReference.FullName);
                                // When several repository references exist, the version of the
                                // last one seen is kept; it is only used when exactly one exists.
                                repoServicesVersion = scriptReference.Version;
                            }
                            else if (scriptReference.FullName.StartsWith("Obnevio.DocumentServices", StringComparison.OrdinalIgnoreCase))
                            {
                                documentServicesNames.Add(scriptReference.FullName);
                            }
                            else if (scriptReference.FullName.StartsWith("Obnevio.PdfServices", StringComparison.OrdinalIgnoreCase))
                            {
                                pdfServicesNames.Add(scriptReference.FullName);
                            }
                        }

                        // More than one distinct full name under any prefix means two versions of
                        // the same library are referenced.
                        if (repoServicesNames.Count > 1 || documentServicesNames.Count > 1 || pdfServicesNames.Count > 1)
                        {
                            collection.AddWarning(ActivityWarnings.ScriptActivity_MultipleRAVersions);
                        }

                        foreach (string repoServicesName in repoServicesNames)
                        {
                            string docServicesFullName = repoServicesName.Replace("Obnevio.RepositoryAccess", "Obnevio.DocumentServices");
                            documentServicesNames.Remove(docServicesFullName);

                            string pdfServicesFullName = repoServicesName.Replace("Obnevio.RepositoryAccess", "Obnevio.PdfServices");
                            pdfServicesNames.Remove(pdfServicesFullName);
                        }

                        // A document or PDF services name that is left over had no repository
                        // reference with the same version and key, so the SDK parts are
                        // mismatched.
                        if (documentServicesNames.Count > 0 || pdfServicesNames.Count > 0)
                        {
                            collection.AddWarning(ActivityWarnings.ScriptActivity_MismatchedSDK);
                        }

                        // The base class check runs only when exactly one repository reference
                        // exists with a known version.
                        if (repoServicesVersion != null && repoServicesNames.Count == 1)
                        {
                            // Major and minor are joined with no separator: version 10.1 gives
                            // "101", and version 9.0 gives "90".
                            string version = repoServicesVersion.Major.ToString() + repoServicesVersion.Minor.ToString();

                            // Captures the digits after RAScriptClass in a class declaration whose
                            // base list contains it, such as "class Script1 : RAScriptClass101".
                            Regex classDeclarationRegex = new Regex(@"class\s+\w+\s*:.*RAScriptClass(\d+)", RegexOptions.IgnoreCase);

                            // The folder is picked by the Language property rather than by the
                            // scriptLanguage argument. It is read from the field, so no default
                            // folder is created here.
                            IScriptFolder scriptFolder = this.scriptFolders[Language];
                            if (scriptFolder != null)
                            {
                                foreach (IScriptDocument document in scriptFolder.Documents)
                                {
                                    var classDeclarationMatch = classDeclarationRegex.Match(document.Code);
                                    if (classDeclarationMatch != null && classDeclarationMatch.Groups.Count == 2)
                                    {
                                        // The captured digits are compared as text with the
                                        // version string. Base RAScriptClass100 against repository
                                        // 10.1 ("101") produces a warning.
                                        string crossRefference = classDeclarationMatch.Groups[1].Value;
                                        if (crossRefference != version)
                                        {
                                            // The warning receives the captured number, the
                                            // repository reference name and the expected version
                                            // string.
                                            collection.AddWarning(ActivityWarnings.RAScriptCrossReferences, crossRefference, repoServicesNames.GetFirstOrDefault(string.Empty), version);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void ValidateProfile(IValidationErrorCollection collection)
        {
            //Do nothing because we don't want to validate the profile for this activity
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // The base notification is raised first; the rename handling below follows it.
            base.OnPropertyChanged(property, oldValue, newValue);
            // Renaming the activity renames its script folders and rewrites the namespace
            // declarations that embed the old SafeName.
            if (property == "SafeName")
            {
                string oldName = (string)oldValue;
                string newName = (string)newValue;
                if (this.scriptFolders.CSharp != null)
                {
                    // C# uses lowercase "namespace" and VB uses "Namespace", so separate strings
                    // are built for each. String.Replace matches anywhere, including when the old
                    // text is the start of a longer namespace.
                    string oldCsNamespace = string.Format("namespace WorkflowActivity.Scripting.{0}", oldName);

                    string newCsNamespace = string.Format("namespace WorkflowActivity.Scripting.{0}", newName);

                    UpdateNamespaces(this.scriptFolders.CSharp, oldCsNamespace, newCsNamespace);

                    ((IScriptItem)(this.scriptFolders.CSharp)).Name = newName;
                }

                if (this.scriptFolders.VB != null)
                {
                    string oldVBNamespace = string.Format("Namespace WorkflowActivity.Scripting.{0}", oldName);

                    string newVBNamespace = string.Format("Namespace WorkflowActivity.Scripting.{0}", newName);

                    UpdateNamespaces(this.scriptFolders.VB, oldVBNamespace, newVBNamespace);
                    ((IScriptItem)(this.scriptFolders.VB)).Name = newName;
                }

                // A new LanguageSet is passed to the public setter so its reference check sees a
                // change and raises the ScriptFolders notification; undo still skips it.
                this.ScriptFolders = new LanguageSet<IScriptFolder>(this.scriptFolders.CSharp, this.scriptFolders.VB);
            }
        }

        /// <summary>
        /// Raises the <see cref="LanguageChanged"/> event.
        /// </summary>
        /// <param name="oldLanguage">The old language.</param>
        /// <param name="newLanguage">The new language.</param>
        protected virtual void OnLanguageChanged(ScriptLanguage oldLanguage, ScriptLanguage newLanguage)
        {
            // Replacing the set with a new instance holding the same folders lets anything that
            // compares the set by reference treat it as changed.
            this.scriptFolders = new LanguageSet<IScriptFolder>(this.scriptFolders.CSharp, this.scriptFolders.VB);
            this.NotifyPropertyRefresh(ScriptFoldersPropertyName, false, false, true);

            // Subscribers are notified after the folder refresh, with the old and new languages.
            if (this.LanguageChanged != null)
            {
                this.LanguageChanged(this, new ChangedEventArgs<Obnevio.ComponentModel.ScriptLanguage>(oldLanguage, newLanguage));
            }
        }

        /// <summary>
        /// Creates a default project if none is given when deserializing.
        /// </summary>
        /// <returns>The new default scriptProject.</returns>
        protected virtual IScriptFolder CreateDefaultFolder()
        {
            // The folder is named after SafeName, which is the name the rename handler in
            // OnPropertyChanged later updates.
            return new WFScriptFolder(SafeName);
        }

        /// <summary>
        /// Generates a default script that represents a skeleton with the main method already filled in.
        /// </summary>
        /// <returns>The new default code document.</returns>
        protected virtual IScriptDocument GenerateDefaultScript()
        {
            // Passing null name and null method code makes CreateDefaultScript use the resource
            // default file name and generate an empty Execute override.
            return this.CreateDefaultScript(null, null, DefaultBaseTypeName);
        }
        
        /// <summary>
        /// Creates the default script.
        /// </summary>
        /// <param name="name">The name of the script.</param>
        /// <param name="methodCode">The primary method code.</param>
        /// <param name="baseClass">The name of the script base class.</param>
        /// <param name="additionalNamespaces">Additional namespaces for the script.</param>
        /// <returns>A new <see cref="IScriptDocument"/>.</returns>
        protected virtual IScriptDocument CreateDefaultScript(string name, string methodCode, string baseClass = DefaultBaseTypeName, params string[] additionalNamespaces)
        {
            WFScript script;
            WFScriptGeneratorOptions scriptOptions;

            // The folder for the current language must already exist, because its Name goes into
            // the generator options; otherwise this throws.
            if (this.Language == ScriptLanguage.CSharp)
            {
                // A given name gets ".cs" appended. A null or empty name uses the resource default
                // name instead.
                script = new WFCSharpScript(string.IsNullOrEmpty(name) ? Resources.ScriptCSharpDefaultName : name + ".cs");
                scriptOptions = WFScriptGeneratorOptions.Create(script.Name, this.scriptFolders.CSharp.Name, baseClass, script.Language);
            }
            else
            {
                script = new WFVBScript(string.IsNullOrEmpty(name) ? Resources.ScriptVBDefaultName : name + ".vb");
                scriptOptions = WFScriptGeneratorOptions.Create(script.Name, this.scriptFolders.VB.Name, baseClass, script.Language);
            }

            // Create code that calls the main method.
            bool isRAScriptClass = baseClass.StartsWith("RAScript", StringComparison.OrdinalIgnoreCase);             
            // Base classes starting with "RAScript", in any case, get a different comment placed
            // in the Execute body.
            string shuttingDownContents = isRAScriptClass ? Resources.Scripting_RAMainMethodComment : Resources.Scripting_MainMethodContentsComment;
 
            // Supplied method code is inserted as a raw member snippet. In that case no Execute
            // method is generated and the comment chosen above is not used.
            if (!string.IsNullOrEmpty(methodCode))
            {
                scriptOptions.AddMemberSnippet(methodCode);
            }
            else
            {
                var member = new CodeMemberMethod();
                member.Name = "Execute";
                // Override with Family access produces a protected override Execute method.
                member.Attributes = MemberAttributes.Override | MemberAttributes.Family;

                // The three comment lines are flagged as doc comments, so they form a summary
                // block over the method.
                member.Comments.Add(new CodeCommentStatement(@"<summary>", true));
                member.Comments.Add(new CodeCommentStatement(Resources.Scripting_MainMethodComment, true));
                member.Comments.Add(new CodeCommentStatement(@"</summary>", true));

                member.Statements.Add(new CodeCommentStatement(shuttingDownContents));
                member.ReturnType = null;
                scriptOptions.Members.Add(member);
            }

            // With no extra namespaces, params gives an empty array and nothing is added.
            foreach (var namespaceImport in additionalNamespaces)
            {
                scriptOptions.NamespaceImports.Add(namespaceImport);
            }

            // The whole file text is generated from the options, replacing any code the new script
            // object held.
            script.Code = WFScript.GenerateDefaultCode(scriptOptions);
            return script;
        }

        // Walks child folders first and then this folder's documents, doing a plain text replace
        // in every document at every depth.
        private void UpdateNamespaces(IScriptFolder folder, string oldNamespace, string newNamespace)
        {
            foreach (IScriptFolder childFolder in folder.Folders)
            {
                this.UpdateNamespaces(childFolder, oldNamespace, newNamespace);
            }

            foreach (IScriptDocument document in folder.Documents)
            {
                document.Code = document.Code.Replace(oldNamespace, newNamespace);
            }
        }

        // Returns null for null. Otherwise it rebuilds each message with its file key remapped;
        // keys not found in the map are kept as they were.
        private ScriptCompilerMessage[] CloneCompilerErrors(ScriptCompilerMessage[] errors, IDictionary<string, string> keyMapping)
        {
            // No errors to clone...
            if (errors == null)
                return errors;

            // When cloning, we need to fix up the error source which
            // will point to the OLD instance of the script document
            List<ScriptCompilerMessage> result = new List<ScriptCompilerMessage>();

            foreach (var error in errors)
            {
                if (error.File != null)
                {
                    string newKey;
                    if (!keyMapping.TryGetValue(error.File.Value, out newKey))
                        newKey = error.File.Value;

                    // Only the key changes. The display value shown to the user is copied
                    // unchanged.
                    Display<string> newFile = new Display<string>(newKey, error.File.DisplayValue);
                    result.Add(new ScriptCompilerMessage(error.Source, error.Number, error.Severity, error.Description, newFile, error.Line, error.Column, error.Project));
                }
                else
                    result.Add(new ScriptCompilerMessage(error.Source, error.Number, error.Severity, error.Description, null, error.Line, error.Column, error.Project));
            }

            return result.ToArray();
        }

        // Builds a fresh state using the new keys. The current document, expanded entries and
        // opened documents whose keys are not in the map are dropped.
        private WFScriptEditorUIState CloneUIState(WFScriptEditorUIState state, IDictionary<string, string> keyMapping)
        {
            // Non-existent state ignored
            if (state == null)
                return null;

            // New state initialized with the same information as the passed state, but using new
            // key values for the different script items.
            WFScriptEditorUIState result = new WFScriptEditorUIState();
            
            // Current Document
            if (!string.IsNullOrEmpty(state.CurrentDocumentKey) && keyMapping.ContainsKey(state.CurrentDocumentKey))
                result.CurrentDocumentKey = keyMapping[state.CurrentDocumentKey];

            // Document/Folder Expanded States
            foreach (var pair in state.ExpandedStates)
            {
                if (keyMapping.ContainsKey(pair.Key))
                {
                    string newKey = keyMapping[pair.Key];
                    result.ExpandedStates.Add(newKey, pair.Value);
                }
            }

            // Opened Documents
            foreach (var key in state.OpenedDocuments)
            {
                if (keyMapping.ContainsKey(key))
                {
                    string newKey = keyMapping[key];
                    result.OpenedDocuments.Add(newKey);
                }
            }

            return result;
        }

        // Clones one folder tree and records old-to-new keys for every folder and document.
        // Folders are processed before documents at each level, and child folders are cloned in
        // full before being attached.
        private IScriptFolder CloneFolderRecursively(IScriptFolder folder, IDictionary<string, string> keyMapping)
        {
            // Handle null folders
            if (folder == null)
                return null;

            // Clone this folder but remember the relationship between the old and new keys.
            IScriptFolder result = folder.Clone();
            // Dictionary.Add throws on a key that is already mapped, so duplicate keys within or
            // across trees stop the clone.
            keyMapping.Add(folder.Key, result.Key);

            // First clone all child folders and add them to the new result folder.
            foreach (var childFolder in folder.Folders)
            {
                IScriptFolder newChildFolder = CloneFolderRecursively(childFolder, keyMapping);
                // Each child is attached to the new parent, so the copy rebuilds the same
                // hierarchy.
                ScriptProjectBuilder.AddItem(result, newChildFolder);
            }

            // Then clone all documents
            foreach (var document in folder.Documents)
            {
                // Each document is cloned individually and added to the cloned folder, and its key
                // pair is stored for UI state and message remapping.
                IScriptDocument newDocument = document.Clone();
                ScriptProjectBuilder.AddItem(result, newDocument);

                // Remember the new file docKey for later.
                keyMapping.Add(document.Key, newDocument.Key);
            }

            return result;
        }

        // Only ScriptTokens changes can yield renamed tokens, found by comparing the old and new
        // lists. Null means this property produces no renames.
        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == ScriptTokensName)
                return ActivityTokenUtil.GetRenamedTokens(this, (IEnumerable<ScriptToken>)oldValue, (IEnumerable<ScriptToken>)newValue);
            return null;
        }

        // Orders tokens by Name using the culture-sensitive string.Compare.
        private static int CompareScriptItems(ScriptToken left, ScriptToken right)
        {
            return string.Compare(left.Name, right.Name);
        }

        // Builds the summary text for the Advanced property, based on how unhandled script
        // exceptions are reported.
        private class AdvancedScriptOptionsSummary : SummaryGenerationAttribute
        {
            public override string GetSummary(ActivitySummaryContext context)
            {
                if (context.Value is AdvancedScriptingOptions options)
                {
                    // When ReportScriptErrorsAsWarnings is unset, no summary is shown.
                    if (options.ReportScriptErrorsAsWarnings.HasValue)
                    {
                        // false reports exceptions as errors. true reports them as warnings and
                        // adds whether they are retryable, taken from CheckForRetryableErrors.
                        if (!options.ReportScriptErrorsAsWarnings.Value)
                        {
                            // Reporting as errors
                            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}: {1}", Summaries.UnhandledExceptions, CommonWorkflowStrings.Error);
                        }
                        else
                        {
                            // Reporting as warnings
                            string warningOption = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1})", CommonWorkflowStrings.Warnings, options.CheckForRetryableErrors ? Summaries.Retryable : Summaries.NotRetryable);
                            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}: {1}", Summaries.UnhandledExceptions, warningOption);
                        }
                    }
                }

                // Values of another type, or options with the flag unset, give an empty summary.
                return string.Empty;
            }
        }
    }
}
