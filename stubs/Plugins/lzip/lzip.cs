// Stand-in for the lzip native zip plugin: unpacks zip archives and deflated buffers with System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>Unpacks the archive (from fileBuffer if given, else from the zipArchive file) into outPath, overwriting.
    /// progress[0] gets the number of entries and proc[0] the bytes unpacked. Returns 1, or -1 for a damaged archive.</summary>
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] fileBuffer, int[] proc)
    {
        try
        {
            using (Stream source = fileBuffer != null ? new MemoryStream(fileBuffer) : File.OpenRead(zipArchive))
            using (ZipArchive archive = new ZipArchive(source, ZipArchiveMode.Read))
            {
                archive.ExtractToDirectory(outPath, true);
                if (progress != null && progress.Length > 0) progress[0] = archive.Entries.Count;
                if (proc != null && proc.Length > 0)
                {
                    long bytes = 0;
                    foreach (ZipArchiveEntry entry in archive.Entries) bytes += entry.Length;
                    proc[0] = (int)bytes;
                }
            }
            return 1;
        }
        catch (InvalidDataException)
        {
            return -1;
        }
    }

    /// <summary>Inflates a raw deflate buffer.</summary>
    public static byte[] decompressBuffer(byte[] buffer)
    {
        using (DeflateStream inflater = new DeflateStream(new MemoryStream(buffer), CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream())
        {
            inflater.CopyTo(output);
            return output.ToArray();
        }
    }
}
