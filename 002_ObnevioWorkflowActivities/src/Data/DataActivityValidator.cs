/*
 * Validates a data activity proxy. It runs the base token checks, passes the data source name to
 * SetAction, and looks up the source through the validation cache. When the lookup yields a data
 * source, it tests the connection. Last, it checks each criterion value and each custom query
 * parameter value for tokens, and it accepts DB.NULL as a valid token.
 */
namespace Obnevio.Workflow.Activities.Data
{
  using System; using System.Workflow.ComponentModel; using System.Workflow.ComponentModel.Compiler; using System.Workflow.ComponentModel.Serialization; using System.Workflow.ComponentModel.Design; using System.Drawing; using System.Drawing.Design; using System.Workflow.Runtime; using System.Workflow.Runtime.Hosting; using Obnevio.Workflow.ComponentModel; using Obnevio.Workflow; using Obnevio.Workflow.ComponentModel.IO; using Obnevio.Workflow.ComponentModel.Data; using System.Drawing.Drawing2D; using Obnevio.Workflow.ComponentModel.AttachedProperties; using Obnevio.Project; using Obnevio.Workflow.Activities.Data.Runtime; using System.Xml; using System.Xml.XPath; using System.Runtime.Serialization; using System.IO; using Obnevio.Serialization; using Obnevio.Project.Data; using System.Xml.Serialization; using Obnevio.Workflow.Objects;
  public class DataActivityValidator : TokenValidatorBase
  {
    public override void Validate(ValidationContext context)
    {
      base.Validate(context);

      DataActivityProxy activityProxy = context.Proxy as DataActivityProxy;
      if (activityProxy == null)
      {
        // Proxies that are not DataActivityProxy get only the base validation.
        return;
      }

      WorkflowDataSource dataSourceInfo = activityProxy.DataSourceInfo;
      this.SetAction(context.Form, MetadataType.WorkflowDataSource, dataSourceInfo.Name);

      // The lookup yields either a MetadataValidationError or a DataSource; any other result adds
      // no error here.
      object dataSourceObject = ValidationCacheHelper.GetDataSource(dataSourceInfo.Name, dataSourceInfo.Id, context.Proxy, context.Cache);
      if (dataSourceObject is MetadataValidationError)
      {
        AddError((MetadataValidationError)dataSourceObject, context);
      }
      else if (dataSourceObject is Objects.DataSource)
      {
        Objects.DataSource dataSource = (Objects.DataSource)dataSourceObject;
        // The connection is tested only when the lookup produced a DataSource, so a lookup error
        // is reported once and no connection test follows it.
        MetadataValidationError dataSourceError = ValidationCacheHelper.TestConnection(dataSource, context.Proxy, context.Cache);
        if (dataSourceError != null)
        {
          AddError(dataSourceError, context);
        }
      }

      if (activityProxy.Criteria != null)
      {
        // Look thru the list of criteria and validate any previous activity tokens
        string displayName = null;
        // The display name labels token errors for the kind of activity; for any proxy type not
        // listed it stays null.
        if (context.Proxy is UpdateDataActivityProxy)
        {
          displayName = Resources.UpdateDataActivity_Criteria_Name;
        }
        else if (context.Proxy is InsertDataActivityProxy)
        {
          displayName = Resources.InsertDataActivity_Criteria_Name;
        }
        else if (context.Proxy is LookupActivityProxy)
        {
          displayName = Resources.Criteria_Name;
        }
        else if (context.Proxy is CustomQueryActivityProxy)
        {
          displayName = Resources.CustomQueryActivity_Criteria_Name;
        }

        foreach (Criterion item in activityProxy.Criteria)
        {
          this.ValidateTokenString(context, item.Value, displayName, IsTokenValid);
        }

        // Only parameter values are checked; parameter names are not passed to the token check.
        foreach (InputParameter paramter in activityProxy.Criteria.CustomCriteriaParameters)
        {
          this.ValidateTokenString(context, paramter.Value, displayName, IsTokenValid);
        }
      }
    }

    public override bool RequiresProfile()
    {
      return false;
    }

    /// <summary>
    /// This is the callback given to ValidateTokenString. It accepts only "DB.NULL", compared
    /// case-insensitively, so "db.null" passes. DataActivity resolves the same token to a null
    /// value at run time.
    /// </summary>
    protected bool IsTokenValid(string item1, ValidationContext context)
    {
      // DB.NULL is a valid token
      return string.Equals(item1, "DB.NULL", StringComparison.OrdinalIgnoreCase);
    }
  }
}
