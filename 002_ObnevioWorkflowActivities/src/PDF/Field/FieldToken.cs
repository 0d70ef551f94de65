using System;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF.Field
{
    /// <summary>
    /// Proxy Class for Field Token
    /// Used ONLY for the UI field picker
    /// does NOT get added to the activity's token collection
    /// </summary>
    public class FieldToken : IProxyToken
    {
        /// <summary>
        /// Proxy cotnstructor for field token
        /// </summary>
        /// <param name="tokenName"></param>
        /// <param name="guid"></param>
        /// <param name="tokenMetaTypes"></param>
        public FieldToken(string tokenName, Guid guid, TokenMetaTypes tokenMetaTypes)
        {
            this.Name = tokenName;
            this.TokenId = guid;
            this.MetaTypes = tokenMetaTypes;
        }

        #region IProxyToken Members
        
        /// <summary>
        /// Gets and sets the Name of the field token
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// ALways returns false
        /// </summary>
        public bool GlobalToken
        {
            // A field token is always local to its activity and never global.
            get { return false; }
        }

        /// <summary>
        /// Gets and sets the meta types for the field token
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the token ID for the token
        /// </summary>
        public Guid TokenId
        {
            get;
            set;
        }

        #endregion
    }
}
