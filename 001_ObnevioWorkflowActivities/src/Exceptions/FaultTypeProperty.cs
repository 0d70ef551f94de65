using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Exceptions.UI;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Represents a fault type and display name pair.
    /// </summary>
    [EditControl(typeof(FaultTypeEditControlEx))]
    public sealed class FaultTypeProperty : ICloneable, IEquatable<FaultTypeProperty>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FaultTypeProperty"/>.
        /// </summary>
        /// <param name="faultType">The assembly qualified full name of the fault type.</param>
        /// <param name="displayName">The name displayed for the fault type.</param>
        public FaultTypeProperty(string faultType, string displayName)
        {
            FaultType = faultType;
            FaultTypeDisplay = displayName;
        }

        /// <summary>
        /// The assembly qualified full name of the fault type.
        /// </summary>
        public string FaultType { get; set; }

        /// <summary>
        /// The name displayed for the fault type.
        /// </summary>
        public string FaultTypeDisplay { get; set; }

        /// <summary>
        /// Indicates whether this instance is equal to another.
        /// </summary>
        /// <param name="other">An <see cref="FaultTypeProperty"/> instance.</param>
        /// <returns>Returns true if the two are equal.</returns>
        public bool Equals(FaultTypeProperty other)
        {
            if (other == null)
            {
                return false;
            }

            // Both the type name and the display name must match, so the same type with a
            // different display text counts as a change.
            return string.Equals(FaultType, other.FaultType)
                && string.Equals(FaultTypeDisplay, other.FaultTypeDisplay);
        }

        /// <summary>
        /// Gets a copy of this instance.
        /// </summary>
        /// <returns>Returns a copy of this instance.</returns>
        public object Clone()
        {
            // The copy gets the same two strings, so edits to the clone's properties never touch
            // the original.
            return new FaultTypeProperty(FaultType, FaultTypeDisplay);
        }
    }
}
