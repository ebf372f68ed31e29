/*
 * Signs and verifies text using RSA with SHA-512 and PKCS#1 v1.5 padding, and creates, exports and
 * imports the keys involved. Text is UTF-8 encoded on both sides, and signatures travel as base64,
 * so Verify accepts exactly what Sign returns. The PEM overload of Verify builds a temporary key
 * and disposes it. ImportPublicKey instead hands its key to the caller, who must dispose it.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Pos.Domain.Signing;

/// <summary>
/// RSA 3072 / SHA512 signering og verifikation:
/// SignData(data, utf8, SHA512, Pkcs1). Signaturen base64-kodes.
/// </summary>
public static class RsaSignatureChain
{
    public const int KeySizeBits = 3072;
    public static readonly System.Security.Cryptography.HashAlgorithmName Hash = System.Security.Cryptography.HashAlgorithmName.SHA512;
    public static readonly System.Security.Cryptography.RSASignaturePadding Padding = System.Security.Cryptography.RSASignaturePadding.Pkcs1;

    #region Udgående (påskrive)

    public static string Sign(System.Security.Cryptography.RSA privateKey, string input)
    {
        // Signer and verifier must encode the text identically, so changing the encoding here
        // makes every existing signature fail to verify.
        var data = Encoding.UTF8.GetBytes(input);
        return Convert.ToBase64String(privateKey.SignData(data, Hash, Padding));
    }
    #endregion

    #region Indgående (verificere en import)
    /// <summary>Verificér en records signatur; false ved tom eller ugyldig base64.</summary>
    public static bool Verify(System.Security.Cryptography.RSA publicKey, string input, string base64Signature)
    {
        // Empty or blank input is rejected up front rather than being decoded into an empty
        // signature array.
        if (string.IsNullOrWhiteSpace(base64Signature)) return false;
        byte[] sig;
        try { sig = Convert.FromBase64String(base64Signature); }
        catch (FormatException) { return false; }

        var data = Encoding.UTF8.GetBytes(input);
        return publicKey.VerifyData(data, sig, Hash, Padding);
    }

    public static bool Verify(string publicKeyPem, string input, string base64Signature)
    {
        using var rsa = System.Security.Cryptography.RSA.Create();
        // ImportFromPem throws if the text holds no usable key, so a bad PEM surfaces as an
        // exception rather than as false.
        rsa.ImportFromPem(publicKeyPem);
        return Verify(rsa, input, base64Signature);
    }
    #endregion

    #region Nøglegenerering / -eksport
    public static System.Security.Cryptography.RSA CreateKey() => System.Security.Cryptography.RSA.Create(KeySizeBits);

    public static string ExportPublicKeyPem(System.Security.Cryptography.RSA rsa) => rsa.ExportSubjectPublicKeyInfoPem();

    public static string ExportPrivateKeyPem(System.Security.Cryptography.RSA rsa) => rsa.ExportPkcs8PrivateKeyPem();

    /// <summary>KeyVersion = 16 hex-tegn på SHA-256 af den trimmede public key-PEM.</summary>
    public static string OwnKeyVersion(string publicKeyPem) =>
        Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(publicKeyPem.Trim()))).Substring(0, 16);
    #endregion

    #region Public key ifra certifikat eller rå PEM
    /// <summary>Henter RSA public key fra et PEM X.509-certifikat eller rå PUBLIC KEY-PEM.</summary>
    public static System.Security.Cryptography.RSA ImportPublicKey(string pem)
    {
        // Certificate PEM is detected by an ordinal search for its header; any other text is
        // treated as a bare key PEM.
        if (pem.Contains("BEGIN CERTIFICATE", StringComparison.Ordinal))
        {
            using var cert = X509Certificate2.CreateFromPem(pem);
            // The certificate is disposed on return, while the RSA key taken from it is returned
            // for the caller to own.
            return cert.GetRSAPublicKey() ?? throw new InvalidOperationException("Certificate has no RSA public key.");
        }
        var rsa = System.Security.Cryptography.RSA.Create();
        rsa.ImportFromPem(pem);
        return rsa;
    }
    #endregion

}
