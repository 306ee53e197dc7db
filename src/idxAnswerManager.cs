/*
 * Lists answer texts through the sp_get_idxAnswers stored procedure and saves single idxAnswer
 * entities through the entity context.
 */
using CallBizDTO;
using HelperCommon;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;

namespace DorvoFen
{
    public class idxAnswerManager
    {
        public idxAnswer[] GetAllAnswers(int lastID)
        {
            SqlProviders sp = new SqlProviders();
            // The SqlCallbiz connection string is read from configuration on every call.
            sp.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary param = new ListDictionary();
            param = new ListDictionary();
            // lastID is passed unchanged as the procedure's @ID parameter.
            param.Add("@ID", lastID);
            DataTable dt = sp.LoadFromSqlDataTable("sp_get_idxAnswers",param);

            // Each row is mapped by casting its ID and txtValue columns directly, so they must
            // hold an int and a string.
            return dt.Rows.Cast<System.Data.DataRow>()
                .Select(row => new idxAnswer
                {
                    ID = (int)row["ID"],
                    txtValue = (string)row["txtValue"]
                })
                .ToArray();
        }

        public int SaveIdxAnswer(idxAnswer ia)
        {
            int id;
            // A null answer or one with blank text is not saved and yields 0.
            if (ia != null &&  ia.txtValue.Trim() != String.Empty)
            {
                using (var context = new CallBizEntities())
                {

                    context.idxAnswers.ApplyChanges(ia);

                    context.SaveChanges();
                    // This is read after SaveChanges, so an added answer returns the key the save
                    // assigned.
                    id = ia.ID;
                }
            }
            else
                return 0;
            return id;
        }

    }
}
