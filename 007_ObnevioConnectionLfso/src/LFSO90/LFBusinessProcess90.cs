/*
 * Wraps an LFSO90 business process definition, exposing its name, version, definition text,
 * source, statistics and flags as read-write properties on the COM object. Property setters only
 * change the COM object; Create, Update and Delete are forwarded separately, with Create handing
 * over the connection's own COM object. LFBusinessProcessDatabase90.CreateBusinessProcess builds
 * this wrapper around a new, empty COM process.
 */
using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFBusinessProcess90 : LFBusinessProcess
    {
        internal LFBusinessProcess90(ILFBusinessProcess process, LFConnection connection)
            : base(process, connection)
        { }

        #region ILFBusinessProcess Members

        public override int Id
        {
            // Id maps to the COM ID property and is read-only here, unlike the other fields.
            get { return Process.ID; }
        }

        public override string Name
        {
            get
            {
                return Process.Name;
            }
            set
            {
                Process.Name = value;
            }
        }

        public override int Version
        {
            get
            {
                return Process.Version;
            }
            set
            {
                Process.Version = value;
            }
        }

        public override string SecurityPolicy
        {
            get
            {
                return Process.SecurityPolicy;
            }
            set
            {
                Process.SecurityPolicy = value;
            }
        }

        public override string StartInstructions
        {
            get
            {
                return Process.StartInstructions;
            }
            set
            {
                Process.StartInstructions = value;
            }
        }

        public override string Definition
        {
            get
            {
                return Process.Definition;
            }
            set
            {
                Process.Definition = value;
            }
        }

        public override string Source
        {
            get
            {
                return Process.Source;
            }
            set
            {
                Process.Source = value;
            }
        }

        public override long Executions
        {
            get
            {
                return Process.Executions;
            }
            set
            {
                Process.Executions = value;
            }
        }

        public override double AverageDuration
        {
            get
            {
                return Process.AverageDuration;
            }
            set
            {
                Process.AverageDuration = value;
            }
        }

        public override double MaximumDuration
        {
            get
            {
                return Process.MaximumDuration;
            }
            set
            {
                Process.MaximumDuration = value;
            }
        }

        public override LFBusinessProcessFlags Flags
        {
            get
            {
                // Flags is cast directly between the COM int and LFBusinessProcessFlags, so bit
                // values pass through unchanged and unnamed bits are kept.
                return (LFBusinessProcessFlags)Process.Flags;
            }
            set
            {
                Process.Flags = (int)value;
            }
        }

        #endregion

        private ILFBusinessProcess Process
        {
            get { return (ILFBusinessProcess)BackingObject; }
        }

        public override void Create()
        {
            // Passes Connection.BackingObject, the raw COM connection, since the COM Create takes
            // the COM object and not this library's wrapper.
            Process.Create(Connection.BackingObject);
        }

        public override void Update()
        {
            // Update and Delete take no connection argument; they act on whatever the COM process
            // object already refers to.
            Process.Update();
        }

        public override void Delete()
        {
            Process.Delete();
        }
    }
}
