/*
 * Maintains call scripts, the question-and-answer flows tied to a form, in two ways:
 * SaveCallScript writes through stored procedures on the SqlCallbiz connection, while the reads
 * and the IsActive changes go through short-lived CallBizEntities contexts. A save runs in a fixed
 * order: the script row, then deactivation of inactive questions and their answers, then every
 * remaining question, then every answer, and last a warnings refresh for the customer. The reads
 * eager-load the question graph before the context is disposed, and the form-based reads swap each
 * script's Questions for a collection holding only the active ones.
 */
using System.Collections.Generic;
using CallBizDTO;
using System.Data.Entity;
using System.Linq;
using HelperCommon;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using CallBizDTO.BLL.IO;



namespace DorvoFen
{
    public class CallScriptManager
    {
        /// <summary>
        /// Returns the saved script ID, 0 after a DELETE, or -999 as soon as any stored procedure
        /// reports -999 in the first cell of its first row. Each procedure runs on its own, so
        /// steps already done stay in place after an early -999 return, and the warnings refresh is
        /// skipped on that path.
        /// </summary>
        public int SaveCallScript(CallScript cs, bool CreateNewCallScript, string TypeAction, int CustomerID)
        {
            WarningsManager wrngManager = new WarningsManager();
            //Check the TypeAction
            if (TypeAction != "DELETE")
            {
                // Any action other than DELETE is overwritten, whatever the caller passed: ADD for
                // a new script, EDIT otherwise.
                TypeAction = (CreateNewCallScript == true) ? "ADD" : "EDIT";
            }
            // Keeps the incoming ID if the script procedure returns no rows.
            int CallScriptID = cs.ID;
            int QuestionID = 0;
            int QuestionAnswerID = 0;

            //Connection variables
            SqlProviders sp = new SqlProviders();
            sp.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary listDic = new ListDictionary();

           
            //Step 1 : Save CallScript
            listDic.Add("@CustomerID", CustomerID);
            listDic.Add("@FormID", cs.FormID);
            listDic.Add("@TypeAction", TypeAction);
            DataTable dt = sp.LoadFromSqlDataTable("sp_set_callscript", listDic);
            if (dt.Rows.Count > 0)
            {
                if (Input.Num(dt.Rows[0][0]) == -999)
                {
                    return -999;
                }
                CallScriptID = Input.Num(dt.Rows[0][0]);
            }
            // A DELETE stops after the script row: no question or answer is touched, and 0 is
            // returned.
            if (TypeAction != "DELETE")
            {
                ////Step 2.3  : Not Active Question
                List<Question> notActivequestions = cs.Questions.Where<Question>(q => q.IsActive == false).ToList();
                foreach (Question question in notActivequestions)
                {
                    listDic = new ListDictionary();
                    listDic.Add("@QuestionID", question.ID);
                    dt = sp.LoadFromSqlDataTable("sp_set_notactive_question", listDic);
                    if (dt.Rows.Count > 0 && Input.Num(dt.Rows[0][0]) == -999)
                    {
                        return -999;
                    }

                    //Step 2.4  : Not Active QuestionAnswer
                    foreach (QuestionAnswer questionanswer in question.QuestionAnswers)
                    {
                        listDic = new ListDictionary();
                        listDic.Add("@QuestionAnswerID", questionanswer.ID);
                        dt = sp.LoadFromSqlDataTable("sp_set_notactive_questionAnswer", listDic);
                        if (dt.Rows.Count > 0 && Input.Num(dt.Rows[0][0]) == -999)
                        {
                            return -999;
                        }
                    }
                }
                //Step 2.0 : Check if to remove a new question that was deleted and not saved
                if (CreateNewCallScript)
                {
                    for (int questInx = 0; questInx < cs.Questions.Count; questInx++)
                    {
                        if (cs.Questions[questInx].IsActive == false || string.IsNullOrEmpty(cs.Questions[questInx].SetOrder.ToString()))
                        {
                            //New question that not required
                            cs.Questions.RemoveAt(questInx);
                            // Steps back after RemoveAt so the item that shifted into this slot is
                            // checked: with [A inactive, B], A is removed at 0, the index goes to
                            // -1 and then 0, and B is examined.
                            questInx--;
                        }
                    }

                }

                //Step 2.1 : Insert Question
                foreach (Question question in cs.Questions)
                {
                    // Passes 0 for every question of a new script and the stored ID otherwise;
                    // PrevQuestionID below always carries the question's own ID.
                    QuestionID = (CreateNewCallScript) ? 0 : question.ID;

                    listDic = new ListDictionary();
                    listDic.Add("@QuestionID", QuestionID);
                    listDic.Add("@CallScriptID", CallScriptID);
                    listDic.Add("@SetOrder", Input.Num(question.SetOrder));
                    listDic.Add("@ValueID", Input.Num(question.ValueID));
                    listDic.Add("@TypeID", Input.Num(question.TypeID));
                    listDic.Add("@IsFirstQuestion", Input.Bool(question.IsFirstQuestion));
                    listDic.Add("@IsRequired", Input.Bool(question.IsRequired));
                    listDic.Add("@IsActive", Input.Bool(question.IsActive));
                    listDic.Add("@IsNextQuestionEnabled", Input.Bool(question.IsNextQuestionEnabled));
                    listDic.Add("@MoreInfo", Input.Str(question.MoreInfo));
                    listDic.Add("@MoreInfoBefore", Input.Bool(question.MoreInfoBefore));
                    listDic.Add("@WaterMark", Input.Str(question.WaterMark));
                    listDic.Add("@PrevQuestionID", Input.Num(question.ID));
                    dt = sp.LoadFromSqlDataTable("sp_set_question", listDic);
                    if (dt.Rows.Count > 0 && Input.Num(dt.Rows[0][0]) == -999)
                    {
                        return -999;
                    }
                }
                //Step 3.1  : Insert QuestionAnswer
                foreach (Question question in cs.Questions)
                {
                    // Each answer is sent with CallScriptID and its question's ValueID rather than
                    // a question row ID.
                    foreach (QuestionAnswer questionanswer in question.QuestionAnswers)
                    {
                        QuestionAnswerID = (CreateNewCallScript) ? 0 : questionanswer.ID;
                        // A linked NextQuestion takes precedence over NextQuestionID: with
                        // NextQuestion.ValueID 5 the procedure gets @NextQuestionValueID 5 and
                        // @NextQuestionID 0; with no NextQuestion it gets 0 and the converted
                        // NextQuestionID.
                        int valueNextQ = questionanswer.NextQuestion == null ? 0 : Input.Num(questionanswer.NextQuestion.ValueID);
                        int NextQuestionID = valueNextQ > 0 ? 0 : Input.Num(questionanswer.NextQuestionID);
                        // An answer is skipped only when it points to no next question, has a
                        // QuestionAnswerID of 0 (every answer of a new script), and has a ValueID
                        // of -999; an answer with a nonzero ID is always sent.
                        bool insertAnswer = true;
                        //Before insert check that there is veil response
                        if (valueNextQ == 0 && NextQuestionID == 0 && QuestionAnswerID == 0 && questionanswer.ValueID == -999)
                        {
                            insertAnswer = false;
                        }
                        if (insertAnswer)
                        {
                            //Save QuestionAnswer
                            listDic = new ListDictionary();
                            listDic.Add("@CallScriptID", CallScriptID);
                            listDic.Add("@QuestionValueID", question.ValueID);

                            listDic.Add("@NextQuestionValueID", valueNextQ);
                            listDic.Add("@NextQuestionID", NextQuestionID);

                            listDic.Add("@AnswerValueID", questionanswer.ValueID);
                            listDic.Add("@QuestionAnswerID", QuestionAnswerID);
                            listDic.Add("@MoreInfo", Input.Str(questionanswer.MoreInfo));
                            listDic.Add("@PrevQuestionAnswerID", questionanswer.ID);
                            dt = sp.LoadFromSqlDataTable("sp_set_questionAnswer", listDic);
                            if (dt.Rows.Count > 0 && Input.Num(dt.Rows[0][0]) == -999)
                            {
                                return -999;
                            }
                        }
                    }
                }
                // Warnings are recomputed for the customer only after every step has succeeded.
                wrngManager.SetWarnings(CustomerID);
                return CallScriptID;
            }
            wrngManager.SetWarnings(CustomerID);
            return 0;
        }

