/*
 * Builds a length-prefixed byte payload from replay metadata and a recording, and checks an
 * Ed25519 signature over it. It also inflates zlib or raw deflate data under output size limits.
 * SigningPayload and Verify share WritePayload, so the bytes returned for signing are the same
 * ones Verify streams into the signer through SignerStream, without building a buffer.
 * InflateBounded inflates in chunks against a running cap, while Inflate decodes in one call into
 * a buffer sized to an exact expected length. Bad input raises exceptions instead of giving
 * partial results.
 */
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Utilities.Zlib;
using System;
using System.IO;
using System.Text;

namespace JALVAVIO.Replays {
public static class ZrplSignature {
    public const int MaxMetadata = 8 * 1024 * 1024;
    /// <summary>
    /// Besides the recording limit, this also caps the compressed input accepted by InflateBounded.
    /// </summary>
    public const int MaxReplay = 31 * 1024 * 1024;

    public static byte[] SigningPayload(byte[] metadata, byte[] replay) {
        CheckInputs(metadata, replay);
        using (MemoryStream output = new MemoryStream()) {
            WritePayload(output, metadata, replay);
            return output.ToArray();
        }
    }

    /// <summary>
    /// Wrong sizes throw, but an ArgumentException raised while initialising the signer with the
    /// key is reported as false.
    /// </summary>
    public static bool Verify(byte[] metadata, byte[] replay, byte[] signature,
            byte[] trustedPublicKey) {
        CheckInputs(metadata, replay);
        if (signature == null || signature.Length != 64)
            throw new ArgumentException("ZRPL signatures contain exactly 64 bytes.");
        if (trustedPublicKey == null || trustedPublicKey.Length != 32)
            throw new ArgumentException("Ed25519 public keys contain exactly 32 bytes.");
        Ed25519Signer signer = new Ed25519Signer();
        try {
            signer.Init(false, new Ed25519PublicKeyParameters(trustedPublicKey, 0));
        } catch (ArgumentException) {
            return false;
        }
        // Every payload byte must reach the signer before VerifySignature runs, so the using block
        // ends first.
        using (SignerStream payload = new SignerStream(signer))
            WritePayload(payload, metadata, replay);
        return signer.VerifySignature(signature);
    }

    private static void CheckInputs(byte[] metadata, byte[] replay) {
        // Empty arrays are rejected along with oversized ones, so neither length prefix can ever
        // be zero.
        if (metadata == null || metadata.Length == 0 || metadata.Length > MaxMetadata)
            throw new ArgumentException("ZRPL metadata size limit.");
        if (replay == null || replay.Length == 0 || replay.Length > MaxReplay)
            throw new ArgumentException("ZRPL recording size limit.");
    }

    /// <summary>
    /// The layout is the five ASCII bytes "ZRPL" plus a NUL, the value 1 in 4 bytes, an 8-byte
    /// metadata length, the metadata, an 8-byte recording length, and the recording. For example,
    /// 10 bytes of metadata and 20 of recording give 5+4+8+10+8+20 = 55 bytes.
    /// </summary>
    private static void WritePayload(Stream output, byte[] metadata, byte[] replay) {
        byte[] magic = Encoding.ASCII.GetBytes("ZRPL\0");
        output.Write(magic, 0, magic.Length);
        WriteLittleEndian(output, 1, 4);
        WriteLittleEndian(output, (ulong)metadata.Length, 8);
        output.Write(metadata, 0, metadata.Length);
        WriteLittleEndian(output, (ulong)replay.Length, 8);
        output.Write(replay, 0, replay.Length);
    }

    /// <summary>
    /// Emits the lowest byte first. For example, 300 with a count of 4 is written as 2C 01 00 00.
    /// </summary>
    private static void WriteLittleEndian(Stream output, ulong value, int count) {
        for (int i = 0; i < count; i++) {
            output.WriteByte((byte)value);
            value >>= 8;
        }
    }

    /// <summary>
    /// A write-only adapter that passes bytes straight to the signer; reading, seeking and length
    /// queries throw NotSupportedException.
    /// </summary>
    private sealed class SignerStream : Stream {
        private readonly Ed25519Signer signer;

