using System;
using System.Runtime.InteropServices;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    using Resources = Obnevio.Workflow.Properties.Resources;

    /// <summary>
    /// A helper class that returns the display version of
    /// certain <see cref="InstructionParameter"/> properties.
    /// </summary>
    [ComVisible(false)]
    public static class InstructionParameterDisplayHelper
    {
        /// <summary>
        /// Gets the instruction type's display name.
        /// Calling this function on a Choice instruction will take its
        /// subtype in consideration(it may return a radio button or a checkbox).
        /// </summary>
        public static string GetInstructionTypeDisplayName(InstructionParameter parameter)
        {
            // The enum display name is the default. Choice parameters override it with a
            // style-specific label.
            string type = parameter.Type.GetEnumDisplayName();
            if (parameter.Type == InstructionParameterType.Choice)
            {
                // A missing ChoiceStyle property gives Unknown, which falls to the default branch
                // and uses that enum's display name.
                var choiceStyle = parameter.GetPropertyValue<ChoiceInstructionStyle>(InstructionParameterPropertyType.ChoiceStyle, ChoiceInstructionStyle.Unknown);
                switch (choiceStyle)
                {
                    case ChoiceInstructionStyle.Checkboxes:
                        type = Resources.Choice_CheckBoxes;
                        break;
                    case ChoiceInstructionStyle.RadioButtons:
                        type = Resources.Choice_RadioButtons;
                        break;
                    case ChoiceInstructionStyle.DropDownList:
                        type = Resources.Choice_DropDown;
                        break;
                    default:
                        type = choiceStyle.GetEnumDisplayName();
                        break;
                }
            }
            return type;
        }
    }
}