        /// <summary>
        /// Returns true when at least one call step refers to a question that belongs to this
        /// script.
        /// </summary>
        public bool CheckIfCallScriptHaveCalls(int CallScriptID)
        {
            using (CallBizEntities callBizDB = new CallBizEntities())
            {
                int count = callBizDB.CallSteps.Include("Questions").Count(p => p.Question.CallScriptID == CallScriptID);
                if (count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public void DeleteCallScriptByFormID(int FormID)
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                // Throws when the form has more than one active script; with none there is
                // nothing to delete.
                CallScript cs = db.CallScripts.SingleOrDefault(p => p.FormID == FormID && p.IsActive == true);
                if (cs == null)
                    return;
                // Tracking is switched on before IsActive changes so the self-tracking entity
                // records the edit; MarkAsModified and ApplyChanges then push the entity into this
                // context as modified.
                cs.ChangeTracker.ChangeTrackingEnabled = true;
                cs.IsActive = false;
                cs.MarkAsModified();
                db.CallScripts.ApplyChanges(cs);
                db.SaveChanges();
            }


        }

        public void ActiveCallscriptByCallScriptID(int CallScriptID)
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                // Unlike the delete path, this has no null check, so an unknown ID leads to a
                // NullReferenceException on the next line.
                CallScript cs = db.CallScripts.SingleOrDefault(p => p.ID == CallScriptID);
                cs.IsActive = true;
                cs.MarkAsModified();
                db.CallScripts.ApplyChanges(cs);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Get the not active CallScripts by Form.
        /// </summary>
        /// <param name="FormID"></param>
        /// <returns></returns>
        public CallScript[] GetAllHistoryCallScriptsByFormID(int FormID)
        {
            List<CallScript> lstCallScript;
            using (CallBizEntities db = new CallBizEntities())
            {
                // The Include path pulls the question graph in and ToList runs before disposal,
                // because the filtering below works on the detached objects.
                lstCallScript = db.CallScripts.Include("Questions.idxQuestion.Questions.QuestionType.Questions.QuestionAnswers.idxAnswer").Where(p => p.FormID == FormID && p.IsActive == false).ToList();
            }
            if (lstCallScript.Count > 0)
            {
                foreach (CallScript cs in lstCallScript)
                {
                    if (cs != null)
                    {
                        // The active questions are copied into a new collection that replaces
                        // cs.Questions, so callers see only active questions while the rest of the
                        // script stays as loaded.
                        TrackableCollection<Question> QuetionCol = new TrackableCollection<Question>();
                        foreach (Question quest in cs.Questions.Where(p => p.IsActive == true))
                        {
                            QuetionCol.Add(quest);
                        }
                        //First : Clear the old questions from the callscript that we pull from the DB
                        cs.Questions.Clear();
                        //Second : Add the new questions that we manipulate with them recursive activity
                        cs.Questions = QuetionCol;
                    }
                }
                // Newest Created first.
                lstCallScript = lstCallScript.OrderByDescending(p => p.Created).ToList();
            }
            // Returns an empty array, not null, when the form has no inactive scripts.
            return lstCallScript.ToArray<CallScript>();
        }



        /// <summary>
        /// Returns the form's single active script with only its active questions, or null when
        /// there is none; SingleOrDefault throws if the form has more than one active script.
        /// </summary>
        public CallScript GetCallScriptByFormID(int FormID)
        {
            CallScript cs = null;
            using (CallBizEntities wc = new CallBizEntities())
            {
                cs = wc.CallScripts.Include("Questions.idxQuestion").Include("Questions.QuestionAnswers.idxAnswer").Include("Questions.QuestionType").SingleOrDefault(p => p.FormID == FormID && p.IsActive == true);


                if (cs != null)
                {
                    TrackableCollection<Question> QuetionCol = new TrackableCollection<Question>();
                    foreach (Question quest in cs.Questions.Where(p => p.IsActive == true))
                    {
                        QuetionCol.Add(quest);
                    }
                    //First : Clear the old questions from the callscript that we pull from the DB
                    cs.Questions.Clear();
                    //Second : Add the new questions that we manipulate with them recursive activity
                    cs.Questions = QuetionCol;
                }
            }
            return cs;
        }

        /// <summary>
        /// Looks up the script by the sheet's ID.
        /// </summary>
        public CallScript GetCallScriptByForm(Sheet f)
        {
            return GetCallScriptByFormID(f.ID);
        }

        /// <summary>
        /// Looks up by cs.ID only; unlike the form-based reads, inactive questions are kept.
        /// </summary>
        public CallScript GetCallScriptByCS(CallScript cs)
        {
            CallScript GettedCS = null;

            using (CallBizEntities wc = new CallBizEntities())
            {
                GettedCS = wc.CallScripts.Include("Questions.idxQuestion.Questions.QuestionAnswers.idxAnswer").SingleOrDefault(p => p.ID == cs.ID);
            }

            return GettedCS;
        }

        /// <summary>
        /// Runs the same query as GetCallScriptByCS, keyed by a plain ID, and returns null when no
        /// script has that ID.
        /// </summary>
        public CallScript GetCallScriptById(int id)
        {
            CallScript GettedCS = null;

            using (CallBizEntities wc = new CallBizEntities())
            {
                GettedCS = wc.CallScripts.Include("Questions.idxQuestion.Questions.QuestionAnswers.idxAnswer").SingleOrDefault(p => p.ID == id);
            }

            return GettedCS;
        }

    }
}
