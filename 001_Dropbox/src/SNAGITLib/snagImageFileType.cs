/*
 * Image formats with explicit values that leave gaps: siftBMP follows -1, so it is 0; siftTIFF
 * jumps to 2; siftOS2 at 17 makes siftSNAG 25.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[Guid("B98CEF66-B0A7-4A4E-B670-A3EBBFEC62B1")]
	[TypeIdentifier("49A23F8B-91B7-49AB-8DC3-8E4F56FCB17A", "SNAGITLib.snagImageFileType")]
	public enum snagImageFileType
	{
		siftUnknown = -1,
		siftBMP,
		siftTIFF = 2,
		siftJPEG,
		siftGIF,
		siftPNG,
		siftTGA,
		siftRAS,
		siftWMF = 9,
		siftEPS = 11,
		siftOS2 = 17,
		siftWFX,
		siftEMF,
		siftWPG,
		siftPSD,
		siftICO,
		siftCUR,
		siftPDF,
		siftSNAG,
		siftMHT = 27
	}
}
