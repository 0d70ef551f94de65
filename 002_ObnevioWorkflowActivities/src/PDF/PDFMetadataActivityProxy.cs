using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.PDF
{
	[ProxyFor( typeof( PDFMetadataActivity ) )]
	[SRDisplayName("PDFMetadataActivityProxy_Name")]
	[SRDescription("PDFMetadataActivityProxy_Desc")]
	[CommonWorkflowCategory( "CategoryObnevio" )]
	[SRBitmap( "PDFMetadata" )]
	[RegistryDesignerVisible( typeof( PDFMetadataActivity ) )]
	[HelpTopic( "Resources/Activities/PDF Metadata" )]
    [CombinedPropertiesSummary(new string[] { "FilePath", "ItemsToWrite", "ItemsToRead" })]
	public class PDFMetadataActivityProxy : ActivityProxyBase, IAttachedPropertyActivity<WorkflowAttachmentFile>,
		IManageTokens, ITokenRenamedTarget, ITokenRenamedSource, ISupportBindingValidation
    {
        // The proxy keeps a single options object; FilePath and Items read and write its members
        // directly, so replacing Options also replaces both.
        private PDFMetadataOptions options = new PDFMetadataOptions();

        /// <summary>
        /// Name of W:{PDFMetadataActivityProxy.Options} member
        /// </summary>
        public const string OptionsProperty = "Options";

        /// <summary>
        /// Name of W:{PDFMetadataActivityProxy.FilePath} member
        /// </summary>
        public const string FilePathProperty = "FilePath";

		/// <summary>
		/// Name of W:{PDFMetadataActivityProxy.Items} member
		/// </summary>
		public const string ItemsProperty = "Items";

		/// <summary>
		/// Name of W:Obnevio.Workflow.Activities.PDF.PDFMetadataActivityProxy.AttachmentID property.
		/// </summary>
		public const string AttachmentIdPropertyName = "AttachmentId";


		/// <summary>
		/// Workflow server file.
		/// </summary>
		[BindingTarget( true )]
		[SortableAttribute( 10 )]
		[EditControl( typeof( ServerFilePathBrowserEditControl ) )]
		[WorkflowFileSummary("PDFMetadata_Filepath_Summary")]
		[SRDisplayName( "PDFMetadata_Filepath_Name" )]
		public virtual WorkflowFileData FilePath
		{
			get { return options.File; }
			set 
            {
                // Reference inequality guards against raising change events and summary refreshes
                // when the same value is assigned again.
                if( options.File != value )
                {
                    WorkflowFileData oldValue = FilePath;

                    options.File = value;

                    OnPropertyChanged( FilePathProperty, oldValue, value );

                    // The root summary is refreshed because the file path is listed in the
                    // combined properties summary.
                    RefreshRootSummary();
                }
            }
		}

		/// <summary>
		/// Get or set the fields that are being written to or read from the PDF file.
		/// </summary>
		[SortableAttribute( 20 )]
		[EditControl( typeof( PDFMetadataItemEditControl ), false )]
		[SRDisplayName("PDFMetadataActivity_Items")]
		public List<PDFMetadataItem> Items
		{
			get { return options.Items; }
			set
			{
				if ( options.Items != value )
				{
					var old = options.Items;
					options.Items = value;
					OnPropertyChanged( ItemsProperty, old, value );
				}
			}
		}

		/// <summary>
		/// Get the resulting PDF file (<see cref="WorkflowFileData">WorkflowFileData</see>).
		/// </summary>
		[BindingSource( true )]
		[Browsable( false )]
		[SRPropertyToken( "PDFMetadataActivity_ResultFile", IsParentToken = false, MetaTypes = TokenMetaTypes.FileData )]
		[SRDisplayName("PDFMetadataActivity_ResultFile")]
		public virtual WorkflowFileData ResultFile
		{
			// The result file is only a binding source for later activities at design time; its
			// real value exists only on the runtime activity.
			get { return null; }
		}

		/// <summary>
		/// Collection of fields to write to the PDF file
		/// </summary>
		[Browsable( false )]
		[SRListSummary( "WriteMetadataItems", UseBullets = true )]
		public List<PDFMetadataItem> ItemsToWrite
		{
			get
			{
				List<PDFMetadataItem> list = new List<PDFMetadataItem>();
				// Items not marked for reading are the ones written; ItemsToRead below selects the
				// complement, so every item falls in exactly one list.
				foreach ( PDFMetadataItem f in options.Items )
					if ( !f.IsReadMetadata )
					{
						list.Add( f );
					}
				return list;
			}
		}

		/// <summary>
		/// Collection of fields to read from the PDF file
		/// </summary>
		[Browsable( false )]
		[SRListSummary( "ReadMetadataItems", UseBullets = true )]
		public List<PDFMetadataItem> ItemsToRead
		{
			get
			{
				List<PDFMetadataItem> list = new List<PDFMetadataItem>();
				foreach ( PDFMetadataItem f in options.Items )
					if ( f.IsReadMetadata )
					{
						list.Add( f );
					}
				return list;
			}
		}



		/// <summary>
		/// Get or set the attachment Id for this activity. If the file path does not
		/// refer to an attachment, reading returns the empty string and writing is ignored.
		/// </summary>
		string IAttachedPropertyActivity<WorkflowAttachmentFile>.AttachedPropertyId
		{
			get
			{
				// Only attachment-backed paths expose an id; for other paths the id reads as empty
				// and assigning one does nothing.
				if ( FilePath.HasFlag( WorkflowFileFlags.AttachmentName ) )
				{
					return FilePath.WorkflowPath;
				}

				return String.Empty;
			}
			set
			{
				if ( FilePath.HasFlag( WorkflowFileFlags.AttachmentName ) )
				{
					// The path is cloned and reassigned through the FilePath setter so the change
					// is seen as a new value and raises the property change.
					var path = FilePath.Clone();
					path.WorkflowPath = value;
					FilePath = path;
				}
			}
		}

		/// <summary>
		/// Gets the attachment referenced by AttachmentId.  If there is no such
		/// attachment, returns null.
		/// </summary>
		[Browsable( false )]
		public virtual WorkflowAttachmentFile Attachment
		{
			get
			{
				if ( !FilePath.Flags.HasFlag( WorkflowFileFlags.AttachmentName ) )
				{
					return null;
				}

				if ( String.IsNullOrEmpty( options.File.WorkflowPath ) )
				{
					return null;
				}

				var container = this.RootActivity as IAttachedPropertyContainer;
				if ( container != null )
				{
					// Lookup goes through the root activity's attachments; without an attachment
					// container or collection there is no attachment.
					var attachments = AttachedPropertyUtils.GetAttachments( container, false );
					if ( attachments != null )
					{
						return attachments.GetProperty( options.File.WorkflowPath );
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Collection of fields to write to or read from the PDF file
		/// </summary>
		[Browsable( false )]
		public PDFMetadataOptions Options
		{
			get
			{
				return options;
			}
            set
            {
                if( options != value )
                {
                    PDFMetadataOptions oldValue = options;

                    options = value;

                    OnPropertyChanged( OptionsProperty, oldValue, value );
                }
            }
		}

		/// <summary>
		/// Override from ActivityProxyBase workflow designer use.
		/// </summary>
		/// <param name="name">Name of the property desired</param>
		/// <returns>Object requested to be returned</returns>
        public override object GetProperty(string name)
        {
            if (name == OptionsProperty)
			{
				return Options;
			}

			if ( name == FilePathProperty )
			{
				return FilePath;
			}

			if (name == ItemsProperty)
			{
				return Items;
			}

			if (name == "ItemsToWrite")
			{
				return ItemsToWrite;
			}

			if (name == "ItemsToRead")
			{
				return ItemsToRead;
			}

			return base.GetProperty(name);
		}

		/// <summary>
		/// Override from ActivityProxyBase workflow designer use.
		/// </summary>
		/// <param name="propertyName">Name of the property to set</param>
        /// <param name="value">New value for the property</param>
        /// <returns>True if successful.</returns>
		public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsProperty)
            {
				Options = (PDFMetadataOptions)value;
                return true;
            }

            if ( propertyName == FilePathProperty )
            {
                FilePath = (WorkflowFileData)value;
                return true;
            }

            if ( propertyName == ItemsProperty )
			{
				Items = ( List<PDFMetadataItem> )value;
				return true;
			}

			return base.SetProperty(propertyName, value);
		}

        /// <summary>
        /// Overridden to properly display property summary in designer
        /// </summary>
        /// <returns>List of Proxy properties to display.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            var list = new List<string>(base.GetPropertyNames());
            list.Add( FilePathProperty );
			// Options is deliberately left out of the listed names; it is published to the
			// designer separately in Publish.
			list.Add( ItemsProperty );			
            return list.AsReadOnly();
        }
		/// <summary>
		/// sends the message to the workflow designer
		/// </summary>
		/// <param name="publisher">Workflow designer interface</param>
		public override void Publish(IWorkflowProxyPublisher publisher)
		{
			base.Publish(publisher);
            publisher.AssignToProperty(this, OptionsProperty, Options);
        }

		/// <summary>
		///get bindings
		/// </summary>
		/// <param name="property">proerty to get bindings for</param>
		/// <returns>ActivityBindingProxy[]</returns>
		public ActivityBindingProxy[] GetBindings( string property )
		{
			if ( property == FilePathProperty )
			{
				ActivityBindingProxy bindingProxy = base.GetBinding( property );
				return new ActivityBindingProxy[] {
					bindingProxy };
			}		
			
			return null;
		}

		/// <summary>
		///get binding types
		/// </summary>
		/// <param name="property">proerty to get bindings types for</param>
		/// <returns>ActivityBindingProxy[]</returns>
		public Type[] GetBindingTypes( string property )
		{
			if ( property == FilePathProperty )
			{
				return new Type[] { typeof( WorkflowFileData ) };
			}	
			
			return null;
		}

		/// <summary>
		/// Gets an array of the properties that have bindings which should be validated.
		/// </summary>
		/// <returns>The properties with bindings to validate.</returns>
		public string[] GetPropertiesWithBindingsToValidate()
		{
			return new List<string>
			{
				FilePathProperty
			}.ToArray();
		}

		/// <summary>
		/// Returns the type of the value for the specified binding.
		/// <para>
		/// Default impl returns System.String. Provide overrides as needed.</para>
		/// </summary>
		/// <param name="publisher">The publisher.</param>
		/// <param name="property">The property.</param>
		/// <param name="binding">The binding.</param>
		/// <returns>Type of the value for the specified binding.</returns>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
			// This pairs with OnPublishBinding, which publishes the FilePath binding under the
			// name "WorkflowFileData" so it resolves to the file type here.
			if ( property == "WorkflowFileData" )
			{
				return typeof( WorkflowFileData );
			}

			return base.GetBindingPropertyType( publisher, property, binding );
        }

		/// <summary>
		/// Publishes the binding to the designer environment.
		/// </summary>
		/// <param name="publisher">The publisher for the workflow designer environment.</param>
		/// <param name="property">The property to publish.</param>
		/// <param name="binding">The binding for the property.</param>
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
			if ( property == FilePathProperty )
			{
				property = "WorkflowFileData";
			}

			base.OnPublishBinding( publisher, property, binding );
        }

		/// <summary>
		/// Reads designer information from the xml
		/// </summary>
		/// <param name="reader">XmlReader</param>
		protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Options are read after the base properties, matching the order WriteProperties uses,
            // so the XML reads back in the same sequence.
            options.ReadXml(reader, null, null);
        }

		/// <summary>
		/// Writes designer information to the xml
		/// </summary>
		/// <param name="writer">XmlWriter</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

		/// <summary>
		/// Semantically Validates the properties conatined within the activity.
		/// </summary>
		/// <param name="propertyName">Name of property to validate. If this is NULL or EMPTY validation - all properties should be validated.</param>
		/// <param name="collection">Collection where to add validation errors.</param>
		protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
		{
			base.ValidateProperty(propertyName, collection);

			if ( propertyName == FilePathProperty )
			{
				if ( !this.IsBound( FilePathProperty ) )
				{
					var attachment = this.Attachment;
					if ( String.IsNullOrEmpty( options.File.WorkflowPath ) && ( attachment == null ) )
					{
						// An unbound file path needs either a path or a resolvable attachment;
						// otherwise the document is reported as not set.
						collection.AddError( ActivityWarnings.Validation_DocumentNotSet, 1 );
					}
					// An attachment with a non-positive id is reported as an error naming the
					// attachment.
					if ( attachment != null && attachment.Id <= 0 )
					{
						collection.AddError( WER.FormatErrorMessage( WFErr.AttachmentNotFound, attachment.Name ) );
					}
				}
				else // data is bound
				{
					if ( this.GetBinding( FilePathProperty ) == null )
					{
						collection.AddError( ActivityWarnings.Validation_DocumentNotSet, 1 );
					}
					else
					{
						var errors = ActivityBindingUtil.ValidateBindings( this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.File );
						collection.AddErrors( errors );
					}
				}
			}

			if ( propertyName == ItemsProperty )
			{
				if ( Items == null || Items.Count == 0 )
				{
					collection.AddError( ActivityWarnings.MetadataActivity_NoItems );
					// With no items there is nothing further to check, so validation of the items
					// stops here.
					return;
				}
				else
				{
					var activityVars = ActivityTokenUtil.GetExistingTokens( this );
					var tokens = new List<string>();
					// Known tokens start as the activity's existing tokens; each item's name is
					// added after its check, so a later item repeating an earlier name is warned
					// as not unique.
					if ( activityVars != null )
					{
						foreach ( var item in activityVars )
						{
							tokens.Add( item.FullName );
						}
					}

					foreach ( PDFMetadataItem item in Items )
					{
						if ( item != null )
						{
							var value = item.TokenValue;
							var tokenParserMatches = TokenParser.RetrieveTokens( value );
							foreach ( var tokenParserMatch in tokenParserMatches )
							{
								// Token references in each value are matched without regard to
								// case, and unknown ones give a warning, not an error.
								if ( !tokens.Contains( tokenParserMatch.TokenName, StringComparison.CurrentCultureIgnoreCase ) )
								{
									collection.AddWarning( ActivityWarnings.Validation_TokenCantBeResolved, tokenParserMatch.TokenName, item.Title );
								}
							}

							string error;
							if ( !ActivityTokenUtil.IsTokenUnique( String.Empty, item.TokenName, tokens, out error ) )
							{
								collection.AddWarning( error );
							}
							tokens.Add( item.TokenName );
						}
					}
				}
			}
		}

		/// <summary>
		/// Overridden to rename validation error for the Attachment property to
		/// attachment id.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		protected override string RemapValidationPropertyName(string propertyName)
		{
			if (propertyName == AttachmentIdPropertyName)
			{
				return FilePathProperty;
			}

			return base.RemapValidationPropertyName(propertyName);
		}

        /// <summary>
        /// A property has changed. Refreshes the file path when its binding changes.
        /// </summary>
        /// <param name="property">Changed property</param>
        /// <param name="oldValue">Old Value</param>
        /// <param name="newValue">new value</param>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
			// A binding change on the file path arrives as a property name prefixed with
			// "BindingChanged: "; the file path is refreshed so the designer shows the new
			// binding.
			if ( property == "BindingChanged: " + FilePathProperty )
			{
				this.NotifyPropertyRefresh( FilePathProperty, false, true, false );
			}

			base.OnPropertyChanged(property, oldValue, newValue);
        }

		/// <summary>
		/// used when token renamed
		/// </summary>
		/// <param name="propertyName">name of property renamed</param>
		/// <param name="oldValue">old value</param>
		/// <param name="newValue">new value</param>
		/// <returns>array of renamedtokens</returns>
		public IEnumerable<RenamedToken> GetRenamedTokens( string propertyName, object oldValue, object newValue )
		{
			if ( propertyName == ItemsProperty )
			{
                return ActivityTokenUtil.GetRenamedTokens( this, ( List<PDFMetadataItem> )oldValue, ( List<PDFMetadataItem> )newValue );
			}			

			return null;
		}

		/// <summary>
		/// Occurs when token is renamed
		/// </summary>
		/// <param name="oldName">old name/path of token</param>
		/// <param name="newName">new name of token</param>
		/// <param name="source">renamed source</param>
		/// <param name="part">the part renamed</param>
		/// <param name="data">for activity use</param>
		public void OnTokenRenamed( string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data )
		{
			string newValue;
			bool valueChanged = false;
			List< PDFMetadataItem > collectionList = new List<PDFMetadataItem>();
			foreach ( PDFMetadataItem item in options.Items )
			{
				// Both the token name and the value of each item are updated, since either can
				// contain the renamed token.
				if ( ActivityTokenUtil.UpdateNameOfTokens( item.TokenName, oldName, newName, part, data, out newValue, null ) )
				{
					item.TokenName = newValue;
					valueChanged = true;
				}
				if ( ActivityTokenUtil.UpdateNameOfTokens( item.TokenValue, oldName, newName, part, data, out newValue, null ) )
				{
					item.TokenValue = newValue;
					valueChanged = true;
				}
				collectionList.Add( item );
			}

			if ( valueChanged )
			{
				// The items list is replaced with a new list of the same items only when something
				// changed, so the designer refreshes the items and the summary once.
				this.options.Items = collectionList;
				NotifyPropertyRefresh( ItemsProperty, true, false, true );
				this.Description.RefreshSummary();
			}
		}

		/// <summary>
		/// Returns the token names this proxy object manages: one for each item
		/// read from the PDF file.
		/// </summary>
		/// <param name="culture">culture info</param>
		/// <returns>token names</returns>
		public IEnumerable< Token > GetManagedTokens( System.Globalization.CultureInfo culture )
		{
			List<Token> list = new List<Token>();
			foreach ( PDFMetadataItem item in options.Items )
			{
				if ( item.IsReadMetadata )
				{
					// Only read items produce tokens, typed as string and owned by this activity's
					// safe name.
					list.Add( new Token( SafeName, item.TokenName, typeof( string ), null, false, item.TokenType ) );
				}
			}
			return list;
		}
    }
}
