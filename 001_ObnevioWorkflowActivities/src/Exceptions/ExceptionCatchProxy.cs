/*
 * Models a catch branch of a try-catch block. The caught exception type is kept as a type-name
 * string in the inherited FaultType and shown in the property grid as a FaultTypeProperty through
 * FaultTypeUI. Both properties go through ResolveFaultType, which caches the resolved Type and
 * sets the display name paired with it. So assigning FaultType rebuilds the FaultTypeUI object,
 * and assigning FaultTypeUI writes the name back into FaultType. The generic property accessors
 * handle the FaultTypeUI name here and pass every other name to the base class.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Contains the proxy representation of an ExceptionCatchActivity.
    /// </summary>
    [SRDisplayName("ExceptionCatchProxy_Name")]
    [SRDescription("ExceptionCatchProxy_Desc")]
    [CommonWorkflowCategory("CategoryAdvanced")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [SRBitmap("exceptionCatchBranch")]
    [Obnevio.ComponentModel.HelpTopic("Catch Branches")]
    [DefaultProperty(FaultTypeUIPropertyName)]
    [SRFormatSummary("ExceptionCatchProxy_Summary", "FaultTypeUI")]
    public sealed class ExceptionCatchProxy : FaultHandlerActivityProxy, IFaultTypeActivityProxy
    {
        #region Properties

        private const string MessageTokenBindingPath = "Fault.Message";
        private const string ActualTypeTokenBindingPath = "Fault.GetType().Name";
        private const string ActualTypeFullBindingPath = "Fault.GetType().FullName";
        private const string ActualTypeErrorCodeBindingPath = "Fault~FindErrorCode";

        public const string FaultTypeUIPropertyName = "FaultTypeUI";

        private string typeDisplayName;
        private Type cachedFaultType;
        private FaultTypeProperty property;

        public ExceptionCatchProxy()
        {
            // Registers ExceptionCompositeProxy as an allowed parent type for the catch branch.
            this.AddAllowedParentType(typeof(ExceptionCompositeProxy));
        }

        /// <summary>
        /// The token attributes expose the caught fault's message, type name, full type name and
        /// error code to activities inside this branch only, since VisibleToChildren is true and
        /// VisibleToOthers is false.
        /// </summary>
        [Obnevio.ComponentModel.Sortable(2)]
        [SRPropertyToken("ExceptionCatchProxy_MessageToken", typeof(string), "Fault.Message",
            MetaTypes = TokenMetaTypes.String | TokenMetaTypes.Request,
            VisibleToChildren = true, VisibleToOthers = false)]
        [SRPropertyToken("ExceptionCatchProxy_ActualType", typeof(string), "Fault.GetType().Name",
            MetaTypes = TokenMetaTypes.String | TokenMetaTypes.Request,
            VisibleToChildren = true, VisibleToOthers = false)]
        [SRPropertyToken("ExceptionCatchProxy_ActualTypeFull", typeof(string), "Fault.GetType().FullName",
            MetaTypes = TokenMetaTypes.String | TokenMetaTypes.Request | TokenMetaTypes.Future,
            VisibleToChildren = true, VisibleToOthers = false)]
        [SRPropertyToken("ExceptionCatchProxy_ErrorCode", typeof(int), "Fault~FindErrorCode",
            MetaTypes = TokenMetaTypes.String | TokenMetaTypes.Query | TokenMetaTypes.Future,
            VisibleToChildren = true, VisibleToOthers = false)]
        [Browsable(false)]
        public override string FaultType
        {
            get => base.FaultType;
            set
            {
                // The base value must be stored before resolving, because ResolveFaultType sets
                // typeDisplayName, which the new FaultTypeProperty then captures. The cached
                // object is replaced on every assignment, even when the value is the same.
                base.FaultType = value;
                this.ResolveFaultType(this.FaultType);
                this.property = new FaultTypeProperty(this.FaultType, this.typeDisplayName);
            }
        }

        [SRDisplayName("ExceptionCatchProxy_Type_Name")]
        [Browsable(true)]
        [FaultTypeSummary]
        public FaultTypeProperty FaultTypeUI
        {
            get
            {
                // Resolving on each read keeps typeDisplayName in step with the current FaultType
                // before a property object is built. An object is created only when none is
                // cached.
                this.ResolveFaultType(this.FaultType);
                if (this.property == null)
                {
                    this.property = new FaultTypeProperty(this.FaultType, this.typeDisplayName);
                }

                return this.property;
            }
            set
            {
                // Compares references, so an equal but distinct instance still runs the update.
                // The FaultType setter then replaces this.property with a fresh instance, so the
                // object passed in is not the one kept. The display name set here is overwritten
                // with the resolved full name, or with the raw name when the type does not
                // resolve.
                if (this.property != value)
                {
                    FaultTypeProperty oldValue = this.FaultTypeUI;
                    this.property = value;
                    this.typeDisplayName = value?.FaultTypeDisplay;
                    this.FaultType = value?.FaultType;
                    this.OnPropertyChanged(FaultTypeUIPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Reuses the cached Type only when typeName equals its assembly-qualified name. Any other
        /// spelling, such as a bare full name, makes TypeGetter look it up again on every call. The
        /// display name is refreshed on every call: it is the resolved full name, or typeName when
        /// lookup yields null.
        /// </summary>
        public override Type ResolveFaultType(string typeName)
        {
            if (this.cachedFaultType == null || typeName != this.cachedFaultType.AssemblyQualifiedName)
            {
                this.cachedFaultType = TypeGetter.GetType(typeName);
            }

            this.typeDisplayName = this.cachedFaultType != null ? this.cachedFaultType.FullName : typeName;
            return this.cachedFaultType;
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> properties = new List<string>(base.GetPropertyNames());
            properties.Add(FaultTypeUIPropertyName);
            return properties.AsReadOnly();
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == FaultTypeUIPropertyName) { return this.FaultTypeUI; }
            else { return base.GetProperty(propertyName); }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            // The cast throws InvalidCastException for a value that is neither null nor a
            // FaultTypeProperty.
            if (propertyName == FaultTypeUIPropertyName) { this.FaultTypeUI = (FaultTypeProperty)value; return true; }
            else { return base.SetProperty(propertyName, value); }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // FaultType is hidden from the property grid and FaultTypeUI is the browsable
            // property. So a FaultType validation pass also refreshes the validation errors
            // recorded for FaultTypeUI.
            if (propertyName == "FaultType")
            {
                this.RefreshPropertyValidationErrors(FaultTypeUIPropertyName);
            }

            if (propertyName == FaultTypeUIPropertyName)
            {
                this.ValidateFaultType(collection);
            }

            base.ValidateProperty(propertyName, collection);
        }

        protected override void ValidateFaultType(IValidationErrorCollection collection)
        {
            // The getter creates an object when none is cached, so this check comes down to
            // whether the type name is null or empty.
            if (this.FaultTypeUI != null && string.IsNullOrEmpty(this.FaultTypeUI.FaultType))
            {
                collection.AddError(ActivityWarnings.Validation_CustomException_NotSpecified, 5);
            }

            base.ValidateFaultType(collection);
        }

        #endregion
    }
}
