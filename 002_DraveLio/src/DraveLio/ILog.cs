/*
 * Sends one game log, identified by log and detail ids, with keyed data.
 */
using System.Collections.Generic;

namespace DraveLio
{
	public interface ILog
	{
		void SendGameLog(int logId, int detailId, string pcSeq, Dictionary<string, object> logDataDic);
	}
}
