// Stand-in for B83.JobQueue: jobs done on worker threads, each job's OnFinished then called on the thread that calls Update.
using System.Collections.Generic;
using System.Threading;

namespace B83.JobQueue
{
    public abstract class JobItem
    {
        protected abstract void DoWork();
        public virtual void OnFinished() { }

        internal void Run() => DoWork();
    }

    public class JobQueue<T> where T : JobItem
    {
        private readonly Queue<T> waiting = new Queue<T>();
        private readonly Queue<T> finished = new Queue<T>();
        private bool shutdown;

        public JobQueue(int threadCount)
        {
            for (int i = 0; i < threadCount; i++) new Thread(Work) { IsBackground = true }.Start();
        }

        public void AddJob(T job)
        {
            lock (waiting)
            {
                waiting.Enqueue(job);
                Monitor.Pulse(waiting);
            }
        }

        /// <summary>Calls OnFinished of the jobs done since the last call.</summary>
        public void Update()
        {
            while (true)
            {
                T job;
                lock (finished)
                {
                    if (finished.Count == 0) return;
                    job = finished.Dequeue();
                }
                job.OnFinished();
            }
        }

        /// <summary>The workers stop after their current job; jobs still waiting are dropped.</summary>
        public void ShutdownQueue()
        {
            lock (waiting)
            {
                shutdown = true;
                waiting.Clear();
                Monitor.PulseAll(waiting);
            }
        }

        private void Work()
        {
            while (true)
            {
                T job;
                lock (waiting)
                {
                    while (waiting.Count == 0 && !shutdown) Monitor.Wait(waiting);
                    if (shutdown) return;
                    job = waiting.Dequeue();
                }
                job.Run();
                lock (finished) finished.Enqueue(job);
            }
        }
    }
}
