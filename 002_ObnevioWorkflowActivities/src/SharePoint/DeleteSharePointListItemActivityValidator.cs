/*
 * Adds no checks of its own; all validation comes from the base class.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.SharePoint
{
    internal class DeleteSharePointListItemActivityValidator : TokenValidatorBase
    {
    }
}
