using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Lorronix.Applications.Updates
{
    internal sealed class CertificateValidator : ICertificateValidator
    {
        /// <summary>
        /// Throws when the file carries no signature; callers must treat an exception as a failed
        /// check.
        /// </summary>
        public bool Validate(string filePath)
        {
            var certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath).Handle);
            // Verify checks the certificate chain of the signer; VerifyFile checks the file's hash
            // against the signature.
            return certificate.Verify() && VerifyFile(filePath);
        }

        private static readonly Guid s_genericVerifyV2Action = new("00AAC56B-CD44-11D0-8CC2-00C04FC295EE");

        /// <summary>
        /// The Authenticode check of Windows (WinVerifyTrust, no UI, no revocation check): true when
        /// the file is unchanged since it was signed and its signer is trusted.
        /// </summary>
        internal static bool VerifyFile(string filePath)
        {
            var fileInfo = new WinTrustFileInfo { Size = Marshal.SizeOf<WinTrustFileInfo>(), FilePath = filePath };
            var fileInfoPointer = Marshal.AllocHGlobal(fileInfo.Size);
            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                // UI choice 2 is none, union choice 1 a file.
                var data = new WinTrustData { Size = Marshal.SizeOf<WinTrustData>(), UiChoice = 2, UnionChoice = 1, FileInfo = fileInfoPointer };
                return WinVerifyTrust(IntPtr.Zero, s_genericVerifyV2Action, ref data) == 0;
            }
            finally
            {
                Marshal.DestroyStructure<WinTrustFileInfo>(fileInfoPointer);
                Marshal.FreeHGlobal(fileInfoPointer);
            }
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr windowHandle, [MarshalAs(UnmanagedType.LPStruct)] Guid action, ref WinTrustData data);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int Size;
            public string FilePath;
            public IntPtr FileHandle;
            public IntPtr KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int Size;
            public IntPtr PolicyCallbackData;
            public IntPtr SipClientData;
            public int UiChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public IntPtr FileInfo;
            public int StateAction;
            public IntPtr StateData;
            public IntPtr UrlReference;
            public int ProvFlags;
            public int UiContext;
            public IntPtr SignatureSettings;
        }
    }
}
