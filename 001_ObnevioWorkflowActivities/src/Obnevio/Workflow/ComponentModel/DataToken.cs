using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A column of the data set an activity produces, offered as a token to activities bound to it.</summary>
    public class DataToken
    {
        public DataToken(string columnName, Type type, string displayName = null, TokenMetaTypes metaTypes = TokenMetaTypes.Empty)
        {
            this.ColumnName = columnName;
            this.Type = type;
            this.DisplayName = displayName ?? columnName;
            this.MetaTypes = metaTypes;
        }

        public string ColumnName { get; private set; }

        public Type Type { get; private set; }

        public string DisplayName { get; private set; }

        public TokenMetaTypes MetaTypes { get; private set; }

        /// <summary>Whether the column holds several values per row.</summary>
        public bool IsMultiValued { get; set; }
    }

    /// <summary>An activity proxy whose result set's columns become tokens of the activities bound to it.</summary>
    public interface ISupportDataTokens
    {
        List<DataToken> GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo cultureInfo);
    }
}
