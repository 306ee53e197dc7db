/*
 * Reads call records with their related data and persists calls that agents fill in, along with
 * what must follow a save. SaveCall inserts a call whose ID is 0 in one save. For an existing call
 * it reloads the record, copies in the new steps and message queues, and saves with one retry.
 * When the call is closed it then triggers queueing, XML generation, distribution and push
 * notification. After either path, a Remark beginning with "05" sends the call to
 * SetCustomerDetectionCalls, which writes selected answers through a stored procedure. SaveCall,
 * Add2Log and GetCustomerDetection set the shared sqlProviders connection string before use, and
 * every log entry replaces the shared parameters field before calling sp_set_logs.
 */
using System;
using System.Net.Mail;
using System.Configuration;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Data.Entity;
using System.Messaging;

using HelperCommon;
using CallBizDTO;
using DorvoFen;
using System.Xml.Serialization;

namespace DorvoFen
{
    public partial class CallsManager
    {
        const int DEFAULT_COMPANY = 1;
        const int APIDistribution = 53;
        const int WHATSAPP_DISTRIBUTION = 61;
        MessageQueue MyMessageQ;
        System.Messaging.Message MyMessage;

        /// <summary>
        /// Returns the department's calls ordered by StartDate, with their customer, steps,
        /// question and answer texts, user actions and emergency messages loaded. The lower bound
        /// is tested on StartDate and the upper bound on EndTime, so a call is returned only if it
        /// starts at or after FromDateTime and ends strictly before ToDateTime.
        /// </summary>
        public Call[] GetCallsByCustomer(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime)
        {
            // A DepartmentID of 0 returns null rather than an empty array, so callers must check
            // for null.
            if (DepartmentID == 0)
            {
                return null;
            }
            using (CallBizEntities context = new CallBizEntities())
            {
                // The Include paths decide which related entities are filled in, because the array
                // is returned after the context is disposed.
                var calls = context.Calls.Include("Department.Customer").Include("CallSteps.Question.idxQuestion").Include("CallSteps.QuestionAnswer.idxAnswer").Include("CallSteps.UsersAction").Include("CallSteps.EmergencyMessage").Where(p => p.Department.ID == DepartmentID && p.StartDate >= FromDateTime && p.EndTime < ToDateTime).OrderBy(p => p.StartDate).ToArray();
                foreach (var call in calls)
                {
                    var steps = call.CallSteps.OrderBy(p => p.StepNumber);
                }
                return calls;
            }
        }

