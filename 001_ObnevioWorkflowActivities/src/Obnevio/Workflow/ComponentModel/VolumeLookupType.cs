/*
 * Volume lookup choices; None is hidden from property browsers, leaving FindByName and
 * UseParentVolume selectable.
 */
using System.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
	public enum VolumeLookupType
	{
		[Browsable(false)]
		None = 0,
		[SRDisplayName("VolumeLookupType_ByName")]
		FindByName = 1,
		[SRDisplayName("VolumeLookupType_ParentVolume")]
		UseParentVolume = 2,
    }
}
