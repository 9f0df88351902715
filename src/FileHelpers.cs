using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Wraps the native report menu library. Every string it returns is unmanaged ANSI memory,
    /// which is copied into a managed string and then handed back to FreeTChar.
    /// </summary>
    public static class FileHelpers
    {
        private const string tsReportMenuAccessorDllName = "tsReportMenuAccessor.dll";

        /// <summary>
        /// Given a particular File Extension and Code prefix, return the filenames
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <param name="fileCode">Code to prefix on the filenames, if any</param>
        /// <param name="fileNames">Files that match the File Extension and Code prefix</param>
        [return: MarshalAs(UnmanagedType.I1)]
        [DllImport(tsReportMenuAccessorDllName, CharSet = CharSet.Ansi)]
        private static extern void GetFileNamesForFileExtensionAndCode(string fileExtension, string fileCode,
                                                        out IntPtr fileNames, out IntPtr fileErrors);

        /// <summary>
        /// Given a particular File Extension, return whether it should ask the user for the file name
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <returns>Whether to ask the user for the file name</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        [DllImport(tsReportMenuAccessorDllName, CharSet = CharSet.Ansi)]        
        private static extern bool GetAskFileForFileExtension(string fileExtension);

        /// <summary>
        /// Given a particular File Extension, return the default file names
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <param name="fileNames">Default file names</param>
        [return: MarshalAs(UnmanagedType.I1)] 
        [DllImport(tsReportMenuAccessorDllName, CharSet = CharSet.Ansi)]
        private static extern void GetDefaultFileNamesForFileExtension(string fileExtension,
            out IntPtr fileNames, out IntPtr fileErrors);

        /// <summary>
        /// Given a particular File Extension, return the location of the file
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <param name="fileLocation">Location of the files</param>
        [return: MarshalAs(UnmanagedType.I1)]
        [DllImport(tsReportMenuAccessorDllName, CharSet = CharSet.Ansi)]
        private static extern void GetFileLocationForFileExtension(string fileExtension, out IntPtr fileLocation);

        /// <summary>
        /// Returns through fileDescriptor a type description for the extension, or IntPtr.Zero when
        /// none is available.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        [DllImport(tsReportMenuAccessorDllName, CharSet = CharSet.Ansi)]
        private static extern void GetFileDescriptorForFileExtension(string fileExtension, out IntPtr fileDescriptor);

        /// <summary>
        /// Free the unmanaged memory returned from the other methods in this class
        /// </summary>
        /// <param name="pTchar">Pointer to memory that should be freed</param>
        [DllImport(tsReportMenuAccessorDllName, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void FreeTChar(out IntPtr pTchar);

        /// <summary>
        /// Returns the names as a list in first-seen order, without duplicates. If the native error
        /// buffer holds more than one character, this throws after the names are read.
        /// </summary>
        public static List<string> GetFileNamesForFileExtensionAndCode(string fileExtension, string fileCode)
        {
            List<string> tempFileNames = new List<string>();
            IntPtr fileNames = IntPtr.Zero;
            IntPtr fileErrors = IntPtr.Zero;

            // Get the filenames for the given file extension and code
            GetFileNamesForFileExtensionAndCode(fileExtension, fileCode, out fileNames, out fileErrors);

            // If successful, fileNames will not be IntPtr.Zero
            if (fileNames != IntPtr.Zero)
            {
                // The text is copied before FreeTChar releases the buffer, because the pointer is
                // not valid after that call.
                StringBuilder namesInBuffer = new StringBuilder(Marshal.PtrToStringAnsi(fileNames));
                FreeTChar(out fileNames);

                // The names are separated by '|'. For "A|B|A" this yields A and B. A leading '|'
                // gives an index of 0, which ends the loop at once, so the whole remaining text is
                // added as one name.
                int filenameLen = namesInBuffer.ToString().IndexOf("|");
                while (filenameLen > 0)
                {
                    string currentName = namesInBuffer.ToString().Substring(0, filenameLen);
                    if (currentName != null && !tempFileNames.Contains(currentName))
                    {
                        tempFileNames.Add(currentName);
                    }

                    // Removes the name and its trailing separator. For "A|B", 1 + 1 = 2 characters
                    // are removed, which leaves "B".
                    namesInBuffer.Remove(0, filenameLen + 1);
                    filenameLen = namesInBuffer.ToString().IndexOf("|");
                }

                // The text after the last separator is the final name. If the buffer is empty, an
                // empty string is added to the list.
                if (!tempFileNames.Contains(namesInBuffer.ToString()))
                {
                    tempFileNames.Add(namesInBuffer.ToString());
                }
            }

            // If an error occured, fileErrors will not be IntPtr.Zero
            if (fileErrors != IntPtr.Zero)
            {
                // Error text is copied before it is freed. This check runs even when no names came
                // back.
                StringBuilder errorOut = new StringBuilder(Marshal.PtrToStringAnsi(fileErrors));
                FreeTChar(out fileErrors);

                // An error occured
                if (errorOut.ToString().Length > 1)
                {
                    // Error text of one character or less is ignored. Anything longer is thrown as
                    // a plain Exception, and any names already gathered are discarded.
                    throw new Exception(errorOut.ToString());
                }                
            }
            return tempFileNames;
        }

        /// <summary>
        /// Given a particular File Extension, return whether it should ask the user for the file name
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <returns>Whether to ask the user for the file name</returns>
        public static bool GetAskFileStateForFileExtension(string fileExtension)
        {
            return GetAskFileForFileExtension(fileExtension);
        }

        /// <summary>
        /// Given a particular File Extension, return the default file names
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <returns>List containing default file names</returns>
        public static List<string> GetDefaultFileNamesForFileExtension(string fileExtension)
        {
            // Parses the result the same way as GetFileNamesForFileExtensionAndCode: split on '|',
            // drop duplicates, and throw on error text longer than one character.
            List<string> tempFileNames = new List<string>();
            IntPtr fileNames = IntPtr.Zero;
            IntPtr fileErrors = IntPtr.Zero;

            GetDefaultFileNamesForFileExtension(fileExtension, out fileNames, out fileErrors);

            // If successful, fileNames will not be IntPtr.Zero
            if (fileNames != IntPtr.Zero)
            {
                StringBuilder namesInBuffer = new StringBuilder(Marshal.PtrToStringAnsi(fileNames));
                FreeTChar(out fileNames);

                // A leading '|' stops the split, so the whole remaining text becomes one name.
                int filenameLen = namesInBuffer.ToString().IndexOf("|");
                while (filenameLen > 0)
                {
                    string currentName = namesInBuffer.ToString().Substring(0, filenameLen);
                    if (currentName != null && !tempFileNames.Contains(currentName))
                    {
                        tempFileNames.Add(currentName);
                    }

                    namesInBuffer.Remove(0, filenameLen + 1);
                    filenameLen = namesInBuffer.ToString().IndexOf("|");
                }

                if (!tempFileNames.Contains(namesInBuffer.ToString()))
                {
                    tempFileNames.Add(namesInBuffer.ToString());
                }
            }

            // If an error occured, fileErrors will not be IntPtr.Zero
            if (fileErrors != IntPtr.Zero)
            {
                StringBuilder errorOut = new StringBuilder(Marshal.PtrToStringAnsi(fileErrors));
                FreeTChar(out fileErrors);

                // An error occured
                if (errorOut.ToString().Length > 1)
                {
                    throw new Exception(errorOut.ToString());
                }
            }
            return tempFileNames;
        }

        /// <summary>
        /// Given a particular File Extension, return the location of the file
        /// </summary>
        /// <param name="fileExtension">File Extension, such as DAT, JCD, or BK5</param>
        /// <returns>Location of the file</returns>
        public static string GetFileLocationForFileExtension(string fileExtension)
        {
            // Returns an empty string when the native call gives no location.
            string fileLocation = string.Empty;
            IntPtr fileLoc = IntPtr.Zero;

            GetFileLocationForFileExtension(fileExtension, out fileLoc);

            // If successful, fileLoc will not be IntPtr.Zero
            if (fileLoc != IntPtr.Zero)
            {
                fileLocation = Marshal.PtrToStringAnsi(fileLoc);
                FreeTChar(out fileLoc);
            }

            return fileLocation;
        }

        /// <summary>
        /// Returns the descriptor with its first letter in upper case and the rest in lower case.
        /// It returns an empty string when the native call gives nothing.
        /// </summary>
        public static string GetFileDescriptorForFileExtension(string fileExtension)
        {
            string fileDescriptor = string.Empty;
            IntPtr fileDesc = IntPtr.Zero;

            GetFileDescriptorForFileExtension(fileExtension, out fileDesc);

            // If successful, fileDesc will not be IntPtr.Zero
            if (fileDesc != IntPtr.Zero)
            {
                fileDescriptor = Marshal.PtrToStringAnsi(fileDesc);
                FreeTChar(out fileDesc);

                // Set first letter to uppercase
                fileDescriptor = fileDescriptor.ToLower();
                // An empty descriptor from a non-zero pointer makes Substring(0, 1) throw.
                string firstLetter = fileDescriptor.Substring(0, 1).ToUpper();
                fileDescriptor = fileDescriptor.Remove(0, 1);
                fileDescriptor = fileDescriptor.Insert(0, firstLetter);
            }

            return fileDescriptor;
        }
    }
}
