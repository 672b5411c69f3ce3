/*
 * Embedded COM enum, matched to its type library by the TypeIdentifier scope and name; its only
 * member is cirUnused.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[Guid("6C962202-5635-4F42-8BDE-45F2F96A9763")]
	[TypeIdentifier("49A23F8B-91B7-49AB-8DC3-8E4F56FCB17A", "SNAGITLib.componentInitializeType")]
	public enum componentInitializeType
	{
		cirUnused
	}
}
