using System;
using System.Collections.Generic;
using Obnevio.Workflow.Activities.FindEntry.UI;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    /// <summary>
    /// The field chooser of FieldsEditControl over a property that holds the bare list of fields
    /// (RetrieveFieldValueActivityProxy.FieldNames) instead of a FieldsOptions.
    /// </summary>
    public class RetrieveFieldsEditControl2 : FieldsEditControl
    {
        public override Type ExpectedValueType
        {
            get { return typeof(List<FieldNameInformation>); }
        }

        public override object Value
        {
            get { return new FieldsOptions(base.Value as List<FieldNameInformation>); }
            set { base.Value = value is FieldsOptions options ? options.Fields : value; }
        }
    }
}
