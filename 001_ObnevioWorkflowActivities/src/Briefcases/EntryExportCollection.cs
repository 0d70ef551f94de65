using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Briefcases
{
    /// <summary>
    /// Contains a set of exported entries.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    public partial class EntryExportCollection : ICloneable, IEnumerable<ActivityBindingProxy>, ILfSerializable, IEquatable<EntryExportCollection>
    {
        #region xml properties

        /// <summary>
        /// The xml element name that stores the export.
        /// </summary>
        public const string XmlElementName = "ExportEntries";
        /// <summary>
        /// The xml attribute that stores the export options.
        /// </summary>
        public const string XmlAttributeOptions = "Options";
        /// <summary>
        /// The xml element that stores the entry collection.
        /// </summary>
        public const string XmlElementEntries = "Entries";

        #endregion

        #region for Serializable/ILfSerializable

        /// <summary>
        /// Required for serialization.
        /// </summary>
        public EntryExportCollection()
        {
        }

        #endregion

        /// <summary>
        /// Returns whether the given collection has the same options and entries.
        /// </summary>
        public bool Equals(EntryExportCollection currentCollection)
        {
            // Equal means the same flags and the same entries in the same order; null entries only
            // match null entries in the same position.
            if (currentCollection == null)
            {
                return false;
            }
            else if (this.flags == currentCollection.flags &&
                this.entries.Count == currentCollection.entries.Count)
            {
                for (int i = 0; i < this.entries.Count; i++)
                {
                    ActivityBindingProxy first = this.entries[i];
                    ActivityBindingProxy second = currentCollection.entries[i];
                    if (first != null && second != null && !first.Equals(second))
                    {
                        return false;
                    }
                    else if ((first == null) ^ (second == null))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        #region for entries

        private ActivityBindingProxyCollection entries = new ActivityBindingProxyCollection();

        /// <summary>
        /// Gets or sets the binding to each briefcase or activity that was exported.
        /// </summary>
        /// <value>
        /// The binding to each briefcase or activity that was exported.
        /// </value>
        public ActivityBindingProxyCollection Entries
        {
            get { return entries; }
            set { entries = value; }
        }

        #endregion

        #region for options

        /// <summary>
        /// New collections start with RedactFiles and RecurseSubfolders set.
        /// </summary>
        private EntryExportOptions flags = EntryExportOptions.RedactFiles | EntryExportOptions.RecurseSubfolders;

        /// <summary>
        /// Gets or sets the options to use when exporting.
        /// </summary>
        /// <value>The options to use when exporting.</value>
        public EntryExportOptions Options
        {
            get { return flags; }
            set { flags = value; }
        }

        /// <summary>
        /// Returns whether or not the given option is set.
        /// </summary>
        /// <param name="flag">The option to read.</param>
        /// <returns>Whether or not the option is set.</returns>
        public bool HasOption(EntryExportOptions flag)
        {
            // With several bits in flag, this is true only when every one of them is set.
            return (this.flags & flag) == flag;
        }

        /// <summary>
        /// Sets or clears an option.
        /// </summary>
        /// <param name="flag">The option to set.</param>
        /// <param name="isSet">Whether or not to set the option.</param>
        public void SetOption(EntryExportOptions flag, bool isSet)
        {
            if (isSet)
            {
                flags |= flag;
            }
            else
            {
                flags &= ~flag;
            }
        }

        #endregion

        #region for ILfSerializable

        /// <summary>
        /// Reads an xml reader into this object.
        /// </summary>
        /// <param name="reader">The input xml to log as an export.</param>
        /// <param name="version">The method invokation version.</param>
        /// <param name="provider">The IServiceProvider of this object.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is not on the ExportEntries element, nothing is read and the reader
            // does not move.
            if (reader.Name == EntryExportCollection.XmlElementName)
            {
                this.flags = XmlUtility.GetAttributeAsEnum<EntryExportOptions>(reader, EntryExportCollection.XmlAttributeOptions);
                reader.ReadStartElement(XmlElementName);
                // This is read after ReadStartElement, so it refers to the Entries element; an
                // empty Entries element adds no entries.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    do
                    {
                        ActivityBindingProxy proxy = XmlUtility.ReadNullableObject<ActivityBindingProxy>(
                           reader, version, provider, "BindingPath");
                        this.entries.Add(proxy);
                    }
                    // Reading goes on until the reader reaches the Entries end tag or runs out of
                    // input; null entries are added as nulls.
                    while (reader.Name != EntryExportCollection.XmlElementEntries && reader.NodeType !=
                        XmlNodeType.None);
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes this object to an xml writer.
        /// </summary>
        /// <param name="writer">The output xml to log this export to.</param>
        /// <param name="provider">The IServiceProvider of this object.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeOptions, flags);

            writer.WriteStartElement(XmlElementEntries);
            foreach (ActivityBindingProxy binding in this.entries)
            {
                XmlUtility.WriteNullableObject(writer, provider, binding, "BindingPath");
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion

        #region for ICloneable

        /// <summary>
        /// Returns a deep copy of this collection.
        /// </summary>
        public EntryExportCollection Clone()
        {
            // MemberwiseClone copies the flags, and the list is then rebuilt so the clone shares
            // neither the list nor the bindings.
            EntryExportCollection collection = (EntryExportCollection)this.MemberwiseClone();
            collection.entries = new ActivityBindingProxyCollection();
            foreach (ActivityBindingProxy item in this.entries)
            {
                if (item != null)
                {
                    collection.entries.Add(item.Clone());
                }
                else
                {
                    collection.entries.Add(null);
                }
            }
            return collection;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region from Activity

        /// <summary>
        /// A null binding stands for the root activity, so it matches only when the activity asked
        /// about is the root.
        /// </summary>
        internal bool IsBoundTo(ComponentModel.IActivityProxyEx activity, ComponentModel.IActivityProxyEx rootActivity)
        {
            foreach (ActivityBindingProxy binding in this)
            {
                if (binding != null && ReferenceEquals(binding.BoundActivityProxy, activity))
                {
                    return true;
                }
                else if (binding == null && ReferenceEquals(activity, rootActivity))
                {
                    return true;
                }
            }
            return false;
        }

        internal IEnumerable<string> ValidateProfileId(ComponentModel.IActivityProxyEx briefcaseProxy)
        {
            List<string> warnings = new List<string>();
            ComponentModel.ICompositeActivityProxyEx rootActivity = briefcaseProxy.RootActivity;
            IWorkflowProfile profile = briefcaseProxy as IWorkflowProfile;
            foreach (ActivityBindingProxy binding in this)
            {
                // profile is null when the proxy does not implement IWorkflowProfile, and this
                // line would then throw.
                if (profile.ProfileId != GetProfileId(binding, rootActivity))
                {
                    string name;
                    if (binding == null)
                    {
                        // Null bindings are named after the root activity's starting entry in the
                        // warning text.
                        name = string.Format("({0}::{1})", rootActivity.DisplayName, CommonWorkflowStrings.StartingEntry);
                    }
                    else
                    {
                        name = binding.GetSummary();
                    }
                    warnings.Add(string.Format(
                        ActivityWarnings.Validation_StreamBriefcase_DifferentProfileID,
                        name, Resources.StreamBriefcaseActivity_SourceProfile_Name));
                }
            }
            return warnings;
        }

        #endregion

        #region for IEnumerable

        /// <summary>
        /// Gets the enumerator to enumerate over each binding in this collection.
        /// </summary>
        /// <returns>The enumerator to enumerate over each binding in this collection.</returns>
        public IEnumerator<ActivityBindingProxy> GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>The profile the bound entry comes from (the workflow's default one for the starting entry).</summary>
        internal Guid GetProfileId(ActivityBindingProxy binding, ICompositeActivityProxyEx rootActivity)
        {
            return BusinessProcess.EntityProxyUtils.GetProfileId(binding, rootActivity);
        }
    }
}
