/*
 * Saves and lists question texts. SaveIdxQuestion writes through the entity context, while
 * GetAllQuestions reads through the sp_get_idxQuestions stored procedure. ValidateIdxQuestion is
 * the static check that QuestionManager.Add_Question runs before applying an idxQuestion.
 */
using CallBizDTO;
using HelperCommon;
using HelperCommon.Interfaces;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace DorvoFen
{
    public class idxQuestionManager
    {
        public int SaveIdxQuestion(idxQuestion iq)
        {
            int id;
            // A null entity or blank text returns 0 instead of an ID, so a result of 0 means
            // nothing was saved.
            if (iq != null && iq.txtValue.Trim() != String.Empty)
            {
                using (var context = new CallBizEntities())
                {

                    context.idxQuestions.ApplyChanges(iq);

                    context.SaveChanges();
                    id = iq.ID;
                }
            }
            else
                return 0;
            return id;
        }
        public idxQuestion[] GetAllQuestions(int lastID)
        {
            SqlProviders sp = new SqlProviders();
            // The SqlCallbiz connection string is read from configuration on every call.
            sp.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary param = new ListDictionary();
            param = new ListDictionary();
            // lastID goes unchanged into the procedure's @ID parameter.
            param.Add("@ID",lastID);
            DataTable dt = sp.LoadFromSqlDataTable("sp_get_idxQuestions", param);

            // Rows are mapped by direct casts of the ID and txtValue columns into new idxQuestion
            // objects.
            return dt.Rows.Cast<System.Data.DataRow>()
                .Select(row => new idxQuestion
                {
                    ID = (int)row["ID"],
                    txtValue = (string)row["txtValue"]
                })
                .ToArray();
        }

        public static bool ValidateIdxQuestion(CallBizDTO.idxQuestion iq)
        {
            // A null entity, null text or whitespace-only text fails.
            return (iq != null) && (iq.txtValue != null) && (iq.txtValue.Trim() != "");
        }

    }
}
