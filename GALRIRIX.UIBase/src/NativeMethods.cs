/*
 * Shows the Windows open and save file dialogs from WPF through comdlg32 calls.
 * FileDialogWinAPI.ShowDialog copies its properties into an OpenFileName block and allocates an
 * unmanaged UTF-16 buffer for the chosen path. It hands the block to the subclass's native call,
 * then parses the buffer back into FileNames and FileName. The buffer lives only for that one call
 * and is freed in a finally block. OpenFileName is marshalled by sequential layout, so its field
 * order must match the native structure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// The Windows common file dialogs (comdlg32).
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Flag bits ORed together into OpenFileName.Flags; their values are the ones comdlg32
        /// defines for the OFN_ names.
        /// </summary>
        public const int OFN_OVERWRITEPROMPT = 0x00000002;
        public const int OFN_HIDEREADONLY = 0x00000004;
        public const int OFN_NOCHANGEDIR = 0x00000008;
        public const int OFN_ALLOWMULTISELECT = 0x00000200;
        public const int OFN_PATHMUSTEXIST = 0x00000800;
        public const int OFN_FILEMUSTEXIST = 0x00001000;
        public const int OFN_EXPLORER = 0x00080000;

        /// <summary>
        /// A class rather than a struct, so passing it [In, Out] marshals it by pointer and the
        /// dialog's writes come back into it; keep the fields in this order and width.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class OpenFileName
        {
            /// <summary>
            /// The native call needs this size field set; computing it with Marshal.SizeOf keeps it
            /// equal to the marshalled layout, including the trailing reserved fields and FlagsEx.
            /// </summary>
            public int lStructSize = Marshal.SizeOf(typeof(OpenFileName));
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public string lpstrFilter;
            public string lpstrCustomFilter;
            public int nMaxCustFilter;
            public int nFilterIndex;
            /// <summary>
            /// An IntPtr rather than a string because the dialog writes its result into this
            /// buffer; ShowDialog allocates it and frees it.
            /// </summary>
            public IntPtr lpstrFile;
            /// <summary>
            /// Counted in characters, not in bytes.
            /// </summary>
            public int nMaxFile;
            public string lpstrFileTitle;
            public int nMaxFileTitle;
            public string lpstrInitialDir;
            public string lpstrTitle;
            public int Flags;
            public short nFileOffset;
            public short nFileExtension;
            public string lpstrDefExt;
            public IntPtr lCustData;
            public IntPtr lpfnHook;
            public string lpTemplateName;
            public IntPtr pvReserved;
            public int dwReserved;
            public int FlagsEx;
        }

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetSaveFileName([In, Out] OpenFileName ofn);
    }

    /// <summary>
    /// A file dialog shown through comdlg32; the subclasses choose the open or the save dialog.
    /// </summary>
    public abstract class FileDialogWinAPI
    {
        /// <summary>
        /// Buffer length in characters; at two bytes per UTF-16 char, the unmanaged block is 65536
        /// bytes.
        /// </summary>
        private const int MAX_FILE = 32 * 1024;

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public bool RestoreDirectory { get; set; }

        public string DefaultExt { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        public bool MultiSelect { get; set; }

        public string[] FileNames { get; private set; }

        /// <summary>
        /// Runs the native dialog on the prepared block; a false result makes the public ShowDialog
        /// return false and leaves FileNames and FileName as they were.
        /// </summary>
        protected abstract bool ShowDialog(NativeMethods.OpenFileName ofn);

        /// <summary>
        /// True when the user chose a file; FileName and FileNames then hold the choice.
        /// </summary>
        public bool ShowDialog(Window owner)
        {
            var ofn = new NativeMethods.OpenFileName();
            // With a null owner the dialog has no owner window; otherwise the WPF window's handle
            // becomes its owner.
            ofn.hwndOwner = owner == null ? IntPtr.Zero : new WindowInteropHelper(owner).Handle;
            // The filter pairs "text|pattern|…" become null-separated with a double null at the end.
            ofn.lpstrFilter = string.IsNullOrEmpty(Filter) ? null : Filter.Replace('|', '\0') + "\0\0";
            // The index is one-based, so 1 selects the first text and pattern pair.
            ofn.nFilterIndex = 1;
            ofn.lpstrInitialDir = InitialDirectory;
            ofn.lpstrTitle = Title;
            // The default extension is passed without its leading dot, so ".xml" becomes "xml".
            ofn.lpstrDefExt = string.IsNullOrEmpty(DefaultExt) ? null : DefaultExt.TrimStart('.');
            // Save dialogs ask before overwriting and open dialogs require an existing file.
            // RestoreDirectory maps to OFN_NOCHANGEDIR, which leaves the process's current
            // directory as it was.
            ofn.Flags = NativeMethods.OFN_EXPLORER | NativeMethods.OFN_PATHMUSTEXIST | NativeMethods.OFN_HIDEREADONLY
                | (this is SaveFileDialogWinAPI ? NativeMethods.OFN_OVERWRITEPROMPT : NativeMethods.OFN_FILEMUSTEXIST)
                | (RestoreDirectory ? NativeMethods.OFN_NOCHANGEDIR : 0)
                | (MultiSelect ? NativeMethods.OFN_ALLOWMULTISELECT : 0);
            ofn.nMaxFile = MAX_FILE;
            // MAX_FILE * 2 bytes because each char takes two bytes. The finally below frees it
            // also on cancel or on an exception.
            ofn.lpstrFile = Marshal.AllocHGlobal(MAX_FILE * 2);
            try
            {
                // The buffer is zero-filled before the name is copied in, so the name ends in a
                // null. A name of MAX_FILE chars or more is left out rather than written without
                // its terminator.
                char[] initial = new char[MAX_FILE];
                if (!string.IsNullOrEmpty(FileName) && FileName.Length < MAX_FILE)
                {
                    FileName.CopyTo(0, initial, 0, FileName.Length);
                }
                Marshal.Copy(initial, 0, ofn.lpstrFile, MAX_FILE);
                if (!ShowDialog(ofn))
                {
                    return false;
                }
                char[] result = new char[MAX_FILE];
                // The whole buffer is copied back, because a multi-selection result contains
                // embedded nulls and its length is not known.
                Marshal.Copy(ofn.lpstrFile, result, 0, MAX_FILE);
                FileNames = ParseFileNames(result);
                // With several files, FileName becomes the first combined path.
                FileName = FileNames.Length > 0 ? FileNames[0] : string.Empty;
                return FileNames.Length > 0;
            }
            finally
            {
                Marshal.FreeHGlobal(ofn.lpstrFile);
            }
        }

        /// <summary>
        /// One path, or with several files the folder followed by the file names, each ending in a
        /// null and the list in a double null.
        /// </summary>
        private static string[] ParseFileNames(char[] buffer)
        {
            var parts = new List<string>();
            int start = 0;
            // Splits at each null; an empty piece, meaning two nulls in a row, ends the list. For
            // example, a buffer holding C:\d, null, a.txt, null, b.txt, null, null gives the parts
            // C:\d, a.txt and b.txt.
            for (int i = 0; i < buffer.Length; i++)
            {
                if (buffer[i] == '\0')
                {
                    if (i == start)
                    {
                        break;
                    }
                    parts.Add(new string(buffer, start, i - start));
                    start = i + 1;
                }
            }
            // A single part is already the full path. With more parts, the first is the folder and
            // each later part is joined to it, so the example gives C:\d\a.txt and C:\d\b.txt.
            if (parts.Count <= 1)
            {
                return parts.ToArray();
            }
            var files = new List<string>();
            for (int i = 1; i < parts.Count; i++)
            {
                files.Add(Path.Combine(parts[0], parts[i]));
            }
            return files.ToArray();
        }
    }
}
