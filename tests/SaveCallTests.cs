/*
 * Drives SaveCall, SaveCall2 and the description and distribution test hooks end to end through
 * the service. Seed builds a World of IDs: a customer with a department, two contacts and a form
 * with a choice question and a free phone question. When asked, it also adds distribution products
 * and rules. Tests assemble Call graphs with NewCall, Answer, Dial and Queue, then save them,
 * often twice under the same ID with the second save closing the call. Results are checked through
 * service reads, SQL counts, private MSMQ queues drained by Received, and log lines under
 * run/standin read by StandIn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Messaging;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CallBizDTO;
using HelperCommon;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// J17 (SaveCall, SaveCall2) and J44 (AAATest, GenerateXmlStringToCallTest) through the service.
    /// </summary>
    [Collection("service")]
    public class SaveCallTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public SaveCallTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        /// <summary>A customer with one form asking "city" (a choice) and "phone" (free, type 23).</summary>
        private class World
        {
            public string Tag;
            /// <summary>
            /// Each field holds a row ID. For rows made by two inserts, it is the ID of the second
            /// insert's row, as Id returns it.
            /// </summary>
            public int Customer, Department, Form, Script, CityQ, Haifa, PhoneQ, PhoneA, User, Contact, BadContact, Dial;
        }

        private int Id(string sql, params object[] values)
        {
            // last_insert_rowid is appended after the given SQL. For a two-statement insert it
            // therefore returns the row of the last INSERT. For example, CityQ is the Questions
            // row and Haifa is the QuestionAnswers row, not the idx rows.
            return Convert.ToInt32(fixture.Sql(sql + "; SELECT last_insert_rowid()", values));
        }

        private World Seed(bool products)
        {
            // The tag starts with "T" and is unique per Seed call, so two worlds in one test stay
            // apart.
            World w = new World { Tag = "T" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            // INSERT OR IGNORE lets every Seed call run this line, while rows 1 and 23 exist only
            // once.
            fixture.Sql("INSERT OR IGNORE INTO QuestionTypes (ID, Name) VALUES (1, 'Choice'), (23, 'Phone')");
            // @p0 fills both the name and the WhatsappPhoneID. The C# "\\n" puts a backslash and
            // an n into the SQL text, not a newline.
            int company = Id("INSERT INTO Companies (DistributionName, WhatsappPhoneID, WhatsappToken, WhatsappMessageIntro) VALUES (@p0, @p0, 'token', 'Hi\\n')", w.Tag);
            w.Customer = Id("INSERT INTO Customers (CompanyID, SubscriberNum, Title, IsActive) VALUES (@p0, @p1, @p1, 1)", company, w.Tag);
            w.Department = Id("INSERT INTO Departments (CustomerID, Name, IsActive) VALUES (@p0, 'Desk', 1)", w.Customer);
            w.Contact = Id("INSERT INTO Contacts (DepartmentID, FirsName, Email, Cellular, IsActive) VALUES (@p0, 'Dana', @p1, '052-7654321', 1)", w.Department, w.Tag + "@example.com");
            // This email has no '@'. Later assertions expect such a recipient to get no queue
            // message and to be stored with status 99.
            w.BadContact = Id("INSERT INTO Contacts (DepartmentID, FirsName, Email, IsActive) VALUES (@p0, 'Ron', 'no-address', 1)", w.Department);
            w.Dial = Id("INSERT INTO UsersActions (Name, IsActive) VALUES ('Dial', 1)");
            w.Form = Id("INSERT INTO Sheets (Name, IsActive) VALUES (@p0, 1)", "Form" + w.Tag);
            w.Script = Id("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 1)", w.Form);
            w.CityQ = Id("INSERT INTO idxQuestions (txtValue) VALUES ('city'); INSERT INTO Questions (CallScriptID, ValueID, TypeID, IsActive, SetOrder) VALUES (@p0, last_insert_rowid(), 1, 1, 1)", w.Script);
            w.PhoneQ = Id("INSERT INTO idxQuestions (txtValue) VALUES ('phone'); INSERT INTO Questions (CallScriptID, ValueID, TypeID, IsActive, SetOrder) VALUES (@p0, last_insert_rowid(), 23, 1, 2)", w.Script);
            w.Haifa = Id("INSERT INTO idxAnswers (txtValue) VALUES (@p1); INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, last_insert_rowid())", w.CityQ, "Haifa" + w.Tag);
            // The phone answer has empty text. The number the caller gives travels in each step's
            // FreeAnswerDetails instead.
            w.PhoneA = Id("INSERT INTO idxAnswers (txtValue) VALUES (''); INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, last_insert_rowid())", w.PhoneQ);
            w.User = Id("INSERT INTO Users (FirstName, LastName, IsActive) VALUES ('Op', @p0, 1)", w.Tag);
            if (products)
            {
                // The later assertions find this value on SmsQueue as 521112222, without its
                // leading zero.
                Distribute(w, 4, "0521112222", true);
                Distribute(w, 21, "online" + w.Tag + "@example.com", true);
                Distribute(w, 48, "523334444", true);
                // This is the only distribution not linked to the form, since byForm is false. It
                // pairs with the APIDistributions row below.
                Distribute(w, 53, "api", false);
                Distribute(w, 61, "0525556666", true);
                // The URL parameters are a template. Test 524 expects {CallNumber} and
                // {FormNumber} to become the call and form IDs, and {city}={} to become the
                // question text paired with its answer, such as city=Haifa followed by the tag.
                fixture.Sql("INSERT INTO APIDistributions (CustomerID, FormID, BasicURL, URLParameters, IsActive) VALUES (@p0, @p1, @p2, '?call={CallNumber}&form={FormNumber}&{city}={}', 1)", w.Customer, w.Form, "http://127.0.0.1:18090/api/" + w.Tag);
                int product47 = Id("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, 47, 1)", w.Customer);
                int rule = Id("INSERT INTO CustomerDistributionByQuestions (CustomerID, CustomerProductID, FormID, QuestionID, IsActive) VALUES (@p0, @p1, @p2, @p3, 1)", w.Customer, product47, w.Form, w.CityQ);
                // This rule routes the Haifa answer of the city question to an address of its own,
                // which the email assertions look for.
                fixture.Sql("INSERT INTO CustomerDistributionAnswers (CustomerDistributionByQuestionID, AnswerID, DistributionValue, IsActive) VALUES (@p0, @p1, @p2, 1)", rule, w.Haifa, "haifa" + w.Tag + "@example.com");
                // With this template, the first test expects the caller to get "Call <id> from
                // Haifa<tag>" as a type-4 SMS addressed to the caller number followed by "|Desk".
                fixture.Sql("INSERT INTO EndClientSmsProfiles (CustomerID, FormID, Message, SendAllMessages, SmsEndClientName) VALUES (@p0, @p1, 'Call <$CallNumber$> from <$city$>', 1, 'Desk')", w.Customer, w.Form);
                // Detection is set on the phone question, so the caller's number can later be
                // found through GetEndClientDetectionDetails.
                fixture.Sql("INSERT INTO CustomerDetections (CustomerID, FormID, QuestionID) VALUES (@p0, @p1, @p2)", w.Customer, w.Form, w.PhoneQ);
            }
            return w;
        }

        private void Distribute(World w, int product, string value, bool byForm)
        {
            int customerProduct = Id("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, @p1, 1)", w.Customer, product);
            // Every distribution is created active and online. Only byForm decides whether it is
            // tied to the form through DistributuionsDetails.
            int distribution = Id("INSERT INTO CustomerDistributions (CustomerID, CustomerProductID, DistributionValue, IsActive, IsOnline) VALUES (@p0, @p1, @p2, 1, 1)", w.Customer, customerProduct, value);
            if (byForm)
            {
                fixture.Sql("INSERT INTO DistributuionsDetails (DistributionID, FormID, IsActive) VALUES (@p0, @p1, 1)", distribution, w.Form);
            }
        }

        private static Call NewCall(World w, string remark, params CallStep[] steps)
        {
            // The department is attached with MarkAsUnchanged. The first test checks that it is
            // not written back. Remark carries the caller's number where a test passes one.
            Call call = new Call { DepartmentID = w.Department, Department = new Department { ID = w.Department, CustomerID = w.Customer }.MarkAsUnchanged(), UserID = w.User, Remark = remark, StartDate = DateTime.Now.AddMinutes(-3), EndTime = DateTime.Now, TotalTime = 0.05m };
            foreach (CallStep step in steps)
            {
                call.CallSteps.Add(step);
            }
            return call;
        }

        private static CallStep Answer(World w, int question, int answer, string free)
        {
            // Each step gets the current time as its StepNumber. Callers may overwrite AnswerID or
            // attach Question objects afterwards.
            return new CallStep { FormID = w.Form, CallScriptID = w.Script, QuestionID = question, AnswerID = answer, FreeAnswerDetails = free, StepNumber = DateTime.Now, Remark = "" };
        }

        private static CallStep Dial(World w, int? contact, int? emergency)
        {
            // A dial step names either a contact or an emergency procedure. Passing the other as
            // null is how the tests choose between them.
            return new CallStep { ContactID = contact, EmergencyID = emergency, ActionID = w.Dial, ActionSendTo = "052-7654321", ActionSendName = "Dana", Remark = "answered", StepNumber = DateTime.Now };
        }

        private static MessagesQueue Queue(int type, string value, params Contact[] contacts)
        {
            // Each given contact becomes one recipient row. Tests add free addresses or emergency
            // contacts to the list themselves.
            MessagesQueue queue = new MessagesQueue { MsgType = type, MsgValue = value, Added = DateTime.Now };
            foreach (Contact contact in contacts)
            {
                queue.ContactMessagesQueues.Add(new ContactMessagesQueue { Contact = contact, LastUpdate = DateTime.Now });
            }
            return queue;
        }

        private CallDescription Description(int callId)
        {
            // Single throws if the call has no description or has more than one. Several tests
            // rely on this to prove there is exactly one.
            return service.getcalldesc().Single(d => d.CallID == callId);
        }

        /// <summary>The messages of the call; with orphans, also those that name no call.</summary>
        private static List<QueueMessage> Received(string queue, int callId, bool orphans = false)
        {
            // This opens a private queue on the local machine, with an XML formatter so that
            // bodies can be read back as QueueMessage.
            MessageQueue messageQueue = new MessageQueue(@".\private$\" + queue) { Formatter = new XmlMessageFormatter(new[] { typeof(QueueMessage) }) };
            List<QueueMessage> mine = new List<QueueMessage>();
            try
            {
                // The loop keeps receiving until a one-second Receive times out and throws
                // MessageQueueException, which ends it. Every message read is taken off the queue,
                // including those for other calls. A second drain of the same queue therefore sees
                // only newer messages.
                while (true)
                {
                    QueueMessage body = (QueueMessage)messageQueue.Receive(TimeSpan.FromSeconds(1)).Body;
                    // && binds tighter than ||, so a message counts if it names this call, or if
                    // orphans is set and it carries no CallID (null or 0).
                    if (body.CallID == callId || orphans && (body.CallID ?? 0) == 0)
                    {
                        mine.Add(body);
                    }
                }
            }
            catch (MessageQueueException)
            {
            }
            return mine;
        }

        private static string[] StandIn(string log, string text)
        {
            string file = Path.Combine(ServiceFixture.Repo, "run/standin", log);
            // A log file that does not exist gives an empty array, which lets the no-distribution
            // test assert Empty.
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Contains(text)).ToArray() : new string[0];
        }

        private int Count(string table, string where, params object[] values)
        {
            // table and where are placed into the SQL text as given. Only values are bound, as @p0
            // and onward.
            return Convert.ToInt32(fixture.Sql("SELECT COUNT(*) FROM " + table + " WHERE " + where, values));
        }

        [Fact]
        public void ClosedCallIsDescribedQueuedAndDistributed()
        {
            World w = Seed(true);
            // Both contacts are attached unchanged. Ron's address has no '@', which sets up the
            // status-99 check below.
            Contact dana = new Contact { ID = w.Contact, FirsName = "Dana", Email = w.Tag + "@example.com", Cellular = "052-7654321" }.MarkAsUnchanged();
            Contact ron = new Contact { ID = w.BadContact, FirsName = "Ron", Email = "no-address" }.MarkAsUnchanged();
            Call call = NewCall(w, "0503334444", Answer(w, w.CityQ, w.Haifa, null));
            call.ReshetCallUUID = "rec" + w.Tag;

            // The first save opens the call with only the city answer and returns a new ID above
            // 0.
            int id = service.SaveCall(call);

            Assert.True(id > 0);
            // Saving again under the same ID adds the phone answer and a dial step, closes the
            // call and attaches two queues. Three steps are expected afterwards, so later saves
            // add to the stored steps rather than replace them.
            call = NewCall(w, "0503334444", Answer(w, w.PhoneQ, w.PhoneA, "050-3334444"), Dial(w, w.Contact, null));
            call.ID = id;
            call.IsClose = true;
            call.ReshetCallUUID = "rec" + w.Tag;
            call.MessagesQueues.Add(Queue(2, "Note " + w.Tag, dana, ron));
            call.MessagesQueues.Add(Queue(3, "Sms " + w.Tag, dana));
            // These news and banner rows give HtmlNewString and HtmlOnlineString the text and link
            // checked below.
            fixture.Sql("INSERT INTO MessagesEmailDistribution (message_title, message_text, IsActive) VALUES ('News', @p0, 1); INSERT INTO BannerEmailDistribution (link_banner, IsActive) VALUES (@p1, 1)", "News " + w.Tag, "http://example.com/" + w.Tag);
            Assert.Equal(id, service.SaveCall2(call, true));

            Call saved = service.GetCallsByID2(id);
            Assert.Equal(3, saved.CallSteps.Count);
            Assert.True(saved.IsClose);
            // The audio link is built from ReshetCallUUID.
            Assert.Equal("http://127.0.0.1:18090/recordings/rec" + w.Tag + ".mp3?api_key=YOUR_API_KEY", saved.CallCenterAudioLink);
            CallDescription description = Description(id);
            Assert.Contains("Haifa" + w.Tag, description.SmsString);
            Assert.Contains("050-3334444", description.SmsString);
            Assert.Contains("Form" + w.Tag, description.CallString);
            Assert.Contains("href='http://example.com/" + w.Tag + "'", description.HtmlOnlineString);
            Assert.Contains("Haifa" + w.Tag, description.HtmlOnlineString);
            Assert.Contains("News " + w.Tag, description.HtmlNewString);
            Assert.Contains("answered", description.HtmlString);
            // ExelString starts with the form ID and the script ID, each followed by "^@^".
            Assert.StartsWith(w.Form + "^@^" + w.Script + "^@^", description.ExelString);

            List<QueueMessage> emails = Received("EmailQueue", id);
            // The queued note goes to Dana's address as a non-online message. The online
            // distribution carries the city answer in its text.
            Assert.Contains(emails, m => m.SendTo == w.Tag + "@example.com" && m.MessageValue == "Note " + w.Tag && !m.isOnLine);
            Assert.Contains(emails, m => m.SendTo == "online" + w.Tag + "@example.com" && m.isOnLine && m.MessageValue.Contains("Haifa" + w.Tag));
            Assert.Contains(emails, m => m.SendTo == "haifa" + w.Tag + "@example.com");
            Assert.DoesNotContain(emails, m => m.SendTo == "no-address");
            // orphans is set because the end-client SMS checked below may carry no CallID. It must
            // still appear exactly once.
            List<QueueMessage> sms = Received("SmsQueue", id, true);
            // The recipient appears as the cellular number with its dash and leading zero removed,
            // then "|" and the first name: "052-7654321" becomes "527654321|Dana".
            Assert.Contains(sms, m => m.SendTo == "527654321|Dana" && m.MessageValue == "Sms " + w.Tag);
            Assert.Contains(sms, m => m.SendTo == "521112222" && m.MessageValue.Contains("Haifa" + w.Tag));
            Assert.Single(sms, m => m.MessageType == 4 && m.SendTo == "503334444|Desk" && m.MessageValue == "Call " + id + " from Haifa" + w.Tag);
            Assert.Contains(Received("WhatsappQueue", id), m => m.SendTo == "523334444" && m.MessageValue.Contains("Haifa" + w.Tag));
            // Only the note and the SMS to Dana have texts ending with the tag and a valid
            // address. Both recipient rows are expected with status 2.
            Assert.Equal(2, Count("ContactMessagesQueues c JOIN MessagesQueues m ON m.ID = c.MessageID", "m.CallID = @p0 AND m.MsgValue LIKE '%' || @p1 AND c.StatusID = 2", id, w.Tag));
            Assert.Equal(1, Count("ContactMessagesQueues c JOIN MessagesQueues m ON m.ID = c.MessageID", "m.CallID = @p0 AND c.SendTo = 'no-address' AND c.StatusID = 99", id));

            // Exactly one logged API request may mention this world's tag, and the template must
            // have been filled in as described in Seed.
            Assert.Contains("call=" + id + "&form=" + w.Form + "&city=Haifa" + w.Tag, Assert.Single(StandIn("api-requests.log", w.Tag)));
            Assert.Equal(1, Count("APIDistributionLogs", "CallID = @p0 AND Status = 1 AND ResultCode = 200", id));
            // The number 0525556666 shows up as 972525556666, with its leading zero replaced.
            Assert.Contains("972525556666", Assert.Single(StandIn("whatsapp-messages.log", "Haifa" + w.Tag)));
            // The department and contacts sent with the call as they were are not written back.
            Assert.Equal(1, Count("Departments d JOIN Contacts c ON c.DepartmentID = d.ID", "c.ID = @p0 AND d.Name = 'Desk' AND c.IsActive = 1", w.Contact));
            Assert.Equal(1, Count("PushNotificationsCalls", "CallID = @p0 AND FormID = @p1", id, w.Form));
            // Detection matches the caller number given without dashes and returns the free answer
            // as it was typed.
            Assert.Equal("050-3334444", Assert.Single(service.GetEndClientDetectionDetails(w.Customer, "0503334444"), d => d.CallID == id).FreeAnswerDetails);
        }

        [Fact]
        public void CallDescribedWhileOpenKeepsOneDescriptionAndIsDistributedWhenClosed()
        {
            World w = Seed(true);
            int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, w.Haifa, null)));
            // The open call is described once before closing. The close must then refresh that
            // description rather than add a second one.
            service.GenerateXmlStringToCallIsNotClose(id);
            Call call = NewCall(w, "", Answer(w, w.PhoneQ, w.PhoneA, "050-7778888"));
            call.ID = id;
            call.IsClose = true;

            // Here the close goes through SaveCall, not SaveCall2. The online email must still go
            // out with the phone answer from the closing save.
            Assert.Equal(id, service.SaveCall(call));

            Assert.Contains("050-7778888", Description(id).SmsString);
            Assert.Contains(Received("EmailQueue", id), m => m.SendTo == "online" + w.Tag + "@example.com" && m.MessageValue.Contains("050-7778888"));
            Assert.True(service.GenerateXmlStringToCallTest(id));
            // After the hook rebuilds the description, there is still exactly one CallDescriptions
            // row for the call.
            Assert.Equal(1, Count("CallDescriptions", "CallID = @p0", id));
        }

        [Fact]
        public void OpenCallDescriptionShowsEachStepAsEntered()
        {
            World w = Seed(false);
            // The answer text contains &, < and >. The checks below expect CallString to keep
            // these characters as entered.
            int fish = Id("INSERT INTO idxAnswers (txtValue) VALUES ('Fish & <chips>'); INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, last_insert_rowid())", w.CityQ);
            int fire = Id("INSERT INTO EmergencyMessages (DepartmentID, Subject, IsActive) VALUES (@p0, 'Fire', 1)", w.Department);
            CallStep note = new CallStep { ActionID = w.Dial, Remark = "Gate & <door>", StepNumber = DateTime.Now };
            // The steps are an answer, a bare action step carrying a remark, and a dial to the
            // department's own emergency procedure.
            int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, fish, null), note, Dial(w, null, fire)));

            service.GenerateXmlStringToCallIsNotClose(id);

            string text = Description(id).CallString;
            Assert.Contains("Fish & <chips>", text);
            Assert.Contains("Gate & <door>", text);
            // The procedure's step names whom it dialled.
            Assert.Contains("052-7654321", text);
        }

        [Fact]
        public void CallOfTwoFormsShowsEachFormOnceInEveryRendering()
        {
            World w = Seed(false);
            int form = Id("INSERT INTO Sheets (Name, IsActive) VALUES (@p0, 1)", "Second" + w.Tag);
            int script = Id("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 1)", form);
            int colour = Id("INSERT INTO idxQuestions (txtValue) VALUES ('colour'); INSERT INTO Questions (CallScriptID, ValueID, TypeID, IsActive, SetOrder) VALUES (@p0, last_insert_rowid(), 1, 1, 1)", script);
            int blue = Id("INSERT INTO idxAnswers (txtValue) VALUES (@p1); INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, last_insert_rowid())", colour, "Blue" + w.Tag);
            CallStep second = new CallStep { FormID = form, CallScriptID = script, QuestionID = colour, AnswerID = blue, StepNumber = DateTime.Now, Remark = "" };
            // No caller number came with this call.
            int id = service.SaveCall(NewCall(w, null, Answer(w, w.CityQ, w.Haifa, null), Answer(w, w.PhoneQ, w.PhoneA, "050-1112222"), second));

            Assert.True(service.GenerateXmlStringToCallTest(id));

            CallDescription description = Description(id);
            // Both forms appear in XmlString, each as one FormID element.
            Assert.Equal(2, XDocument.Parse(description.XmlString).Descendants("FormID").Count());
            foreach (string html in new[] { description.HtmlString, description.HtmlNewString, description.HtmlOnlineString })
            {
                // Each rendering must show each form's answer exactly once. Regex.Matches counts
                // every occurrence.
                Assert.Single(Regex.Matches(html, "Haifa" + w.Tag));
                Assert.Single(Regex.Matches(html, "Blue" + w.Tag));
            }
        }

        [Fact]
        public void TestHooksRebuildTheDescriptionAndRerunOnlineDistribution()
        {
            World w = Seed(true);
            int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, w.Haifa, null), Answer(w, w.PhoneQ, w.PhoneA, "050-4445555")));
            // No description exists yet, because neither save closed the call nor did a hook run.
            Assert.DoesNotContain(service.getcalldesc(), d => d.CallID == id);
            // Not described yet: online distribution has nothing to send.
            Assert.True(service.AAATest(id));

            // The hook builds the description that the next AAATest run needs for its online
            // distribution.
            Assert.True(service.GenerateXmlStringToCallTest(id));
            Assert.Contains("050-4445555", Description(id).SmsString);

            Assert.True(service.AAATest(id));
            Assert.Contains(Received("EmailQueue", id), m => m.SendTo == "online" + w.Tag + "@example.com" && m.isOnLine);
            Assert.Contains(Received("WhatsappQueue", id), m => m.SendTo == "523334444");
            // Across both AAATest runs, a single API request carrying the tag is expected: none
            // from the first run and one from the second.
            Assert.Contains("call=" + id + "&", Assert.Single(StandIn("api-requests.log", w.Tag)));
            Assert.Single(StandIn("whatsapp-messages.log", "Haifa" + w.Tag));
        }

        [Fact]
        public void CallsWithoutProductsOrMarkedNoDistributionSetOffNoDistribution()
        {
            World plain = Seed(false);
            // One world has no products. The other has products, but its call will be marked
            // IsNoDistribution.
            World noDistribution = Seed(true);
            foreach (World w in new[] { plain, noDistribution })
            {
                int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, w.Haifa, null)));
                Call call = NewCall(w, "", Answer(w, w.PhoneQ, w.PhoneA, "050-5556666"));
                call.ID = id;
                call.IsClose = true;
                call.IsNoDistribution = w == noDistribution;
                Assert.Equal(id, service.SaveCall2(call, false));

                // Both calls are still described. Only sending is skipped.
                Assert.Contains("Haifa" + w.Tag, Description(id).HtmlOnlineString);
                Assert.Equal(w == noDistribution, service.GetCallsByID2(id).IsNoDistribution);
                // Neither call may leave queue rows, API logs, log lines or MSMQ messages. Each
                // check is filtered by call ID or by the world's tag.
                Assert.Equal(0, Count("MessagesQueues", "CallID = @p0", id));
                Assert.Equal(0, Count("APIDistributionLogs", "CallID = @p0", id));
                Assert.Empty(StandIn("api-requests.log", w.Tag));
                Assert.Empty(StandIn("whatsapp-messages.log", "Haifa" + w.Tag));
                Assert.Empty(Received("EmailQueue", id).Concat(Received("SmsQueue", id)).Concat(Received("WhatsappQueue", id)));
            }
        }

        [Fact]
        public void StepWithContactOrEmergencyOfAnotherDepartmentIsDropped()
        {
            World w = Seed(false);
            World other = Seed(false);
            int ownEmergency = Id("INSERT INTO EmergencyMessages (DepartmentID, Subject, IsActive) VALUES (@p0, 'Fire', 1)", w.Department);
            int otherEmergency = Id("INSERT INTO EmergencyMessages (DepartmentID, Subject, IsActive) VALUES (@p0, 'Flood', 1)", other.Department);

            // Of the four dial steps, two point at the other world's contact or emergency
            // procedure. Only the answer and the two own-department steps should be stored.
            int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, w.Haifa, null), Dial(w, w.Contact, null), Dial(w, other.Contact, null), Dial(w, null, ownEmergency), Dial(w, null, otherEmergency)));

            CallStep[] steps = service.GetCallsByID2(id).CallSteps.ToArray();
            Assert.Equal(3, steps.Length);
            Assert.DoesNotContain(steps, s => s.ContactID == other.Contact || s.EmergencyID == otherEmergency);
            Assert.Contains(steps, s => s.EmergencyID == ownEmergency);
            // Exactly one log row is expected for the foreign contact. It records CallID 0 because
            // the call had no ID when it was checked, and EmergencyID 0.
            Assert.Equal(1, Count("Logs", "mess_desc = @p0", "CheckContactEmergency:CallID=0;ContactID=" + other.Contact + ";EmergencyID=0;DepartmentID=" + w.Department));
        }

        [Fact]
        public void CallThatCannotBeSavedIsCopiedToTheErrorTables()
        {
            World w = Seed(false);
            Contact dana = new Contact { ID = w.Contact, Email = w.Tag + "@example.com" }.MarkAsUnchanged();
            Call call = NewCall(w, w.Tag, Answer(w, w.CityQ, w.Haifa, null), Answer(w, w.PhoneQ, w.PhoneA, "050-6667777"));
            call.MessagesQueues.Add(Queue(2, "Note " + w.Tag, dana));

            // The log procedure is missing, so the save fails and so does its error log.
            fixture.Sql("UPDATE StoredProcedures SET Name = 'sp_set_logs_off' WHERE Name = 'sp_set_logs'");
            // The finally block puts the procedure name back, so later tests can log even if the
            // assertion fails.
            try
            {
                Assert.Throws<FaultException>(() => service.SaveCall(call));
            }
            finally
            {
                fixture.Sql("UPDATE StoredProcedures SET Name = 'sp_set_logs' WHERE Name = 'sp_set_logs_off'");
            }

            // The error copy is found by the tagged remark. Both steps and the queue with its
            // recipient must be copied under its ID.
            int errId = Convert.ToInt32(fixture.Sql("SELECT ID FROM CallsErrs WHERE Remark = @p0 AND DepartmentID = @p1", w.Tag, w.Department));
            Assert.Equal(2, Count("CallStepsErrs", "CallErrId = @p0 AND FormID = @p1", errId, w.Form));
            Assert.Equal(1, Count("MessagesQueueErrs", "CallErrId = @p0 AND MsgValue = @p1", errId, "Note " + w.Tag));
            Assert.Equal(1, Count("ContactMessagesQueueErrs", "CallErrId = @p0 AND ContactID = @p1", errId, w.Contact));
        }

        [Fact]
        public void CallThatTheDatabaseRejectsIsCopiedToTheErrorTables()
        {
            World w = Seed(false);
            int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, w.Haifa, null)));
            // The first trigger rejects inserting a call whose remark is the tag. The second
            // rejects every update of the saved call.
            fixture.Sql("CREATE TRIGGER reject_" + w.Tag + " BEFORE INSERT ON Calls WHEN NEW.Remark = '" + w.Tag + "' BEGIN SELECT RAISE(ABORT, 'rejected'); END;"
                + "CREATE TRIGGER hold_" + w.Tag + " BEFORE UPDATE ON Calls WHEN OLD.ID = " + id + " BEGIN SELECT RAISE(ABORT, 'rejected'); END");
            try
            {
                // A rejected new call returns 0 instead of throwing.
                Assert.Equal(0, service.SaveCall(NewCall(w, w.Tag, Answer(w, w.CityQ, w.Haifa, null))));
                Call call = NewCall(w, w.Tag + "-1", Answer(w, w.PhoneQ, w.PhoneA, "050-1110000"));
                call.ID = id;
                // A rejected update still returns the existing ID, from SaveCall and from
                // SaveCall2 alike.
                Assert.Equal(id, service.SaveCall(call));
                call.Remark = w.Tag + "-2";
                Assert.Equal(id, service.SaveCall2(call, false));
            }
            finally
            {
                fixture.Sql("DROP TRIGGER reject_" + w.Tag + "; DROP TRIGGER hold_" + w.Tag);
            }

            // Each of the three rejected saves leaves exactly one error call with one copied step,
            // matched by its own remark.
            foreach (string remark in new[] { w.Tag, w.Tag + "-1", w.Tag + "-2" })
            {
                Assert.Equal(1, Count("CallsErrs e JOIN CallStepsErrs s ON s.CallErrId = e.ID", "e.Remark = @p0 AND e.DepartmentID = @p1", remark, w.Department));
            }
        }

        [Fact]
        public void ChoiceDetectionRecordsOnlyTheAnswerChosen()
        {
            World w = Seed(false);
            // Detection is set on the choice question here, unlike Seed, which sets it on the
            // phone question.
            fixture.Sql("INSERT INTO CustomerDetections (CustomerID, FormID, QuestionID) VALUES (@p0, @p1, @p2)", w.Customer, w.Form, w.CityQ);
            int eilat = Id("INSERT INTO idxAnswers (txtValue) VALUES ('Eilat'); INSERT INTO QuestionAnswers (QuestionID, ValueID) VALUES (@p0, last_insert_rowid())", w.CityQ);
            // The loop runs once with no answer chosen and once with Eilat chosen.
            foreach (int? chosen in new int?[] { null, eilat })
            {
                int id = service.SaveCall(NewCall(w, "", Answer(w, w.PhoneQ, w.PhoneA, "050-2223333")));
                Question city = new Question { ID = w.CityQ, TypeID = 1 };
                city.QuestionAnswers.Add(new QuestionAnswer { ID = w.Haifa, idxAnswer = new idxAnswer { txtValue = "Haifa" } });
                city.QuestionAnswers.Add(new QuestionAnswer { ID = eilat, idxAnswer = new idxAnswer { txtValue = "Eilat" } });
                CallStep step = Answer(w, w.CityQ, 0, null);
                step.AnswerID = chosen;
                step.Question = city;
                // SingleOrDefault gives null when nothing is chosen, so the step then carries a
                // question but no answer.
                step.QuestionAnswer = city.QuestionAnswers.SingleOrDefault(a => a.ID == chosen);
                Call call = NewCall(w, "0502223333", step);
                call.ID = id;

                service.SaveCall(call);

                // COALESCE turns the group_concat of no rows into "". With Eilat chosen, the
                // expected result is its QuestionAnswers ID followed by "|Eilat".
                Assert.Equal(chosen == null ? "" : eilat + "|Eilat", fixture.Sql("SELECT COALESCE(group_concat(AnswerID || '|' || AnswerText), '') FROM CustomerDetectionCalls WHERE CallID = @p0", id));
            }
        }

        [Fact]
        public void NewRecipientsOfEmergencyContactsAndFreeAddressesGetTheirOwnAddresses()
        {
            World w = Seed(false);
            int procedure = Id("INSERT INTO EmergencyMessages (DepartmentID, Subject, IsActive) VALUES (@p0, 'Fire', 1)", w.Department);
            int keeper = Id("INSERT INTO EmergencyContacts (FullName, Mobile, IsActive, EmergencyMessageID) VALUES ('Keeper', '050-1112233', 1, @p0)", procedure);
            int id = service.SaveCall(NewCall(w, "", Answer(w, w.CityQ, w.Haifa, null)));
            Call call = NewCall(w, "", Answer(w, w.PhoneQ, w.PhoneA, "050-4440000"));
            call.ID = id;
            MessagesQueue voice = Queue(4, "Voice " + w.Tag);
            // The emergency contact is sent unchanged and without a SendTo. The test expects its
            // address to be taken from its mobile number, "050-1112233", which becomes
            // "501112233", with status 1.
            voice.ContactMessagesQueues.Add(new ContactMessagesQueue { EmergencyContact = new EmergencyContact { ID = keeper, FullName = "Keeper", Mobile = "050-1112233" }.MarkAsUnchanged(), LastUpdate = DateTime.Now });
            MessagesQueue mail = Queue(2, "Mail " + w.Tag);
            // These recipients have only a free address. Each must end up with its own
            // FreeContactID.
            mail.ContactMessagesQueues.Add(new ContactMessagesQueue { SendTo = "a" + w.Tag + "@example.com", LastUpdate = DateTime.Now });
            mail.ContactMessagesQueues.Add(new ContactMessagesQueue { SendTo = "b" + w.Tag + "@example.com", LastUpdate = DateTime.Now });
            call.MessagesQueues.Add(voice);
            call.MessagesQueues.Add(mail);

            Assert.Equal(id, service.SaveCall(call));

            Assert.Equal(1, Count("ContactMessagesQueues", "EmergencyContactID = @p0 AND SendTo = '501112233' AND StatusID = 1", keeper));
            // In LIKE, '_' matches the single-letter prefix "a" or "b", so the count covers
            // exactly the two free addresses.
            Assert.Equal(2L, fixture.Sql("SELECT COUNT(DISTINCT c.FreeContactID) FROM ContactMessagesQueues c JOIN MessagesQueues m ON m.ID = c.MessageID WHERE m.CallID = @p0 AND c.SendTo LIKE '_' || @p1 || '@example.com'", id, w.Tag));
        }
    }
}
