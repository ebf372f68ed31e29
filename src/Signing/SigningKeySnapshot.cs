using System.Security.Cryptography.X509Certificates;

namespace Pos.Domain.Signing;

/// <summary>
/// Låst signeringsnøgle: privatnøglen signerer records, der bærer public key-data og KeyVersion.
/// </summary>
public sealed class SigningKeySnapshot
{
    /// <summary>
    /// The key is stored by reference, not copied, so disposing it elsewhere breaks Sign.
    /// </summary>
    public SigningKeySnapshot(
        System.Security.Cryptography.RSA privateKey, string keyVersion, string certificateData,
        string publicKeyPem, string thumbprint, SigningKeySource source, DateTime? notAfter,
        string? certificatePem)
    {
        PrivateKey = privateKey;
        KeyVersion = keyVersion;
        CertificateData = certificateData;
        PublicKeyPem = publicKeyPem;
        Thumbprint = thumbprint;
        Source = source;
        NotAfter = notAfter;
        CertificatePem = certificatePem;
    }

    public System.Security.Cryptography.RSA PrivateKey { get; }
    /// <summary>
    /// KeyVersion is taken as given; OwnKeyVersion is one way to derive it from the public key PEM.
    /// </summary>
    public string KeyVersion { get; }
    /// <summary>Certifikat-/public key-data, som signaturerne kan valideres med.</summary>
    public string CertificateData { get; }
    public string PublicKeyPem { get; }
    public string Thumbprint { get; }
    public SigningKeySource Source { get; }
    public DateTime? NotAfter { get; }
    /// <summary>Det rå cert-PEM (null for nøgler der ikke kommer fra et certifikat).</summary>
    public string? CertificatePem { get; }
    public bool IsDevCertificate => Source == SigningKeySource.Development;

    /// <summary>
    /// It signs exactly the string Build returns. The input's PreviousSignature must hold the prior
    /// record's signature to keep the chain linked.
    /// </summary>
    public string Sign(SigningInput input) => RsaSignatureChain.Sign(PrivateKey, input.Build());
}

/// <summary>Hvor signeringsnøglen oprindeligt kom fra.</summary>
public enum SigningKeySource
{
    /// <summary>Personligt certifikat.</summary>
    PersonalCertificate,
    /// <summary>Delt producent-certifikat.</summary>
    ProducerStamp,
    /// <summary>Udviklingscertifikat.</summary>
    Development,
}
