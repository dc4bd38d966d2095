/*
 * Queues background jobs on a SmartThreadPool while counting how many were queued and how many
 * have finished, and reports each finish to caller-supplied callbacks. Every QueueWorkItem
 * overload hands the job to the pool and raises allCount. The pool is set up so that
 * workItemCallback runs after every item, cancelled or not; it raises finishedCount and calls
 * oneFinish or cancleWork. When the two counts meet, the batch is taken off both and allFinish
 * fires, so a new batch is counted from scratch. Queued jobs wait until Start is called, unless
 * the pool was made with StartSuspended false, and StopByWait and StopNoWait cancel the pool
 * only while a batch is still open.
 */
using System;
using Amib.Threading;
using Amib.Threading.Internal;

namespace MelneVik
{
    #region enum的定义
    /// <summary>
    /// Plain enum, so the values run 0 for read through 6 for save in declaration order.
    /// </summary>
    public enum Status_type
    {
        read,
        search,
        updateChapter,
        updateBook,
        del,
        clean,
        save
    };

    /// <summary>
    /// none is 0, so an unassigned Enum_Direction field reads as none.
    /// </summary>
    public enum Enum_Direction
    {
        none,      //未定义
        prev,      //朝上
        next       //朝下
    }
    #endregion

    #region 控制线程池

    /// <summary>
    /// Shared signature of the three completion callbacks; the argument is the Result of the work
    /// item that has just finished.
    /// </summary>
    public delegate void Callback(object Item);

    /// <summary>
    /// 控制线程池，让一个一个线程一步一步完成
    /// </summary>
    public class ThreadHelp
    {
        //线程池对象
        private SmartThreadPool stp { get; set; }

        /// <summary>
        /// Number of items queued in the current batch; workItemCallback takes the batch off it
        /// when finishedCount catches up with it.
        /// </summary>
        private int m_all = 0;
        /// <summary>
        /// 总共的工作数
        /// </summary>
        public int allCount
        {
            get { return this.m_all; }
            set { System.Threading.Interlocked.Exchange(ref m_all, value); }
        }

        /// <summary>
        /// Number of items in the current batch whose post-execute callback has run, cancelled
        /// items included.
        /// </summary>
        private int m_finish = 0;
        /// <summary>
        /// Makes the check that ends a batch and the taking off of its counts one step.
        /// </summary>
        private readonly object countLock = new object();
        /// <summary>
        /// 完成了的工作数
        /// </summary>
        public int finishedCount
        {
            get { return this.m_finish; }
            set { System.Threading.Interlocked.Exchange(ref m_finish, value); }
        }


        //单个线程结束后的回调方法
        private Callback oneFinish { get; set; }
        //全部线程结束后的回调方法
        private Callback allFinish { get; set; }
        //线程取消后的回调方法
        private Callback cancleWork { get; set; }

        #region QueueWorkItem函数的多层封装


