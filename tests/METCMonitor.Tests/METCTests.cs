using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace METCMonitor.Tests
{
    /// <summary>METC as FormMain drives it, against the ETC unit stand-in.</summary>
    public class METCTests : IDisposable
    {
        readonly UnitLine line;
        readonly METC metc = new METC();
        /// <summary>
        /// Filled on the port's event thread and read on the test thread, so both sides lock it.
        /// </summary>
        readonly List<KeyValuePair<METC.ETCStatus, int>> events = new List<KeyValuePair<METC.ETCStatus, int>>();
        /// <summary>
        /// Field initializers run before the constructor opens the port, so this is the log's
        /// length before the exchange.
        /// </summary>
        readonly long logged = File.Exists("METCMonitor.log") ? new FileInfo("METCMonitor.log").Length : 0;

        public METCTests()
        {
            line = new UnitLine(UnitLine.SampleUnit);
            metc.Event += (sender, status, val) => { lock (events) events.Add(new KeyValuePair<METC.ETCStatus, int>(status, val)); };
            Assert.Equal(METC.ETCStatus.Null, metc.OpenPort(line.Host));
        }

        public void Dispose()
        {
            metc.ClosePort();
            line.Dispose();
        }

        void Type(string message, METC.ETCStatus expected)
        {
            line.Type(message);
            // Wait gives up silently after five seconds, so a missing event shows up as a failed
            // assertion later on.
            UnitLine.Wait(() => { lock (events) return events.Exists(e => e.Key == expected); });
        }

        [Fact]
        public void ConnectReadsTheUnitsIDs()
        {
            Assert.Equal("0123-456789A-BCDEF", metc.machineID);
            Assert.Equal("A1B2", metc.classID);
            Assert.Equal("ETC-1000", metc.modelName);
            // The unit file's 20140611, sent in answer to the SetUpDate request, comes back with
            // slashes.
            Assert.Equal("2014/06/11", metc.setupDate);
            Assert.Contains(new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.SetupDate, 0), events);
            Assert.True(new FileInfo("METCMonitor.log").Length > logged, "the exchange is in the log while the port is open");
        }

        [Fact]
        public void UnitMessagesArriveAsEventsAndAreAcknowledged()
        {
            foreach (string message in new[] { "insert", "remove", "carderror", "error05", "gatein", "gateout", "paid 1250", "send 01 1A 05" })
                line.Type(message);
            UnitLine.Wait(() => line.Received("<- 02 C0 43 30 0D") == 9);
            Assert.Equal(9, line.Received("<- 02 C0 43 30 0D"));
            // Connecting also raises events, so only the last eight are compared. The frame send
            // 01 1A 05 is unknown and carries its two data bytes as 0x1A05.
            lock (events)
                Assert.Equal(new[] {
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.CardInsert, 0),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.CardRemove, 0),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.CardError, 0),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.Error05, 0),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.GateIn, 0),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.GateOut, 0),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.PaidInfo, 1250),
                    new KeyValuePair<METC.ETCStatus, int>(METC.ETCStatus.UnKnownMessage, 0x1A05) }, events.GetRange(events.Count - 8, 8));
        }

        [Fact]
        public void CardCheckAnswersBothWays()
        {
            Assert.Equal(METC.ETCStatus.NoCard, metc.CardCheck());
            Type("insert", METC.ETCStatus.CardInsert);
            Assert.Equal(METC.ETCStatus.OnCard, metc.CardCheck());
        }

        [Fact]
        public void HistoryIsReadNewestFirstUntilNoMore()
        {
            Assert.Equal(METC.ETCStatus.NoHist, metc.ReadHistory());
            Type("insert", METC.ETCStatus.CardInsert);
            Assert.Equal(METC.ETCStatus.HistAvail, metc.ReadHistory());
            Assert.Equal(METC.ETCStatus.History, metc.ReadHistory());
            Assert.Equal(new DateTime(2014, 6, 12, 18, 30, 5), metc.HistoryData.HistoryDate);
            Assert.Equal(new[] { 2, 201, 1, 101, 1850 }, new[] { metc.HistoryData.inGateGroup, metc.HistoryData.inGateNumber,
                metc.HistoryData.outGateGroup, metc.HistoryData.outGateNumber, metc.HistoryData.cost });
            Assert.Equal(METC.ETCStatus.History, metc.ReadNext());
            // The second sample line has vehicle type 4 and cost 1020.
            Assert.Equal(ETCHistoryData.ETCVehicleType.Midium, metc.HistoryData.VehicleType);
            Assert.Equal(1020, metc.HistoryData.cost);
            Assert.Equal(METC.ETCStatus.NoMore, metc.ReadNext());
        }

        [Fact]
        public void GetPaidInfoAsksForTheLastFare()
        {
            // Paid-info frames of either form whose data is not a number.
            line.Type("send 01 C5 2D 2D 2D 2D 2D 2D");
            // The bytes 2D are not digits, so each of these frames is expected to raise PaidInfoNA
            // with value 0. Waiting for the later paid 980 makes sure both have been handled.
            line.Type("send 02 C5 2D 2D 2D 2D 2D 2D");
            Type("paid 980", METC.ETCStatus.PaidInfo);
            lock (events) Assert.Equal(2, events.FindAll(e => e.Key == METC.ETCStatus.PaidInfoNA && e.Value == 0).Count);
            // Cleared so that 980 can only come from the answer to GetPaidInfo.
            metc.LastCost = 0;
            Assert.Equal(METC.ETCStatus.PaidInfo, metc.GetPaidInfo());
            Assert.Equal(980, metc.LastCost);
        }
    }

    public class METCConnectFailureTests
    {
        [Fact]
        public void OpenPortTimesOutWithNothingOnTheLine()
        {
            using (UnitLine line = new UnitLine())
            {
                METC metc = new METC();
                // With no unit file only socat runs, so nothing answers the open byte.
                Assert.Equal(METC.ETCStatus.TimeOut, metc.OpenPort(line.Host));
                metc.ClosePort();
            }
        }

        [Fact]
        public void OpenPortAcceptsAUnitWithoutSetupDate()
        {
            using (UnitLine line = new UnitLine(UnitLine.SampleUnit.Replace("20140611\n0", "\n0")))
            {
                METC metc = new METC();
                Assert.Equal(METC.ETCStatus.Null, metc.OpenPort(line.Host));
                Assert.Equal("ETC-1000", metc.modelName);
                Assert.Null(metc.setupDate);
                metc.ClosePort();
            }
        }
    }
}
