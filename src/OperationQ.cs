using Operation;
using DriverObject;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;


namespace TeldaRel
{
    public class OperationQ : SubServer
    {
        #region 字段

        /// <summary>
        /// Unordered, so every query here sorts by AddressType and AddressNumber. OperationFlag 0
        /// means pending in the current phase and 1 means done.
        /// </summary>
        ConcurrentBag<SubItem> ServerItems;

        Device<Group<Item>> ServerItem;

        /// <summary> 客户端连接组件 </summary>
        Operation.NetWork.NetTCPClient netTcpClientOperation;

        /// <summary> 协议委托事件 </summary>
        private Action<bool, List<SubItem>> OperationCompleteTEvent;

        /// <summary> 连接服务器参数 </summary>
        Operation.NetWork.NetServer netServer;

        /// <summary> 操作使用的起始项 </summary>
        SubItem StartItem = null;

        /// <summary> 锁定对象 </summary>
        private Object lockAOperation = new object();

        #endregion

        #region 属性

        /// <summary> 通道号或唯一标识 </summary>
        private string _ID;
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary> 设备名 </summary>
        private string _DeviceName;
        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        #endregion

        #region 事件

        /// <summary> 读函数完成后返回项事件，需返回委托事件 </summary>
        public event Action<bool, List<SubItem>> OperationComplete
        {
            add { OperationCompleteTEvent += value; }
            remove { OperationCompleteTEvent -= value; }
        }

        #endregion

        #region 方法
        #region 构造函数
        public OperationQ(Device<Group<Item>> ServerItem)
        {
            try
            {
                ID = Guid.NewGuid().ToString();
                this.ServerItem = ServerItem;

                netTcpClientOperation = new Operation.NetWork.NetTCPClient();
                // The reply handler is wired before InitLoadItems and LoadTimer run. Exceptions
                // here are logged, not thrown.
                netTcpClientOperation.NetComplete += new Operation.NetWork.NetTCPClient.NetRespondHandler(Operation_Complete);

                InitLoadItems();
                LoadTimer();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
            }
        }
        #endregion

