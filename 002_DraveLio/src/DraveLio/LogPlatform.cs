/*
 * ILog implementation that accepts game logs and discards them.
 */
using System.Collections.Generic;

namespace DraveLio
{
    public class LogPlatform : ILog
    {
        public void SendGameLog(int logId, int detailId, string pcSeq, Dictionary<string, object> logDataDic) { }
    }
}
