using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

// Plays the engine for the client's tests: runs frames until the job is done.
static class Frames
{
    public static void RunUntil(Func<bool> done, int timeoutMilliseconds = 5000)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.ElapsedMilliseconds > timeoutMilliseconds)
                throw new TimeoutException("The job did not finish in time.");
            Host.RunFrame();
            Thread.Sleep(1);
        }
    }
}
