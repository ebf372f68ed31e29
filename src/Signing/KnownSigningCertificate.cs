/*
 * Record grouping one signing key version's thumbprint, PEM certificate, RSA public key, expiry
 * and active flag.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Pos.Domain.Signing;

public sealed record KnownSigningCertificate(
    string KeyVersion,
    string Thumbprint,
    string CertificatePem,
    RSA PublicKey,
    DateTime NotAfter,
    bool IsActive);
