using System;
using System.Globalization;
namespace Obnevio.Workflow.ComponentModel
{
	/// <summary>
	/// Server string option attribute.
	/// </summary>
	sealed class WorkflowServerStringOptionAttribute : WorkflowServerOptionAttribute
	{
		/// <summary>
		/// Default value.
		/// </summary>
		private string defaultValue;

		#region Constructors

		/// <summary>
		/// Default constructor (sets default value to empty string).
		/// </summary>
		public WorkflowServerStringOptionAttribute() :
			base()
		{
			// Without an argument, the default is the empty string rather than null.
			this.defaultValue = String.Empty;
		}

		/// <summary>
		/// Specialized constructor that takes a default value.
		/// </summary>
		public WorkflowServerStringOptionAttribute(string defaultValue) :
			base()
		{
			this.defaultValue = defaultValue;
		}
		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Default value.
		/// </summary>
		public string DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
		#endregion Public Properties

		#region WorkflowServerOptionAttribute Members

		/// <summary>
		/// Returns the default value.
		/// </summary>
		/// <returns>The default value.</returns>
		public override object GetDefaultValue()
		{
			return defaultValue;
		}

		/// <summary>
		/// Converts from string.
		/// </summary>
		/// <param name="stringValue">String representation of data.</param>
		/// <returns>Data in the correct type.</returns>
		public override object ConvertFromString(string stringValue)
		{
			return stringValue;
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <param name="value">Typed value.</param>
		/// <returns>String representation of value.</returns>
		public override string ConvertToString(object value)
		{
			if (value is string)
			{
				return (string)value;
			}
			else
			{
				// Convert.ToString returns an empty string for null, so ConvertToString never
				// returns null.
				return Convert.ToString(value);
			}
		}
		#endregion WorkflowServerOptionAttribute Members
	}

	/// <summary>
	/// Server bool option attribute.
	/// </summary>
	sealed class WorkflowServerBoolOptionAttribute : WorkflowServerOptionAttribute
	{
		/// <summary>
		/// Default value.
		/// </summary>
		private bool defaultValue;

		#region Constructors

		/// <summary>
		/// Default constructor that takes a default value.
		/// </summary>
		public WorkflowServerBoolOptionAttribute(bool defaultValue) :
			base()
		{
			this.defaultValue = defaultValue;
		}
		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Default value.
		/// </summary>
		public bool DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
		#endregion Public Properties

		#region WorkflowServerOptionAttribute Members

		/// <summary>
		/// Returns the default value.
		/// </summary>
		/// <returns>The default value.</returns>
		public override object GetDefaultValue()
		{
			return defaultValue;
		}

		/// <summary>
		/// Converts from string.
		/// </summary>
		/// <param name="stringValue">String representation of data.</param>
		/// <returns>Data in the correct type.</returns>
		public override object ConvertFromString(string stringValue)
		{
			bool value;
			// Unparseable text, including null, falls back to the configured default instead of
			// throwing. Only "true" and "false" parse, in any letter case and with surrounding
			// whitespace allowed.
			if (!bool.TryParse(stringValue, out value))
				value = defaultValue;

			return value;
		}

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <param name="value">Typed value.</param>
		/// <returns>String representation of value.</returns>
		public override string ConvertToString(object value)
		{
            if (value is bool)
            {
                return Convert.ToString(value);
            }
            else if (value is string)
            {
                // The round trip through bool normalizes text such as "TRUE" to "True". Text that
                // is not a boolean throws FormatException here.
                return Convert.ToString(Convert.ToBoolean(value));
            }
            else
            {
                throw new System.InvalidCastException("The value is not a boolean.");
            }
		}
		#endregion WorkflowServerOptionAttribute Members
	}

	/// <summary>
	/// Server int option attribute.
	/// </summary>
	sealed class WorkflowServerIntOptionAttribute : WorkflowServerOptionAttribute
	{
		/// <summary>
		/// Default value.
		/// </summary>
		private int defaultValue;

