/*
 * Lists the comparison operators an entry condition can use, each tagged with a display-name key.
 * The first eight members repeat StringConditionOperator in the same order and values, and the
 * ordered comparisons and emptiness tests are added after them.
 */
namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum EntryConditionOperator
    {
        [SRDisplayName("EqualsOperator")]
        Equals,
        [SRDisplayName("DoesNotEqual")]
        DoesNotEqual,
        [SRDisplayName("StartsWith")]
        StartsWith,
        [SRDisplayName("EndsWith")]
        EndsWith,
        [SRDisplayName("Contains")]
        Contains,
        [SRDisplayName("DoesNotStartWith")]
        DoesNotStartWith,
        [SRDisplayName("DoesNotEndsWith")]
        DoesNotEndsWith,
        [SRDisplayName("DoesNotContains")]
        DoesNotContains,
        /// <summary>
        /// The members from GreaterThan through IsNotEmpty have no counterpart in
        /// StringConditionOperator. As a result, Unknown here is 14, while in the string enum it is
        /// 8.
        /// </summary>
        [SRDisplayName("GreaterThan")]
        GreaterThan,
        [SRDisplayName("LessThan")]
        LessThan,
        [SRDisplayName("GreaterThanOrEqualTo")]
        GreaterThanOrEqualTo,
        [SRDisplayName("LessThanOrEqualTo")]
        LessThanOrEqualTo,
        [SRDisplayName("IsEmpty")]
        IsEmpty,
        [SRDisplayName("IsNotEmpty")]
        IsNotEmpty,
        [SRDisplayName("Unknown")]
        Unknown
    }
}
