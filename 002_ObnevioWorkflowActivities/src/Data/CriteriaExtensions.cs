/*
 * Compares data-source criteria by value: a Criteria with its custom query and parameters, its
 * Table and that table's Columns, and each Criterion with its Column. Each overload treats two
 * nulls as equal and exactly one null as unequal. It then checks fields in a fixed order and
 * returns false at the first difference. Collections are compared by position, so the same items
 * in another order count as unequal. The criteria editor uses the top overload to decide whether a
 * dialog result changed the value.
 */
using Obnevio.Project.Data;

namespace Obnevio.Workflow.Activities.Data
{
    internal static class CriteriaExtensions
    {
        /// <summary>
        /// Whether this <see cref="Criteria"/> instance is equal to the specified other instance.
        /// </summary>
        internal static bool IsEqualTo(this Criteria item, Criteria other)
        {
            if (item is null && other is null)
                return true;
            // Reached only when at least one side is non-null, so a true result here means exactly
            // one is null; past this check both are safe to dereference.
            if ((item is null) != (other is null))
                return false;

            if (item.IsEmpty != other.IsEmpty)
                return false;
            if (item.IsReadOnly != other.IsReadOnly)
                return false;
            if (item.HasCustomQuery != other.HasCustomQuery)
                return false;
            if (item.IsCreateIdentityTokenEnabled != other.IsCreateIdentityTokenEnabled)
                return false;
            // string.Equals on two strings is ordinal and case-sensitive, and two null queries
            // compare equal.
            if (!string.Equals(item.CustomCriteriaQuery, other.CustomCriteriaQuery))
                return false;

            if (item.HasCustomQueryParameters != other.HasCustomQueryParameters)
                return false;
            // The previous check made the flags equal, so parameter lists are compared only when
            // both sides have them; with the flag off, any difference in the lists is ignored.
            if (item.HasCustomQueryParameters)
            {
                if (item.CustomCriteriaParameters.Count != other.CustomCriteriaParameters.Count)
                    return false;

                // Pairwise by index: lists [a, b] and [b, a] fail on the first pair's name even
                // though they hold the same parameters.
                for (int i = 0; i < item.CustomCriteriaParameters.Count; i++)
                {
                    var leftParam = item.CustomCriteriaParameters[i];
                    var rightParam = other.CustomCriteriaParameters[i];
                    if (!string.Equals(leftParam.Name, rightParam.Name) || !string.Equals(leftParam.Value, rightParam.Value) || leftParam.DataType != rightParam.DataType)
                    {
                        return false;
                    }
                }
            }

            var itemTable = item.Table;
            var otherTable = other.Table;
            // Compares the tables' names and columns; two null tables compare equal here.
            if (!itemTable.IsEqualTo(otherTable))
                return false;

            if (item.Count != other.Count)
                return false;
            // Count and the indexer walk the Criterion items held by the Criteria, again strictly
            // by position.
            for (int i = 0; i < item.Count; i++)
            {
                var itemCriterion = item[i];
                var otherCriterion = other[i];
                if (!itemCriterion.IsEqualTo(otherCriterion))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Whether the effective values of this <see cref="Criterion"/> are equal to those of the specified other instance.
        /// </summary>
        /// <remarks>
        /// This method specifically checks the <see cref="Criterion.Value"/>, <see cref="Criterion.Column"/> and <see cref="Criterion.Flags"/> properties.
        /// </remarks>
        internal static bool IsEqualTo(this Criterion criterion, Criterion other)
        {
            if (criterion is null && other is null)
                return true;
            if ((criterion is null) != (other is null))
                return false;

            if (!string.Equals(criterion.Value, other.Value))
                return false;
            // Column is compared by name, marked and read-only state, and type; null columns on
            // both sides count as equal.
            if (!criterion.Column.IsEqualTo(other.Column))
                return false;
            if (criterion.Flags != other.Flags)
                return false;

            return true;
        }

        /// <summary>
        /// Whether the effective values of this <see cref="Table"/> are equal to those of the specified other instance.
        /// </summary>
        internal static bool IsEqualTo(this Table table, Table other)
        {
            if (table is null && other is null)
                return true;
            if ((table is null) || (other is null))
                return false;

            if (!string.Equals(table.Name, other.Name))
                return false;
            if (table.Columns.Count != other.Columns.Count)
                return false;
            // Column order matters: the same columns listed in a different order make the tables
            // unequal.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                var left = table.Columns[i];
                var right = other.Columns[i];
                if (!left.IsEqualTo(right))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Whether the effective values of this <see cref="Column"/> are equal to those of the specified other instance.
        /// </summary>
        internal static bool IsEqualTo(this Column column, Column other)
        {
            if (column is null && other is null)
                return true;
            if (column is null || other is null)
                return false;

            if (!string.Equals(column.Name, other.Name))
                return false;
            // Both flags must match, so two columns that differ only in being marked or read-only
            // are unequal.
            if (column.IsMarked != other.IsMarked || column.ReadOnly != other.ReadOnly)
                return false;
            if (column.Type != other.Type)
                return false;

            return true;
        }
    }
}
