/*
 * Holds the runtime list of date-time entries that the activity evaluates, in the serializable
 * form that the proxy builds in Publish.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Design;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class CreateDateTimeActivityOptions
    {
        public List<CreateDateTimeToken> DateTimes
        {
            get { return this.dateTimes; }
            set { this.dateTimes = value; }
        }
        /// <summary>
        /// Starts as an empty list, so Publish can add entries directly. The setter can still
        /// replace it with null, which Execute checks for.
        /// </summary>
        private List<CreateDateTimeToken> dateTimes = new List<CreateDateTimeToken>();
    }
}