		/// <summary>
		/// Min value.
		/// </summary>
		private int minValue = int.MinValue;

		/// <summary>
		/// Max value.
		/// </summary>
		private int maxValue = int.MaxValue;

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public WorkflowServerIntOptionAttribute(int defaultValue) :
			base()
		{
			this.defaultValue = defaultValue;
		}
		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Min value.
		/// </summary>
		public int Min
		{
			get { return minValue; }
			set { minValue = value; }
		}

		/// <summary>
		/// Max value.
		/// </summary>
		public int Max
		{
			get { return maxValue; }
			set { maxValue = value; }
		}

		/// <summary>
		/// Default vale.
		/// </summary>
		public int Default
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
		#endregion Public Properties

		#region WorkflowServerOptionAttribute Members

		/// <summary>
		/// Returns a default value.
		/// </summary>
		/// <returns>The default value.</returns>
		public override object GetDefaultValue()
		{
			return defaultValue;
		}

		/// <summary>
		/// Converts from string.
		/// </summary>
		/// <param name="stringValue">String representation of data.</param>
		/// <returns>Data in the correct type.</returns>
		public override object ConvertFromString(string stringValue)
		{
			int value;
			// NumberStyles.Any with the invariant culture accepts forms such as "1,000" or "(5)".
			// On failure, including overflow, the default is used.
			if (!Int32.TryParse(stringValue, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
				value = defaultValue;

			return value;
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <param name="value">Typed value.</param>
		/// <returns>String representation of value.</returns>
		public override string ConvertToString(object value)
		{
            if (value is int)
            {
                // This uses the current culture. ConvertFromString parses with the invariant
                // culture, so the two may not round-trip under some cultures.
                return Convert.ToString(value);
            }
            else
            {
                throw new System.InvalidCastException("The value is not an integer.");
            }
		}

		/// <summary>
		/// Verify the value with min and max values.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>Value according to min and max values.</returns>
		public override object CheckValue(object value)
		{
			// The unboxing cast throws InvalidCastException unless the value is a boxed int.
			// Out-of-range values are clamped rather than rejected, for example 150 with Max=100
			// gives 100.
			int checkValue = (int)value;
			if (checkValue < minValue)
				return minValue;
			else if (checkValue > maxValue)
				return maxValue;
			// The original boxed object is returned when it is in range.
			return value;
		}
		#endregion WorkflowServerOptionAttribute Members
	}

	/// <summary>
	/// Server double option attribute.
	/// </summary>
	sealed class WorkflowServerDoubleOptionAttribute : WorkflowServerOptionAttribute
	{
		/// <summary>
		/// Default value.
		/// </summary>
		private double defaultValue;

		/// <summary>
		/// Min value.
		/// </summary>
		private double minValue = double.MinValue;

		/// <summary>
		/// Max value.
		/// </summary>
		private double maxValue = double.MaxValue;

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public WorkflowServerDoubleOptionAttribute(double defaultValue) :
			base()
		{
			this.defaultValue = defaultValue;
		}
		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Min value.
		/// </summary>
		public double Min
		{
			get { return minValue; }
			set { minValue = value; }
		}

		/// <summary>
		/// Max value.
		/// </summary>
		public double Max
		{
			get { return maxValue; }
			set { maxValue = value; }
		}

		/// <summary>
		/// Default value.
		/// </summary>
		public double Default
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
		#endregion Public Properties

		#region WorkflowServerOptionAttribute Members

		/// <summary>
		/// Returns a default value.
		/// </summary>
		/// <returns>The default value.</returns>
		public override object GetDefaultValue()
		{
			return defaultValue;
		}

		/// <summary>
		/// Convert from string.
		/// </summary>
		/// <param name="stringValue">String representation of data.</param>
		/// <returns>Data in the correct type.</returns>
		public override object ConvertFromString(string stringValue)
		{
			double value;
			// On a failed parse the default is returned as it is, not checked against Min and Max.
			if (!double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
				return defaultValue;

			return value;
		}

		/// <summary>
		/// Converts to string.
		/// </summary>
		/// <param name="value">Typed value.</param>
		/// <returns>String representation of value.</returns>
		public override string ConvertToString(object value)
		{
            if (value is double)
            {
                // This uses the invariant culture, so the text reads back the same way through
                // the invariant-culture parse above.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new System.InvalidCastException("The value is not a double.");
            }
		}

		/// <summary>
		/// Verify the value with min and max values.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>Value according to min and max values.</returns>
        public override object CheckValue(object value)
        {
            double checkValue = (double)value;
            // NaN fails both comparisons, so it passes through unclamped.
            if (checkValue < minValue)
                return minValue;
            else if (checkValue > maxValue)
                return maxValue;
            return value;
        }
		#endregion WorkflowServerOptionAttribute Members
	}

	/// <summary>
	/// Server option attribute. Derive a subclass of this class to create an option type attribute.
	/// </summary>
	public abstract class WorkflowServerOptionAttribute : Attribute
	{
		/// <summary>
		/// Returns the default value.
		/// </summary>
		/// <returns>The default value.</returns>
		public abstract object GetDefaultValue();

		/// <summary>
		/// Convert string.
		/// </summary>
		/// <param name="stringValue">String representation of data.</param>
		/// <returns>Data in the correct type.</returns>
		public abstract object ConvertFromString(string stringValue);

		/// <summary>
		/// Convert to string.
		/// </summary>
		/// <param name="value">Typed value.</param>
		/// <returns>String representation of value.</returns>
		public abstract string ConvertToString(object value);

		/// <summary>
		/// Values are cached by default.
		/// </summary>
		private bool cacheValue = true;
		/// <summary>
		/// Should the value provider cache the value
		/// </summary>
		public bool CacheValue
		{
			get
			{
				return cacheValue;
			}
			set
			{
				this.cacheValue = value;
			}
		}

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		protected WorkflowServerOptionAttribute()
		{
		}

		/// <summary>
		/// Constructor to allow setting a special row name.
		/// </summary>
		protected WorkflowServerOptionAttribute(string rowName)
		{ this.rowName = rowName; }
		#endregion Constructors

		#region Public Properties

		/// <summary>
		/// Name of the row in the database.
		/// </summary>
		public string RowName
		{
			get { return rowName; }
			set { rowName = value; }
		}

		/// <summary>
		/// Returns the row name as a string. This field can be overriden by a row name specified
		/// in an attribute.
		/// </summary>
		/// <param name="optionType">Server option type.</param>
		/// <returns>Row name as a string.</returns>
		public virtual string GetRowName(WorkflowServerOptionType optionType)
		{
			// Without an explicit row name, the enum member's name is used as the database row
			// key, so renaming an enum member moves the option to a different row.
			if (string.IsNullOrEmpty(rowName))
				return optionType.ToString();
			else
				return rowName;
		}

		/// <summary>
		/// Determines whether the option is used for the workflow object (Workflow, Instace, Business Instance).
		/// </summary>
		public bool IsWorkflowOption
		{
			get { return isWorkflowOption; }
			set { isWorkflowOption = value; }
		}

		/// <summary>
		/// Determines whether the option is used for the subscriber object (Server, User).
		/// </summary>
		public bool IsSubscriberOption
		{
			get { return isSubscriberOption; }
			set { isSubscriberOption = value; }
		}

        /// <summary>
        /// Checks to ensure options are configured within the valid range.
        /// </summary>
        /// <param name="value">The option to be checked.</param>
        /// <returns>An object that represents the verified option.</returns>
        public virtual object CheckValue(object value)
        {
            return value;
        }

		/// <summary>
		/// Row name where option is stored.
		/// </summary>
		string rowName;

		/// <summary>
		/// Indicates whether the option is a Workflow option.
		/// </summary>
		bool isWorkflowOption;

		/// <summary>
		/// Indicates whether the option is a Subscriber option.
		/// </summary>
		bool isSubscriberOption;
		#endregion Public Properties
	}
}
