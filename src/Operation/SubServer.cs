using DriverObject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Operation
{
    /// <summary> 驱动基类: the poll cycle that a protocol driver runs on </summary>
    public abstract class SubServer
    {
        #region 字段

        /// <summary> true = read phase, false = write phase; the cycle starts reading </summary>
        protected bool isReadOrWrite = true;

        /// <summary> 锁定对象 of ReadRun and WriteRun </summary>
        protected Object lockOperation = new object();

        /// <summary> Pauses between two steps, then runs OperationAddress </summary>
        protected BackgroundWorker bWork;

        /// <summary> Runs OperationAddressTimeout when no reply came in time </summary>
        protected System.Timers.Timer OperationTimerTimeout;

        #endregion

        #region 方法

        protected abstract void InitLoadItems();

        protected abstract void OperationAddress();

        protected abstract void Operation_Complete(object sender, Operation.NetWork.NetCallback netCallback, byte[] data);

        protected abstract void OperationAddressTimeout();

        protected abstract void CancelTimeout();

        public abstract void ReadRun(List<SubItem> ItemValues);

        public abstract void WriteRun(List<SubItem> ItemValues);

        /// <summary> 加载定时器: sets the poll cycle going </summary>
        protected void LoadTimer()
        {
            OperationTimerTimeout = new System.Timers.Timer(3000);
            OperationTimerTimeout.AutoReset = false;
            OperationTimerTimeout.Elapsed += (sender, e) => OperationAddressTimeout();

            bWork = new BackgroundWorker();
            bWork.DoWork += (sender, e) => Thread.Sleep(100);
            // OperationAddress runs once the worker is no longer busy, so that it can start the
            // worker again itself when a phase has nothing to send.
            bWork.RunWorkerCompleted += (sender, e) => OperationAddress();
            bWork.RunWorkerAsync();
        }

        #endregion
    }
}
