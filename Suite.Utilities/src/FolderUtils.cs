/*
 * Opens a file's folder in the Windows shell with that file selected. Both the folder and the file
 * path are turned into shell item ID lists, the lists are passed to the shell call, and then they
 * are freed with the COM task allocator.
 */
using System;
using System.Runtime.InteropServices;

namespace Suite.Utilities
{
    public static class FolderUtils
    {
        /// <summary>
        /// Opens the folder given by pidlFolder and selects the cidl child items listed in apidl.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder,
              uint cidl, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl, uint dwFlags);

        [DllImport("shell32.dll", SetLastError = true)]
        static extern void SHParseDisplayName([MarshalAs(UnmanagedType.LPWStr)] string name,
            IntPtr bindingContext, [Out] out IntPtr pidl, uint sfgaoIn,
             [Out] out uint psfgaoOut);

        public static void OpenFolderAndSelectItem(string filePath)
        {
            string folderPath = System.IO.Path.GetDirectoryName(filePath);
            string fileName = System.IO.Path.GetFileName(filePath);

            IntPtr dirPidl = IntPtr.Zero, filePidl = IntPtr.Zero;

            SHParseDisplayName(folderPath, IntPtr.Zero, out dirPidl, 0, out var _);
            // If the folder cannot be parsed, nothing is opened and nothing needs freeing.
            if (dirPidl == IntPtr.Zero) return;

            SHParseDisplayName(System.IO.Path.Combine(folderPath, fileName), IntPtr.Zero, out filePidl, 0, out var _);

            IntPtr[] fileArray;
            // If the file itself cannot be parsed, an empty array still opens the folder, just
            // with nothing selected.
            if (filePidl == IntPtr.Zero)
            {
                fileArray = new IntPtr[0];
            }
            else
            {
                fileArray = new[] { filePidl };
            }

            SHOpenFolderAndSelectItems(dirPidl, (uint)fileArray.Length, fileArray, 0);

            Marshal.FreeCoTaskMem(dirPidl);

            if (filePidl != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(filePidl);
            }
        }
    }
}
