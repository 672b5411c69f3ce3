/*
 * COM enum of document kinds: sdtImage is 0 and sdtVideo is 1.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[Guid("8B281084-D9BB-4DFF-8FAD-6CC6B357828D")]
	[TypeIdentifier("49A23F8B-91B7-49AB-8DC3-8E4F56FCB17A", "SNAGITLib.snagDocumentType")]
	public enum snagDocumentType
	{
		sdtImage,
		sdtVideo
	}
}
