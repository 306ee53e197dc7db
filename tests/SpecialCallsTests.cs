/*
 * Exercises special calls, call recordings and the operators' time clock against the service and
 * its database. Special calls get their times from call-centre data, either when they are saved or
 * later in SpecialCallProccess. Recordings are fetched by URL and exposed as listen links.
 * Clocking in, clocking out and breaks are written locally and to an external time-clock log file
 * that the tests read back. Each time-clock test picks a random user ID so rows from earlier runs
 * don't match.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>Special calls (J36), call recordings (J37) and the operators' time clock (J41).</summary>
    [Collection("service")]
    public class SpecialCallsTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public SpecialCallsTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        /// <summary>
        /// Runs a scalar query through the fixture and returns it as a string, so a SQLite
        /// concatenation can be checked in one assertion.
        /// </summary>
        private string Row(string sql, params object[] values)
        {
            return Convert.ToString(fixture.Sql(sql, values));
        }

        [Fact]
        public void SpecialCallsTakeTheirTimesFromTheCallCentre()
        {
            // Calls 1001 to 1004 are in stubs/EasyRunCalls.xml; 1004 has no end time.
            service.SaveSpecialCall(new SpecialCall { CallType = 2, CallCenterID = 1001 });
            // An ID with no call-centre record leaves no row, as the count below checks.
            service.SaveSpecialCall(new SpecialCall { CallType = 2, CallCenterID = 987654 });
            // Type 1 calls are stored at once with a fixed early start time and are filled in only
            // when SpecialCallProccess runs.
            service.SaveSpecialCall(new SpecialCall { CallType = 1, CallCenterID = 1002, CallID = 7001 });
            service.SaveSpecialCall(new SpecialCall { CallType = 1, CallCenterID = 1003, CallID = 7002 });
            service.SaveSpecialCall(new SpecialCall { CallType = 1, CallCenterID = 1004, CallID = 7003 });
            // Concatenates the fields so one string checks them all; a start of 10:00:00 and an
            // end of 10:03:30 give a duration of 00:03:30 and IsDone 1.
            const string times = "SELECT StartTime || ' ' || EndTime || ' ' || DurationTime || ' ' || IsDone FROM SpecialCalls WHERE CallCenterID = @p0";
            Assert.Equal("2024-03-01 10:00:00 2024-03-01 10:03:30 00:03:30 1", Row(times, 1001));
            Assert.Equal("0", Row("SELECT COUNT(*) FROM SpecialCalls WHERE CallCenterID = 987654"));
            Assert.StartsWith("1999-01-01", Row("SELECT StartTime || ' ' || IsDone FROM SpecialCalls WHERE CallCenterID = 1002"));

            Assert.True(service.SpecialCallProccess());
            Assert.Equal("2024-03-01 11:15:00 2024-03-01 11:27:45 00:12:45 1", Row(times, 1002));
            Assert.Equal("2024-03-02 08:59:10 2024-03-02 09:00:05 00:00:55 1", Row(times, 1003));
            // Call 1004 has no end time, so processing removes its row instead of completing it.
            Assert.Equal("0", Row("SELECT COUNT(*) FROM SpecialCalls WHERE CallCenterID = 1004"));

            int on = Convert.ToInt32(fixture.Sql("INSERT INTO SpecialCallsStatus (IsActive) VALUES (1); SELECT last_insert_rowid()"));
            int off = Convert.ToInt32(fixture.Sql("INSERT INTO SpecialCallsStatus (IsActive) VALUES (0); SELECT last_insert_rowid()"));
            // Only status rows with IsActive set are listed.
            int[] listed = service.GetSpecialCall().Select(s => s.ID).ToArray();
            Assert.Contains(on, listed);
            Assert.DoesNotContain(off, listed);
        }

        [Fact]
        public void RecordingsAreDownloadedAndCallsGetTheirAudioLinks()
        {
            string name = "rec-" + Guid.NewGuid().ToString("N") + ".mp3";
            // Arbitrary bytes; the download below must return them unchanged.
            byte[] audio = { 0x49, 0x44, 0x33, 7, 8, 9 };
            File.WriteAllBytes(Path.Combine(ServiceFixture.Repo, "run/standin/recordings", name), audio);

            // The listen link is built from the call ID and the file name.
            string url = service.DownLoadFileListen(4242, "http://127.0.0.1:18090/recordings/" + name);
            Assert.Equal("http://127.0.0.1:18090/listen/4242/" + name, url);
            Assert.Equal(audio, new System.Net.WebClient().DownloadData(url));
            // A missing file and a file that is not an mp3 both yield an empty string.
            Assert.Equal("", service.DownLoadFileListen(4242, "http://127.0.0.1:18090/recordings/missing-" + name));
            Assert.Equal("", service.DownLoadFileListen(4242, "http://127.0.0.1:18090/recordings/notes.txt"));

            int withAudio = Convert.ToInt32(fixture.Sql("INSERT INTO Calls (CallCenterID) VALUES (1001); SELECT last_insert_rowid()"));
            int noAudio = Convert.ToInt32(fixture.Sql("INSERT INTO Calls (CallCenterID) VALUES (1003); SELECT last_insert_rowid()"));
            // AudioUrlProsses returns an empty string here. It sets the audio link only for calls
            // whose centre ID has a recording, so 1001 gets one and 1003 does not.
            Assert.Equal("", service.AudioUrlProsses());
            Assert.Equal("http://127.0.0.1:18090/recordings/1001.mp3", Row("SELECT CallCenterAudioLink FROM Calls WHERE ID = @p0", withAudio));
            Assert.Equal("", Row("SELECT CallCenterAudioLink FROM Calls WHERE ID = @p0", noAudio));
        }

        [Fact]
        public void ClockingInThenOutLeavesOneClosedEntry()
        {
            // Random.Next excludes the upper bound, so IDs fall between 100000 and 899999.
            int user = new Random().Next(100000, 900000);
            Assert.True(service.SetHoursReporting2User(user, 101, false, "Dana"));
            int? open = service.GetOpenTimeEntry2User(user);
            Assert.NotNull(open);
            // The open entry's start time must lie within the last two minutes, with one minute of
            // slack for clock differences.
            Assert.InRange(service.GetTimeEntry2User(user).Value, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));

            Assert.True(service.SetHoursReporting2User(user, 101, true, "Dana"));
            Assert.Null(service.GetOpenTimeEntry2User(user));
            Assert.Null(service.GetTimeEntry2User(user));
            // After clocking out there is exactly one row, the one opened above, and it has an end
            // date.
            Assert.Equal(open + " 1", Row("SELECT group_concat(ID) || ' ' || COUNT(EndDate) FROM UsersHoursReportings WHERE UserID = @p0", user));
            // The log holds an in event then an out event, both carrying external user ID 5001 for
            // tag 101.
            Assert.Equal("0,1 5001", Row("SELECT group_concat(IsOut) || ' ' || max(MeckanoUserID) FROM LogsHoursReporting WHERE UserID = @p0", user));
            string[] entries = File.ReadAllLines(Path.Combine(ServiceFixture.Repo, "run/standin/meckano-entries.log"));
            Assert.Contains(entries, l => l.Contains("\"kind\":\"times-entries\",\"workerTag\":101,\"isOut\":true"));

            // An unknown tag and a missing tag fail with different service messages and leave no
            // entry open.
            FaultException unknown = Assert.Throws<FaultException>(() => service.SetHoursReporting2User(user, 999, false, "Nobody"));
            Assert.Contains("שגיאה בדיווח - נא לנסות שוב", unknown.Message);
            FaultException noTag = Assert.Throws<FaultException>(() => service.SetHoursReporting2User(user, null, false, "Nobody"));
            Assert.Contains("לא הוגדר תג עובד", noTag.Message);
            Assert.Null(service.GetOpenTimeEntry2User(user));
        }

        [Fact]
        public void BreaksAreRecordedAtTheTimeClockAndLocally()
        {
            int user = new Random().Next(100000, 900000);
            Assert.True(service.SetBreakHours2User(user, 102, true, "Yossi"));
            Assert.True(service.SetBreakHours2User(user, 102, false, "Yossi"));
            // Unlike clocking in, an unknown tag here returns false instead of throwing, and
            // nothing is recorded for it.
            Assert.False(service.SetBreakHours2User(user, 999, true, "Nobody"));

            Assert.Equal("1,0 102", Row("SELECT group_concat(OnBreak) || ' ' || max(WorkerTag) FROM UsersBreaksReportings WHERE UserID = @p0", user));
            string[] entries = File.ReadAllLines(Path.Combine(ServiceFixture.Repo, "run/standin/meckano-entries.log"));
            Assert.Contains(entries, l => l.Contains("\"kind\":\"breaks\",\"workerTag\":102,\"onBreak\":true"));
            Assert.Contains(entries, l => l.Contains("\"kind\":\"breaks\",\"workerTag\":102,\"onBreak\":false"));
            Assert.DoesNotContain(entries, l => l.Contains("\"workerTag\":999"));
        }
    }
}