        /// <summary> 初始化加载项集合 </summary>
        protected override void InitLoadItems()
        {
            // Builds ServerItems from the device configuration: one SubItem per configured item,
            // plus a second SubItem at the next address for each two-word item (ItemByte 2).
            // Addresses are normalized to the type plus five decimal digits. Nothing is loaded
            // when ServerItem is null.
            try
            {
                if(ServerItem != null)
                {
                    ArrayList array = new ArrayList(); array.Add(string.Format("加载Mitsubishi_Q-{0},{1}-{2}", ID, ServerItem.ListItems.Count, ServerItem.Name));
                    Log.GetIns().WriteReadmeLog(array, Log.LogType.INSTANT);
                    ServerItems = new ConcurrentBag<SubItem>();
                    DeviceName = ServerItem.Name;
                    // Writes the generated ID back onto the device configuration.
                    ServerItem.ID = ID;

                    netServer = new Operation.NetWork.NetServer();
                    netServer.LocalIP = ServerItem.LocalIP;
                    netServer.LocalPort = ServerItem.LocalPort;
                    netServer.RemoteIP = ServerItem.RemoteIP;
                    netServer.RemotePort = ServerItem.RemotePort;
                   
                    int tmp;
                    SubItem tmpIten;
                    foreach (Group<Item> group in ServerItem.ListItems)
                    {
                        if (group.ListItems != null)
                        {
                            tmp = 0;
                            foreach (Item item in group.ListItems)
                            {
                                // PathSort restarts for every item: 0 for the item itself, 1 for
                                // its companion word.
                                tmp = 0; //为下面生成PathSort使用

                                SubItem sItem = new SubItem();
                                // A first letter of T, C or Z means a two-letter type such as TN,
                                // CS or ZR; otherwise the type is one letter. ZR, X, Y, B and W
                                // numbers are hex, and all others are decimal. Examples: "X1F" →
                                // X, 31, "X00031"; "D100" → D, 100, "D00100"; "ZR10" → ZR, 16,
                                // "ZR00016".
                                string firstLetter = (item.Address != null && item.Address.Length > 1) ? item.Address.Substring(0, 1) : "";
                                if (firstLetter == "T" || firstLetter == "C" || firstLetter == "Z")
                                {
                                    sItem.AddressType = item.Address != null && item.Address.Length > 2 ? item.Address.Substring(0, 2) : "";
                                    if (sItem.AddressType == "ZR")
                                    {
                                        string hexNumber = item.Address != null && item.Address.Length > 2 ? item.Address.Substring(2, item.Address.Length - 2) : "0";
                                        try
                                        {
                                            sItem.AddressNumber = Convert.ToInt32(hexNumber, 16);
                                            sItem.Address = sItem.AddressType + sItem.AddressNumber.ToString("00000");
                                        }
                                        catch
                                        {
                                            // If a hex number fails to parse, the loop over this
                                            // group ends: that item and every item after it in the
                                            // group are not loaded.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // If a decimal number fails to parse, it throws to the
                                        // outer catch, and loading stops for the whole device.
                                        sItem.AddressNumber = (item.Address != null && item.Address.Length > 2) ? int.Parse(item.Address.Substring(2, item.Address.Length - 2)) : 0;
                                        sItem.Address = sItem.AddressType + sItem.AddressNumber.ToString("00000");
                                    }
                                }
                                else
                                {
                                    sItem.AddressType = firstLetter;
                                    if (firstLetter == "X" || firstLetter == "Y" || firstLetter == "B" || firstLetter == "W")
                                    {
                                        string hexNumber = item.Address != null && item.Address.Length > 1 ? item.Address.Substring(1, item.Address.Length - 1) : "0";
                                        try
                                        {
                                            sItem.AddressNumber = Convert.ToInt32(hexNumber, 16);
                                            sItem.Address = firstLetter + sItem.AddressNumber.ToString("00000");
                                        }
                                        catch
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        sItem.AddressNumber = (item.Address != null && item.Address.Length > 1) ? int.Parse(item.Address.Substring(1, item.Address.Length - 1)) : 0;
                                        sItem.Address = sItem.AddressType + sItem.AddressNumber.ToString("00000");
                                    }
                                }

                                sItem.PathSort = tmp++;
                                if (item.ItemByte == 2)
                                {
                                    sItem.ItemByte = 2;

                                    // The companion word shares the Path and settings, sits at
                                    // AddressNumber + 1, and has PathSort 1.
                                    tmpIten = new SubItem();
                                    tmpIten.AddressType = sItem.AddressType;
                                    tmpIten.AddressNumber = sItem.AddressNumber + 1;
                                    tmpIten.Address = tmpIten.AddressType + tmpIten.AddressNumber.ToString("00000");
                                    tmpIten.ItemByte = 2;

                                    tmpIten.ItemType = item.ItemType;
                                    tmpIten.DataType = item.DataType;
                                    tmpIten.PathSort = tmp++;
                                    tmpIten.ClientHandle = item.ClientHandle;
                                    tmpIten.DecimalDigit = item.DecimalDigit;
                                    tmpIten.Description = item.Description;
                                    tmpIten.Name = item.Name;
                                    tmpIten.OperationFlag = item.OperationFlag;
                                    tmpIten.OperationLength = item.OperationLength;
                                    tmpIten.Path = item.Path;
                                    tmpIten.ReadFlag = true;
                                    tmpIten.ReadValue = item.ReadValue;
                                    tmpIten.ServerHandle = item.ServerHandle;
                                    tmpIten.SystemFlag = item.SystemFlag;
                                    tmpIten.Value = item.Value;
                                    tmpIten.WriteFlag = item.WriteFlag;
                                    tmpIten.DefaultReadFlag = item.DefaultReadFlag;
                                    tmpIten.WriteValue = item.WriteValue;

                                    ServerItems.Add(tmpIten);
                                }
                                else if (item.ItemByte == 1)
                                {
                                    sItem.DataType = item.DataType;
                                    sItem.ItemByte = 1;
                                }
                                else if (item.ItemByte == 0)
                                {
                                    sItem.DataType = item.DataType;
                                    sItem.ItemByte = 0;
                                }
                                else
                                {
                                    sItem.DataType = item.DataType;
                                    sItem.ItemByte = item.ItemByte;
                                }
                                                               
                                sItem.DataType = item.DataType;
                                sItem.ItemType = item.ItemType;
                                sItem.ClientHandle = item.ClientHandle;
                                sItem.DecimalDigit = item.DecimalDigit;
                                sItem.Description = item.Description;
                                sItem.Name = item.Name;
                                sItem.OperationFlag = item.OperationFlag;
                                sItem.OperationLength = item.OperationLength;
                                sItem.Path = item.Path;
                                // ReadFlag starts true, so every item is read in the first read
                                // phase whatever DefaultReadFlag says.
                                sItem.ReadFlag = true;
                                sItem.ReadValue = item.ReadValue;
                                sItem.ServerHandle = item.ServerHandle;
                                sItem.SystemFlag = item.SystemFlag;
                                sItem.Value = item.Value;
                                sItem.WriteFlag = item.WriteFlag;
                                sItem.DefaultReadFlag = item.DefaultReadFlag;
                                sItem.WriteValue = item.WriteValue;
                                ServerItems.Add(sItem);
                            }
                        }
                    }

                    foreach (SubItem loadedItem in ServerItems)
                    {
                        ArrayList array1 = new ArrayList();
                        array1.Add(string.Format("Path:{0},Name:{1},Address:{2},PathSort:{3},ItemType:{4},ItemByte:{5},AddressType:{6},AddressNumber:{7},DataType:{8},SystemFlag:{9},Description:{10},DefaultReadFlag:{11}", loadedItem.Path, loadedItem.Name, loadedItem.Address, loadedItem.PathSort, loadedItem.ItemType, loadedItem.ItemByte, loadedItem.AddressType, loadedItem.AddressNumber, loadedItem.DataType, loadedItem.SystemFlag, loadedItem.Description, loadedItem.DefaultReadFlag));
                        Log.GetIns().WriteReadmeLog(array1, Log.LogType.TEST, "Items", ServerItem.Name);
                    }
                    ArrayList array2 = new ArrayList();
                    array2.Add(string.Format("ServerItems Length:{0}", ServerItems.Count));
                    Log.GetIns().WriteReadmeLog(array2, Log.LogType.TEST, "Items", ServerItem.Name);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST, "", ServerItem.Name);
            }
        }

        /// <summary> 执行读或写操作 </summary>
        protected override void OperationAddress()
        {
            // One step of the poll cycle, run under lockAOperation. In the read phase
            // (isReadOrWrite true) it sends one batch starting at the lowest pending readable
            // item. In the write phase it sends one batch of pending writes of a single address
            // type. An item is pending while OperationFlag is 0, and Operation_Complete sets it to
            // 1 for each item a reply covers. When nothing is pending, every flag goes back to 0.
            try
            {
                lock (lockAOperation)
                {
                    if (ServerItems != null)
                    {
                        if (isReadOrWrite)
                        {
                            //1读
                            StartItem = ServerItems
                                        .Where(rItem => rItem.OperationFlag == 0 
                                                   && !rItem.SystemFlag 
                                                   && (rItem.DefaultReadFlag || rItem.ReadFlag)).OrderBy(rItem => rItem.AddressType).ThenBy(rItem=> rItem.AddressNumber)
                                        .FirstOrDefault();
                            // Every selection orders by AddressType and then AddressNumber. This
                            // keeps batches of one type together and starts each batch at the
                            // lowest pending address. ServerItems is a ConcurrentBag and has no
                            // order of its own.
                            if (StartItem != null)
                            {
                                // ItemType 0 is a bit batch and 1 a word batch. For any other type
                                // nothing is sent, but the finally still starts the timeout timer.
                                if (StartItem.ItemType == 0)
                                {
                                    byte[] Data = BuildReadBit(netServer, StartItem, out int Length);
                                    netTcpClientOperation.Send(netServer, new Operation.NetWork.NetCallback() { StartItem = StartItem, Length = Length, OperationType = true}, Data);
                                }
                                else if (StartItem.ItemType == 1)
                                {
                                    byte[] Data = BuildReadByte(netServer, StartItem, out int Length);
                                    netTcpClientOperation.Send(netServer, new Operation.NetWork.NetCallback() { StartItem = StartItem, Length = Length, OperationType = true}, Data);
                                }
                            }
                            else
                            {
                                // Nothing is left to read, so the read phase ends here as it does
                                // in Operation_Complete after the last read reply: items without
                                // WriteFlag are marked done and the cycle goes to the write phase.
                                foreach (var item in ServerItems)
                                {
                                    SubItem sItem = item;
                                    sItem.OperationFlag = sItem.WriteFlag ? 0 : 1;
                                    sItem.OperationLength = 0;
                                }
                                isReadOrWrite = !isReadOrWrite;

                                if (!bWork.IsBusy)
                                {
                                    bWork.RunWorkerAsync();
                                }
                            }
                        }
                        else
                        {
                            //2写
                            StartItem = ServerItems.Where(si => si.OperationFlag == 0 && !si.SystemFlag && si.WriteFlag).OrderBy(si => si.AddressType).ThenBy(si => si.AddressNumber).FirstOrDefault();
                            Operation.NetWork.NetCallback netCallBack = new Operation.NetWork.NetCallback();
                            netCallBack.ItemValues = new List<SubItem>();
                            // StartItem is the lowest pending write. Items without WriteFlag were
                            // set to OperationFlag 1 at the end of the read phase, so only writes
                            // queued by then take part.
                            if (StartItem != null)
                            {
                                if (StartItem.ItemType == 0)
                                {
                                    // Bit writes go as one random write: up to 94 pending points
                                    // of the same AddressType, in address order, with gaps
                                    // allowed. Points past 94 stay pending for the next batch.
                                    foreach (SubItem item in ServerItems.Where(iv=> iv.OperationFlag == 0 && !iv.SystemFlag && iv.WriteFlag && iv.AddressType == StartItem.AddressType).OrderBy(s=> s.AddressNumber))
                                    {
                                        if (netCallBack.ItemValues.Count < 94)
                                        {
                                            SubItem aItem = new SubItem();
                                            aItem.Address = item.Address;
                                            aItem.AddressNumber = item.AddressNumber;
                                            aItem.AddressType = item.AddressType;

                                            bool outValue = false;
                                            // WriteValue is first tried as "True"/"False";
                                            // otherwise "1" gives 1 and anything else gives 0.
                                            // Example: 1 → "1" → 1; "true" → 1; "2" → 0.
                                            bool boolflag = bool.TryParse(item.WriteValue == null ? "0" : item.WriteValue.ToString(), out outValue);
                                            aItem.Value = boolflag ? (outValue ? 1 : 0) : (item.WriteValue.ToString() == "1" ? 1 : 0);
                                            
                                            netCallBack.ItemValues.Add(aItem);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    
                                    netCallBack.StartItem = StartItem;
                                    byte[] Data = BuildWriteRandomBit(netServer, netCallBack, out int Length);
                                    netCallBack.Length = Length;
                                    netCallBack.OperationType = false;
                                    netTcpClientOperation.Send(netServer, netCallBack, Data);
                                }
                                else if (StartItem.ItemType == 1)
                                {
                                    int AddressNumber = StartItem.AddressNumber;
                                    foreach (SubItem item in
                                        ServerItems.Where(iv => iv.OperationFlag == 0 && !iv.SystemFlag && iv.WriteFlag && iv.AddressType == StartItem.AddressType && iv.AddressNumber < (StartItem.AddressNumber + 64)).OrderBy(s => s.AddressNumber))
                                    {
                                        // Word writes go as one block write, so only an unbroken
                                        // run from StartItem is taken, below
                                        // StartItem.AddressNumber + 64. The first gap ends the
                                        // run. Example: with D100, D101 and D103 pending, D100 and
                                        // D101 go now and D103 goes in a later batch.
                                        if (item.AddressNumber == AddressNumber)
                                        {
                                            if (netCallBack.ItemValues.Count < 480)
                                            {
                                                SubItem aItem = new SubItem();
                                                aItem.Address = item.Address;
                                                aItem.AddressNumber = item.AddressNumber;
                                                aItem.AddressType = item.AddressType;
                                                // A null WriteValue is sent as the word "0000".
                                                aItem.Value = item.WriteValue == null ? "0000" : item.WriteValue;
                                                
                                                netCallBack.ItemValues.Add(aItem);

                                                AddressNumber++;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    netCallBack.StartItem = StartItem;
                                    byte[] Data = BuildWriteByte(netServer, netCallBack, out int Length);
                                    netCallBack.Length = Length;
                                    netCallBack.OperationType = false;
                                    netTcpClientOperation.Send(netServer, netCallBack, Data);
                                }
                            }
                            else
                            {
                                foreach (var item in ServerItems)
                                {
                                    SubItem sItem = item;
                                    sItem.OperationFlag = 0;
                                    sItem.OperationLength = 0;
                                }
                                // All writes are done, so the flags are cleared and the cycle goes
                                // back to reading.
                                isReadOrWrite = !isReadOrWrite;

                                if (!bWork.IsBusy)
                                {
                                    bWork.RunWorkerAsync();
                                }
                            }
                        }
                    }
                    else
                    {
                        ArrayList array = new ArrayList();
                        array.Add(string.Format("ServerItems Length:{0}", 0));
                        Log.GetIns().WriteReadmeLog(array, Log.LogType.TEST, "Items", ServerItem == null ? "" : ServerItem.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.INSTANT);
            }
            finally
            {
                // The timeout timer starts after every step, including steps that sent nothing.
                // Operation_Complete stops it when a reply arrives.
                OperationTimerTimeout.Start();
            }
        }

        /// <summary> 操作完成后处理 </summary> 
        /// <param name="sender">发送对象</param> 
        /// <param name="netCallback">协议回调信息</param> 
        /// <param name="data">读操作信息</param>
        protected override void Operation_Complete(object sender, Operation.NetWork.NetCallback netCallback, byte[] data)
        {
            try
            {
                // Any reply, even an error reply, first sets the system status items to 1.
                CancelTimeout();

                // Stops the timer that OperationAddress starts after each step.
                OperationTimerTimeout.Close();
                OperationTimerTimeout.Stop();

                List<SubItem> listItem = null;

                List<SubItem> lisstItems = null;
                lock (lockAOperation)
                {
                    if (netCallback != null)
                    {
                        if (netCallback.OperationType == true) //读视图报文
                        {
                            if (netCallback.StartItem.ItemType == 0)
                            {
                                listItem = ReturnReadBit(data, netCallback.StartItem, out int Errors);
                                if (listItem == null || listItem.Count == 0)
                                {
                                    // An empty or failed parse returns here with no item marked
                                    // done. The finally still restarts the worker.
                                    return;
                                }
                            }
                            else
                            {
                                listItem = ReturnReadByte(data, netCallback.StartItem, out int Errors);
                                if (listItem == null || listItem.Count == 0)
                                {
                                    return;
                                }
                            }

                            if (netCallback.StartItem != null && listItem != null)
                            {
                                lisstItems = new List<SubItem>();
                                // Matching is by AddressType and AddressNumber, among items that
                                // are still pending and share the batch's AddressType. Any such
                                // item inside the reply range is updated, even one with neither
                                // read flag set.
                                foreach (SubItem sItem in ServerItems.Where(rItem => rItem.OperationFlag == 0 && !rItem.SystemFlag && rItem.AddressType == netCallback.StartItem.AddressType).OrderBy(rItem => rItem.AddressType).ThenBy(rItem => rItem.AddressNumber))
                                {
                                    foreach (SubItem replyItem in listItem)
                                    {
                                        if(sItem.AddressType == replyItem.AddressType && sItem.AddressNumber == replyItem.AddressNumber)
                                        {
                                            sItem.Value = replyItem.Value;
                                            sItem.ReadValue = replyItem.Value;
                                            // Clearing ReadFlag means an item without
                                            // DefaultReadFlag is read once, and only again after
                                            // ReadRun sets the flag.
                                            sItem.ReadFlag = false;
                                            sItem.OperationFlag = 1;
                                            SubItem tmp = new SubItem();

                                            // Items that share a Path are the words of one value
                                            // (see InitLoadItems). A one-word Path is reported at
                                            // once. A multi-word Path is reported only when none
                                            // of its words is still flagged for reading and this
                                            // is its highest PathSort word, so the value goes out
                                            // whole and once.
                                            List<SubItem> pathItems = ServerItems.Where(pathItem => pathItem.Path == sItem.Path).ToList();
                                            if (pathItems != null)
                                            {
                                                if (pathItems.Count == 1)
                                                {
                                                    tmp.Path = sItem.Path; tmp.Name = sItem.Name;
                                                    tmp.Value = replyItem.Value; tmp.ReadValue = replyItem.Value;
                                                    lisstItems.Add(tmp);
                                                }
                                                else if (pathItems.Where(pathItem => pathItem.ReadFlag).Count() == 0)
                                                {
                                                    int PathSort = pathItems.Where(pathItem => pathItem.Path == sItem.Path).Max(pathItem => pathItem.PathSort);
                                                    if (sItem.PathSort == PathSort)
                                                    {
                                                        tmp.Path = sItem.Path; tmp.Name = sItem.Name;
                                                        // The words are joined with the highest PathSort
                                                        // first. Example: D100 (PathSort 0) = "5678" and
                                                        // D101 (PathSort 1) = "1234" give "12345678", the
                                                        // same order WriteRun uses to split an INT32.
                                                        tmp.Value = string.Join("", pathItems.OrderByDescending(pathItem => pathItem.PathSort).Select(pathItem => pathItem.Value ?? ""));
                                                        tmp.ReadValue = string.Join("", pathItems.OrderByDescending(pathItem => pathItem.PathSort).Select(pathItem => pathItem.ReadValue ?? ""));

                                                        // Keeps one Path from being added twice for the same
                                                        // reply.
                                                        if (lisstItems.Where(reported => reported.Path == sItem.Path).Count() == 0)
                                                        {
                                                            lisstItems.Add(tmp);
                                                        }
                                                    }
                                                }
                                            }
                                            // Each pending item matches at most one reply point.
                                            break;
                                        }
                                    }
                                }

                                // When no readable item is pending, the read phase ends. Items
                                // without WriteFlag are marked done and items with it stay
                                // pending, so the write phase sees only queued writes. The count
                                // after a write reply does not look at WriteFlag and relies on
                                // this marking.
                                int pendingCount = ServerItems.Where(rItem => rItem.OperationFlag == 0 && !rItem.SystemFlag && (rItem.DefaultReadFlag || rItem.ReadFlag)).Count();
                                if (pendingCount > 0)
                                {

                                }
                                else
                                {
                                    foreach (var item in ServerItems)
                                    {
                                        SubItem sItem = item;
                                        if (!sItem.WriteFlag)
                                        {
                                            sItem.OperationFlag = 1;
                                        }
                                        else
                                        {
                                           sItem.OperationFlag = 0;
                                        }
                                        sItem.OperationLength = 0;
                                    }
                                    isReadOrWrite = !isReadOrWrite;
                                }

                                // Handlers run while lockAOperation is held.
                                if (OperationCompleteTEvent != null)
                                {
                                    if (lisstItems.Count > 0)
                                    {
                                        OperationCompleteTEvent(true, lisstItems);
                                    }
                                }
                            }
                        }
                        else //写视图报文
                        {
                            if (netCallback.StartItem.ItemType == 0)
                            {
                                listItem = ReturnWriteRandomBit(data, netCallback, out int Errors);
                                if (listItem == null || listItem.Count == 0)
                                {

                                    return;
                                }
                            }
                            else
                            {
                                listItem = ReturnWriteByte(data, netCallback, out int Errors);
                                if (listItem == null || listItem.Count == 0)
                                {

                                    return;
                                }
                            }
                            if (netCallback.StartItem != null && listItem != null)
                            {
                                // lockOperation is taken inside lockAOperation, while ReadRun and
                                // WriteRun take only lockOperation. Any code that needs both must
                                // take them in this order.
                                lock (lockOperation)
                                {
                                    lisstItems = new List<SubItem>();
                                    foreach (SubItem sItem in ServerItems.Where(wItem => wItem.OperationFlag == 0 && !wItem.SystemFlag && wItem.AddressType == netCallback.StartItem.AddressType).OrderBy(wItem => wItem.AddressType).ThenBy(wItem => wItem.AddressNumber))
                                    {
                                        foreach (SubItem replyItem in listItem)
                                        {
                                            if (sItem.AddressType == replyItem.AddressType && sItem.AddressNumber == replyItem.AddressNumber)
                                            {
                                                // Clearing WriteFlag keeps the item out of later
                                                // write phases until WriteRun sets it again.
                                                sItem.WriteFlag = false;
                                                sItem.OperationFlag = 1;
                                                SubItem tmp = new SubItem();

                                                List<SubItem> pathItems = ServerItems.Where(pathItem => pathItem.Path == sItem.Path).ToList();
                                                if(pathItems != null)
                                                {
                                                    // A write confirmation carries only Path and Name. A
                                                    // multi-word Path is confirmed once, when none of
                                                    // its words still has WriteFlag set and this is its
                                                    // highest PathSort word.
                                                    if (pathItems.Count == 1)
                                                    {
                                                        tmp.Path = sItem.Path; tmp.Name = sItem.Name;
                                                        lisstItems.Add(tmp);
                                                    }
                                                    else if (pathItems.Where(pathItem => pathItem.WriteFlag).Count() == 0)
                                                    {
                                                        int PathSort = pathItems.Where(pathItem => pathItem.Path == sItem.Path).Max(pathItem => pathItem.PathSort);
                                                        if (sItem .PathSort == PathSort)
                                                        {
                                                            tmp.Path = sItem.Path; tmp.Name = sItem.Name;
                                                            if (lisstItems.Where(reported => reported.Path == sItem.Path).Count() == 0)
                                                            {
                                                                lisstItems.Add(tmp);
                                                            }
                                                        }
                                                    }
                                                    
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }

                                // Counts every pending non-system item. It reaches zero only
                                // because the end of the read phase marked items without WriteFlag
                                // as done.
                                int pendingCount = ServerItems.Where(wItem => wItem.OperationFlag == 0 && !wItem.SystemFlag).Count();
                                if (pendingCount > 0)
                                {

                                }
                                else
                                {
                                    foreach (var item in ServerItems)
                                    {
                                        SubItem sItem = item;
                                        sItem.OperationFlag = 0;
                                        sItem.OperationLength = 0;
                                    }
                                    // Every queued write is confirmed, so the flags are cleared
                                    // and the cycle goes back to reading.
                                    isReadOrWrite = !isReadOrWrite;
                                }

                                if (OperationCompleteTEvent != null)
                                {
                                    if (lisstItems.Count > 0)
                                    {
                                        OperationCompleteTEvent(false, lisstItems);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.GetIns().WriteErrorLog(new Exception() { Source = "Operation 返回 netCallBack 为空" }, Log.LogType.TEST);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.INSTANT);
            }
            finally
            {
                // Restarts the worker after every reply, including early returns and exceptions.
                if (!bWork.IsBusy)
                {
                    bWork.RunWorkerAsync();
                }
            }

        }

        /// <summary> 操作超时后处理 </summary>
        protected override void OperationAddressTimeout()
        {
            // Runs when no reply came in time. It clears every flag, sets the system status items
            // to 0, forces the read phase and disposes the TCP client.
            try
            {
                Log.GetIns().WriteErrorLog(new Exception() { Source = "返回超时" }, Log.LogType.TEST, "", ServerItem.Name);

                foreach (SubItem sItem in ServerItems)
                {
                    sItem.OperationFlag = 0;
                    sItem.OperationLength = 0;
                    // A system item is reported only when it changes from 1, or from unset, to 0.
                    // An item already at 0 is not reported again.
                    if (sItem.SystemFlag)
                    {
                        if(sItem.Value == null || sItem.Value.ToString() == "1")
                        {
                            sItem.Value = 0;
                            sItem.ReadValue = 0;
                            List<SubItem> lisstItems = new List<SubItem>();
                            lisstItems.Add(new SubItem { Path = sItem.Path, ReadValue = 0, Value = 0 } );

                            if (OperationCompleteTEvent != null)
                            {
                                OperationCompleteTEvent(true, lisstItems);
                            }
                        }
                    }
                }
                
                // After a timeout the cycle always restarts in the read phase, whichever phase it
                // was in.
                isReadOrWrite = true;

                if (netTcpClientOperation != null)
                {
                    Log.GetIns().WriteErrorLog(new Exception() { Source = "netTcpClientOperation.Dispose" }, Log.LogType.TEST, "", ServerItem.Name);
                    netTcpClientOperation.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST, "", ServerItem.Name);
            }
            finally
            {
                if (!bWork.IsBusy)
                {
                    bWork.RunWorkerAsync();
                }
            }
        }

        /// <summary> 取消超时，插入相关业务 </summary>
        protected override void CancelTimeout()
        {
            // Sets every system item to 1 and raises OperationComplete only on a change from 0 or
            // unset, so a run of replies reports the status once. Comparing through ToString
            // treats the int 0 and the string "0" alike.
            try
            {
                //操作地址的系统状态项
                IEnumerable<SubItem> SysItems = ServerItems.Where(Item => Item.SystemFlag);
                foreach (SubItem sItem in SysItems)
                {
                    if(sItem.Value == null || sItem.Value.ToString() == "0")
                    {
                        sItem.Value = 1;
                        sItem.ReadValue = 1;
                        List<SubItem> lisstItems = new List<SubItem>();
                        lisstItems.Add(new SubItem { Path = sItem.Path, ReadValue = 1, Value = 1 });
                        if (OperationCompleteTEvent != null)
                        {
                            OperationCompleteTEvent(true, lisstItems);
                        }
                    }
                    else
                    {
                        sItem.Value = 1;
                        sItem.ReadValue = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST, "", ServerItem.Name);
            }
        }

        /// <summary> 协议执行读函数 </summary>
        /// <param name="ItemValues">项数组</param>
        public override void ReadRun(List<SubItem> ItemValues)
        {
            // Queues reads by setting ReadFlag on the first item found with each given Path.
            // Nothing is sent here; a read phase picks the item up.
            try
            {
                if (ItemValues != null)
                {
                    lock (lockOperation)
                    {
                        foreach (SubItem item in ItemValues)
                        {
                            foreach (SubItem sItem in ServerItems)
                            {
                                if (item.Path == sItem.Path)
                                {
                                    sItem.ReadFlag = true; break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST, "", ServerItem.Name);
            }
        }

        /// <summary> 协议执行写函数 </summary>
        /// <param name="ItemValues">项数组</param>
        public override void WriteRun(List<SubItem> ItemValues)
        {
            // Queues writes. Each value is matched to the PathSort 0 item of its Path and
            // converted to hex word strings, or to 0/1 for bits. Sending happens in a write phase.
            try
            {
                if (ItemValues != null)
                {
                    lock (lockOperation)
                    {
                        foreach (SubItem item in ItemValues)
                        {
                            foreach (SubItem sItem in ServerItems)
                            {
                                if (item.Path == sItem.Path && sItem.PathSort == 0)
                                {
                                    //如果是位按位写，
                                    if (sItem.ItemByte == 0)
                                    {
                                        // For bit values, a number gives 1 when it is non-zero;
                                        // otherwise "true"/"false" decide, and anything else gives
                                        // 0. Example: "5" → 1, "True" → 1, "abc" → 0.
                                        int tmp = 0;
                                        bool isNum = int.TryParse((item.Value ?? "0").ToString(), out tmp);

                                        bool boolValue = false;
                                        bool.TryParse((item.Value ?? "false").ToString(), out boolValue);
                                        
                                        sItem.WriteValue = (isNum ? (Convert.ToBoolean(tmp) ? 1 : 0) : (boolValue ? 1 : 0));
                                        sItem.WriteFlag = true;
                                    }
                                    else
                                    {
                                        if (item.Value != null)
                                        {
                                            // The branch follows the runtime type of Value. Only
                                            // string, int and short values are written; a bool,
                                            // long, double or any other type leaves the item
                                            // untouched.
                                            switch (item.Value.GetType().Name.ToUpper())
                                            {
                                                case "STRING":
                                                    string strValue = (item.Value ?? "0").ToString();
                                                    // The ASCII bytes become hex and are split into
                                                    // four-digit words, one per word of the Path in
                                                    // PathSort order. Example: "AB" → "4142" → one word.
                                                    // Zero digits fill the hex up to the Path's word
                                                    // count, so an odd last character and the unused
                                                    // words are written too; characters beyond the
                                                    // Path's word count are dropped.
                                                    // ASCIIEncoding turns non-ASCII characters into '?'.
                                                    byte[] asciiBytes = new System.Text.ASCIIEncoding().GetBytes(strValue);
                                                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                                                    for (int index = 0; index < asciiBytes.Length; index++)
                                                    {
                                                        stringBuilder.AppendFormat("{0:X2}", asciiBytes[index]);
                                                    }
                                                    //wordSize 包含多少个word块
                                                    Match[] stringWords = Regex.Matches(stringBuilder.ToString().PadRight(ServerItems.Count(pathItem => pathItem.Path == sItem.Path) * 4, '0'), @"\w{4}").Cast<Match>().ToArray();
                                                    List<SubItem> stringWordItems = ServerItems.OrderBy(pathItem => pathItem.PathSort).Where(pathItem => pathItem.Path == sItem.Path).ToList();
                                                    if (stringWordItems != null)
                                                    {
                                                        for (int word = 0; word < stringWordItems.Count; word++)
                                                        {
                                                            if (stringWords.Count() > word)
                                                            {
                                                                // WriteValue holds the Match itself, and
                                                                // BuildWriteByte reads it through ToString.
                                                                stringWordItems[word].WriteValue = stringWords[word];
                                                                stringWordItems[word].WriteFlag = true;
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case "INT32":
                                                    int value;
                                                    // Eight hex digits, high word first; a value that
                                                    // does not parse writes zeros. Example: 305419896 →
                                                    // "12345678"; −1 → "FFFFFFFF".
                                                    string intString = int.TryParse((item.Value == null ?  "0" : item.Value.ToString()), out value) ? value.ToString("X8") : "00000000";
                                                    //wordSize 包含多少个word块
                                                    Match[] intWords = Regex.Matches(intString, @"\w{4}").Cast<Match>().ToArray();
                                                    // Descending PathSort puts the high word in the
                                                    // highest PathSort item, the order
                                                    // Operation_Complete joins them in. Example: "1234"
                                                    // goes to PathSort 1 and "5678" to PathSort 0.
                                                    List<SubItem> intWordItems = ServerItems.OrderByDescending(pathItem => pathItem.PathSort).Where(pathItem => pathItem.Path == sItem.Path).ToList();
                                                    if (intWordItems != null)
                                                    {
                                                        for (int word = 0; word < intWordItems.Count; word++)
                                                        {
                                                            if (intWords.Count() > word)
                                                            {
                                                                intWordItems[word].WriteValue = intWords[word];
                                                                intWordItems[word].WriteFlag = true;
                                                            }
                                                        }
                                                    }
                                                    break;
                                                case "INT16":
                                                    short shortValue;
                                                    bool isShort = short.TryParse((item.Value == null ? "0" : item.Value.ToString()), out shortValue);
                                                    // Four hex digits in two's complement, and only the
                                                    // PathSort 0 word is written. Example: −2 → "FFFE".
                                                    sItem.WriteValue = isShort ? shortValue.ToString("X4") : "0000";
                                                    sItem.WriteFlag = true;
                                                    break;
                                                case "BOOLEAN":
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    // Only the first matching item for each given value is
                                    // handled.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST, "", ServerItem.Name);
            }
        }
        #endregion
        #region 附属方法

        #region 按位读视图
        /// <summary>生成QSoft(Q/QnA)系列PLC基本帧格式的6个表的读单个单位的Bit地址的报文</summary>
        private byte[] BuildReadBit(Operation.NetWork.NetServer netServer,SubItem StartItem,out int Length,int smallBatch)
        {
            // Same frame and range cuts as the three-argument overload below, but with at most 256
            // points per batch. OperationAddress calls the three-argument overload.
            try
            {
                //X,0x9C(十进制156)           
                //Y,0x9D(十进制157)            
                //M,0x90(十进制144) <8191     M9000~M9255
                //L,0x92(十进制146)           
                //F,0x93(十进制147)            
                //V,0x94(十进制148)            
                //S,0x98(十进制152)           
                //B,0xA0(十进制160)           
                //D,0xA8(十进制168)           
                //W,0xB4(十进制180)           
                //TS,0xC1(十进制193)            
                //TC,0xC0(十进制192)           
                //TN,0xC2(十进制194)            
                //SS,0xC7(十进制199)            
                //SC,0xC6(十进制198)            
                //SN,0xC8(十进制200)            
                //CS,0xC4(十进制196)            
                //CC,0xC3(十进制195)            
                //CN,0xC5(十进制197)            
                //SB,0xA1(十进制161)           
                //SW,0xB5(十进制181)           
                //DX,0xA2(十进制162)            
                //DY,0xA3(十进制163)            
                //Z,0xCC(十进制204)            
                //R,0xAF(十进制175)           
                //ZR,0xB0(十进制176)

                //X、Y不能访问2000以上的地址,
                //ZR寄存器和R寄存器，不能访问8192以上
                //D寄存器，不能访问8192-8999之间的地址
                //步机编号不能访问CPU编号
                //不能读取指令寄存器 

                //Bit元素的读取256个点
                if (StartItem.AddressType == "X" || StartItem.AddressType == "Y")
                {
                    if (StartItem.AddressNumber + 256 >= 2047)
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "L" || StartItem.AddressType == "S")
                {
                    if (StartItem.AddressNumber + 256 >= 8191)
                    {
                        StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "M")
                {
                    if (StartItem.AddressNumber <= 8191)
                    {
                        if (StartItem.AddressNumber + 256 >= 8191)
                        {
                            StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 256;
                        }
                    }
                    else if (StartItem.AddressNumber >= 9000)
                    {
                        if (StartItem.AddressNumber + 256 >= 9215)
                        {
                            StartItem.OperationLength = 9216 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 256;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "F" || StartItem.AddressType == "TS" || StartItem.AddressType == "TC")
                {
                    if (StartItem.AddressNumber + 256 >= 2047)
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "CC" || StartItem.AddressType == "CS")
                {
                    if (StartItem.AddressNumber + 256 >= 1023)
                    {
                        StartItem.OperationLength = 1024 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "B")
                {
                    if (StartItem.AddressNumber + 256 >= 4095)
                    {
                        StartItem.OperationLength = 4096 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }

                // Same fixed part as in the three-argument overload below.
                byte[] packData = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 0x3, 0, 0xC, 0, 0x10, 0, 0x1, 0x04, 0x1, 0 };

                string AddressHex = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] AddressPairs = Regex.Matches(AddressHex, @"\w{2}").Cast<Match>().ToArray();
                byte[] AddressBytes = new byte[AddressPairs.Length];
                for (int i = 0; i < AddressPairs.Length; i++)
                {
                    AddressBytes[i] = (byte)Convert.ToInt32(AddressPairs[i].ToString(), 16);
                }
                Array.Reverse(AddressBytes);

                byte DeviceCode = (byte)Enum.Parse<QSoftElementEnum>(StartItem.AddressType);

                byte[] OperationLengthBytes = BitConverter.GetBytes(Convert.ToInt16(StartItem.OperationLength));

                byte[] oPackData = new byte[packData.Length + AddressBytes.Length + 1 + OperationLengthBytes.Length];
                packData.CopyTo(oPackData, 0);
                AddressBytes.CopyTo(oPackData, packData.Length);
                oPackData[packData.Length + AddressBytes.Length] = DeviceCode;
                OperationLengthBytes.CopyTo(oPackData, packData.Length + AddressBytes.Length + 1);

                Length = (int)Math.Ceiling((double)StartItem.OperationLength / 2) + 11;
                return oPackData;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);

                Length = 2; return new byte[0];
            }
        }

        /// <summary>生成QSoft(Q/QnA)系列PLC基本帧格式的6个表的读单个单位的Bit地址的报文</summary>
        private byte[] BuildReadBit(Operation.NetWork.NetServer netServer, SubItem StartItem, out int Length)
        {
            // Builds one batched bit read that starts at StartItem, and writes the number of
            // points requested into StartItem.OperationLength. The batch holds at most 1792 points
            // and is cut at the end of the device range: X, Y, F, TS and TC end at 2047, L and S
            // at 8191, M at 8191 or, from 9000 on, at 9215, CC and CS at 1023, B at 4095. Any
            // other type gets a length of 0, and so does M from 8192 to 8999. ReturnReadBit uses
            // the same OperationLength later, so it must not change while the request is in
            // flight.
            try
            {
                //X,0x9C(十进制156)           
                //Y,0x9D(十进制157)            
                //M,0x90(十进制144) <8191     M9000~M9255
                //L,0x92(十进制146)           
                //F,0x93(十进制147)            
                //V,0x94(十进制148)            
                //S,0x98(十进制152)           
                //B,0xA0(十进制160)           
                //D,0xA8(十进制168)           
                //W,0xB4(十进制180)           
                //TS,0xC1(十进制193)            
                //TC,0xC0(十进制192)           
                //TN,0xC2(十进制194)            
                //SS,0xC7(十进制199)            
                //SC,0xC6(十进制198)            
                //SN,0xC8(十进制200)            
                //CS,0xC4(十进制196)            
                //CC,0xC3(十进制195)            
                //CN,0xC5(十进制197)            
                //SB,0xA1(十进制161)           
                //SW,0xB5(十进制181)           
                //DX,0xA2(十进制162)            
                //DY,0xA3(十进制163)            
                //Z,0xCC(十进制204)            
                //R,0xAF(十进制175)           
                //ZR,0xB0(十进制176)

                //X、Y不能访问2000以上的地址,
                //ZR寄存器和R寄存器，不能访问8192以上
                //D寄存器，不能访问8192-8999之间的地址
                //步机编号不能访问CPU编号
                //不能读取指令寄存器 

                //Bit元素的读取1792个点
                if (StartItem.AddressType == "X" || StartItem.AddressType == "Y")
                {
                    if (StartItem.AddressNumber + 1792 >= 2047)
                    {
                        // Example: X1000 gives 2048 − 1000 = 1048 points; X100 gets the full 1792.
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.AddressType == "L" || StartItem.AddressType == "S")
                {
                    if (StartItem.AddressNumber + 1792 >= 8191)
                    {
                        StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.AddressType == "M")
                {
                    if (StartItem.AddressNumber <= 8191)
                    {
                        if (StartItem.AddressNumber + 1792 >= 8191)
                        {
                            StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 1792;
                        }
                    }
                    else if (StartItem.AddressNumber >= 9000)
                    {
                        if (StartItem.AddressNumber + 1792 >= 9215)
                        {
                            StartItem.OperationLength = 9216 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 1792;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "F" || StartItem.AddressType == "TS" || StartItem.AddressType == "TC")
                {
                    if (StartItem.AddressNumber + 1792 >= 2047)
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.AddressType == "CC" || StartItem.AddressType == "CS")
                {
                    if (StartItem.AddressNumber + 1792 >= 1023)
                    {
                        StartItem.OperationLength = 1024 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else if (StartItem.AddressType == "B")
                {
                    if (StartItem.AddressNumber + 1792 >= 4095)
                    {
                        StartItem.OperationLength = 4096 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 1792;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }

                // Fixed front part of a read request. After it come the three-byte start address,
                // one device-code byte and a two-byte point count, 21 bytes in all. Bytes 7 and 8
                // (0x0C, 0x00) hold 12, the number of bytes that follow them: the six remaining
                // fixed bytes plus 3 + 1 + 2, the same count the write builders compute. The byte
                // after 0x04 is 1 here and 0 in the word-read frames, the only place the two
                // differ.
                byte[] packData = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 0x3, 0, 0xC, 0, 0x10, 0, 0x1, 0x04, 0x1, 0 };

                // The start address goes out as three bytes, low byte first. The number is padded
                // to six hex digits, split into pairs by the regex "\w{2}", and the pairs are
                // reversed. Example: 1000 → "0003E8" → E8 03 00. This layout holds only for
                // numbers up to 0xFFFFFF.
                string AddressHex = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] AddressPairs = Regex.Matches(AddressHex, @"\w{2}").Cast<Match>().ToArray();
                byte[] AddressBytes = new byte[AddressPairs.Length];
                for (int i = 0; i < AddressPairs.Length; i++)
                {
                    AddressBytes[i] = (byte)Convert.ToInt32(AddressPairs[i].ToString(), 16);
                }
                Array.Reverse(AddressBytes);

                // The device code is the QSoftElementEnum value whose name equals AddressType. A
                // type with no such name makes Enum.Parse throw, and the catch returns an empty
                // frame with Length 2.
                byte DeviceCode = (byte)Enum.Parse<QSoftElementEnum>(StartItem.AddressType);

                // Point count as two bytes, low byte first on a little-endian machine. Example:
                // 1792 = 0x700 → 00 07.
                byte[] OperationLengthBytes = BitConverter.GetBytes(Convert.ToInt16(StartItem.OperationLength));

                byte[] oPackData = new byte[packData.Length + AddressBytes.Length + 1 + OperationLengthBytes.Length];
                packData.CopyTo(oPackData, 0);
                AddressBytes.CopyTo(oPackData, packData.Length);
                oPackData[packData.Length + AddressBytes.Length] = DeviceCode;
                OperationLengthBytes.CopyTo(oPackData, packData.Length + AddressBytes.Length + 1);

                // Size of a full reply. ReturnReadBit reads data from offset 11, and each reply
                // byte carries two points as hex digits, so an odd count rounds up. Example: 1792
                // points → 896 + 11 = 907; 3 points → 2 + 11 = 13.
                Length = (int)Math.Ceiling((double)StartItem.OperationLength / 2) + 11;
                return oPackData;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);

                Length = 2; return new byte[0];
            }
        }

        /// <summary>解析QSoft(Q/QnA)系列PLC基本帧格式的6个表的读单个单位的Bit地址的返回信息</summary>
        private List<SubItem> ReturnReadBit(byte[] recdata, SubItem StartItem, out int Errors)
        {
            try
            {
                List<SubItem> listItem = new List<SubItem>();
                // A read reply needs at least one data byte after the 11-byte front part, and
                // bytes 9 and 10 must both be zero. Anything else yields an empty list.
                // Operation_Complete then returns without marking any item done, so the same start
                // item stays first in line.
                if (recdata.Length > 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;

                        //第11位开始为返回的数据
                        string mValue = Regex.Replace(BitConverter.ToString(recdata, 11), "-", "");
                        SubItem Item;
                        for (int I = 0; I < mValue.Length; I++)
                        {
                            // An odd point count leaves one padding digit at the end. This check
                            // drops it, along with any digits past the batch.
                            if (StartItem.OperationLength > I)
                            {
                                Item = new SubItem();
                                Item.AddressType = StartItem.AddressType;
                                Item.AddressNumber = StartItem.AddressNumber + I;
                                Item.Address = Item.AddressType + Item.AddressNumber.ToString().PadLeft(5, '0');
                                // Value is the digit as a char, not a number. Later checks compare
                                // through ToString.
                                Item.Value = mValue[I];
                                listItem.Add(Item);
                            }
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }
                return listItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                return null;
            }
        }
        #endregion

        #region 字读视图
        /// <summary>生成QSoft(Q/QnA)系列PLC基本帧格式的6个表的读单个单位的BYTE的报文</summary>
        private byte[] BuildReadByte(Operation.NetWork.NetServer netServer, SubItem StartItem, out int Length, int smallBatch)
        {
            // Same as the three-argument overload below, but with at most 64 words per batch.
            try
            {
                //X,0x9C(十进制156)           
                //Y,0x9D(十进制157)
                //M,0x90(十进制144) <8191
                //M9000~M9255
                //L,0x92(十进制146)           
                //F,0x93(十进制147)            
                //V,0x94(十进制148)            
                //S,0x98(十进制152)           
                //B,0xA0(十进制160)           
                //D,0xA8(十进制168)           
                //W,0xB4(十进制180)           
                //TS,0xC1(十进制193)            
                //TC,0xC0(十进制192)           
                //TN,0xC2(十进制194)            
                //SS,0xC7(十进制199)            
                //SC,0xC6(十进制198)            
                //SN,0xC8(十进制200)            
                //CS,0xC4(十进制196)            
                //CC,0xC3(十进制195)            
                //CN,0xC5(十进制197)            
                //SB,0xA1(十进制161)           
                //SW,0xB5(十进制181)           
                //DX,0xA2(十进制162)            
                //DY,0xA3(十进制163)            
                //Z,0xCC(十进制204)            
                //R,0xAF(十进制175)           
                //ZR,0xB0(十进制176)

                //X、Y不能访问2000以上的地址,
                //ZR寄存器和R寄存器，不能访问8192以上
                //D寄存器，不能访问8192-8999之间的地址
                //步机编号不能访问CPU编号
                //不能读取指令寄存器 

                //Byte元素的读取的最大长度为64
                if (StartItem.AddressType == "D")
                {
                    if (StartItem.AddressNumber <= 8191)
                    {
                        if (StartItem.AddressNumber + 64 >= 8191)
                        {
                            StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 64;
                        }
                    }
                    else if (StartItem.AddressNumber >= 9000)
                    {
                        if (StartItem.AddressNumber + 64 >= 9255)
                        {
                            StartItem.OperationLength = 9256 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 64;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "R")
                {
                    if (StartItem.AddressNumber + 64 >= 8191)
                    {
                        StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else if (StartItem.AddressType == "ZR")
                {
                    if (StartItem.AddressNumber + 64 >= 524287)
                    {
                        StartItem.OperationLength = 524288 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else if (StartItem.AddressType == "TN")
                {
                    if (StartItem.AddressNumber + 64 >= 2047)
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else if (StartItem.AddressType == "CN")
                {
                    if (StartItem.AddressNumber + 64 >= 1023)
                    {
                        StartItem.OperationLength = 1024 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }


                byte[] packData = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 0x3, 0, 0xC, 0, 0x10, 0, 0x1, 0x04, 0x0, 0 };

                string AddressHex = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] AddressPairs = Regex.Matches(AddressHex, @"\w{2}").Cast<Match>().ToArray();
                byte[] AddressBytes = new byte[AddressPairs.Length];
                for (int i = 0; i < AddressPairs.Length; i++)
                {
                    AddressBytes[i] = (byte)Convert.ToInt32(AddressPairs[i].ToString(), 16);
                }
                Array.Reverse(AddressBytes);

                byte DeviceCode = (byte)Enum.Parse<QSoftElementEnum>(StartItem.AddressType);

                byte[] OperationLengthBytes = BitConverter.GetBytes(Convert.ToInt16(StartItem.OperationLength));

                byte[] oPackData = new byte[packData.Length + AddressBytes.Length + 1 + OperationLengthBytes.Length];
                packData.CopyTo(oPackData, 0);
                AddressBytes.CopyTo(oPackData, packData.Length);
                oPackData[packData.Length + AddressBytes.Length] = DeviceCode;
                OperationLengthBytes.CopyTo(oPackData, packData.Length + AddressBytes.Length + 1);

                Length = StartItem.OperationLength * 2 + 11;
                return oPackData;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);

                Length = 2; return new byte[0];
            }
        }

        /// <summary>生成QSoft(Q/QnA)系列PLC基本帧格式的6个表的读单个单位的BYTE的报文</summary>
        private byte[] BuildReadByte(Operation.NetWork.NetServer netServer, SubItem StartItem, out int Length)
        {
            // Builds one word read from StartItem with at most 480 words, cut at the range end. D
            // runs to 8191 or, from 9000 on, to 9255; R to 8191; ZR to 524287; TN to 2047; CN to
            // 1023. Other types get length 0, and so does D from 8192 to 8999. Example: D8150
            // gives 8192 − 8150 = 42 words; D100 gets 480.
            try
            {
                //X,0x9C(十进制156)           
                //Y,0x9D(十进制157)            
                //M,0x90(十进制144) <8191
                //M9000~M9255
                //L,0x92(十进制146)           
                //F,0x93(十进制147)            
                //V,0x94(十进制148)            
                //S,0x98(十进制152)           
                //B,0xA0(十进制160)           
                //D,0xA8(十进制168)           
                //W,0xB4(十进制180)           
                //TS,0xC1(十进制193)            
                //TC,0xC0(十进制192)           
                //TN,0xC2(十进制194)            
                //SS,0xC7(十进制199)            
                //SC,0xC6(十进制198)            
                //SN,0xC8(十进制200)            
                //CS,0xC4(十进制196)            
                //CC,0xC3(十进制195)            
                //CN,0xC5(十进制197)            
                //SB,0xA1(十进制161)           
                //SW,0xB5(十进制181)           
                //DX,0xA2(十进制162)            
                //DY,0xA3(十进制163)            
                //Z,0xCC(十进制204)            
                //R,0xAF(十进制175)           
                //ZR,0xB0(十进制176)

                //X、Y不能访问2000以上的地址,
                //ZR寄存器和R寄存器，不能访问8192以上
                //D寄存器，不能访问8192-8999之间的地址
                //步机编号不能访问CPU编号
                //不能读取指令寄存器 

                //Byte元素的读取的最大长度为480
                if (StartItem.AddressType == "D")
                {
                    if (StartItem.AddressNumber <= 8191)
                    {
                        if (StartItem.AddressNumber + 480 >= 8191)
                        {
                            StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 480;
                        }
                    }
                    else if (StartItem.AddressNumber >= 9000)
                    {
                        if (StartItem.AddressNumber + 480 >= 9255)
                        {
                            StartItem.OperationLength = 9256 - StartItem.AddressNumber;
                        }
                        else
                        {
                            StartItem.OperationLength = 480;
                        }
                    }
                    else
                    {
                        StartItem.OperationLength = 0;
                    }
                }
                else if (StartItem.AddressType == "R")
                {
                    if (StartItem.AddressNumber + 480 >= 8191)
                    {
                        StartItem.OperationLength = 8192 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else if (StartItem.AddressType == "ZR")
                {
                    if (StartItem.AddressNumber + 480 >= 524287)
                    {
                        StartItem.OperationLength = 524288 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else if (StartItem.AddressType == "TN")
                {
                    if (StartItem.AddressNumber + 480 >= 2047)
                    {
                        StartItem.OperationLength = 2048 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else if (StartItem.AddressType == "CN")
                {
                    if (StartItem.AddressNumber + 480 >= 1023)
                    {
                        StartItem.OperationLength = 1024 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 480;
                    }
                }
                else
                {
                    StartItem.OperationLength = 0;
                }


                // Same fixed part as the bit read, except the byte after 0x04, which is 0 here.
                byte[] packData = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 0x3, 0, 0xC, 0, 0x10, 0, 0x1, 0x04, 0x0, 0 };

                string AddressHex = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] AddressPairs = Regex.Matches(AddressHex, @"\w{2}").Cast<Match>().ToArray();
                byte[] AddressBytes = new byte[AddressPairs.Length];
                for (int i = 0; i < AddressPairs.Length; i++)
                {
                    AddressBytes[i] = (byte)Convert.ToInt32(AddressPairs[i].ToString(), 16);
                }
                Array.Reverse(AddressBytes);

                byte DeviceCode = (byte)Enum.Parse<QSoftElementEnum>(StartItem.AddressType);

                byte[] OperationLengthBytes = BitConverter.GetBytes(Convert.ToInt16(StartItem.OperationLength));

                byte[] oPackData = new byte[packData.Length + AddressBytes.Length + 1 + OperationLengthBytes.Length];
                packData.CopyTo(oPackData, 0);
                AddressBytes.CopyTo(oPackData, packData.Length);
                oPackData[packData.Length + AddressBytes.Length] = DeviceCode;
                OperationLengthBytes.CopyTo(oPackData, packData.Length + AddressBytes.Length + 1);

                // Reply size for a word read: the 11-byte front part plus two bytes per word.
                // Example: 480 words → 971; 64 words → 139.
                Length = StartItem.OperationLength * 2 + 11;
                return oPackData;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);

                Length = 2; return new byte[0];
            }
        }

        /// <summary>解析QSoft(Q/QnA)系列PLC基本帧格式的6个表的读单个单位的BYTE的返回信息</summary>
        private List<SubItem> ReturnReadByte(byte[] recdata, SubItem StartItem, out int Errors)
        {
            try
            {
                List<SubItem> listItem = new List<SubItem>();
                if (recdata.Length > 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        string mValue = Regex.Replace(BitConverter.ToString(recdata, 11), "-", "");

                        //wordSize 包含多少个word块
                        Match[] words = Regex.Matches(mValue, @"\w{4}").Cast<Match>().ToArray();
                        
                        //第11位开始为返回的数据
                        for (int i = 0; i < words.Length; i++)
                        {
                            SubItem Item = new SubItem();
                            Item.AddressType = StartItem.AddressType;
                            Item.AddressNumber = StartItem.AddressNumber + i;
                            Item.Address = Item.AddressType + Item.AddressNumber.ToString().PadLeft(5, '0');
                            // Swaps the two bytes of each word on a little-endian machine, so the
                            // stored value reads high byte first. Example: reply bytes 34 12 →
                            // "3412" → 0x3412 → 12 34 → "1234".
                            byte[] wordBytes = BitConverter.GetBytes(Convert.ToUInt16(words[i].ToString(), 16));
                            Item.Value = Regex.Replace(BitConverter.ToString(wordBytes), "-", "");
                            listItem.Add(Item);
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }
                return listItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                return null;
            }
        }
        #endregion
        #region 按位写视图
        /// <summary>生成QSoft(Q/QnA)系列PLC基本帧格式的6个表的写Bit随机地址的报文</summary>
        private byte[] BuildWriteRandomBit(Operation.NetWork.NetServer netServer,Operation.NetWork.NetCallback netCallBack, out int Length)
        {
            try
            {
                //X,0x9C(十进制156)           
                //Y,0x9D(十进制157)            
                //M,0x90(十进制144)           
                //L,0x92(十进制146)           
                //F,0x93(十进制147)            
                //V,0x94(十进制148)            
                //S,0x98(十进制152)           
                //B,0xA0(十进制160)           
                //D,0xA8(十进制168)           
                //W,0xB4(十进制180)           
                //TS,0xC1(十进制193)            
                //TC,0xC0(十进制192)           
                //TN,0xC2(十进制194)            
                //SS,0xC7(十进制199)            
                //SC,0xC6(十进制198)            
                //SN,0xC8(十进制200)            
                //CS,0xC4(十进制196)            
                //CC,0xC3(十进制195)            
                //CN,0xC5(十进制197)            
                //SB,0xA1(十进制161)           
                //SW,0xB5(十进制181)           
                //DX,0xA2(十进制162)            
                //DY,0xA3(十进制163)            
                //Z,0xCC(十进制204)            
                //R,0xAF(十进制175)           
                //ZR,0xB0(十进制176)

                byte[] packData = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 0x3, 0, };
                // Write frames put a computed two-byte length after the seven fixed bytes. This is
                // followed by these six bytes, a one-byte point count, and five bytes per point.
                byte[] dataPart = new byte[] { 0x10, 0, 0x2, 0x14, 0x1, 0x00 };

                List<byte> listBy = new List<byte>();
                // Counts the bytes after this field: 6 in dataPart, 1 for the point count, and 5
                // per point (three address bytes, the device code and the value). Example: 94
                // points → 94 × 5 + 7 = 477.
                byte[] DataLengthBytes = BitConverter.GetBytes(Convert.ToInt16(netCallBack.ItemValues.Count * 5 + 7));

                listBy.AddRange(packData);
                listBy.AddRange(DataLengthBytes);
                listBy.AddRange(dataPart);

                // The point count is a single byte. OperationAddress caps a bit batch at 94
                // points, which keeps it under 255.
                byte PointCount = (byte)netCallBack.ItemValues.Count;
                List<byte> PointBytes = new List<byte>();
                foreach (SubItem item in netCallBack.ItemValues)
                {
                    string AddressHex = Convert.ToString(item.AddressNumber, 16).PadLeft(6, '0');
                    Match[] AddressPairs = Regex.Matches(AddressHex, @"\w{2}").Cast<Match>().ToArray();
                    byte[] AddressBytes = new byte[AddressPairs.Length];
                    for (int i = 0; i < AddressPairs.Length; i++)
                    {
                        AddressBytes[i] = (byte)Convert.ToInt32(AddressPairs[i].ToString(), 16);
                    }
                    Array.Reverse(AddressBytes);

                    byte DeviceCode = (byte)Enum.Parse<QSoftElementEnum>(item.AddressType);

                    // Values arrive here as 0 or 1, set in OperationAddress, and stay 0 or 1 when
                    // parsed as hex.
                    byte BitValue = (byte)Convert.ToInt32(item.Value.ToString(), 16);

                    PointBytes.AddRange(AddressBytes);
                    PointBytes.Add(DeviceCode);
                    PointBytes.Add(BitValue);
                }

                byte[] packData2 = new byte[listBy.Count + 1 + PointBytes.Count];
                listBy.CopyTo(packData2, 0);
                packData2[listBy.Count] = PointCount;
                PointBytes.CopyTo(packData2, listBy.Count + 1);

                // Write replies carry no data, only the 11 bytes the reply parsers check.
                Length = 11; return packData2;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                Length = 2; return new byte[0];
            }
        }

        /// <summary>解析QSoft(Q/QnA)系列PLC基本帧格式的6个表的写Bit随机地址的返回信息</summary>
        private List<SubItem> ReturnWriteRandomBit(byte[] recdata, Operation.NetWork.NetCallback netCallBack, out int Errors)
        {
            try
            {
                List<SubItem> listItem = null;
                if (recdata == null)
                {
                    Errors = 0;
                    Log.GetIns().WriteErrorLog(new Exception() { Source = "ReturnWriteRandomBit 的 recdata 为空" }, Log.LogType.TEST);
                    return null;
                }

                if (recdata.Length >= 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        if (netCallBack.ItemValues != null)
                        {
                            Errors = 0;
                            listItem = new List<SubItem>();
                            SubItem Item;
                            // The reply does not list addresses. Every point that was sent counts
                            // as written once bytes 9 and 10 are zero.
                            for (int I = 0; I < netCallBack.ItemValues.Count; I++)
                            {
                                Item = new SubItem();
                                Item.AddressType = netCallBack.ItemValues[I].AddressType;
                                Item.AddressNumber = netCallBack.ItemValues[I].AddressNumber;
                                Item.Address = Item.AddressType + Item.AddressNumber.ToString().PadLeft(5, '0');
                                listItem.Add(Item);
                            }
                        }
                        else
                        {
                            Errors = 100;
                            Log.GetIns().WriteErrorLog(new Exception() { Source = "netCallBack.ItemValues 为空" }, Log.LogType.TEST);
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }

                return listItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                return null;
            }
        }
        #endregion

        #region 字写视图
        /// <summary>生成QSoft(Q/QnA)系列PLC基本帧格式的6个表的写BYTE多单位连续地址的报文</summary>
        private byte[] BuildWriteByte(Operation.NetWork.NetServer netServer, Operation.NetWork.NetCallback netCallBack, out int Length)
        {
            try
            {
                //X,0x9C(十进制156)           
                //Y,0x9D(十进制157)            
                //M,0x90(十进制144)           
                //L,0x92(十进制146)           
                //F,0x93(十进制147)            
                //V,0x94(十进制148)            
                //S,0x98(十进制152)           
                //B,0xA0(十进制160)           
                //D,0xA8(十进制168)           
                //W,0xB4(十进制180)           
                //TS,0xC1(十进制193)            
                //TC,0xC0(十进制192)           
                //TN,0xC2(十进制194)            
                //SS,0xC7(十进制199)            
                //SC,0xC6(十进制198)            
                //SN,0xC8(十进制200)            
                //CS,0xC4(十进制196)            
                //CC,0xC3(十进制195)            
                //CN,0xC5(十进制197)            
                //SB,0xA1(十进制161)           
                //SW,0xB5(十进制181)           
                //DX,0xA2(十进制162)            
                //DY,0xA3(十进制163)            
                //Z,0xCC(十进制204)            
                //R,0xAF(十进制175)           
                //ZR,0xB0(十进制176)

                byte[] packData = new byte[] { 0x50, 0, 0, 0xFF, 0xFF, 0x3, 0 };
                byte[] dataPart = new byte[] { 0x10, 0, 0x1, 0x14, 0, 0 };

                List<byte> listBy = new List<byte>();
                // Counts the bytes after this field: 6 in dataPart, 3 for the address, 1 for the
                // device code, 2 for the word count, and 2 per word. Example: 3 words → 3 × 2 + 12
                // = 18.
                byte[] DataLengthBytes = BitConverter.GetBytes(Convert.ToInt16(netCallBack.ItemValues.Count * 2 + 12));
                
                listBy.AddRange(packData);
                listBy.AddRange(DataLengthBytes);
                listBy.AddRange(dataPart);

                byte[] WordCountBytes = BitConverter.GetBytes(Convert.ToInt16(netCallBack.ItemValues.Count));

                // Uses the StartItem field. OperationAddress sets it to the same item as
                // netCallBack.StartItem just before this call, and the two must stay the same.
                string AddressHex = Convert.ToString(StartItem.AddressNumber, 16).PadLeft(6, '0');
                Match[] AddressPairs = Regex.Matches(AddressHex, @"\w{2}").Cast<Match>().ToArray();
                byte[] AddressBytes = new byte[AddressPairs.Length];
                for (int i = 0; i < AddressPairs.Length; i++)
                {
                    AddressBytes[i] = (byte)Convert.ToInt32(AddressPairs[i].ToString(), 16);
                }
                Array.Reverse(AddressBytes);

                byte DeviceCode = (byte)Enum.Parse<QSoftElementEnum>(StartItem.AddressType);

                // Each value is a four-digit hex word string, or a Match set by WriteRun, whose
                // ToString gives the matched text.
                string[] strValues = netCallBack.ItemValues.Select(v => v.Value.ToString()).ToArray();
                List<byte> WordBytes = new List<byte>();
                for (int i = 0; i < strValues.Length; i++)
                {
                    // Hex word to two bytes, low byte first: "1234" → 34 12. Convert.ToInt16
                    // with base 16 takes "FFFF" as −1, so the whole 16-bit range fits.
                    WordBytes.AddRange(BitConverter.GetBytes(Convert.ToInt16(strValues[i], 16)));
                }

                Byte[] packData2 = new Byte[listBy.Count + AddressBytes.Length + 1 + WordCountBytes.Length + WordBytes.Count];
                listBy.CopyTo(packData2, 0);
                AddressBytes.CopyTo(packData2, listBy.Count);
                packData2[listBy.Count + AddressBytes.Length] = DeviceCode;
                WordCountBytes.CopyTo(packData2, listBy.Count + AddressBytes.Length + 1);
                WordBytes.CopyTo(packData2, listBy.Count + AddressBytes.Length + 1 + WordCountBytes.Length);

                Length = 11; return packData2;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                Length = 2; return new byte[0];
            }
        }

        /// <summary>解析QSoft(Q/QnA)系列PLC基本帧格式的6个表的写BYTE的返回信息</summary>
        private List<SubItem> ReturnWriteByte(byte[] recdata, Operation.NetWork.NetCallback netCallBack, out int Errors)
        {
            try
            {
                List<SubItem> listItem = new List<SubItem>();
                // Same success rule as the read replies: bytes 9 and 10 must both be zero.
                if (recdata.Length >= 11)
                {
                    if (recdata[9] == 0 && recdata[10] == 0)
                    {
                        Errors = 0;
                        SubItem Item;
                        for (int I = 0; I < netCallBack.ItemValues.Count; I++)
                        {
                            Item = new SubItem();
                            Item.AddressType = netCallBack.ItemValues[I].AddressType;
                            Item.AddressNumber = netCallBack.ItemValues[I].AddressNumber;
                            Item.Address = Item.AddressType + Item.AddressNumber.ToString().PadLeft(5, '0');
                            listItem.Add(Item);
                        }
                    }
                    else
                    {
                        Errors = 100;
                    }
                }
                else
                {
                    Errors = 100;
                }
                return listItem;
            }
            catch (Exception ex)
            {
                Errors = 0;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                return null;
            }
        }
        #endregion
        #endregion
    }
}
