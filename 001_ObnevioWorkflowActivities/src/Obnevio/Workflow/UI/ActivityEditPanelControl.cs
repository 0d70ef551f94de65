using System;
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// An edit control for a property of a design-time activity. Load calls OnLoadValue and Save
    /// calls OnSaveValue, except while loading, so that the controls' change events raised by
    /// loading do not save back; a new value from outside loads again; a new context refreshes the
    /// tokens the controls offer.
    /// </summary>
    public class ActivityEditPanelControl : EditPanelControlBase
    {
        private bool loading;
        private bool saving;

        /// <summary>The activity whose property is edited.</summary>
        public IActivityProxyEx ContextActivity
        {
            get { return this.Context == null ? null : this.Context.Instance as IActivityProxyEx; }
        }

        /// <summary>The workflow (root activity) that keeps the attached properties (profiles, certificates...); null without one.</summary>
        public Obnevio.Workflow.ComponentModel.AttachedProperties.IAttachedPropertyContainer PropertyContainer
        {
            get { return this.ContextActivity == null ? null : this.ContextActivity.RootActivity as Obnevio.Workflow.ComponentModel.AttachedProperties.IAttachedPropertyContainer; }
        }

        /// <summary>The token meta types the edited property's token controls offer: no property narrows them, so all (None).</summary>
        protected TokenMetaTypes AllowedTokenTypeFullFilterFlags
        {
            get { return TokenMetaTypes.None; }
        }

        protected bool IsLoading
        {
            get { return this.loading; }
        }

        public override void Load()
        {
            if (this.loading || this.PreventLoad)
                return;
            this.loading = true;
            try
            {
                this.OnLoadValue();
            }
            finally
            {
                this.loading = false;
            }
        }

        public override void Save()
        {
            if (this.loading || this.saving)
                return;
            this.saving = true;
            try
            {
                this.OnSaveValue();
            }
            finally
            {
                this.saving = false;
            }
        }

        protected virtual void OnLoadValue()
        {
        }

        protected virtual void OnSaveValue()
        {
        }

        /// <summary>Gives the token controls the tokens of the context activity.</summary>
        protected virtual void UpdateControlTokens()
        {
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            if (this.ContextActivity != null)
                this.UpdateControlTokens();
        }

        protected override void OnValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            if (!this.saving)
                this.Load();
        }
    }
}

namespace Obnevio.Workflow.UI
{
    /// <summary>How the properties of an edit panel container are headed.</summary>
    public enum EditPanelHeaderStyle
    {
        BoldLabel,
        Category,
        Continuous,
    }

    /// <summary>The header style of an edit panel container's properties.</summary>
    public class EditPanelHeaderAttribute : Attribute
    {
        public EditPanelHeaderAttribute(EditPanelHeaderStyle style)
            : this(style, true)
        {
        }

        public EditPanelHeaderAttribute(EditPanelHeaderStyle style, bool showDescriptions)
        {
            this.Style = style;
            this.ShowDescriptions = showDescriptions;
        }

        public EditPanelHeaderStyle Style { get; private set; }

        public bool ShowDescriptions { get; private set; }
    }
}
