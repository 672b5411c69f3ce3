/*
 * Imported COM interface holding the image output file type and the options object for that type;
 * both can be read and replaced.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[ComImport]
	[Guid("54D2C93D-CC52-4BCF-9C19-F5247D4EFE5A")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISnagItOutputImageOptions
	{
		snagImageFileType FileType
		{
			get;

			[param: In]
			set;
		}

		ISnagItImageFileTypeOptions FileTypeOptions
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;

			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}
	}
}
