/*
 * Holds the client's server configuration. Load reads it from the ServerData.json text asset with
 * LitJson and then passes it to PortConfig.ApplyOverride. Field initializers give the values kept
 * when the JSON has no such key. IsCheckVersion compares dotted version strings as integers built
 * by VersionToInteger. The lookup helpers pick localized text or URLs from servercheck or the
 * dravelio dictionaries.
 */
using System;
using SWFA.Port;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ServerData
{
	public string cdn_server;
	public string web_server;
	public string market_url;
	public string min_version;
	public string max_version;
	public string[] whitelist;
	public int http_conntimeout = 15;
	public int http_timeout = 20;
	public int http_dltimeout = 15;
	public bool servercheck_yn;
	public Dictionary<string, string> servercheck;
	public int count_success_matchserver_cache = 3;
	public bool encreq_yn = true;
	public bool iloveapple_yn;
	public bool security_yn;
	public DraveLio dravelio;
	public int replay_play_min_version = 23;

	public Feature feature = new Feature { 
		alliance_yn = true, 
		helpdesk_yn = true,
		guide_yn = true,
		community_yn = true,
		coupon_yn = true,
		replay_yn = true,
		donation_yn = true,
		tutorialskip_yn = true,
		uselocalpathfinding_yn = true,
		default_arcade_mode = 0,
		arcade_mode_free_able_giveup = true,
		recording_yn = true,
		charcaching_yn = true,
		fxcaching_yn = true,
		microphone_yn = true,
		superLeague_yn = true,
		singularSDK_yn = true,
	};
	public MatchFeature match_feature = new MatchFeature { 
		yn = true,
		user_ratio = 0.8,
		latency = 0.2,
		connect_timeout = 5,
	};
	public PingLogFeature ping_log_feature = new PingLogFeature { 
		yn = true,
		start_log = 0.8f,
		leave_freq = 0.2f,
	};

	/// <summary>
	/// Packs dot-separated numbers into one int with place weights 10000, 100 and 1, so "1.2.3"
	/// gives 10000 + 200 + 3 = 10203. A fourth part gets weight 0 and adds nothing, and a part of
	/// 100 or more spills into the place above. A part that int.Parse rejects gives -1, but a null
	/// ver throws from Split, which sits outside the try.
	/// </summary>
	private int VersionToInteger(string ver)
	{
		string[] verComporents = ver.Split('.');
		
		int versionNum = 0;
		int weight = 10000;
		for (int i = 0; i < verComporents.Length; ++i)
		{
			try
			{
				versionNum += int.Parse(verComporents[i]) * weight;
				weight /= 100;
			}
			catch (System.Exception)
			{
				return -1;
			}
		}
		
		return versionNum;
	}
	
	/// <summary>
	/// Below min_version forces an update, below max_version only suggests one, and anything else
	/// is OK. For example, with min "1.2.0" (10200) and max "1.3.0" (10300), "1.2.5" gives 10205
	/// and returns NeedUpdate. An unparsable ver maps to -1 and so falls below any parsable
	/// min_version.
	/// </summary>
	public VersionResultType IsCheckVersion(string ver)
	{
		int nowVersionNum = VersionToInteger(ver);
		int maxVersionNum = VersionToInteger(max_version);
		int minVersionNum = VersionToInteger(min_version);
		
		if (nowVersionNum < minVersionNum)
		{
			return VersionResultType.ForceNeedUpdate;
		}
		else if (nowVersionNum < maxVersionNum)
		{
			return VersionResultType.NeedUpdate;
		}
		
		return VersionResultType.OK;
	}

	/// <summary>
	/// Tries the lower-cased language code first, then the "en" entry, and returns an empty string
	/// if neither exists.
	/// </summary>
	public string GetServerCheckMessage(string lang)
	{
		if (servercheck == null)
		{
			return string.Empty;
		}

		string lower = lang.ToLower();

		if (servercheck.ContainsKey(lower))
		{
			return servercheck[lower];
		}
		else if (servercheck.ContainsKey("en"))
		{
			return servercheck["en"];
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// dravelio is a struct, so it is never null, but its dictionaries can be. On a missing key
	/// TryGetValue overwrites url with null, so the result is null rather than empty.
	/// </summary>
	public string GetCommunityUrl(string lang)
	{
		if (dravelio.community == null)
		{
			return string.Empty;
		}

		string url = string.Empty;
		dravelio.community.TryGetValue(lang.ToLower(), out url);

		return url;
	}

	/// <summary>
	/// Only Korean, Japanese and TraditionalChinese have their own keys; every other language reads
	/// "en". A missing key yields null, as in GetCommunityUrl.
	/// </summary>
	public string GetProbabilityUrl(global::DraveLio.Language _lan)
	{
		if (dravelio.probability == null)
		{
			return string.Empty;
		}

		string url = string.Empty;

		switch (_lan)
		{
		case global::DraveLio.Language.Korean:
			dravelio.probability.TryGetValue("kr", out url);
			break;
		case global::DraveLio.Language.Japanese:
			dravelio.probability.TryGetValue("ja", out url);
			break;
		case global::DraveLio.Language.TraditionalChinese:
			dravelio.probability.TryGetValue("zh", out url);
			break;
		default:
			dravelio.probability.TryGetValue("en", out url);
			break;
		}

		return url;
	}

	/// <summary>
	/// Has no "en" fallback; a null or empty code or a missing entry gives an empty string.
	/// </summary>
	public string GetLegalPolicyUrl(global::DraveLio.Language _lan)
	{
		if (dravelio.legalpolicy == null)
		{
			return string.Empty;
		}

		string lauguageCode = StringTable.GetLanguageCode(_lan);
		if (false == string.IsNullOrEmpty(lauguageCode))
		{
			lauguageCode = lauguageCode.ToLower();

			if (dravelio.legalpolicy.ContainsKey(lauguageCode))
			{
				return dravelio.legalpolicy[lauguageCode];
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Any exception, including a missing asset or malformed JSON, is swallowed and shows only as a
	/// null return, so callers must check for null.
	/// </summary>
	public static ServerData Load()
	{
		try
		{
			ServerData data = JsonMapper.ToObject<ServerData>(ResourceManager.Load<TextAsset>("ServerData.json", true).text);

			PortConfig.ApplyOverride(data);

			return data;
		}
		catch (System.Exception)
		{
			return null;
		}
	}

	[Serializable]
	public struct Feature
	{
		public bool alliance_yn;
		public bool helpdesk_yn;
		public bool guide_yn;
		public bool community_yn;
		public bool coupon_yn;
		public bool replay_yn;
		public bool donation_yn;
		public bool tutorialskip_yn;
		public bool uselocalpathfinding_yn;
		public int default_arcade_mode;
		public bool arcade_mode_free_able_giveup;
		public bool recording_yn;
		public bool charcaching_yn;
		public bool fxcaching_yn;
		public bool microphone_yn;
		public bool superLeague_yn;
		public bool singularSDK_yn;
	}

	[Serializable]
	public struct MatchFeature
	{
		public bool yn;
		public double user_ratio;
		public double latency;
		public double connect_timeout;
	}

	[Serializable]
	public struct DraveLio
	{
		public string zone;
		public bool uselog;
		public int httptimeoutsec;
		public Dictionary<string, string> community;
		public Dictionary<string, string> probability;
		public Dictionary<string, string> legalpolicy;
		public bool usefacebookloginviewinapp;
	}

	[Serializable]
	public struct PingLogFeature
	{
		public bool yn;
		public double start_log;
		public double leave_freq;
	}
}
