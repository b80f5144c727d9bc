using DriverObject;
using McPlc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TeldaRel;
using Xunit;

namespace TeldaRel.Tests
{
    /// <summary> Drives the real OperationQ, as the start joins it, against the PLC stand-in on a free port </summary>
    public class OperationQTests : IDisposable
    {
        #region 字段

        Plc plc;

        /// <summary> Every OperationComplete report: read or write, Path, Value </summary>
        readonly ConcurrentQueue<(bool IsRead, string Path, string Value)> reports = new ConcurrentQueue<(bool, string, string)>();

        #endregion

        #region 附属方法

        static Item Bit(string Address)
        {
            // Bits use ItemType 0 and ItemByte 0. Path is the address prefixed with "P.".
            return new Item { Address = Address, Name = Address, Path = "P." + Address, DataType = "Boolean", ItemType = 0, ItemByte = 0, DefaultReadFlag = true };
        }

        /// <summary>
        /// ItemByte counts words, e.g. Int32 with 2 spans D100 and D101.
        /// </summary>
        static Item Word(string Address, string DataType = "Int16", int ItemByte = 1, bool DefaultReadFlag = true)
        {
            return new Item { Address = Address, Name = Address, Path = "P." + Address, DataType = DataType, ItemType = 1, ItemByte = ItemByte, DefaultReadFlag = DefaultReadFlag };
        }

        /// <summary> The stand-in on a free port with these seeds, and an OperationQ on a device of these groups there </summary>
        OperationQ Start(string[] Seeds, params List<Item>[] Groups)
        {
            // Created with port 0; the device connects to plc.Port as read after Start.
            plc = new Plc(0, Seeds);
            plc.Start();
            Device<Group<Item>> device = new Device<Group<Item>>
            {
                Name = "T" + Guid.NewGuid().ToString("N"),
                RemoteIP = "127.0.0.1",
                RemotePort = plc.Port,
                ListItems = Groups.Select(items => new Group<Item> { ListItems = items }).ToList()
            };
            OperationQ operation = new OperationQ(device);
            // A null Value is recorded as null, not as an empty string.
            operation.OperationComplete += (isRead, items) => items.ForEach(item => reports.Enqueue((isRead, item.Path, item.Value?.ToString())));
            return operation;
        }

        static string ItemsLog(OperationQ operation)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Log", "Items", operation.DeviceName + ".txt");
            // A missing log file reads as "", which the decimal-address test relies on.
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        int Count(bool IsRead, string Path, string Value = null)
        {
            // A null Value matches any value.
            return reports.Count(report => report.IsRead == IsRead && report.Path == Path && (Value == null || report.Value == Value));
        }

        /// <summary> Waits at most 15 seconds for the condition </summary>
        static bool WaitFor(Func<bool> Condition)
        {
            // Returns false after 15 s, so Assert.True fails instead of hanging.
            return SpinWait.SpinUntil(Condition, 15000);
        }

        static List<SubItem> Values(params (string Path, object Value)[] Pairs)
        {
            return Pairs.Select(value => new SubItem { Path = value.Path, Value = value.Value }).ToList();
        }

        public void Dispose()
        {
            plc?.Stop();
        }

        #endregion

        #region 功能

        [Fact]
        public void LoadLogsNormalizedItemListAndSetsDeviceId()
        {
            // RemotePort 1 is never reached; only the log written by the constructor is checked.
            Device<Group<Item>> device = new Device<Group<Item>> { Name = "T" + Guid.NewGuid().ToString("N"), RemoteIP = "127.0.0.1", RemotePort = 1, ListItems = new List<Group<Item>> { new Group<Item> { ListItems = new List<Item> { Bit("X1F"), Word("ZR10"), Word("D100", "Int32", 2) } } } };
            OperationQ operation = new OperationQ(device);

            string log = ItemsLog(operation);
            // X addresses are hex: X1F is 31, logged as X00031. ZR10 becomes ZR00016.
            Assert.Contains("Path:P.X1F,Name:X1F,Address:X00031,", log);
            Assert.Contains("Address:ZR00016,", log);
            // D is decimal. The Int32 D100 splits into D00100 and D00101, so 1 + 1 + 2 gives 4
            // ServerItems.
            Assert.Contains("Address:D00100,PathSort:0,", log);
            Assert.Contains("Address:D00101,PathSort:1,", log);
            Assert.Contains("ServerItems Length:4", log);
            Assert.Equal(operation.ID, device.ID);
        }

