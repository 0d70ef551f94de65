/*
 * Update options for an activity that add a list of multiple entry targets and an activity display
 * name to the shared update settings. The copy constructor and Clone differ in how deeply they
 * copy the list.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using Obnevio.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [PrimitiveSerializable]
    [Serializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public class UpdateEntityActivityOptions : UpdateEntityOptionsBase, ICloneable
    {
        #region "Fields"

        /// <summary>
        /// The XML element name for this object.
        /// </summary>
        public const string XmlElementName = "UpdateBusinessProcessActivityOptions";

        /// <summary>
        /// The mutable fields to not persist.
        /// </summary>
        private List<MultipleEntryTarget> associatedEntries;
        /// <summary>
        /// The display name is copied by reference in both the copy constructor and Clone.
        /// </summary>
        private string activityDisplayName;

        #endregion

        public UpdateEntityActivityOptions()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="valueToCopy"></param>
        public UpdateEntityActivityOptions(UpdateEntityOptionsBase valueToCopy)
            : base(valueToCopy)
        {
            // Only values of this type or a subclass carry the list and name; other
            // UpdateEntityOptionsBase values supply just the base fields.
            if (valueToCopy is UpdateEntityActivityOptions)
            {
                // The new list holds the same target objects, so a change to a target shows in
                // both copies.
                if (((UpdateEntityActivityOptions)valueToCopy).associatedEntries != null)
                    this.associatedEntries = new List<MultipleEntryTarget>
                        (((UpdateEntityActivityOptions)valueToCopy).associatedEntries);

                this.activityDisplayName = ((UpdateEntityActivityOptions)valueToCopy).activityDisplayName;
            }
        }

        #region Properties

        public List<MultipleEntryTarget> AssociatedEntries
        {
            get { return associatedEntries; }
            set { associatedEntries = value; }
        }

        public string ActivityDisplayName
        {
            get { return activityDisplayName; }
            set { activityDisplayName = value; }
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Unlike the copy constructor, Clone builds a new list of cloned targets; a null list
        /// stays null from the memberwise copy.
        /// </summary>
        public UpdateEntityActivityOptions Clone()
        {
            UpdateEntityActivityOptions clone = (UpdateEntityActivityOptions)this.BaseClone();
            if (this.associatedEntries != null)
            {
                clone.associatedEntries = new List<MultipleEntryTarget>();
                foreach (MultipleEntryTarget target in associatedEntries)
                {
                    clone.associatedEntries.Add(target.Clone());
                }
            }
            return clone;
        }

        /// <summary>
        /// Explicit ICloneable implementation that returns the typed clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
