// Stand-in for the outside library SmartThreadPool (namespace Amib.Threading): only what MelneVik's ThreadHelp uses.
using System;
using System.Collections.Generic;
using System.Threading;
using Amib.Threading.Internal;

namespace Amib.Threading
{
    public delegate object WorkItemCallback(object state);
    public delegate void PostExecuteWorkItemCallback(IWorkItemResult wir);
    public delegate void Action();
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);
    public delegate void Action<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
    public delegate void Action<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
    public delegate TResult Func<TResult>();
    public delegate TResult Func<T, TResult>(T arg);
    public delegate TResult Func<T1, T2, TResult>(T1 arg1, T2 arg2);
    public delegate TResult Func<T1, T2, T3, TResult>(T1 arg1, T2 arg2, T3 arg3);
    public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

    public enum WorkItemPriority { Lowest, BelowNormal, Normal, AboveNormal, Highest }

    [Flags]
    public enum CallToPostExecute
    {
        Never = 0,
        WhenWorkItemCanceled = 1,
        WhenWorkItemNotCanceled = 2,
        Always = WhenWorkItemCanceled | WhenWorkItemNotCanceled
    }

    public interface IWorkItemResult
    {
        /// <summary>Waits for the item to finish; the Func's return value, else null.</summary>
        object Result { get; }
        /// <summary>Waits for the item to finish; gives the exception it threw (else null).</summary>
        object GetResult(out Exception e);
        /// <summary>Cancels a still-queued item. True if the item is (now) cancelled, false if it ran or is running.</summary>
        bool Cancel();
    }

    /// <summary>Per-item settings; a null PostExecuteWorkItemCallback means the pool's one.</summary>
    public class WorkItemInfo
    {
        public CallToPostExecute CallToPostExecute { get; set; } = CallToPostExecute.Always;
        public PostExecuteWorkItemCallback PostExecuteWorkItemCallback { get; set; }
        public WorkItemPriority WorkItemPriority { get; set; } = WorkItemPriority.Normal;
    }

    public class STPStartInfo
    {
        public CallToPostExecute CallToPostExecute { get; set; } = CallToPostExecute.Always;
        public bool DisposeOfStateObjects { get; set; }
        public int IdleTimeout { get; set; } = 60000;
        public int MaxWorkerThreads { get; set; } = 25;
        public int MinWorkerThreads { get; set; }
        public bool FillStateWithArgs { get; set; }
        public PostExecuteWorkItemCallback PostExecuteWorkItemCallback { get; set; }
        public bool StartSuspended { get; set; }

        /// <summary>Returns a copy; the original stays writable.</summary>
        public STPStartInfo AsReadOnly()
        {
            return (STPStartInfo)MemberwiseClone();
        }
    }

    public class SmartThreadPool
    {
        internal readonly object Sync = new object();
        internal readonly object PostLock = new object();
        internal readonly STPStartInfo Info;
        readonly List<WorkItem> queue = new List<WorkItem>();
        internal readonly List<WorkItem> Running = new List<WorkItem>();
        int workers, idle;
        bool started;

        public SmartThreadPool(STPStartInfo info)
        {
            Info = info.AsReadOnly();
            started = !Info.StartSuspended;
        }

        public void Start()
        {
            lock (Sync) { started = true; Wake(); }
        }

        public void Cancel() { Cancel(false); }

        /// <summary>Drops all queued items (they become cancelled); with abortExecution also aborts running ones.</summary>
        public void Cancel(bool abortExecution)
        {
            WorkItem[] dropped, running;
            lock (Sync)
            {
                dropped = queue.ToArray();
                queue.Clear();
                running = Running.ToArray();
            }
            var cancelled = new List<WorkItem>();
            foreach (var wi in dropped)
                if (wi.TryCancelQueued()) cancelled.Add(wi);
            FinishLater(cancelled);
            if (abortExecution)
                foreach (var wi in running) wi.Abort();
        }

        // Post-execute of cancelled items runs on a thread-pool thread, never on the caller's.
        internal void FinishLater(List<WorkItem> items)
        {
            if (items.Count > 0)
                ThreadPool.QueueUserWorkItem(_ => { foreach (var wi in items) wi.Finish(); });
        }

        internal void RemoveQueued(WorkItem wi)
        {
            lock (Sync) queue.Remove(wi);
        }

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback) { return Add(callback, null, null, null, null); }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, WorkItemPriority workItemPriority) { return Add(callback, null, null, null, workItemPriority); }
        public IWorkItemResult QueueWorkItem(WorkItemInfo workItemInfo, WorkItemCallback callback) { return QueueWorkItem(workItemInfo, callback, null); }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state) { return Add(callback, state, null, null, null); }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, WorkItemPriority workItemPriority) { return Add(callback, state, null, null, workItemPriority); }
        public IWorkItemResult QueueWorkItem(WorkItemInfo workItemInfo, WorkItemCallback callback, object state)
        {
            return Add(callback, state, workItemInfo.PostExecuteWorkItemCallback, workItemInfo.CallToPostExecute, workItemInfo.WorkItemPriority);
        }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback)
        { return Add(callback, state, postExecuteWorkItemCallback, null, null); }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority)
        { return Add(callback, state, postExecuteWorkItemCallback, null, workItemPriority); }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, CallToPostExecute callToPostExecute)
        { return Add(callback, state, postExecuteWorkItemCallback, callToPostExecute, null); }
        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, CallToPostExecute callToPostExecute, WorkItemPriority workItemPriority)
        { return Add(callback, state, postExecuteWorkItemCallback, callToPostExecute, workItemPriority); }

        public IWorkItemResult QueueWorkItem(Action action) { return Add(s => { action(); return null; }, Args()); }
        public IWorkItemResult QueueWorkItem<T>(System.Action<T> action, T arg) { return Add(s => { action(arg); return null; }, Args(arg)); }
        public IWorkItemResult QueueWorkItem<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2) { return Add(s => { action(arg1, arg2); return null; }, Args(arg1, arg2)); }
        public IWorkItemResult QueueWorkItem<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) { return Add(s => { action(arg1, arg2, arg3); return null; }, Args(arg1, arg2, arg3)); }
        public IWorkItemResult QueueWorkItem<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4) { return Add(s => { action(arg1, arg2, arg3, arg4); return null; }, Args(arg1, arg2, arg3, arg4)); }
        public IWorkItemResult QueueWorkItem<TResult>(Func<TResult> func) { return Add(s => func(), Args()); }
        public IWorkItemResult QueueWorkItem<T, TResult>(Func<T, TResult> func, T arg) { return Add(s => func(arg), Args(arg)); }
        public IWorkItemResult QueueWorkItem<T1, T2, TResult>(Func<T1, T2, TResult> func, T1 arg1, T2 arg2) { return Add(s => func(arg1, arg2), Args(arg1, arg2)); }
        public IWorkItemResult QueueWorkItem<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2, T3 arg3) { return Add(s => func(arg1, arg2, arg3), Args(arg1, arg2, arg3)); }
        public IWorkItemResult QueueWorkItem<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4) { return Add(s => func(arg1, arg2, arg3, arg4), Args(arg1, arg2, arg3, arg4)); }

        object[] Args(params object[] args) { return Info.FillStateWithArgs ? args : null; }

        IWorkItemResult Add(WorkItemCallback cb, object state) { return Add(cb, state, null, null, null); }

        IWorkItemResult Add(WorkItemCallback cb, object state, PostExecuteWorkItemCallback post, CallToPostExecute? when, WorkItemPriority? priority)
        {
            if (cb == null) throw new ArgumentNullException("callback");
            var wi = new WorkItem(this, cb, state, post ?? Info.PostExecuteWorkItemCallback,
                when ?? Info.CallToPostExecute, priority ?? WorkItemPriority.Normal);
            lock (Sync)
            {
                int i = queue.FindIndex(q => q.Priority < wi.Priority); // higher priority first, FIFO within one
                queue.Insert(i < 0 ? queue.Count : i, wi);
                Wake();
            }
            return wi;
        }

        // Called under Sync: start worker threads for items no idle worker will take.
        void Wake()
        {
            if (!started) return;
            while (queue.Count > idle && workers < Math.Max(1, Info.MaxWorkerThreads))
            {
                workers++;
                new Thread(Work) { IsBackground = true, Name = "SmartThreadPool worker" }.Start();
            }
            Monitor.PulseAll(Sync);
        }

        // A worker takes items until none arrives within IdleTimeout ms, then ends.
        void Work()
        {
            while (true)
            {
                WorkItem wi = null;
                try
                {
                    lock (Sync)
                    {
                        while (queue.Count == 0)
                        {
                            bool woken;
                            idle++;
                            try { woken = Monitor.Wait(Sync, Math.Max(1, Info.IdleTimeout)); }
                            finally { idle--; }
                            if (!woken && queue.Count == 0) { workers--; return; }
                        }
                        wi = queue[0];
                        queue.RemoveAt(0);
                        Running.Add(wi);
                    }
                    wi.Execute();
                }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
                catch (Exception) { }
                if (wi != null) lock (Sync) Running.Remove(wi);
            }
        }
    }
}

