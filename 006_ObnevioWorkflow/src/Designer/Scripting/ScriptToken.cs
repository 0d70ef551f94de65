using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>The value type a script token is registered with; Null is "not chosen".</summary>
    public enum ScriptTokenType
    {
        Null,
        Unknown,
        String,
        Integer,
        Long,
        Number,
        Bool,
        DateTime,
        Object
    }

    /// <summary>A token that a script activity's scripts set, as registered in the script editor.</summary>
    public class ScriptToken : ILfSerializable, IProxyToken
    {
        public ScriptToken()
        {
            TokenId = Guid.NewGuid();
            Advertised = true;
        }

        public Guid TokenId { get; set; }

        public string Name { get; set; }

        public ScriptTokenType TokenType { get; set; }

        /// <summary>Whether the token is offered to the activities after the script.</summary>
        public bool Advertised { get; set; }

        public bool GlobalToken { get; set; }

        public bool Multivalued { get; set; }

        /// <summary>A locked token is kept when the tokens are detected again.</summary>
        public bool Locked { get; set; }

        public TokenMetaTypes MetaTypes { get; set; }

        public Type GetActualTokenType()
        {
            switch (TokenType)
            {
                case ScriptTokenType.String: return typeof(string);
                case ScriptTokenType.Integer: return typeof(int);
                case ScriptTokenType.Long: return typeof(long);
                case ScriptTokenType.Number: return typeof(decimal);
                case ScriptTokenType.Bool: return typeof(bool);
                case ScriptTokenType.DateTime: return typeof(DateTime);
                default: return typeof(object);
            }
        }

        public TokenMetaTypes GetMetaTypes()
        {
            return MetaTypes;
        }

        public TokenMetaFlags GetMetaFlags()
        {
            return Multivalued ? TokenMetaFlags.IsMultivalued : TokenMetaFlags.None;
        }

        /// <summary>A copy with the same id, so that a renamed copy is known as the same token.</summary>
        public ScriptToken Clone()
        {
            return (ScriptToken)MemberwiseClone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            TokenId = new Guid(reader.GetAttribute("Id"));
            Name = reader.GetAttribute("Name");
            TokenType = (ScriptTokenType)Enum.Parse(typeof(ScriptTokenType), reader.GetAttribute("Type"));
            Advertised = XmlConvert.ToBoolean(reader.GetAttribute("Advertised"));
            GlobalToken = XmlConvert.ToBoolean(reader.GetAttribute("Global"));
            Multivalued = XmlConvert.ToBoolean(reader.GetAttribute("Multivalued"));
            Locked = XmlConvert.ToBoolean(reader.GetAttribute("Locked"));
            MetaTypes = (TokenMetaTypes)XmlConvert.ToInt64(reader.GetAttribute("MetaTypes"));
            reader.Skip();
            reader.MoveToContent();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement("ScriptToken");
            writer.WriteAttributeString("Id", TokenId.ToString());
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("Type", TokenType.ToString());
            writer.WriteAttributeString("Advertised", XmlConvert.ToString(Advertised));
            writer.WriteAttributeString("Global", XmlConvert.ToString(GlobalToken));
            writer.WriteAttributeString("Multivalued", XmlConvert.ToString(Multivalued));
            writer.WriteAttributeString("Locked", XmlConvert.ToString(Locked));
            writer.WriteAttributeString("MetaTypes", XmlConvert.ToString((long)MetaTypes));
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Finds the tokens a script sets from the calls of the script base classes that set them
    /// (SetTokenValue, SetActivityTokenValue, SetMultiValueToken, SetMultiValueActivityToken; the legacy SetToken)
    /// with a literal token name.
    /// </summary>
    public class TokenDetector
    {
        private static readonly Regex ScriptCalls = new Regex(@"\b(SetTokenValue|SetActivityTokenValue|SetMultiValueToken|SetMultiValueActivityToken)\s*\(\s*""((?:[^""\\]|\\.)*)""");
        private static readonly Regex LegacyCalls = new Regex(@"\bSetToken\s*\(\s*""((?:[^""\\]|\\.)*)""");

        /// <summary>One token per name (the first call decides), in the order of the calls.</summary>
        public ScriptToken[] GetAllScriptTokens(string code)
        {
            Dictionary<string, ScriptToken> tokens = new Dictionary<string, ScriptToken>(StringComparer.OrdinalIgnoreCase);
            List<ScriptToken> result = new List<ScriptToken>();
            foreach (Match match in ScriptCalls.Matches(code ?? string.Empty))
            {
                string method = match.Groups[1].Value;
                string name = match.Groups[2].Value;
                if (name.Length == 0 || tokens.ContainsKey(name))
                    continue;
                ScriptToken token = new ScriptToken { Name = name, TokenType = ScriptTokenType.Unknown };
                token.GlobalToken = method == "SetTokenValue" || method == "SetMultiValueToken";
                token.Multivalued = method.StartsWith("SetMultiValue", StringComparison.Ordinal);
                tokens.Add(name, token);
                result.Add(token);
            }
            return result.ToArray();
        }

        /// <summary>The activity tokens a script of the earlier single-method form sets with SetToken.</summary>
        public IEnumerable<ScriptToken> GetAllLegacyScriptTokens(string code)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match match in LegacyCalls.Matches(code ?? string.Empty))
            {
                string name = match.Groups[1].Value;
                if (name.Length > 0 && names.Add(name))
                    yield return new ScriptToken { Name = name, TokenType = ScriptTokenType.Unknown };
            }
        }
    }
}
