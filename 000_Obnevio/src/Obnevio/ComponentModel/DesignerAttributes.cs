using System;
using System.Windows.Forms;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Orders properties (and enum members) in the designer: lower values come first.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SortableAttribute : Attribute
    {
        public SortableAttribute(int order)
        {
            this.Order = order;
        }

        public int Order { get; private set; }
    }

    /// <summary>
    /// Says whether an activity, property or enum member is offered in the designer.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DesignerVisibleAttribute : Attribute
    {
        private bool visible;

        public DesignerVisibleAttribute(bool visible)
        {
            this.visible = visible;
        }

        public virtual bool Visible
        {
            get { return this.visible; }
        }

        protected void SetVisibleInternal(bool value)
        {
            this.visible = value;
        }
    }

    /// <summary>
    /// Says whether a property is shown before the user asks for all properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DefaultVisibleAttribute : Attribute
    {
        public DefaultVisibleAttribute(bool visible)
        {
            this.Visible = visible;
        }

        public bool Visible { get; private set; }
    }

    /// <summary>
    /// Names the help topic shown for an activity, dialog or property.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class HelpTopicAttribute : Attribute
    {
        public HelpTopicAttribute(string keyword)
        {
            this.Keyword = keyword;
        }

        public string Keyword { get; private set; }

        public HelpNavigator Navigator
        {
            get { return HelpNavigator.Topic; }
        }
    }

    /// <summary>
    /// Names the control that edits a property in the property panel, with the arguments its
    /// constructor takes.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class EditControlAttribute : Attribute
    {
        public EditControlAttribute(Type editControlType)
        {
            this.EditControlType = editControlType;
            this.UseDefaultEditControl = true;
            this.ShowInstructions = true;
        }

        public EditControlAttribute(Type editControlType, bool useDefaultEditControl)
            : this(editControlType)
        {
            this.UseDefaultEditControl = useDefaultEditControl;
        }

        public EditControlAttribute(Type editControlType, params object[] constructorArguments)
            : this(editControlType)
        {
            this.ConstructorArguments = constructorArguments;
        }

        public EditControlAttribute(Type editControlType, object[] constructorArguments, bool useDefaultEditControl)
            : this(editControlType, useDefaultEditControl)
        {
            this.ConstructorArguments = constructorArguments;
        }

        public Type EditControlType { get; private set; }

        /// <summary>
        /// False when the control replaces the default editor instead of adding to it.
        /// </summary>
        public bool UseDefaultEditControl { get; set; }

        public bool ShowInstructions { get; set; }

        /// <summary>
        /// The arguments handed to the edit control's constructor.
        /// </summary>
        public object[] ConstructorArguments { get; set; }
    }

    /// <summary>
    /// Instruction text shown with a property or formula function, with an optional second text.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class InstructionsAttribute : Attribute
    {
        public InstructionsAttribute(string instructions)
        {
            this.InstructionsValue = instructions;
        }

        public InstructionsAttribute(string instructions, string secondaryInstructions)
            : this(instructions)
        {
            this.SecondaryInstructionsValue = secondaryInstructions;
        }

        public virtual string Instructions
        {
            get { return this.InstructionsValue; }
        }

        public virtual string SecondaryInstructions
        {
            get { return this.SecondaryInstructionsValue; }
        }

        protected string InstructionsValue { get; set; }

        protected string SecondaryInstructionsValue { get; set; }
    }
}
