using System;
using System.Linq;

namespace Obnevio.Workflow.Activities.Formula.Parser
{
    /// <summary>
    /// Meta types are used to annotate the Formula tokens
    /// to allow multiple choices for a given token.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class MetaTypeAttribute:Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <c>MetaTypeArributes</c> class.
        /// </summary>
        /// <param name="metaType">The member meta type.</param>
        public MetaTypeAttribute(TokenMetaTypes metaType)
        {
            // The attribute only records the meta type; whatever reads it decides how multiple
            // choices are offered.
            this.MetaType = metaType;
        }
        
        /// <summary>
        /// Gets or sets the MetaType.
        /// </summary>
        public TokenMetaTypes MetaType { get; set; }
    }
}
