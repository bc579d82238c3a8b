/*
 * Sends server packets through one shared queue. Each public wrapper builds a typed WWWRequest
 * with Create<T>, adds its fields and calls Request. Request starts RequestAsync under a fresh key
 * in requestTable. RequestAsync waits until no other request is in flight, posts the request with
 * BestHTTP using one of three waiting styles, hands the response to the request and runs its
 * callback; a callback that returns false sends the result into shared error handling, which shows
 * a popup and then either sends again or stops. A successful login builds the per-user AES cipher
 * that Encrypt and Decrypt use, and the remaining helpers handle Base64-zip payloads, replay
 * downloads and JSON snapshots of shop and mission state kept in local storage.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;

using DG.Tweening;

using BestHTTP;

using LitJson;
using TordeVia;

/// <summary>
/// Every member is static. The throttle time, the in-flight count, the request table and the cipher
/// are shared by all callers, so requests from any screen compete for the same one-at-a-time slot.
/// </summary>
public class WWWHelper : SingletonHideInstance<WWWHelper>
{
	#region Field

	public static string url = string.Empty;

	// 사용자 인증에 성공한 시간 값
	private static float lastVerifyTime = 0.0f;

	// 사용자 인증의 최대 유효시간 (1주일마다 인증 갱신)
	private const float verifyInterval = 7.0f * 24 * 60 * 60;

	// 사용자 요청 딜레이 시간 값
	private static float lastRequestTime = -requestInterval;

	// Wait 딜레이 상수 값
	private const float requestInterval = 0.60f;

	// 요청 테이블
	private static ListMap<int, SWCoroutine> requestTable = new ListMap<int, SWCoroutine>();

	// 요청 키 값
	private static int requestKey = 0;

	// 요청 완료된 수
	private static int requestCount = 0;

	// 암호화 매니져
	private static RijndaelManaged rijndael;

	#endregion

	#region Property

	// 사용자 대기 여부
	public static bool IsWaiting { get { return Time.unscaledTime - lastRequestTime <= requestInterval; } }

	// 사용자 요청 여부
	public static bool IsRequesting { get { return requestCount >= 1; } }

	// 서버 유효 시간 만료 여부
	public static bool IsExpired { get { return false; } }

	#endregion

	#region Method
	
	/// <summary>
	/// Stops every coroutine held in requestTable, then resets the table and both counters. The
	/// next Request after this gets key 1 again.
	/// </summary>
	public static void Abort()
	{
		// 모든 WWW 코루틴 제거
		for (int i = 0; i < requestTable.Count; i++)
		{
			SWCoroutine coroutine = requestTable.GetAt(i);
			
			if (coroutine != null)
			{
				MainSystem.KillSystemCoroutine(coroutine);
			}
		}
		
		// 맵 초기화
		requestTable.Clear();
		// Killed coroutines never reach their own decrement and Remove at the end of RequestAsync.
		// The count must be forced to zero here, or IsRequesting would stay true and every later
		// request would wait forever.
		requestKey = 0;
		requestCount = 0;
	}

	/// <summary> 서버 패킷을 요청합니다. </summary>
	public static void Request(WWWRequest _item)
	{
		// Pre-increment makes keys start at 1 and stay unique until Abort resets them. The same
		// key goes to RequestAsync so it can remove its own table entry when it ends.
		int key = ++requestKey;
		// Starting the coroutine only queues the work. RequestAsync waits for any in-flight
		// request itself, so requests issued together are sent one after another.
		SWCoroutine coroutine = MainSystem.RunSystemCoroutine(RequestAsync(key, _item));
		requestTable.Add(key, coroutine);
	}

	/// <summary>
	/// Silent wait: sends at once, with no loading scope, no throttle wait and no update of
	/// lastRequestTime. It then polls the BestHTTP request once per frame until MoveNext reports
	/// that it is finished.
	/// </summary>
	private static IEnumerator WaitForResponseQuietAsync(HTTPRequest _http)
	{
		_http.Send();
		while (_http.MoveNext())
			yield return null;
	}

	/// <summary>
	/// Default wait, used when the request is neither silent nor prioritised. It throttles
	/// non-silent sends to one per requestInterval and logs each URI as it goes out.
	/// </summary>
	private static IEnumerator WaitForResponseNonBlockAsync(HTTPRequest _http)
	{
		// The loading scope spans the throttle wait, the send and the polling, and is released
		// only once the response has arrived.
		using (Loading.LoadingScope scope = Loading.LoadingScope.Lock())
		{
			// IsWaiting stays true while less than or equal to 0.6 s has passed since the last
			// stamped send. After a send at unscaled time 10.0, a request reaching this line at
			// 10.3 yields frame by frame until time passes 10.6.
			while (IsWaiting) 
				yield return null;
			
			_http.Send();
			
			// Stamped right after Send, so the next non-silent request measures its gap from this
			// send, not from when it was queued.
			lastRequestTime = Time.unscaledTime;
			Debug.LogInfo(Debug.Deco(string.Format("[WWW] [{0:f2}] {1}", lastRequestTime, _http.Uri.ToString()), "778899"), null, LogFilter.SYSTEM);
			
			while (_http.MoveNext()) 
				yield return null;
		}
	}

	/// <summary>
	/// Blocking wait for requests with a non-default priority. It adds a camera-event scope around
	/// the whole default wait and, while a UI screen is current, locks the back button.
	/// </summary>
	private static IEnumerator WaitForResponseBlock(HTTPRequest _http)
	{
		using (DisableCameraEventScope scope = DisableCameraEventScope.Lock())
		{
			if (MainSystem.ui.current != null)
			{
				BackButtonScope.Lock();
			}
			
			// Runs the default wait inline by stepping its enumerator, so the throttle and the
			// loading scope apply here too, nested inside the camera scope.
			IEnumerator _enumerator = WaitForResponseNonBlockAsync(_http);
			while (_enumerator.MoveNext())
				yield return null;
			
			if (MainSystem.ui.current != null)
			{
				BackButtonScope.Release();
			}
		}
	}

	/// <summary>
	/// Drives one request to the end: wait for the single in-flight slot, send, let the request
	/// store the response, then run its callback. A callback that returns true marks the request
	/// done. A callback that returns false hands the stored result to the error chain below, where
	/// most codes end the request with a popup and two of them (offline matching and the generic
	/// case) let the user send it again.
	/// </summary>
	private static IEnumerator RequestAsync(int _key, WWWRequest _item)
	{
		// Retry budget. It is checked only after a callback rejects, and only the branches that
		// fall through to a resend decrement it. Sends happen with 3, 2, 1 and 0 left; rejecting
		// the fourth send shows the retry-failed popup.
		int _tried = 3;
		
		// Coroutines run on the main thread, so no other coroutine can run between this check and
		// the increment below. A request created inside another request's callback waits here
		// until that outer request has passed its decrement.
		while (IsRequesting)
			yield return null;
		
		++requestCount;
		
		while (true)
		{
			// The URI is fetched again on every pass, and each send builds a new HTTPRequest that
			// is disposed before any resend.
			string uri = _item.GetUri();
			
			using (HTTPRequest _http = new HTTPRequest(new Uri(uri), HTTPMethods.Post))
			{
				// Only these two headers and the URI are set here; the method attaches no body.
				_http.AddHeader("Accept-Encoding", "gzip");
				_http.AddHeader("Content-Type", "application/json");
				
				IEnumerator _enumerator = null;
				
				// Picks the waiting style. IsSilent is checked first; otherwise any priority other
				// than the enum's default value gets the blocking wait, and the rest get the
				// default wait.
				if (_item.IsSilent)
					_enumerator = WaitForResponseQuietAsync(_http);
				else if (_item.GetPriority() != default(PriorityEnum))
					_enumerator = WaitForResponseBlock(_http);
				else
					_enumerator = WaitForResponseNonBlockAsync(_http);
				
				while (_enumerator.MoveNext())
					yield return null;
				
				// The response is disposed when this block ends, so whatever SetData keeps must
				// not rely on the response object staying usable.
				using (HTTPResponse response = _http.Response)
				{
					_item.SetData(_http, response);
				}
			}
			
			// The callback judges the result first. The shared error cases below are consulted
			// only when it returns false, so a callback that returns true for a failed response
			// suppresses all of these popups.
			if (_item.InvokeCallback())
			{
				_item.IsDone = true;
				break;
			}
			
			if (_tried <= 0)
			{
				// Retries used up. The loop waits for the popup to close before leaving, so the
				// request slot stays held while the popup is shown; its OK returns to the logo.
				AlertPopup _popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "NETWORK_MSG_RETRY_FAIL", false, MainSystem.ReturnToLogo);
				
				while (!_popup.IsClosed)
					yield return null;
				
				break;
			}
			
			// The error checks run in order on the response stored by SetData, and the first match
			// wins.
			WWWResponse.Empty _data = _item.Data;
			
			// Ends the request at once without waiting for the popup. Its OK refreshes menu info
			// when the lobby is the current screen, clears all popups and moves the menu to the
			// lobby.
			if (WWWError.IsError(_data, PacketEnum.InvalidTicket))
			{
				// 네트워크 요청 도중에 라이벌샵 ICON이 변경되면, ticket invalid 에러가 발생함. 
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CONTENT_CLOSE_MSG_2", false, () =>
				{
					if (MainSystem.ui.current as Lobby != null)
						MainSystem.ui.main.Menu.RefreshInfo();

					MainSystem.ui.main.Popup.ClearPopup();
					MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
				});
				
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.TooManyAccess))
			{
				// Like most of the fatal cases below, this creates the popup and breaks without
				// waiting, so the slot is freed while the popup is still open.
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "NETWORK_LOGIN_OVERLAP", false, MainSystem.ReturnToLogo);
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.TooManyBadAccess))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "NETWORK_ERROR_LONG_TIME", false, MainSystem.ReturnToLogo);
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.CertificationFailed))
			{
				// A certification failure shows no popup from this method; GameBridge handles it.
				GameBridge.OnCertificationFailed(true, true);
				break;
			}
			else if (_data.resultCode == -995)
			{
				// Matched by the raw result code rather than through a PacketEnum value, then
				// ended like the other fatal cases.
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "ERROR_MSG_5", false, MainSystem.ReturnToLogo);
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.NeedUpdate))
			{
				// Update required. The popup is recreated each time it closes, and this loop has
				// no exit, so the coroutine keeps the request slot and no queued request after it
				// runs. OK opens the market.
				while (true)
				{
					AlertPopup _popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TITLE_MSG_NEWVERSION_1", false, MainSystem.OpenMarket);
					
					while (!_popup.IsClosed)
						yield return null;
				}
			}
			else if (WWWError.IsError(_data, PacketEnum.NeedMaintenance))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "TITLE_MSG_MAINTENANCE", false, MainSystem.ReturnToLogo);
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.OfflineMatching))
			{
				// Offers Retry or No. No sets the flag through the second callback and returns to
				// the logo. Retry leaves the flag false and falls through to the decrement, so the
				// same request is sent again.
				bool _isCanceled = false;
				AlertPopup _popup = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY_NO, "NETWORK_LOGIN_FAIL", false, null, () => { _isCanceled = true; });
				
				while (!_popup.IsClosed)
					yield return null;
				
				if (_isCanceled)
				{
					MainSystem.ReturnToLogo();
					break;
				}
			}
			else if (_data.resultCode == 5034)
			{
				// Another raw-code match, handled like the fatal cases: popup, then leave without
				// waiting.
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MSG_RESTART", false, MainSystem.ReturnToLogo);
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.HashParseError))
			{
				// Ends the request. After OK, the shop is refreshed with HIGH priority, which
				// takes the blocking wait.
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "SHOP_MSG_ERROR_HASH", true, () =>
				{
					MainSystem.ui.main.Menu.RefreshShop(PriorityEnum.HIGH);
				});
				
				break;
			}
			else if (WWWError.IsError(_data, PacketEnum.CheckSwordMasterRuneManageSlot))
			{
				InventorySystem.GotoRuneManageAlertPopup();
				break;
			}
			else
			{
				// Generic error. A code from the NMS source is first replaced by its source
				// description. The text is "code, command number": result -12 for command 37 gives
				// "-12, 37", placed into ERROR_MSG_1's format slot.
				int targetResultCode = _data.resultCode;
				if (WWWError.IsSource(targetResultCode, ErrorSourceEnum.NMS))
				{
					targetResultCode = WWWError.GetSourceDesc(targetResultCode);
				}
				bool _canceled = false;
				var descString = string.Empty;
				descString = string.Format("{0}, {1}", targetResultCode, (int)_item.command);
				
				AlertPopup _showError = MainSystem.ui.main.Popup.CreatePopup(AlertEnum.RETRY_NO, string.Format(StringTable.Get("ERROR_MSG_1"), descString), false, null, () => { _canceled = true; });
				
				// Waiting for the close keeps the slot held. Retry sends again; No returns to the
				// logo.
				while (!_showError.IsClosed)
					yield return null;

				if (_canceled)
				{
					MainSystem.ReturnToLogo();
					break;
				}
			}

			// Reached only by the offline-matching retry and the generic retry; every other branch
			// has already broken out or loops forever.
			_tried--;
		}
		
		// Frees the slot and drops this coroutine's table entry. This runs after every break, but
		// not when Abort kills the coroutine first.
		--requestCount;
		requestTable.Remove(_key);
	}

	/// <summary> 문자열을 UTF-8 Escape 코드 문자열로 변환합니다. </summary>
	public static string UrlEncode(string _s)
	{
		return WWW.EscapeURL(_s);
	}

	/// <summary> UTF-8 Escape 코드 문자열을 원본 문자열로 변환합니다. </summary>
	public static string UrlDecode(string _s)
	{
		return WWW.UnEscapeURL(_s);
	}

	/// <summary>
	/// Joins several compressed fields into one JSON object nested under KEY. With KEY "a" and
	/// pairs ("b", x), ("c", y) whose payloads decode to 1 and [2], the result is { "a" : {"b":
	/// 1,"c": [2]}}. An empty pair list returns an empty string, not an empty object. Decoded
	/// payloads are inserted verbatim, so each must already be valid JSON.
	/// </summary>
	public static string Decompress(string KEY, params KeyValuePair<string, string>[] _compStr)
	{
		if(_compStr.Length <= 0)
			return string.Empty;
			
		StringBuilder _builder = new StringBuilder(1024); // 초기화 (정해진)
		_builder.Append("{ \"").Append(KEY).Append("\" : {");

		for(int i = 0, cnt = _compStr.Length; i < cnt; ++i)
		{
			_builder.Append(Decompress(_compStr[i].Key, _compStr[i].Value));

			if (i != cnt -1)
			{
				_builder.Append(",");
			}
		}

		_builder.Append("}");
		
		_builder.Append("}");
		
		return _builder.ToString();
	}
	
	/// <summary> Base64로 인코딩된 문자열을 ZIP 알고리즘으로 압축을 풀어
	/// 일반 문자열로 인코딩 해서 반환해줍니다.
	/// string > base64 > zip(압축) > unicode </summary>
	public static string Decompress(string _str)
	{
		// Steps from the inside out: URL-unescape, Base64-decode, decompress with lzip, read the
		// bytes as UTF-8. Malformed Base64 throws FormatException from Convert.FromBase64String.
		return Encoding.UTF8.GetString(lzip.decompressBuffer(System.Convert.FromBase64String(UrlDecode(_str))));
	}

	public static string Decompress(string _key, string _str)
	{
		// Same pipeline as the one-argument overload, prefixed with the quoted key and a colon, so
		// the result is a JSON member such as "b": 1 ready to join into an object.
		return "\"" + _key + "\": " + Encoding.UTF8.GetString(lzip.decompressBuffer(System.Convert.FromBase64String(UrlDecode(_str))));
	}

	/// <summary> GET 방식으로 접근하는 URL을 생성합니다. </summary>
	public static Uri CreateUri(string _format, params object[] _argList)
	{
		StringBuilder _builder = new StringBuilder();
		// Appends the current millisecond timestamp as a t query parameter, so calls a millisecond
		// or more apart give different URLs. The format must not already hold a query string, or
		// the result would contain a second '?'.
		_builder.AppendFormat(_format, _argList).Append("?t=").Append(TimeUtil.GetCurrentTimestampMilliseconds());

		return new Uri(_builder.ToString());
	}

	/// <summary>
	/// Only builds the request. Nothing is queued until Request, RequestWithEncrypt or
	/// RequestWithoutEncrypt is called on it.
	/// </summary>
	public static WWWRequest<T> Create<T>(WWWPacket _command, Func<T, bool> _callback) where T : WWWResponse.Empty, new()
	{
		return new WWWRequest<T>(_command, _callback);
	}
	
	/// <summary> 사용자 인증 요청을 호출합니다. </summary>
	private static void Login(string apktoken, string nickname, int starterleaderid, Func<WWWResponse.Login, bool> _callback)
	{
		// Sent with RequestWithoutEncrypt. CacheRijndael runs only after this login succeeds,
		// inside VerifyAndLogin.
		Debug.LogWarning("Login apktoken received", null, LogFilter.SYSTEM);

		Create<WWWResponse.Login>(WWWPacket.login, _callback)
			.Add("pid", DraveLioDK.PlayerID)
			.Add("platform", "Android")
			.Add("country", DraveLioDK.CountryCode)
			.Add("region", DraveLioDK.Region)
			.Add("apktoken", apktoken)
			.Add("nickname", nickname)
			.Add("version", Application.version)
			.Add("language", StringTable.GetLanguageCode(DraveLioDK.Language))
			.Add("device_id", GameBridge.GetUDID())
			.Add("device_model", SystemInfo.deviceModel)
			.Add("starterleaderid", starterleaderid)
			.RequestWithoutEncrypt();
	}

	/// <summary> 유저 덱 설정 정보를 갱신하는 패킷 요청을 호출 합니다. </summary>
	public static void UpdateDeckList(int deck_group, IList<int> cardList, Func<WWWResponse.UpdateDeck, bool> _callback)
	{
		// Cards go out as card1..cardN in list order, so a three-card list sends card1, card2 and
		// card3. An empty list sends only the sid and deck_group.
		WWWRequest _request = Create<WWWResponse.UpdateDeck>(WWWPacket.updatedecklist, _callback)
		                                                     .AddSid()
		                                                     .Add("deck_group", deck_group);

		for (int i = 0; i < cardList.Count; i++)
		{
			_request.Add(string.Format("card{0}", i + 1), cardList[i]);
		}

		_request.Request();
	}

	/// <summary> 카드 레벨업 패킷 요청을 호출 합니다. </summary>
	public static void CardLevelUp(int card_id, Func<WWWResponse.CardLevelUp, bool> _callback)
	{
		Create<WWWResponse.CardLevelUp>(WWWPacket.cardlevelup, _callback)
			.AddSid()
			.Add("card_id", card_id)
			.Request();
	}

	/// <summary>
	/// 와일드 카드 패킷 요청을 호출합니다.
	/// </summary>
	/// <param name="wildCardID">와일드 카드 ID</param>
	/// <param name="reqestCardid">선택한 카드 ID</param>
	/// <param name="_callback">예외 처리를 위한 callback 펑션 </param>
	public static void WildCardChange(int wildCardID, int reqestCardid, Func<WWWResponse.WildCardChange, bool> _callback)
	{
		Create<WWWResponse.WildCardChange>(WWWPacket.usewildcard, _callback)
			.AddSid()
			.Add("wild_card_id", wildCardID)
			.Add("select_card_id", reqestCardid)
			.Request();
	}

	/// <summary> 카드 수집 슬롯 해금 패킷 요청을 호출 합니다. (오픈 조건 없는 경우) </summary>
	public static void UnlockSlot(int slot_id, Func<WWWResponse.UnlockSlot, bool> _callback)
	{
		Create<WWWResponse.UnlockSlot>(WWWPacket.unlockslot, _callback)
			.AddSid()
			.Add("slot_id", slot_id)
			.Request();
	}

	/// <summary> 카드 수집 슬롯 해금 패킷 요청을 호출 합니다. (조건부 오픈 슬롯용) </summary>
	public static void OpenSlot(int slot_id, int cash, Func<WWWResponse.OpenSlot, bool> _callback)
	{
		Create<WWWResponse.OpenSlot>(WWWPacket.openslot, _callback)
			.AddSid()
			.Add("slot_id", slot_id)
			.Add("cash", cash)
			.Request();
	}

	/// <summary> 상점 새로고침 패킷 요청을 호출 합니다. </summary>
	public static void RefreshShop(PriorityEnum _priority, Func<WWWResponse.Shop.RefreshShop, bool> _callback)
	{
		// The shop's current hash is sent along with the request. Any priority other than the
		// enum's default value makes RequestAsync use the blocking wait.
		Create<WWWResponse.Shop.RefreshShop>(WWWPacket.refreshshop, _callback)
			.Add("data_hash", MainSystem.shop.Hash)
			.AddSid()
			.SetPriority(_priority).Request();
	}

	public static void BuyItem(int goods_id, int goods_type, int goods_value, int goods_count, int buy_cnt, long refreshtime, Func<WWWResponse.BuyItem, bool> _callback)
	{
		Create<WWWResponse.BuyItem>(WWWPacket.buyitem, _callback)
			.AddSid()
			.Add("goods_id", goods_id)
			.Add("goods_type", goods_type)
			.Add("goods_value", goods_value)
			.Add("goods_count", goods_count)
			.Add("buy_cnt", buy_cnt)
			.Add("refreshtime", 0)
			.Add("data_hash", MainSystem.shop.Hash)
			.Request();
	}

	public static void BuyItemIncoineventShop(int event_no, int goods_id, int goods_count, string data_hash, Func<WWWResponse.BuyItemIncoineventShop, bool> _callback)
	{
		Create<WWWResponse.BuyItemIncoineventShop>(WWWPacket.buyitemincoineventshop, _callback)
			.AddSid()
			.Add("event_no", event_no)
			.Add("goods_id", goods_id)
			.Add("goods_count", goods_count)
			.Add("select_card_id", 0)
			.Add("data_hash", data_hash)
			.Request();
	}

	/// <summary> 스페셜 패키지 상품 구매 패킷 요청을 호출 합니다. </summary>
	public static void BuySpecialPackageItem(int goods_id, int goods_type, int goods_value, int _index, Func<WWWResponse.BuySpecialPackageItem, bool> _callback)
	{
		Create<WWWResponse.BuySpecialPackageItem>(WWWPacket.buyspecialpackageitem, _callback)
			.AddSid()
			.Add("goods_id", goods_id)
			.Add("goods_type", goods_type)
			.Add("goods_value", goods_value)
			.Add("select_idx", _index)
			.Add("data_hash", MainSystem.shop.Hash) // SCRUM-47621 [결제][상점] 상품 구매시도 시 상점HASH 체크 로직 누락.
			.Request();
	}

	/// <summary> 진행형 상품 레벨업 보상 패킷 요청을 호출합니다. </summary>	
	public static void LevelUpPackageReward(int goods_id, int package_id, int reward_level, Func<WWWResponse.LevelUpPackageReward, bool> _callback)
	{
		Create<WWWResponse.LevelUpPackageReward>(WWWPacket.leveluppackagereward, _callback)
			.AddSid()
			.Add("goods_id", goods_id)
			.Add("package_id", package_id)
			.Add("reward_level", reward_level)
			.Request();
	}

	/// <summary>
	/// Returns the request so the caller can poll IsDone. RequestAsync sets IsDone only after the
	/// callback accepts a response.
	/// </summary>
	public static WWWRequest GetLimitedGoodsStock(string goods_list, Func<WWWResponse.GetLimitedGoodsStock, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetLimitedGoodsStock>(WWWPacket.getlimitedgoodsstock, _callback)
			.AddSid()
			.Add("goods_list", goods_list)
			.Request();
		return _request;
	}

	/// <summary> 던전 플레이 티켓 구매 </summary>
	public static void Dungeonbuyplayticket(int use_cash_amount, Func<WWWResponse.Dungeonbuyplayticket, bool> _callback)
	{
		Create<WWWResponse.Dungeonbuyplayticket>(WWWPacket.dungeonbuyplayticket, _callback)
			.AddSid()
			.Add("use_cash_amount", use_cash_amount)
			.Request();
	}

	/// <summary> 카드수집 슬롯 빈칸 오픈 </summary>
	public static void OpenFreeSlot(Func<WWWResponse.OpenFreeSlot, bool> _callback)
	{
		Create<WWWResponse.OpenFreeSlot>(WWWPacket.openfreeslot, _callback).AddSid().Request();
	}

	/// <summary> (별) 미션 슬롯 빈칸 오픈 </summary>
	public static void OpenMissionSlot(Func<WWWResponse.OpenFreeSlot, bool> _callback)
	{
		Create<WWWResponse.OpenFreeSlot>(WWWPacket.openmissionslot, _callback).AddSid().Request();
	}

	/// <summary> 카드팩 보상 확정 패킷 요청을 호출 합니다. </summary>
	public static WWWRequest PlayPackReward(int select_card_id, Func<WWWResponse.PlayPackReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.PlayPackReward>(WWWPacket.playpackreward, _callback)
									 .AddSid()
									 .Add("select_card_id", select_card_id)
									 .Request();
		return _request;
	}

	/// <summary> 래더 랭킹 리스트를 쿼리하는 패킷 요청을 호출 합니다. </summary>
	public static WWWRequest RankingList<T>(int ranking_type, int is_current, int is_local, Func<T, bool> _callback) where T : WWWResponse.Empty, new()
	{
		// Generic over the response type, so ladder and clan rankings share the rankinglist
		// packet. ClanRankingList passes 0 for is_local.
		WWWRequest _request = Create<T>(WWWPacket.rankinglist, _callback)
									 .AddSid()
									 .Add("ranking_type", ranking_type)
									 .Add("is_current", is_current)
									 .Add("is_local", is_local)
									 .Request();
		return _request;
	}

	public static WWWRequest LadderRankingList(int ranking_type, int is_current, int is_local, Func<WWWResponse.LadderRankingList, bool> _callback)
	{
		WWWRequest _request = RankingList<WWWResponse.LadderRankingList>(ranking_type, is_current, is_local, _callback);
		return _request;
  }

	public static WWWRequest ClanRankingList(int ranking_type, int is_current, Func<WWWResponse.ClanRankingList, bool> _callback)
	{
		WWWRequest _request = RankingList<WWWResponse.ClanRankingList>(ranking_type, is_current, 0, _callback);
		return _request;
  }

	/// <summary> 국가 엠블램 변경 패킷 요청을 호출 합니다. </summary>
	public static void CountryEmblemMod(int countryCode, Func<WWWResponse.CountryEmblemMod, bool> _callback)
	{
		Create<WWWResponse.CountryEmblemMod>(WWWPacket.countryemblemmod, _callback)
			.AddSid()
			.Add("country_emblem", countryCode)
			.Request();
	}

	/// <summary> 래더 랭킹 타이틀 수령 패킷 요청을 호출 합니다. </summary>
	public static WWWRequest RewardLadderRanking(Func<WWWResponse.RewardLadderRanking, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RewardLadderRanking>(WWWPacket.rewardladderranking, _callback)
		                                                               .AddSid()
		                                                               .Request();
		return _request;
	}

	/// <summary> 유저 정보을 가져오는 패킷 요청을 호출 합니다. </summary>
	public static void GetUserInfo(long usn, Func<WWWResponse.UserInfo, bool> _callback)
	{
		Create<WWWResponse.UserInfo>(WWWPacket.getuserinfo, _callback)
			.AddSid()
			.Add("usn", usn)
			.Request();
	}

	/// <summary> 사용 토큰 생성 </summary>
	private static void NMSToken(Func<WWWResponse.Token, bool> _callback)
	{
		// Unencrypted and carrying only the player id. Its token feeds both Login and NMSVerify.
		Create<WWWResponse.Token>(WWWPacket.nmstoken, _callback)
			.Add("pid", DraveLioDK.PlayerID)
			.RequestWithoutEncrypt();
	}

	/// <summary> 사용자 인증 </summary>
	private static void NMSVerify(string apktoken, Func<WWWResponse.Verify, bool> _callback)
	{
		// Unlike Login, this includes the sid and is sent with RequestWithEncrypt, so it only
		// makes sense after a login has set up the session.
		Create<WWWResponse.Verify>(WWWPacket.nmsverify, _callback)
			.Add("pid", DraveLioDK.PlayerID)
			.AddSid()
			.Add("apktoken", apktoken)
			.RequestWithEncrypt();
	}

	/// <summary> 빌링서버와 결제 준비를 위한 패킷 요청을 호출 합니다. 게임서버의 코인 차감은 없음 </summary>
	public static void BillingStart(string pid, string storetype, int goods_id, string itemid, string country_code, int promotedIAP, Func<WWWResponse.BillingStart, bool> _callback)
	{
		Create<WWWResponse.BillingStart>(WWWPacket.billingstart, _callback)
			.AddSid()
			.Add("pid", pid)
			.Add("storetype", storetype)
			.Add("goods_id", goods_id)
			.Add("itemid", itemid)
			.Add("country_code", country_code)
			.Add("promotediap", promotedIAP)
			.Add("data_hash", MainSystem.shop.Hash)
			.Request();
	}

	/// <summary> 빌링서버에 영수증을 보내 결제 검증을 하는 패킷 요청을 호출 합니다. </summary>
	public static void BillingVerify(string pid, string storetype, string purchases, string country_code, Func<WWWResponse.BillingVerify, bool> _callback)
	{
		// The receipt string uses AddWithoutEncode, while every other field here goes through Add.
		Create<WWWResponse.BillingVerify>(WWWPacket.billingverify, _callback)
			.AddSid()
			.Add("pid", pid)
			.Add("storetype", storetype)
			.AddWithoutEncode("purchases", purchases)
			.Add("country_code", country_code)
			.Request();
	}
	
	/// <summary> 일일 미션 모두 보상 받기 </summary>
	public static void MissionDailyRewardAll(Func<WWWResponse.MissionDailyRewardAll, bool> _callback)
	{
		Create<WWWResponse.MissionDailyRewardAll>(WWWPacket.missiondailyrewardall, _callback).AddSid().Request();
	}

	/// <summary> 메인 미션 보상 패킷 요청을 호출 합니다. </summary>
	public static WWWRequest MissionReward(int missionID, Func<WWWResponse.MissionReward, bool> _callback)
	{
		// This overload sends card_id 0 and mission_weekly 1. The other two overloads send
		// mission_type and the daily flags instead.
		WWWRequest _request = Create<WWWResponse.MissionReward>(WWWPacket.missionreward, _callback).AddSid()
		                        .Add("mission_id", missionID)
		                        .Add("card_id", 0)
		                        .Add("mission_weekly", 1)
		                        .Request();
		return _request;
	}

	public static WWWRequest MissionReward(int missionID, int missionType, int mission_daily, int mission_daily_gacha, Func<WWWResponse.MissionReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.MissionReward>(WWWPacket.missionreward, _callback).AddSid()
		                        .Add("mission_id", missionID)
		                        .Add("mission_type", missionType)
		                        .Add("mission_daily", mission_daily)
		                        .Add("mission_daily_gacha", mission_daily_gacha)
		                        .Request();
		return _request;
	}

	public static WWWRequest MissionReward(int missionID, int missionType, int cardID, Func<WWWResponse.MissionReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.MissionReward>(WWWPacket.missionreward, _callback).AddSid()
		                        .Add("mission_id", missionID)
		                        .Add("mission_type", missionType)
		                        .Add("card_id", cardID)
		                        .Add("mission_daily", 0)
		                        .Add("mission_daily_gacha", 0)
		                        .Request();
		return _request;
	}

	/// <summary> 공지사항 알림 보상 패킷 요청을 호출 합니다. </summary>
	public static void NoticeReward(int notice_no, int card_id, Func<WWWResponse.NoticeReward, bool> _callback)
	{
		Create<WWWResponse.NoticeReward>(WWWPacket.noticereward, _callback)
			.AddSid()
			.Add("notice_no", notice_no)
			.Add("card_id", card_id)
			.Request();
	}

	public static WWWRequest IdentifyPID(string pid, Func<WWWResponse.IdentifyPID, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.IdentifyPID>(WWWPacket.identifypid, _callback)
												.Add("pid", pid)
												.RequestWithoutEncrypt();
		return _request;
	}

	public static void MatchingServerList(Func<WWWResponse.MatchingServerList, bool> _callback)
	{
		Create<WWWResponse.MatchingServerList>(WWWPacket.matchingserverlist, _callback)
			.AddSid()
			.Request();
	}

	public static void RefreshInfo(Func<WWWResponse.RefreshInfo, bool> _callback)
	{
		Create<WWWResponse.RefreshInfo>(WWWPacket.refreshinfo, _callback)
			.AddSid()
			.Request();
	}

	public static void CouponReward(Func<WWWResponse.CouponReward, bool> _callback)
	{
		Create<WWWResponse.CouponReward>(WWWPacket.checkrm, _callback)
			.AddSid()
			.Request();
	}

	public static void RequestSyncClientCSV(Func<WWWResponse.SyncClientCSV, bool> _callback)
	{
		Create<WWWResponse.SyncClientCSV>(WWWPacket.updateclientcsv, _callback)
			.AddSid()
			.Request();
	}
	
	public static void NMChannelChanged(string pid_inactive, string pid_active, Func<WWWResponse.NMChannelChanged, bool> _callback)
	{
		Create<WWWResponse.NMChannelChanged>(WWWPacket.nmchannelchanged, _callback)
			.Add("pid_inactive", pid_inactive)
			.Add("pid_active", pid_active)
			.RequestWithoutEncrypt();
	}

	/// <summary> 튜토리얼 단계 저장 </summary>
	public static WWWRequest TutorialStep(int tutorial_type, int tutorial_step, int leader_id, Func<WWWResponse.TutorialStep, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.TutorialStep>(WWWPacket.tutorialstep, _callback)
			.AddSid()
			.Add("tutorial_type", tutorial_type)
			.Add("tutorial_step", tutorial_step)
			.Add("leader_id", leader_id)
			.Request();
		return _request;
	}

	/// <summary> 출석 보상 정보 </summary>
	public static WWWRequest AttendanceRewardGet(Func<WWWResponse.AttendanceRewardGet, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.AttendanceRewardGet>(WWWPacket.attendancerewardget, _callback)
			.AddSid().Request();
		return _request;
	}

	/// <summary> 이벤트 출석 보상 정보 </summary>
	public static WWWRequest EventAttendanceRewardGet(Func<WWWResponse.AttendanceRewardGet, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.AttendanceRewardGet>(WWWPacket.eventattendancerewardget, _callback)
			.AddSid().Request();
		return _request;
	}

	/// <summary> 출석 보상 히스토리 </summary>
	public static WWWRequest AttendanceRewardHistory(Func<WWWResponse.AttendanceRewardHistory, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.AttendanceRewardHistory>(WWWPacket.attendancerewardhistory, _callback)
			.AddSid().Request();
		return _request;
	}

	/// <summary> 공지사항 조회 </summary>
	public static WWWRequest GetNotice(Func<WWWResponse.GetNotice, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetNotice>(WWWPacket.getnotice, _callback)
			.AddSid().Request();
		return _request;
	}

	/// <summary> 나의 전투 리스트 </summary>
	public static void GetBattleList(Func<WWWResponse.BattleList, bool> _callback)
	{
		Create<WWWResponse.BattleList>(WWWPacket.getbattlelist, _callback)
			.AddSid().Request();
	}

	/// <summary> 리플레이 보기 </summary>
	public static void ReplayView(string replay_id, Func<WWWResponse.ReplayView, bool> _callback)
	{
		Create<WWWResponse.ReplayView>(WWWPacket.replayview, _callback)
			.AddSid().Add("replay_id", replay_id)
			.Request();
	}

	/// <summary> 내 전투에서 공유 </summary>
	public static void ReplaySharing(string replay_id, string msg, Func<WWWResponse.ReplaySharing, bool> _callback)
	{
		Create<WWWResponse.ReplaySharing>(WWWPacket.replaysharing, _callback)
			.AddSid()
			.Add("replay_id", replay_id)
			.Add("msg", msg)
			.Request();
	}

	/// <summary> tv 리스트 요청 </summary>
	public static void TvArenaList(int tier, Func<WWWResponse.TvArenaList, bool> _callback)
	{
		Create<WWWResponse.TvArenaList>(WWWPacket.tvarenalist, _callback)
			.AddSid().Add("tier", tier)
			.Request();
	}

	/// <summary> tv 경기 보기 </summary>
	public static void TvArenaView(int tier, string replay_id, Func<WWWResponse.TvArenaView, bool> _callback)
	{
		Create<WWWResponse.TvArenaView>(WWWPacket.tvarenaview, _callback)
			.AddSid().Add("tier", tier).Add("replay_id", replay_id)
			.Request();
	}

	/// <summary> tv 경기에 좋아요 누르기 </summary>
	public static void TvArenaGood(int tier, string replay_id, Func<WWWResponse.TvArenaGood, bool> _callback)
	{
		Create<WWWResponse.TvArenaGood>(WWWPacket.tvarenagood, _callback)
			.AddSid()
			.Add("tier", tier)
			.Add("replay_id", replay_id)
			.Request();
	}

	/// <summary> tv 경기에 덱 공유 </summary>
	public static void TvArenaSharing(int tier, string replay_id, string msg, Func<WWWResponse.TvArenaSharing, bool> _callback)
	{
		Create<WWWResponse.TvArenaSharing>(WWWPacket.tvarenasharing, _callback)
			.AddSid()
			.Add("tier", tier)
			.Add("replay_id", replay_id)
			.Add("msg", msg)
			.Request();
	}
	
	/// <summary> 일일 퀘스트 받기 </summary>
	public static void GetGameInfo(Func<WWWResponse.GetGameInfo, bool> _callback)
	{
		Create<WWWResponse.GetGameInfo>(WWWPacket.getgameinfo, _callback)
			.AddSid().Request();
	}
  
  /// <summary> 쪽지 목록 가져오기 </summary>
	public static WWWRequest GetMessageList(long last_message_no, Func<WWWResponse.GetMessageList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetMessageList>(WWWPacket.getmessagelist, _callback)
		                        .AddSid()
							.Add("last_message_no", last_message_no)
		                        .Request();
	  return _request;
	}

	/// <summary> 쪽지 삭제하기 </summary>
	public static void DeleteMessage(long message_no, Func<WWWResponse.DeleteMessage, bool> _callback)
	{
		Create<WWWResponse.DeleteMessage>(WWWPacket.deletemessage, _callback)
			.AddSid().Add("message_no", message_no).Request();
	}
	
	/// <summary> 쪽지 보상 수령 </summary>
	public static void ReceiptMessage(long message_no, int select_card_id, Func<WWWResponse.ReceiptMessage, bool> _callback)
	{
		Create<WWWResponse.ReceiptMessage>(WWWPacket.receiptmessage, _callback)
			.AddSid().Add("message_no", message_no).Add("select_card_id", select_card_id).Request();
	}
	
	/// <summary> 쪽지 보상 모두 수령 </summary>
	public static void ReceiptMessageAll(Func<WWWResponse.ReceiptMessageAll, bool> _callback)
	{
		Create<WWWResponse.ReceiptMessageAll>(WWWPacket.receiptmessageall, _callback).AddSid().Request();
	}

	/// <summary> 인증 후 로그인 패킷 요청을 호출 합니다. </summary>
	public static void VerifyAndLogin(string nickname, int starterleaderid, Func<WWWResponse.Login, bool> _callback)
	{
		// Two chained requests. The token response's callback issues Login, which is created while
		// the token request still holds the slot, so it queues right behind it.
		NMSToken(_response => 
		{
			// Returning false for a failed token sends that response into RequestAsync's error
			// chain, with its retry popups.
			if (WWWError.IsSuccess(_response))
			{
				Login(GameBridge.GetCertificationValue(_response.token), nickname, starterleaderid, _loginResponse =>
				{
					Debug.LogWarning("Login Token received", null, LogFilter.SYSTEM);
					
					// 로그인 이후 처음으로 인증 후 로그인을 요청 합니다.
					// 이후는 최대 1주일이 경과 되면 재 인증하고 유저 인증은 생략 합니다.
					
					// 로그인까지 성공한 경우 쿠키 저장 시간 값
					if (WWWError.IsSuccess(_loginResponse))
					{
						// On login success, session-wide state is reset and rebuilt here, before
						// the caller's callback runs, so the callback already sees the new user
						// data.
						lastVerifyTime = Time.unscaledTime;
						
						// 서버 시간 정보
						TimerManager.lastServerTime = _loginResponse.now;
						
						// 사용자 무효화 상태 리셋
						MainSystem.user.IsInvalid = false;
						MainSystem.user.clanData.Clear();
						
						// 배너 정보 무효화
						MainSystem.banner.Invalidate();
						
						// 사용자 정보 초기화
						MainSystem.user.Init(_loginResponse);
						MainSystem.user.SetLocalNotification();
						MainSystem.alarm.Init();
						MainSystem.user.clanData.donationInfo.Set(_loginResponse.donation_info);

						// Builds the cipher from the new sid. Encrypt and Decrypt need this to
						// have run at least once.
						CacheRijndael(MainSystem.user.Sid);
						
						// 유저 로그 송신기에 초기 Join 이벤트 등록 (최초 가입 자 전송용)
						if (_loginResponse.user_state == JoinFlagEnum.Join)
						{
							NMLogSender.Join();
						}
						
						// 유저 로그 송신기에 초기 Login 이벤트 등록
						NMLogSender.Login(_loginResponse.user_state, _loginResponse.attended_day_count);
            
						MainSystem.IAP.CreateIAP();
					}
					else if (WWWError.IsError(_loginResponse, PacketEnum.NMSTokenInvalid))
					{
						// Returns true without calling _callback, so the caller never sees this
						// response and the shared error chain does not run for it.
						MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "ERROR_MSG_2", false, MainSystem.ReturnToLogo);
						return true;
					}

					// A null callback counts as accepting the response. Otherwise the caller's
					// result decides whether RequestAsync runs its error handling for the login.
					if (_callback != null)
					{
						return _callback(_loginResponse);
					}
					else
					{
						return true;
					}
				});

				// True here only means the token was accepted. Login reports its own outcome
				// through its own request.
				return true;
			}
			else
			{
				return false;
			}
		});
	}

	/// <summary> 사용자 정보 및 인증 정보를 갱신합니다. </summary>
	public static void Verify(WWWRequest _request)
	{
		// Renews certification, then sends _request again with encryption. If the token or the
		// verify step fails, its false return sends it into the shared error chain, and _request
		// is not sent again from here.
		NMSToken(_response =>
		{
			if (WWWError.IsSuccess(_response))
			{
				NMSVerify(GameBridge.GetCertificationValue(_response.token), _verifyResponse =>
				{
					if (WWWError.IsSuccess(_verifyResponse))
					{
						lastVerifyTime = Time.unscaledTime;
						
						// Queues the same request object again. It waits in RequestAsync until
						// this verify request frees the slot.
						_request.RequestWithEncrypt();
						return true;
					}
					else
					{
						return false;
					}
				});

				return true;
			}
			else
			{
				return false;
			}
		});
	}

	/// <summary> 유저의 시드를 이용해 사용자 전용 암호화 매니저를 생성합니다. </summary>
	private static void CacheRijndael(string sid)
	{
		// 사용자 키값 생성
		rijndael = new RijndaelManaged();
		// AES with a 128-bit key and block in CBC mode with PKCS7 padding; both sizes match the
		// 16-byte array built below.
		rijndael.Mode = CipherMode.CBC;
		rijndael.Padding = PaddingMode.PKCS7;
		rijndael.KeySize = 128;
		rijndael.BlockSize = 128;
		
		// The key is the sid's UTF-8 bytes cut or zero-padded to 16. A sid "abc123" gives 6 bytes
		// followed by 10 zero bytes; a 20-character ASCII sid keeps only its first 16 bytes.
		var entypeStrByteArr = System.Text.Encoding.UTF8.GetBytes(sid);
		var keyByte = new byte[16];
		var keySize = entypeStrByteArr.Length;
		if (keySize > 16) {
			keySize = 16;
		}
		Array.Copy(entypeStrByteArr, keyByte, keySize);

		rijndael.Key = keyByte;
		rijndael.IV = keyByte;
	}

	/// <summary>
	/// Uses the cached cipher and never reads the sid argument, so CacheRijndael must have run
	/// first. The input must be only the Base64 ciphertext, without the sid prefix that Encrypt
	/// adds. A wrong key or bad padding throws CryptographicException.
	/// </summary>
	public static string Decrypt(string textToDecrypt, string sid)
	{
		byte[] textToDyeBytes = System.Convert.FromBase64String(textToDecrypt);
		
		using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
		{
			byte[] resultBytes = decryptor.TransformFinalBlock(textToDyeBytes, 0, textToDyeBytes.Length);
			return System.Text.Encoding.UTF8.GetString(resultBytes);
		}
	}

	/// <summary>
	/// The output is the sid text followed by Base64 ciphertext; the key comes from the cached sid,
	/// and the argument is only used as the prefix. PKCS7 always pads, so a 5-byte text becomes one
	/// 16-byte block (24 Base64 characters) and a 16-byte text becomes two blocks (44 characters).
	/// </summary>
	public static string Encrypt(string textToEncrypt, string sid)
	{
		using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
		{
			byte[] resultBytes = System.Text.Encoding.UTF8.GetBytes(textToEncrypt);
			
			return string.Format("{0}{1}", sid, System.Convert.ToBase64String(encryptor.TransformFinalBlock(resultBytes, 0, resultBytes.Length)));
		}
	}

	/// <summary> 클랜 생성 </summary>
	public static void ClanCreate(string clan_name, int auto_join_yn, int auto_entrust_yn, string emblem, string notice, string country, int limit_tier, Func<WWWResponse.ClanCreate, bool> _callback)
	{
		Create<WWWResponse.ClanCreate>(WWWPacket.clancreate, _callback)
			.AddSid()
			.Add("clan_name", clan_name)
			.Add("auto_join_yn", auto_join_yn)
			.Add("auto_entrust_yn", auto_entrust_yn)
			.Add("emblem", emblem)
			.Add("notice", notice)
			.Add("country", country)
			.Add("limit_tier", limit_tier)
			.Request();
	}

	/// <summary> 클랜 정보 확인 </summary>
	public static void ClanInfoModify(int auto_join_yn, int auto_entrust_yn, string emblem, string notice, string country, string original_country_code, int limit_tier, Func<WWWResponse.ClanInfoModify, bool> _callback)
	{
		Create<WWWResponse.ClanInfoModify>(WWWPacket.claninfomodify, _callback)
			.AddSid()
			.Add("original_country_code", original_country_code)
			.Add("country_code", country)
			.Add("auto_join_yn", auto_join_yn)
			.Add("auto_entrust_yn", auto_entrust_yn)
			.Add("emblem", emblem)
			.Add("notice", notice)
			.Add("limit_tier", limit_tier)
			.Request();
	}

	/// <summary> 클랜 리스트 </summary>
	public static void ClanList(int page, Func<WWWResponse.ClanList, bool> _callback)
	{
		Create<WWWResponse.ClanList>(WWWPacket.clanlist, _callback)
			.AddSid()
			.Add("page", page)
			.Request();
	}

	/// <summary> 클랜 리스트 </summary>
	public static void ClanList(int page, string search_text, Func<WWWResponse.ClanList, bool> _callback)
	{
		Create<WWWResponse.ClanList>(WWWPacket.clanlist, _callback)
			.AddSid()
			.Add("page", page)
			.Add("search_text", search_text)
			.Request();
	}

	/// <summary> 클랜 리스트 </summary>
	public static void ClanList(int page, int auto_join_yn, string search_text, int limit_tier, string country_code, Func<WWWResponse.ClanList, bool> _callback)
	{
		Create<WWWResponse.ClanList>(WWWPacket.clanlist, _callback)
			.AddSid()
			.Add("page", page)
			.Add("auto_join_yn", auto_join_yn)
			.Add("search_text", search_text)
			.Add("limit_tier", limit_tier)
			.Add("country_code", country_code)
			.Request();
	}

	/// <summary> 클랜 가입요청 </summary>
	public static void ClanJoin(long clan_no, Func<WWWResponse.ClanJoin, bool> _callback)
	{
		Create<WWWResponse.ClanJoin>(WWWPacket.clanjoin, _callback)
			.AddSid()
			.Add("clan_no", clan_no)
			.Request();
	}

	/// <summary> 클랜 가입요청 취소 </summary>
	public static void ClanJoinCancel(long clan_no, Func<WWWResponse.ClanJoinCancel, bool> _callback)
	{
		Create<WWWResponse.ClanJoinCancel>(WWWPacket.clanjoincancel, _callback)
			.AddSid()
			.Add("clan_no", clan_no)
			.Request();
	}

	/// <summary> 클랜 가입요청 수락 </summary>
	public static void ClanJoinAccept(long target_usn, Func<WWWResponse.ClanJoinAccept, bool> _callback)
	{
		Create<WWWResponse.ClanJoinAccept>(WWWPacket.clanjoinaccept, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Request();
	}

	/// <summary> 클랜 가입요청 거절 </summary>
	public static void ClanJoinReject(long target_usn, Func<WWWResponse.ClanJoinReject, bool> _callback)
	{
		Create<WWWResponse.ClanJoinReject>(WWWPacket.clanjoinreject, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Request();
	}

	/// <summary> 클랜 가입요청 목록 확인 </summary>
	public static void ClanJoinReqView(int view_type, Func<WWWResponse.ClanJoinReqView, bool> _callback)
	{
		Create<WWWResponse.ClanJoinReqView>(WWWPacket.clanjoinreqview, _callback)
			.AddSid()
			.Add("view_type", view_type)
			.Request();
	}

	/// <summary> 본인이 속한 클랜에서 탈퇴 </summary>
	public static void ClanExit(int exit_type, Func<WWWResponse.ClanExit, bool> _callback)
	{
		Create<WWWResponse.ClanExit>(WWWPacket.clanexit, _callback)
			.AddSid()
			.Add("exit_type", exit_type)
			.Request();
	}

	/// <summary> 클랜 멤버 추방 및 클랜관리인 위임 </summary>
	public static void ClanExit(int exit_type, long target_usn, Func<WWWResponse.ClanExit, bool> _callback)
	{
		Create<WWWResponse.ClanExit>(WWWPacket.clanexit, _callback)
			.AddSid()
			.Add("exit_type", exit_type)
			.Add("target_usn", target_usn)
			.Request();
	}

	/// <summary> 클랜 전체정보 확인 </summary>
	public static void ClanInfoDetail(long clan_no, Func<WWWResponse.ClanInfoDetail, bool> _callback)
	{
		// Wraps the caller's callback. On success with master_modify_flag equal to 1, it first
		// logs the master change, then defers to _callback. A null callback accepts the response.
		Create<WWWResponse.ClanInfoDetail>(WWWPacket.claninfodetail, (_response) =>
			{
				if (WWWError.IsSuccess(_response)
				    && _response.master_modify_result.master_modify_flag == 1)
				{
					// 마스터 모드니을 감지했다면 보조 어드민에게 통보
					NMLogSender.ClanChangeMemberGrade15Days(_response.clan_info.clan_no
					                                                , _response.master_modify_result.next_master_usn
					                                                , _response.master_modify_result.prev_master_usn);
				}

				// 공통 예외 처리 부분
				return _callback?.Invoke(_response) ?? true;
			})
			.AddSid()
			.Add("clan_no", clan_no)
			.Request();
	}

	/// <summary> 클랜 관리자 권한 변경 </summary>
	public static void ClanMemberGradeModify(long target_usn, int change_grade, Func<WWWResponse.ClanMemberGradeModify, bool> _callback)
	{
		Create<WWWResponse.ClanMemberGradeModify>(WWWPacket.clanmembergrademodify, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Add("change_grade", change_grade)
			.Request();
	}

	/// <summary> 클랜 임무 확인 </summary>
	public static void ClanMissionState(Func<WWWResponse.ClanMissionState, bool> _callback)
	{
		Create<WWWResponse.ClanMissionState>(WWWPacket.clanmissionstate, _callback)
			.AddSid()
			.Request();
	}

	/// <summary> 클랜 임무 보상 받기 </summary>
	public static WWWRequest ClanMissionReward(Func<WWWResponse.ClanMissionReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.ClanMissionReward>(WWWPacket.clanmissionreward, _callback).AddSid().Request();
		return _request;
	}

	/// <summary> 리플레이 다운로드 </summary>
	public static void DownloadReplay(string _path, byte[] _key, byte[] _iv, Action<DownloadReplayResultEnum> _onCompleteEvent)
	{
		// Runs outside requestTable and the one-at-a-time slot, so a download can overlap packet
		// requests, and Abort does not stop it.
		MainSystem.RunSystemCoroutine(DownloadReplayAsync(_path, _key, _iv, _onCompleteEvent));
	}

	/// <summary>
	/// Each exit reports exactly one result through _onCompleteEvent, checked in this order:
	/// missing key or IV, unparsable path, failed download, unreadable replay, then success. A null
	/// _onCompleteEvent discards the result.
	/// </summary>
	private static IEnumerator DownloadReplayAsync(string _path, byte[] _key, byte[] _iv, Action<DownloadReplayResultEnum> _onCompleteEvent)
	{
		// A missing key or IV fails before any URI parsing or network work.
		if (_key == null || _iv == null)
		{
			_onCompleteEvent?.Invoke(DownloadReplayResultEnum.Invalid_Parameter);
			yield break;
		}

		Uri uri = null;

		// A malformed or null path makes the Uri constructor throw. The exception is logged and
		// turned into Invalid_Uri instead of escaping the coroutine.
		try
		{
			uri = new Uri(_path);
		}
		catch (Exception e)
		{
			uri = null;
			Debug.LogError(e.ToString(), null);
			NMCrash.LogHandledException(e);
		}

		if (uri == null)
		{
			_onCompleteEvent?.Invoke(DownloadReplayResultEnum.Invalid_Uri);
			yield break;
		}

		// 정상적인 처리 대기 로직
		byte[] downloadData = null;

		using (HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Get))
		{
			request.AddHeader("Accept-Encoding", "gzip");
			request.AddHeader("Content-Type", "application/octet-stream");
			request.Send();

			// The loading scope is held only while polling. The back button is locked and released
			// only when a UI screen is current at each check.
			using (var loadingLock = Loading.LoadingScope.Lock())
			{
				if (MainSystem.ui.current != null)
				{
					BackButtonScope.Lock();
				}

				using (var cameraLock = DisableCameraEventScope.Lock())
				{
					while (request.MoveNext())
						yield return null;
				}

				if (MainSystem.ui.current != null)
				{
					BackButtonScope.Release();
				}
			}

			// Data is kept only when the request reached Finished and the response reports
			// success. Error, timeout or abort states leave downloadData null, which is reported
			// as Download_Failed.
			if (request.State == HTTPRequestStates.Finished)
			{
				using (var response = request.Response)
				{
					if (response.IsSuccess)
					{
						downloadData = response.Data;
					}
				}
			}
		}

		if (downloadData == null)
		{
			_onCompleteEvent?.Invoke(DownloadReplayResultEnum.Download_Failed);
			yield break;
		}

		bool isFileLoaded = false;
		// LoadReplayFromStream receives the caller's key and IV. If it throws, the exception is
		// logged and treated the same as a false return.
		try
		{
			isFileLoaded = ReplaySystem.LoadReplayFromStream(downloadData, true, false, _key, _iv);
		}
		catch (Exception e)
		{
			isFileLoaded = false;
			Debug.LogError(e.ToString(), null);
			NMCrash.LogHandledException(e);
		}

		if (isFileLoaded == false)
		{
			_onCompleteEvent?.Invoke(DownloadReplayResultEnum.Invalid_Data);
			yield break;
		}

		_onCompleteEvent?.Invoke(DownloadReplayResultEnum.Success);
	}

	/// <summary>
	/// One value for each exit path of DownloadReplayAsync.
	/// </summary>
	public enum DownloadReplayResultEnum
	{
		Success             ,
		Invalid_Uri         ,
		Download_Failed     ,
		Invalid_Data        ,
		Invalid_Parameter   ,
	};

	/// <summary> 클랜대전 요청 덱 정보 확인 </summary>
	public static void ClanCardRequire(int _cardId, Func<WWWResponse.ClanCardRequire, bool> _callback)
	{
		Create<WWWResponse.ClanCardRequire>(WWWPacket.clancardrequire, _callback)
			.AddSid()
			.Add("card_id", _cardId)
			.Request();
	}

	/// <summary> 클랜대전 기부 </summary>
	public static WWWRequest ClanCardDonation(long _requireUsn, int _cardId, int _cardCnt, Func<WWWResponse.ClanCardDonation, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.ClanCardDonation>(WWWPacket.clancarddonation, _callback)
			.AddSid()
			.Add("card_require_usn", _requireUsn)
			.Add("card_id", _cardId)
			.Add("card_cnt", _cardCnt)
			.Request();
		return _request;
	}

	/// <summary> 클랜 기부 확인 요청 </summary>
	public static void ClanCardDonations(List<ClanUI.ClanDonationPage.DonationCache> _donationCache)
	{
		List<ClanUI.ClanDonationPage.DonationCache> tempList = new List<ClanUI.ClanDonationPage.DonationCache>();
		tempList.AddRange(_donationCache);

		// A single coroutine sends all the donations. It reads _donationCache by index as it goes,
		// so entries changed before the coroutine reaches them are sent in their changed form.
		MainSystem.RunSystemCoroutine(SendCardDonations(_donationCache));
	}

	/// <summary>
	/// Issues each donation only after the previous one is done, which keeps them in list order.
	/// The callback returns true in both branches, so IsDone is set once each response arrives and
	/// RequestAsync's error popups never run for these.
	/// </summary>
	static IEnumerator SendCardDonations(List<ClanUI.ClanDonationPage.DonationCache> _donationCache)
	{
		for (int requestIndex = 0; requestIndex < _donationCache.Count; requestIndex++)
		{
			ClanUI.ClanDonationPage.DonationCache sendDonation = _donationCache[requestIndex];

			// 주고은 카드와 소모된 골드 체크 요청했던 KEY 값 들을 사용하여 기다림
			WWWRequest _request = ClanCardDonation(sendDonation.usn, sendDonation.cardId, sendDonation.cnt, (_response) =>
			{
				if (WWWError.IsSuccess(_response))
				{
					// 유저 정보 갱신
					MainSystem.user.AddCard(new CustomRewardCard(_response.card_id, -_response.card_cnt, 0));
					// The stack values and the donation list are replaced wholesale from the
					// response, not adjusted locally.
					MainSystem.user.clanData.donationInfo.donation_stack_value = _response.balance_stack_value;
					MainSystem.user.clanData.donationInfo.donation_max_stack_value = _response.day_limit;
					MainSystem.user.clanData.donationInfo.donation_list = _response.donation_list;
					MainSystem.user.ApplyResource(_response);

					// 서버 로그
					NMLogSender.CardDonation(MainSystem.user.ClanId, sendDonation.usn, _response.card_id, _response.card_cnt, _response.added_gold, MainSystem.user.Gold, _response.added_stack_value, _response.balance_stack_value,
					                         _response.ranking_type, _response.ranking_score, _response.ranking_score_prev);
					return true;
				}
				else
				{
					string errorDesc = StringTable.Get("DONATION_MSG_FAIL2");
					// Picks a message per code: result -7 becomes key DONATION_MSG_FAIL_7, with
					// the DONATION_MSG_FAIL2 text passed as the second argument, and the raw code
					// is also formatted into the toast.
					string code = string.Format("DONATION_MSG_FAIL_{0}", Mathf.Abs(_response.resultCode));
					MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get(code, errorDesc), _response.resultCode);
				}

				return true;
			});

			while (!_request.IsDone)
				yield return null;
		}
	}

	/// <summary> 드래프트 덱을 조회하는 패킷 요청 </summary>
	public static WWWRequest RequestGetDraftDeck(Func<WWWResponse.GetDraftDeck, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetDraftDeck>(WWWPacket.getdraftdeck, _callback).AddSid().Request();
		return _request;
	}

	/// <summary> 드래프트 픽을 조회하는 패킷 요청 </summary>
	public static WWWRequest RequestGetDraftPickList(int faction_type, Func<WWWResponse.GetDraftPickList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetDraftPickList>(WWWPacket.getdraftpicklist, _callback)
		                        .AddSid()
		                        .Add("faction_type", faction_type)
		                        .Request();
		return _request;
	}

	/// <summary> 드래프트 덱 완성 요청 (카드 Id값 리스트) </summary>
	public static WWWRequest RequestDraftDeckPickComplete(List<int> pickList, Func<WWWResponse.DraftDeckPickComplete, bool> _callback)
	{
		// Needs at least eight picks. A shorter list throws ArgumentOutOfRangeException before
		// Request is called, and entries past the eighth are ignored.
		WWWRequest _request = Create<WWWResponse.DraftDeckPickComplete>(WWWPacket.draftdeckpickcomplete, _callback)
		                        .AddSid()
		                        .Add("turn1", pickList[0])
		                        .Add("turn2", pickList[1])
		                        .Add("turn3", pickList[2])
		                        .Add("turn4", pickList[3])
		                        .Add("turn5", pickList[4])
		                        .Add("turn6", pickList[5])
		                        .Add("turn7", pickList[6])
		                        .Add("turn8", pickList[7])
		                        .Request();
		return _request;
	}

	/// <summary> 드래프트 덱 완성 요청 (IDSN 값 리스트) </summary>
	public static WWWRequest RequestDraftDeckPickComplete(DeckInfo pickList, Func<WWWResponse.DraftDeckPickComplete, bool> _callback)
	{
		// Reads the CardId of the first eight deck entries in index order, the same field layout
		// as the list overload.
		WWWRequest _request = Create<WWWResponse.DraftDeckPickComplete>(WWWPacket.draftdeckpickcomplete, _callback)
		                        .AddSid()
		                        .Add("turn1", pickList[0].CardId)
		                        .Add("turn2", pickList[1].CardId)
		                        .Add("turn3", pickList[2].CardId)
		                        .Add("turn4", pickList[3].CardId)
		                        .Add("turn5", pickList[4].CardId)
		                        .Add("turn6", pickList[5].CardId)
		                        .Add("turn7", pickList[6].CardId)
		                        .Add("turn8", pickList[7].CardId)
		                        .Request();
		return _request;
	}

	/// <summary> 아케이드 시작 요청 </summary>
	public static WWWRequest RequestArcadeStart(int uniqueId, bool isChallenge, Func<WWWResponse.ArcadeStart, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.ArcadeStart>(WWWPacket.arcadestart, _callback)
		                        .AddSid()
		                        .Add("unique_id", uniqueId)
		                        .Add("is_challenge", isChallenge ? 1 : 0)
		                        .Request();
		return _request;
	}

	/// <summary> 아케이드 보상 요청 </summary>
	public static WWWRequest RequestArcadeReward(int uniqueId, int cardId, Func<WWWResponse.ArcadeReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.ArcadeReward>(WWWPacket.arcadereward, _callback)
		                        .AddSid()
		                        .Add("unique_id", uniqueId)
		                        .Add("card_id", cardId)
		                        .Request();
		return _request;
	}

	/// <summary> FAVORED FACTION - 승패 목록 </summary>
	public static WWWRequest PickWinnerList(Func<WWWResponse.PickWinnerList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.PickWinnerList>(WWWPacket.pickwinnerlist, _callback).AddSid().Request();
		return _request;
	}

	/// <summary> 승패 예측 선택 </summary>
	public static void PickWinnerChoose(int event_key, int pick_faction, int card_id, Func<WWWResponse.PickWinnerChoose, bool> _callback)
	{
		Create<WWWResponse.PickWinnerChoose>(WWWPacket.pickwinnerchoose, _callback)
			.AddSid().Add("event_key", event_key).Add("pick_faction", pick_faction).Add("card_id", card_id).Request();
	}

	/// <summary> 승패 캐릭카드 보상  </summary>
	public static void PickWinnerReward(int event_key, Func<WWWResponse.PickWinnerReward, bool> _callback)
	{
		Create<WWWResponse.PickWinnerReward>(WWWPacket.pickwinnerreward, _callback)
			.AddSid().Add("event_key", event_key).Request();
	}

	/// <summary> PVE 게임로비 데이터 요청 </summary>
	public static void GamePveInfo(Func<WWWResponse.GetPveData, bool> _callback)
	{
		Create<WWWResponse.GetPveData>(WWWPacket.getpvedata, _callback)
			.AddSid().Request();
	}

	/// <summary> PVE 게임시작 데이터 요청 </summary>
	public static void GamestartForPve(int index, int mode, int use_cash_amount, Func<WWWResponse.GamestartForPve, bool> _callback)
	{
		Create<WWWResponse.GamestartForPve>(WWWPacket.gamestartforpve, _callback)
			.AddSid().Add("index", index).Add("mode", mode).Add("use_cash_amount", use_cash_amount).Request();
	}

	/// <summary> PVE 게임종료 데이터 요청 </summary>
	public static void GameoverForPve(int grade, int mode, int clear_time, Func<WWWResponse.GameoverForPve, bool> _callback)
	{
		// Passes BACKGROUND priority. RequestAsync only compares priority with the enum's default
		// value to choose between the blocking wait and the default wait.
		Create<WWWResponse.GameoverForPve>(WWWPacket.gameoverforpve, _callback)
			.AddSid().Add("grade", grade).Add("mode", mode).Add("clear_time", clear_time).SetPriority(PriorityEnum.BACKGROUND).Request();
	}

	/// <summary>
	/// Same card1..cardN naming as UpdateDeckList; unlike it, the request is returned to the
	/// caller.
	/// </summary>
	public static WWWRequest UpdateAiDeckList(int deckGroup, List<int> cardList, Func<WWWResponse.UpdateAiDeckList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.UpdateAiDeckList>(WWWPacket.updateaidecklist, _callback)
			.AddSid()
			.Add("deck_group", deckGroup);

		for (int i = 0; i < cardList.Count; i++)
		{
			_request.Add(string.Format("card{0}", i + 1), cardList[i]);
		}

		_request.Request();
		return _request;
	}

	// 닉네임 변경 패킷 요청
	public static WWWRequest ChangeNickname(string nickname, Func<WWWResponse.ChangeNickname, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.ChangeNickname>(WWWPacket.changenickname, _callback)
			.AddSid()
			.Add("nickname", nickname);
		_request.Request();
		return _request;
	}

	/// <summary> redmine/9841 ShopLocalData의 변수들을 직접적으로 조작하면 Server sync와 꼬임.
	/// 일부러 클라우드로 덤프, 일부러 로컬에서 읽어들여 서버 값이랑 sync를 맞추도록 유도.
	///  </summary>
	public static void SavePromotionHistory()
	{
		// Writes a JSON snapshot of promoted products to local storage under PROMOTION_PRODUCT, in
		// the shape LoadPromotionHistory reads back with JsonUtility.
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);

		// First records the promoted products of these four categories in the shop history, so the
		// array written below includes them.
		SavePromotionHistoryProc(ProductCategoryEnum.Card);
		SavePromotionHistoryProc(ProductCategoryEnum.CardPack);
		SavePromotionHistoryProc(ProductCategoryEnum.Mileage);
		SavePromotionHistoryProc(ProductCategoryEnum.Package);

		// The result has the shape {"arrProduct":[{"product_id":…,"end_time":…},…]}. Null history
		// slots are skipped, so the array can be shorter than PromotionHistoryCount.
		writer.WriteObjectStart();
		writer.WritePropertyName("arrProduct");
		writer.WriteArrayStart();

		for (int i = 0; i < MainSystem.shop.PromotionHistoryCount; i++)
		{
			WWWResponse.PromotionProduct.Promotion pp = MainSystem.shop.GetPromotionHistory(i);
			
			if (pp != null)
			{
				writer.WriteObjectStart();
				writer.WritePropertyName("product_id");
				writer.Write(pp.product_id);
				writer.WritePropertyName("end_time");
				writer.Write(pp.end_time);
				writer.WriteObjectEnd();
			}
		}

		writer.WriteArrayEnd();
		writer.WriteObjectEnd();

		string dump = sb.ToString();
		DraveLioDK.SetString("PROMOTION_PRODUCT", dump);
	}

	private static void SavePromotionHistoryProc(ProductCategoryEnum type)
	{
		List<LocalProductData> cardList = MainSystem.shop.GetProductList(type);
		
		for (int i = 0; i < cardList.Count; i++)
		{
			if (cardList[i].Promotion)
			{
				MainSystem.shop.SetPromotionHistory(cardList[i].ProductId, cardList[i].DisplayEndTime);
			}
		}
	}

	public static void LoadPromotionHistory()
	{
		// A missing or empty entry leaves the shop history as it is.
		string dump = DraveLioDK.GetString("PROMOTION_PRODUCT", string.Empty);
		
		if (dump != null && !string.IsNullOrEmpty(dump))
		{
			// JsonUtility matches by field name, so the PromotionProduct fields must match the
			// names SavePromotionHistory writes.
			WWWResponse.PromotionProduct pp = JsonUtility.FromJson<WWWResponse.PromotionProduct>(dump);
			MainSystem.shop.UpdatePromotionHistory(pp);
		}
	}

	/// <summary>
	/// Stores mission progress under MISSION_STATE. Missions holds the dark, light and menu-guide
	/// missions, then the time-limited, consumption and character-gallery lists, each as a
	/// mission_id and mission_proceed pair. Daily and BoardDaily hold one entry per contained daily
	/// mission, and the two end times follow.
	/// </summary>
	public static void SavedMissionState()
	{
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		
		writer.WriteObjectStart();
		writer.WritePropertyName("Missions");
		writer.WriteArrayStart();
		SavedMissionProc(writer, MainSystem.mission.CurrentDarkMission);
		SavedMissionProc(writer, MainSystem.mission.CurrentLightMission);
		SavedMissionProc(writer, MainSystem.mission.CurrentMenuGuideMission);

		for (int i = 0; i < MainSystem.mission.TimelimitMissionsCount; i++)
		{
			SavedMissionProc(writer, MainSystem.mission.TimelimitMissions[i]);
		}

		for (int i = 0; i < MainSystem.mission.ConsumptionMissionsCount; i++)
		{
			SavedMissionProc(writer, MainSystem.mission.ConsumptionMissions[i]);
		}

		for (int i = 0; i < MainSystem.mission.GetCharacterGalleryList().Count; i++)
		{
			SavedMissionProc(writer, MainSystem.mission.GetCharacterGalleryList()[i]);
		}

		writer.WriteArrayEnd();

		writer.WritePropertyName("Daily");
		writer.WriteArrayStart();
		SavedMissionProc(writer, MainSystem.mission.CurrentDailyMission);
		writer.WriteArrayEnd();

		writer.WritePropertyName("BoardDaily");
		writer.WriteArrayStart();
		SavedMissionProc(writer, MainSystem.mission.CurrentBoardDailyMission);
		writer.WriteArrayEnd();

		writer.WritePropertyName("DailyMissionEndTime");
		writer.Write(MainSystem.mission.CurrentDailyMission.DisplayTime_End);
		
		writer.WritePropertyName("BoardDailyMissionEndTime");
		writer.Write(MainSystem.mission.CurrentBoardDailyMission.DisplayTime_End);
		
		writer.WriteObjectEnd();

		string dump = sb.ToString();
		DraveLioDK.SetString("MISSION_STATE", dump);
	}

	private static void SavedMissionProc(JsonWriter writer, Mission.MissionWrapper wrapper)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("mission_id");
		writer.Write(wrapper.MissionCode);
		writer.WritePropertyName("mission_proceed");
		writer.Write(wrapper.MissionProceed);
		writer.WriteObjectEnd();
	}

	/// <summary>
	/// A daily wrapper expands into one object per contained mission, reading ContainMissionCodes
	/// and GetAtProceed at the same index. A wrapper with zero missions writes nothing, so its
	/// array stays empty.
	/// </summary>
	private static void SavedMissionProc(JsonWriter writer, Mission.DailyMissionWrapper wrapper)
	{
		for (int i = 0; i < wrapper.MissionCount; i++)
		{
			writer.WriteObjectStart();
			writer.WritePropertyName("mission_id");
			writer.Write(wrapper.ContainMissionCodes[i]);
			writer.WritePropertyName("mission_proceed");
			writer.Write(wrapper.GetAtProceed(i));
			writer.WriteObjectEnd();
		}
	}

	public static void LoadMissionState()
	{
		string dump = DraveLioDK.GetString("MISSION_STATE", string.Empty);
		
		if (dump != null && !string.IsNullOrEmpty(dump))
		{
			// The five fields read here must keep the names SavedMissionState writes, because
			// JsonUtility matches by field name.
			WWWResponse.MissionState mp = JsonUtility.FromJson<WWWResponse.MissionState>(dump);
			MainSystem.mission.LoadAsync(mp.Missions, mp.Daily, mp.DailyMissionEndTime, mp.BoardDaily, mp.BoardDailyMissionEndTime);
		}
	}

	public static WWWRequest GetTotalWarDeckList(BattleEnum _battleEnum, Func<WWWResponse.GetArcadeDeckList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetArcadeDeckList>(WWWPacket.gettotalwardecklist, _callback)
														.AddSid()
														.Add("mode", (int)_battleEnum);
		_request.Request();
		return _request;
	}

	/// <summary>
	/// Every card is added under the same field name card, so how several cards reach the server
	/// depends on how WWWRequest.Add treats repeated names.
	/// </summary>
	public static WWWRequest UpdateTotalWarDeckList(BattleEnum _battleEnum, TeamType _teamType, List<int> _cardList, Func<WWWResponse.UpdateArcadeDeckList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.UpdateArcadeDeckList>(WWWPacket.updatetotalwardecklist, _callback)
														.AddSid()
														.Add("mode", (int)_battleEnum)
														.Add("faction", (int)_teamType);
		for (int i = 0; i < _cardList.Count; i++)
		{
			_request.Add("card", _cardList[i]);
		}

		_request.Request();
		return _request;
	}

	public static void GetLtCore(int card_id, int card_count, Func<WWWResponse.GetLtCore, bool> callback)
	{
		Create<WWWResponse.GetLtCore>(WWWPacket.usercarddecompose, callback)
			.AddSid()
			.Add("card_id", card_id)
			.Add("card_count", card_count)
			.Request();
	}

	public static void LeaderTraining(int leader_card_id, int training_id, int payment_mode, Func<WWWResponse.LeaderTraining, bool> callback)
	{
		Create<WWWResponse.LeaderTraining>(WWWPacket.leadertraining, callback)
			.AddSid()
			.Add("leader_card_id", leader_card_id)
			.Add("training_id", training_id)
			.Add("payment_mode", payment_mode)
			.Request();
	}

	public static WWWRequest BoardGameEnter(Func<WWWResponse.BoardGameEnter, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.BoardGameEnter>(WWWPacket.enterboardgame, _callback)
														.AddSid()
														.Request();
		return _request;
	}

	public static WWWRequest BoardGamePlay(Func<WWWResponse.BoardGamePlay, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.BoardGamePlay>(WWWPacket.playboardgame, _callback)
														.AddSid()
														.Request();
		return _request;
	}

	public static WWWRequest BoardGameReward(int index, Func<WWWResponse.BoardGameReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.BoardGameReward>(WWWPacket.rewardboardgame, _callback)
														.AddSid()
														.Add("complete_id", index)
														.Request();
		return _request;
	}

	public static WWWRequest RewardFreePack(Func<WWWResponse.RewardFreePack, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RewardFreePack>(WWWPacket.rewardfreepack, _callback)
														.AddSid()
														.Request();
		return _request;
	}

	public static WWWRequest GetLeaderTopRank(int leader_id, Func<WWWResponse.GetLeaderTopRank, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetLeaderTopRank>(WWWPacket.getleadertoprank, _callback)
														.AddSid()
														.Add("leader_id", leader_id)
														.Request();
		return _request;
	}

	/// <summary>
	/// Builds comma-separated lists: the Value of each _isnList pair goes into
	/// material_rune_list_type1 and each _equipIDList entry into material_rune_list_type2. Values
	/// 11 and 12 give "11,12". A null array leaves out its field; an empty array sends an empty
	/// string.
	/// </summary>
	public static WWWRequest RuneUpgrade(long target_isn, KeyValuePair<int, long>[] _isnList, int[] _equipIDList, Func<WWWResponse.RuneUpgrade, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneUpgrade>(WWWPacket.runeupgrade, _callback)
														.AddSid()
														.Add("target_isn", target_isn);
		StringBuilder _idListStr = new StringBuilder();

		if (_isnList != null)
		{
			for (int i = 0, size = _isnList.Length; i < size; ++i)
			{
				_idListStr.Append(_isnList[i].Value);
			
				if (i != size -1)
				{
					_idListStr.Append(",");
				}
			}

			_request.Add("material_rune_list_type1", _idListStr.ToString());
		}

		if (_equipIDList != null)
		{
			// The builder is reused, so it is cleared before the second list is built.
			_idListStr.Clear();
		
			for (int i = 0, size = _equipIDList.Length; i < size; ++i)
			{
				_idListStr.Append(_equipIDList[i]);
			
				if (i != size -1)
				{
					_idListStr.Append(",");
				}
			}
		
			_request.Add("material_rune_list_type2", _idListStr.ToString());
		}
		
		return _request.Request();
	}

	public static WWWRequest RuneOptionModify(long target_isn, Func<WWWResponse.RuneOptionModify, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneOptionModify>(WWWPacket.runeoptionmodify, _callback)
														.AddSid()
														.Add("target_isn", target_isn);
		return _request.Request();
	}

	/// <summary>
	/// _eraSkillIDList must hold at least three ids. They are sent as one string such as "4,9,2",
	/// and any after the third are dropped.
	/// </summary>
	public static WWWRequest RuneEquip(long _isn, int _era, int _pageNo, int _slotNo, List<int> _eraSkillIDList, Func<WWWResponse.RuneEquip, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneEquip>(WWWPacket.runeequip, _callback)
														.AddSid()
														.Add("target_isn", _isn)
														.Add("equip_era", _era)
														.Add("slot_info_no", _pageNo)
														.Add("slot_detail_index", _slotNo)
														.Add("apply_set_skill_id", string.Format("{0},{1},{2}", _eraSkillIDList[0], _eraSkillIDList[1], _eraSkillIDList[2]));
	
		return _request.Request();
	}

	public static WWWRequest RuneUnEquip(long _isn, int _era, int _pageNo, int _slotNo, Func<WWWResponse.RuneUnEuqip, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneUnEuqip>(WWWPacket.runeunequip, _callback)
															.AddSid()
															.Add("target_isn", _isn)
															.Add("equip_era", _era)
															.Add("slot_info_no", _pageNo)
															.Add("slot_no_index", _slotNo);
		return _request.Request();
	}

	/// <summary>
	/// Joins the Value of each pair. A null array throws here, because it has no null check.
	/// </summary>
	public static WWWRequest RuneSell(KeyValuePair<int, long>[] target_isn, Func<WWWResponse.RuneSell, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneSell>(WWWPacket.runesell, _callback).AddSid();
		StringBuilder _idListStr = new StringBuilder();
		
		for (int i = 0, size = target_isn.Length; i < size; ++i)
		{
			_idListStr.Append(target_isn[i].Value);
		
			if (i != size -1)
			{
				_idListStr.Append(",");
			}
		}
		_request.Add("sell_rune_isn", _idListStr.ToString());

		return _request.Request();
	}

	/// <summary>
	/// Unlike RuneSell, this joins each pair's Key.
	/// </summary>
	public static WWWRequest RuneMaterialSell(KeyValuePair<int, long>[] target_ID, Func<WWWResponse.RuneMaterialSell, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneMaterialSell>(WWWPacket.runematerialsell, _callback).AddSid();
		StringBuilder _idListStr = new StringBuilder();

		for (int i = 0, size = target_ID.Length; i < size; ++i)
		{
			_idListStr.Append(target_ID[i].Key);

			if (i != size -1)
			{
				_idListStr.Append(",");
			}
		}
		_request.Add("sell_material_rune_item_id", _idListStr.ToString());

		return _request.Request();
	}

	public static WWWRequest RuneSlotInfoOpen(int _era_id, Func<WWWResponse.RuneSlotInfoOpen, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneSlotInfoOpen>(WWWPacket.runeslotinfoopen, _callback)
														.AddSid()
														.Add("era_id", _era_id);
		return _request.Request();
	}

	public static WWWRequest RuneInventorySlotExpend(Func<WWWResponse.RuneInventorySlotExpend, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneInventorySlotExpend>(WWWPacket.updatemaxequipment, _callback)
																						.AddSid();
		return _request.Request();
	}

	public static WWWRequest RuneChangeCurrentPageNo(int _eraNo, int _pageNo, Func<WWWResponse.RuneChangeCurrentPageNo, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RuneChangeCurrentPageNo>(WWWPacket.runechangecurrentslotinfono, _callback)
																						.AddSid()
																						.Add("era_id", _eraNo)
																						.Add("current_slot_info_no", _pageNo);
		return _request.Request();
	}

	public static WWWRequest GetOpenedRuneSlotList(Func<WWWResponse.OpenRuneSlotList, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.OpenRuneSlotList>(WWWPacket.getopenedruneslotlist, _callback)
																						.AddSid();
		return _request.Request();
	}

	public static WWWRequest GetEraInfo(Func<WWWResponse.EraInfo, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.EraInfo>(WWWPacket.geterainfo, _callback)
																						.AddSid();
		return _request.Request();
	}

	public static WWWRequest GetDungeonInfo(Func<WWWResponse.GetDungeonInfo, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.GetDungeonInfo>(WWWPacket.getdungeoninfo, _callback)
																						.AddSid();
		return _request.Request();
	}

	/// <summary>
	/// A null card list leaves out card_list, but faction is still sent.
	/// </summary>
	public static WWWRequest DungeonPlayDeckUpdate(int[] _cardList, int faction, Func<WWWResponse.DungeonPlayDeckUpdate, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.DungeonPlayDeckUpdate>(WWWPacket.dungeonplaydeckupdate, _callback)
																						.AddSid();
		StringBuilder _idListStr = new StringBuilder();

		if (_cardList != null)
		{
			for (int i = 0, size = _cardList.Length; i < size; ++i)
			{
				_idListStr.Append(_cardList[i]);

				if (i != size -1)
				{
					_idListStr.Append(",");
				}
			}

			_request.Add("card_list", _idListStr.ToString());
		}

		_request.Add("faction", faction);
		
		_request.Request();
		return _request;
	}

	public static WWWRequest DungeonClearPass(int _dungeonId, int use_cash_amount, Func<WWWResponse.DungeonClearPass, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.DungeonClearPass>(WWWPacket.dungeonclearpass, _callback)
																						.AddSid()
																						.Add("dungeon_id", _dungeonId)
																						.Add("use_cash_amount", use_cash_amount);
		return _request.Request();
	}

	public static WWWRequest DungeonAbleCountAdd(Func<WWWResponse.DungeonClearPass, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.DungeonClearPass>(WWWPacket.dungeonablecountadd, _callback)
																						.AddSid();
		return _request.Request();
	}

	public static WWWRequest DungeonGetBonus(Func<WWWResponse.DungeonAttandanceReward, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.DungeonAttandanceReward>(WWWPacket.dungeongetbonus, _callback)
																						.AddSid();
		return _request.Request();
	}

	public static WWWRequest DeckExpansion(int deck_group, Func<WWWResponse.DeckExpansion, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.DeckExpansion>(WWWPacket.deckexpansion, _callback)
																						.AddSid()
																						.Add("deck_group", deck_group);
		return _request.Request();
	}

	public static WWWRequest RefreshRollingBanner(Func<WWWResponse.RefreshRollingBanner, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.RefreshRollingBanner>(WWWPacket.refreshrollingbanner, _callback)
																						.AddSid();
		return _request.Request();
	}

	/// <summary>
	/// Turns each deck's card array into a comma string, keeping the map's order and keys, then
	/// hands off to the string overload. {3, 8, 8} becomes "3,8,8", and an empty array becomes an
	/// empty string.
	/// </summary>
	public static WWWRequest OpenCardSlot(int _faction, ListMap<int, int[]> _dicCardList, Func<WWWResponse.OpenCardSlot, bool> _callback)
	{
		ListMap<int, string> _dicDeckList = new ListMap<int, string>();
		StringBuilder _builder = new StringBuilder();

		for (int i = 0; i < _dicCardList.Count; ++i)
		{
			var _infolist = _dicCardList.GetAt(i);
			var _key = _dicCardList.GetKeyAt(i);
			
			_builder.Clear();

			for (int j = 0; j < _infolist.Length; j++)
			{
				_builder.Append(_infolist[j]);

				if (j + 1 < _infolist.Length)
				{
					_builder.Append(",");
				}
			}

			_dicDeckList.Add(_key, _builder.ToString());
		}

		return OpenCardSlot(_faction, _dicDeckList, _callback);
	}

	static WWWRequest OpenCardSlot(int _faction, ListMap<int, string> _dicDeck, Func<WWWResponse.OpenCardSlot, bool> _callback)
	{
		WWWRequest _request = Create<WWWResponse.OpenCardSlot>(WWWPacket.opencardslot, _callback)
																						.AddSid()
																						.Add("faction_type", _faction);

		for (int i = 0; i < _dicDeck.Count; ++i)
		{
			var _deckinfo = _dicDeck.GetAt(i);
			var _deckindex = _dicDeck.GetKeyAt(i);
			// Field names use the key modulo 100: key 203 becomes deck3 and key 7 becomes deck7.
			// Two keys with the same last two digits therefore map to the same name.
			_request.Add(string.Format("deck{0}", _deckindex % 100), _deckinfo);
		}

		return _request.Request();
	}

	// Buddy

	/// <summary> 친구 요청 </summary>
	public static void RequestBuddy(long target_usn, Func<WWWResponse.RequestBuddy, bool> _callback)
	{
		Create<WWWResponse.RequestBuddy>(WWWPacket.requestbuddy, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Request();
	}
	
	/// <summary> 친구 요청 수락 </summary>
	public static void AcceptBuddy(long target_usn, Func<WWWResponse.AcceptBuddy, bool> _callback)
	{
		Create<WWWResponse.AcceptBuddy>(WWWPacket.acceptbuddy, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Request();
	}
	
	/// <summary> 친구 요청 거절 </summary>
	public static void RejectBuddy(long target_usn, Func<WWWResponse.RejectBuddy, bool> _callback)
	{
		Create<WWWResponse.RejectBuddy>(WWWPacket.rejectbuddy, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Request();
	}
	
	/// <summary> 친구 제거 </summary>
	public static void RemoveBuddy(long target_usn, Func<WWWResponse.RemoveBuddy, bool> _callback)
	{
		Create<WWWResponse.RemoveBuddy>(WWWPacket.removebuddy, _callback)
			.AddSid()
			.Add("target_usn", target_usn)
			.Request();
	}
	
	/// <summary> 친구 목록 요청 </summary>
	public static void GetBuddyList(Func<WWWResponse.GetBuddyList, bool> _callback)
	{
		Create<WWWResponse.GetBuddyList>(WWWPacket.getbuddylist, _callback)
				.AddSid()
				.Request();
	}
	
	/// <summary> 친구 요청 받은 목록 조회 </summary>
	public static void GetRequestedBuddyList(Func<WWWResponse.GetRequestedBuddyList, bool> _callback)
	{
		Create<WWWResponse.GetRequestedBuddyList>(WWWPacket.getrequestedbuddylist, _callback)
			.AddSid()
			.Request();
	}
	
	/// <summary> 프로필 유저명 조회 </summary>
	public static void SearchPlayerByNick(string nick, Func<WWWResponse.SearchPlayerByNick, bool> _callback)
	{
		Create<WWWResponse.SearchPlayerByNick>(WWWPacket.searchplayerbynick, _callback)
			.AddSid()
			.Add("nick", nick)
			.Request();
	}
	#endregion
}
