/*
 * Loads question answers and adds or updates them. A write requires ValidateQuestionAnswer to pass
 * and an ID and ChangeTracker state that match the operation: ID 0 and Added for an add, a nonzero
 * ID and Modified for an update. Anything else is ignored without error.
 */
using System.Linq;
using CallBizDTO;

namespace DorvoFen
{
    public class QuestonAnswerManager
    {
        public QuestonAnswerManager()
        {
        }

        public QuestionAnswer GetAnswerByIdWithidxAnswer(int id)
        {
            using (var context = new CallBizEntities())
            {
                // Include loads idxAnswer so it can be read once the context is gone, and
                // SingleOrDefault throws if the ID matches several rows.
                return context.QuestionAnswers.Include("idxAnswer").SingleOrDefault(q => q.ID == id);
            }
        }

        public void Add_QuestionAnswer(QuestionAnswer qa)
        {
            if (ValidateQuestionAnswer(qa) && (qa.ID == 0) && (qa.ChangeTracker.State == CallBizDTO.ObjectState.Added))
            {
                using (var context = new CallBizEntities())
                {
                    context.QuestionAnswers.ApplyChanges(qa);
                    context.SaveChanges();
                }

            }
        }

        public void Update_QuestionAnswer(QuestionAnswer qa)
        {
            if (ValidateQuestionAnswer(qa) && (qa.ID != 0) && (qa.ChangeTracker.State == CallBizDTO.ObjectState.Modified))
            {
                using (var context = new CallBizEntities())
                {
                    context.QuestionAnswers.ApplyChanges(qa);
                    context.SaveChanges();
                }

            }
        }

        public QuestionAnswer GetQuestionAnswerById(int i)
        {
            using (var context = new CallBizEntities())
            {
                // There is no Include here, so idxAnswer is not eagerly loaded, and FirstOrDefault
                // returns the first match or null.
                return context.QuestionAnswers.FirstOrDefault(q => q.ID == i);
            }
        }

        public static bool ValidateQuestionAnswer(QuestionAnswer qa)
        {
            // An answer is valid only when its idxAnswer is attached.
            return (qa != null) && (qa.idxAnswer != null);
        }
    }
}
