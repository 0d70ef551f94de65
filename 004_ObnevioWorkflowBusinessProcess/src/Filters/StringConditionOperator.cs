/*
 * String comparison operators with display-name keys. Equals (0) through DoesNotContains (7) match
 * EntryConditionOperator by name and value, but Unknown is 8 here, so converting by number alone
 * turns it into GreaterThan there.
 */
namespace Obnevio.Workflow.BusinessProcess.Filters
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum StringConditionOperator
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
        [SRDisplayName("Unknown")]
        Unknown
    }
}
