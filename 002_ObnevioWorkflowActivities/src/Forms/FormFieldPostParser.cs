/*
 * Parses multi-line "name = value" text into one ParserLineInfo per input line, resolving each
 * name against a lookup of form attributes built in the constructor. ParseFields drives a per-line
 * state machine whose handler, ParseNewLine, sets each line's Token to Empty, Error or Attribute.
 * It stores either the assigned text or an error message in Value. Bad lines do not stop parsing;
 * their failures are recorded on the lines themselves, and FormatMessage later decorates a message
 * with a line's number and variable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Obnevio.Workflow.Objects.Forms;

namespace Obnevio.Workflow.Activities.Forms
{
    public class FormFieldPostParser
    {
        private enum ParserState
        {
            None,
        }

        /// <summary>
        /// Member lookups use names joined with a backslash, such as "Order\Items", so a member
        /// resolves only if some FormattedAttributeName has exactly that form.
        /// </summary>
        private Dictionary<string, FormAttributeInfo> attributeMap = new Dictionary<string, FormAttributeInfo>();

        /// <summary>
        /// A later attribute with the same formatted name replaces the earlier one. A null name
        /// makes the dictionary indexer throw ArgumentNullException.
        /// </summary>
        public FormFieldPostParser(List<FormAttributeInfo> attributes)
        {
            foreach (var info in attributes)
            {
                string name = info.FormattedAttributeName;
                attributeMap[name] = info;
            }
        }

        public string FormatMessage(string message, ParserLineInfo line)
        {
            var details = new List<string>();
            if (line.LineNumber > 0)
                details.Add(String.Format(Resources.FormFieldParser_Line, line.LineNumber));
            if (line.Variable != null)
                details.Add(String.Format(Resources.FormFieldParser_Variable, line.Variable));
            if (details.Count > 0)
                return String.Format("{0} [{1}]", message, String.Join(",", details));
            else
                return message;
        }

        /// <summary>
        /// Every line, blank ones included, is added, so lines.Count + 1 yields 1-based physical
        /// line numbers. ReadLine splits on \n, \r or \r\n. A null value makes the StringReader
        /// constructor throw ArgumentNullException.
        /// </summary>
        public List<ParserLineInfo> ParseFields(string value)
        {
            // state carries from one line to the next; the value ParseNewLine returns decides how
            // the following line is handled.
            ParserState state = ParserState.None;
            List<ParserLineInfo> lines = new List<ParserLineInfo>();
            using (var streader = new System.IO.StringReader(value))
            {
                string line = streader.ReadLine();
                while (line != null)
                {
                    var parserLine = new ParserLineInfo()
                    {
                        Line = line,
                        LineNumber = lines.Count + 1,
                        Token = ParserToken.Empty
                    };

                    switch (state)
                    {
                        case ParserState.None:
                            {
                                state = ParseNewLine(parserLine);
                                break;
                            }
                        default:
                            throw new InvalidOperationException(Resources.FormFieldParser_UnexpectedState + state);
                    }
                    lines.Add(parserLine);
                    line = streader.ReadLine();
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns the state for the next line. On any failure, Token becomes Error and Value is
        /// overwritten with a message, so Value holds the assigned text only when Token is
        /// Attribute.
        /// </summary>
        private ParserState ParseNewLine(ParserLineInfo currentLine)
        {
            var state = ParserState.None;
            if (string.IsNullOrEmpty(currentLine.Line))
            {
                currentLine.Token = ParserToken.Empty;
                return ParserState.None;
            }

            // Find the equals
            int index = currentLine.Line.IndexOf('=');
            if (index == -1)
            {
                currentLine.Token = ParserToken.Error;
                currentLine.Value = Resources.FormFieldParser_MissingEqualsSign;
                return ParserState.None;
            }

            // Only the first '=' splits the line: "Name = a=b" gives name "Name" and value "a=b".
            // The value is only left-trimmed, so trailing spaces are kept.
            var varName = currentLine.Line.Substring(0, index).Trim();

            currentLine.Value = currentLine.Line.Substring(index + 1).TrimStart();
            var parts = varName.Split('.');
            if (parts.Length == 0)
            {
                currentLine.Token = ParserToken.Error;
                currentLine.Value = Resources.FormFieldParser_MissingVariableName;
                return ParserState.None;
            }

            // Find the variable; this reference might actually be <var>.<memberpath>
            // So we'll try to look for 
            //   varname
            //   varname\membername
            string varNameMaybeWithMemberName = parts[0];
            // Trace for "Order.Total = 5": parts are ["Order", "Total"]. "Order" is tried first,
            // and only if it is unknown and there are exactly two parts is "Order\Total" tried. A
            // three-part name gets no fallback at this step.
            currentLine.Variable = FindVariable(varNameMaybeWithMemberName);
            if (currentLine.Variable == null && parts.Length == 2)
            {
                varNameMaybeWithMemberName = string.Join("\\", parts);
                currentLine.Variable = FindVariable(varNameMaybeWithMemberName);
            }
            if (currentLine.Variable == null)
            {
                currentLine.Token = ParserToken.Error;
                currentLine.Value = String.Format(
                    Resources.FormFieldParser_UnresolvableVariable, varNameMaybeWithMemberName);
                return state;
            }
            if (currentLine.Variable.FieldType == FormFieldType.Unknown)
            {
                currentLine.Token = ParserToken.Error;
                currentLine.Value = string.Format(
                    Resources.FormFieldParser_VariableNotSupported, varNameMaybeWithMemberName);
                return state;
            }
            // Token is set to Attribute before the collection checks, which may still change it to
            // Error.
            currentLine.Token = ParserToken.Attribute;
            bool isCollection = (currentLine.Variable.FieldType == FormFieldType.Collection || currentLine.Variable.FieldType == FormFieldType.Table);
            // A Collection or Table variable must be followed by a member name, so "Items = x" is
            // an error. The whole dotted name is re-resolved with backslashes: "Order.Items.Price"
            // looks up "Order\Items\Price", and Variable becomes that member's attribute.
            if (isCollection)
            {
                if (parts.Length == 1)
                {
                    currentLine.Token = ParserToken.Error;
                    currentLine.Value = Resources.FormFieldParser_CollectionAndTableFieldsNeedVariableNames;
                    return state;
                }
                // memberPath (the parts after the first, e.g. "Items.Price") and memberPathDisplay
                // are used only in error messages.
                string memberPath = string.Join(".", parts, 1, parts.Length - 1).Trim();
                string memberPathPatched = string.Join("\\", parts);
                string memberPathDisplay = string.Join(".", parts);
                currentLine.Variable = FindVariable(memberPathPatched);
                if (currentLine.Variable == null)
                {
                    currentLine.Token = ParserToken.Error;
                    currentLine.Value = string.Format(Resources.FormFieldParser_VariableNotAMember, memberPath, 
                       varNameMaybeWithMemberName);
                    return state;
                }
                if (currentLine.Variable.FieldType == FormFieldType.Unknown)
                {
                    currentLine.Token = ParserToken.Error;
                    currentLine.Value = string.Format(
                        Resources.FormFieldParser_VariableNotSupported, memberPathDisplay);
                    return state;
                }
            }
            return state;
        }

        /// <summary>
        /// True when any of info's choices has a ChoiceValue equal to choice under ordinal string
        /// comparison; false when there are no choices.
        /// </summary>
        private bool IsValidChoice(FormAttributeInfo info, string choice)
        {
            return info.Choices.Any(c => c.ChoiceValue == choice);
        }

        /// <summary>
        /// Returns null when name is absent, because TryGetValue leaves value at its default.
        /// </summary>
        private FormAttributeInfo FindVariable(string name)
        {
            FormAttributeInfo value;
            attributeMap.TryGetValue(name, out value);
            return value;
        }
    }

    /// <summary>
    /// One parsed input line: the raw Line, its 1-based LineNumber, the resolved Variable, the
    /// Token that classifies it, and Value, which holds the text after '=' or an error message.
    /// </summary>
    public class ParserLineInfo
    {
        public FormAttributeInfo Variable { get; set; }

        public string Line { get; set; }
        public int LineNumber { get; set; }
        public ParserToken Token { get; set; }

        public string Value { get; set; }

        public string Warning { get; set; }
    }
}
