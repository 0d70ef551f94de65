using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// Hidden from the designer toolbox; this proxy is added by other code, not by the user.
    /// </summary>
    [Workflow.ComponentModel.ProxyFor(typeof(CleanupShortcutsActivity))]
    [DesignerVisible(false)]
    [Workflow.SRBitmap("DeleteAllShortcutsIcon")]
    public class CleanupShortcutsActivityProxy : ProfileActivityProxy
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the property name of the options.
        /// </summary>
        public const string OptionsPropertyName = "Options";

        #endregion

        #region Member Variables

        /// <summary>
        /// Never null by default, so Publish and WriteProperties can use it without checks.
        /// </summary>
        private CleanupShortcutsActivityOptions options = new CleanupShortcutsActivityOptions();

        #endregion

        #region Public Properties

        [Browsable(false)]
        public CleanupShortcutsActivityOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                // Reference comparison: assigning the same instance raises no change notification.
                if (this.options != value)
                {
                    CleanupShortcutsActivityOptions oldValue = this.options;
                    this.options = value;
                    this.OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        #endregion

        #region IActivityProxyEx - Members
        /// <summary>
        /// Changes the value of the specified property, if found.
        /// </summary>
        /// <param name="propertyName">The name of the property whose value to change.</param>
        /// <param name="value">The new value to assign to the property.</param>
        /// <returns>True if the property was found; otherwise False.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // Stored directly, with no change notification, before the base sees the name.
                this.options = (CleanupShortcutsActivityOptions)value;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Obtains the value of the specified property, if found.
        /// </summary>
        /// <param name="propertyName">The name of the property whose value to retrieve.</param>
        /// <returns>The value of the property it finds; otherwise, <b>null</b> if none is found or if the value is <b>null</b>.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.options;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Fills the list with the property names of the derived class using derived class information if no property name is specified.
        /// </summary>
        /// <returns>The names of the properties.</returns>
        /// <seealso cref="GetProperty(string)"/>
        /// <seealso cref="SetProperty(string, object)"/>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Options is appended so generic property enumeration includes it.
            List<string> names = new List<string>( base.GetPropertyNames());
            names.Add(OptionsPropertyName);
            return names.AsReadOnly();
        }

        /// <summary>
        /// Prepares the proxy for execution and assigns all of its properties to the back-end objects it represent, as these properties retain their values only while the proxy is being worked on in the designer, 
        /// not while the workflow it represents is executing.
        /// </summary>
        /// <param name="publisher">The publisher to which to assign the properties.</param>
        /// <seealso cref="IActivityProxyEx"/>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Options must be assigned here because designer-only values do not reach the running
            // activity otherwise.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        #endregion
        #region ILfSerializable Members

        /// <summary>
        /// Serializes the attributes and elements to the specified XmlWriter
        /// </summary>
        /// <param name="writer">The XmlWriter to which you want to write</param>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Written after the base properties; ReadProperties must read them in the same order.
            options.WriteXml(writer, null);
        }

        #endregion
        #region Constructors

        public CleanupShortcutsActivityProxy()
        {
        }


        #endregion

        /// <summary>
        /// Deserializes the attributes and elements for current activity
        /// </summary>
        /// <param name="reader">The XmlReader that contains the elements to read</param>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads into the existing instance, so a missing Options element leaves the current
            // values unchanged.
            this.options.ReadXml(reader,null,null);
        }
    }
}
