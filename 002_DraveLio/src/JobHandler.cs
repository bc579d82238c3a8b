/*
 * A static wrapper around a JobQueue. Init creates the queue with the given thread count, AddJob
 * and Update forward to it, and DeInitialize shuts it down. Before Init or after DeInitialize,
 * every call is ignored, so jobs added then are dropped.
 */
using B83.JobQueue;

public static class JobHandler
{
    private static bool initialize = false;
    private static JobQueue<JobItem> queue;

    public static void Init(int ThreadCount = 1)
    {
        queue = new JobQueue<JobItem>(ThreadCount);
        initialize = true;
    }

    public static void AddJob(JobItem item)
    {
        if (initialize)
        {
            queue.AddJob(item);
        }
    }

    public static void Update()
    {
        if (initialize)
        {
            queue.Update();
        }
    }

    public static void DeInitialize()
    {
        if (initialize)
        {
            queue.ShutdownQueue();
            initialize = false;
        }
    }
}
