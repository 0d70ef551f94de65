using Obnevio.ComponentModel;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// CreateDateTime generic token information.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class CreateDateTimeToken
    {
        /// <summary>
        /// Gets and sets the token name of this information.
        /// </summary>
        private string tokenName;

        /// <summary>
        /// Gets and sets the date of this information.
        /// </summary>
        private IDate date;

        /// <summary>
        /// Gets and sets the time of this information.
        /// </summary>
        private ITime time;
                
        /// <summary>
        /// Gets and sets the adjustments to this instance.
        /// </summary>
        private List<Adjustment> adjustments;

        /// <summary>
        /// Initializes a new instance of the CreateDateTimeToken class.
        /// </summary>
        public CreateDateTimeToken()
        {
            // Date, time and adjustments start as null, so callers must check them before use.
            tokenName = string.Empty;
            date = null;
            time = null;
            adjustments = null;
        }

        /// <summary>
        /// Initializes a new instance of the CreateDateTimeToken class.
        /// </summary>
        /// <param name="tokenName">The token name.</param>
        /// <param name="date">The date.</param>
        /// <param name="time">The time.</param>
        /// <param name="adjustments">The adjustments.</param>
        public CreateDateTimeToken(string tokenName, IDate date, ITime time, List<Adjustment> adjustments)
        {
            this.tokenName = tokenName;
            this.date = date;
            this.time = time;
            this.adjustments = adjustments;
        }

        /// <summary>
        /// Gets and sets the token name of this information.
        /// </summary>
        public string TokenName
        {
            get { return tokenName; }
            set { tokenName = value; }
        }

        /// <summary>
        /// Gets and sets the date of this information.
        /// </summary>
        public IDate Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Gets and sets the time of this information.
        /// </summary>
        public ITime Time
        {
            get { return time; }
            set { time = value; }
        }

        /// <summary>
        /// Gets and sets the adjustments to this instance.
        /// </summary>
        public List<Adjustment> Adjustments
        {
            get { return adjustments; }
            set { adjustments = value; }
        }
    }
}
