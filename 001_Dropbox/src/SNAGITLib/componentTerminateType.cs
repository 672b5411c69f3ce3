/*
 * Reason passed to TerminateComponent; by implicit numbering ctrHostShutdown is 0 and
 * ctrPackageUninstall is 1.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[Guid("DC65AC70-E543-4FC5-AF27-4106487B6834")]
	[TypeIdentifier("49A23F8B-91B7-49AB-8DC3-8E4F56FCB17A", "SNAGITLib.componentTerminateType")]
	public enum componentTerminateType
	{
		ctrHostShutdown,
		ctrPackageUninstall
	}
}
