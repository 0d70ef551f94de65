using System;
using System.Xml;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Tracking.UI;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Tracking
{
  /// <summary>
  /// Activity that tracks the values of tokens.
  /// </summary>
  public class TrackTokenActivity : ActivityBase
  {
    #region Properties & Fields

    /// <summary> The property name for Options</summary>
    internal const string OptionsPropertyName = "Options";

    /// <summary>
    /// The dependency property for <see cref="Options"/>
    /// </summary>
    public static DependencyProperty OptionsProperty;

    /// <summary>
    /// The dependency property for the runtime data.
    /// </summary>
    public static DependencyProperty RuntimeDataProperty;

    static TrackTokenActivity()
    {
      OptionsProperty = DependencyProperty.Register( OptionsPropertyName, typeof( TrackTokenOptions ),
          typeof( TrackTokenActivity ), new PropertyMetadata( DependencyPropertyOptions.Metadata ) );
    }

    /// <summary>
    /// Gets or sets the options.
    /// </summary>
    public TrackTokenOptions Options
    {
      get { return (TrackTokenOptions)GetValue( OptionsProperty ); }
      set { SetValue( OptionsProperty, value ); }
    }

    #endregion

    #region Activity Overrides

    /// <summary>
    /// This method tracks the tokens defined in the Options.
    /// </summary>
    /// <param name="executionContext">Execution context.</param>
    /// <returns></returns>
    protected sealed override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      ITokenService tokenService = ActivityUtils.GetTokenService( executionContext );
      TrackTokenOptions options = Options;

      // Tracking failures are recorded as errors instead of faulting the workflow; the activity
      // always closes.
      try
      {
        if( tokenService != null )
        {
          // Tracking assumes the service is a WorkflowTokenManager; any other service type makes
          // the calls below throw, which the outer handler records.
          WorkflowTokenManager tokenManager = tokenService as WorkflowTokenManager;

          //track token manager
          if( options.TrackTokenManager )
            tokenManager.TrackTokenManager( executionContext );

          //track tokens in the list
          foreach( String token in options.Tokens )
          {
            // Each token is tracked separately so one failing token becomes a warning and the rest
            // are still tracked.
            try
            {
              string trackTokenName = token;
              List<TokenParserMatch> allMatches = TokenParser.RetrieveTokens( token );
              // A single token is tracked under its own name, the same naming rule the summary
              // uses.
              if( allMatches.Count == 1 )
                trackTokenName = allMatches[0].TokenName;

              tokenManager.TrackTokenValue( executionContext, trackTokenName, token, true );
            }
            catch( Exception tokenNotFoundException )
            {
              TrackWarning( tokenNotFoundException );
            }
          }
        }
      }
      catch( Exception errorWhileTracking )
      {
        TrackError( errorWhileTracking );
      }

      return ActivityExecutionStatus.Closed;
    }
    #endregion
  }
  #region TrackTokenActivityProxy

  /// <summary>  
  /// A proxy for <see cref="TrackTokenActivity"/>  
  /// </summary>
  [ProxyFor( typeof( TrackTokenActivity ) )]
  [SRDisplayName( "TrackDataActivity_Name" )]
  [SRDescription( "TrackDataActivity_Desc" )]
  [CommonWorkflowCategory( "CategoryWorkflow" )]
  [SRBitmap( "trackData" )]
  [DesignerVisible( true )]
  [DefaultProperty( TrackTokenActivityProxy.OptionsPropertyName )]
  [HelpTopic( "Track Tokens" )]
  [CombinedPropertiesSummary( TrackTokenActivityProxy.OptionsPropertyName )]
  public class TrackTokenActivityProxy : ActivityProxyEx, ITokenRenamedTarget
  {
    #region Public properties & Fields

    private const string OptionsPropertyName = "Options";

    private TrackTokenOptions options = new TrackTokenOptions();

    /// <summary>
    /// Gets or sets the tracking options.
    /// </summary>
    [SRDisplayName( "TrackDataActivity_Options_Name" )]
    [Sortable( 11 )]
    [EditControl( typeof( TrackTokenEditControlEx ), false ), TrackTokenOptionsSummary]
    public TrackTokenOptions Options
    {
      get { return options; }
      set
      {
        // Reference comparison: assigning the same instance again raises no change notification.
        if( options != value )
        {
          TrackTokenOptions oldValue = options;
          options = value;
          this.OnPropertyChanged( OptionsPropertyName, oldValue, value );
        }
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    ///   Gets the value of the specified property.
    /// </summary>
    /// <param name="propertyName">
    ///   The <see cref="string" /> name of the property to return. 
    /// </param>
    /// <returns> The <see cref="object" /> value of the property with the specified name.   </returns>
    /// <seealso cref="SetProperty"/>
    public override object GetProperty( string propertyName )
    {
      if( propertyName == OptionsPropertyName )
      {
        return Options;
      }
      else
        return base.GetProperty( propertyName );
    }

    /// <summary>
    ///   Sets the value of the specified property.
    /// </summary>
    /// <param name="propertyName"> 
    ///   The <see cref="string" /> name of the property to which the given value is set.  
    /// </param>
    /// <param name="value">         
    ///   The <see cref="object" /> value the given property is set to.   
    /// </param>
    /// <seealso cref="GetProperty"/>
    public override bool SetProperty( string propertyName, object value )
    {
      if( propertyName == OptionsPropertyName )
      {
        Options = (TrackTokenOptions)value;
        return true;
      }
      else
        return base.SetProperty( propertyName, value );
    }

    /// <summary>
    /// Retrieve the readwrite property names of this proxy.
    /// </summary>
    /// <returns>Returns the read/write property names.</returns>
    public override ReadOnlyCollection<string> GetPropertyNames()
    {
      var ret = new List<string>( base.GetPropertyNames() );

      ret.Add( OptionsPropertyName );

      return ret.AsReadOnly();
    }

    /// <inheritdoc cref="IActivityProxyEx.Publish"/>
    public override void Publish( IWorkflowProxyPublisher publisher )
    {
      base.Publish( publisher );

      // only persist values specified by the user    
      var optionsToPersist = options;
      // With the token manager tracked, only that flag is published and the token list is dropped.
      if( options.TrackTokenManager )
      {
        // A new object is built so the designer's own options keep their token list.
        optionsToPersist = new TrackTokenOptions();
        optionsToPersist.TrackTokenManager = true;
      }

      publisher.AssignToProperty( this, OptionsPropertyName, optionsToPersist );
    }

    /// <inheritdoc cref="ActivityProxyEx.Initialize(Obnevio.Workflow.ComponentModel.IWorkflow)"/>
    public override void Initialize( IWorkflow workflow )
    {
      base.Initialize( workflow );

      if( workflow.RootActivity != null )
      {
        IProxyTokenService tokenService = ( (IActivityProxyEx)workflow.RootActivity ).GetTokenService();
        if( tokenService != null )
          tokenService.TokensChanged += new EventHandler( this.TokenService_TokensChanged );
      }
    }

    /// <inheritdoc cref="ActivityProxyEx.Uninitialize(Obnevio.Workflow.ComponentModel.IWorkflow)"/>
    public override void Uninitialize( IWorkflow workflow )
    {
      base.Uninitialize( workflow );

      if( workflow.RootActivity != null )
      {
        IProxyTokenService tokenService = ( (IActivityProxyEx)workflow.RootActivity ).GetTokenService();
        if( tokenService != null )
          tokenService.TokensChanged -= new EventHandler( this.TokenService_TokensChanged );
      }
    }

    /// <inheritdoc cref="ITokenRenamedTarget.OnTokenRenamed"/>
    void ITokenRenamedTarget.OnTokenRenamed( string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, Object data )
    {
      bool hasChanged = false;
      List<string> newTokens = new List<string>();

      foreach( string token in options.Tokens )
      {
        string tmpToken;
        bool change = false;

        // Every token is rewritten in order, keeping the list's positions and unchanged entries as
        // they were.
        change |= ActivityTokenUtil.UpdateNameOfTokens( token, oldName, newName, part, data, out tmpToken, null );

        if( change )
        {
          newTokens.Add( tmpToken );
          hasChanged = true;
        }
        else
          newTokens.Add( token );
      }

      // Set the options back on the activity.
      if( hasChanged )
      {
        // The list is replaced on the existing options object, so the Options setter and its
        // change event are not used.
        options.Tokens = newTokens;
        NotifyPropertyRefresh( OptionsPropertyName, false, false, true );
        Description.RefreshSummary();
      }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Read additional proxy properties
    /// </summary>
    /// <param name="reader">The serialized XML.</param>
    protected override void ReadProperties( XmlReader reader )
    {
      base.ReadProperties( reader );

      // Assumes the reader is on the options element; TrackTokenOptions.ReadXml throws otherwise.
      options.ReadXml( reader, null, null );
    }

    /// <summary>
    /// Write additional proxy properties
    /// </summary>
    /// <param name="writer">Serialized XML.</param>
    protected override void WriteProperties( XmlWriter writer )
    {
      base.WriteProperties( writer );

      options.WriteXml( writer, null );
    }

    /// <inheritdoc cref="ActivityProxyEx.ValidateProperty"/> 
    protected override void ValidateProperty( string propertyName, IValidationErrorCollection collection )
    {
      base.ValidateProperty( propertyName, collection );

      // validate that there is at least one token in the list
      if( propertyName == OptionsPropertyName )
      {
        // A null list is always an error; an empty list is an error only when the token manager is
        // not tracked.
        if( Options.Tokens == null || ( !Options.TrackTokenManager && Options.Tokens.Count == 0 ) )
        {
          collection.AddError( ActivityWarnings.TrackDataActivity_NoTrack );
          return;
        }

        // validate that all the tokens in the list are valid.
        if( !Options.TrackTokenManager )
        {
          var localTokenNames = new List<string>();

          // Get the tokens... but only if there is a root activity
          ICompositeActivityProxyEx rootActivity = this.RootActivity;
          // Without a root activity the known-name list stays empty, so every token in the list
          // gets a warning.
          if( rootActivity != null )
          {
            IProxyTokenService tokenService = GetTokenService();
            var tokensFound = tokenService.RetrieveTokenDataFromContextActivity( this ).GetAllTokens();
            foreach( var token in tokensFound )
            {
              localTokenNames.Add( token.FullName );
            }
          }

          foreach( string potentalMacro in options.Tokens )
          {
            List<TokenParserMatch> tokenMatches = TokenParser.RetrieveTokens( potentalMacro );
            foreach( TokenParserMatch tokenMatch in tokenMatches )
            {
              // Names are compared ignoring case under the current culture.
              if( !localTokenNames.Contains( tokenMatch.TokenName, StringComparison.CurrentCultureIgnoreCase ) )
              {
                // Unknown tokens give warnings, not errors, so the workflow can still be
                // published.
                collection.AddWarning( ActivityWarnings.Validation_TokenDoesntExist, tokenMatch.TokenName );
              }
            }
          }
        }
      }
    }    
    #endregion

    #region private functions

    private void TokenService_TokensChanged( object sender, EventArgs e )
    {
      // Revalidate the options.
      RefreshPropertyValidationErrors( OptionsPropertyName );
    }

    #endregion
  }

  #endregion

  #region TrackTokenOptions

  /// <summary>
  /// Options for the TrackTokenActivity.
  /// </summary>
  [Serializable]
  [PrimitiveSerializable]
  [MemberwiseSerializable]
  [TrackTokenOptionsSummary]
  public class TrackTokenOptions : ILfSerializable, ICloneable
  {
    #region Properties & Fields

    /// <summary> The xml element name corresponding to an instance of this object</summary>
    public const string XmlElementName = "Options";
    /// <summary> The xml element attribute name corresponding to TrackTokenManager</summary>
    public const string XmlAttributeTrackTokenManager = "TrackTokenManager";
    /// <summary> The XMl element name corresponding to the list of tokens to track</summary>
    public const string XmlElementTokens = "Tokens";
    /// <summary> The XMl element name corresponding to one token to track</summary>
    public const string XmlElementToken = "Token";

    /// <summary>
    /// New options track the token manager by default.
    /// </summary>
    private bool trackTokenManager = true;
    private List<String> tokens = new List<string>();

    /// <summary>
    /// Gets or sets whether to track the values of the token manager.
    /// </summary>
    public bool TrackTokenManager
    {
      get { return trackTokenManager; }
      set { trackTokenManager = value; }
    }

    /// <summary>
    /// Gets or sets a List of Tokens to track in Audit Trail.
    /// </summary>
    public List<string> Tokens
    {
      get { return tokens; }
      set { tokens = value; }
    }

    #endregion

    #region public methods

    /// <inheritdoc cref="Obnevio.Serialization.ILfSerializable.ReadXml"/>
    public void ReadXml( XmlReader reader, Version version, IServiceProvider provider )
    {
      if( reader.IsStartElement( XmlElementName ) )
      {
        // The flag is read before ReadStartElement because attributes are only readable while on
        // the start tag.
        trackTokenManager = XmlUtility.GetAttributeAsBoolean( reader, XmlAttributeTrackTokenManager );

        reader.ReadStartElement( XmlElementName );
        {
          // An empty Tokens element has no end tag, so the loop and closing read are skipped for
          // it.
          bool skipRead = reader.IsEmptyElement;
          reader.Read();
          if( !skipRead )
          {
            // Read the tokens from the list and add them to the tokens list.
            while( reader.Name == XmlElementToken )
            {
              // Tokens are appended to the current list, so reading into options that already hold
              // tokens keeps them.
              tokens.Add( reader.ReadElementContentAsString() );
            }
            XmlUtility.ReadEmptyElement( reader );
          }
        }
        reader.ReadEndElement();
      }
      else
        XmlUtility.ThrowUnexpectedElementError( reader, XmlElementName );

    }

    /// <inheritdoc cref="Obnevio.Serialization.ILfSerializable.WriteXml"/>
    public void WriteXml( XmlWriter writer, IServiceProvider provider )
    {
      writer.WriteStartElement( XmlElementName );
      {
        // The flag is written as an attribute on Options, where ReadXml expects it.
        XmlUtility.WriteAttributeString( writer, XmlAttributeTrackTokenManager, TrackTokenManager );
        {
          // Write the tokens to the list.
          writer.WriteStartElement( XmlElementTokens );
          {
            foreach( String str in Tokens )
            {
              writer.WriteElementString( XmlElementToken, str );
            }
          }
          writer.WriteEndElement();
        }
      }
      writer.WriteEndElement();
    }

    #endregion

    #region Clone Methods

    /// <summary>
    /// Use clone instead of ICloneable
    /// </summary>
    /// <returns></returns>
    public TrackTokenOptions Clone()
    {
      TrackTokenOptions result = (TrackTokenOptions)MemberwiseClone();

      // The token list is copied so edits to the clone's tokens do not change the original.
      result.tokens = new List<string>( tokens );

      return result;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
    #endregion
  }

  #endregion

}
