/*
 * Tests the distribution side of the service: how closed calls and queued messages are routed to
 * email, SMS and fax queues, to API URLs, and to HTML and Excel reports. Shop seeds a complete
 * customer as plain rows and saves calls through the service. Describe adds the stored description
 * that batch runs read, Receive drains a local message queue, and Rows and FirstCells read the
 * produced workbooks back. Each test seeds first, then triggers a service run, then inspects queue
 * messages and the files they name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.ServiceModel;
using CallBizDTO;
using HelperCommon;
using NPOI.XSSF.UserModel;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// A customer with a department, a form and its active call script (a choice question "City" with
    /// answers Haifa and Eilat, a free-text question "Note") and an operator, seeded as plain rows.
    /// </summary>
    internal class Shop
    {
        private readonly ServiceFixture db;
        /// <summary>
        /// Ids of the seeded rows, set once in the constructor and read by the tests.
        /// </summary>
        public int Customer, Department, Form, Script, User, City, Note, Haifa, Eilat;

        public Shop(ServiceFixture db, string name)
        {
            this.db = db;
            // SubscriberNum, "S-" plus the name, is what the API URL reports as sub.
            Customer = Id("INSERT INTO Customers (Title, SubscriberNum, IsActive, SendExcel, CompanyID) VALUES (@p0, @p1, 1, 1, 1)", name, "S-" + name);
            Department = Id("INSERT INTO Departments (CustomerID, Name, IsActive) VALUES (@p0, 'Desk', 1)", Customer);
            Form = NewForm(name + " form");
            Script = Id("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 1)", Form);
            // These rows have fixed ids and are shared by every Shop; INSERT OR IGNORE lets later
            // shops reuse them instead of failing on the key. Types 1 and 21 are the ones City and
            // Note use below.
            db.Sql("INSERT OR IGNORE INTO QuestionTypes (ID, Name) VALUES (1, 'Choice'), (21, 'Free text'); INSERT OR IGNORE INTO idxAnswers (ID, txtValue) VALUES (27, 'Free answer'); INSERT OR IGNORE INTO Companies (ID, DistributionName) VALUES (1, 'Company')");
            City = Question("City", 1);
            Note = Question("Note", 21);
            Haifa = Answer(City, "Haifa");
            Eilat = Answer(City, "Eilat");
            User = Id("INSERT INTO Users (Username, FirstName, LastName, IsActive) VALUES (@p0, 'Dana', 'Levi', 1)", "op-" + name);
        }

        public int Id(string sql, params object[] values)
        {
            // Same pattern as Insert in the customer tests: the appended query returns the id of
            // the batch's last insert.
            return Convert.ToInt32(db.Sql(sql + "; SELECT last_insert_rowid()", values));
        }

        public int NewForm(string name)
        {
            // Each new form gets its own new category under the shop's department, so two forms
            // never share a category.
            int category = Id("INSERT INTO Categories (DepartmentID, Name, IsActive) VALUES (@p0, 'Main', 1)", Department);
            return Id("INSERT INTO Sheets (CategoryID, Name, IsActive) VALUES (@p0, @p1, 1)", category, name);
        }

        public int Question(string text, int type)
        {
            int value = Id("INSERT INTO idxQuestions (txtValue) VALUES (@p0)", text);
            return Id("INSERT INTO Questions (CallScriptID, ValueID, TypeID, IsActive) VALUES (@p0, @p1, @p2, 1)", Script, value, type);
        }

        public int Answer(int question, string text)
        {
            // The inner Id runs first as a call argument, so the answer text row exists before the
            // QuestionAnswers row refers to it.
            return Id("INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, @p1)", question, Id("INSERT INTO idxAnswers (txtValue) VALUES (@p0)", text));
        }

        /// <summary>Saves a new call through SaveCall with City and Note answered.</summary>
        public int Call(ICBInternalService service, DateTime start, decimal hours, int answer, string note, bool close = true)
        {
            // The end time is start plus the given hours, and TotalTime is the same hours. Remark
            // holds the caller number that the API URL reports as phone.
            Call call = new Call { DepartmentID = Department, UserID = User, StartDate = start, EndTime = start.AddHours((double)hours), TotalTime = hours, IsClose = close, IsNoBilling = false, Remark = "0521234567" };
            call.CallSteps.Add(new CallStep { FormID = Form, CallScriptID = Script, QuestionID = City, AnswerID = answer, StepNumber = start });
            // Note is answered by free text only, with no AnswerID.
            call.CallSteps.Add(new CallStep { FormID = Form, CallScriptID = Script, QuestionID = Note, FreeAnswerDetails = note, StepNumber = start });
            return service.SaveCall(call);
        }

        /// <summary>
        /// The description the closing pipeline keeps: HTML, SMS text and the Excel data
        /// "FormID^@^CallScriptID^@^json", whose columns 5, 7, 8 and 9 the workbooks leave out.
        /// The form and script default to the shop's own; questions are named question + number.
        /// </summary>
        public void Describe(int call, string text, string city, string note, int form = 0, int script = 0, string question = "Q")
        {
            // Ten cells: 1 is the call id, 6 the city, 10 the note, and the rest placeholders.
            // Traced with the default Q prefix, the third JSON entry is ID 3, QuestionText Q3,
            // CallDetails time.
            string[] cells = { call.ToString(), "date", "time", "Dana Levi", "-", city, "-", "-", "-", note };
            string json = "[" + string.Join(",", cells.Select((c, i) => "{\"ID\":" + (i + 1) + ",\"QuestionText\":\"" + question + (i + 1) + "\",\"CallDetails\":\"" + c + "\"}")) + "]";
            // @p3 fills the HTML, SMS and call strings alike. The Excel string takes the given
            // form and script, or the shop's own when they are 0.
            db.Sql("INSERT INTO CallDescriptions (CallID, CustomerID, DepartmentID, HtmlString, SmsString, CallString, ExelString) VALUES (@p0, @p1, @p2, @p3, @p3, @p3, @p4)",
                call, Customer, Department, "<p>" + text + "</p>", (form == 0 ? Form : form) + "^@^" + (script == 0 ? Script : script) + "^@^" + json);
        }

        public static List<QueueMessage> Receive(string queue, Func<QueueMessage, bool> mine)
        {
            // Opens a private queue on the local machine with an XML formatter for QueueMessage.
            MessageQueue q = new MessageQueue(@".\private$\" + queue) { Formatter = new XmlMessageFormatter(new[] { typeof(QueueMessage) }) };
            List<QueueMessage> list = new List<QueueMessage>();
            try
            {
                while (true)
                {
                    // Receive waits up to two seconds; when the queue stays empty it throws
                    // MessageQueueException, which ends the loop. Messages that don't match mine
                    // are still read and dropped, so no test sees another's leftovers.
                    QueueMessage m = (QueueMessage)q.Receive(TimeSpan.FromSeconds(2)).Body;
                    if (mine(m))
                    {
                        list.Add(m);
                    }
                }
            }
            catch (MessageQueueException)
            {
            }
            return list;
        }

        public static string[][] Rows(string workbook)
        {
            using (FileStream file = File.OpenRead(Path.Combine(ServiceFixture.Repo, workbook)))
            {
                var sheet = new XSSFWorkbook(file).GetSheetAt(0);
                // Reads every row from 0 to LastRowNum of the first sheet as strings, with the
                // path taken relative to the repository root.
                return Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => sheet.GetRow(r).Cells.Select(c => c.StringCellValue).ToArray()).ToArray();
            }
        }

        /// <summary>Each sheet's name followed by the first cell of each of its rows.</summary>
        public static string[][] FirstCells(string workbook)
        {
            // Each result array starts with the sheet name and continues with column A of every
            // row, so header rows and call ids of each sheet can be compared together.
            using (FileStream file = File.OpenRead(Path.Combine(ServiceFixture.Repo, workbook)))
            {
                var book = new XSSFWorkbook(file);
                return Enumerable.Range(0, book.NumberOfSheets).Select(book.GetSheetAt)
                    .Select(s => new[] { s.SheetName }.Concat(Enumerable.Range(0, s.LastRowNum + 1).Select(r => s.GetRow(r).GetCell(0).StringCellValue)).ToArray()).ToArray();
            }
        }
    }

    [Collection("service")]
    public class DistributionTests
    {
        private readonly ServiceFixture db;
        private readonly ICBInternalService service;

        public DistributionTests(ServiceFixture fixture)
        {
            db = fixture;
            service = fixture.Client();
        }

        private int Product(int distribution)
        {
            // Only the Distribution value varies; the tests keep the returned ids as their email
            // or sms products.
            return Convert.ToInt32(db.Sql("INSERT INTO Products (IsActive, Distribution) VALUES (1, @p0); SELECT last_insert_rowid()", distribution));
        }

        private void Distribute(Shop shop, int product, string to, int form, bool empty = false)
        {
            // One active distribution on a fresh CustomerProducts row, for one active form; empty
            // sets IsSendEmptyEmail.
            CustomerDistribution d = new CustomerDistribution { CustomerID = shop.Customer, DistributionValue = to, IsActive = true, IsOnline = false, IsSendEmptyEmail = empty };
            d.CustomerProductID = shop.Id("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, @p1, 1)", shop.Customer, product);
            d.DistributuionsDetails.Add(new DistributuionsDetail { FormID = form, IsActive = true });
            service.SaveDistribution(d);
        }

        [Fact]
        public void DistributionSettingsAreSavedListedAndCounted()
        {
            Shop shop = new Shop(db, "Settings");
            int other = shop.NewForm("Old form");
            CustomerDistribution d = new CustomerDistribution { CustomerID = shop.Customer, DistributionValue = "desk@settings.example", IsActive = true, IsOnline = false };
            // A Product(2) distribution with an active and an inactive form detail, plus a second
            // one on a Product(0) product; only the first is listed and counted below.
            d.CustomerProductID = shop.Id("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, @p1, 1)", shop.Customer, Product(2));
            d.DistributuionsDetails.Add(new DistributuionsDetail { FormID = shop.Form, IsActive = true });
            d.DistributuionsDetails.Add(new DistributuionsDetail { FormID = other, IsActive = false });
            service.SaveDistribution(d);
            Distribute(shop, Product(0), "no-product@settings.example", shop.Form);

            CustomerDistribution listed = service.GetAllDistributionByCustomerID(shop.Customer).Single();
            Assert.Equal("desk@settings.example", listed.DistributionValue);
            Assert.Equal(1, service.GetDistributionCount(shop.Customer));
            CustomerDistribution read = service.GetDistributioByID(listed.ID);
            // The inactive detail is left out, and the form comes with its category and department
            // loaded.
            Assert.Equal("Settings form", read.DistributuionsDetails.Single().Form.Name);
            Assert.Equal(shop.Customer, read.DistributuionsDetails.Single().Form.Category.Department.CustomerID);
            Assert.Null(service.GetDistributioByID(0));

            read.DistributionValue = "night@settings.example";
            service.SaveDistribution(read);
            Assert.Equal("night@settings.example", service.GetDistributioByID(listed.ID).DistributionValue);

            service.SetMessagesEmailDistribution("News", "We moved", true);
            var news = service.GetMessagesEmailDistribution().Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal(new object[] { "News", "We moved" }, new[] { news["message_title"], news["message_text"] });
            // Setting empty strings with false clears the message, leaving no rows.
            service.SetMessagesEmailDistribution("", "", false);
            Assert.Empty(service.GetMessagesEmailDistribution().Rows);
        }

        [Fact]
        public void DistributionByAnswerRulesAreBoundToProduct47AndDeleted()
        {
            Shop shop = new Shop(db, "Rules");
            // Product 47 is inserted with its fixed id. The rule is saved without a product id,
            // and the read-back shows it picks up the customer's row for that product.
            db.Sql("INSERT OR IGNORE INTO Products (ID, IsActive, Distribution) VALUES (47, 1, 0)");
            int product = shop.Id("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, 47, 1)", shop.Customer);
            CustomerDistributionByQuestion rule = new CustomerDistributionByQuestion { CustomerID = shop.Customer, FormID = shop.Form, QuestionID = shop.City, IsActive = true };
            rule.CustomerDistributionAnswers.Add(new CustomerDistributionAnswer { AnswerID = shop.Haifa, DistributionValue = "haifa@rules.example", IsActive = true });
            rule.CustomerDistributionAnswers.Add(new CustomerDistributionAnswer { AnswerID = shop.Eilat, DistributionValue = "eilat@rules.example", IsActive = true });
            // The inactive third answer for Eilat is not read back.
            rule.CustomerDistributionAnswers.Add(new CustomerDistributionAnswer { AnswerID = shop.Eilat, DistributionValue = "old@rules.example", IsActive = false });

            service.SaveCustomerDistributionByQuestion(new List<CustomerDistributionByQuestion> { rule }, shop.Customer);

            CustomerDistributionByQuestion read = service.GetListCustomerDistributionByQuestion(shop.Customer).Single();
            Assert.Equal(product, read.CustomerProductID);
            Assert.Equal(new[] { "eilat@rules.example", "haifa@rules.example" }, read.CustomerDistributionAnswers.Select(a => a.DistributionValue).OrderBy(v => v));
            Assert.True(service.DeleteCustomerDistributionByQuestion(shop.Customer));
            Assert.Empty(service.GetListCustomerDistributionByQuestion(shop.Customer));
        }

        [Fact]
        public void DistributionByAnswerSendsTheCallToTheAddressOfTheAnswerGiven()
        {
            Shop shop = new Shop(db, "Route");
            db.Sql("INSERT OR IGNORE INTO Products (ID, IsActive, Distribution) VALUES (47, 1, 0)");
            shop.Id("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, 47, 1)", shop.Customer);
            CustomerDistributionByQuestion rule = new CustomerDistributionByQuestion { CustomerID = shop.Customer, FormID = shop.Form, QuestionID = shop.City, IsActive = true };
            rule.CustomerDistributionAnswers.Add(new CustomerDistributionAnswer { AnswerID = shop.Haifa, DistributionValue = "haifa@route.example", IsActive = true });
            rule.CustomerDistributionAnswers.Add(new CustomerDistributionAnswer { AnswerID = shop.Eilat, DistributionValue = "eilat@route.example", IsActive = true });
            service.SaveCustomerDistributionByQuestion(new List<CustomerDistributionByQuestion> { rule }, shop.Customer);
            // The call is first saved open with no steps, then saved again under the same id,
            // closed and with Eilat as the City answer. After that, the email queue holds one
            // message for the call, addressed by the Eilat rule.
            DateTime start = DateTime.Now.AddMinutes(-5);
            Call call = new Call { DepartmentID = shop.Department, UserID = shop.User, StartDate = start, EndTime = start, IsNoBilling = false, Remark = "0521234567" };
            call.ID = service.SaveCall(call);

            call = new Call { ID = call.ID, DepartmentID = shop.Department, UserID = shop.User, StartDate = start, EndTime = DateTime.Now, TotalTime = 0.1m, IsClose = true, IsNoBilling = false, Remark = "0521234567" };
            call.CallSteps.Add(new CallStep { CallID = call.ID, FormID = shop.Form, CallScriptID = shop.Script, QuestionID = shop.City, AnswerID = shop.Eilat, StepNumber = start });
            service.SaveCall(call);

            List<QueueMessage> sent = Shop.Receive("EmailQueue", m => m.CallID == call.ID);
            Assert.Equal("eilat@route.example", sent.Single().SendTo);
        }

        [Fact]
        public void ApiUrlIsFilledFromTheCallAndItsAnswers()
        {
            Shop shop = new Shop(db, "Api"), plain = new Shop(db, "NoApi");
            // The template's named placeholders take call values, and each {Question}={} pair
            // becomes the question text and its answer.
            db.Sql("INSERT INTO APIDistributions (CustomerID, FormID, BasicURL, URLParameters) VALUES (@p0, @p1, 'http://127.0.0.1:18090/api/calls', @p2)", shop.Customer, shop.Form,
                "?call={CallNumber}&form={FormNumber}&sub={SubscriberNum}&op={OperatorName}&phone={PhoneNumber}&{City}={}&{Note}={}");
            int call = shop.Call(service, DateTime.Now, 0.2m, shop.Eilat, "ring back & pay=now");

            // Traced: the operator's name and the note are percent-encoded (space as %20, & as
            // %26, = as %3D), the answer text Eilat fills City, and the free text fills Note.
            Assert.Equal("http://127.0.0.1:18090/api/calls?call=" + call + "&form=" + shop.Form + "&sub=S-Api&op=Dana%20Levi&phone=0521234567&City=Eilat&Note=ring%20back%20%26%20pay%3Dnow", service.GetAPIUrl(call));
            // A call that came with no caller number.
            db.Sql("UPDATE Calls SET Remark = NULL WHERE ID = @p0", call);
            Assert.Contains("&phone=&City=Eilat", service.GetAPIUrl(call));
            // Existence is checked for the form and customer pair.
            Assert.True(service.IsExistsApiDistribution(shop.Form, shop.Customer));
            Assert.False(service.IsExistsApiDistribution(shop.Form, plain.Customer));
            // A shop without an APIDistributions row gives an empty string.
            Assert.Equal("", service.GetAPIUrl(plain.Call(service, DateTime.Now, 0.2m, plain.Haifa, "none")));
        }

        private static string[] Files(QueueMessage message)
        {
            Assert.StartsWith("File Path: ", message.MessageValue);
            // The message value is "File Path: " followed by '#'-separated paths relative to the
            // repository; [0] is the HTML report and [1] the workbook.
            return message.MessageValue.Substring("File Path: ".Length).Split('#');
        }

        [Fact]
        public void BatchRunReportsOnlyTheNewCallsOfEachCustomerAndRecipient()
        {
            Shop a = new Shop(db, "BatchA"), b = new Shop(db, "BatchB");
            int email = Product(2);
            // Calls are saved through the service; Describe then stores the text the reports are
            // built from.
            int a1 = a.Call(service, DateTime.Now, 0.2m, a.Haifa, "first"), a2 = a.Call(service, DateTime.Now, 0.3m, a.Eilat, "second"), b1 = b.Call(service, DateTime.Now, 0.1m, b.Haifa, "third");
            a.Describe(a1, "A one", "Haifa", "first");
            a.Describe(a2, "A two", "Eilat", "second");
            b.Describe(b1, "B one", "Haifa", "third");
            Distribute(a, email, "office@batch-a.example", a.Form);
            Distribute(b, email, "office@batch-b.example", b.Form);
            // Only messages of these two customers count; Receive drains the rest.
            Func<QueueMessage, bool> mine = m => m.CustomerID == a.Customer || m.CustomerID == b.Customer;

            Assert.True(service.StartDistributionProccessForExel());

            // Shop a was inserted first, so its lower id sorts its message first.
            List<QueueMessage> sent = Shop.Receive("EmailQueue", mine).OrderBy(m => m.CustomerID).ToList();
            Assert.Equal(new[] { "office@batch-a.example", "office@batch-b.example" }, sent.Select(m => m.SendTo));
            string[] files = Files(sent[0]);
            string html = File.ReadAllText(Path.Combine(ServiceFixture.Repo, files[0]));
            Assert.Contains("A one", html);
            Assert.Contains("A two", html);
            Assert.DoesNotContain("B one", html);
            string[][] rows = Shop.Rows(files[1]);
            // The header is Q1 to Q10 without Q5, Q7 and Q8. Traced on the first call, cells 1, 2,
            // 3, 4, 6, 9 and 10 remain: id, date, time, operator, Haifa, - and first.
            Assert.Equal(new[] { "Q1", "Q2", "Q3", "Q4", "Q6", "Q9", "Q10" }, rows[0]);
            Assert.Equal(new[] { a1.ToString(), "date", "time", "Dana Levi", "Haifa", "-", "first" }, rows[1]);
            // In the second row, index 4 holds the city and index 6 the note.
            Assert.Equal(new[] { a2.ToString(), "Eilat", "second" }, new[] { rows[2][0], rows[2][4], rows[2][6] });
            Assert.Equal(3, rows.Length);
            Assert.Contains("B one", File.ReadAllText(Path.Combine(ServiceFixture.Repo, Files(sent[1])[0])));

            // A further run finds nothing for these customers, since their calls were already
            // reported.
            Assert.True(service.StartDistributionProccess());
            Assert.Empty(Shop.Receive("EmailQueue", mine));

            int a3 = a.Call(service, DateTime.Now, 0.2m, a.Eilat, "fourth");
            a.Describe(a3, "A three", "Eilat", "fourth");
            // After a new call, the monthly run reports only that call: its HTML lacks the earlier
            // ones, and it is the workbook's last row.
            Assert.True(service.StartDistributionProccessMonthly());
            files = Files(Shop.Receive("EmailQueue", mine).Single(m => m.CustomerID == a.Customer));
            html = File.ReadAllText(Path.Combine(ServiceFixture.Repo, files[0]));
            Assert.Contains("A three", html);
            Assert.DoesNotContain("A two", html);
            Assert.Equal(a3.ToString(), Shop.Rows(files[1]).Last()[0]);
        }

        [Fact]
        public void BatchRunWorkbookHoldsEachFormsQuestionsOverTheCallsAnswers()
        {
            int email = Product(2);
            Shop[] shops = { new Shop(db, "Three questions"), new Shop(db, "Ten questions") };
            foreach (Shop shop in shops)
            {
                // The first shop gets one extra question, Q3; the second gets eight, Q3 to Q10,
                // for ten answered questions in all.
                int[] more = Enumerable.Range(3, shop == shops[0] ? 1 : 8).Select(n => shop.Question("Q" + n, 21)).ToArray();
                Call call = new Call { DepartmentID = shop.Department, UserID = shop.User, StartDate = DateTime.Now, EndTime = DateTime.Now, IsNoBilling = false, Remark = "0521234567" };
                // Saved open first, then saved again under the returned id, closed and with its
                // steps.
                call = new Call { ID = service.SaveCall(call), DepartmentID = shop.Department, UserID = shop.User, StartDate = call.StartDate, EndTime = DateTime.Now, TotalTime = 0.1m, IsClose = true, IsNoBilling = false, Remark = "0521234567" };
                call.CallSteps.Add(new CallStep { FormID = shop.Form, CallScriptID = shop.Script, QuestionID = shop.City, AnswerID = shop.Eilat, StepNumber = DateTime.Now });
                int[] free = new[] { shop.Note }.Concat(more).ToArray();
                for (int i = 0; i < free.Length; i++)
                {
                    // Each free-text question gets an empty answer row, with details A2 for Note,
                    // A3 for Q3 and so on, so each cell's text names its column.
                    call.CallSteps.Add(new CallStep { FormID = shop.Form, CallScriptID = shop.Script, QuestionID = free[i], AnswerID = shop.Answer(free[i], ""), FreeAnswerDetails = "A" + (i + 2), StepNumber = DateTime.Now });
                }
                service.SaveCall(call);
                Distribute(shop, email, "columns@example.com", shop.Form);
            }

            Assert.True(service.StartDistributionProccessForExel());

            List<QueueMessage> sent = Shop.Receive("EmailQueue", m => m.CustomerID == shops[0].Customer || m.CustomerID == shops[1].Customer);
            string[][] three = Shop.Rows(Files(sent.Single(m => m.CustomerID == shops[0].Customer))[1]);
            // With three questions no column is dropped, and the header names come from the
            // question texts.
            Assert.Equal(new[] { new[] { "City", "Note", "Q3" }, new[] { "Eilat", "A2", "A3" } }, three);
            // Of ten columns, the workbook leaves out the fifth, seventh and eighth.
            string[][] ten = Shop.Rows(Files(sent.Single(m => m.CustomerID == shops[1].Customer))[1]);
            Assert.Equal(new[] { new[] { "City", "Note", "Q3", "Q4", "Q6", "Q9", "Q10" }, new[] { "Eilat", "A2", "A3", "A4", "A6", "A9", "A10" } }, ten);
        }

        [Fact]
        public void BatchRunWorkbookGivesEachFormItsOwnSheetAndEachScriptItsOwnHeader()
        {
            Shop shop = new Shop(db, "Time sheet");
            // An inactive second script on the shop's form; the second call is described with it,
            // using T-prefixed questions.
            int renewed = shop.Id("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 0)", shop.Form);
            // Five calls over four forms, two of which are separate forms both named Orders.
            int[] forms = { shop.Form, shop.Form, shop.NewForm("Orders"), shop.NewForm("Orders"), shop.NewForm("In/out") };
            int[] calls = forms.Select((f, i) => shop.Call(service, DateTime.Now, 0.1m, shop.Haifa, "n" + i)).ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                shop.Describe(calls[i], "Call " + i, "Haifa", "n" + i, forms[i], i == 1 ? renewed : 0, i == 1 ? "T" : "Q");
            }
            Distribute(shop, Product(2), "sheets@time-sheet.example", shop.Form);

            Assert.True(service.StartDistributionProccessForExel());

            string[] files = Files(Shop.Receive("EmailQueue", m => m.CustomerID == shop.Customer).Single());
            string[] c = calls.Select(i => i.ToString()).ToArray();
            // The shop form's sheet starts a new header row when the script changes (Q1, then T1).
            // The second Orders sheet gets the suffix (2), and the slash, which a sheet name
            // cannot hold, becomes a space.
            Assert.Equal(new[] { new[] { "Time sheet form", "Q1", c[0], "T1", c[1] }, new[] { "Orders", "Q1", c[2] }, new[] { "Orders (2)", "Q1", c[3] }, new[] { "In out", "Q1", c[4] } },
                Shop.FirstCells(files[1]));
        }

        [Fact]
        public void BatchRunSendsTheEmptyNoticeOnlyWhenAskedAndHoldsBackABadAddress()
        {
            Shop shop = new Shop(db, "Quiet");
            int email = Product(2), sms = Product(3);
            int call = shop.Call(service, DateTime.Now, 0.1m, shop.Haifa, "sms me");
            shop.Describe(call, "Quiet one", "Haifa", "sms me");
            // Email distributions on two forms without calls, one asking for the empty notice and
            // one not, then a bad address and an SMS number on the form that has a call.
            Distribute(shop, email, "notice@quiet.example", shop.NewForm("Empty form"), true);
            Distribute(shop, email, "silent@quiet.example", shop.NewForm("Silent form"), false);
            Distribute(shop, email, "not an address", shop.Form);
            Distribute(shop, sms, "050-7654321", shop.Form);

            Assert.True(service.StartDistributionProccessForExel());

            // Only the notice reaches the email queue: the silent form sends nothing and the bad
            // address is held back.
            QueueMessage notice = Shop.Receive("EmailQueue", m => m.CustomerID == shop.Customer).Single();
            Assert.Equal("notice@quiet.example", notice.SendTo);
            Assert.Equal("Empty Email: " + File.ReadAllText(Path.Combine(ServiceFixture.Repo, "templates/DistributionEmpty.html")), notice.MessageValue);
            QueueMessage text = Shop.Receive("SmsQueue", m => m.CustomerID == shop.Customer).Single();
            // The SMS number is queued without its dash and leading zero.
            Assert.Equal("507654321", text.SendTo);
            Assert.Contains("Quiet one", File.ReadAllText(Path.Combine(ServiceFixture.Repo, Files(text)[0])));
            // The bad address is stored with its spaces removed and status 99 instead of being
            // queued.
            Assert.Equal(99, Convert.ToInt32(db.Sql("SELECT StatusID FROM ContactMessagesQueues WHERE SendTo = 'notanaddress'")));
        }

        [Fact]
        public void SavedMessagesAreQueuedByTypeAndTrackedBySenders()
        {
            Shop shop = new Shop(db, "Queue");
            // Message types 2, 1 and 3 are expected on the email, fax and SMS queues, and each
            // save's second argument comes out as isOnLine.
            MessagesQueue mail = new MessagesQueue { CustomerID = shop.Customer, MsgType = 2, MsgValue = "Hello by mail", Added = DateTime.Now };
            mail.ContactMessagesQueues.Add(new ContactMessagesQueue { ContactType = 5, SendTo = "one@queue.example", StatusID = 1, StatusDesc = "New" });
            // A contact already at status 99 is not queued, so the email queue holds a single
            // message.
            mail.ContactMessagesQueues.Add(new ContactMessagesQueue { ContactType = 5, SendTo = "bad address", StatusID = 99, StatusDesc = "Invalid" });
            MessagesQueue fax = new MessagesQueue { CustomerID = shop.Customer, MsgType = 1, MsgValue = "Hello by fax", Added = DateTime.Now };
            fax.ContactMessagesQueues.Add(new ContactMessagesQueue { ContactType = 5, SendTo = "35551234", StatusID = 1, StatusDesc = "New" });
            MessagesQueue text = new MessagesQueue { CustomerID = shop.Customer, MsgType = 3, MsgValue = "Hello by SMS", Added = DateTime.Now };
            text.ContactMessagesQueues.Add(new ContactMessagesQueue { ContactType = 5, SendTo = "501234567", StatusID = 1, StatusDesc = "New" });

            service.SaveSingelMessage(mail, false);
            service.SaveMultiMessage(new List<MessagesQueue> { fax, text }, true);

            Func<QueueMessage, bool> mine = m => m.CustomerID == shop.Customer;
            QueueMessage queued = Shop.Receive("EmailQueue", mine).Single();
            Assert.Equal(new object[] { "one@queue.example", "Hello by mail", false }, new object[] { queued.SendTo, queued.MessageValue, queued.isOnLine });
            Assert.Equal("35551234", Shop.Receive("FaxQueue", mine).Single().SendTo);
            Assert.True(Shop.Receive("SmsQueue", mine).Single().isOnLine);

            ContactMessagesQueue contact = service.GetContacQueueMessageByID(queued.ContactQueueID);
            // Queueing moves the contact to status 2, In Queue, and the contact is read with its
            // message and customer loaded.
            Assert.Equal(new object[] { 2, "In Queue", "Hello by mail", "Queue" }, new object[] { contact.StatusID, contact.StatusDesc, contact.MessagesQueue.MsgValue, contact.MessagesQueue.Customer.Title });
            contact.StatusID = 3;
            contact.StatusDesc = "Sent";
            service.UpdateContacMessageStatus(contact);
            Assert.Equal("Sent", service.GetContacQueueMessageByID(queued.ContactQueueID).StatusDesc);
            // A status that the database does not take is not reported as stored.
            db.Sql("DELETE FROM ContactMessagesQueues WHERE ID = @p0", queued.ContactQueueID);
            Assert.Throws<FaultException>(() => service.UpdateContacMessageStatus(contact));
            Assert.Null(service.GetContacQueueMessageByID(-1));
            Assert.Equal("", service.GetMessageQueueSystemType());
        }

        [Fact]
        public void SmsOfACallGoesThroughTheGatewayAndEachSendIsListed()
        {
            Shop shop = new Shop(db, "Sms");
            int id = shop.Call(service, DateTime.Now, 0.1m, shop.Eilat, "unused");
            // One recipient with a number and one with an empty value.
            CustomerDistribution[] to = { new CustomerDistribution { DistributionValue = "0509990001" }, new CustomerDistribution { DistributionValue = "" } };

            Assert.True(service.SendSMS_Call(to, service.GetCallsByID2(id)));

            // The gateway's outbox log line is the number, a tab, and the call's answer.
            Assert.Contains("0509990001\tEilat", File.ReadAllLines(Path.Combine(ServiceFixture.Repo, "run/sms/sms-outbox.log")));
            // Ordered by status descending: the sent row has status 1 and no remark, and the empty
            // number has status 0 with an error remark.
            Assert.Equal("1:;0:ERROR: no phone number;", db.Sql("SELECT group_concat(Status || ':' || COALESCE(Remark, '') || ';', '') FROM (SELECT * FROM DistributionsLists WHERE CallID = @p0 ORDER BY Status DESC)", id));
            // Sending the SMS adds no call.
            Assert.Equal(1L, db.Sql("SELECT COUNT(*) FROM Calls WHERE DepartmentID = @p0", shop.Department));
        }
    }
}
