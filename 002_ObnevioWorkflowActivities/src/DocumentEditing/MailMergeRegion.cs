/*
 * Carries one mail merge data source as plain settable values: a data file string, a table name
 * and a data-set flag, with no checks; unset values stay null or false.
 */
using System;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    public class MailMergeRegion
    {
        private String dataFile;
        private String tableName;
        private bool isDataSet;

        public bool IsDataSet
        {
            get { return isDataSet; }
            set { isDataSet = value; }
        }
        public String DataFile
        {
            get { return dataFile; }
            set { dataFile = value; }
        }
        public String TableName
        {
            set { tableName = value; }
            get { return tableName; }
        }
    }
}
