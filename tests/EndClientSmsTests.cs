/*
 * Tests how the service builds the text message sent to a caller from an end-client SMS profile
 * and the answers on a call, which phone it picks, how the profile's state is reported, and which
 * detection answers it stores per caller phone. Calls and forms come from CallSeed, and profile
 * and detection rows are inserted directly with SQL.
 */
using System;
using System.Linq;
using CallBizDTO;
using Xunit;
using State = DorvoFen.EndClientManager.EndClienSmsState;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class EndClientSmsTests
    {
        /// <summary>
        /// One fixed call time shared by every call these tests save.
        /// </summary>
        private static readonly DateTime When = new DateTime(2031, 6, 1, 12, 30, 0);
        private readonly ServiceFixture db;
        private readonly ICBInternalService service;

        public EndClientSmsTests(ServiceFixture fixture)
        {
            db = fixture;
            service = fixture.Client();
        }

        /// <summary>
        /// Inserts the SMS profile for the seed's customer and form, with its message template and
        /// send-all flag.
        /// </summary>
        private void Template(CallSeed s, string message, bool sendAll)
        {
            db.Sql("INSERT INTO EndClientSmsProfiles (CustomerID, FormID, Message, SendAllMessages) VALUES (@p0, @p1, @p2, @p3)", s.Customer, s.Form, message, sendAll);
        }

        [Fact]
        public void SmsToTheCallerIsFilledFromTheCallsAnswers()
        {
            CallSeed s = new CallSeed(db, "Sms co", "Phone:23", "Name:21", "Color?=Red|Blue", "Age:22");
            // The placeholders cover a free answer, the call ID, the form name, a chosen answer,
            // an unanswered question and a name that is no question at all.
            Template(s, "Hi <$Name$>, call <$CallNumber$> (<$FormName$>) chose <$Color?$>.<$Age$><$Old$>", true);
            int id = service.SaveCall(s.Call(When, "Phone=050-1234567", "Name=Dana", "Color?=Blue"));

            // The unanswered Age and the unknown Old placeholder both render as empty text.
            string expected = "Hi Dana, call " + id + " (Sms co form) chose Blue.";
            Assert.Equal(expected, service.GetEndClientSmsViewMessageByID(id));
            // After these calls the stored template no longer contains the unknown placeholder,
            // while the unanswered one stays.
            Assert.Equal("Hi <$Name$>, call <$CallNumber$> (<$FormName$>) chose <$Color?$>.<$Age$>",
                db.Sql("SELECT Message FROM EndClientSmsProfiles WHERE FormID = @p0", s.Form));
            // Only questions that the template refers to are listed, so Phone is left out; order
            // is ignored.
            Assert.Equal(new[] { "Name", "Color?", "Age" }.Select(q => s.Question[q]).OrderBy(q => q),
                service.GetQuestIdArrayOfEndClientSmsDefined(s.Form).OrderBy(q => q));

            Call call = service.GetCallsByID2(id);
            Assert.Equal("050-1234567", service.GetEndClientPhone(call));
            Assert.Equal(expected, service.GetEndClientSmsViewMessageByID2(call));

            // A phone answer without the dash is treated as invalid: the message becomes a fixed
            // text and the phone is empty.
            int bad = service.SaveCall(s.Call(When, "Phone=0501234567", "Name=Dana"));
            Assert.Equal("טלפון לא חוקי", service.GetEndClientSmsViewMessageByID(bad));
            Assert.Equal("", service.GetEndClientPhone(service.GetCallsByID2(bad)));
        }

        [Fact]
        public void SmsTakesTheLastAnswerTheChosenAnswerAndTheFirstValidPhone()
        {
            CallSeed s = new CallSeed(db, "Sms again co", "Phone:23", "Mobile:23", "Name:21", "Size?=S|L");
            Template(s, "Hi <$Name$>, size <$Size?$>.", true);
            // The Name question is answered twice, and the later answer, Dan, is the one used.
            int id = service.SaveCall(s.Call(When, "Phone=050-1234567", "Mobile=0501234567", "Name=Dana", "Name=Dan", "Size?=L"));

            Assert.Equal("Hi Dan, size L.", service.GetEndClientSmsViewMessageByID(id));
            Call call = service.GetCallsByID2(id);
            // The first phone answer, the one with the dash, is chosen over the Mobile answer.
            Assert.Equal("050-1234567", service.GetEndClientPhone(call));
            CallStep size = call.CallSteps.Single(st => st.QuestionID == s.Question["Size?"]);
            // Clearing the chosen answer only on the fetched object shows that the variant taking
            // a Call renders from that object, leaving the placeholder empty.
            size.QuestionAnswer = null;
            size.AnswerID = null;
            Assert.Equal("Hi Dan, size .", service.GetEndClientSmsViewMessageByID2(call));
        }

        [Fact]
        public void SmsServiceStateFollowsTheCustomersTemplate()
        {
            CallSeed s = new CallSeed(db, "Sms state co", "Phone:23", "Name:21");
            int id = service.SaveCall(s.Call(When, "Phone=052-7654321", "Name=Avi"));
            // With no profile the state is Undefine, the message is empty and no question IDs are
            // returned.
            Assert.Equal(State.Undefine, service.IsEndClientSmsDefined(s.Customer, s.Form));
            Assert.Equal("", service.GetEndClientSmsViewMessageByID(id));
            Assert.Empty(service.GetQuestIdArrayOfEndClientSmsDefined(s.Form));

            Template(s, "Thanks <$Name$>", false);
            // The send-all flag decides between None and All; a form with no profile stays
            // Undefine.
            Assert.Equal(State.None, service.IsEndClientSmsDefined(s.Customer, s.Form));
            db.Sql("UPDATE EndClientSmsProfiles SET SendAllMessages = 1 WHERE CustomerID = @p0", s.Customer);
            Assert.Equal(State.All, service.IsEndClientSmsDefined(s.Customer, s.Form));
            Assert.Equal(State.Undefine, service.IsEndClientSmsDefined(s.Customer, s.Form + 1000));

            // Deleting the customer's SMS service removes its profile, so the state returns to
            // Undefine.
            Assert.True(service.DeleteSmsEndClientService(s.Customer));
            Assert.Equal(State.Undefine, service.IsEndClientSmsDefined(s.Customer, s.Form));

            // Logs a message that was not sent; the error text is written to EndClientSmsMessages
            // for that call and phone.
            Assert.True(service.SetNoSmsEndClientLogInfo(0, id, s.Customer, s.Form, "052-7654321", "Thanks Avi", 2, 500, "no credit"));
            Assert.Equal("no credit", db.Sql("SELECT ErrorMessage FROM EndClientSmsMessages WHERE CallID = @p0 AND Phone = '052-7654321'", id));
        }

        [Fact]
        public void DetectionAnswersAreStoredForTheCallersPhoneOnly()
        {
            CallSeed s = new CallSeed(db, "Detect co", "Color?=Red|Blue", "Notes:21", "Size?=S|L");
            // Detection is set up for Color? and Notes only, so the Size? answer must never be
            // stored.
            db.Sql("INSERT INTO CustomerDetections (CustomerID, FormID, QuestionID) VALUES (@p0, @p1, @p2), (@p0, @p1, @p3)", s.Customer, s.Form, s.Question["Color?"], s.Question["Notes"]);
            Call call = s.Call(When, "Color?=Blue", "Notes=Gate code 42", "Size?=L");
            // These calls have no phone question; the caller's phone is put in the remark, and the
            // stored details are looked up by it.
            call.Remark = "03-5551234";
            int id = service.SaveCall(call);
            // With this Notes text only the Color? answer is stored for the second call.
            Call silent = s.Call(When, "Color?=Red", "Notes=הערת מערכת: לא דיברו");
            silent.Remark = "03-5550000";
            int silentId = service.SaveCall(silent);

            service.SetCustomerDetectionCalls(id);
            service.SetCustomerDetectionCalls(silentId);

            CustomerDetectionCall[] stored = service.GetEndClientDetectionDetails(s.Customer, "03-5551234").OrderBy(d => d.QuestionID).ToArray();
            // A chosen answer is stored as answer text with empty free details, and a free-text
            // answer the other way round.
            Assert.Equal(new[] { "Color?|Blue|", "Notes||Gate code 42" }, stored.Select(d => d.QuestionText + "|" + d.AnswerText + "|" + d.FreeAnswerDetails));
            Assert.All(stored, d => Assert.Equal(new object[] { id, s.Form, "Detect co form", s.Department }, new object[] { d.CallID, d.FormID, d.FormName, d.DepartmentID }));
            Assert.Equal(s.Answer["Color?=Blue"], stored[0].AnswerID);
            Assert.Equal(new[] { "Color?|Red" }, service.GetEndClientDetectionDetails(s.Customer, "03-5550000").Select(d => d.QuestionText + "|" + d.AnswerText));
            // An unknown phone or another customer gives an empty result.
            Assert.Empty(service.GetEndClientDetectionDetails(s.Customer, "03-5559999"));
            Assert.Empty(service.GetEndClientDetectionDetails(s.Customer + 1000, "03-5551234"));
        }
    }
}