        /// <summary>
        /// Loads a single call with only its department and customer. It returns null when no call
        /// has the ID. SaveCall relies on the loaded Department to read CustomerID for new message
        /// queues.
        /// </summary>
        public Call GetCallsByID(int CallID)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                return context.Calls.Include("Department.Customer").Where(p => p.ID == CallID).SingleOrDefault();
            }
        }


        /// <summary>
        /// Works like GetCallsByID but also loads every step's form, question texts, chosen answer,
        /// user action, emergency message and action status, for callers that need the full call.
        /// </summary>
        public Call GetCallsByID2(int CallID)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                return context.Calls.Include("Department.Customer").Include("CallSteps.Question.CallScript.Form").Include("CallSteps.Question.idxQuestion").Include("CallSteps.QuestionAnswer.idxAnswer").Include("CallSteps.UsersAction").Include("CallSteps.EmergencyMessage").Include("CallSteps.CallActionStatus").Where(p => p.ID == CallID).SingleOrDefault();
            }
        }

        /// <summary>
        /// Saves without the SMS-to-end-client option by passing false through to
        /// GenerateXmlStringToCall.
        /// </summary>
        public int SaveCall(Call NewCall)
        {
            bool smsEndClientFlag = false;
            return this.SaveCall(NewCall, smsEndClientFlag);
        }

        /// <summary>
        /// Writes one detected answer row through EndClient.SP_SetCustomerDetectionCall and returns
        /// the helper's bool result. Exactly one of answerText and freeAnswerDetails is filled by
        /// SetCustomerDetectionCalls, and the call's Remark arrives here as phone.
        /// </summary>
        private bool SetCustomerDetectionCall(int customerID, int departmentID, int callID, string phone, int formID, string formName, int callScriptID, int questionID, string questionText, int answerID, string answerText, string freeAnswerDetails)
        {
            // Uses its own SqlProviders instance, so it does not touch the shared sqlProviders or
            // parameters fields.
            SqlProviders helper = new SqlProviders();
            helper.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", customerID);
            parameters.Add("@DepartmentID", departmentID);
            parameters.Add("@CallID", callID);
            parameters.Add("@Phone", phone);
            parameters.Add("@FormID", formID);
            parameters.Add("@FormName", formName);
            parameters.Add("@CallScriptID", callScriptID);
            parameters.Add("@QuestionID", questionID);
            parameters.Add("@QuestionText", questionText);
            parameters.Add("@AnswerID", answerID);
            parameters.Add("@AnswerText", answerText);
            parameters.Add("@FreeAnswerDetails", freeAnswerDetails);
            return helper.LoadFromSql("EndClient.SP_SetCustomerDetectionCall", parameters);
        }

        /// <summary>
        /// Inserts a new call when its ID is 0. Otherwise it appends new steps and message queues
        /// and, once the call is closed, fires alerts, notifications and distribution. A failed
        /// save is logged and retried once; when the retry fails too, the error is thrown. Otherwise
        /// the method returns NewCall.ID.
        /// </summary>
        public int SaveCall(Call NewCall, bool smsEndClientFlag)
        {
            // key_save is a 17-digit timestamp (4 year, 2 month, 2 day, 2 hour in 24-hour form, 2
            // minute, 2 second, 3 millisecond digits). It tags the log lines of one save attempt
            // and its retry so they can be matched.
            string key_save = "";
            // The connection string is set first because every log write below, including the one
            // in the CheckContactEmergency catch, goes through sqlProviders.
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            NewCall.record_time = DateTime.Now;
            // A null IsNoDistribution becomes false. Otherwise the value goes through Input.Bool,
            // so later checks never see null.
            NewCall.IsNoDistribution = (NewCall.IsNoDistribution == null) ? false : CallBizDTO.BLL.IO.Input.Bool(NewCall.IsNoDistribution);
            // A reason ID of 0 is stored as null, so zero never reaches the database as a reason.
            NewCall.NoBillingReasonID = (NewCall.NoBillingReasonID == 0) ? null : NewCall.NoBillingReasonID;
            // CheckContactEmergency may change NewCall through ref before it is saved. Its
            // failures are only logged, so the save still goes ahead.
            try { this.CheckContactEmergency(ref NewCall); }
            catch (Exception exp)
            {
                parameters = new ListDictionary();
                parameters.Add("@mess_desc", "SaveCall CheckContactEmergency Catch 1:CallID=" + NewCall.ID + ";Message= " + exp.Message + ",InnerException=" + exp.InnerException);
                sqlProviders.LoadFromSql("sp_set_logs", parameters);
            }
            // An ID of 0 marks a call that has never been stored. Any other ID takes the update
            // path.
            if (NewCall.ID == 0)
            {
                key_save = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                using (CallBizEntities context = new CallBizEntities())
                {
                    try
                    {
                        // After SaveChanges, NewCall.ID holds the generated key, which the log
                        // line and the final return read.
                        context.Calls.ApplyChanges(NewCall);
                        context.SaveChanges();
                        /*system log*/
                        parameters = new ListDictionary();
                        parameters.Add("@mess_desc", "CallID=" + NewCall.ID + ";key_save=" + key_save + "Save First Call");
                        sqlProviders.LoadFromSql("sp_set_logs", parameters);
                    }
                    catch (Exception exp1)
                    {
                        /*system log*/
                        parameters = new ListDictionary();
                        parameters.Add("@mess_desc", "CallID=" + NewCall.ID + ";key_save=" + key_save + "Save First Call Catch:Message= " + exp1.Message + ",InnerException=" + exp1.InnerException);
                        sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        // A failed first insert is tried once more with the same entity. If the
                        // second attempt also fails, it is logged and rethrown.
                        try
                        {
                            context.Calls.ApplyChanges(NewCall);
                            context.SaveChanges();
                            /*system log*/
                            parameters = new ListDictionary();
                            parameters.Add("@mess_desc", "CallID=" + NewCall.ID + ";key_save=" + key_save + "Save First Call After Catch First");
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        }
                        catch (Exception exp2)
                        {
                            /*system log*/
                            parameters = new ListDictionary();
                            parameters.Add("@mess_desc", "CallID=" + NewCall.ID + ";key_save=" + key_save + "Save First Call After Catch Second:Message= " + exp2.Message + ",InnerException=" + exp2.InnerException);
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                            throw;
                        }
                    }
                }
            }
            else
            {
                if (NewCall.ID != 0)
                {
                    // Runs for every existing call, even when no new steps or queues are sent.
                    this.SaveReshetCallAudioLink(NewCall);
                }
                // An existing call with no steps in the payload gets only the audio-link handling
                // above. No distribution flag update, close handling or queueing happens for it.
                if (NewCall.CallSteps != null && NewCall.CallSteps.Count > 0)
                {
                    using (CallBizEntities context = new CallBizEntities())
                    {
                        // The distribution flag and no-billing reason are written straight through
                        // a stored procedure before the entity save, using the values normalised
                        // at the top of the method.
                        parameters = new ListDictionary();
                        parameters.Add("@CallID", NewCall.ID);
                        parameters.Add("@IsNoDistribution", NewCall.IsNoDistribution);
                        parameters.Add("@NoBillingReasonID", NewCall.NoBillingReasonID);
                        sqlProviders.LoadFromSql("sp_set_calls_IsNoDistribution", parameters);
                        // Changes are applied to a freshly loaded copy of the call, not to
                        // NewCall. Only fields copied onto it explicitly reach the database here.
                        // GetCallsByID2 is not used, so its steps are not loaded.
                        Call call = this.GetCallsByID(NewCall.ID);
                        call.NoBillingReasonID = NewCall.NoBillingReasonID;
                        // FID keeps the form of the first new step that has one. It later decides
                        // whether a push notification may be sent.
                        int FID = 0;
                        foreach (CallStep step in NewCall.CallSteps)
                        {
                            // Steps with a non-zero ID already exist and are skipped, so resending
                            // a whole call adds only its new steps.
                            if (step.ID == 0)
                            {
                                CallStep st = new CallStep();
                                st.Call = call;
                                st.ActionID = step.ActionID;
                                st.AnswerID = step.AnswerID;
                                st.CallCenterID = step.CallCenterID;
                                st.CallScriptID = step.CallScriptID;
                                st.EmergencyID = step.EmergencyID;
                                st.FormID = step.FormID;
                                // FormID.Value throws when the step has no form. The empty catch
                                // keeps FID at 0 so the next new step is tried. For new steps
                                // whose forms are null, 7 and 9, FID ends as 7.
                                if (FID == 0) { try { FID = step.FormID.Value; } catch { } }
                                st.FreeAnswerDetails = step.FreeAnswerDetails;
                                st.QuestionID = step.QuestionID;
                                st.State = step.State;
                                st.StateValue = step.StateValue;
                                st.StepNumber = step.StepNumber;
                                st.Remark = step.Remark;
                                // An action status of 0 becomes null, as NoBillingReasonID does
                                // above.
                                st.ActionStatusID = (step.ActionStatusID == 0) ? null : step.ActionStatusID;
                                st.ActionSendName = step.ActionSendName;
                                st.ActionSendTo = step.ActionSendTo;

                                st.ContactID = step.ContactID;
                                st.ContactActionID = step.ContactActionID;
                                st.ContactPhoneType = step.ContactPhoneType;
                            }
                        }
                        // Only new message queues (ID 0) are copied, together with their new
                        // contact entries. Existing ones are left alone.
                        if (NewCall.MessagesQueues != null && NewCall.MessagesQueues.Count > 0)
                        {
                            foreach (MessagesQueue queue in NewCall.MessagesQueues)
                            {
                                if (queue.ID == 0)
                                {
                                    MessagesQueue msgqueue = new MessagesQueue();
                                    msgqueue.Call = call;
                                    msgqueue.Added = queue.Added;
                                    // CustomerID is taken from the reloaded call's department, not
                                    // from the incoming queue.
                                    msgqueue.CustomerID = call.Department.CustomerID;
                                    msgqueue.DistributionID = queue.DistributionID;
                                    msgqueue.LastDistribution = queue.LastDistribution;
                                    msgqueue.MsgType = queue.MsgType;
                                    msgqueue.MsgValue = queue.MsgValue;
                                    // queue.ContactMessagesQueues is enumerated without a null
                                    // check, so each new queue in the payload must carry that
                                    // collection.
                                    foreach (ContactMessagesQueue contactqueue in queue.ContactMessagesQueues)
                                    {
                                        if (contactqueue.ID == 0)
                                        {
                                            ContactMessagesQueue cmq = new ContactMessagesQueue();
                                            cmq.MessagesQueue = msgqueue;
                                            cmq.Contact = contactqueue.Contact;
                                            cmq.EmergencyContact = contactqueue.EmergencyContact;
                                            cmq.FreeContactID = contactqueue.FreeContactID;
                                            cmq.SendTo = contactqueue.SendTo;
                                            cmq.LastUpdate = contactqueue.LastUpdate;
                                        }
                                    }
                                    // Called once for each new queue, always with the reloaded
                                    // call rather than the incoming queue.
                                    this.GenerateMessagesQueueFromCall(call);
                                }
                            }
                        }
                        // A new key_save is taken so that this save's log lines are kept apart
                        // from any earlier ones.
                        key_save = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        // The step and queue save uses the same log, retry once, then rethrow
                        // pattern as the first insert. A second failure leaves the call unclosed
                        // and no distribution runs.
                        try
                        {
                            context.Calls.ApplyChanges(call);
                            context.SaveChanges();
                            /*system log*/
                            parameters = new ListDictionary();
                            parameters.Add("@mess_desc", "CallID=" + call.ID + ";key_save=" + key_save + "Save End Callsteps And Message Queue");
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        }
                        catch (Exception exp)
                        {
                            /*system log*/
                            parameters = new ListDictionary();
                            parameters.Add("@mess_desc", "CallID=" + NewCall.ID + ";key_save=" + key_save + "Save End Catch Callsteps And Message Queue:Message= " + exp.Message + ",InnerException=" + exp.InnerException);
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);

                            try
                            {
                                context.Calls.ApplyChanges(call);
                                context.SaveChanges();
                                /*system log*/
                                parameters = new ListDictionary();
                                parameters.Add("@mess_desc", "CallID=" + call.ID + ";key_save=" + key_save + "Save End After Catch First Callsteps And Message Queue");
                                sqlProviders.LoadFromSql("sp_set_logs", parameters);
                            }
                            catch (Exception exp1)
                            {
                                /*system log*/
                                parameters = new ListDictionary();
                                parameters.Add("@mess_desc", "CallID=" + NewCall.ID + ";key_save=" + key_save + "Save End After Catch Second Callsteps And Message Queue:Message= " + exp1.Message + ",InnerException=" + exp1.InnerException);
                                sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                throw;
                            }
                        }
                        // Reloaded through the same context after the save, so close fields are
                        // applied to the stored row. SingleOrDefault returns null when the ID is
                        // missing.
                        var callForClose = context.Calls.Where(p => p.ID == NewCall.ID).SingleOrDefault();
                        // IsClose is compared with true, so null and false both skip all
                        // close-time work. An open call only gets its steps and queues stored.
                        if (NewCall.IsClose == true)
                        {
                            callForClose.CallCenterID = NewCall.CallCenterID;
                            callForClose.CallTime = NewCall.CallTime;
                            callForClose.CustomerInfo = NewCall.CustomerInfo;
                            callForClose.DepartmentID = NewCall.DepartmentID;
                            callForClose.EndTime = NewCall.EndTime;
                            callForClose.IsCallBack = NewCall.IsCallBack;
                            callForClose.IsClose = true;
                            callForClose.IsMobile = NewCall.IsMobile;
                            callForClose.IsNoBilling = NewCall.IsNoBilling;
                            callForClose.IsUrgent = NewCall.IsUrgent;
                            callForClose.NoBillingApprove = NewCall.NoBillingApprove;
                            callForClose.NoBillingRemark = NewCall.NoBillingRemark;
                            callForClose.Remark = NewCall.Remark;
                            callForClose.StartDate = NewCall.StartDate;
                            callForClose.TotalTime = NewCall.TotalTime;
                            callForClose.UserID = NewCall.UserID;
                            callForClose.NoDistributionReasonID = NewCall.NoDistributionReasonID;
                            callForClose.IsNoDistribution = NewCall.IsNoDistribution;
                            callForClose.IsNoDistributionRemark = NewCall.IsNoDistributionRemark;
                            callForClose.AudioLink = NewCall.AudioLink;

                            // The close save follows the same two-attempt pattern. Queueing and
                            // distribution below run only when it succeeds.
                            key_save = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                            try
                            {
                                context.Calls.ApplyChanges(callForClose);
                                context.SaveChanges();
                                /*system log*/
                                parameters = new ListDictionary();
                                parameters.Add("@mess_desc", "CallID=" + callForClose.ID + ";key_save=" + key_save + "Save temp1 IsClose End");
                                sqlProviders.LoadFromSql("sp_set_logs", parameters);
                            }
                            catch (Exception exp)
                            {
                                /*system log*/
                                parameters = new ListDictionary();
                                parameters.Add("@mess_desc", "CallID=" + callForClose.ID + ";key_save=" + key_save + "Save temp1 IsClose End Catch:Message= " + exp.Message + ",InnerException=" + exp.InnerException);
                                sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                try
                                {
                                    context.Calls.ApplyChanges(callForClose);
                                    context.SaveChanges();
                                    /*system log*/
                                    parameters = new ListDictionary();
                                    parameters.Add("@mess_desc", "CallID=" + callForClose.ID + ";key_save=" + key_save + "Save temp1 IsClose End After Catch First");
                                    sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                }
                                catch (Exception exp1)
                                {
                                    /*system log*/
                                    parameters = new ListDictionary();
                                    parameters.Add("@mess_desc", "CallID=" + callForClose.ID + ";key_save=" + key_save + "Save temp1 IsClose End After Catch Second:Message= " + exp1.Message + ",InnerException=" + exp1.InnerException);
                                    sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                    throw;
                                }
                            }

                            // Counts queues on the reloaded call, not on the incoming NewCall.
                            if (call.MessagesQueues.Count > 0)
                            {
                                this.InsertMessageToQueue(callForClose);
                            }
                            // isAnySend is used only to decide, below, whether a push notification
                            // is recorded.
                            bool isAnySend = this.GenerateXmlStringToCall(call.ID, smsEndClientFlag);
                            // Calls flagged IsNoDistribution skip both distribution passes and the
                            // push notification.
                            if (!CallBizDTO.BLL.IO.Input.Bool(call.IsNoDistribution))
                            {
                                // Failures here are not caught and propagate out of SaveCall.
                                // Failures in the by-question pass below are logged and swallowed.
                                this.OnlineDistribution(call.ID);
                                try { this.OnlineDistributionByQuestion(call.ID); }
                                catch (Exception exp)
                                {
                                    /*system log*/
                                    parameters = new ListDictionary();
                                    parameters.Add("@mess_desc", "SaveCall OnlineDistributionByQuestion Catch 1:CallID=" + call.ID + ";Message= " + exp.Message + ",InnerException=" + exp.InnerException);
                                    sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                }
                                // A push notification is recorded only when a new step carried a
                                // form and GenerateXmlStringToCall reported that something was
                                // sent.
                                if (FID > 0)
                                {
                                    if (isAnySend)
                                    {
                                        ListDictionary ldparameters1 = new ListDictionary();
                                        ldparameters1.Add("@FormID", FID);
                                        ldparameters1.Add("@CallID", call.ID);
                                        sqlProviders.LoadFromSql("sp_set_PushNotificationsCalls", ldparameters1);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs after both the insert and the update path. The Remark is later passed as the
            // phone parameter of the detection record.
            if (!string.IsNullOrEmpty(NewCall.Remark) && NewCall.Remark.StartsWith("05"))
            {
                this.SetCustomerDetectionCalls(NewCall);
            }
            // For a new call this is the key generated by the insert. For an existing call it is
            // the ID that was passed in.
            return NewCall.ID;
        }
        /// <summary>
        /// Sets the connection string before writing, so it can be called before anything else in
        /// this class has configured sqlProviders.
        /// </summary>
        private void Add2Log(string message)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            parameters = new ListDictionary();
            parameters.Add("@mess_desc", message);
            sqlProviders.LoadFromSql("sp_set_logs", parameters);
        }

        /// <summary>
        /// Returns the detection setup for a customer and form. SetCustomerDetectionCalls treats
        /// each row's QuestionID column as a question to record. The local parameters variable
        /// hides the shared field, so log state is left alone.
        /// </summary>
        private DataTable GetCustomerDetection(int customerID, int FormID)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", customerID);
            parameters.Add("@FormID", FormID);
            return sqlProviders.LoadFromSqlDataTable("EndClient.SP_GetCustomerDetection", parameters);
        }

        /// <summary>
        /// Returns true when the question's type ID is in FreeQuestions. Any exception, such as a
        /// missing QuestionType, is caught and gives false, so the question is handled as a choice
        /// question.
        /// </summary>
        private bool IsFreeType(Question question)
        {
            bool ret = false;
            try
            {
                ret = FreeQuestions.Count(p => p == question.QuestionType.ID) > 0;
            }
            catch { }
            return ret;
        }
        /// <summary>
        /// Records, for each question listed in the customer's detection table, the answer given in
        /// this call. Any exception is logged and swallowed, so SaveCall still returns normally.
        /// </summary>
        public void SetCustomerDetectionCalls(Call call)
        {
            try
            {
                int FormID = 0;
                int customerID = 0;
                string FormName = string.Empty;
                CallScript cs = null;
                // The first step that carries a FormID decides FormID, FormName and the starting
                // script, and the loop stops there. If reading the department's CustomerID throws,
                // the loop also stops, with customerID still 0.
                if (call.CallSteps.Count > 0)
                {
                    foreach (CallStep cstep in call.CallSteps)
                    {
                        if (cstep.FormID.HasValue)
                        {
                            FormID = cstep.FormID.Value;
                            if (cstep.Form != null)
                            {
                                FormName = cstep.Form.Name;
                            }
                            if (cstep.CallScript != null)
                            {
                                cs = cstep.CallScript;
                            }
                            try { customerID = call.Department.CustomerID; break; }
                            catch { break; }
                        }

                    }
                }
                // Whenever a form was found, the script is reloaded by form ID, replacing the one
                // taken from the step.
                if (FormID > 0)
                {
                    CallScriptManager manager = new CallScriptManager();
                    cs = manager.GetCallScriptByFormID(FormID);
                }
                // All three must be present. A missing customer, form or script means nothing is
                // recorded.
                if (FormID > 0 && customerID > 0 && cs != null)
                {

                    DataTable dt = this.GetCustomerDetection(customerID, FormID);
                    if (dt != null)
                    {
                        foreach (Question question in cs.Questions)
                        {
                            // Filters by the question's integer ID. Script questions with no
                            // matching row are not recorded.
                            DataRow[] rows = dt.Select("QuestionID=" + question.ID);
                            if (rows.Length > 0)
                            {
                                string qtxt = question.idxQuestion.txtValue;
                                // Free-type questions take their answer from FreeAnswerDetails.
                                // Others take the text of the chosen QuestionAnswer.
                                bool isFreeType = this.IsFreeType(question);
                                string ansTxt = string.Empty;
                                int qAnswerID = 0;
                                // When two steps carry the same QuestionID (the question was asked
                                // again), the last one is recorded.
                                CallStep cstep = call.CallSteps.LastOrDefault(p => p.QuestionID == question.ID);
                                if (cstep != null)
                                {
                                    if (isFreeType)
                                    {
                                        ansTxt = cstep.FreeAnswerDetails;
                                    }
                                    else
                                    {
                                        if (cstep.Question.QuestionAnswers != null && cstep.Question.QuestionAnswers.Count > 0)
                                        {
                                            foreach (QuestionAnswer qAns in cstep.Question.QuestionAnswers)
                                            {
                                                // Only the step's chosen answer matches, so a step
                                                // with no chosen answer records nothing. qAnswerID
                                                // keeps the matching ID even when that answer has no
                                                // idxAnswer text.
                                                if (qAns.ID == cstep.AnswerID)
                                                {
                                                    qAnswerID = qAns.ID;
                                                    if (qAns.idxAnswer != null)
                                                    {
                                                        ansTxt = qAns.idxAnswer.txtValue;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // A null answer becomes empty and the text is trimmed.
                                // Whitespace-only answers are then skipped by the check below.
                                ansTxt = (ansTxt ?? string.Empty).Trim();
                                if (!string.IsNullOrEmpty(ansTxt))
                                {
                                    if (isFreeType)
                                    {
                                        // Free answers that equal any of these three fixed texts
                                        // exactly are not recorded. They are the same three texts
                                        // that IsReason tests.
                                        if (ansTxt != "הערת מערכת: טעות במספר" && ansTxt != "הערת מערכת: אין תוכן בשיחה" && ansTxt != "הערת מערכת: לא דיברו")
                                        {
                                            this.SetCustomerDetectionCall(customerID, call.DepartmentID, call.ID, call.Remark, FormID, FormName, cs.ID, question.ID, qtxt, qAnswerID, string.Empty, ansTxt);
                                        }
                                    }
                                    else
                                    {
                                        // Choice answers go in answerText with an empty
                                        // freeAnswerDetails. The free-type call above does the
                                        // reverse.
                                        this.SetCustomerDetectionCall(customerID, call.DepartmentID, call.ID, call.Remark, FormID, FormName, cs.ID, question.ID, qtxt, qAnswerID, ansTxt, string.Empty);


                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                /*system log*/
                parameters = new ListDictionary();
                parameters.Add("@mess_desc", "SetCustomerDetectionCalls Catch 1:CallID=" + call.ID + ";Message= " + exp.Message + ",InnerException=" + exp.InnerException);
                sqlProviders.LoadFromSql("sp_set_logs", parameters);
            }
        }
        /// <summary>
        /// Returns true only for an exact match with one of the three fixed texts. No trimming is
        /// done, so surrounding spaces give false.
        /// </summary>
        private bool IsReason(string freeAnswerDetails)
        {
            return (freeAnswerDetails == "הערת מערכת: טעות במספר" || freeAnswerDetails == "הערת מערכת: אין תוכן בשיחה" || freeAnswerDetails == "הערת מערכת: לא דיברו");
        }

    }

}
