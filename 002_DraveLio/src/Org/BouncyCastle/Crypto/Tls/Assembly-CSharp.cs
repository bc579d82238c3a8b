namespace Org.BouncyCastle.Crypto.Tls {
	/// <summary>
	/// Both methods take the stream that receives the result and return a stream to write into. For
	/// Decompress the parameter is still the output side, not the compressed input.
	/// </summary>
	public interface TlsCompression {
		System.IO.Stream Compress(System.IO.Stream output);

		System.IO.Stream Decompress(System.IO.Stream output);
	}
	public interface TlsCredentials {
		Certificate Certificate { get; }
	}
	/// <summary>Interface for credentials.</summary>
	public interface TlsEncryptionCredentials : TlsCredentials {
		/// <summary>
		/// The result is the raw pre-master secret. It feeds directly into key derivation.
		/// </summary>
		byte[] DecryptPreMasterSecret(byte[] encryptedPreMasterSecret);
	}
	/// <summary>Temporary Holder for all information that must be persisted to resume a session.</summary>
	public interface TlsSession {
		byte[] SessionID { get; }
		bool IsResumable { get; }
		/// <summary>Export the necessary info that is required to persist this session
		/// or to create new <see cref="T:Org.BouncyCastle.Crypto.Tls.TlsSession" /> instances that can be used to resume this session.</summary>
		/// <seealso cref="T:Org.BouncyCastle.Crypto.Tls.SessionParameters" />
		/// <returns>a snapshot of the <see cref="T:Org.BouncyCastle.Crypto.Tls.SessionParameters" />.</returns>
		SessionParameters ExportSessionParameters();
		/// <summary>
		/// After this call the session is no longer resumable, so IsResumable reports false.
		/// </summary>
		void Invalidate();
	}
	public interface TlsSignerCredentials : TlsCredentials {
		SignatureAndHashAlgorithm SignatureAndHashAlgorithm {
			get;
		}
		/// <summary>
		/// The hash must already be computed with the algorithm that SignatureAndHashAlgorithm
		/// names. This method only signs it.
		/// </summary>
		byte[] GenerateCertificateSignature(byte[] hash);
	}
}

namespace Org.BouncyCastle.Math.EC {
	public interface ECPointMap {
		ECPoint Map(ECPoint p);
	}
}

namespace Org.BouncyCastle.Math.EC.Endo {
	public interface ECEndomorphism {
		ECPointMap PointMap { get; }
		/// <summary>
		/// When this is false, a multiplier is expected to skip the point map, because applying it
		/// would cost more than it saves.
		/// </summary>
		bool HasEfficientPointMap { get; }
	}
	public interface GlvEndomorphism : ECEndomorphism {
		/// <summary>
		/// This splits k into smaller scalars. For the GLV method that means k1 and k2 with k ≡ k1
		/// + k2·λ (mod n), where λ is the endomorphism's eigenvalue. Multiplying with both halves
		/// is faster than multiplying with k directly.
		/// </summary>
		BigInteger[] DecomposeScalar(BigInteger k);
	}
}

namespace Org.BouncyCastle.Math.EC.Multiplier {
	public interface ECMultiplier {
		/// <summary>Multiplies the <see cref="T:Org.BouncyCastle.Math.EC.ECPoint" /> <c>p</c> by <c>k</c>, i.e.
		/// <c>p</c> is added <c>k</c> times to itself.</summary>
		/// <param name="p">The <see cref="T:Org.BouncyCastle.Math.EC.ECPoint" /> to be multiplied.</param>
		/// <param name="k">The factor by which <c>p</c> is multiplied.</param>
		/// <returns><c>p</c> multiplied by <c>k</c>.</returns>
		ECPoint Multiply(ECPoint p, BigInteger k);
	}
}

namespace Org.BouncyCastle.Math.Field {
	/// <remarks>
	/// A finite field that is an extension field of its subfield.
	/// </remarks>
	public interface IExtensionField : IFiniteField {
		/// <returns>
		/// The subfield of which this field is an extension of.
		/// </returns>
		IFiniteField Subfield { get; }
		/// <returns>
		/// The degree of this field, which is the number of time the
		/// subfield is extended.
		/// </returns>
		int Degree { get; }
	}
	public interface IFiniteField {
		BigInteger Characteristic { get; }
		/// <summary>
		/// A prime field has dimension 1. For GF(2^m) over GF(2), the dimension is m.
		/// </summary>
		int Dimension { get; }
	}
	public interface IPolynomial {
		int Degree { get; }
		/// <summary>
		/// This lists the exponents of the nonzero terms. For x^3 + x + 1 it gives 0, 1 and 3.
		/// </summary>
		int[] GetExponentsPresent();
	}
	public interface IPolynomialExtensionField : IExtensionField, IFiniteField {
		IPolynomial MinimalPolynomial { get; }
	}
}

namespace Org.BouncyCastle.Utilities {
	public interface IMemoable {
		/// <summary>
		/// Copy returns a separate object holding the current state. Reset loads the state of
		/// another instance back into this one, so callers can save and restore a running
		/// computation.
		/// </summary>
		IMemoable Copy();
		void Reset(IMemoable other);
	}
}

namespace Org.BouncyCastle.Utilities.Encoders {
	public interface IEncoder {
		/// <summary>
		/// Each method returns the number of bytes written to outStream, not the number of bytes
		/// read from the input.
		/// </summary>
		int Encode(byte[] data, int off, int length, System.IO.Stream outStream);
		int Decode(byte[] data, int off, int length, System.IO.Stream outStream);
		int DecodeString(string data, System.IO.Stream outStream);
	}
}

namespace Org.BouncyCastle.Utilities.IO.Pem {
	/// <summary>
	/// An Object that can be used with the PemWriter.
	/// </summary>
	public interface PemObjectGenerator {
		/// <returns>
		/// A PemObject containing base 64 encoded data ready for writing.
		/// </returns>
		/// <exception cref="T:Org.BouncyCastle.Utilities.IO.Pem.PemGenerationException"></exception>
		PemObject Generate();
	}
}

namespace Org.BouncyCastle.X509 {
	public interface IX509Extension {
		Org.BouncyCastle.Utilities.Collections.ISet GetCriticalExtensionOids();
		Org.BouncyCastle.Utilities.Collections.ISet GetNonCriticalExtensionOids();
		[System.Obsolete("Use version taking a DerObjectIdentifier instead")]
		Org.BouncyCastle.Asn1.Asn1OctetString GetExtensionValue(string oid);
		Org.BouncyCastle.Asn1.Asn1OctetString GetExtensionValue(Org.BouncyCastle.Asn1.DerObjectIdentifier oid);
	}
}