namespace Amib.Threading.Internal
{
    internal enum ItemState { Queued, Running, Done, Canceled }

    internal class WorkItem : IWorkItemResult
    {
        readonly object gate = new object();
        readonly SmartThreadPool pool;
        readonly WorkItemCallback callback;
        readonly object state;
        readonly PostExecuteWorkItemCallback post;
        readonly CallToPostExecute when;
        internal readonly WorkItemPriority Priority;
        ItemState status = ItemState.Queued;
        Thread thread;
        object result;
        Exception error;

        internal WorkItem(SmartThreadPool pool, WorkItemCallback callback, object state,
            PostExecuteWorkItemCallback post, CallToPostExecute when, WorkItemPriority priority)
        {
            this.pool = pool; this.callback = callback; this.state = state;
            this.post = post; this.when = when; Priority = priority;
        }

        public object Result { get { Exception e; return GetResult(out e); } }

        public object GetResult(out Exception e)
        {
            lock (gate)
            {
                while (status == ItemState.Queued || status == ItemState.Running) Monitor.Wait(gate);
                e = error;
                return result;
            }
        }

        public bool Cancel()
        {
            pool.RemoveQueued(this);
            if (TryCancelQueued())
            {
                pool.FinishLater(new List<WorkItem> { this });
                return true;
            }
            lock (gate) return status == ItemState.Canceled;
        }

