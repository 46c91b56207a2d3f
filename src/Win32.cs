using System;
using System.Runtime.InteropServices;

namespace WindowsDynamicRegistryTweaker
{
    /// <summary>
    /// file information that shell32's SHGetFileInfo fills in
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct Shfileinfo
    {
        /// <summary>
        /// hIcon is only filled when SHGFI_ICON is passed, and the caller owns it until DestroyIcon
        /// releases it.
        /// </summary>
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// The field order and the fixed buffer sizes follow the native SHFILEINFO layout, so they
        /// must not change.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// shell32.dll and user32.dll, for the icons of the autorun entries
    /// </summary>
    class Win32
    {
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_SMALLICON = 0x1;

        /// <summary>
        /// CharSet.Auto matches the struct's, so both buffers are marshaled in the width of the
        /// variant called.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref Shfileinfo psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
