/*
 * Holds one pending persistence request as a mutable set of auto-properties: the instance and
 * state identifiers, the serialized activity bytes with a version string, a status code, lock and
 * block flags, the next timer due time, and which kind of write it is. The type has no behaviour
 * of its own, and the parameterless constructor leaves every property at its default value.
 */
using System;
using System.Workflow.Runtime;
using System.Xml.Serialization;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Database;
using System.Data.SqlTypes;
using Obnevio.Workflow.ComponentModel.DataContracts;
using System.Workflow.ComponentModel;
namespace Obnevio.Workflow.Runtime
{
    #region PersistWorkItem
    class PersistWorkItem
    {
        /// <summary>
        /// Kind of persistence write; the explicit values fix the integer each member maps to.
        /// </summary>
        public enum PersistItemType
        {
            Instance = 0,
            CompletedScope = 1,
            UnlockInstance = 2
        };

        public Guid InstanceId
        {
            get;
            set;
        }
        public string ActivityVersion
        {
            get;
            set;
        }
        public byte[] SerializedActivity
        {
            get;
            set;
        }
        public int Status
        {
            get;
            set;
        }
        public bool Unlocked
        {
            get;
            set;
        }
        public bool Blocked
        {
            get;
            set;
        }
        public Guid StateId
        {
            get;
            set;
        }
        public PersistItemType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as SqlDateTime rather than DateTime, so the value can also represent SQL NULL.
        /// </summary>
        public SqlDateTime NextTimer
        {
            get;
            set;
        }
        
        public PersistWorkItem() { }
     
    }
    #endregion
}
