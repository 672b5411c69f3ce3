/*
 * Video formats: svftUnknown is -1 and svftMP4 follows it as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[Guid("AE9BDC3A-1FFD-4B42-8FAF-B408FCC269B9")]
	[TypeIdentifier("49A23F8B-91B7-49AB-8DC3-8E4F56FCB17A", "SNAGITLib.snagVideoFileType")]
	public enum snagVideoFileType
	{
		svftUnknown = -1,
		svftMP4
	}
}
