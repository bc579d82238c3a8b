/*
 * Serves a local file as if it were an HTTP response. On its worker thread it opens the request
 * URI's local path, writes a made-up 200 status line and headers (octet-stream, the file's byte
 * length) through a StreamList, rewinds it, and hands it to HTTPResponse to parse. Abort only
 * records the new state, and a TimedOut state also stamps TimedOutStart. Exceptions are mapped
 * from the connection state to Aborted, TimedOut or Error on the request. The finally block closes
 * the connection and settles a request still in Processing as Finished or Error, depending on
 * whether a response survived.
 */
using System;
using System.IO;

namespace BestHTTP
{
    internal sealed class FileConnection : ConnectionBase
    {
        public FileConnection(string serverAddress) : base(serverAddress) {}
        internal override void Abort(HTTPConnectionStates newState)
        {
            // Abort does not interrupt the file read; it only sets State, which the catch block
            // reads to decide how to classify a failure.
            State = newState;

            if (State == HTTPConnectionStates.TimedOut)
            {
                TimedOutStart = DateTime.UtcNow;
            }
        }

        protected override void ThreadFunc(object param)
        {
            try
            {
                // Only the URI's LocalPath is used; FileMode.Open throws for a missing file, which
                // lands in the catch and marks the request Error unless an abort or timeout state
                // is set.
                using (FileStream fs = new FileStream(CurrentRequest.CurrentUri.LocalPath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamList fsv = new StreamList(new MemoryStream(), fs))
                    {
                        fsv.Write("HTTP/1.1 200 Ok\r\n");
                        fsv.Write("Content-Type: application/octet-stream\r\n");
                        // The length comes from the file itself, so a 1024-byte file gives the
                        // header line "Content-Length: 1024".
                        fsv.Write("Content-Length: " + fs.Length.ToString() + "\r\n");
                        fsv.Write("\r\n");
                        // Rewinding to 0 lets the response reader start at the status line written
                        // above instead of at the end of the headers.
                        fsv.Seek(0, SeekOrigin.Begin);

                        CurrentRequest.Response = new HTTPResponse(CurrentRequest, fsv, CurrentRequest.UseStreaming, false);
                        // If Receive reports failure the response is dropped, so the finally block
                        // settles the request as Error.
                        if (!CurrentRequest.Response.Receive(-1, true))
                        {
                            CurrentRequest.Response = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (CurrentRequest != null)
                {
                    CurrentRequest.Response = null;
                    switch (State) {
                    case HTTPConnectionStates.AbortRequested:
                        CurrentRequest.State = HTTPRequestStates.Aborted;
                        break;
                    case HTTPConnectionStates.TimedOut:
                        CurrentRequest.State = HTTPRequestStates.TimedOut;
                        break;
                    default:
                        CurrentRequest.Exception = ex;
                        CurrentRequest.State = HTTPRequestStates.Error;
                        break;
                    }
                }
            }
            finally
            {
                State = HTTPConnectionStates.Closed;

                // Only a request still in Processing is settled here; the Aborted, TimedOut or
                // Error states set in the catch are left as they are.
                if (CurrentRequest.State == HTTPRequestStates.Processing)
                {
                    if (CurrentRequest.Response != null)
                    {
                        CurrentRequest.State = HTTPRequestStates.Finished;
                    }
                    else
                    {
                        CurrentRequest.State = HTTPRequestStates.Error;
                    }
                }
            }
        }
    }
}
