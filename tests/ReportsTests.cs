/*
 * Checks the service's report queries, Excel data tables and report package against calls built
 * for one customer. Each test makes a Shop on the shared fixture under its own name. Its Call
 * method saves calls with a start, a total time, a chosen answer, a text and an optional closed
 * flag, and its Describe method adds description text. The report methods are then queried over a
 * date window, and the test compares the call IDs returned. Several assertions compare ordered
 * arrays, so they also fix the order in which the service returns rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class ReportsTests
    {
        private readonly ServiceFixture db;
        private readonly ICBInternalService service;

        public ReportsTests(ServiceFixture fixture)
        {
            db = fixture;
            service = fixture.Client();
        }

        /// <summary>
        /// Casting r["CallID"] directly to int throws if a row holds DBNull or another numeric
        /// type. The row order is kept as the service returned it.
        /// </summary>
        private static int[] Ids(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => (int)r["CallID"]).ToArray();
        }

        [Fact]
        public void CallReportLeavesOutCallsOutsideThePeriod()
        {
            Shop shop = new Shop(db, "Report");
            // The window covers exactly one calendar month: end is one second before the next
            // month begins.
            DateTime may = new DateTime(2024, 5, 1), end = may.AddMonths(1).AddSeconds(-1);
            int closed = shop.Call(service, may.AddDays(9), 0.25m, shop.Haifa, "a");
            int open = shop.Call(service, may.AddDays(19), 0.5m, shop.Eilat, "b", false);
            // This call starts 35 days after the start, which is past the month's end, so every
            // query below must leave it out.
            shop.Call(service, may.AddDays(35), 0.5m, shop.Eilat, "c", false);
            shop.Describe(closed, "Early call", "Haifa", "a");

            List<CallsReport> report = service.GetCallReportByCustomerID(shop.Customer, may, end);

            // Only the two calls inside the window come back. The open call is included even
            // though it was never closed.
            Assert.Equal(new[] { closed, open }, report.Select(r => r.ID).OrderBy(i => i));
            CallsReport first = report.Single(r => r.ID == closed);
            // The report row carries the Describe HTML, the operator name built from the shop
            // name, the total time and the department.
            Assert.Equal(new object[] { "<p>Early call</p>", "op-Report", 0.25m, shop.Department }, new object[] { first.HtmlString, first.UserName, first.TotalTime, first.DepartmentID });
            Assert.Equal(new[] { open }, service.GetCallReportByCustomerIDIsNotClose(shop.Customer, may, end).Select(r => r.ID));
            // Passing the closed call's ID as the last call leaves only the calls after it. The
            // open call was never described, so its HtmlString is empty rather than null.
            CallsReport after = service.GetCallReportByCustomerIDAndLastCall(shop.Customer, may, end, closed).Single();
            Assert.Equal(new object[] { open, "", false, 0.5m, may.AddDays(19) }, new object[] { after.ID, after.HtmlString, after.IsNoBilling, after.TotalTime, after.StartDate });
            // Customer 0 gives null, not an empty list.
            Assert.Null(service.GetCallReportByCustomerID(0, may, end));
        }

        [Fact]
        public void LongCallsReportLeavesOutCallsShorterThanTheLimit()
        {
            Shop shop = new Shop(db, "Long");
            DateTime day = new DateTime(2024, 6, 3, 10, 0, 0);
            int open = shop.Call(service, day, 0.5m, shop.Haifa, "30 minutes", false);
            int closed = shop.Call(service, day, 0.25m, shop.Haifa, "15 minutes");
            int brief = shop.Call(service, day, 0.1m, shop.Haifa, "6 minutes");
            // The window runs one hour either side of the calls. The final argument, 10, is the
            // minute limit. Judging by the text labels, TotalTime is in hours: 0.1 is 6 minutes,
            // which falls under the limit, while 0.25 and 0.5 do not.
            Func<int?, bool?, int[]> longCalls = (customer, isClose) =>
                service.GetCallReportByCustomerIDAboveXXXMin(customer, day.AddHours(-1), day.AddHours(1), isClose, 10).Select(r => r.ID).ToArray();

            // A null isClose returns both long calls. Array equality also fixes their order as
            // open first, then closed.
            Assert.Equal(new[] { open, closed }, longCalls(shop.Customer, null));
            Assert.Equal(new[] { closed }, longCalls(shop.Customer, true));
            Assert.Equal(new[] { open }, longCalls(shop.Customer, false));
            // A null customer searches every customer. The brief call must still be left out.
            Assert.Contains(open, longCalls(null, null));
            Assert.DoesNotContain(brief, longCalls(null, null));
        }

        [Fact]
        public void ExcelRowsAndTheReportPackageHoldTheChosenCalls()
        {
            Shop shop = new Shop(db, "Excel");
            DateTime day = new DateTime(2024, 7, 1, 9, 0, 0), end = day.AddDays(1);
            int one = shop.Call(service, day, 0.2m, shop.Haifa, "first");
            int two = shop.Call(service, day.AddHours(1), 0.2m, shop.Eilat, "second");
            int later = shop.Call(service, day.AddDays(3), 0.2m, shop.Eilat, "later");
            shop.Describe(one, "Excel one", "Haifa", "first");
            shop.Describe(two, "Excel two", "Eilat", "second");
            shop.Describe(later, "Excel later", "Eilat", "later");
            // A call of the form's renewed script, with as many questions, gets its own header.
            int renewed = shop.Call(service, day.AddDays(3), 0.2m, shop.Haifa, "renewed");
            // The extra Describe arguments tie the renewed call to a newly inserted, inactive
            // CallScripts row of the same form.
            shop.Describe(renewed, "Excel renewed", "Haifa", "renewed", 0, shop.Id("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 0)", shop.Form), "T");

            // An empty first argument and 0 as the last call return the calls in the one-day
            // window. The later call starts three days in, so it falls outside.
            Assert.Equal(new[] { one, two }, Ids(service.GetCallForExel("", shop.Customer, day, end, 0)));
            // Passing the first call's ID as the last call leaves only the call after it.
            Assert.Equal(new[] { two }, Ids(service.GetCallForExel("", shop.Customer, day, end, one)));
            // The comma-separated ID list decides the rows here: the later call comes back even
            // though it starts after end.
            DataTable admin = service.GetCallDetailsAdminForExel(one + "," + later, shop.Customer, day, end);
            Assert.Equal(new[] { one, later }, Ids(admin));
            Assert.Equal("Excel form", admin.Rows[0]["FormName"]);
            // ExelString is checked only for the quoted CallDetails pair that Describe put there.
            Assert.Contains("\"CallDetails\":\"Haifa\"", (string)admin.Rows[0]["ExelString"]);

            List<CallsReport> report = service.GetCallReportByCustomerID(shop.Customer, day, day.AddDays(5));
            Customer customer = new Customer { ID = shop.Customer };
            // The package is asked for message type 1, with three of the calls chosen from a
            // five-day report.
            MessagesQueue package = service.GenerateMessageQueueToFaxAndMail(1, "boss@excel.example", new List<int> { one, later, renewed }, customer, report);

            Assert.StartsWith("File Path: run/files/CallReport/" + shop.Customer + "/", package.MsgValue);
            // After the prefix, MsgValue holds '#'-separated paths relative to the repository. The
            // first is the HTML report and the second is the rows file.
            string[] files = package.MsgValue.Substring("File Path: ".Length).Split('#');
            string html = File.ReadAllText(Path.Combine(ServiceFixture.Repo, files[0]));
            Assert.Contains("Excel one", html);
            Assert.Contains("Excel later", html);
            // The second call was not among the chosen IDs, so the HTML leaves it out even though
            // the report list contains it.
            Assert.DoesNotContain("Excel two", html);
            string[][] rows = Shop.Rows(files[1]);
            // The header names question columns. The two calls of the original script follow it,
            // with fixed "date" and "time" cells.
            Assert.Equal(new[] { "Q1", "Q2", "Q3", "Q4", "Q6", "Q10" }, rows[0]);
            Assert.Equal(new[] { one.ToString(), "date", "time", "Dana Levi", "Haifa", "first" }, rows[1]);
            Assert.Equal(new[] { later.ToString(), "date", "time", "Dana Levi", "Eilat", "later" }, rows[2]);
            // The renewed-script call starts a new block with its own header row, "T1", so the
            // file has five rows in all.
            Assert.Equal(new[] { "T1", renewed.ToString() }, new[] { rows[3][0], rows[4][0] });
            Assert.Equal(5, rows.Length);
            ContactMessagesQueue to = package.ContactMessagesQueues.Single();
            // A single recipient is expected, with status 1 and contact type 4.
            Assert.Equal(new object[] { "boss@excel.example", 1, 4 }, new object[] { to.SendTo, to.StatusID, to.ContactType });
            // The report folder must exist only under run/files/CallReport, never at the
            // filesystem root.
            Assert.False(Directory.Exists("/" + shop.Customer));
            // For message type 3 the package comes back with no MsgValue.
            Assert.Null(service.GenerateMessageQueueToFaxAndMail(3, "boss@excel.example", new List<int> { one }, customer, report).MsgValue);
        }
    }
}
