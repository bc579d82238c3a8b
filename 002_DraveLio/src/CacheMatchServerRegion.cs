// ------------------------------------------------------------------
//
// class of server cache info for fast connection.
//
// ------------------------------------------------------------------

public static class CacheMatchServerRegion
{
    public const string InvalidRegion = "none";

    /// <summary>
    /// Init sets this to -1, so the first CheckRegionList with a non-negative count differs from it
    /// and clears the cache.
    /// </summary>
    public static int RegionCount;

    public static string CurrentRegion;

    public static int SuccessCount;

    public static string RegionName;

    /// <summary>
    /// Any change in the region count clears the cached region name and its success count.
    /// </summary>
    public static void CheckRegionList(int count)
    {
        if (CacheMatchServerRegion.RegionCount == count) return;

        CacheMatchServerRegion.RegionCount = count;
        CacheMatchServerRegion.InvalidateCache();

        Debug.LogWarning("Invalidate by Change Region Count.",
            filter: LogFilter.SYSTEM);
    }

    public static void InvalidateCache()
    {
        CacheMatchServerRegion.SuccessCount = 0;
        CacheMatchServerRegion.RegionName = InvalidRegion;
    }

    public static void Init()
    {
        RegionCount = -1;
        InvalidateCache();
    }

    /// <summary>
    /// Counts successes for CurrentRegion, which the caller sets beforehand; a different region
    /// resets the count, so that region's first success leaves SuccessCount at 1.
    /// </summary>
    public static void SuccessConnect()
    {
        if (CacheMatchServerRegion.CurrentRegion != CacheMatchServerRegion.RegionName)
        {
            CacheMatchServerRegion.InvalidateCache();
            CacheMatchServerRegion.RegionName = CacheMatchServerRegion.CurrentRegion;

            Debug.LogWarning("Invalidate by Change Region Name.",
                filter: LogFilter.SYSTEM);
        }

        CacheMatchServerRegion.SuccessCount++;
    }

    /// <summary>
    /// Clears the cache only when a region is cached, so repeated failures log only once.
    /// </summary>
    public static void FailConnect()
    {
        if (CacheMatchServerRegion.RegionName != InvalidRegion)
        {
            CacheMatchServerRegion.InvalidateCache();

            Debug.LogWarning("Invalidate by Connection Failed.",
                filter: LogFilter.SYSTEM);
        }
    }

    public static string GetCacheMatchServerRegion()
    {
        // The cached name is returned only after the successes reach the threshold set by the
        // server; with a threshold of 3, two successes still give "none".
        if (CacheMatchServerRegion.SuccessCount < MainSystem.server.count_success_matchserver_cache)
            return InvalidRegion;

        return CacheMatchServerRegion.RegionName;
    }
}
