using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    /* Class to handle writing rows of a collection (table) field to a data file */
    public class FormCollectionDataFileWriter
    {
        /*
         * ctor arguments:
         *      directory
         *          where data file should be written
         *      collectionField
         *          the FormAttributeInfo object corresponding to the collection (table) field definition
         *      rows
         *          the sub field values of each row, keyed by row index
         */
        public FormCollectionDataFileWriter(string directory,
                                            FormAttributeInfo collectionField,
                                            ICollection<KeyValuePair<int, Dictionary<string, string>>> rows)
        {
            this.rows = rows;
            this.collectionField = collectionField;

            this.directory = directory;
            // Paths are built by appending the file name directly, so the directory must end with
            // a backslash.
            if (!this.directory.EndsWith("\\"))
            {
                this.directory += "\\";
            }

            // The maps are built once here, so changes made later to the field definition are not
            // seen by this writer.
            childFieldsMap = CreateChildFieldsMap();
            columns = CreateChildColumns();
        }

       

        /*
         * Write the collection fields to a data file
         */
        public void WriteCollectionFields(string fileName)
        {
            string path = this.directory + fileName;
            WFFileInfo info = new WFFileInfo(path);
            using (WindowsFileRef windowsRef = info.GetWindowsFileReference())
            {
                // The row count and the columns are fixed when the writer is created, so each row
                // must add values in the same order as CreateChildColumns: each child field,
                // followed by its members.
                using (DataFileListing writer = DataFileListing.CreateWriter(windowsRef.WindowsPath, rows.Count, columns, null))
                {
                    foreach (KeyValuePair<int, Dictionary<string, string>> row in rows)
                    {
                        Dictionary<string, string> subFieldsValues = row.Value;
                        WorkflowDataRow dataRow = new WorkflowDataRow();
                        foreach (FormAttributeInfo subField in collectionField.ChildAttributes)
                        {
                            string fieldValue;
                            // A sub field missing from a row is written as null, so the row still
                            // fills every column.
                            if (!subFieldsValues.TryGetValue(subField.FormattedAttributeName, out fieldValue))
                            {
                                fieldValue = null;
                            }
                            subField.AddDataValue(dataRow, fieldValue);

                            // For members of nested collection fields, add the value to the datafile
                            foreach (FormAttributeInfo child in subField.MemberAttributes)
                            {
                                if (!subFieldsValues.TryGetValue(child.FormattedAttributeName, out fieldValue))
                                {
                                    fieldValue = null;
                                }
                                child.AddDataValue(dataRow, fieldValue);
                            }
                        }

                        writer.AddData(dataRow);
                    }
                }
            }
        }


        /**** Private methods supporting WriteCollectionFields *****/

        /*
         * Function to create the columns for the data file
         */
        private WorkflowDataColumnCollection CreateChildColumns()
        {
            WorkflowDataColumnCollection columns = new WorkflowDataColumnCollection();

            foreach (FormAttributeInfo attrib in collectionField.ChildAttributes)
            {
                attrib.AddDataColumns(columns);

                // For members of nested collection fields, add them to the list too
                foreach (FormAttributeInfo child in attrib.MemberAttributes)
                {
                    child.AddDataColumns(columns);
                }
            }

            return columns;
        }

        /* 
         * Function to create a mapping of status sub field names to the corresponding field definition
         * Any field for which we need a translation by value will have an entry
         */
        private Dictionary<string, FormAttributeInfo> CreateChildFieldsMap()
        {
            Dictionary<string, FormAttributeInfo> fieldsMap = new Dictionary<string, FormAttributeInfo>();

            foreach (FormAttributeInfo field in collectionField.ChildAttributes)
            {
                // When names are duplicated, the later field replaces the earlier one in the map.
                fieldsMap[field.DataTokenName] = field;

                //set up a mapping for members of nested collection fields
                foreach (FormAttributeInfo member in field.MemberAttributes)
                {
                    fieldsMap[member.DataTokenName] = member;
                }
            }
            return fieldsMap;
        }

        string directory;
        FormAttributeInfo collectionField;
        ICollection<KeyValuePair<int, Dictionary<string, string>>> rows;
        Dictionary<string, FormAttributeInfo> childFieldsMap;
        WorkflowDataColumnCollection columns;
        
    }
}
