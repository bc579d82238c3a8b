/*
 * Signs the output of ZrplSignature.SigningPayload with a fresh BouncyCastle Ed25519 key. It
 * checks that ZrplSignature.Verify accepts only the untouched metadata, recording, signature and
 * key, and that it throws ArgumentException for inputs of the wrong size.
 */
using System;
using JALVAVIO.Replays;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Xunit;

namespace Program.Tests.Replays {
public class ZrplSignatureTests {
    static readonly byte[] Metadata = { 1, 2, 3 };
    static readonly byte[] Recording = { 10, 20, 30, 40, 50 };

    /// <summary>
    /// Each call makes a new random key pair. The encoded public key is the raw 32-byte Ed25519 key
    /// and the signature is 64 bytes; these are the sizes the last test shortens by one.
    /// </summary>
    static (byte[] publicKey, byte[] signature) Sign(byte[] metadata, byte[] replay) {
        var generator = new Ed25519KeyPairGenerator();
        generator.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
        var pair = generator.GenerateKeyPair();
        var signer = new Ed25519Signer();
        signer.Init(true, pair.Private);
        byte[] payload = ZrplSignature.SigningPayload(metadata, replay);
        signer.BlockUpdate(payload, 0, payload.Length);
        return (((Ed25519PublicKeyParameters)pair.Public).GetEncoded(), signer.GenerateSignature());
    }

    [Fact]
    public void SignedPayloadVerifiesUntilAnyPartChanges() {
        var (key, signature) = Sign(Metadata, Recording);
        Assert.True(ZrplSignature.Verify(Metadata, Recording, signature, key));

        byte[] recording = (byte[])Recording.Clone();
        // This flips a bit in the recording's last byte; the next lines change the metadata's last
        // byte and then the top bit of the signature's first byte.
        recording[4] ^= 1;
        Assert.False(ZrplSignature.Verify(Metadata, recording, signature, key));
        Assert.False(ZrplSignature.Verify(new byte[] { 1, 2, 4 }, Recording, signature, key));
        byte[] forged = (byte[])signature.Clone();
        forged[0] ^= 0x80;
        Assert.False(ZrplSignature.Verify(Metadata, Recording, forged, key));
        // The length prefixes keep a byte moved from the metadata to the recording from verifying.
        Assert.False(ZrplSignature.Verify(new byte[] { 1, 2 }, new byte[] { 3, 10, 20, 30, 40, 50 }, signature, key));
    }

    [Fact]
    public void SignatureOrKeyOfWrongLengthIsRefused() {
        var (key, signature) = Sign(Metadata, Recording);
        Assert.Throws<ArgumentException>(() => ZrplSignature.Verify(Metadata, Recording, new byte[63], key));
        Assert.Throws<ArgumentException>(() => ZrplSignature.Verify(Metadata, Recording, signature, new byte[31]));
        // Empty metadata is refused as a bad argument, not just reported as a failed check.
        Assert.Throws<ArgumentException>(() => ZrplSignature.Verify(new byte[0], Recording, signature, key));
    }
}
}
