using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace QTBreadcrumbs
{
    /// <summary>
    /// The shell and COM calls the breadcrumb controls make.
    /// </summary>
    internal static class PInvoke
    {
        const uint SIGDN_NORMALDISPLAY = 0;
        const uint SHGFI_ICON = 0x100;
        const uint SHGFI_SMALLICON = 0x1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("ole32.dll")]
        public static extern void CoTaskMemFree(IntPtr pv);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetPathFromIDListW(IntPtr pidl, StringBuilder pszPath);

        [DllImport("shell32.dll")]
        public static extern IntPtr ILGetNext(IntPtr pidl);

        [DllImport("shell32.dll")]
        static extern IntPtr ILClone(IntPtr pidl);

        [DllImport("shell32.dll")]
        static extern bool ILRemoveLastID(IntPtr pidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHGetNameFromIDList(IntPtr pidl, uint sigdnName, out IntPtr ppszName);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SHGetFileInfoW(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>Gets the name the shell shows for the item.</summary>
        public static string GetDisplayName(IntPtr pIDL)
        {
            IntPtr psz;
            if (SHGetNameFromIDList(pIDL, SIGDN_NORMALDISPLAY, out psz) != 0)
            {
                return string.Empty;
            }
            string name = Marshal.PtrToStringUni(psz);
            CoTaskMemFree(psz);
            return name;
        }

        /// <summary>
        /// Gets a new PIDL of the parent item, or IntPtr.Zero for an item at the first level.
        /// The caller frees it.
        /// </summary>
        public static IntPtr GetParent(IntPtr pIDL)
        {
            IntPtr pIDL_Parent = ILClone(pIDL);
            if (ILRemoveLastID(pIDL_Parent) && Marshal.ReadInt16(pIDL_Parent) != 0)
            {
                return pIDL_Parent;
            }
            CoTaskMemFree(pIDL_Parent);
            return IntPtr.Zero;
        }

        /// <summary>Creates a new PIDL holding the given bytes.</summary>
        public static IntPtr CreateIDL(byte[] bytes)
        {
            IntPtr pIDL = Marshal.AllocCoTaskMem(bytes.Length);
            Marshal.Copy(bytes, 0, pIDL, bytes.Length);
            return pIDL;
        }

        /// <summary>Gets the small icon of the item at the path; blank when the shell has none.</summary>
        public static Image GetItemIcon(string path)
        {
            SHFILEINFO sfi = new SHFILEINFO();
            SHGetFileInfoW(path, 0, ref sfi, Marshal.SizeOf(sfi), SHGFI_ICON | SHGFI_SMALLICON);
            if (sfi.hIcon == IntPtr.Zero)
            {
                return new Bitmap(16, 16);
            }
            Bitmap bmp = Icon.FromHandle(sfi.hIcon).ToBitmap();
            DestroyIcon(sfi.hIcon);
            return bmp;
        }
    }
}
