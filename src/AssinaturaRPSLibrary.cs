/*
 * Looks up a certificate by serial number in the current user's personal store and returns a
 * Base64 RSA signature over the SHA-1 hash of the input text, for callers reaching it through COM.
 * The interface fixes the COM contract, and the class opens and closes the store on every call,
 * keeping no state between calls.
 */
using System;
using System.Text;

using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;


namespace AssinaturaRPSLibrary
{
    [Guid("0095E40B-8274-4C73-AA46-B913A596C108")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAssinaturaRPS
    {
        String AssinarRPS(String value, String numerocertificado);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3A8B6B96-4F23-4EB5-B4B1-243BFBC41A39")]
    public class AssinaturaRPS : IAssinaturaRPS
    {
        /// <summary>
        /// COM activation needs a public parameterless constructor.
        /// </summary>
        public AssinaturaRPS()
        {
        }

        /// <summary>
        /// Returns an empty string when no certificate in the store has this serial number. If
        /// several match, the signature from the last one is returned.
        /// A certificate without an RSA private key is passed over.
        /// </summary>
        public String AssinarRPS(String value, String numerocertificado)
        {
            String retorno = "";

            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (var c in store.Certificates)
                {
                    // Exact, case-sensitive match against the uppercase hex serial, so the
                    // argument must have the same case and no separators.
                    if (c.SerialNumber == numerocertificado)
                    {
                        // ASCII encoding turns non-ASCII characters into '?' before hashing.
                        ASCIIEncoding enc = new ASCIIEncoding();
                        byte[] Dados = enc.GetBytes(value);
                        SHA1CryptoServiceProvider sh = new SHA1CryptoServiceProvider();
                        byte[] H = sh.ComputeHash(Dados);
                        RSA certKey = c.GetRSAPrivateKey();
                        if (certKey == null)
                            continue;
                        // The PKCS#1 v1.5 signature is as long as the key modulus, for example 256
                        // bytes for a 2048-bit key, or 344 Base64 characters.
                        Dados = certKey.SignHash(H, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);

                        retorno = Convert.ToBase64String(Dados);
                    }
                }
            }
            finally
            {
                // Runs even when signing throws.
                store.Close();
            }
            return retorno;
        }
    }
}