        [Fact]
        public void PollReadsBitWordTwoWordAndZrValues()
        {
            Start(new[] { "X1F=1", "D10=002A", "D100=5678", "D101=1234", "ZR10=BEEF" }, new List<Item> { Bit("X1F"), Bit("M5"), Word("D10"), Word("D100", "Int32", 2), Word("ZR10") });

            // D101=1234 is the high word and D100=5678 the low one, read together as "12345678".
            // M5 has no seed and reads "0".
            Assert.True(WaitFor(() => Count(true, "P.X1F", "1") > 0 && Count(true, "P.M5", "0") > 0 && Count(true, "P.D10", "002A") > 0 && Count(true, "P.D100", "12345678") > 0 && Count(true, "P.ZR10", "BEEF") > 0));
        }

        [Fact]
        public void OnDemandItemIsReadOnceThenOnlyAfterReadRun()
        {
            OperationQ operation = Start(new[] { "D10=0001", "R500=4142" }, new List<Item> { Word("D10"), Word("R500", "String", 1, false) });
            // With DefaultReadFlag false, the item is read exactly once at start.
            Assert.True(WaitFor(() => Count(true, "P.R500", "4142") == 1));

            plc["R500"] = 0x4344;
            int polled = Count(true, "P.D10");
            // Three more polls of D10 show that R500 is not polled again.
            Assert.True(WaitFor(() => Count(true, "P.D10") >= polled + 3));
            Assert.Equal(1, Count(true, "P.R500"));

            operation.ReadRun(Values(("P.R500", null)));
            Assert.True(WaitFor(() => Count(true, "P.R500", "4344") == 1));
        }

        [Fact]
        public void WriteRunReachesMemoryAndConfirmsEachPathOnce()
        {
            OperationQ operation = Start(new[] { "R601=5A5A" }, new List<Item> { Bit("M5"), Word("D10"), Word("D100", "Int32", 2), Word("R500", "String"), Word("CN10", "Int32", 2), Word("R600", "String", 2) });
            Assert.True(WaitFor(() => Count(true, "P.D100") > 0));

            operation.WriteRun(Values(("P.D100", 305419896), ("P.D10", (short)7), ("P.R500", "AB"), ("P.M5", true), ("P.CN10", 305419896), ("P.R600", "ABC")));

            string[] paths = { "P.D100", "P.D10", "P.R500", "P.M5", "P.CN10", "P.R600" };
            Assert.True(WaitFor(() => paths.All(path => Count(false, path) > 0)));
            // 305419896 is 0x12345678, split low word first. "AB" is 0x4142. "ABC" over two words
            // gives 0x4142 and 0x4300, overwriting the seeded 5A5A.
            Assert.Equal(new ushort[] { 0x5678, 0x1234, 7, 0x4142, 1, 0x5678, 0x1234, 0x4142, 0x4300 }, new[] { "D100", "D101", "D10", "R500", "M5", "CN10", "CN11", "R600", "R601" }.Select(name => plc[name]));
            int polled = Count(true, "P.D10");
            // After two more polls, each write is still confirmed only once.
            Assert.True(WaitFor(() => Count(true, "P.D10") >= polled + 2));
            Assert.All(paths, path => Assert.Equal(1, Count(false, path)));
            Assert.True(WaitFor(() => Count(true, "P.D100", "12345678") > 0));
        }

