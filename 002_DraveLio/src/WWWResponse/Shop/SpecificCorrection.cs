namespace WWWResponse.Shop
{
    /// <summary>
    /// A card pack's scheduled probability boosts: from start_time, each chart of
    /// update_chart_list runs for its update_frequency seconds, one after another.
    /// </summary>
    [System.Serializable]
    public class SpecificCorrection
    {
        public int pack_id;
        public long start_time;
        public UpdateChartList[] update_chart_list;

        /// <summary>One stage of the schedule: the chart and the cards it boosts.</summary>
        [System.Serializable]
        public class UpdateChartList
        {
            public int update_chart;
            public int update_frequency;
            public int[] cards;
        }
    }

    /// <summary>
    /// The decompressed form of RefreshShop.specific_correction_compress.
    /// </summary>
    [System.Serializable]
    public class SpecCorrectDecompressGroup
    {
        public SpecificCorrection[] specific_correction;
    }
}
