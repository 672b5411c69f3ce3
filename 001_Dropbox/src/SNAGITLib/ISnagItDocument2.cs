/*
 * Imported COM interface that extends ISnagItDocument with a read-only DocumentPath, marshalled
 * from a BSTR into a .NET string.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[ComImport]
	[Guid("16AC1986-45CA-410B-8CDE-42A56C865DD8")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISnagItDocument2 : ISnagItDocument
	{
		string DocumentPath
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
