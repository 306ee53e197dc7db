/*
 * Saves and lists question types; SaveQuestionType validates first and does nothing for invalid
 * input.
 */
using CallBizDTO;
using System;
using System.Linq;
using System.Data.SqlClient;



namespace DorvoFen
{
    public class QuestionTypesManager
    {
        public QuestionTypesManager()
        {

        }
        public void SaveQuestionType(QuestionType qt)
        {
            if (ValidateQuestionType(qt))
            {
                using (var context = new CallBizEntities())
                {
                    context.QuestionTypes.ApplyChanges(qt);
                    context.SaveChanges();
                }
            }
        }
        public CallBizDTO.QuestionType[] GetAllQuestionTypes()
        {
            using (var context = new CallBizEntities())
            {
                return context.QuestionTypes.ToArray();
            }
        }

        protected static bool ValidateQuestionType(CallBizDTO.QuestionType qt)
        {
            // Because of the Trim, a whitespace-only name such as " " is rejected just like a null
            // one.
            return (qt !=null) && (qt.Name != null) && (qt.Name.Trim() != "");
        }
    }
}
