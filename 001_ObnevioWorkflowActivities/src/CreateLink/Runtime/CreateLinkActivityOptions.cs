/*
 * Holds the settings of a link deletion and of a link creation as two property bags marked for
 * designer and runtime serialization. Each keeps a source and a target link name, a warn flag and
 * a list of MultipleEntryTarget, and exposes LinkDisplayValue, the name to show for the chosen
 * link. The delete options add flags for the reverse link and for removing all entries, and the
 * create options add the link direction.
 */
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.CreateLink.Runtime
{
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    [Serializable()]
    [PrimitiveSerializable()]
    public class DeleteLinkActivityOptions
    {
        private string sourceName;
        private string targetName;
        /// <summary>
        /// Defaults for a fresh instance: the reverse link is kept, warnings are on, and RemoveAll
        /// and AllEntries are both on.
        /// </summary>
        private bool deleteReverseAlso = false;
        private bool warnIfExists = true;
        private bool removeAll = true;
        private bool allEntries = true;
        /// <summary>
        /// Targets starts as an empty list rather than null, but its setter accepts any list, null
        /// included.
        /// </summary>
        private List<MultipleEntryTarget> targets = new List<MultipleEntryTarget>();

        public DeleteLinkActivityOptions()
        { }

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        public bool WarnIfExists
        {
            get { return warnIfExists; }
            set { warnIfExists = value; }
        }

        public bool RemoveAll
        {
            get { return removeAll; }
            set { removeAll = value; }
        }

        public bool DeleteReverseAlso
        {
            get { return deleteReverseAlso; }
            set { deleteReverseAlso = value; }
        }

        public bool AllEntries
        {
            get { return allEntries; }
            set { allEntries = value; }
        }

        /// <summary>
        /// Always shows the source name, because these options carry no direction flag.
        /// </summary>
        public string LinkDisplayValue
        {
            get { return SourceName; }
        }

        public List<MultipleEntryTarget> Targets
        {
            get { return targets; }
            set { targets = value; }
        }
    }

    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    [Serializable()]
    [PrimitiveSerializable()]
    public class CreateLinkActivityOptions
    {
        private string sourceName;
        private string targetName;
        /// <summary>
        /// False means the link runs from SourceName to TargetName, and true means the relationship
        /// is used from its target side.
        /// </summary>
        private bool linkIsReversed = false;
        private bool warnIfExists = true;
        private List<MultipleEntryTarget> targets = new List<MultipleEntryTarget>();

        public CreateLinkActivityOptions()
        { }

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }

        public bool WarnIfExists
        {
            get { return warnIfExists; }
            set { warnIfExists = value; }
        }

        public bool LinkIsReversed
        {
            get { return linkIsReversed; }
            set { linkIsReversed = value; }
        }

        /// <summary>
        /// Picks the name for the side being used. For example, with SourceName "Parent",
        /// TargetName "Child" and LinkIsReversed true, it returns "Child".
        /// </summary>
        public string LinkDisplayValue
        {
            get
            {
                if (linkIsReversed)
                    return TargetName;
                else
                    return SourceName;
            }
        }

        public List<MultipleEntryTarget> Targets
        {
            get { return targets; }
            set { targets = value; }
        }
    }
}
