using System;
using System.Data;
using System.Threading;
using ReflectionStudio.Core.Database;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        Progressing
    }

    /// <summary>
    /// Runs the jobs that the screens hand over and reports their progress to the host.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        /// <summary>
        /// Raised with each status text, for the host's status line.
        /// </summary>
        public event EventHandler<string> OnStatus;

        private int FinishedJobs = 0;
        private int TotalJobs = 0;

        /// <summary>
        /// A data object and one of its rows: BuildABPOS(row) is posted to the caller's
        /// SynchronizationContext (the screen's UI thread, where the bound row may be written), or
        /// to the thread pool where there is none. Rows of one table run one at a time.
        /// </summary>
        public void RaiseUIMessage(object sender, object data)
        {
            BaseFunction function = sender as BaseFunction;
            DataRow row = data as DataRow;
            if (function == null || row == null)
                return;
            lock (this)
            {
                // A job that comes after all earlier ones finished starts a new count.
                if (FinishedJobs >= TotalJobs)
                    FinishedJobs = TotalJobs = 0;
                TotalJobs++;
            }
            SendOrPostCallback job = state =>
            {
                lock (row.Table)
                    function.BuildABPOS(row);
            };
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(job, null);
            else
                ThreadPool.QueueUserWorkItem(state => job(state));
        }

        /// <summary>
        /// Fills the &lt;-FinishedJobs-&gt; and &lt;-TotalJobs-&gt; tokens of the text, a Progressing
        /// status being one finished job, traces it and raises OnStatus.
        /// </summary>
        public void RaiseStatus(string text, StatusEventType type)
        {
            lock (this)
            {
                if (type == StatusEventType.Progressing)
                    FinishedJobs++;
                text = text.Replace("<-FinishedJobs->", FinishedJobs.ToString()).Replace("<-TotalJobs->", TotalJobs.ToString());
            }
            Tracer.Verbose(type.ToString(), text);
            EventHandler<string> handler = OnStatus;
            if (handler != null)
                handler(this, text);
        }
    }
}