        internal bool TryCancelQueued()
        {
            lock (gate)
            {
                if (status != ItemState.Queued) return false;
                SetStatus(ItemState.Canceled);
                return true;
            }
        }

        void SetStatus(ItemState s) { status = s; Monitor.PulseAll(gate); }

        internal void Abort()
        {
            lock (gate)
                if (status == ItemState.Running && thread != null) thread.Abort();
        }

        // Runs on a worker thread: the callback, then the post-execute callback.
        internal void Execute()
        {
            lock (gate)
            {
                if (status != ItemState.Queued) return;
                status = ItemState.Running;
                thread = Thread.CurrentThread;
            }
            try
            {
                object r = null; Exception ex = null;
                try { r = callback(state); }
                catch (ThreadAbortException) { throw; }
                catch (Exception e) { ex = e; }
                lock (gate) { result = r; error = ex; thread = null; SetStatus(ItemState.Done); }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
                lock (gate) { thread = null; if (status == ItemState.Running) SetStatus(ItemState.Canceled); }
            }
            Finish();
        }

        // Post-execute as CallToPostExecute says (one at a time per pool), then dispose the state.
        internal void Finish()
        {
            bool cancelled;
            lock (gate) cancelled = status == ItemState.Canceled;
            var need = cancelled ? CallToPostExecute.WhenWorkItemCanceled : CallToPostExecute.WhenWorkItemNotCanceled;
            if (post != null && (when & need) != 0)
            {
                try { lock (pool.PostLock) post(this); }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
                catch (Exception) { }
            }
            var d = state as IDisposable;
            if (pool.Info.DisposeOfStateObjects && d != null)
            {
                try { d.Dispose(); } catch (Exception) { }
            }
        }
    }
}
