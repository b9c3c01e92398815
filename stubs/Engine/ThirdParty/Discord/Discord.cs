// Stand-in for the Discord Game SDK (namespace Discord): Discord, ActivityManager, Activity and friends (plain, no network, for running the game's scripts outside the engine).
// UpdateActivity always succeeds: it records the activity (ActivityManager.LastActivity) and its callback
// gets Result.Ok on the next RunCallbacks, as the SDK delivers results only from RunCallbacks.
using System;
using System.Collections.Generic;

namespace Discord
{
    public enum Result
    {
        Ok = 0,
        InternalError = 4
    }

    public enum CreateFlags
    {
        Default = 0,
        NoRequireDiscord = 1
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
        public string SmallImage;
        public string SmallText;
    }

    public struct Activity
    {
        public string Details;
        public ActivityTimestamps Timestamps;
        public ActivityAssets Assets;
    }

    public class ResultException : Exception
    {
        public readonly Result Result;

        public ResultException(Result result) : base(result.ToString())
        {
            Result = result;
        }
    }

    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);

        private readonly Discord discord;

        // Host-facing: the activity most recently given to any ActivityManager, null before the first.
        public static Activity? LastActivity { get; private set; }

        internal ActivityManager(Discord discord)
        {
            this.discord = discord;
        }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            discord.CheckNotDisposed();
            LastActivity = activity;
            discord.QueueCallback(() => callback?.Invoke(Result.Ok));
        }
    }

    public class Discord : IDisposable
    {
        private readonly List<Action> pendingCallbacks = new List<Action>();
        private ActivityManager activityManager;
        private bool disposed;

        public Discord(long clientId, ulong flags)
        {
        }

        public ActivityManager GetActivityManager()
        {
            CheckNotDisposed();
            if (activityManager == null)
                activityManager = new ActivityManager(this);
            return activityManager;
        }

        // Delivers the results of earlier calls, on the calling thread.
        public void RunCallbacks()
        {
            CheckNotDisposed();
            var callbacks = pendingCallbacks.ToArray();
            pendingCallbacks.Clear();
            foreach (var callback in callbacks)
                callback();
        }

        public void Dispose()
        {
            disposed = true;
            pendingCallbacks.Clear();
        }

        internal void QueueCallback(Action callback)
        {
            pendingCallbacks.Add(callback);
        }

        internal void CheckNotDisposed()
        {
            if (disposed)
                throw new ResultException(Result.InternalError);
        }
    }
}
