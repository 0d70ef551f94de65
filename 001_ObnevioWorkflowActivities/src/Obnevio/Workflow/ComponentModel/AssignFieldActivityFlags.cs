/*
 * Combinable bit flags stored in one byte; None means no option set.
 */
using System;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
	[Serializable]
	[System.Flags]
	public enum AssignFieldActivityFlags : byte
	{
		None = 0x0,
		MultiValued = 0x1,
		Append = 0x2,
		Supplemental = 0x4
	}
}
