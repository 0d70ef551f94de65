/*
 * An entry condition that compares an entry's PageCount with the condition's Value using a numeric
 * operator. Its operator defaults to Equals.
 */
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [ComVisible(false)]
    public class EntryPageCountCondition : EntryConditionBase
    {
        public EntryPageCountCondition()
        {
            this.Operator = EntryConditionOperator.Equals;
        }

        public override EntryConditionType ConditionType
        {
            get { return EntryConditionType.PageCount; }
        }

        public override bool EvaluteAgainst(IEntryFilterData value, bool ignoreCase)
        {
            int pageCount = value.PageCount;
            int expectedCount;
            // Value may hold an int directly or any object whose text parses as one; for example,
            // the string "5" gives 5.
            if (Value is int)
            {
                expectedCount = (int)Value;
            }
            else if (!int.TryParse(Value.ToString(), out expectedCount))
            {
                // A value that does not parse becomes -1. With GreaterThan, for example, every
                // page count of 0 or more then passes.
                expectedCount = -1;
            }
            switch (Operator)
            {
                case EntryConditionOperator.Equals:
                    return (pageCount == expectedCount);

                case EntryConditionOperator.LessThan:
                    return (pageCount < expectedCount);

                case EntryConditionOperator.LessThanOrEqualTo:
                    return (pageCount <= expectedCount);

                case EntryConditionOperator.GreaterThan:
                    return (pageCount > expectedCount);

                case EntryConditionOperator.GreaterThanOrEqualTo:
                    return (pageCount >= expectedCount);

                case EntryConditionOperator.DoesNotEqual:
                    return (pageCount != expectedCount);
            }
            // Operators not listed above, such as the string operators, make the condition pass
            // rather than fail.
            return true;
        }
    }
}