        [Fact]
        public void StatusFollowsTheConnectionAndRecovers()
        {
            // With SystemFlag and no Address, it reports 1 while connected and 0 after the link
            // drops.
            Item status = new Item { Name = "Status", Path = "P.Status", SystemFlag = true };
            Start(new[] { "D10=0001" }, new List<Item> { Word("D10"), status });
            Assert.True(WaitFor(() => Count(true, "P.Status", "1") == 1 && Count(true, "P.D10", "0001") > 0));

            plc.Stop();
            Assert.True(WaitFor(() => Count(true, "P.Status", "0") == 1));

            // Changed while stopped, so reading "0002" proves polling resumed after reconnecting.
            plc["D10"] = 2;
            plc.Start();
            Assert.True(WaitFor(() => Count(true, "P.Status", "1") == 2 && Count(true, "P.D10", "0002") > 0));
        }

        #endregion

        #region 规则

        [Fact]
        public void WriteIsSentWhenNothingIsLeftToRead()
        {
            // After D20's single read nothing is left to poll, yet the write must still go out.
            OperationQ operation = Start(new string[0], new List<Item> { Word("D20", "Int16", 1, false) });
            Assert.True(WaitFor(() => Count(true, "P.D20") == 1));

            operation.WriteRun(Values(("P.D20", (short)7)));

            Assert.True(WaitFor(() => Count(false, "P.D20") == 1));
            Assert.Equal(7, plc["D20"]);
        }

        [Fact]
        public void HexAddressThatDoesNotParseEndsItsGroup()
        {
            // XZZ fails as hex: D11 after it in the same group is dropped, but D12 in the next
            // group still loads.
            OperationQ operation = Start(new string[0], new List<Item> { Word("D10"), Word("XZZ"), Word("D11") }, new List<Item> { Word("D12") });

            string log = ItemsLog(operation);
            Assert.Contains("Address:D00010,", log);
            Assert.Contains("Address:D00012,", log);
            Assert.DoesNotContain("D00011", log);
            Assert.Contains("ServerItems Length:2", log);
        }

        [Fact]
        public void DecimalAddressThatDoesNotParseStopsLoadingButKeepsWhatCameBefore()
        {
            // DAB fails as decimal: D10 is still polled, D11 is never read, and no Items log is
            // written.
            OperationQ operation = Start(new[] { "D10=0001", "D11=0002" }, new List<Item> { Word("D10"), Word("DAB"), Word("D11") });

            Assert.True(WaitFor(() => Count(true, "P.D10", "0001") >= 2));
            Assert.Equal(0, Count(true, "P.D11"));
            Assert.Equal("", ItemsLog(operation));
        }

        [Fact]
        public void WriteRunConvertsBitValues()
        {
            OperationQ operation = Start(new[] { "M3=1" }, new List<Item> { Bit("M1"), Bit("M2"), Bit("M3") });
            Assert.True(WaitFor(() => Count(true, "P.M3", "1") > 0));

            // Nonzero 5 gives 1, "True" gives 1, and "abc" gives 0, clearing the seeded 1.
            operation.WriteRun(Values(("P.M1", 5), ("P.M2", "True"), ("P.M3", "abc")));

            Assert.True(WaitFor(() => new[] { "P.M1", "P.M2", "P.M3" }.All(path => Count(false, path) == 1)));
            Assert.Equal(new ushort[] { 1, 1, 0 }, new[] { "M1", "M2", "M3" }.Select(name => plc[name]));
        }

        [Fact]
        public void WriteRunConvertsWordValuesByType()
        {
            OperationQ operation = Start(new[] { "D11=0009", "D12=0009" }, new List<Item> { Word("R500", "String"), Word("D10"), Word("D11"), Word("D12") });
            Assert.True(WaitFor(() => Count(true, "P.D10") > 0));

            operation.WriteRun(Values(("P.R500", "ABC"), ("P.D10", (short)-2), ("P.D11", 5L), ("P.D12", true)));

            Assert.True(WaitFor(() => Count(false, "P.R500") == 1 && Count(false, "P.D10") == 1));
            // "ABC" in one word keeps only 0x4142, and -2 becomes 0xFFFE. A long and a bool for
            // Int16 words leave the seeded 9s and are not confirmed.
            Assert.Equal(new ushort[] { 0x4142, 0xFFFE, 9, 9 }, new[] { "R500", "D10", "D11", "D12" }.Select(name => plc[name]));
            Assert.Equal(0, Count(false, "P.D11") + Count(false, "P.D12"));
        }

        #endregion
    }
}
