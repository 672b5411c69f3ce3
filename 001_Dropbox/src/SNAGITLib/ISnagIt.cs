/*
 * Imported COM interface that exposes the host's selected document, its current output options
 * (readable and settable) and its top-level window handle as an int.
 */
using System;
using System.Runtime.InteropServices;

namespace SNAGITLib
{
	[ComImport]
	[Guid("196850D8-4440-4394-B59F-9F78288EDB7C")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISnagIt
	{
		ISnagItDocument SelectedDocument
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		ISnagItOutputOptions CurrentOutputOptions
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			get;

			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}

		int TopLevelHWnd
		{
			get;
		}
	}
}
