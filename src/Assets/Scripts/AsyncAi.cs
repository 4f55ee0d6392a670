/*
 * Runs an IStrategy on a decision request on a new thread, since RunOnBackgroundThread is true,
 * and exposes completion for polling. StartThinking resets the result and flags and launches
 * ThinkThread. Callers then poll IsDone and read CalculatedResponse, or Exception when IsError is
 * set.
 */
using Netrunner.Ai;
using Netrunner.Protocol;
using System;
using System.Diagnostics;
using System.Threading;

public class AsyncAi {
    /// <summary>
    /// These are int flags so that Interlocked.Exchange can set them from the worker thread, and 1
    /// means set.
    /// </summary>
    private int mIsDone = 0;
    private int mIsError = 0;

    public bool IsDone() {
        return mIsDone == 1;
    }
    public bool IsError() {
        return mIsError == 1;
    }
    public long LastThinkTimeMs { get; private set; }

    private static readonly bool RunOnBackgroundThread = true;

    private IStrategy mStrategy;
    private DecisionRequest mCurrentRequest;
    private Stopwatch mThinkTimer = new Stopwatch();

    public DecisionResponse CalculatedResponse;

    public bool ObserveOnly;

    public Exception Exception;
    private object mLock = new object();

    public AsyncAi(IStrategy strategy) {
        mStrategy = strategy;
    }

    public void StartThinking(DecisionRequest request) {
        CalculatedResponse = null;
        mIsDone = 0;
        mIsError = 0;
        lock (mLock) {
            Exception = null;
        }
        mCurrentRequest = request;
        if (RunOnBackgroundThread) {
            new Thread(ThinkThread).Start();
        } else {
            ThinkThread();
        }
    }

    private void ThinkThread() {
        mThinkTimer.Reset();
        mThinkTimer.Start();
        try {
            CalculatedResponse = mStrategy.GetResponse(mCurrentRequest);
        } catch (Exception e) {
            lock (mLock) {
                Exception = e;
            }
            Interlocked.Exchange(ref mIsError, 1);
        }
        
        mThinkTimer.Stop();
        LastThinkTimeMs = mThinkTimer.ElapsedMilliseconds;
        
        // This is set last, after the response, error and timing are stored, so a poller that sees
        // done can read them.
        Interlocked.Exchange(ref mIsDone, 1);
    }
}
