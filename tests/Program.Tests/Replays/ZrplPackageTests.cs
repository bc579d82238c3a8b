/*
 * Each case builds bytes with the LocalReplayFiles helpers, writes them to a temporary folder of
 * its own and reads them back through ZrplPreview.Read. It then hands the preview to the next
 * check in line. Every refusal is expected as InvalidDataException, usually with part of its
 * message. The trust case rewrites row 0 of ZrplTrust's private Development table by reflection
 * and restores the saved row in a finally block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using LitJson;
using SWFA.Port;
using Xunit;
using static Program.Tests.Replays.LocalReplayFiles;

namespace Program.Tests.Replays {
// What ZrplPreview.Read, ZrplTrust.Check, ZrplRecording.Validate and ZrplHistory.Read refuse in a .zrpl
// package or raw .rpl recording. Collection: the trust test lists its own key in ZrplTrust's static table.
[Collection("Game")]
public class ZrplPackageTests : IDisposable {
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh folder, which Dispose
    /// removes again.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "zrpl-" + Guid.NewGuid().ToString("N"));
    readonly byte[] raw = Recording(23);
    readonly byte[] packed;
    public ZrplPackageTests() { Directory.CreateDirectory(folder); packed = Zlib(raw); }
    public void Dispose() { Directory.Delete(folder, true); }

    string Write(string name, byte[] data) { string path = Path.Combine(folder, name); File.WriteAllBytes(path, data); return path; }
    /// <summary>
    /// Files with .rpl names hold a bare packed recording and go through the same reader as
    /// packages.
    /// </summary>
    ZrplPreview Read(byte[] package, string name = "a.zrpl") => ZrplPreview.Read(Write(name, package), true);
    void Refused(string message, byte[] package, string name = "a.zrpl") =>
        Assert.Contains(message, Assert.Throws<InvalidDataException>(() => Read(package, name)).Message);

    [Fact]
    public void SigningFieldsAndTheListedKeysDecideTrust() {
        string[][] development = (string[][])typeof(ZrplTrust).GetField("Development", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        string[] listed = development[0];
        var (publicKey, sign) = NewKey();
        JsonData md = Metadata(packed, raw.Length, false);
        MarkSigned(md, "test-issuer", "test-key-1");
        // One signature covers the metadata JSON and the packed recording; it is reused below on
        // altered metadata.
        byte[] meta = Encoding.UTF8.GetBytes(md.ToJson()), signature = sign(meta, packed);
        ZrplPreview signed = Read(Package(md, packed, signature));
        try {
            // A key the app does not list gives the unknown-signer warning, whatever the signature.
            Assert.Contains("unknown server", ZrplTrust.Check(signed, true));
            // A row holds the issuer id, the key id and the hex public key, and now names the test
            // key.
            development[0] = new[] { "test-issuer", "test-key-1", Convert.ToHexString(publicKey) };
            // Development keys count only in a development build.
            Assert.Contains("unknown server", ZrplTrust.Check(signed, false));
            Assert.Null(ZrplTrust.Check(signed, true));
            // The same signature over changed metadata fails.
            md["match_timestamp"] = 1700000001L;
            ZrplPreview changed = Read(Package(md, packed, signature), "b.zrpl");
            Assert.Contains("Invalid replay signature", Assert.Throws<InvalidDataException>(() => ZrplTrust.Check(changed, true)).Message);
        }
        finally { development[0] = listed; }

        // Unsigned: the warning; an issuer left behind by a stripped signature, or an unknown signing
        // version, is refused.
        JsonData unsigned = Metadata(packed, raw.Length, false);
        Assert.Contains("unsigned", ZrplTrust.Check(Read(Package(unsigned, packed), "c.zrpl"), false));
        unsigned["issuer_id"] = "test-issuer";
        Assert.Contains("contradictory", Assert.Throws<InvalidDataException>(() => ZrplTrust.Check(Read(Package(unsigned, packed), "d.zrpl"), false)).Message);
        // md still carries the changed timestamp, so getting the version message shows the version
        // is checked before the signature.
        md["signing_version"] = 2;
        Assert.Contains("Unsupported replay signature", Assert.Throws<InvalidDataException>(() =>
            ZrplTrust.Check(Read(Package(md, packed, signature), "e.zrpl"), true)).Message);
    }

    [Fact]
    public void DamagedArchivesAreRefused() {
        byte[] good = Package(Metadata(packed, raw.Length, false), packed);
        Read(good);
        // The packed recording appears verbatim in the archive. Flipping a bit five bytes into it
        // changes stored data but none of the headers.
        byte[] crc = (byte[])good.Clone(); crc[good.AsSpan().IndexOf(packed) + 5] ^= 1;   // a byte of the stored recording
        Refused("CRC mismatch", crc);
        byte[] magic = (byte[])good.Clone(); magic[0] = (byte)'X';            // the first local header
        Refused("conflicting ZIP header", magic);
        // Dropping the last byte cuts off the end-of-central-directory record.
        Refused("Missing ZIP directory", good.AsSpan(0, good.Length - 1).ToArray());
        // A 63-byte signature entry, one byte short of an Ed25519 signature, is refused on size.
        Refused("ZIP entry size limit", Package(Metadata(packed, raw.Length, false), packed, new byte[63]));
        JsonData md = Metadata(packed, raw.Length, false); md["replay_sha256"] = new string('0', 64);
        Refused("Recording checksum mismatch", Package(md, packed));
        Refused("Unsupported replay package version", Package(Metadata(packed, raw.Length, false, 22), packed));
        // The package is one byte over MaxPackage, with the valid archive at the end so its
        // directory is still found; only the total size is wrong.
        byte[] big = new byte[ZrplPreview.MaxPackage + 1]; good.CopyTo(big, big.Length - good.Length);
        Refused("32 MiB", big);
    }

    [Fact]
    public void RecordingThatDisagreesWithItsPackageOrBadTablesAreRefused() {
        // The recording's result (winner) must equal the metadata's; the inflated size must be exact.
        JsonData md = Metadata(packed, raw.Length, false); md["winner_team"] = 2;
        // Winner 2 in the metadata disagrees with the recording. The next two lines state an
        // inflated size one byte short and one byte long.
        Assert.Throws<InvalidDataException>(() => ZrplRecording.Validate(Read(Package(md, packed))));
        Assert.Throws<InvalidDataException>(() => ZrplRecording.Validate(Read(Package(Metadata(packed, raw.Length - 1, false), packed))));
        Assert.Throws<InvalidDataException>(() => ZrplRecording.Validate(Read(Package(Metadata(packed, raw.Length + 1, false), packed))));

        JsonData tables = Metadata(packed, raw.Length);
        // Changing the first chunk of the first engine resource breaks its checksum. Renaming that
        // resource makes the set be reported as incomplete.
        tables["engine_resources"][0]["chunks"][0] = "CARD_ID\n1";
        Assert.Contains("checksum", Assert.Throws<InvalidDataException>(() => ZrplHistory.Read(Read(Package(tables, packed)))).Message);
        tables = Metadata(packed, raw.Length);
        tables["engine_resources"][0]["name"] = "other";
        Assert.Contains("incomplete", Assert.Throws<InvalidDataException>(() => ZrplHistory.Read(Read(Package(tables, packed)))).Message);
    }

    [Fact]
    public void RawRecordingOfAnUnsupportedVersionOrCutShortIsRefused() {
        Assert.Equal(21, Read(Zlib(Recording(21)), "ok.rpl").RecordingVersion);
        Refused("Supported versions: 20-23", Zlib(Recording(19)), "old.rpl");
        Refused("Supported versions: 20-23", Zlib(Recording(24)), "new.rpl");
        // Two bytes are cut before packing, so the zlib stream is sound but the recording inside
        // is not.
        Refused("Invalid or incompatible replay recording", Zlib(raw.AsSpan(0, raw.Length - 2).ToArray()), "cut.rpl");
        byte[] z = Zlib(raw);
        // Cutting the last four bytes of the zlib stream removes its Adler-32 trailer.
        Assert.Throws<InvalidDataException>(() => Read(z.AsSpan(0, z.Length - 4).ToArray(), "short.rpl"));
    }
}
}
