/*
 * Exercises the call-script side of the service through the client that the shared fixture hands
 * out. The areas covered are dictionary texts and question types, saving scripts either as new
 * versions or in place, reading them back by form, history, deletion and reactivation, the check
 * for calls, and templates. Each test writes its own customer, department, category and form
 * straight into the database with SQL. It then builds a graph of questions and answers in memory
 * and passes it to SaveCallScriptNew. Later asserts read the state that earlier saves left, so the
 * order of calls inside each test matters.
 */
using System;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, and these run against the single
    /// ServiceFixture that the constructor receives.
    /// </summary>
    [Collection("service")]
    public class CallScriptsTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public CallScriptsTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            // xUnit creates a new instance for every test, so each test gets its own client from
            // the fixture.
            service = fixture.Client();
        }

        /// <summary>A customer with one department, category and form; answers the form's ID.</summary>
        internal static int NewForm(ServiceFixture fixture, out int customerId)
        {
            // The "N" format gives 32 hex digits without hyphens, which keeps the customer title
            // and form name unique across runs on a shared database.
            string tag = Guid.NewGuid().ToString("N");
            // Each insert ends with SQLite's last_insert_rowid, so fixture.Sql yields the new
            // row's ID. That ID becomes @p0 of the next insert, chaining customer, department,
            // category and sheet.
            customerId = Convert.ToInt32(fixture.Sql("INSERT INTO Customers (Title, IsActive, Priority) VALUES (@p0, 1, 1); SELECT last_insert_rowid()", "Customer " + tag));
            object dep = fixture.Sql("INSERT INTO Departments (CustomerID, Name, IsActive, Priority) VALUES (@p0, 'Sales', 1, 1); SELECT last_insert_rowid()", customerId);
            object cat = fixture.Sql("INSERT INTO Categories (DepartmentID, Name, IsActive) VALUES (@p0, 'Orders', 1); SELECT last_insert_rowid()", dep);
            return Convert.ToInt32(fixture.Sql("INSERT INTO Sheets (CategoryID, Name, IsActive) VALUES (@p0, @p1, 1); SELECT last_insert_rowid()", cat, "Form " + tag));
        }

        /// <summary>Two questions; the first's answers: one leads to the second question, one ends, one is the editor's empty row (-999).</summary>
        private CallScript NewScript(int formId, string tag)
        {
            // Questions and answers point at their dictionary texts by the IDs these saves return,
            // through ValueID.
            int q1 = service.SaveIdxQuestion(new idxQuestion { txtValue = "Name " + tag });
            int q2 = service.SaveIdxQuestion(new idxQuestion { txtValue = "Reason " + tag });
            int a1 = service.SaveIdxAnswer(new idxAnswer { txtValue = "Order " + tag });
            int a2 = service.SaveIdxAnswer(new idxAnswer { txtValue = "Nothing " + tag });
            Question second = new Question { ValueID = q2, SetOrder = 2, IsActive = true, MoreInfo = "why" };
            Question first = new Question { ValueID = q1, SetOrder = 1, IsActive = true, IsFirstQuestion = true };
            // The branch is given as an object because the second question has no ID yet. The save
            // test checks that it comes back as NextQuestionID equal to the stored second
            // question's ID.
            first.QuestionAnswers.Add(new QuestionAnswer { ValueID = a1, NextQuestion = second });
            first.QuestionAnswers.Add(new QuestionAnswer { ValueID = a2 });
            first.QuestionAnswers.Add(new QuestionAnswer { ValueID = -999 });
            CallScript cs = new CallScript { FormID = formId };
            cs.Questions.Add(first);
            cs.Questions.Add(second);
            return cs;
        }

        [Fact]
        public void DictionaryTextsAndQuestionTypesAreSavedAndListed()
        {
            string tag = Guid.NewGuid().ToString("N");
            int q1 = service.SaveIdxQuestion(new idxQuestion { txtValue = "Q1 " + tag });
            int q2 = service.SaveIdxQuestion(new idxQuestion { txtValue = "Q2 " + tag });
            int a1 = service.SaveIdxAnswer(new idxAnswer { txtValue = "A1 " + tag });
            int a2 = service.SaveIdxAnswer(new idxAnswer { txtValue = "A2 " + tag });
            // Blank or whitespace-only text is not saved and answers 0.
            Assert.Equal(0, service.SaveIdxQuestion(new idxQuestion { txtValue = "  " }));
            Assert.Equal(0, service.SaveIdxAnswer(new idxAnswer { txtValue = "" }));
            service.SaveQuestionType(new QuestionType { Name = "Date " + tag });
            // The blank name is sent on purpose; the last assert checks that no blank type is ever
            // listed.
            service.SaveQuestionType(new QuestionType { Name = " " });

            // The argument acts as an exclusive lower bound on ID. For example, with q1 = 10 and
            // q2 = 11, passing 9 yields 10 and 11, while passing 10 yields only 11. The ID <= q2
            // filter drops rows added after this test's own.
            Assert.Equal(new[] { "Q1 " + tag, "Q2 " + tag }, service.GetAllQuestions(q1 - 1).Where(q => q.ID <= q2).Select(q => q.txtValue));
            Assert.Equal(new[] { "Q2 " + tag }, service.GetAllQuestions(q1).Where(q => q.ID <= q2).Select(q => q.txtValue));
            Assert.Equal(new[] { "A1 " + tag, "A2 " + tag }, service.GetAllAnswers(a1 - 1).Where(a => a.ID <= a2).Select(a => a.txtValue));
            // Nothing newer than a2 exists, which also shows that the blank answer above inserted
            // no row.
            Assert.Empty(service.GetAllAnswers(a2));
            QuestionType[] types = service.GetAllQuestionTypes();
            Assert.Contains(types, t => t.Name == "Date " + tag);
            Assert.DoesNotContain(types, t => t.Name.Trim() == "");
        }

        [Fact]
        public void ScriptIsSavedReadAndItsQuestionsAndAnswersLookedUp()
        {
            int customerId;
            int formId = NewForm(fixture, out customerId);
            string tag = Guid.NewGuid().ToString("N");

            // With true and "ADD" the script is stored as a new version, and the call answers its
            // ID.
            int id = service.SaveCallScriptNew(NewScript(formId, tag), true, "ADD", customerId);

            CallScript cs = service.GetCallScriptByFormID(formId);
            Assert.Equal(id, cs.ID);
            // The Sheet overload needs only the ID to be set.
            Assert.Equal(id, service.GetCallScriptByForm(new Sheet { ID = formId }).ID);
            Question first = cs.Questions.Single(q => q.SetOrder == 1);
            Question second = cs.Questions.Single(q => q.SetOrder == 2);
            Assert.Equal("Reason " + tag, second.idxQuestion.txtValue);
            // Only two answers come back, so the -999 row from NewScript is not stored.
            Assert.Equal(new[] { "Nothing " + tag, "Order " + tag }, first.QuestionAnswers.Select(a => a.idxAnswer.txtValue).OrderBy(t => t));
            Assert.Equal(second.ID, first.QuestionAnswers.Single(a => a.idxAnswer.txtValue == "Order " + tag).NextQuestionID);
            Assert.Null(first.QuestionAnswers.Single(a => a.idxAnswer.txtValue == "Nothing " + tag).NextQuestionID);
            Assert.Equal("Name " + tag, service.GetQuestionByIdWithidxQuestion(first.ID).idxQuestion.txtValue);
            Assert.Equal("Order " + tag, service.GetAnswerByIdWithidxAnswer(first.QuestionAnswers.Single(a => a.NextQuestionID == second.ID).ID).idxAnswer.txtValue);
            Sheet form = service.GetFormWithCallScriptByForm(formId);
            Assert.StartsWith("Form ", form.Name);
            Assert.Equal(new[] { id }, form.CallScripts.Select(s => s.ID));
            // An unknown form ID makes the save answer -999 instead of an ID.
            Assert.Equal(-999, service.SaveCallScriptNew(NewScript(-5, tag), true, "ADD", customerId));
        }

        [Fact]
        public void NewVersionDeactivatesTheOldOneAndKeepsBranching()
        {
            int customerId;
            int formId = NewForm(fixture, out customerId);
            int v1 = service.SaveCallScriptNew(NewScript(formId, Guid.NewGuid().ToString("N")), true, "ADD", customerId);
            CallScript old = service.GetCallScriptByFormID(formId);
            int oldFirst = old.Questions.Single(q => q.SetOrder == 1).ID;
            service.SaveMultiWarnings(new[] { new Warning { CustomerID = customerId, RelationType = 5, RelationId = oldFirst, Message = "Ask slowly", IsActive = true } });

            int v2 = service.SaveCallScriptNew(old, true, "ADD", customerId);

            CallScript cs = service.GetCallScriptByFormID(formId);
            Assert.Equal(v2, cs.ID);
            Assert.NotEqual(v1, v2);
            Question first = cs.Questions.Single(q => q.SetOrder == 1);
            Question second = cs.Questions.Single(q => q.SetOrder == 2);
            Assert.DoesNotContain(first.ID, old.Questions.Select(q => q.ID));
            // The branch is rebuilt to point at the new copy of the second question, not the old
            // one.
            Assert.Equal(second.ID, first.QuestionAnswers.Single(a => a.NextQuestionID != null).NextQuestionID);
            Assert.Equal(first.ID, service.GetWarningsByCustomerId(customerId).Single(w => w.Message == "Ask slowly").RelationId);
            int v3 = service.SaveCallScriptNew(cs, true, "ADD", customerId);
            // History lists only inactive versions, newest first: once v3 is active, it holds v2
            // and then v1.
            Assert.Equal(new[] { v2, v1 }, service.GetAllHistoryCallScriptsByFormID(formId).Select(s => s.ID));
            // An old version keeps both of its questions in history.
            Assert.Equal(2, service.GetAllHistoryCallScriptsByFormID(formId)[1].Questions.Count);
            // The form's CallScripts include every version, active or not.
            Assert.Equal(new[] { v1, v2, v3 }, service.GetFormWithCallScriptByForm(formId).CallScripts.Select(s => s.ID).OrderBy(i => i));
        }

        [Fact]
        public void EditDeleteAndReactivateScripts()
        {
            int customerId;
            int formId = NewForm(fixture, out customerId);
            int v1 = service.SaveCallScriptNew(NewScript(formId, Guid.NewGuid().ToString("N")), true, "ADD", customerId);
            CallScript cs = service.GetCallScriptByFormID(formId);
            Question first = cs.Questions.Single(q => q.SetOrder == 1);
            first.MoreInfo = "Spell it";
            cs.Questions.Single(q => q.SetOrder == 2).IsActive = false;

            // Passing false saves in place and answers the same ID.
            Assert.Equal(v1, service.SaveCallScriptNew(cs, false, "ADD", customerId));
            CallScript edited = service.GetCallScriptByFormID(formId);
            Assert.Equal(v1, edited.ID);
            // The question set inactive above is no longer returned when the active script is
            // read.
            Assert.Equal(new[] { first.ID }, edited.Questions.Select(q => q.ID));
            Assert.Equal("Spell it", edited.Questions[0].MoreInfo);

            int v2 = service.SaveCallScriptNew(edited, true, "ADD", customerId);
            // DELETE needs only FormID; it answers 0 and leaves the form with no active script.
            Assert.Equal(0, service.SaveCallScriptNew(new CallScript { FormID = formId }, false, "DELETE", customerId));
            Assert.Null(service.GetCallScriptByFormID(formId));
            // Reactivating by ID makes v1 the form's active script again.
            service.ActiveCallscriptByCallScriptID(v1);
            Assert.Equal(v1, service.GetCallScriptByFormID(formId).ID);
            service.DeleteCallScriptByFormID(formId);
            Assert.Null(service.GetCallScriptByFormID(formId));
            // Deleted versions stay in history.
            Assert.Equal(new[] { v1, v2 }, service.GetAllHistoryCallScriptsByFormID(formId).Select(s => s.ID).OrderBy(i => i));
            // Once the form has no active script, saving the edited script in place with EDIT
            // answers -999.
            Assert.Equal(-999, service.SaveCallScriptNew(edited, false, "EDIT", customerId));
        }

        [Fact]
        public void ScriptHasCallsOnceAStepUsedOneOfItsQuestions()
        {
            int customerId;
            int formId = NewForm(fixture, out customerId);
            int id = service.SaveCallScriptNew(NewScript(formId, Guid.NewGuid().ToString("N")), true, "ADD", customerId);
            Assert.False(service.CheckIfCallScriptHaveCalls(id));

            fixture.Sql("INSERT INTO CallSteps (CallID, QuestionID, State) VALUES (1, @p0, 1)", service.GetCallScriptByFormID(formId).Questions[0].ID);

            Assert.True(service.CheckIfCallScriptHaveCalls(id));
        }

        [Fact]
        public void TemplateWithQuestionsAndAnswersIsSavedAndRead()
        {
            CallScriptTemplate template = new CallScriptTemplate();
            // Builds two questions: the first with two answers, the second with one.
            for (int answers = 2; answers >= 1; answers--)
            {
                CallScriptTemplateQuestion question = new CallScriptTemplateQuestion();
                for (int i = 0; i < answers; i++)
                {
                    question.CallScriptTemplateAnswers.Add(new CallScriptTemplateAnswer());
                }
                template.CallScriptTemplateQuestions.Add(question);
            }

            int id = service.SaveCallScriptTemplate(template);

            CallScriptTemplate saved = service.GetCallScriptTemplate(id);
            // Ordering by ID restores insertion order, so the answer counts read 2 then 1.
            Assert.Equal(new[] { 2, 1 }, saved.CallScriptTemplateQuestions.OrderBy(q => q.ID).Select(q => q.CallScriptTemplateAnswers.Count));
            Assert.All(saved.CallScriptTemplateQuestions, q => Assert.Equal(id, q.CallScriptTemplateID));
            saved.CallScriptTemplateQuestions.Add(new CallScriptTemplateQuestion());
            // Saving an existing template keeps its ID and adds the new question to it.
            Assert.Equal(id, service.SaveCallScriptTemplate(saved));
            Assert.Equal(3, service.GetCallScriptTemplate(id).CallScriptTemplateQuestions.Count);
            // The list of all templates comes without questions loaded, hence the count of 0.
            Assert.Contains(service.GetAllGetCallScriptTemplate(), t => t.ID == id && t.CallScriptTemplateQuestions.Count == 0);
            // An unknown template ID answers null.
            Assert.Null(service.GetCallScriptTemplate(-1));
        }
    }
}
