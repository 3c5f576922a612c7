using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using AssinaturaRPSLibrary;
using Xunit;

public class AssinaturaRPSTests
{
    // Mono's X509Store.Add drops the private key, so the PFX goes in with certmgr, as the README says.
    static readonly X509Certificate2 Cert = Import();

    static X509Certificate2 Import()
    {
        // Both certmgr calls run and finish before any signing test, so the library can find the
        // certificate and its private key in the My store by serial.
        foreach (var action in new[] { "-add", "-importKey" })
            Process.Start(new ProcessStartInfo("certmgr", action + " -c -p test My rps.pfx") { UseShellExecute = false }).WaitForExit();
        // Stores a certificate without a private key, which the last assertion relies on.
        Process.Start(new ProcessStartInfo("certmgr", "-add -c My nokey.cer") { UseShellExecute = false }).WaitForExit();
        return new X509Certificate2("rps.pfx", "test");
    }

    static bool Verifies(string text, string signature)
    {
        // Checks a SHA-1, PKCS#1 v1.5 signature over the ASCII bytes of the text using the
        // certificate's public key.
        return ((RSA)Cert.PublicKey.Key).VerifyData(Encoding.ASCII.GetBytes(text), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
    }

    [Fact]
    public void SignsRpsTextWithTheCertificateKey()
    {
        IAssinaturaRPS assinatura = new AssinaturaRPS();
        Assert.True(Verifies("RPS 123 2026-12-13", assinatura.AssinarRPS("RPS 123 2026-12-13", Cert.SerialNumber)));
    }

    [Fact]
    public void SignsTheAsciiFormAndMatchesTheSerialExactlyOfACertificateWithAKey()
    {
        var assinatura = new AssinaturaRPS();
        // ASCII encoding turns each non-ASCII character into '?', so "ação" is signed as "a??o".
        Assert.True(Verifies("a??o", assinatura.AssinarRPS("ação", Cert.SerialNumber)));
        // An empty string is the expected result when the serial differs only in case.
        Assert.Equal("", assinatura.AssinarRPS("ação", Cert.SerialNumber.ToLower()));
        Assert.Equal("", assinatura.AssinarRPS("ação", new X509Certificate2("nokey.cer").SerialNumber));
    }
}
