// Stand-in for the maker's support framework, which can't be had: the check of a module's
// Authenticode signature, through the system's WinVerifyTrust.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace HP.SupportFramework.Common.Security
{
    public static class Validation
    {
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll")]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid action, ref WinTrustData data);

        /// <summary>
        /// True only for an existing file whose Authenticode signature verifies and whose signer
        /// is HP; any failure gives false.
        /// </summary>
        public static bool VerifyHPSignature(string path)
        {
            try
            {
                if (!File.Exists(path) || !SignatureVerifies(path))
                {
                    return false;
                }

                string subject = X509Certificate.CreateFromSignedFile(path).Subject;
                Match organization = Regex.Match(subject, @"O=""?([^,""]+)");
                return organization.Success && (organization.Groups[1].Value == "HP Inc." || organization.Groups[1].Value.StartsWith("Hewlett-Packard"));
            }
            catch
            {
                return false;
            }
        }

        private static bool SignatureVerifies(string path)
        {
            WinTrustFileInfo fileInfo = new WinTrustFileInfo();
            fileInfo.cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo));
            fileInfo.pcwszFilePath = path;
            IntPtr filePointer = Marshal.AllocHGlobal(fileInfo.cbStruct);
            try
            {
                Marshal.StructureToPtr(fileInfo, filePointer, false);
                WinTrustData data = new WinTrustData();
                data.cbStruct = Marshal.SizeOf(typeof(WinTrustData));
                data.dwUIChoice = 2;     // no UI
                data.dwUnionChoice = 1;  // a file
                data.pFile = filePointer;
                return WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, ref data) == 0;
            }
            finally
            {
                Marshal.DestroyStructure(filePointer, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(filePointer);
            }
        }
    }
}
