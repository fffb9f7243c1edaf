/*
 * Declares a P/Invoke binding to the Windows shell call SHGetFileInfo, with flag constants to OR
 * into its flags argument and a struct laid out to receive the file's icon handle, icon index,
 * attributes, display name and type name.
 */
using System;
using System.Runtime.InteropServices;

namespace Editor.Controls.Win32
{
	internal class ShellApi
	{
		public ShellApi()
		{
		}

		public const uint ShgfiIcon=0x100;
		public const uint ShgfiNormal=0;
		public const uint ShgfiLargeIcon=0x1;
		
		public struct FileInfoData
		{
			public IntPtr IconHandle;
			public int IconIndex;
			public uint Attributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)] 
			public string DisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string TypeName;
		};
		[DllImport("shell32.dll", EntryPoint="SHGetFileInfo")]
		public static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref FileInfoData fileInfo, uint fileInfoSize, uint flags);
	}
}
