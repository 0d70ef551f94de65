using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Exchange.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Exchange
{
    [System.ComponentModel.DefaultProperty("ExchangeItemReference")]
    [Obnevio.Workflow.ComponentModel.ProxyFor(typeof(DeleteExchangeItemActivity))]
    [Obnevio.Workflow.SRDisplayName("DeleteExchangeItemActivity_Name")]
    [Obnevio.Workflow.SRDescription("DeleteExchangeItemActivity_Desc")]
    [Obnevio.Workflow.SRCategory("CategoryExchange")]
    [Obnevio.Workflow.SRBitmap("DeleteExchangeItemActivity")]
    [Obnevio.ComponentModel.DesignerVisibleAttribute(true)]
    [Obnevio.ComponentModel.HelpTopic("Delete Exchange Item")]
    [Obnevio.Workflow.ComponentModel.CombinedPropertiesSummary(new string[] { "ExchangeItemTarget" })]
    public class DeleteExchangeItemActivityProxy : ActivityProxyEx, ISupportBindingValidation, IManageTokens
    {
        public const string OptionsPropertyName = "Options";
        public const string ExchangeItemReferencePropertyName = "ExchangeItemReference";
        public const string ExchangeItemTargetPropertyName = "ExchangeItemTarget";

        private const string AdvancedDeleteOptionsPropertyName = "AdvancedOptions";

        private DeleteExchangeItemOptions options = new DeleteExchangeItemOptions();

        // Turns on the display-name notifications that OnAnyActivityDisplayNameChanged uses to
        // refresh the bound item's name.
        public DeleteExchangeItemActivityProxy()
        {
            this.SubscribeToAnyActivityDisplayNameChanged = true;
        }

        //// Properties

        [Category("Advanced")]
        [SRDisplayName("Exchange_AdvancedOptions")]
        [EditControl(typeof(AdvancedExchangeDeleteOptionsEditControl), false)]
        [Sortable(13)]
        public AdvancedDeleteOptions AdvancedOptions
        {
            get
            {
                return this.options.AdvancedOptions;
            }

            // Replaces the advanced options inside the current Options object. A change is raised
            // only when a different instance is assigned; assigning the same object again is
            // silent.
            set
            {
                if (!object.ReferenceEquals(this.options.AdvancedOptions, value))
                {
                    AdvancedDeleteOptions oldValue = this.options.AdvancedOptions;
                    this.options.AdvancedOptions = value;
                    this.OnPropertyChanged(AdvancedDeleteOptionsPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("DeleteExchangeItem_Item_Name")]
        [SRPropertyToken(null, IsParentToken = true, UseParentTokenName = false)]
        [BindingTarget(true)]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(ExchangeItemReference) }, false)]
        [SRBindingProperties("Exchange_ReferenceItem_Item", "Exchange_ReferenceItem_NoBinding", "Exchange_ReferenceItem_Browse", "Exchange_ReferenceItem_NotSelected", false, HelpTopic = "Delete Exchange Item")]
        public ExchangeItemReference ExchangeItemReference
        {
            // Always null. The property exists to carry a binding, and the designer edits the
            // binding attached to this name, not a value.
            get
            {
                return null;
            }
        }

        [Browsable(false)]
        [Sortable(11)]
        public string ExchangeItemTarget
        {
            // Returns the bound activity's display name when the binding has a proxy. Without a
            // proxy it returns the raw BoundActivity text, and without a binding an empty string.
            get
            {
                ActivityBindingProxy exchangeItemReferenceTokenBinding;
                exchangeItemReferenceTokenBinding = base.GetBinding(ExchangeItemReferencePropertyName);
                if (exchangeItemReferenceTokenBinding != null)
                {
                    if (exchangeItemReferenceTokenBinding.BoundActivityProxy == null)
                    {
                        return exchangeItemReferenceTokenBinding.BoundActivity;
                    }
                    return exchangeItemReferenceTokenBinding.BoundActivityProxy.DisplayName;
                }
                return string.Empty;
            }
        }

        [Browsable(false)]
        public DeleteExchangeItemOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // This is a reference comparison, so a new instance raises a change even when its
                // contents match the old one.
                if (options != value)
                {
                    DeleteExchangeItemOptions previousValue = options;
                    options = value;
                    OnPropertyChanged(OptionsPropertyName, previousValue, value);
                }
            }
        }

        // Answers the four proxy-specific names itself and passes every other name to the base.
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }
            else if (propertyName == ExchangeItemReferencePropertyName)
            {
                return this.ExchangeItemReference;
            }
            else if (propertyName == AdvancedDeleteOptionsPropertyName)
            {
                return this.AdvancedOptions;
            }
            else if (propertyName == ExchangeItemTargetPropertyName)
            {
                return this.ExchangeItemTarget;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        // Only Options can be set by name here. Any other name, ExchangeItemReference and
        // AdvancedOptions included, falls through to the base implementation.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                Options = (DeleteExchangeItemOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            return new List<string>(base.GetPropertyNames()) { OptionsPropertyName, ExchangeItemReferencePropertyName, AdvancedDeleteOptionsPropertyName }.AsReadOnly();
        }

        // Binding validation covers ExchangeItemReference alone. GetBindings and GetBindingTypes
        // return null for any other property name.
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] { "ExchangeItemReference" };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == "ExchangeItemReference")
            {
                return new ActivityBindingProxy[] { base.GetBinding(property) };
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == "ExchangeItemReference")
            {
                return new Type[] { typeof(ExchangeItemReference) };
            }
            return null;
        }

        // After the base publishes, the whole options object is assigned to the runtime activity's
        // Options property, which carries the delete settings into the executed step.
        public override void Publish(Obnevio.Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, DeleteExchangeItemActivity.OptionsPropertyName, Options);
        }

        // Options XML follows the base properties, and ReadProperties expects exactly that order.
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }

        // Reads into the existing Options object after the base properties, passing no version and
        // no service provider.
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            Options.ReadXml(reader, null, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // An unbound item reference is an error by itself. Binding-level checks run only once
            // a binding exists.
            if (propertyName == "ExchangeItemReference")
            {
                // the item reference must be bound
                if (base.GetBinding("ExchangeItemReference") == null)
                {
                    collection.AddError(Resources.Exchange_ReferenceItem_NotSelected);
                }
                else // bindings must be valid
                {
                    IEnumerable<string> msgs = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.ExchangeItem);
                    collection.AddErrors(msgs);
                }
            }
        }

        //// Events

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            // Only a rename of the activity bound to ExchangeItemReference matters here. It
            // refreshes that property and rebuilds the summary, which is built from
            // ExchangeItemTarget.
            if (GetBinding(ExchangeItemReferencePropertyName) != null && GetBinding(ExchangeItemReferencePropertyName).BoundActivityProxy == activity)
            {
                base.NotifyPropertyRefresh(ExchangeItemReferencePropertyName, true, false, false);
                this.Description.RefreshSummary();
            }

            base.OnAnyActivityDisplayNameChanged(activity, e);

        }

        // Declares a single boolean token under this activity's SafeName that tells whether the
        // item was deleted.
        public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo culture)
        {
            return new List<Token>()
            {
                new Token(this.SafeName, "was deleted", typeof(bool), null)
            };
        }
    }
}
