/*
 * Three choices numbered 0 to 2, with CreateIt as the zero default.
 */
namespace Obnevio.Workflow.ComponentModel
{
	public enum EntryPathValidation
	{
		CreateIt = 0,
		CreateAndReport,
		Abort
	}
}
