using Obnevio.Workflow.BusinessProcess.Filters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Obnevio.Workflow.BusinessProcess
{
    /// <summary>
    /// The JsFilterCompiler class compiles entry filters into a JavaScript function literal.
    /// </summary>
    class JsFilterCompiler
    {
        /// <summary>
        /// Generates JavaScript function literal that determines whether an entry matches
        /// the specified entry filters.
        /// </summary>
        /// <param name="entryFilters">The entry filters used to generate the JavaScript code.</param>
        /// <returns>The resulting JavaScript function.</returns>
        public string Compile(Obnevio.Workflow.BusinessProcess.Filters.EntryFilters entryFilters)
        {
            // Output looks like function(entry) {return (Equals(entry.Name, "a") && ...);}, which
            // depends on JavaScript helpers named after each operator.
            var conditions = entryFilters.EntryConditions;
            StringBuilder code = new StringBuilder();
            code.Append("function(entry) {");
            // No conditions means every entry passes; the root Negated flag is ignored in that
            // case.
            if (conditions.Count == 0)
            {
                code.Append("return true");
            }
            else
            {
                code.Append("return ");
                code.Append(this.Compile(conditions, entryFilters.Conjunction, entryFilters.Negated));
            }
            code.Append(";}");

            return code.ToString();
        }

        private string Compile(List<EntryConditionBase> conditions, bool conjunction, bool negated)
        {
            // Negation wraps the whole group: "!(a || b)". An empty group becomes "(true)", or
            // "!(true)" when negated.
            string notStr = negated ? "!" : "";
            string code = notStr + "(";

            if (conditions.Count == 0)
            {
                code += "true";
            }
            else
            {
                string joinStr = conjunction ? " && " : " || ";

                bool isFirst = true;
                foreach (var condition in conditions)
                {
                    // Conjunction
                    if (!isFirst)
                    {
                        code += joinStr;
                    }


                    // Compile the condition
                    bool needsCompile = true;
                    if (condition.ConditionType == EntryConditionType.Composite)
                    {
                        CompositeEntryCondition composite = (CompositeEntryCondition)condition;
                        code += this.Compile(composite.EntryConditions, composite.Conjunction, composite.Negated);
                        needsCompile = false;
                    }
                    // This is embedded document and shortcut strings seem to be different
                    // This allows queries to work with Document and DocumentShortcut or Shortcut
                    // depending on how the queries was formed.  If you don't do this then
                    // documents and shortcuts are never compared.
                    else if (condition.ConditionType == EntryConditionType.Type && (string)condition.Value == "Shortcut")
                    {
                        if (condition.Operator == EntryConditionOperator.Equals)
                        {
                            code += compileStrange1(condition);
                            needsCompile = false;
                        }
                        else if (condition.Operator == EntryConditionOperator.DoesNotEqual)
                        {
                            code += compileStrange2(condition);
                            needsCompile = false;
                        }
                    }
                    if (needsCompile)
                    {
                        code += compile(condition);
                    }
                    isFirst = false;
                }
            }
            return code + ")";
        }

        private string compile(EntryConditionBase condition)
        {
            // Operator and type are written as their enum names, so each one has to match a
            // JavaScript helper name and an entry property name.
            return condition.Operator + "(entry." + condition.ConditionType + ", " + Serialize(condition.Value) + ")";
        }

        private string compileStrange1(EntryConditionBase condition)
        {
            return  "Contains(entry." + condition.ConditionType + ", " + Serialize(condition.Value) + ")";
        }

        private string compileStrange2(EntryConditionBase condition)
        {
            return  "DoesNotContains(entry." + condition.ConditionType + ", " + Serialize(condition.Value) + ")";
        }

        /// <summary>
        /// Serializes a string back into its JavaScript literal form. For example:
        /// 'Hello World' becomes '"Hello World"'
        /// </summary>
        /// <param name="value">The string to be "JavaScript serialized".</param>
        /// <returns>The JavaScript serialized string.</returns>
        private static string Serialize(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var ch in value)
            {
                if (char.IsLetterOrDigit(ch) || ch == ' ')
                {
                    sb.Append(ch);
                }
                else
                {
                    sb.AppendFormat(@"\u{0:x4}", (int)ch);
                }
            }
            return '\"' + sb.ToString() + '\"';
        }

        /// <summary>
        /// Serializes a Javascript value
        /// </summary>
        /// <param name="value">The value to be serialized.</param>
        /// <returns>The JavaScript serialized string.</returns>
        private static string Serialize(object value)
        {
            if (value is string)
            {
                return Serialize((string)value);
            }
            else
            {
                // Values that are not strings, such as numbers, are emitted as raw text using
                // invariant-culture formatting.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

    }
}