        public SignerStream(Ed25519Signer signer) { this.signer = signer; }

        public override void Write(byte[] buffer, int offset, int count) {
            signer.BlockUpdate(buffer, offset, count);
        }
        public override void WriteByte(byte value) { signer.Update(value); }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }
        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}

public static class ZrplCompression {
    /// <summary>
    /// Expects zlib-wrapped data, since inflateInit(false) keeps the header. Output is produced in
    /// 64 KiB chunks and checked against maximum, which may not exceed 128 MiB.
    /// </summary>
    public static byte[] InflateBounded(byte[] input, int maximum) {
        if (input == null || input.Length == 0 ||
                input.Length > ZrplSignature.MaxReplay || maximum <= 0 ||
                maximum > 128 * 1024 * 1024)
            throw new InvalidDataException("Replay size limit.");
        ZStream stream = new ZStream();
        if (stream.inflateInit(false) != 0)
            throw new InvalidDataException("Inflater initialization failed.");
        try {
            stream.next_in = input;
            stream.avail_in = input.Length;
            using (MemoryStream output = new MemoryStream()) {
                byte[] chunk = new byte[1 << 16];
                while (true) {
                    stream.next_out = chunk;
                    stream.next_out_index = 0;
                    stream.avail_out = chunk.Length;
                    int result = stream.inflate(JZlib.Z_NO_FLUSH);
                    int produced = chunk.Length - stream.avail_out;
                    // The check runs before appending. With maximum 100000, a first chunk of 65536
                    // followed by 40000 more bytes totals 105536 and throws.
                    if (output.Length + produced > maximum)
                        throw new InvalidDataException(
                                "Expanded recording exceeds 128 MiB.");
                    output.Write(chunk, 0, produced);
                    if (result == JZlib.Z_STREAM_END) {
                        // Reaching the end with input left over, or with nothing produced, counts
                        // as invalid.
                        if (stream.avail_in != 0 || output.Length == 0)
                            throw new InvalidDataException(
                                    "Trailing replay data.");
                        return output.ToArray();
                    }
                    // A pass that yields no bytes and no stream end is treated as truncation,
                    // which also stops the loop from repeating without progress.
                    if (result != JZlib.Z_OK || produced == 0)
                        throw new InvalidDataException(
                                "Invalid or truncated RPL compression.");
                }
            }
        } finally {
            // Runs on every exit, thrown or returned, to release the inflater.
            stream.inflateEnd();
            stream.free();
        }
    }

    /// <summary>
    /// Decodes the slice [offset, offset+length), and raw selects deflate without a zlib header.
    /// </summary>
    public static byte[] Inflate(byte[] input, int offset, int length,
            int expected, bool raw) {
        // The long cast keeps offset+length from overflowing int.
        if (input == null || offset < 0 || length <= 0 ||
                (long)offset + length > input.Length || expected <= 0 ||
                expected > 128 * 1024 * 1024)
            throw new InvalidDataException("Compressed replay size limit.");
        ZStream stream = new ZStream();
        if (stream.inflateInit(raw) != 0)
            throw new InvalidDataException("Inflater initialization failed.");
        try {
            // The spare byte exposes overlong data. With expected 1000, a stream decoding to 1200
            // fills all 1001 bytes without reaching Z_STREAM_END, while one decoding to 999 fails
            // the total_out check.
            byte[] output = new byte[expected + 1];
            stream.next_in = input;
            stream.next_in_index = offset;
            stream.avail_in = length;
            stream.next_out = output;
            stream.avail_out = output.Length;
            int result = stream.inflate(JZlib.Z_FINISH);
            if (result != JZlib.Z_STREAM_END || stream.avail_in != 0 ||
                    stream.total_out != expected)
                throw new InvalidDataException(
                        "Truncated, oversized or trailing compressed replay data.");
            // Drops the spare byte once the length is confirmed.
            Array.Resize(ref output, expected);
            return output;
        } finally {
            stream.inflateEnd();
            stream.free();
        }
    }
}
}
