/*
 * A serializable bundle entry with name, crc, hash, lengths and flags; isCached and zipList are
 * excluded from serialization.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BundleData
{
    public string name = string.Empty;
    public uint crc;
    public string hash = string.Empty;
    public long len;
    public long zipped_len;
    public bool isOnDemand;
    public bool isCompressed;
    [NonSerialized]
    public bool isCached;
    [NonSerialized]
    public List<string> zipList;
}
