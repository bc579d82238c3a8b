/*
 * Routes calls that use the native AiHelper names into an EngineRuntime that runs a guest library.
 * The engine starts lazily on first use, and data recorded before that is replayed once it exists.
 * With Threaded set, Update posts each step to one background worker through a queue guarded by a
 * lock. Commands that arrive while the worker is busy queue behind the step; every other call
 * first waits for the worker to go idle (SyncPoint) and then runs on the caller's thread. Guest
 * callbacks raised on the worker are recorded as Event entries, and the guest memory they point to
 * is copied into an unmanaged arena so Deliver can replay them on the game's thread. A GuestFault
 * or start failure goes through Fail and switches the engine off for the session, while Stats
 * collects step and frame timings for log lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SwfaEngine
{
    // Wraps the engine behind the same method names and signatures as the native AiHelper library, so that the
    // game can call this class instead of the native one.
    //
    // Engine callbacks that arrive on the worker thread (Threaded) are queued and delivered on the game's thread
    // between steps (Deliver).
    public static class ManagedAiHelper
    {
        // Whether the steps run on a thread of their own.
        public static bool Threaded = false;

        // Run steps in lockstep: wait for the worker after each one.
        public static bool Lockstep = false;

        // Most time a step carries over from frames the worker was too busy to take.
        const float MaxCarry = 0.1f;

        /// <summary>
        /// Set to true only inside WorkerLoop, so each callback and helper can tell whether it runs
        /// on the worker. WaitIdle and SyncPoint return at once on the worker, because the worker
        /// waiting for itself to go idle would never finish.
        /// </summary>
        [ThreadStatic] static bool isWorker;
        /// <summary>
        /// Guards work, running, request, the worker fault fields and each request's Done flag.
        /// Both the worker and the game's thread wait on this one object, so every change is
        /// announced with PulseAll rather than Pulse.
        /// </summary>
        static readonly object gate = new object();
        static readonly Queue<Action> work = new Queue<Action>();   // steps and calls queued for the worker
        static Thread worker;
        static bool running;                        // the worker is inside a queued item
        /// <summary>
        /// Only the first fault is kept until Deliver reports it or Destroy drops it. Later faults
        /// before then are dropped.
        /// </summary>
        static Exception workerFault;               // the step that killed the worker, until Deliver sees it
        static string workerFaultCall;              // which step that was
        static float carry = 0f;                    // frame time no step has answered for yet
        static int delivering;                      // nesting depth of Deliver
        static ResourceRequest request;             // the next resource request of the worker's, waiting for an answer
        static ResourceRequest serving;             // the request being served (set by Serve, used by SetResourceStream)
        public static int ServedRequests = 0;       // requests answered
        /// <summary>
        /// Volatile because the worker writes it after each step and ElapsedTime reads it on the
        /// game's thread without taking gate.
        /// </summary>
        static volatile float elapsed0;             // AiHelper_ElapsedTime of world 0, taken after each step on the worker

        /// <summary>
        /// Grown by Keep and reset to empty by the outermost Deliver and by Destroy. Events store
        /// offsets rather than pointers, so they stay valid when the block is reallocated.
        /// </summary>
        static IntPtr arena;                        // copies of guest memory the queued events refer to
        /// <summary>
        /// arenaSize is the allocated size in bytes and arenaUsed is the part handed out. Keep
        /// always appends at arenaUsed, so the offsets of events queued earlier never change.
        /// </summary>
        static int arenaSize, arenaUsed;

        /// <summary>
        /// Null both before the engine starts and after Fail or Destroy. Many entry points check it
        /// again after a call, because Run can call Fail and clear it partway through.
        /// </summary>
        static EngineRuntime rt;
        /// <summary>
        /// Only Fail sets this, and nothing here clears it, so once it is set EnsureStarted refuses
        /// every later start.
        /// </summary>
        static bool failed;
        /// <summary>
        /// Records an Initialize_Unity call made before the engine existed; EnsureStarted replays
        /// it first thing after creating the runtime.
        /// </summary>
        static bool initCalled;
        /// <summary>
        /// These delegates are stored whenever the game registers them. EnsureStarted registers a
        /// guest stub with the engine only for those that are non-null at start time.
        /// </summary>
        static CreateEntityFn onCreate;
        static UpdateEntityFn onUpdate;
        static DestroyEntityFn onDestroy;
        static GameOverFn onGameOver;
        static RequestResourceFn onRequest;
        static LoggerFn onLogger;

        /// <summary>
        /// CurrentCall names the guest function being run; the fault handler in WorkerLoop and
        /// Describe both read it. CallStarted is its start timestamp, and it is 0 while nothing
        /// runs.
        /// </summary>
        public static volatile string CurrentCall;
        public static long CallStarted;

        /// <summary>
        /// Creates the worker at most once, with a 4 MB stack. The thread is marked as background
        /// so it does not keep the process alive. Destroy does not clear worker, so a restarted
        /// engine reuses the same thread.
        /// </summary>
        static void StartWorker()
        {
            if (worker != null) return;
            worker = new Thread(WorkerLoop, 4 * 1024 * 1024) { IsBackground = true, Name = "SWFA engine" };
            worker.Start();
        }

        /// <summary>
        /// Runs items one at a time, forever, and sets running for the duration of each. If an item
        /// throws, only the first exception is kept for Deliver, and the rest of the queue is
        /// cleared so no command runs after a failed step.
        /// </summary>
        static void WorkerLoop()
        {
            isWorker = true;
            for (;;)
            {
                Action item;
                lock (gate)
                {
                    // Monitor.Wait releases gate while it sleeps. The loop re-checks the count
                    // because PulseAll also wakes the worker for events that are not new work.
                    while (work.Count == 0)
                        Monitor.Wait(gate);
                    item = work.Dequeue();
                    running = true;
                }
                try { item(); }
                catch (Exception e)
                {
                    // CurrentCall is captured here, still naming the call that threw, so Deliver
                    // can report which step failed.
                    lock (gate) { if (workerFault == null) { workerFault = e; workerFaultCall = CurrentCall; } work.Clear(); }
                }
                finally
                {
                    // Resets the timestamp so Describe reports the engine as idle once the item
                    // has ended, whether it ended normally or not.
                    CallStarted = 0;
                    // Wakes any game-thread WaitIdle so it re-checks for idleness after each item.
                    lock (gate) { running = false; Monitor.PulseAll(gate); }
                }
            }
        }

        /// <summary>
        /// Uses PulseAll because the game's thread may also be waiting on gate in WaitIdle; a
        /// single Pulse could wake that thread instead of the worker.
        /// </summary>
        static void Post(Action item)
        {
            lock (gate) { work.Enqueue(item); Monitor.PulseAll(gate); }
        }

        /// <summary>
        /// True only when no item is running and none is queued. Cmd, CmdResult and UpdateEntity
        /// use this to choose between queueing a call and running it straight away.
        /// </summary>
        static bool WorkerIdle()
        {
            lock (gate) { return !running && work.Count == 0; }
        }

        // Waits for the worker without delivering.  The worker's own resource requests are answered while this waits.
        static void WaitIdle(string why = null)
        {
            if (worker == null || isWorker) return;
            // t0 is set only when the thread actually has to sleep, so a wait that only served
            // requests is not recorded in Stats.
            long t0 = 0;
            for (;;)
            {
                ResourceRequest r;
                lock (gate)
                {
                    // Idle means both conditions hold at once under the lock, so an item posted in
                    // between cannot be missed.
                    if (!running && work.Count == 0) break;
                    r = TakeRequest();
                    // Sleeps at most 100 ms at a time and then re-checks. The worker pulses gate
                    // when it posts a request, which also ends the sleep early.
                    if (r == null) { if (t0 == 0) t0 = Stopwatch.GetTimestamp(); Monitor.Wait(gate, 100); continue; }
                }
                // The game's callback runs without holding gate. Serve takes the lock again only
                // to mark the request done, which releases the worker blocked in RequestOnWorker.
                Serve(r);   // served with the lock released
            }
            // The wait is recorded under the caller's reason. A null reason is filed under
            // "memory" by Stats.AddWait.
            if (t0 != 0) Stats.AddWait(Stopwatch.GetTimestamp() - t0, why);
        }

        /// <summary>
        /// The caller must hold gate. Setting Taken hands the pending request to exactly one
        /// caller, so WaitIdle and ServeRequest never answer the same request twice.
        /// </summary>
        static ResourceRequest TakeRequest()
        {
            var r = request != null && !request.Taken ? request : null;
            if (r != null) r.Taken = true;
            return r;
        }

        /// <summary>
        /// A poll that does not block. UpdateThreaded calls it while the worker is busy, so a
        /// worker waiting on a resource is answered this frame rather than at the next sync point.
        /// </summary>
        static void ServeRequest()
        {
            ResourceRequest r;
            lock (gate) { r = TakeRequest(); }
            if (r != null) Serve(r);
        }

        /// <summary>
        /// Sets serving for the duration of the game's callback, so any SetResourceStream made from
        /// it is collected into req.Streams instead of reaching the engine. The engine is mid-step
        /// on the worker at that point.
        /// </summary>
        static void Serve(ResourceRequest req)
        {
            // Counted on the game's thread, once for each request answered.
            ServedRequests++;
            serving = req;
            try { Guard("resource request", () => onRequest?.Invoke(req.Kind, req.Name)); }
            finally
            {
                serving = null;
                // Runs in finally, so the worker is released even when the callback throws a
                // GuestFault that Guard rethrows.
                lock (gate) { req.Done = true; Monitor.PulseAll(gate); }
            }
        }

        // Runs on the worker: the request is answered on the game's thread while the worker waits, and the
        // streams the game registered while answering it are applied here.
        static void RequestOnWorker(int kind, string name)
        {
            // A single request slot is enough, because the one worker blocks on each request until
            // it is answered.
            var r = new ResourceRequest { Kind = kind, Name = name };
            lock (gate)
            {
                // While the worker waits, Monitor.Wait releases gate, so the game's thread can
                // take the request, serve it and set Done.
                request = r;
                Monitor.PulseAll(gate);   // the game's thread in WaitIdle gets to see it
                while (!r.Done) Monitor.Wait(gate);
                // Cleared under the lock, so no later TakeRequest finds an answered request.
                request = null;
            }
            // The collected streams are applied on the worker, inside the step, after the game has
            // answered. SyncPoint returns at once here because isWorker is set.
            foreach (var (str, streamKind, file) in r.Streams) SetResourceStreamNow(str, streamKind, file);
        }

        /// <summary>
        /// Called before the game's thread touches the engine. It waits until the worker has
        /// finished everything queued, then delivers its events, so game code sees callbacks in
        /// step order before its own call runs.
        /// </summary>
        static void SyncPoint(string why = null)
        {
            if (worker == null || isWorker) return;
            WaitIdle(why);
            if (delivering == 0) Deliver();   // a re-entrant call is delivered by the Deliver farther out
        }

        public static bool Started => rt != null;
        public static bool Failed => failed;
        public static EngineRuntime Runtime => rt;

        // -- internals -------------------------------------------------------------------------------

        // A command with no result: queued behind a busy worker, otherwise run straight away.
        static void Cmd(string fn, EngineRuntime.Args a)
        {
            // Queues only when a worker exists, the caller is not the worker, the engine is
            // running and the worker is busy. Queued commands run after the current step, in the
            // order they were posted; otherwise Run performs the usual sync first.
            if (worker != null && !isWorker && rt != null && !WorkerIdle()) Post(() => CallOnWorker(fn, a));
            else Run(fn, a);
        }

        // A command with a flag result: queued behind a busy worker (answering true), otherwise run straight away.
        static bool CmdResult(string fn, EngineRuntime.Args a)
        {
            // A queued call answers true without the engine's verdict. A direct call reads the low
            // byte of the return value as the flag.
            if (worker != null && !isWorker && rt != null && !WorkerIdle()) { Post(() => CallOnWorker(fn, a)); return true; }
            return (Run(fn, a) & 0xff) != 0;
        }

        /// <summary>
        /// Does no EnsureStarted and no SyncPoint, because it already runs on the worker. It
        /// returns 0 if the engine has gone by the time the item runs, and a GuestFault propagates
        /// to WorkerLoop, which records it.
        /// </summary>
        static uint CallOnWorker(string fn, EngineRuntime.Args a)
        {
            if (rt == null) return 0;
            CurrentCall = fn;
            CallStarted = Stopwatch.GetTimestamp();
            return rt.Call(fn, a);
        }

        // One Update on the threaded path: while the worker is busy the frame's time is carried over to the next step.
        static void UpdateThreaded(float delta)
        {
            // While the worker is busy and Lockstep is off, the frame is not stepped and its time
            // is carried instead. For example, three busy frames of 0.016 s leave carry at 0.048,
            // while ten such frames would reach 0.16 and be capped at MaxCarry, 0.1.
            if (!Lockstep && !WorkerIdle())
            {
                ServeRequest();
                carry = Math.Min(carry + delta, MaxCarry);
                Stats.Carried++;
                return;
            }
            // Waits for the previous step and delivers its events before the next step is posted.
            // The rt check follows because Deliver may report a worker fault and stop the engine.
            WaitIdle("Update");
            Deliver();
            if (rt == null) return;
            // The posted step covers the carried time as well: a carry of 0.048 plus a delta of
            // 0.016 gives one step of 0.064, and carry goes back to 0.
            float d = carry + delta;
            carry = 0;
            // The clock is advanced on the game's thread before the step is posted, while the
            // worker is idle.
            if (RealClock) VirtualClock.Tick(rt);
            Post(() => Step(d));
            // In lockstep, the step just posted is waited for and its events are delivered within
            // the same Update call.
            if (Lockstep) { WaitIdle("Update (lockstep)"); Deliver(); }
        }

        /// <summary>
        /// Runs on the worker. It times the step, counts guest instructions, and then reads world
        /// 0's elapsed time, so ElapsedTime(0) on the game's thread needs no sync.
        /// </summary>
        static void Step(float delta)
        {
            if (rt == null) return;
            var t = Stopwatch.GetTimestamp();
            long i0 = rt.G.Cpu.Insns;
            CallOnWorker("AiHelper_Update", A().F(delta));
            elapsed0 = EngineRuntime.BitsToFloat(CallOnWorker("AiHelper_ElapsedTime", A().I(0)));
            Stats.Add(Stopwatch.GetTimestamp() - t, rt.G.Cpu.Insns - i0);
        }

        // Copies a block of guest memory into the arena, for events delivered later; returns its offset, or -1
        // when the pointer is null or outside the guest's linear range.
        const uint PlaceLow  = 0x40000000, PlaceHigh = 0x50000000;
        const int  UpdateCopy = 256;     // bytes copied for an update packet of unknown size
        /// <summary>
        /// Only guest addresses in [PlaceLow, PlaceHigh) are copied. Guest address g maps to host
        /// Host + (g - PlaceLow), the same mapping HostPtr uses. It runs only from worker
        /// callbacks, between steps' deliveries.
        /// </summary>
        static unsafe int Keep(uint guest, int len)
        {
            if (guest == 0) return -1;
            if (guest < PlaceLow || guest >= PlaceHigh) return -1;
            // A negative length becomes 0, and the copy is cut at the end of the range. For
            // example, guest = PlaceHigh - 16 with len 256 copies 16 bytes.
            len = (int)Math.Min((uint)Math.Max(len, 0), PlaceHigh - guest);
            if (arenaUsed + len > arenaSize)
            {
                // The arena at least doubles and always gains 64 KB of headroom. For example, an
                // empty arena asked for 20 bytes grows to 20 + 65536 = 65556 bytes.
                int n = Math.Max(arenaSize * 2, arenaUsed + len + 64 * 1024);
                var p = Marshal.AllocHGlobal(n);
                // The bytes already kept move to the new block at the same offsets before the old
                // block is freed, so queued events still refer to the right data.
                if (arenaUsed > 0) Buffer.MemoryCopy((void*)arena, (void*)p, n, arenaUsed);
                if (arena != IntPtr.Zero) Marshal.FreeHGlobal(arena);
                arena = p; arenaSize = n;
            }
            int off = arenaUsed;
            Buffer.MemoryCopy((void*)((nuint)(nint)rt.G.Mem.Host + (guest - PlaceLow)), (void*)((byte*)(void*)arena + off), len, len);
            arenaUsed += len;
            return off;
        }
        /// <summary>
        /// An offset of -1 becomes IntPtr.Zero, so the callback sees null just as it would for a
        /// null guest pointer. The pointer is computed at delivery, from the arena as it is then.
        /// </summary>
        static IntPtr Kept(int off) => off >= 0 ? arena + off : IntPtr.Zero;

        static void Deliver()
        {
            // A fault recorded by the worker is reported here, on the game's thread, and stops the
            // engine through Fail. The events already queued are still delivered afterwards.
            if (workerFault != null)
            {
                var f = workerFault; var call = workerFaultCall; workerFault = null;
                Fail(call ?? "engine step", f);
            }
            if (events.Count == 0) return;
            var t = Stopwatch.GetTimestamp();
            // n is the queue length at the start and is used only for Stats. created counts create
            // events for the slow-delivery report.
            int n = events.Count, created = 0;
            // While delivering is nonzero, SyncPoint skips its own Deliver, so a callback that
            // calls back into the engine does not replay the queue a second time.
            delivering++;
            try
            {
                // events.Count is re-read on each pass, so events added while delivery is in
                // progress are delivered in the same loop.
                for (int k = 0; k < events.Count; k++)
                {
                    var e = events[k];
                    switch (e.Kind)
                    {
                        case Ev.Create: created++; Guard("create", () => onCreate?.Invoke(e.A, e.B, e.C, e.D, e.E, e.X, e.Y, e.Z, e.DX, e.DY, e.DZ, e.Usn, e.Cool, Kept(e.Off))); break;
                        // mergeSize holds the length recorded on the worker only while an update
                        // of kind 54 is delivered. A GetSizeOfUpdateEntityMergePacket call from
                        // the game's callback returns that value instead of asking the engine
                        // again, and it goes back to -1 afterwards.
                        case Ev.Update: mergeSize = e.C == 54 ? e.Len : -1; Guard("update", () => onUpdate?.Invoke(e.A, e.B, e.C, Kept(e.Off), e.Usn)); mergeSize = -1; break;
                        case Ev.Destroy: Guard("destroy", () => onDestroy?.Invoke(e.A, e.B)); break;
                        case Ev.GameOver: Guard("game over", () => onGameOver?.Invoke(e.A, Kept(e.Off), Kept(e.Off2))); break;
                        case Ev.Logger: Guard("logger", () => onLogger?.Invoke(e.A, e.B, Kept(e.Off), e.Len)); break;
                    }
                }
            }
            finally
            {
                // The queue and the arena are released only by the outermost Deliver.
                delivering--;
                // The outermost Deliver keeps the arena's memory for reuse and only rewinds
                // arenaUsed to 0. After that, new Keep copies start again from offset 0.
                if (delivering == 0) { events.Clear(); arenaUsed = 0; Stats.AddDelivery(Stopwatch.GetTimestamp() - t, n, created); }
            }
        }

        // -- entry points ----------------------------------------------------------------------------

        public static bool EnsureStarted() => EnsureStarted("explicit");

        // Starts the engine on first use; returns false once starting has failed.
        static bool EnsureStarted(string trigger)
        {
            // A started engine answers at once. After a failure, no further start is tried.
            if (rt != null) return true;
            if (failed) return false;
            try
            {
                Log($"[SWFA engine] starting (first call: {trigger}; {pendingStreams.Count} tables recorded)");
                var started = DateTime.UtcNow;
                // The library bytes come from the host through LibraryProvider. A missing provider
                // or a null result throws here, and the catch below turns that into Fail.
                var bytes = LibraryProvider?.Invoke();
                if (bytes == null) throw new GuestFault("no engine library (LibraryProvider)");
                rt = new EngineRuntime(bytes, Log);
                rt.G.MaxInstructionsPerCall = 400000000L;
                if (RealClock) VirtualClock.Attach(rt);
                var st = rt.G;
                // Stubs for all six callbacks are created, each giving the guest an address that
                // calls into a Cb method. Only callbacks the game has registered by now are passed
                // to the engine below.
                uint pCreate = st.AddStub("cb_create", CbCreate), pUpdate = st.AddStub("cb_update", CbUpdate), pDestroy = st.AddStub("cb_destroy", CbDestroy);
                uint pGameOver = st.AddStub("cb_gameover", CbGameOver), pRequest = st.AddStub("cb_request_resource", CbRequest), pLogger = st.AddStub("cb_logger", CbLogger);
                // Initialization is replayed before the callbacks and tables are registered.
                if (initCalled) rt.Call("AiHelper_Initialize_Unity");
                if (onCreate != null) rt.Call("AiHelper_RegisterCreateEntity", new EngineRuntime.Args().P(pCreate));
                if (onUpdate != null) rt.Call("AiHelper_RegisterUpdateEntity", new EngineRuntime.Args().P(pUpdate));
                if (onDestroy != null) rt.Call("AiHelper_RegisterDestroyEntity", new EngineRuntime.Args().P(pDestroy));
                if (onGameOver != null) rt.Call("AiHelper_RegisterGameOver", new EngineRuntime.Args().P(pGameOver));
                if (onRequest != null) rt.Call("AiHelper_RegisterRequestResourceStream", new EngineRuntime.Args().P(pRequest));
                if (onLogger != null) rt.Call("AiHelper_RegisterGameBridgeLogger", new EngineRuntime.Args().P(pLogger));
                int placed = 0, refused = 0;
                // Recorded streams are replayed in the order they were set, duplicates included. A
                // stream counts as refused when the low byte of the engine's answer is 0. The
                // worker starts only further down, so these calls run directly on this thread.
                foreach (var (stream, kind, name) in pendingStreams) { placed++; if (!SetResourceStreamNow(stream, kind, name)) refused++; }
                pendingStreams.Clear();
                // The pending dictionaries are keyed by level, so only the last value set for each
                // level is replayed.
                foreach (var p in pendingEntityLevel) SetEntityLevelNow(p.Key, p.Value);
                foreach (var p in pendingNavi) SetNaviDataNow(p.Key, p.Value, p.Value.Length);
                foreach (var p in pendingBitmap) SetBitmapLevelDataNow(p.Key, p.Value, p.Value.Length);
                pendingEntityLevel.Clear(); pendingNavi.Clear(); pendingBitmap.Clear();
                // The worker is started last, after all replays have run on the calling thread.
                if (Threaded) StartWorker();
                Log($"[SWFA engine] started in {(DateTime.UtcNow - started).TotalMilliseconds:F0} ms: {placed} tables " +
                    $"({refused} refused), {rt.G.Cpu.Insns / 1e6:F1} M guest instructions" + (Threaded ? "; steps on a worker thread" : ""));
                return true;
            }
            catch (Exception e)
            {
                // Fail also disposes a runtime that was only partly set up.
                Fail("start", e);
                return false;
            }
        }

        // Once the engine has failed, it stays off for this session.
        static void Fail(string where, Exception e)
        {
            // After this, every path that checks rt becomes a no-op, and Started reports false.
            // Errors from Dispose are swallowed so that the failure being reported is the one
            // logged.
            failed = true;
            LogError($"[SWFA engine] {where} failed, local battles are off for this session: {e}");
            try { rt?.Dispose(); } catch (Exception) { }
            rt = null;
        }

        /// <summary>
        /// First starts the engine if needed, then waits for the worker and delivers its events,
        /// then calls the engine. For example, Run("AiHelper_Update", …) on a cold engine starts
        /// it, syncs, and only then steps.
        /// </summary>
        static uint Run(string fn, EngineRuntime.Args a)
        {
            if (!EnsureStarted(fn)) return 0;
            SyncPoint(fn);
            if (rt == null) return 0;   // the engine failed while the worker was waited for
            // A call made while guest code is already running is not timed and does not catch
            // GuestFault. The fault reaches the outermost Run, which handles it once.
            if (rt.G.Depth > 0)
                return rt.Call(fn, a);   // re-entrant call from inside guest code
            CurrentCall = fn;
            CallStarted = Stopwatch.GetTimestamp();
            // A GuestFault stops the engine and yields 0; any other exception goes to the caller.
            // CallStarted is reset in every case so Describe shows the engine as idle.
            try { return rt.Call(fn, a); }
            catch (GuestFault e) { Fail(fn, e); return 0; }
            finally { CallStarted = 0; }
        }

        // A one-line description of what the engine is doing, for diagnostics.
        public static string Describe()
        {
            // rt and CallStarted are read once into locals, so the line is built from one reading
            // even if the worker changes them meanwhile.
            var rt = ManagedAiHelper.rt; long t0 = CallStarted;
            // For example, "in AiHelper_Update for 2.3 s" while a call runs, or "idle" when
            // CallStarted is 0.
            string doing = t0 != 0 ? "in " + CurrentCall + " for " + ((double)(Stopwatch.GetTimestamp() - t0) / Stopwatch.Frequency).ToString("F1") + " s" : "idle";
            return rt is { } r ? $"engine {doing}; guest pc=0x{r.G.Cpu.PC:x8} insns={r.G.Cpu.Insns} hle={r.G.HleCalls} depth={r.G.Depth}"
                               : "engine not started (" + (failed ? "failed" : "lazy") + ")";
        }
        /// <summary>
        /// Builds a fresh argument list for each engine call.
        /// </summary>
        static EngineRuntime.Args A() => new EngineRuntime.Args();

        // NUL-terminated guest copy of a string.
        static uint Utf8Z(string s, [CallerMemberName] string caller = null)
        {
            SyncPoint(caller);
            if (rt == null) return 0;
            byte[] b = s == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(s);
            return rt.G.AllocBytes(b, nul: true);
        }

        /// <summary>
        /// A negative length means the whole buffer, and a larger length is cut to the buffer's
        /// size. For example, 10 bytes with length 4 copies 4, and with length 20 copies 10. At
        /// least 1 byte is allocated, so an empty buffer still gets a nonzero pointer.
        /// </summary>
        static uint Copy(byte[] data, int length = -1, [CallerMemberName] string caller = null)
        {
            SyncPoint(caller);
            if (data == null || rt == null) return 0;   // length < 0: the buffer's own length
            int len = length < 0 ? data.Length : Math.Min(length, data.Length);
            uint p = rt.G.Heap.Malloc((uint)Math.Max(len, 1), 8);
            rt.G.Mem.Write(p, data, 0, len);
            return p;
        }

        /// <summary>
        /// Copies the array one 32-bit word per element. The count follows the same rules as Copy's
        /// length, and at least 1 byte is allocated.
        /// </summary>
        static uint CopyInts(int[] v, int count = -1, [CallerMemberName] string caller = null)
        {
            SyncPoint(caller);
            if (v == null || rt == null) return 0;
            int n = count < 0 ? v.Length : Math.Min(count, v.Length);
            uint p = rt.G.Heap.Malloc((uint)Math.Max(4 * n, 1), 8);
            for (int i = 0; i < n; i++) rt.G.Mem.W32(p + (uint)(4 * i), (uint)v[i]);
            return p;
        }

        /// <summary>
        /// Ignores a null pointer and does nothing once the engine is gone.
        /// </summary>
        static void Free(uint a) { if (a != 0 && rt != null) rt.G.Heap.Free(a); }

        /// <summary>
        /// Maps a guest address straight to host memory, without the range check Keep applies. It
        /// is used only on the direct path, where the callback runs during the guest call, while
        /// that memory is still current.
        /// </summary>
        static unsafe IntPtr HostPtr(uint guest) => guest == 0 ? IntPtr.Zero : (IntPtr)(void*)((nuint)(nint)rt.G.Mem.Host + (guest - PlaceLow));

        // An exception from a callback is logged; a fault of the guest itself propagates.
        static void Guard(string what, Action a)
        {
            // A GuestFault is rethrown so that Run's handler, or the worker's, can stop the
            // engine. Any other exception from game code is logged, and the engine carries on.
            try { a(); }
            catch (GuestFault) { throw; }
            catch (Exception e) { LogError($"[SWFA engine] {what} callback threw: {e}"); }
        }

        // --- callbacks from the engine ---------------------------------------------------------------

        static void CbCreate(Guest g, uint r0, uint r1, uint r2, uint r3, uint sp)
        {
            // Stack words: [4]=flag; [5..10]=position and direction; [12..13]=usn low/high; [14]=cooldown;
            // [15]=the data pointer
            Stats.Creates++;
            // Counted even when no callback is registered.
            if (onCreate == null) return;
            int flag = (int)g.StackWord(sp, 4);
            float StackFloat(int i) => EngineRuntime.BitsToFloat(g.StackWord(sp, i));
            float x = StackFloat(5), y = StackFloat(6), z = StackFloat(7), dx = StackFloat(8), dy = StackFloat(9), dz = StackFloat(10);
            // The 64-bit usn is rebuilt from two stack words: the low half at word 12 and the high
            // half at word 13.
            long usn = ((long)g.StackWord(sp, 13) << 32) | g.StackWord(sp, 12);
            float cool = StackFloat(14);
            // On the worker the create is queued with 20 bytes of its data block copied. On the
            // game's thread the callback runs at once with a pointer into live guest memory.
            if (isWorker)
                events.Add(new Event { Kind = Ev.Create, A = (int)r0, B = (int)r1, C = (int)r2, D = (int)r3,
                    E = flag, X = x, Y = y, Z = z, DX = dx, DY = dy, DZ = dz, Usn = usn, Cool = cool, Off = Keep(g.StackWord(sp, 15), 20) });
            else { var data = HostPtr(g.StackWord(sp, 15)); Guard("create", () => onCreate((int)r0, (int)r1, (int)r2, (int)r3, flag, x, y, z, dx, dy, dz, usn, cool, data)); }
        }

        static void CbUpdate(Guest g, uint r0, uint r1, uint r2, uint r3, uint sp)
        {
            Stats.Updates++;
            if (onUpdate == null) return;
            // The usn comes from stack words 4 (low) and 5 (high).
            long usn = ((long)g.StackWord(sp, 5) << 32) | g.StackWord(sp, 4);
            if (isWorker)
            {
                // The merge packet's length is asked of the engine now, inside this step.
                int len = r2 == 54 ? (int)Run("AiHelper_GetSizeOfUpdateEntityMergePacket", A().I((int)r0)) : UpdateCopy;
                // Negative lengths are clamped to 0 in Len. The Run call above reaches the engine
                // without waiting, because SyncPoint returns at once on the worker.
                events.Add(new Event { Kind = Ev.Update, A = (int)r0, B = (int)r1, C = (int)r2, Usn = usn, Off = Keep(r3, len), Len = Math.Max(len, 0) });
            }
            else { var data = HostPtr(r3); Guard("update", () => onUpdate((int)r0, (int)r1, (int)r2, data, usn)); }
        }

        static void CbDestroy(Guest g, uint r0, uint r1, uint r2, uint r3, uint sp)
        {
            Stats.Destroys++;
            if (onDestroy == null) return;
            // A destroy carries only two integers, so nothing is copied into the arena.
            if (isWorker) events.Add(new Event { Kind = Ev.Destroy, A = (int)r0, B = (int)r1 });
            else Guard("destroy", () => onDestroy((int)r0, (int)r1));
        }

        static void CbGameOver(Guest g, uint r0, uint r1, uint r2, uint r3, uint sp)
        {
            Stats.GameOvers++;
            if (onGameOver == null) return;
            // The two blocks of a game over are copied at fixed sizes of 100 and 896 bytes.
            if (isWorker) events.Add(new Event { Kind = Ev.GameOver, A = (int)r0, Off = Keep(r1, 100), Off2 = Keep(r2, 896) });
            else Guard("game over", () => onGameOver((int)r0, HostPtr(r1), HostPtr(r2)));
        }

        // On the worker, the request is answered before the guest continues instead of deferred.
        static void CbRequest(Guest g, uint r0, uint r1, uint r2, uint r3, uint sp)
        {
            if (onRequest == null) return;
            // The name is read as a NUL-terminated guest string; a null pointer gives an empty
            // name.
            string name = r1 != 0 ? Encoding.UTF8.GetString(g.Mem.CBytes(r1)) : "";
            // On the worker, the step blocks in RequestOnWorker until the game's thread serves the
            // request.
            if (isWorker) RequestOnWorker((int)r0, name);
            else Guard("resource request", () => onRequest((int)r0, name));
        }

        static void CbLogger(Guest g, uint r0, uint r1, uint r2, uint r3, uint sp)
        {
            if (onLogger == null) return;
            // The logger's byte count r3 both sizes the copy and is passed on unchanged as Len.
            if (isWorker) events.Add(new Event { Kind = Ev.Logger, A = (int)r0, B = (int)r1, Off = Keep(r2, (int)r3), Len = (int)r3 });
            else Guard("logger", () => onLogger((int)r0, (int)r1, HostPtr(r2), (int)r3));
        }

        // -- exported entry points (names and signatures of the native library) ---------------------

        public static void Initialize_Unity()
        {
            // Does not start the engine: if none exists yet, the flag makes EnsureStarted replay
            // the call later.
            initCalled = true;
            if (rt != null) Run("AiHelper_Initialize_Unity", A());
        }

        /// <summary>
        /// Only stores the delegate. Registration with the engine happens in EnsureStarted.
        /// </summary>
        public static void RegisterCreateEntity(CreateEntityFn fp) => onCreate = fp;
        public static void RegisterUpdateEntity(UpdateEntityFn fp) => onUpdate = fp;
        public static void RegisterDestroyEntity(DestroyEntityFn fp) => onDestroy = fp;
        public static void RegisterGameOver(GameOverFn fp) => onGameOver = fp;
        public static void RegisterRequestResourceStream(RequestResourceFn fp) => onRequest = fp;
        public static void RegisterGameBridgeLogger(LoggerFn fp) => onLogger = fp;

        /// <summary>
        /// Three cases. During Serve on the game's thread, the stream is handed to the waiting
        /// request. Before start, it is recorded, or silently dropped once the engine has failed.
        /// Otherwise it is applied now. Both deferred cases answer true without an engine verdict.
        /// </summary>
        public static bool SetResourceStream(string str, int enumStream, string resourceName)
        {
            if (serving != null && !isWorker)   // a request being served: applied by the worker once it is answered
            { serving.Streams.Add((str, enumStream, resourceName)); return true; }
            if (rt == null)
            {
                if (failed) return true;
                pendingStreams.Add((str, enumStream, resourceName));   // the engine does not exist yet; registration happens on first use
                return true;
            }
            return SetResourceStreamNow(str, enumStream, resourceName);
        }

        /// <summary>
        /// The two strings are copied into guest memory for the call and freed afterwards. The
        /// return value is the low byte of the engine's answer.
        /// </summary>
        static bool SetResourceStreamNow(string str, int enumStream, string resourceName)
        {
            uint name = Utf8Z(str), file = Utf8Z(resourceName);
            try { return (Run("AiHelper_SetResourceStream", A().P(name).I(enumStream).P(file)) & 0xff) != 0; }
            finally { if (rt != null) { Free(name); Free(file); } }
        }

        // Data set before the engine exists is remembered and replayed when it starts.
        public static void SetEntityLevel(int level, string str) { if (rt == null) pendingEntityLevel[level] = str; else SetEntityLevelNow(level, str); }
        static void SetEntityLevelNow(int level, string str)
        {
            // Utf8Z returns 0 if there is no engine. Run then also returns without calling, since
            // EnsureStarted fails.
            uint s = Utf8Z(str);
            Run("AiHelper_SetEntityLevel", A().I(level).P(s));
            if (rt != null) Free(s);
        }
        /// <summary>
        /// Before start, the pending value is removed so it is never replayed.
        /// </summary>
        public static void DestroyEntityLevel(int level) { if (rt == null) pendingEntityLevel.Remove(level); else Run("AiHelper_DestroyEntityLevel", A().I(level)); }
        /// <summary>
        /// Before start, the data is kept trimmed to length by Slice and replayed with its own
        /// length later.
        /// </summary>
        public static void SetNaviData(int level, byte[] bytes, int length) { if (rt == null) pendingNavi[level] = Slice(bytes, length); else SetNaviDataNow(level, bytes, length); }

        static void SetNaviDataNow(int level, byte[] bytes, int length)
        { uint p = Copy(bytes, length); Run("AiHelper_SetNaviData", A().I(level).P(p).I(length)); if (rt != null) Free(p); }
        public static void DestroyNaviData(int level) { if (rt == null) pendingNavi.Remove(level); else Run("AiHelper_DestroyNaviData", A().I(level)); }
        public static void SetBitmapLevelData(int level, byte[] bytes, int length) { if (rt == null) pendingBitmap[level] = Slice(bytes, length); else SetBitmapLevelDataNow(level, bytes, length); }
        static void SetBitmapLevelDataNow(int level, byte[] bytes, int length)
        {
            uint p = Copy(bytes, length);
            Run("AiHelper_SetBitmapLevelData", A().I(level).P(p).I(length));
            // Copy returned 0 if the engine is gone, so nothing is recorded in that case.
            if (rt == null) return;
            // The engine keeps reading the block, so the copy stays alive; a replaced level's previous block is kept as well.
            if (keptBitmaps.TryGetValue(level, out uint old))
                keptOld.Add(old);
            // Tracks the block now in use for this level, so DestroyBitmapLevelData can free it
            // once the engine has dropped the level.
            keptBitmaps[level] = p;
        }
        public static void DestroyBitmapLevelData(int level)
        {
            // Before start, dropping the pending entry is all there is to do.
            if (rt == null) { pendingBitmap.Remove(level); return; }
            Run("AiHelper_DestroyBitmapLevelData", A().I(level));
            // The block is freed only after the engine has been told to destroy the level, so the
            // engine never reads freed memory.
            if (rt != null && keptBitmaps.TryGetValue(level, out uint p)) { keptBitmaps.Remove(level); Free(p); }
        }
        /// <summary>
        /// A null array gives an empty array, and a length that covers the array returns the array
        /// as given. Otherwise the first max(0, length) bytes are copied: 10 bytes with length 4
        /// give a 4-byte array, and a negative length gives an empty one.
        /// </summary>
        static byte[] Slice(byte[] b, int length)
        {
            if (b == null) return Array.Empty<byte>();
            if (length >= b.Length) return b;
            var s = new byte[Math.Max(0, length)];
            Buffer.BlockCopy(b, 0, s, 0, s.Length);
            return s;
        }

        public static void PrepareWorld(int worldId, int levelId, int stageId, int redteamLevel, int blueteamLevel,
            int redteamFaction, int blueteamFaction, int gameMode, int aiTeam, int battlePointMultiple)
        {
            // Runs through Run, so it may start the engine and waits for any step in flight.
            Run("AiHelper_PrepareWorld", A().I(worldId).I(levelId).I(stageId).I(redteamLevel).I(blueteamLevel)
                .I(redteamFaction).I(blueteamFaction).I(gameMode).I(aiTeam).I(battlePointMultiple));
            // Clears the cached world 0 time, so ElapsedTime(0) does not report the previous
            // battle's time before the first step.
            if (worldId == 0) elapsed0 = 0;
        }
        public static void StartWorld(int worldId, float timeScale)
        { Run("AiHelper_StartWorld", A().I(worldId).F(timeScale)); }
        public static void FinishWorld(int worldId)
        {
            // Does nothing if the engine never started, so no empty report is logged.
            if (rt == null) return;
            Run("AiHelper_FinishWorld", A().I(worldId));
            string report = Stats.Report();
            Log($"[SWFA engine] battle finished: {report}");
            // The statistics are reset right after the report, so each battle's report covers that
            // battle only.
            Stats.Reset();
            // An exception from the host's handler is logged with its message only and does not
            // reach the game.
            try { BattleFinished?.Invoke(report); } catch (Exception e) { LogError($"[SWFA engine] battle report failed: {e.Message}"); }
        }
        public static void Destroy()
        {
            if (rt == null) return;
            // Waits for the worker without delivering. The events it queued are dropped below
            // along with the arena contents.
            WaitIdle();
            // A GuestFault from the engine's own teardown is ignored, and the runtime is disposed
            // either way.
            try { rt.Call("AiHelper_Destroy"); } catch (GuestFault) { }
            rt.Dispose();
            rt = null;
            // A pending worker fault is dropped, so it is not reported against a later engine.
            // Because failed stays false, the next entry point starts a fresh engine.
            lock (gate) { workerFault = null; workerFaultCall = null; }
            events.Clear(); arenaUsed = 0;
            // The guest blocks tracked here went away with the runtime, so only the bookkeeping is
            // cleared.
            keptBitmaps.Clear(); keptOld.Clear();
        }

        public static void Update(float delta)
        {
            if (rt == null) return;
            // Frames are counted only while an engine exists.
            Stats.Frame();
            // StartWorker runs here too, so switching Threaded on after start still takes effect
            // on the next Update.
            if (Threaded) { StartWorker(); UpdateThreaded(delta); return; }
            if (RealClock) VirtualClock.Tick(rt);
            var t = Stopwatch.GetTimestamp();
            long i0 = rt.G.Cpu.Insns;
            Run("AiHelper_Update", A().F(delta));
            // Timing is recorded only if the step did not stop the engine.
            if (rt != null) Stats.Add(Stopwatch.GetTimestamp() - t, rt.G.Cpu.Insns - i0);
        }

        // World 0's time is read from the value the worker took after its last step.
        public static float ElapsedTime(int worldId)
        {
            // Returns 0 without starting the engine.
            if (rt == null) return 0f;
            // With no worker, or for any world other than 0, the engine is asked directly, and the
            // call syncs with the worker first. World 0 with a worker uses the value cached after
            // the last step and so never waits.
            if (worker == null || worldId != 0) return EngineRuntime.BitsToFloat(Run("AiHelper_ElapsedTime", A().I(worldId)));
            return elapsed0;
        }

        // While a queued merge packet is delivered, its size is the one taken when it was queued.
        public static int GetSizeOfUpdateEntityMergePacket(int worldId)
        {
            // Outside a delivery mergeSize is -1, so the engine is asked. If there is no engine
            // the answer is 0, and no engine is started.
            if (mergeSize >= 0) return mergeSize;
            return rt != null ? (int)Run("AiHelper_GetSizeOfUpdateEntityMergePacket", A().I(worldId)) : 0;
        }

        /// <summary>
        /// The commands that go through Cmd queue behind a running step in call order. Calls that
        /// need a real answer, such as CheckMovableBitmap, ReviveEntity and ForceRemoveEntity, use
        /// Run and wait instead.
        /// </summary>
        public static void ActivateAiLeader(int worldId, long usn, bool onoff, int functionType)
            => Cmd("AiHelper_ActivateAiLeader", A().I(worldId).Q(usn).B(onoff).I(functionType));
        public static void ActivateAiLeader_LevelofDifficulty(int worldId, long usn, bool onoff, int functionType, int difficulty)
            => Cmd("AiHelper_ActivateAiLeader_LevelofDifficulty", A().I(worldId).Q(usn).B(onoff).I(functionType).I(difficulty));
        /// <summary>
        /// Waits for the worker and delivers its events before answering. The answer is the low
        /// byte of the engine's result.
        /// </summary>
        public static bool CheckMovableBitmap(int worldId, int entityId, float x, float y, float z)
            => (Run("AiHelper_CheckMovableBitmap", A().I(worldId).I(entityId).F(x).F(y).F(z)) & 0xff) != 0;
        public static void ReceiveEntityList(int worldId, long usn, int slotIndex, int handSlotCount,
            int unitListCount, int[] unitList, int aiMode, int aiId, int team, int eraSkillId,
            int trainingIndex, int foilTrainingId, int equipSkillCount, int[] equipSkillList)
        {
            // The engine is started first, so that CopyInts has a heap to copy into.
            if (!EnsureStarted("ReceiveEntityList")) return;
            // A null unitList gives pointer 0. The skill list is passed as 0 unless it has at
            // least one element.
            uint list = CopyInts(unitList), skills = equipSkillList is { Length: > 0 } ? CopyInts(equipSkillList) : 0;
            Run("AiHelper_ReceiveEntityList", A().I(worldId).Q(usn).I(slotIndex).I(handSlotCount).I(unitListCount).P(list)
                .I(aiMode).I(aiId).I(team).I(eraSkillId).I(trainingIndex).I(foilTrainingId).I(equipSkillCount).P(skills));
            if (rt != null) { Free(list); Free(skills); }
        }

        /// <summary>
        /// The guest buffer has as many 32-bit slots as the caller's array, with at least 4 bytes
        /// allocated. It is zeroed so that slots the engine does not write read back as 0. An array
        /// of 5 gives a 20-byte block.
        /// </summary>
        public static void GetUnitEntityList(int worldId, long usn, int[] unitList)
        {
            if (unitList == null || !EnsureStarted("GetUnitEntityList")) return;
            // The sync happens before the Malloc, so the game's thread does not allocate from the
            // guest heap while a step runs.
            SyncPoint("AiHelper_GetUnitEntityList");
            if (rt == null) return;   // the engine failed while the worker was waited for
            uint p = rt.G.Heap.Malloc((uint)Math.Max(4 * unitList.Length, 4), 8);
            rt.G.Mem.Clear(p, (uint)(4 * unitList.Length));
            Run("AiHelper_GetUnitEntityList", A().I(worldId).Q(usn).P(p));
            if (rt == null) return;
            // Results are copied back into the caller's array element by element before the block
            // is freed.
            for (int i = 0; i < unitList.Length; i++) unitList[i] = rt.G.Mem.I32(p + (uint)(4 * i));
            Free(p);
        }

        public static void ResetEntityList(int worldId, long usn, int handSlotCount, int unitListCount, int[] unitList, bool shuffle)
        {
            if (!EnsureStarted("ResetEntityList")) return;
            // Same pattern as ReceiveEntityList: the list is copied in, the call is made, and the
            // copy is freed if the engine is still there.
            uint p = CopyInts(unitList);
            Run("AiHelper_ResetEntityList", A().I(worldId).Q(usn).I(handSlotCount).I(unitListCount).P(p).B(shuffle));
            if (rt != null) Free(p);
        }

        /// <summary>
        /// Uses Run rather than Cmd. The entity is created before this returns, and a create
        /// callback raised during the call runs at once on this thread.
        /// </summary>
        public static void CreateEntity(int worldId, int parentId, int entityFlag, float x, float y, float z,
            float dirX, float dirY, float dirZ, long usn)
            => Run("AiHelper_CreateEntity", A().I(worldId).I(parentId).I(entityFlag).F(x).F(y).F(z).F(dirX).F(dirY).F(dirZ).Q(usn));
        public static void CreateEntity_Fixed(int worldId, int parentId, int entityFlag, float x, float y, float z,
            float dirX, float dirY, float dirZ, int aiFlag, long usn)
            => Run("AiHelper_CreateEntity_Fixed", A().I(worldId).I(parentId).I(entityFlag).F(x).F(y).F(z).F(dirX).F(dirY).F(dirZ).I(aiFlag).Q(usn));
        public static void CreateEntityWithEntityId(int worldId, int parentId, int entityFlag, float x, float y, float z,
            float dirX, float dirY, float dirZ, long usn, int entityId)
            => Run("AiHelper_CreateEntityWithEntityId", A().I(worldId).I(parentId).I(entityFlag).F(x).F(y).F(z).F(dirX).F(dirY).F(dirZ).Q(usn).I(entityId));
        public static void ReplaceCard(int worldId, int playerId, int slotIndex, int unitId)
            => Run("AiHelper_ReplaceCard", A().I(worldId).I(playerId).I(slotIndex).I(unitId));
        /// <summary>
        /// Goes through Cmd, so it queues while a step runs.
        /// </summary>
        public static void SetAimodeFlag(int worldId, int entityId, int aimodeFlag, bool deadEntityAlsoTarget)
            => Cmd("AiHelper_SetAimodeFlag", A().I(worldId).I(entityId).I(aimodeFlag).B(deadEntityAlsoTarget));

        public static void EnableGameStageTransition(int worldId, bool enable)
            => Cmd("AiHelper_EnableGameStageTransition", A().I(worldId).B(enable));
        public static void SetPositionEntity(int worldId, int entityId, float x, float y, float z)
            => Cmd("AiHelper_SetPositionEntity", A().I(worldId).I(entityId).F(x).F(y).F(z));
        public static void GoPositionEntity(int worldId, int entityId, int skillId, float x, float y, float z, int smartArea)
            => Cmd("AiHelper_GoPositionEntity", A().I(worldId).I(entityId).I(skillId).F(x).F(y).F(z).I(smartArea));
        /// <summary>
        /// If the worker is busy, the call is queued; otherwise it runs directly like the other
        /// entry points.
        /// </summary>
        public static void UpdateEntity(int worldId, int entityId, int updateKind, byte[] data)
        {
            if (!EnsureStarted("UpdateEntity")) return;
            if (worker != null && !isWorker && !WorkerIdle())
            {
                // Deferred: the bytes are copied now and handed to the engine when the queued call runs.
                byte[] d = data == null ? null : (byte[])data.Clone();
                // On the worker, Copy's SyncPoint returns at once. The guest block is freed right
                // after the engine call.
                Post(() => { uint p = Copy(d); CallOnWorker("AiHelper_UpdateEntity", A().I(worldId).I(entityId).I(updateKind).P(p)); Free(p); });
                return;
            }
            // Direct path: Copy syncs with the worker, and a null array gives pointer 0.
            uint q = Copy(data);
            Run("AiHelper_UpdateEntity", A().I(worldId).I(entityId).I(updateKind).P(q));
            if (rt != null) Free(q);
        }
        public static void DeltaMoveEntity(int worldId, int entityId, float x, float y, float z)
            => Cmd("AiHelper_DeltaMoveEntity", A().I(worldId).I(entityId).F(x).F(y).F(z));
        public static void AttackToTarget(int worldId, int attackerId, int defenderId, int skillId)
            => Cmd("AiHelper_AttackToTarget", A().I(worldId).I(attackerId).I(defenderId).I(skillId));
        public static void AddCostUp(int worldId, int playerEntityId, int addBattlePoint)
            => Cmd("AiHelper_AddCostUp", A().I(worldId).I(playerEntityId).I(addBattlePoint));
        public static void SetCost(int worldId, int playerEntityId, int battlePoint)
            => Cmd("AiHelper_SetCost", A().I(worldId).I(playerEntityId).I(battlePoint));
        public static void SquadFormation(int worldId, int leaderId, int doFormation)
            => Cmd("AiHelper_SquadFormation", A().I(worldId).I(leaderId).I(doFormation));
        public static void UseSkill(int worldId, int skillId, int casterId, int targetId)
            => Cmd("AiHelper_UseSkill", A().I(worldId).I(skillId).I(casterId).I(targetId));
        public static void UsePositionSkill(int worldId, int skillId, int casterId, float x, float y, float z, int isAutoPosition)
            => Cmd("AiHelper_UsePositionSkill", A().I(worldId).I(skillId).I(casterId).F(x).F(y).F(z).I(isAutoPosition));
        public static void ActivateAiCard(int worldId, long usn, bool onoff) => Cmd("AiHelper_ActivateAiCard", A().I(worldId).Q(usn).B(onoff));
        public static void ActivatePlayerAiCard(int worldId, long usn, bool onoff) => Cmd("AiHelper_ActivatePlayerAiCard", A().I(worldId).Q(usn).B(onoff));
        public static void ActivatePlayerAiControl(int worldId, long usn, bool onoff) => Cmd("AiHelper_ActivatePlayerAiControl", A().I(worldId).Q(usn).B(onoff));
        /// <summary>
        /// Uses Run and waits, so the answer is the engine's own.
        /// </summary>
        public static bool ReviveEntity(int worldId, int entityId)
            => (Run("AiHelper_ReviveEntity", A().I(worldId).I(entityId)) & 0xff) != 0;
        /// <summary>
        /// Without an engine this answers false and starts nothing. With one, a queued call answers
        /// true.
        /// </summary>
        public static bool WakeupEntity(int worldId, int entityId) => rt != null && CmdResult("AiHelper_WakeupEntity", A().I(worldId).I(entityId));
        public static bool ForceRemoveEntity(int worldId, int team, int entityType) => (Run("AiHelper_ForceRemoveEntity", A().I(worldId).I(team).I(entityType)) & 0xff) != 0;
        /// <summary>
        /// Unlike WakeupEntity, this can start the engine, since CmdResult falls through to Run
        /// when rt is null.
        /// </summary>
        public static bool FinishSkillEntity(int worldId, int entityId, int skillId) => CmdResult("AiHelper_FinishSkillEntity", A().I(worldId).I(entityId).I(skillId));
        public static bool CancelAbilityEntity(int worldId, int entityId, int abilityId) => CmdResult("AiHelper_CancelAbilityEntity", A().I(worldId).I(entityId).I(abilityId));
        public static void SkillCastMode(int worldId, int casterId, int mode) => Cmd("AiHelper_SkillCastMode", A().I(worldId).I(casterId).I(mode));

        /// <summary>
        /// The InHouseTest calls all go through Cmd and take the same queue-or-run path.
        /// </summary>
        public static void InHouseTest_SetPlayerAttackSimulationMode(int worldId, int redMode, int blueMode)
            => Cmd("AiHelper_InHouseTest_SetPlayerAttackSimulationMode", A().I(worldId).I(redMode).I(blueMode));
        public static void InHouseTest_SetEntityDamageSimulationMode(int worldId, int entityTypeId, float damage)
            => Cmd("AiHelper_InHouseTest_SetEntityDamageSimulationMode", A().I(worldId).I(entityTypeId).F(damage));
        public static void InHouseTest_SetDebugBehaviorTree(int worldId, int entityId, bool debugBT)
            => Cmd("AiHelper_InHouseTest_SetDebugBehaviorTree", A().I(worldId).I(entityId).B(debugBT));
        public static void InHouseTest_SetDebugCardBehaviorTree(int worldId, int entityId, bool debugBT)
            => Cmd("AiHelper_InHouseTest_SetDebugCardBehaviorTree", A().I(worldId).I(entityId).B(debugBT));
        public static void InHouseTest_SetLeaderAI(int worldId, int entityId, bool leaderAI)
            => Cmd("AiHelper_InHouseTest_SetLeaderAI", A().I(worldId).I(entityId).B(leaderAI));
        public static void InHouseTest_SetBattlePointMultiple(int worldId, int entityId, int multiple)
            => Cmd("AiHelper_InHouseTest_SetBattlePointMultiple", A().I(worldId).I(entityId).I(multiple));
        public static void InHouseTest_SetEnableCooltime(int worldId, bool enable)
            => Cmd("AiHelper_InHouseTest_SetEnableCooltime", A().I(worldId).B(enable));
        public static void ActiveTempLeaderAiId(int worldId, int entityId, int aiId)
            => Cmd("AiHelper_ActiveTempLeaderAiId", A().I(worldId).I(entityId).I(aiId));

        // -- bookkeeping -----------------------------------------------------------------------------

        enum Ev : byte { Create, Update, Destroy, GameOver, Logger }

        /// <summary>
        /// A callback saved for later delivery. A to E hold the callback's integer arguments in
        /// order. X to DZ hold position and direction, and Len is a byte count (the merge packet
        /// size for updates).
        /// </summary>
        struct Event
        {
            public Ev Kind;
            public int A, B, C, D, E;
            public float X, Y, Z, DX, DY, DZ;
            public float Cool;
            public long Usn;
            public int Off, Len, Off2;      // arena offsets; -1 when the guest pointer was null (nothing copied)
        }

        /// <summary>
        /// Filled only by callbacks on the worker. Deliver reads and clears it on the game's thread
        /// once the worker has gone idle.
        /// </summary>
        static readonly List<Event> events = new List<Event>();
        static int mergeSize = -1;          // the size of the merge packet being delivered, -1 outside delivery
        /// <summary>
        /// When true, VirtualClock is attached at start and ticked before every step, on both the
        /// threaded and the direct path.
        /// </summary>
        public static bool RealClock = true;
        /// <summary>
        /// Both default to doing nothing, so nothing is logged until the host assigns them.
        /// </summary>
        public static Action<string> Log = _ => { }, LogError = _ => { };
        /// <summary>
        /// Called once per engine start. If it returns null, the start fails.
        /// </summary>
        public static System.Func<byte[]> LibraryProvider;

        /// <summary>
        /// Receives the Stats.Report text at the end of each battle.
        /// </summary>
        public static Action<string> BattleFinished;

        /// <summary>
        /// A list keeps recording order and duplicates, while the dictionaries below keep only the
        /// last value per level.
        /// </summary>
        static readonly List<(string str, int kind, string name)> pendingStreams = new List<(string, int, string)>();
        static readonly Dictionary<int, string> pendingEntityLevel = new Dictionary<int, string>();
        static readonly Dictionary<int, byte[]> pendingNavi = new Dictionary<int, byte[]>();
        static readonly Dictionary<int, byte[]> pendingBitmap = new Dictionary<int, byte[]>();
        /// <summary>
        /// Maps each level to the guest block the engine is reading. keptOld holds blocks replaced
        /// by a newer SetBitmapLevelData.
        /// </summary>
        static readonly Dictionary<int, uint> keptBitmaps = new Dictionary<int, uint>();
        static readonly List<uint> keptOld = new List<uint>();

        // -- resource requests ---------------------------------------------------------------------

        // A request the worker's thread is waiting out, answered by the game (Serve).
        sealed class ResourceRequest
        {
            /// <summary>
            /// Kind and Name are what the guest asked for. Streams collects SetResourceStream calls
            /// made while the request is served, and the worker applies them afterwards.
            /// </summary>
            public int Kind;
            public string Name;
            public readonly List<(string str, int kind, string name)> Streams = new List<(string, int, string)>();
            /// <summary>
            /// Both flags change only under gate. Taken is set by TakeRequest, and Done is set by
            /// Serve and waited on by RequestOnWorker.
            /// </summary>
            public bool Taken, Done;        // Taken: a wait on the game's thread has it
        }

        // -- statistics ----------------------------------------------------------------------------

        public static class Stats
        {
            /// <summary>
            /// Total guest instructions over all recorded steps; ms holds one duration in
            /// milliseconds per step. Both are guarded by statsLock, since Add runs on the worker.
            /// </summary>
            static long insns;
            public static int Creates, Updates, Destroys, GameOvers, Carried;
            /// <summary>
            /// Index of the first step sample not yet included in a minute summary.
            /// </summary>
            static int lastCount;
            static long lastFrame;
            /// <summary>
            /// minute covers the current summary period and battle covers everything since the last
            /// Reset.
            /// </summary>
            static Frames minute, battle;
            static int waits;
            static double waitMs, maxWaitMs;
            static double frameWaitMs, frameDeliveryMs, maxDeliveryMs;
            static int frameEvents, frameCreates, maxDeliveryEvents, maxDeliveryCreates;

            static readonly object statsLock = new object();
            static readonly List<double> ms = new List<double>(8192);
            static long lastReport = Stopwatch.GetTimestamp();
            static readonly Dictionary<string, (int count, double total, double max)> waitsBy = new Dictionary<string, (int count, double total, double max)>();

            /// <summary>
            /// Converts ticks to milliseconds. For example, 25,000 ticks at a Frequency of
            /// 10,000,000 record 2.5 ms.
            /// </summary>
            public static void Add(long ticks, long instructions)
            {
                lock (statsLock)
                {
                    ms.Add(ticks * 1000d / Stopwatch.Frequency);
                    insns += instructions;
                }
            }

            // Called once per game frame; logs long frames and, once a minute, a summary.
            public static void Frame()
            {
                // The first call after a Reset only sets lastFrame. Gaps of 1000 ms or more are
                // not counted as frames at all.
                long now = Stopwatch.GetTimestamp();
                if (lastFrame != 0)
                {
                    double frameMs = (now - lastFrame) * 1000d / Stopwatch.Frequency;
                    if (frameMs < 1000d)
                    {
                        minute.Add(frameMs);
                        battle.Add(frameMs);
                        // A frame over 250 ms is logged with the worker waits and deliveries that
                        // happened since the previous Frame call.
                        if (frameMs > 250d)
                            ManagedAiHelper.Log($"[SWFA engine] long frame {frameMs:F0} ms: waited for the worker {frameWaitMs:F0} ms, delivered " +
                                $"{frameEvents} callbacks ({frameCreates} creates) in {frameDeliveryMs:F0} ms");
                    }
                }
                lastFrame = now;
                // The per-frame accumulators restart on every call, including the first.
                frameWaitMs = frameDeliveryMs = 0d;
                frameEvents = frameCreates = 0;
                // The summary is written only once more than 60 seconds have passed since the last
                // one.
                if (now - lastReport <= 60L * Stopwatch.Frequency) return;
                lastReport = now;
                double sum = 0d, max = 0d;
                int n;
                lock (statsLock)
                {
                    // Only samples added since the previous summary count. For example, 3000
                    // samples totalling 4500 ms report a mean of 1.50 ms.
                    for (int i = lastCount; i < ms.Count; i++) { sum += ms[i]; max = Math.Max(max, ms[i]); }
                    n = ms.Count - lastCount;
                    lastCount = ms.Count;
                }
                // Math.Max(n, 1) makes the mean 0, rather than a division by zero, when no step
                // ran in the minute.
                ManagedAiHelper.Log($"[SWFA engine] running: {n} updates in the last minute, mean {sum / Math.Max(n, 1):F2} ms, max {max:F1} ms; " +
                    $"{minute}; entities created {Creates}, updated {Updates}, destroyed {Destroys}" + Threading());
                minute = default;
            }

            public static void AddWait(long ticks, string why)
            {
                // The wait counts toward overall totals, the current frame's total, and a
                // per-reason table.
                double waited = ticks * 1000d / Stopwatch.Frequency;
                waits++;
                waitMs += waited;
                maxWaitMs = Math.Max(maxWaitMs, waited);
                frameWaitMs += waited;
                string key = why ?? "memory";
                waitsBy.TryGetValue(key, out var c);
                // A new reason starts from the default (0, 0, 0) left by TryGetValue.
                waitsBy[key] = (c.count + 1, c.total + waited, Math.Max(c.max, waited));
            }

            public static void AddDelivery(long ticks, int events, int creates)
            {
                double delivered = ticks * 1000d / Stopwatch.Frequency;
                frameDeliveryMs += delivered;
                frameEvents += events;
                frameCreates += creates;
                // Keeps the slowest delivery together with its callback and create counts for the
                // report.
                if (delivered > maxDeliveryMs)
                {
                    maxDeliveryMs = delivered;
                    maxDeliveryEvents = events;
                    maxDeliveryCreates = creates;
                }
            }

            static string Threading()
            {
                // Empty unless Threaded is set, so single-threaded reports carry no worker
                // section.
                if (!ManagedAiHelper.Threaded) return "";
                var byTotal = new List<KeyValuePair<string, (int count, double total, double max)>>(waitsBy);
                byTotal.Sort((a, b) => b.Value.total.CompareTo(a.Value.total));
                var top = new StringBuilder();
                // Lists the three reasons with the largest total wait, with "AiHelper_" removed.
                // For example, " (Update 12x 340 ms max 80, …)".
                for (int i = 0; i < byTotal.Count && i < 3; i++)
                {
                    top.Append(i == 0 ? " (" : ", ").Append(byTotal[i].Key.Replace("AiHelper_", "")).Append(' ').Append(byTotal[i].Value.count).Append("x ")
                       .Append(byTotal[i].Value.total.ToString("F0")).Append(" ms max ").Append(byTotal[i].Value.max.ToString("F0"));
                }
                if (top.Length > 0) top.Append(')');
                return $"; worker: main thread waited {waits} times ({waitMs:F0} ms, max {maxWaitMs:F1} ms){top}, {Carried} late steps; " +
                       $"slowest delivery {maxDeliveryMs:F1} ms ({maxDeliveryEvents} callbacks, {maxDeliveryCreates} creates)";
            }

            public static string Report()
            {
                List<double> s;
                long total;
                lock (statsLock)
                {
                    // The samples are copied under the lock so that sorting does not race with Add
                    // on the worker.
                    s = new List<double>(ms);
                    total = insns;
                }
                if (s.Count == 0) return "no updates";
                s.Sort();
                double sum = 0d;
                foreach (var v in s) sum += v;
                // Percentile by index, capped at the last sample. With 250 samples, P(0.99) picks
                // index (int)247.5 = 247.
                double P(double q) => s[Math.Min(s.Count - 1, (int)(s.Count * q))];
                // Instructions per millisecond divided by 1000 gives millions per second: 2e9
                // instructions over 10,000 ms report 200 M/s.
                return $"{s.Count} updates, {sum / 1000d:F1} s in the engine: mean {sum / s.Count:F2} ms, p99 {P(0.99):F1} ms, " +
                       $"max {s[s.Count - 1]:F1} ms; {total / Math.Max(sum, 1e-9) / 1000d:F0} M guest instructions/s; {battle}; " +
                       $"entities created {Creates}, updated {Updates}, destroyed {Destroys}, game overs {GameOvers}" + Threading();
            }

            /// <summary>
            /// Called by FinishWorld after each report. lastReport and the per-frame accumulators
            /// are left as they are; Frame resets the latter itself.
            /// </summary>
            public static void Reset()
            {
                lock (statsLock)
                {
                    ms.Clear();
                    insns = 0;
                    lastCount = 0;
                }
                Creates = Updates = Destroys = GameOvers = Carried = 0;
                minute = battle = default;
                // Zeroing lastFrame keeps the first frame after a battle from being measured
                // against an old timestamp.
                lastFrame = 0;
                waits = 0;
                waitMs = maxWaitMs = 0d;
                waitsBy.Clear();
                maxDeliveryMs = 0d;
                maxDeliveryEvents = maxDeliveryCreates = 0;
            }

            /// <summary>
            /// Running totals for frame times, where default is the empty state. The counts of
            /// frames over 34 ms and over 50 ms are kept separately.
            /// </summary>
            struct Frames
            {
                public int N, Over34, Over50;
                public double Sum, Max;

                public void Add(double v)
                {
                    N++;
                    Sum += v;
                    Max = Math.Max(Max, v);
                    if (v > 34d) Over34++;
                    if (v > 50d) Over50++;
                }

                public override string ToString()
                {
                    // The fps figure is 1000 × N / Sum: 120 frames totalling 2000 ms give 60 fps.
                    if (N == 0) return "no frames";
                    return $"frames mean {Sum / N:F1} ms ({1000d * N / Math.Max(Sum, 1e-9):F0} fps), {Over34} over 34 ms, " +
                           $"{Over50} over 50 ms, max {Max:F0} ms";
                }
            }
        }
    }
}
