namespace Obnevio.Workflow.BusinessProcess.Parameters
{
    /// <summary>
    /// These are the keys of the property bag in InstructionParameter. Unknown (0) cannot be set
    /// and only marks properties that are carried through a save. Members are numbered in order
    /// from 0, so a new member belongs at the end to keep the existing numbers unchanged.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum InstructionParameterPropertyType
    {
        /// <summary>
        /// A property not known to this assembly version.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The name of the parameter.
        /// </summary>
        Name,

        /// <summary>
        /// Indicates whether the parameter is required for parameter entry.
        /// </summary>
        Required,

        /// <summary>
        /// Indicates whether the parameter expects more than one value.
        /// </summary>
        MultiValued,

        /// <summary>
        /// The maximum length of the string parameter.
        /// </summary>
        MaxLength,

        /// <summary>
        /// The default value
        /// </summary>
        Defaultvalue,

        /// <summary>
        /// The description of the parameter.
        /// </summary>
        Description,

        /// <summary>
        /// The selection provider type.
        /// </summary>
        SelectionProviderType,

        /// <summary>
        /// Additional data known to the selection provider.
        /// </summary>
        SelectionProviderData,

        /// <summary>
        /// The minimum value for a numeric parameter.
        /// </summary>
        MinValue,

        /// <summary>
        /// The maximum value for a numeric parameter.
        /// </summary>
        MaxValue,

        /// <summary>
        /// The number of decimal places in a number parameter.
        /// </summary>
        DecimalPlaces,

        /// <summary>
        /// Whether the number should be rendered as a percentage.
        /// </summary>
        Percentage,

        /// <summary>
        /// The number of lines to use when rendering a string parameter.
        /// </summary>
        NumberOfLines,

        /// <summary>
        /// Whether the trustee parameter can only contain users.
        /// </summary>
        UsersOnly,

        /// <summary>
        /// Whether the date parameter should render as a date expression.
        /// </summary>
        IsDate,

        /// <summary>
        /// A semi-colon delimited list of values to use in a choice or trustee parameter.
        /// </summary>
        Choices,

        /// <summary>
        /// Whether the number parameter should be an integer.
        /// </summary>
        Integer,

        /// <summary>
        /// The foreground color to use to render a header.
        /// </summary>
        ForeColor,

        /// <summary>
        /// The backgroud color to use to render a header.
        /// </summary>
        BackColor,

        /// <summary>
        /// Whether the edges of the header should be rounded, rather than square.
        /// </summary>
        RoundedEdges,

        /// <summary>
        /// The image to display in a header.
        /// </summary>
        Image,

        /// <summary>
        /// Whether the parameter should be rendered.
        /// </summary>
        Hidden,

        /// <summary>
        /// A semi-colon delimited list of default values for a choice parameter.
        /// </summary>
        CustomValues,

        /// <summary>
        /// Determines the style a checkbox or radio button list box should be rendered as instead of the default drop down list.
        /// </summary>
        ChoiceStyle
    }
}
