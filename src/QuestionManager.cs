/*
 * Reads, adds, updates and soft-deletes questions, and builds ValueID-to-text dictionaries from
 * questions whose idxQuestion is loaded. A write runs only when the question's ChangeTracker state
 * and IDs fit the operation; otherwise nothing happens. Reads return only active questions, which
 * is how Delete_Question's IsActive flag hides a question.
 */
using CallBizDTO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace DorvoFen
{
    public class QuestionManager
    {
        public QuestionManager()
        {

        }
        public Question GetQuestionById(int id)
        {
             using (var context = new CallBizEntities()){
                 return context.Questions.SingleOrDefault(q => q.ID == id && q.IsActive == true);
             }
        }
        public Question GetQuestionByIdWithidxQuestion(int id)
        {
            using (var context = new CallBizEntities())
            {
                // Include loads the linked idxQuestion, so its txtValue can still be read after
                // the context is disposed.
                return context.Questions.Include("idxQuestion").SingleOrDefault(q => q.ID == id && q.IsActive == true);
            }
        }
        public void Add_Question(Question q)
        {
            // A new question must be marked Added, have no ID yet, have a nonzero ValueID and have
            // an idxQuestion attached.
            if (q != null && q.ChangeTracker.State == CallBizDTO.ObjectState.Added && (q.ID == 0 && q.ValueID !=0 && q.idxQuestion != null))
            {
                using (var context = new CallBizEntities())
                {
                    // The idxQuestion is applied before the question, and only when its text is
                    // non-blank.
                    if (idxQuestionManager.ValidateIdxQuestion(q.idxQuestion))
                    {
                        context.idxQuestions.ApplyChanges(q.idxQuestion);
                    }
                    context.Questions.ApplyChanges(q);
                    context.SaveChanges();
                }

            }
        }

        public void Update_Question(Question q)
        {
            if (q != null && q.ChangeTracker.State == CallBizDTO.ObjectState.Modified && (q.ID != 0 && q.ValueID != 0))
            {
                using (var context = new CallBizEntities())
                {   
                     context.Questions.ApplyChanges(q);
                     context.SaveChanges();
                }
            }
        }
        public void Delete_Question(Question q)
        {
            if (q != null && q.ChangeTracker.State == CallBizDTO.ObjectState.Deleted)
            {
                using (var context = new CallBizEntities())
                {
                    // The Deleted mark becomes Modified with IsActive false, so GetQuestionById
                    // then returns null for this question.
                    q.ChangeTracker.State = CallBizDTO.ObjectState.Modified;
                    q.IsActive = false;
                    context.Questions.ApplyChanges(q);
                    context.SaveChanges();
                }
            }
        }

        public Dictionary<int,string> GetQuestionByIdx_CallScriptId(CallScript s)
        {
            // An unsaved script (ID 0) returns null rather than an empty dictionary.
            if(s.ID==0)
                return null;

            // Works on the script's in-memory Questions, which must have idxQuestion loaded.
            // ToDictionary throws if two questions share a ValueID.
            return s.Questions.Where(q => q.CallScriptID == s.ID).ToDictionary(p => p.ValueID, p => p.idxQuestion.txtValue);
        }

        public Dictionary<int,string>GetQuestionByIdx_QuestionArr(Question[] questions)
        {
            Dictionary<int, string> d = new Dictionary<int, string>();
            // An empty array returns null, not an empty dictionary, and a duplicate ValueID makes
            // Add throw.
            if (questions.Length==0)
                return null;

            foreach (Question question in questions)
            {
                d.Add(question.ValueID, question.idxQuestion.txtValue);
            }
            return d;
        }
    }
}
