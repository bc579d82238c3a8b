/*
 * Builds a query-string request for one server command, sends it through WWWHelper, and turns the
 * reply into a typed result for a callback. Callers chain Add calls, optionally SetPriority or
 * SetSilent, then call Request, RequestWithEncrypt or RequestWithoutEncrypt. Those set isEncrypted
 * before handing the request to WWWHelper.Request, so GetUri and SetData read the same flag.
 * WWWRequest<T>.SetData fills data with either the parsed JSON or a fresh T carrying an error
 * code, and InvokeCallback passes that data to mission sync and then to the callback.
 */
using System.Text;

using UnityEngine;

using BestHTTP;

public abstract class WWWRequest
{
    public WWWPacket command;
    protected bool isEncrypted;
    public abstract WWWResponse.Empty Data { get; }
    public abstract void SetData(HTTPRequest _request, HTTPResponse _response);
    public abstract bool InvokeCallback();
    public bool IsDone { get; set; }
    public bool IsSilent { get; private set; }

    StringBuilder query = new StringBuilder();
    PriorityEnum priority = PriorityEnum.HIGH;

    public WWWRequest(WWWPacket _command)
    {
        command = _command;
        IsDone = false;
    }

    public WWWRequest SetPriority(PriorityEnum _priority)
    {
        priority = _priority;
        return this;
    }

    public WWWRequest SetSilent()
    {
        IsSilent = true;
        return this;
    }

    public WWWRequest Add(string _key, int _value)
    {
        // A separator goes only between pairs, so the first Add gives "a=1" and the second gives
        // "a=1&b=2".
        if (query.Length != 0)
        {
            query.Append('&');
        }
        query.Append(_key).Append('=').Append(_value);
        return this;
    }

    public WWWRequest Add(string _key, long _value)
    {
        if (query.Length != 0)
        {
            query.Append('&');
        }
        query.Append(_key).Append('=').Append(_value);
        return this;
    }

    public WWWRequest Add(string _key, ulong _value)
    {
        if (query.Length != 0)
        {
            query.Append('&');
        }
        query.Append(_key).Append('=').Append(_value);
        return this;
    }

    public WWWRequest Add(string _key, string _value)
    {
        if (query.Length != 0)
        {
            query.Append('&');
        }
        // Only this overload URL-encodes. AddWithoutEncode appends the value as given, so the
        // caller must pass text that is already valid in a query string.
        query.Append(_key).Append('=').Append(WWWHelper.UrlEncode(_value));
        return this;
    }

    public WWWRequest AddWithoutEncode(string _key, string _value)
    {
        if (query.Length != 0)
        {
            query.Append('&');
        }
        query.Append(_key).Append('=').Append(_value);
        return this;
    }

    public WWWRequest AddSid()
    {
        Add("sid", MainSystem.user.Sid);
        return this;
    }

    public string GetUri()
    {
        if (isEncrypted)
        {
            // The whole query is encrypted with the session id as key and sent as the single epp
            // parameter. The millisecond timestamp t stays outside the encryption.
            var key = WWWHelper.Encrypt(query.ToString(), MainSystem.user.Sid);
            return string.Format("{0}/SW/{1}?epp={2}&t={3}", WWWHelper.url, command, key, TimeUtil.GetCurrentTimestampMilliseconds());
        }
        else
        {
            // Command X with query "a=1" gives "{url}/SW/X?a=1&t=<ms>". An empty query gives
            // "?&t=<ms>".
            return string.Format("{0}/SW/{1}?{2}&t={3}", WWWHelper.url, command, query, TimeUtil.GetCurrentTimestampMilliseconds());
        }
    }

    public PriorityEnum GetPriority()
    {
        return priority;
    }

    public WWWRequest Request()
    {
        // When WWWHelper reports expiry, this request goes to WWWHelper.Verify instead of being
        // sent directly.
        if (WWWHelper.IsExpired)
        {
            WWWHelper.Verify(this);
        }
        else
        {
            RequestWithEncrypt();
        }
        return this;
    }

    public WWWRequest RequestWithEncrypt()
    {
        // Encryption follows the server's encreq_yn flag. The flag must be set before
        // WWWHelper.Request, because GetUri and SetData both read it.
        isEncrypted = MainSystem.server.encreq_yn;
        WWWHelper.Request(this);
        return this;
    }

    public WWWRequest RequestWithoutEncrypt()
    {
        isEncrypted = false;
        WWWHelper.Request(this);
        return this;
    }
}

public class WWWRequest<T> : WWWRequest where T : WWWResponse.Empty, new()
{
    System.Func<T, bool> callback;
    T data;

    public override WWWResponse.Empty Data
    {
        get { return data; }
    }

    public WWWRequest(WWWPacket _command, System.Func<T, bool> _callback)
        : base(_command)
    {
        callback = _callback;
    }

    public override void SetData(HTTPRequest _request, HTTPResponse _response)
    {
        // Every branch leaves data non-null. A request that did not finish gives 9010 plus the
        // state's enum value. A finished but unsuccessful response gives 90000 plus the HTTP
        // status, so 404 becomes 90404. A decrypt or JSON failure gives 9040.
        if (_request.State == HTTPRequestStates.Finished)
        {
            if (_response.IsSuccess)
            {
                try
                {
                    var text = _response.DataAsText;

                    if (isEncrypted)
                        text = WWWHelper.Decrypt(text, MainSystem.user.Sid);

                    data = JsonUtility.FromJson<T>(text);
                    Debug.LogInfo("Size : " + text.Length.ToString() + ", " + text, null, LogFilter.SYSTEM);
                }
                catch
                {
                    data = new T();
                    data.resultCode = WWWError.Make(2, 9040);
                }
            }
            else
            {
                data = new T();
                data.resultCode = WWWError.Make(2, (90000 + _response.StatusCode));
            }
        }
        else
        {
            data = new T();
            data.resultCode = WWWError.Make(2, (9010 + (int)_request.State));

            if (_request.State == HTTPRequestStates.Error && _request.Exception != null)
            {
                Debug.LogError(_request.Exception.ToString(), null);
                //  Crash Log 보고
                NMCrash.LogHandledException(_request.Exception);
            }
        }
    }

    public override bool InvokeCallback()
    {
        // A successful RefreshInfo reloads mission data, and a successful Mission response syncs
        // missions. Both happen before the caller's callback sees the data.
        var refreshInfoResponse = data as WWWResponse.RefreshInfo;
        if (refreshInfoResponse != null)
        {
            if (WWWError.IsSuccess(refreshInfoResponse))
            {
                MainSystem.mission.LoadInitialize(refreshInfoResponse.term_mission_info);
            }
        }

        var missionResponse = data as WWWResponse.Mission;
        if (missionResponse != null)
        {
            if (WWWError.IsSuccess(missionResponse))
            {
                MainSystem.mission.SynchronizeProc(missionResponse);
            }
        }

        // With no callback the result is true; otherwise the callback's own return value is used.
        return callback == null || callback(data);
    }
}
