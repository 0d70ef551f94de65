/*
 * Stores looked-up users and groups as rows of a workflow data table file and turns those rows
 * back into LookupTrustee objects. A listing works in one direction. CreateForWrite attaches a
 * table writer whose columns come from CreateColumns, and AddTrustee then appends one row per
 * user. CreateForRead or GetTrustee attach a table reader, and GetNextTrustee or GetTrustee map
 * each data row back through CreateTrustee. Rows are written by position but read by column name,
 * so the value order in AddTrustee must follow the column order in CreateColumns.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Obnevio.Workflow.Activities.LookupUser.Runtime
{
    /// <summary>
    /// Implements functionality for writing and reading local user/group information.
    /// </summary>
    public class TrusteeListing : ComponentModel.WorkflowFileData, IDisposable
    {
        /// <summary>
        /// CreateColumns defines these column names and CreateTrustee matches row values against
        /// them by name, so renaming one changes both the file layout and how rows are read back.
        /// </summary>
        public const string IdColumn = "Id";
        public const string DisplayNameColumn = "DisplayName";
        public const string AccountNameColumn = "AccountName";
        public const string EmailColumn = "Email";
        public const string IsGroupColumn = "IsGroup";
        public const string QualifiedNameColumn = "QualifiedName";
        public const string DefaultFolderColumn = "DefaultFolder";
        public const string WorkingFolderColumn = "WorkingFolder";

        /// <summary>
        /// The factories set one of these: writer for CreateForWrite, reader for CreateForRead and
        /// GetTrustee. Every method that uses them checks for null, so a call meant for the other
        /// direction does nothing or returns null or 0.
        /// </summary>
        private ComponentModel.Data.WorkflowDataTableWriter writer = null;
        private ComponentModel.Data.WorkflowDataTableReader reader = null;

        /// <summary>
        /// The constructor is private, so instances come only from the factories and GetTrustee,
        /// and every instance passes the same Secure and Compress flags to the base file data.
        /// </summary>
        private TrusteeListing(string filename)
            : base(filename, ComponentModel.WorkflowFileFlags.Secure | ComponentModel.WorkflowFileFlags.Compress)
        {
        }

        /// <summary>
        /// Gets the number of trustees.
        /// </summary>
        public int TrusteeCount
        {
            // Only rows written through this instance are counted, so a listing opened for
            // reading, or already disposed, reports 0 whatever the file holds.
            get
            {
                if (writer != null)
                {
                    return writer.RowCount;
                }
                return 0;
            }
        }

        /// <summary>
        /// Constructs a new TrusteeListing object for reading
        /// </summary>
        /// <param name="filename">File name to read</param>
        /// <returns>An instance of the TrusteeListing</returns>
        public static TrusteeListing CreateForRead(string filename)
        {
            TrusteeListing trusteeListing = new TrusteeListing(filename);
            trusteeListing.reader = new ComponentModel.Data.WorkflowDataTableReader(filename);
            return trusteeListing;
        }

        /// <summary>
        /// Constructs a new TrusteeListing object for writing
        /// </summary>
        /// <param name="filename">File name to create</param>
        /// <param name="attributes">Table attributes</param>
        /// <returns>An instance of the TrusteeListing</returns>
        public static TrusteeListing CreateForWrite(string filename, Dictionary<string, string> attributes, List<ComponentModel.DirectoryServices.WorkflowUserProperty> addlProperties)
        {
            // Create the directory if missing
            string folderPath = System.IO.Path.GetDirectoryName(filename);
            // The whole missing folder path is created before the writer opens the file, so the
            // listing can be written into a folder that does not exist yet.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            if (attributes == null)
            {
                attributes = new Dictionary<string, string>();
            }
            TrusteeListing trusteeListing = new TrusteeListing(filename);
            // Passing null as the culture gives display names in the current UI culture. The extra
            // properties come after the eight built-in columns in list order, and AddTrustee must
            // supply values in that same order.
            trusteeListing.writer = new Obnevio.Workflow.ComponentModel.Data.WorkflowDataTableWriter(filename, CreateColumns(addlProperties, null), attributes);
            return trusteeListing;
        }

        /// <summary>
        /// Creates a collection of data columns based on build-in properties and additional properties specified.
        /// </summary>
        /// <param name="properties">List of additional workflow properties.</param>
        /// <param name="cultureInfo">Culture information to use to retrieve display names.</param>
        /// <returns>Collection of WorkflowDataColumns</returns>
        public static ComponentModel.Data.WorkflowDataColumnCollection CreateColumns(List<ComponentModel.DirectoryServices.WorkflowUserProperty> properties, CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                cultureInfo = CultureInfo.CurrentUICulture;
            }

            // The order of Add calls is the row layout: eight built-in columns in a fixed
            // sequence, each with a localized display name and a token meta type, then one string
            // column per additional property.
            Obnevio.Workflow.ComponentModel.Data.WorkflowDataColumnCollection columns = new ComponentModel.Data.WorkflowDataColumnCollection();

            //build in Workflow properties
            columns.Add(TrusteeListing.IdColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_IdToken", cultureInfo), (TokenMetaTypes)0x810002L);
            columns.Add(TrusteeListing.DisplayNameColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_DisplayNameToken", cultureInfo), (TokenMetaTypes)0x820002L);
            columns.Add(TrusteeListing.AccountNameColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_AccountToken", cultureInfo), (TokenMetaTypes)0x830002L);
            columns.Add(TrusteeListing.EmailColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_EmailToken", cultureInfo), (TokenMetaTypes)0x900002L);
            // IsGroup is the only built-in column typed as bool. CreateTrustee unboxes it with a
            // bool cast, so the stored value has to be a non-null bool.
            columns.Add(TrusteeListing.IsGroupColumn, typeof(bool), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_IsGroupToken", cultureInfo), (TokenMetaTypes)0x200000000001L);
            columns.Add(TrusteeListing.QualifiedNameColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_QualifiedNameToken", cultureInfo), (TokenMetaTypes)0x200000830002L);
            columns.Add(TrusteeListing.DefaultFolderColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_DefaultFolderToken", cultureInfo), (TokenMetaTypes)0xA00002L);
            columns.Add(TrusteeListing.WorkingFolderColumn, typeof(string), Obnevio.Workflow.Resources.ResourceManager.GetString("WorkflowUser_WorkingFolderToken", cultureInfo), (TokenMetaTypes)0xA00002L);

            if (properties != null)
            {
                foreach (ComponentModel.DirectoryServices.WorkflowUserProperty prop in properties)
                {
                    // Extra properties get no token meta type and are keyed by prop.Name. A
                    // property named like a built-in column would be read back into that built-in
                    // field instead of going through SetProperty.
                    columns.Add(prop.Name, typeof(string), prop.Display);
                }
            }

            return columns;
        }

        /// <summary>
        /// Gets a lookup trustee from the file given the current iteration in a loop.
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <param name="currentIteration">The index of the item in the list.</param>
        /// <returns>The found user, null if one does not exist at the specified index.</returns>
        public static LookupTrustee GetTrustee(string fileName, int currentIteration)
        {
            // A temporary listing is opened and disposed on every call, so reading n entries this
            // way opens the file n times. A CreateForRead listing with GetNextTrustee walks the
            // file once instead.
            using (TrusteeListing trusteeListing = new TrusteeListing(fileName))
            {
                trusteeListing.reader = new Obnevio.Workflow.ComponentModel.Data.WorkflowDataTableReader(fileName);
                // The method returns null both when no row exists at that index and when the row
                // is not a data row.
                ComponentModel.Data.WorkflowDataRow row = trusteeListing.reader.GetNthRow(currentIteration);
                if (row != null && row.RowType == Workflow.ComponentModel.Data.WorkflowDataRowType.Data)
                {
                    return trusteeListing.CreateTrustee(row);
                }
                return null;
            }
        }

        /// <summary>
        /// Each field is set to null after it is disposed, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds a new user to the current listing.
        /// </summary>
        /// <param name="workflowUser">The user to add.</param>
        /// <param name="workingFolder">The working folder.</param>
        public void AddTrustee(ComponentModel.DirectoryServices.WorkflowUser workflowUser, string workingFolder)
        {
            // Values are added by position: the eight built-in values in CreateColumns order, then
            // the additional property values in the dictionary's enumeration order. That order
            // must line up with the property list given to CreateForWrite.
            List<object> trusteeAttributes = new List<object>();
            trusteeAttributes.Add(workflowUser.Id);
            trusteeAttributes.Add(workflowUser.DisplayName);
            trusteeAttributes.Add(workflowUser.AccountName);
            trusteeAttributes.Add(workflowUser.Email);
            trusteeAttributes.Add(workflowUser.IsGroup);
            trusteeAttributes.Add(workflowUser.QualifiedName);
            // The user's own WorkingFolder fills the DefaultFolder column and the workingFolder
            // argument fills the WorkingFolder column. CreateTrustee reads them back into
            // DefaultFolder and WorkingFolder respectively.
            trusteeAttributes.Add(workflowUser.WorkingFolder);
            trusteeAttributes.Add(workingFolder);
            foreach (KeyValuePair<ComponentModel.DirectoryServices.WorkflowUserProperty, string> otherAttrib in workflowUser.AddlProperties)
            {
                trusteeAttributes.Add(otherAttrib.Value);
            }
            if (writer != null)
            {
                writer.WriteRow(trusteeAttributes.ToArray());
            }
        }

        /// <summary>
        /// Gets the next user stored in the list.
        /// </summary>
        /// <returns>The next user, or null if the user cannot be found.</returns>
        public LookupTrustee GetNextTrustee()
        {
            if (reader != null)
            {
                // Each call moves the reader on by one row. A non-data row returns null just as
                // the end of the rows does, so a loop that stops on null also stops there.
                ComponentModel.Data.WorkflowDataRow workflowDataRow = reader.GetNextRow();
                if (workflowDataRow != null && workflowDataRow.RowType == Workflow.ComponentModel.Data.WorkflowDataRowType.Data)
                {
                    return this.CreateTrustee(workflowDataRow);
                }
            }
            return null;
        }

        private LookupTrustee CreateTrustee(Obnevio.Workflow.ComponentModel.Data.WorkflowDataRow dataRow)
        {
            LookupTrustee trustee = new LookupTrustee();

            // Each value is routed by its column name, so column order does not matter when
            // reading. Any name that is not a built-in column becomes a string property through
            // SetProperty. The casts throw if a stored value has a different type.
            foreach (KeyValuePair<string, object> attribute in dataRow)
            {
                if (attribute.Key == TrusteeListing.IdColumn)
                    trustee.Id = (string)attribute.Value;
                else if (attribute.Key == TrusteeListing.DisplayNameColumn)
                    trustee.DisplayName = (string)attribute.Value;
                else if (attribute.Key == TrusteeListing.AccountNameColumn)
                    trustee.AccountName = (string)attribute.Value;
                else if (attribute.Key == TrusteeListing.EmailColumn)
                    trustee.Email = (string)attribute.Value;
                else if (attribute.Key == TrusteeListing.QualifiedNameColumn)
                    trustee.QualifiedName = (string)attribute.Value;
                else if (attribute.Key == TrusteeListing.IsGroupColumn)
                    trustee.IsGroup = (bool)attribute.Value;
                else if (attribute.Key == TrusteeListing.DefaultFolderColumn)
                    trustee.DefaultFolder = (string)attribute.Value;
                else if (attribute.Key == TrusteeListing.WorkingFolderColumn)
                    trustee.WorkingFolder = (string)attribute.Value;
                else
                    trustee.SetProperty(attribute.Key, (string)attribute.Value);
            }

            return trustee;
        }
    }
}
