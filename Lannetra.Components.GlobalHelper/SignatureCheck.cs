using Lannetra.Components.GlobalHelper.NativeMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Lannetra.Components.GlobalHelper
{
    public class SignatureCheck
    {
        /// <summary>
        /// In Lannetra environment at the moment the OpenSource Software "Microsoft Azure SignTool" is used.
        /// The running app is signed and is checked on App Launch itself. So many library wich was available
        /// within this library and are part of the App is now out with the knowledge that it is already
        /// checked.
        /// </summary>
        private static readonly List<string> AllowList = new List<string>
        {
            "Lannetra-Tallatix GmbH & Co. KG",
            "B+S Banksysteme Aktiengesellschaft"
        };

        /// <summary>
        /// Any exception, for example a missing or unsigned file, results in false.
        /// </summary>
        public static bool IsSignatureValid(string fullPath)
        {
            try
            {
                return VerifySignature(fullPath);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool VerifySignature(string fullPath)
        {
            // The embedded Authenticode chain is checked first. Only after that is the signer's
            // subject matched against the allow list.
            if (!WinTrust.VerifyEmbeddedSignature(fullPath))
            {
                return false;
            }

            var cert = new X509Certificate2(fullPath);
            // X509Certificate2 here loads the signer certificate from the signed file.
            return AllowList.Any(subject => VerifySignature(cert, subject));      
        }

        private static bool VerifySignature(X509Certificate2 cert, string subject)
        {
            subject = subject.ToUpperInvariant().Trim('"');
            var certSubject = cert.GetNameInfo(X509NameType.SimpleName, false).ToUpperInvariant();
            // The subject match is a case-insensitive comparison of the whole CN, read from the
            // certificate without the quotes that names containing commas are written with.
            return certSubject == subject;
        }
    }
}
