/*
 * Covers customer warnings saved in bulk: which ones are read back, how SetWarnings hangs them on
 * the customer, department and form levels, and how deleting by relation type deactivates them.
 * Each relation type matches the ID passed with it: 1 for the customer, 2 for a department, 4 for
 * a form, 5 for a script question and 6 for an answer.
 */
using System;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class WarningsTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public WarningsTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        /// <summary>
        /// Builds an active warning. EndDate stays null unless given, and the first test reads such
        /// a warning back as still current.
        /// </summary>
        private static Warning NewWarning(int customerId, int type, int relationId, string message, DateTime? end = null)
        {
            return new Warning { CustomerID = customerId, RelationType = type, RelationId = relationId, Message = message, EndDate = end, IsActive = true };
        }

        [Fact]
        public void SavedWarningsAreReadUntilTheyExpireAndSetPerLevel()
        {
            int customerId;
            int formId = CallScriptsTests.NewForm(fixture, out customerId);
            // Read as a single scalar, so the customer is expected to have one department here.
            int departmentId = Convert.ToInt32(fixture.Sql("SELECT ID FROM Departments WHERE CustomerID = @p0", customerId));

            // Only the first two of these four should survive: the form warning expired a day ago
            // and the last one has an empty message.
            service.SaveMultiWarnings(new[]
            {
                NewWarning(customerId, 1, customerId, "Speak English"),
                NewWarning(customerId, 2, departmentId, "Closed on Friday", DateTime.Now.AddDays(3)),
                NewWarning(customerId, 4, formId, "Old price list", DateTime.Now.AddDays(-1)),
                NewWarning(customerId, 2, departmentId, ""),
            });
            service.SetWarnings(customerId);

            // Sorted because the test relies on no particular order from the service.
            Assert.Equal(new[] { "Closed on Friday", "Speak English" }, service.GetWarningsByCustomerId(customerId).Select(w => w.Message).OrderBy(m => m));
            Customer customer = service.GetCustomerCallScripts_ByCustomerId(customerId);
            Assert.Equal(new[] { "Speak English" }, customer.WarningsByCustomers.Select(w => w.Message));
            Assert.Equal(new[] { "Closed on Friday" }, customer.Departments.First().WarningsByDepartments.Select(w => w.Message));
            // The expired form warning does not reach the form level either.
            Assert.Empty(customer.Departments.First().Categories.Single().Forms.Single().WarningsByForms);
        }

        [Fact]
        public void DeletingByTypeDeactivatesThatRelationAndAScriptsQuestionAndAnswerWarnings()
        {
            int customerId;
            int formId = CallScriptsTests.NewForm(fixture, out customerId);
            int departmentId = Convert.ToInt32(fixture.Sql("SELECT ID FROM Departments WHERE CustomerID = @p0", customerId));
            int q = service.SaveIdxQuestion(new idxQuestion { txtValue = "Which branch?" });
            Question question = new Question { ValueID = q, SetOrder = 1, IsActive = true };
            // Two questions get one answer each, but only the first question gets a warning. The
            // second answer's warning therefore checks that deletion reaches answers regardless.
            question.QuestionAnswers.Add(new QuestionAnswer { ValueID = service.SaveIdxAnswer(new idxAnswer { txtValue = "North" }) });
            Question floor = new Question { ValueID = service.SaveIdxQuestion(new idxQuestion { txtValue = "Which floor?" }), SetOrder = 2, IsActive = true };
            floor.QuestionAnswers.Add(new QuestionAnswer { ValueID = service.SaveIdxAnswer(new idxAnswer { txtValue = "Ground" }) });
            CallScript cs = new CallScript { FormID = formId };
            cs.Questions.Add(question);
            cs.Questions.Add(floor);
            service.SaveCallScriptNew(cs, true, "ADD", customerId);
            // Saved IDs differ from value IDs, so the script is read back to get the question and
            // answer IDs for the warnings.
            Question saved = service.GetCallScriptByFormID(formId).Questions.Single(s => s.ValueID == q);
            Question savedFloor = service.GetCallScriptByFormID(formId).Questions.Single(s => s.ValueID != q);
            service.SaveMultiWarnings(new[]
            {
                NewWarning(customerId, 2, departmentId, "Dept"),
                NewWarning(customerId, 4, formId, "Form"),
                NewWarning(customerId, 5, saved.ID, "Question"),
                NewWarning(customerId, 6, saved.QuestionAnswers.Single().ID, "Answer"),
                NewWarning(customerId, 6, savedFloor.QuestionAnswers.Single().ID, "Answer of a question without a warning"),
            });

            // Deleting the form's warning also clears the question and answer warnings of its call
            // script, leaving only the department one.
            service.DeleteWarningByTypeAndID(4, formId);
            Assert.Equal(new[] { "Dept" }, service.GetWarningsByCustomerId(customerId).Select(w => w.Message));
            service.DeleteWarningByTypeAndID(2, departmentId);
            Assert.Empty(service.GetWarningsByCustomerId(customerId));
        }
    }
}
