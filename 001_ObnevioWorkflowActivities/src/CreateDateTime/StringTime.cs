/*
 * Holds a time as free text, possibly containing tokens, which the module resolves and parses when
 * the workflow runs.
 */
using System;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    [Serializable()]
    [PrimitiveSerializable()]
    [MemberwiseSerializable()]
    public class StringTime : ITime, ICloneable, IEquatable<ITime>
    {
        #region Public

        public StringTime()
        {
            // A new instance starts with a token built from the TimeToken resource, so by default
            // the time comes from that token.
            this.time = TokenParser.CreateToken(Resources.TimeToken);
        }

        public StringTime(string time)
        {
            this.time = time;
        }


        public string Time
        {
            get { return this.time; }
            set { this.time = value; }
        }

        #endregion

        #region ITime implementation

        /// <summary>
        /// The layout flag is ignored and the summary is the raw text.
        /// </summary>
        public string GetSummary(bool verticalLayout)
        {
            return this.Time;
        }

        public override string ToString()
        {
            return this.GetSummary(true);
        }

        /// <summary>
        /// Both culture methods leave the text untouched; the invariant form returns this same
        /// instance.
        /// </summary>
        public void SetValueWithCurrentCulture()
        {
        }

        public ITime SetValueWithInvariantCulture()
        {
            return this;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new StringTime(this.Time);
        }

        #endregion

        #region IEquatable<ITime> Members

        public bool Equals(ITime other)
        {
            // Equal only to another StringTime whose text matches by ordinal comparison; other
            // ITime kinds never compare equal.
            return (other is StringTime) && (this.Time == ((StringTime)other).Time);
        }

        #endregion

        #region Private

        private string time;

        #endregion
    }
}
