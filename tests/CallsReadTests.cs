/*
 * Covers reading saved calls and what the service derives from them: calls by department and ID,
 * the done flag, descriptions in SMS, HTML and text forms, portal and dashboard lists, and
 * rewriting decimal hours. CallSeed writes a customer, department, form, active script, questions
 * and answers as raw rows, so tests know every ID. Its Call method turns "question=answer" strings
 * into an unsaved Call whose steps point at those rows. Tests save calls through the client,
 * usually generate their descriptions, and then check the reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// A customer with a department and a form whose active script asks the given questions, put in
    /// as plain rows: "Color?=Red|Blue" is a choice question with its answers, "Notes:21" a question
    /// of that type (21-28 are free text, 23 a phone) with one empty answer slot.
    /// </summary>
    internal sealed class CallSeed
    {
        /// <summary>
        /// IDs of the seeded rows, set by the constructor and used by Call to fill in steps.
        /// </summary>
        public int Customer, Department, Form, Script;
        /// <summary>
        /// Question is keyed by question text. Answer is keyed by "text=answer" for choice
        /// questions and by the bare text for typed ones. For example, "Color?=Red|Blue" gives keys
        /// "Color?=Red" and "Color?=Blue", while "Notes:21" gives "Notes".
        /// </summary>
        public readonly Dictionary<string, int> Question = new Dictionary<string, int>(), Answer = new Dictionary<string, int>();

        public CallSeed(ServiceFixture db, string name, params string[] questions)
        {
            Customer = Id(db, "INSERT INTO Customers (Title, IsActive) VALUES (@p0, 1)", name);
            Department = Id(db, "INSERT INTO Departments (CustomerID, Name, IsActive) VALUES (@p0, @p1, 1)", Customer, name + " dept");
            Form = Id(db, "INSERT INTO Sheets (Name, IsActive) VALUES (@p0, 1)", name + " form");
            Script = Id(db, "INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 1)", Form);
            foreach (string spec in questions)
            {
                // Splitting on both separators leaves the question text in parts[0] and either the
                // answer list or the type number in parts[1]. A question text containing '=' or
                // ':' would be cut apart.
                string[] parts = spec.Split('=', ':');
                // A spec is typed only when it contains ':'; "Notes:21" yields type 21.
                int? type = spec.Contains(":") ? int.Parse(parts[1]) : (int?)null;
                if (type != null)
                {
                    // INSERT OR IGNORE lets several seeds use the same type ID without a
                    // duplicate-key failure. The name is built in SQL, for example 'type 21'.
                    db.Sql("INSERT OR IGNORE INTO QuestionTypes (ID, Name) VALUES (@p0, 'type ' || @p0)", type);
                }
                int text = Id(db, "INSERT INTO idxQuestions (txtValue) VALUES (@p0)", parts[0]);
                int question = Question[parts[0]] = Id(db, "INSERT INTO Questions (CallScriptID, ValueID, TypeID, IsActive) VALUES (@p0, @p1, @p2, 1)", Script, text, type);
                // A typed question gets one answer with empty text; a choice question gets one
                // answer per '|' piece.
                foreach (string answer in type != null ? new[] { "" } : parts[1].Split('|'))
                {
                    int value = Id(db, "INSERT INTO idxAnswers (txtValue) VALUES (@p0)", answer);
                    Answer[parts[0] + (type != null ? "" : "=" + answer)] = Id(db, "INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, @p1)", question, value);
                }
            }
        }

        public static int Id(ServiceFixture db, string insert, params object[] values)
        {
            // Values bind to @p0, @p1 and so on in order, and the appended SELECT returns the
            // inserted row's ID.
            return Convert.ToInt32(db.Sql(insert + "; SELECT last_insert_rowid()", values));
        }

        /// <summary>An open call of three minutes with one step per "question=answer".</summary>
        public Call Call(DateTime start, params string[] answers)
        {
            // Three minutes is 3/60 = 0.05 of an hour, which matches TotalTime.
            Call call = new Call { DepartmentID = Department, StartDate = start, EndTime = start.AddMinutes(3), TotalTime = 0.05m, UserID = 1, IsClose = false };
            foreach (string pair in answers)
            {
                string[] qa = pair.Split('=');
                // A question counts as free when its bare text is an Answer key. Its text after
                // '=' then goes to FreeAnswerDetails and the single empty slot is used. Otherwise
                // the whole pair such as "Color?=Red" picks the answer, and an unknown pair throws
                // KeyNotFoundException.
                bool free = Answer.ContainsKey(qa[0]);
                // StepNumber is the start plus one second for each step already added, so steps
                // keep the order they were given in.
                call.CallSteps.Add(new CallStep
                {
                    FormID = Form, CallScriptID = Script, QuestionID = Question[qa[0]], StepNumber = start.AddSeconds(call.CallSteps.Count),
                    AnswerID = free ? Answer[qa[0]] : Answer[pair], FreeAnswerDetails = free ? qa[1] : null
                });
            }
            return call;
        }
    }

    [Collection("service")]
    public class CallsReadTests
    {
        private readonly ServiceFixture db;
        private readonly ICBInternalService service;

        public CallsReadTests(ServiceFixture fixture)
        {
            db = fixture;
            service = fixture.Client();
        }

        /// <summary>
        /// Saves the call and then generates its descriptions; the portal and dashboard tests save
        /// their calls through here.
        /// </summary>
        private int Described(Call call)
        {
            int id = service.SaveCall(call);
            service.GenerateXmlStringToCallIsNotClose(id);
            return id;
        }

        [Fact]
        public void CallsAreReadByDepartmentAndIdAndFlaggedDone()
        {
            CallSeed s = new CallSeed(db, "Read co", "Color?=Red|Blue", "Notes:21");
            DateTime day = new DateTime(2031, 3, 10, 9, 0, 0);
            int first = service.SaveCall(s.Call(day, "Color?=Red", "Notes=first note"));
            int second = service.SaveCall(s.Call(day.AddHours(2), "Color?=Blue"));
            service.SaveCall(s.Call(day.AddMinutes(-1), "Color?=Red"));
            service.SaveCall(s.Call(day.AddDays(1), "Color?=Red"));

            Call[] calls = service.GetCallsByCustomer(s.Department, day, day.AddDays(1));
            Assert.Equal(new[] { first, second }, calls.Select(c => c.ID));
            Assert.Equal("first note", calls[0].CallSteps.Single(st => st.QuestionID == s.Question["Notes"]).FreeAnswerDetails);
            // Department 0 answers null, not an empty array.
            Assert.Null(service.GetCallsByCustomer(0, day, day.AddDays(1)));

            Call shallow = service.GetCallsByID(second);
            Assert.Equal("Read co", shallow.Department.Customer.Title);
            Assert.Empty(shallow.CallSteps);
            CallStep color = service.GetCallsByID2(second).CallSteps.Single();
            Assert.Equal("Color?", color.Question.idxQuestion.txtValue);
            Assert.Equal("Blue", color.QuestionAnswer.idxAnswer.txtValue);
            Assert.Equal("Read co form", color.Question.CallScript.Form.Name);
            Assert.Null(service.GetCallsByID(-1));

            service.SetCallsIsdone(first, true);
            Assert.True(service.GetCallsByID(first).IsDone);
            service.SetCallsIsdone(first, false);
            Assert.False(service.GetCallsByID(first).IsDone);
        }

        [Fact]
        public void DescriptionsOfAnOpenCallAreGeneratedRenderedAndSaved()
        {
            CallSeed s = new CallSeed(db, "Desc co", "Color?=Red|Blue", "Notes:21", "Size?=S|L");
            int id = Described(s.Call(new DateTime(2031, 3, 11, 10, 0, 0), "Color?=Blue", "Notes=Call back at noon", "Size?=L"));
            // Generating a second time still leaves exactly one description for the call, as
            // Single below requires.
            service.GenerateXmlStringToCallIsNotClose(id);

            CallDescription d = service.getcalldesc().Single(x => x.CallID == id);
            Assert.Equal(new int?[] { s.Customer, s.Department }, new[] { d.CustomerID, d.DepartmentID });
            // SmsString holds the answer texts one per line in step order, free text included.
            Assert.Equal(new[] { "Blue", "Call back at noon", "L" }, d.SmsString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Contains("<td>Call back at noon</td>", d.HtmlString);
            Assert.Contains("Desc co form", d.HtmlString);
            Assert.Contains("Notes", d.CallString);
            // CallString puts this prefix before the free answer text.
            Assert.Contains("פונה: Call back at noon", d.CallString);
            // Rendering the stored XmlString again reproduces each stored string exactly.
            Assert.Equal(d.SmsString, service.GetCallDescriptionToSMS(d.XmlString));
            Assert.Equal(d.HtmlString, service.GetCallDescriptionToHtml(d.XmlString));
            Assert.Equal(d.CallString, service.GetCallDescriptionToString(d.XmlString));
            // Blank XML renders as an empty string.
            Assert.Equal("", service.GetCallDescriptionToSMS(" "));

            d.MarkAsModified();
            d.CallString = "Edited by hand";
            service.savecalldesc(d);
            // The far-off CallID makes this an insert of a new description.
            service.savecalldesc(new CallDescription { CallID = id + 100000, CallString = "Added by hand" });
            List<CallDescription> all = service.getcalldesc();
            Assert.Equal("Edited by hand", all.Single(x => x.CallID == id).CallString);
            Assert.Equal("Added by hand", all.Single(x => x.CallID == id + 100000).CallString);
        }

        [Fact]
        public void PortalListsCallMessagesWithinTheDates()
        {
            CallSeed s = new CallSeed(db, "Portal co", "Color?=Red|Blue");
            // An inactive department of the same customer; one call is moved into it.
            int closedDept = CallSeed.Id(db, "INSERT INTO Departments (CustomerID, Name, IsActive) VALUES (@p0, 'closed', 0)", s.Customer);
            DateTime day = new DateTime(2031, 4, 1, 8, 0, 0), to = day.AddDays(1);
            int early = Described(s.Call(day, "Color?=Red"));
            int late = Described(s.Call(day.AddHours(5), "Color?=Blue"));
            Call inClosed = s.Call(day.AddHours(3), "Color?=Red");
            inClosed.DepartmentID = closedDept;
            int other = Described(inClosed);
            Described(s.Call(day.AddMinutes(-1), "Color?=Red"));
            Described(s.Call(to, "Color?=Red"));

            // Messages by department come newest first and descriptions oldest first. Calls a
            // minute before day and exactly at to are left out.
            Assert.Equal(new[] { late, early }, service.GetCallsMessagesByDepartmentID(s.Department, day, to).Select(m => m.CallID));
            Assert.Equal(new[] { early, late }, service.GetCallsDescriptionByDepartmentID(s.Department, day, to).Select(m => m.CallID));
            Assert.Equal(new[] { late, other, early }, service.GetCallsMessagesByCustomerID(s.Customer, day, to).Select(m => m.CallID));
            CustomerCallsMessagesManager[] active = service.GetCallsDescriptionByCustomerID(s.Customer, day, to);
            Assert.Equal(new[] { late, early }, active.Select(m => m.CallID));
            Assert.Contains("פונה: Blue", active[0].MessageInformation);
            Assert.Equal(new[] { s.Customer, s.Department }, new[] { active[0].customerID, active[0].DepartmentID });
            // MessageDate carries the call's start time.
            Assert.Equal(day.AddHours(5), active[0].MessageDate);

            int none = CallSeed.Id(db, "INSERT INTO Customers (Title, IsActive) VALUES ('No calls co', 1)");
            Assert.Empty(service.GetCallsMessagesByCustomerID(none, day, to));
            Assert.Empty(service.GetCallsDescriptionByCustomerID(none, day, to));
            Assert.Null(service.GetCallsMessagesByDepartmentID(0, day, to));
        }

        [Fact]
        public void DashboardCountsTheCustomersCallsPerFormAndDay()
        {
            CallSeed s = new CallSeed(db, "Dash co", "Color?=Red|Blue");
            // The window is today, so the call 40 days back falls outside it.
            DateTime from = DateTime.Today, to = from.AddDays(1);
            int a = Described(s.Call(from.AddMinutes(1), "Color?=Red"));
            int b = Described(s.Call(from.AddMinutes(2), "Color?=Blue"));
            Described(s.Call(from.AddDays(-40), "Color?=Red"));
            // A done call is still counted; the feed reports it through IsDone.
            service.SetCallsIsdone(b, true);

            Dashbord form = service.GetCountFormsForDashBoard(s.Customer, from, to).Single();
            // Value is the count as a string, here "2".
            Assert.Equal(new object[] { "Dash co form", "2", s.Form }, new object[] { form.Name, form.Value, form.FormID });
            Dashbord perDay = service.GetCountCallsForDashBoard(s.Customer, from, to).Single();
            // The per-day row carries the day of the month in FormID.
            Assert.Equal(new object[] { "2", from.Day }, new object[] { perDay.Value, perDay.FormID });

            CustomerCallsMessagesManager[] feed = service.GetCallsDescriptionByCustomerIDForDashBoard(s.Customer, from, to);
            // The feed mixes call rows, which have MessageDuration >= 0, with rows tagged by
            // negative MessageDuration values that the test picks out one by one.
            CustomerCallsMessagesManager[] calls = feed.Where(m => m.MessageDuration >= 0).ToArray();
            Assert.Equal(new[] { b, a }, calls.Select(m => m.CallID));
            Assert.Equal(new[] { true, false }, calls.Select(m => m.IsDone));
            // In call rows of this feed, customerID holds the form ID.
            Assert.Equal(s.Form, calls[0].customerID);
            Assert.Contains("פונה: Blue", calls[0].MessageInformation);
            CustomerCallsMessagesManager totals = feed.Single(m => m.MessageDuration == -999);
            // The row tagged -999 holds 2 in CallID, DepartmentID and customerID.
            Assert.Equal(new[] { 2, 2, 2 }, new[] { totals.CallID, totals.DepartmentID, totals.customerID });
            // Each of these three tags marks one row per form, carrying 2, the form ID and the
            // form name.
            foreach (decimal tag in new[] { -1111m, -7777m, -3030m })
            {
                CustomerCallsMessagesManager perForm = feed.Single(m => m.MessageDuration == tag);
                Assert.Equal(new object[] { 2, s.Form, "Dash co form" }, new object[] { perForm.DepartmentID, perForm.customerID, perForm.MessageInformation });
            }
            CustomerCallsMessagesManager day = feed.Single(m => m.MessageDuration == -301301);
            // The -301301 row holds the day of the month, the day's date and the count as a string
            // in AudioLink.
            Assert.Equal(new object[] { from.Day, from, "2" }, new object[] { day.CallID, day.MessageDate, day.AudioLink });

            int none = CallSeed.Id(db, "INSERT INTO Customers (Title, IsActive) VALUES ('Quiet co', 1)");
            Assert.Empty(service.GetCountFormsForDashBoard(none, from, to));
            // A customer with no calls still gets the -999 row, and nothing else.
            Assert.Equal(new[] { -999m }, service.GetCallsDescriptionByCustomerIDForDashBoard(none, from, to).Select(m => m.MessageDuration));
            // Customer 0 gets a single row whose Value is empty.
            Assert.Equal("", service.GetCountCallsForDashBoard(0, from, to).Single().Value);
        }

        [Fact]
        public void DecimalHoursOfCallsAreRewrittenAsHoursAndMinutes()
        {
            CallSeed s = new CallSeed(db, "Hours co", "Color?=Red");
            Call call = s.Call(new DateTime(2031, 5, 2, 9, 0, 0), "Color?=Red");
            // The rewrite turns the fraction of an hour into minutes: 2.75 becomes 2.45 because
            // 0.75 h is 45 minutes, and 1.05 becomes 1.03 because 0.05 h is 3 minutes.
            call.TotalTime = 2.75m;
            call.CallTime = 1.05m;
            int id = service.SaveCall(call);

            // In a domain of its own, so that it reads the tests' config whatever the test host did with it.
            string bin = Path.GetDirectoryName(typeof(CallsReadTests).Assembly.Location);
            AppDomain domain = AppDomain.CreateDomain("in-process", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "Tests.dll.config") });
            // DataDirectory is the AppDomain data key that ADO.NET substitutes for
            // |DataDirectory|; here it is set to the repository's run folder.
            domain.SetData("DataDirectory", Path.Combine(ServiceFixture.Repo, "run"));
            domain.DoCallBack(ConvertInProcess);
            AppDomain.Unload(domain);

            // Reading back through the client shows the rows that the in-domain call rewrote.
            Call read = service.GetCallsByID(id);
            Assert.Equal(new[] { 2.45m, 1.03m }, new[] { read.TotalTime, read.CallTime });
        }

        /// <summary>
        /// A static method lets DoCallBack run it in the other domain without marshalling an
        /// instance of the test class.
        /// </summary>
        private static void ConvertInProcess()
        {
            new CBInternalService().convertecimalTotime();
        }
    }
}
