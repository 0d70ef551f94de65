using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// A representation of a Date as a string.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class StringDate : IDate, ICloneable, IEquatable<IDate>
    {
        /// <summary>
        /// The string date value.
        /// </summary>
        private string date;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringDate"/> class.
        /// </summary>
        public StringDate()
        {
            // Defaults to a token placeholder rather than a literal date.
            date = TokenParser.CreateToken(Resources.DateToken);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringDate"/> class.
        /// </summary>
        public StringDate(string date)
        {
            this.date = date;
        }

        /// <summary>
        /// Gets and sets the Date as a string.
        /// </summary>
        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        #region IDate Members

        /// <summary>
        /// Gets a summary of the Date.
        /// </summary>
        /// <returns>A summary string.</returns>
        public string GetSummary(bool verticalLayout)
        {
            return Date;
        }

        /// <summary>
        /// A summary of the Date.
        /// </summary>
        /// <returns>A summary string.</returns>
        public override string ToString()
        {
            return GetSummary(true);
        }

        /// <summary>
        /// Sets the value of each component of a date with the current culture.
        /// </summary>
        public void SetValueWithCurrentCulture()
        {
        }

        /// <summary>
        /// Sets the value of each component of a date with the invariant culture.
        /// </summary>
        public IDate SetValueWithInvariantCulture()
        {
            // Returns this same instance rather than a copy, so any change to the result also
            // changes the original.
            return this;
        }

        #endregion IDate Members

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public object Clone()
        {
            return new StringDate(Date);
        }

        #endregion ICloneable Members

        #region IEquatable<IDate> Members

        /// <summary>
        /// Check if this IDate instance equals the incoming other IDate.
        /// </summary>
        /// <param name="other">The IDate instance to compare with.</param>
        /// <returns>True if other equals this instance, false otherwise.</returns>
        public bool Equals(IDate other)
        {
            if (other as StringDate != null)
            {
                return this.Date == ((StringDate)other).Date;
            }

            return false;
        }

        #endregion IEquatable<IDate> Members
    }
}
