using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;
using Obnevio.Serialization;


namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// Class used for passing information about timers in the Workflow Server.
    /// </summary>
    [Serializable, DataContract]
    public sealed class WorkflowServerTimerData : IExtensibleDataObject
    {
        #region Private Fields
        /// <summary>
        /// These serialized member names are part of the wire contract, so renaming a field breaks
        /// compatibility with existing peers.
        /// </summary>
        [DataMember]
        private int timerId;

        [DataMember]
        private string timerName;

        [DataMember]
        private WorkflowServerTimerFlags timerFlags;

        [DataMember]
        private WorkflowServerTimerType timerType;

        [DataMember]
        private string timerOptions;

        [DataMember]
        private DateTime? lastRun;

        [DataMember]
        private string lastRunResult;

        [DataMember]
        private long? lastRunInMilliseconds;

        [DataMember]
        private DateTime? nextRun;

        /// <summary>
        /// TimerTypeRaw is stored separately and is never synchronized with timerType. Each value
        /// must be set on its own.
        /// </summary>
        [DataMember]
        private int timerTypeRaw;

        /// <summary>
        /// NonSerialized keeps unknown data out of binary serialization. The DataContract
        /// serializer round-trips it through ExtensionData instead.
        /// </summary>
        [NonSerialized, EditorBrowsable(EditorBrowsableState.Never)]
        private ExtensionDataObject theData;
        #endregion Private Fields

        #region Public Constructors
        /// <summary>
        /// Create a new WorkflowTimerData
        /// </summary>
        public WorkflowServerTimerData()
            : base()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The unique identifier of the timer.  In the database, this is a unique indentity field.  
        /// Therefore, if you set this value when adding a timer, it is ignored.
        /// </summary>
        public int TimerId
        {
            get
            {
                return timerId;
            }

            set
            {
                // The database assigns this value on insert, so whatever is set here is ignored
                // when adding a timer.
                timerId = value;
            }
        }

        /// <summary>
        /// The next scheduled time that this timer will run.
        /// </summary>
        public DateTime? NextRun
        {
            get
            {
                return nextRun;
            }

            set
            {
                nextRun = value;
            }
        }

        /// <summary>
        /// A unique identifier passed to each timer script when it is run.  This name can be
        /// used to differentiate between different timers using the same script.
        /// </summary>
        public string TimerName
        {
            get
            {
                return timerName;
            }

            set
            {
                timerName = value;
            }
        }

        /// <summary>
        /// The WorkflowServerTimerFlags which control the misc options for this timer.
        /// </summary>
        public WorkflowServerTimerFlags TimerFlags
        {
            get
            {
                return timerFlags;
            }

            set
            {
                timerFlags = value;
            }
        }

        /// <summary>
        /// The general workflow server timer type of the timer.
        /// </summary>
        public WorkflowServerTimerType TimerType
        {
            get
            {
                return timerType;
            }

            set
            {
                timerType = value;
            }
        }

        /// <summary>
        /// A string containing all the scheduling options for this timer.
        /// </summary>
        public string TimerOptions
        {
            get
            {
                return timerOptions;
            }

            set
            {
                timerOptions = value;
            }
        }

        /// <summary>
        /// The last processing date of this timer.
        /// </summary>
        public DateTime? LastRun
        {
            get
            {
                return lastRun;
            }
            set { lastRun = value; }
        }

        /// <summary>
        /// The result of the last processing of this timer.
        /// </summary>
        public string LastRunResult
        {
            get
            {
                return lastRunResult;
            }
            set { lastRunResult = value; }
        }

        /// <summary>
        /// The last processing time of the timer in milliseconds.
        /// </summary>
        public long? LastRunInMillseconds
        {
            get { return lastRunInMilliseconds; }
            set { lastRunInMilliseconds = value; }
        }

        /// <summary>
        /// The raw value of the timer type for scripting.  
        /// </summary>
        public int TimerTypeRaw
        {
            get
            {
                return timerTypeRaw;
            }
            set
            {
                timerTypeRaw = value;
            }
        }

        /// <summary>
        /// Contains all unknown properties.
        /// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never) ]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return theData;
            }

            set
            {
                theData = value;
            }
        }
        #endregion
    }
}
