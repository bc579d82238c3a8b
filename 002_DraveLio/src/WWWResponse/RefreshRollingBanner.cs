/*
 * Rolling banner list. content holds BannerInfo entries, each with a start and end time, title,
 * description texts, image name, link id, link url and a sort value.
 */
using System;
using System.Collections.Generic;

namespace WWWResponse
{

    [Serializable]
    public class RefreshRollingBanner : Empty
    {
        [Serializable]
        public class BannerInfo
        {
            public string     info_desc;                          // 설명
            public long       start_time;
            public string     img_name;                           // n / a
            public string     banner_desc;                        // 배너 내 설명 텍스트
            public int        link_id;                            // 관련 ID
            public int        sn;
            public long       end_time;
            public string     link_url;                           // open 할 URL
            public string     banner_title;                       // 배너 제목
            public int        sort;                               // 정렬 순
        }

        #region LOAD_PARAM
        /// <summary>
        /// RefreshInfo also carries a rolling_banner_checksum string of the same kind.
        /// </summary>
        public string                       checksum;
        /// <summary>
        /// content is a List rather than an array, and nothing here orders it; sort is only a field
        /// on each entry.
        /// </summary>
        public List<BannerInfo> content;
        #endregion LOAD_PARAM
    }
}