        #region 封装结果为 WorkItemCallback
        /// <summary>
        /// Every overload below follows the same pattern: add one to allCount so the batch waits
        /// for one more completion, then pass the arguments unchanged to the pool. Counting first
        /// keeps an item that finishes at once on a started pool from ending the batch early.
        /// </summary>
        public void QueueWorkItem(WorkItemCallback callback)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback);
        }

        public void QueueWorkItem(WorkItemCallback callback, WorkItemPriority workItemPriority)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, workItemPriority);
        }

        public void QueueWorkItem(WorkItemInfo workItemInfo, WorkItemCallback callback)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(workItemInfo, callback);
        }

        public void QueueWorkItem(WorkItemCallback callback, Object state)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, state);
        }

        public void QueueWorkItem(WorkItemCallback callback, Object state, WorkItemPriority workItemPriority)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, state, workItemPriority);
        }

        public void QueueWorkItem(WorkItemInfo workItemInfo, WorkItemCallback callback, Object state)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(workItemInfo, callback, state);
        }

        public void QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, state, postExecuteWorkItemCallback);
        }

        public void QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, WorkItemPriority workItemPriority)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, state, postExecuteWorkItemCallback, workItemPriority);
        }

        public void QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, CallToPostExecute callToPostExecute)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, state, postExecuteWorkItemCallback, callToPostExecute);
        }

        public void QueueWorkItem(WorkItemCallback callback, object state, PostExecuteWorkItemCallback postExecuteWorkItemCallback, CallToPostExecute callToPostExecute, WorkItemPriority workItemPriority)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(callback, state, postExecuteWorkItemCallback, callToPostExecute, workItemPriority);
        }
        #endregion

        #region 封装结果为 ActionWorkItemCallback
        /// <summary>
        /// Action overloads; because Init_STP sets FillStateWithArgs, the pool keeps the passed
        /// arguments as the item's state.
        /// </summary>
        public void QueueWorkItem(Amib.Threading.Action action)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(action);
        }

        public void QueueWorkItem<T>(System.Action<T> action, T arg)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(action, arg);
        }


        public void QueueWorkItem<T1, T2>(Amib.Threading.Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(action, arg1, arg2);
        }


        public void QueueWorkItem<T1, T2, T3>(Amib.Threading.Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(action, arg1, arg2, arg3);
        }


        public void QueueWorkItem<T1, T2, T3, T4>(Amib.Threading.Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(action, arg1, arg2, arg3, arg4);
        }
        #endregion

        #region 封装结果为 FuncWorkItemCallback
        /// <summary>
        /// Func overloads; the value func returns is what workItemCallback later reads as
        /// wir.Result and hands to the callbacks.
        /// </summary>
        public void QueueWorkItem<TResult>(Amib.Threading.Func<TResult> func)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(func);
        }

        public void QueueWorkItem<T, TResult>(Amib.Threading.Func<T, TResult> func, T arg)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(func, arg);
        }

        public void QueueWorkItem<T1, T2, TResult>(Amib.Threading.Func<T1, T2, TResult> func, T1 arg1, T2 arg2)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(func, arg1, arg2);
        }

        public void QueueWorkItem<T1, T2, T3, TResult>(Amib.Threading.Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2, T3 arg3)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(func, arg1, arg2, arg3);
        }

        public void QueueWorkItem<T1, T2, T3, T4, TResult>(Amib.Threading.Func<T1, T2, T3, T4, TResult> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            System.Threading.Interlocked.Increment(ref this.m_all);
            this.stp.QueueWorkItem(func, arg1, arg2, arg3, arg4);
        }
        #endregion

        #endregion

        /// <summary>
        /// 构造函数，线程池先挂起
        /// </summary>
        /// <param name="one">单个线程结束后的回调方法</param>
        /// <param name="all">全部线程结束后的回调方法</param>
        /// <param name="cancle">线程取消后的回调方法</param>
        /// <param name="MaxWorkerThreads">线程池中最大的线程数量</param>
        public ThreadHelp(Callback one, Callback all, Callback cancle, int MaxWorkerThreads)
        {
            // Passes true for StartSuspended, so jobs queued after construction wait for Start.
            this.stp = this.Init_STP(MaxWorkerThreads, true);
            this.oneFinish = one;
            this.allFinish = all;
            this.cancleWork = cancle;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="one">单个线程结束后的回调方法</param>
        /// <param name="all">全部线程结束后的回调方法</param>
        /// <param name="cancle">线程取消后的回调方法</param>
        /// <param name="MaxWorkerThreads">线程池中最大的线程数量</param>
        /// <param name="StartSuspended">是否先不要启动线程</param>
        public ThreadHelp(Callback one, Callback all, Callback cancle, int MaxWorkerThreads, Boolean StartSuspended)
        {
            // Same setup as the four-argument constructor, with StartSuspended forwarded to
            // Init_STP.
            this.stp = this.Init_STP(MaxWorkerThreads, StartSuspended);
            this.oneFinish = one;
            this.allFinish = all;
            this.cancleWork = cancle;
        }

        /// <summary>
        /// 启动扔进线程池的单元任务，开始执行
        /// </summary>
        public void Start()
        {
            // Releases the queued items to the worker threads; once started, items queued later
            // run without another call.
            this.stp.Start();
        }

        /// <summary>
        /// 停止线程池
        /// </summary>
        public void StopByWait()
        {
            // After a completed batch both counters are zero, so nothing happens; otherwise
            // Cancel() cancels the pool's items without aborting ones already running.
            if (this.finishedCount < this.allCount)
                this.stp.Cancel();
        }

        /// <summary>
        /// 停止线程池
        /// </summary>
        public void StopNoWait()
        {
            // Cancel(true) also aborts work items that are already executing, not only those still
            // waiting.
            if (this.finishedCount < this.allCount)
                this.stp.Cancel(true);
        }

        /// <summary>
        /// 判断线程池是否已经执行完毕
        /// </summary>
        public Boolean IsFinished()
        {
            // With nothing queued both counts are 0, so an idle helper reports finished.
            return this.finishedCount >= this.allCount;
        }

        /// <summary>
        /// 每个工作线程结束后的回调方法
        /// </summary>
        /// <param name="wir">回调线程需要的反馈参数</param>
        private void workItemCallback(IWorkItemResult wir)
        {
            // Runs on a pool thread after each item, cancelled or not, because Init_STP sets
            // CallToPostExecute for both cases; the finish is counted before any callback runs.
            System.Threading.Interlocked.Increment(ref this.m_finish);

            try
            {
                Exception e = null;
                wir.GetResult(out e);
                // An exception thrown by the job is rethrown here, so for that item neither
                // per-item callback runs; the batch check below still does.
                if (e != null) throw e;
                // The per-item callback is chosen by what wir.Cancel() returns: false leads to
                // oneFinish and true to cancleWork, and each is skipped when null.
                if (!wir.Cancel())
                {
                    if (this.oneFinish != null)
                        this.oneFinish(wir.Result);
                }
                else
                {
                    if (this.cancleWork != null)
                        this.cancleWork(wir.Result);
                }
            }
            finally
            {
                #region 线程记数型
                // Example: three queued items give allCount 3; the third completion brings
                // finishedCount to 3, the batch of 3 is taken off both counters, then allFinish
                // receives that third item's Result. Taking it off before the call lets allFinish
                // queue a new batch that is counted from zero. The check and the take-off are one
                // step, so two items finishing together end the batch once.
                int batch;
                lock (this.countLock)
                {
                    batch = this.allCount;
                    if (batch > 0 && batch == this.finishedCount)
                    {
                        System.Threading.Interlocked.Add(ref this.m_finish, -batch);
                        System.Threading.Interlocked.Add(ref this.m_all, -batch);
                    }
                    else
                    {
                        batch = 0;
                    }
                }
                if (batch > 0 && this.allFinish != null)
                    this.allFinish(wir.Result);
                #endregion
            }
        }

        /// <summary>
        /// 初始化线程池
        /// </summary>
        /// <param name="MaxWorkerThreads">线程池中最大的线程数量</param>
        private SmartThreadPool Init_STP(int MaxWorkerThreads, Boolean StartSuspended)
        {
            STPStartInfo STP = new STPStartInfo();
            STP.AsReadOnly();
            // Both flags together make workItemCallback run for every item, and the finish
            // counting depends on that.
            STP.CallToPostExecute = CallToPostExecute.WhenWorkItemCanceled | CallToPostExecute.WhenWorkItemNotCanceled;
            // State objects that implement IDisposable are disposed once their work item has
            // finished.
            STP.DisposeOfStateObjects = true;
            STP.IdleTimeout = 10;            //线程执行完毕后，间隔多少毫秒再释放
            // MaxWorkerThreads caps how many items run at once, while MinWorkerThreads below keeps
            // at least one thread alive.
            STP.MaxWorkerThreads = MaxWorkerThreads;
            STP.FillStateWithArgs = true;
            STP.MinWorkerThreads = 1;       //线程池中最少的线程数量
            STP.PostExecuteWorkItemCallback = new PostExecuteWorkItemCallback(this.workItemCallback);  //线程执行完毕后，做什么
            STP.StartSuspended = StartSuspended;       //线程要扔进线程池时挂起
            return new SmartThreadPool(STP);
        }
    }
    #endregion

}
