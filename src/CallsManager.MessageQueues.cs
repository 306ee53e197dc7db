/*
 * Turns calls into outgoing messages and pushes them onto local MSMQ private queues, with one
 * queue per message type. OnlineDistributionByQuestion matches a call's answers against a
 * customer's active per-question distribution rules. For each match it saves an online message
 * with a single free-address recipient and passes it to inmsg. GenerateMessagesQueueFromCall fills
 * in the status, normalized address and SMS count on unsaved recipients, and InsertMessageToQueue
 * hands each of a call's messages to inmsg, which sends each recipient still marked New and writes
 * the queue status back. GetSendToValue is the shared address normalizer, and the remaining
 * methods read descriptions, API URLs and a per-department report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Linq;

using HelperCommon;
using CallBizDTO;
using System.Messaging;

namespace DorvoFen
{
    public partial class CallsManager
    {
        /// <summary>
        /// Loads the call, then queues one online message per answer that matches a distribution
        /// rule. Returns quietly when the call does not exist, and does nothing when no step
        /// carries a form.
        /// </summary>
        public void OnlineDistributionByQuestion(int callid)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                Call NewCall;
                int formId;
                int customerId;
                string name;
                CallScript script;
                // Eager-loads the department, customer and each step's question and chosen answer,
                // all of which are read below; SingleOrDefault throws if more than one call has
                // this ID.
                NewCall = context.Calls.Include("Department.Customer").Include("CallSteps").Include("CallSteps.Question")
                    .Include("CallSteps.QuestionAnswer").Include("CallSteps.QuestionAnswer.idxAnswer")
                    .SingleOrDefault(p => p.ID == callid);
                if (NewCall == null)
                {
                    return;
                }
                formId = 0;
                customerId = 0;
                name = string.Empty;
                script = null;

                // Only the first step with a FormID is used: both exits below break out, so later
                // steps never override formId or customerId.
                if (NewCall.CallSteps.Count > 0)
                {
                    foreach (CallStep q in NewCall.CallSteps)
                    {
                        if (q.FormID != null)
                        {
                            formId = q.FormID.Value;
                            if (q.Form != null)
                            {
                                name = q.Form.Name;
                            }
                            if (q.CallScript != null)
                            {
                                script = q.CallScript;
                            }
                            // If Department is null, the exception is swallowed and customerId
                            // stays 0, so the rule query below matches only rules stored with
                            // customer 0.
                            try
                            {
                                customerId = NewCall.Department.CustomerID;
                                break;
                            }
                            catch
                            { };
                            break;
                        }
                    }
                }

                // formId stays 0 when no step has a form, which skips the whole distribution.
                if (formId > 0)
                {
                    CallScriptManager ScriptManager = new CallScriptManager();
                    ScriptManager.GetCallScriptByFormID(formId);
                    // Each active rule for this customer and form names a question and holds
                    // per-answer distribution values; ToList reads all rules before the loop body
                    // runs more queries and SaveChanges on the same context.
                    foreach (var customerDustributionQuestion in context.CustomerDistributionByQuestions.Include("CustomerDistributionAnswers").
                        Where(c => c.CustomerID == customerId &&
                            c.IsActive == true && c.FormID == formId).ToList())
                    {
                        CallStep step = null;
                        // When a question was answered in more than one step, the last such step
                        // is used.
                        step = NewCall.CallSteps.LastOrDefault(p => p.QuestionID == customerDustributionQuestion.QuestionID);
                        if (step != null)
                        {
                            // Only questions of types 1, 2 and 3 are distributed; other types are
                            // skipped.
                            if (step.Question.TypeID == 1 || step.Question.TypeID == 2 || step.Question.TypeID == 3)
                            {
                                if (step.Question.QuestionAnswers != null && step.Question.QuestionAnswers.Count > 0)
                                {
                                    int answerID = 0;
                                    foreach (var answer in step.Question.QuestionAnswers)
                                    {
                                        // When the step has a chosen answer, only that answer
                                        // matches. When it has none, every answer of the question
                                        // matches, so one message can be queued for each answer
                                        // that has a distribution value.
                                        if (answer == step.QuestionAnswer || step.QuestionAnswer == null)
                                        {
                                            answerID = answer.ID;
                                            if (answer.idxAnswer != null)
                                            {
                                                // The rule's row for this answer gives the
                                                // destination address in DistributionValue.
                                                CustomerDistributionAnswer customerDustributionAnswer =
                                                    customerDustributionQuestion.CustomerDistributionAnswers.
                                                      FirstOrDefault(ct => ct.AnswerID == answerID);
                                                if (customerDustributionAnswer != null &&
                                                      !string.IsNullOrEmpty(customerDustributionAnswer.DistributionValue))
                                                {
                                                    // A call with no description row has nothing to
                                                    // send.
                                                    CallDescription callDescription = context.CallDescriptions.SingleOrDefault(p => p.CallID == NewCall.ID);

                                                    if (callDescription != null)
                                                    {
                                                        // A new message is built for each matching answer,
                                                        // so two matching answers lead to two saved messages
                                                        // and two sends.
                                                        MessagesQueue msq = new MessagesQueue();
                                                        msq.Added = DateTime.Now;
                                                        msq.CallID = NewCall.ID;
                                                        msq.CustomerID = NewCall.Department.CustomerID;
                                                        msq.MsgSubject = callDescription.MsgSubject;
                                                        msq.MsgValue = callDescription.HtmlOnlineString;

                                                        msq.MsgType = (int)enumMessageType.Online;
                                                        // A blank description, or one starting with Error,
                                                        // produces no recipient and no save.
                                                        if (!string.IsNullOrWhiteSpace(msq.MsgValue) && !msq.MsgValue.StartsWith("Error"))
                                                        {
                                                            ContactMessagesQueue msgContact = new ContactMessagesQueue();
                                                            msgContact.MessagesQueue = msq;
                                                            msgContact.ContactType = (int)ContactType.FreeSendTo;//שליחה לכתובת חופשית
                                                            msgContact.FreeContactID = null;
                                                            msgContact.SendTo = customerDustributionAnswer.DistributionValue;
                                                            msgContact.LastUpdate = System.DateTime.Now;
                                                            // The address is normalized after it is copied; for
                                                            // message types other than 1, 3 and 4,
                                                            // GetSendToValue only removes spaces.
                                                            msgContact.SendTo = GetSendToValue(msgContact.SendTo, msq.MsgType);
                                                            // An invalid address gets status 99 first. The check
                                                            // below depends on this order: only a contact not
                                                            // already at 99 is set to New, and inmsg sends only
                                                            // New contacts.
                                                            if (!RegExp.Email(msgContact.SendTo))
                                                            {
                                                                msgContact.StatusID = 99;
                                                                msgContact.StatusDesc = "כתובת מייל לא חוקית";
                                                            }
                                                            if (msgContact.StatusID != 99)
                                                            {
                                                                msgContact.StatusID = (int)Enu_MsgState.New;
                                                                msgContact.StatusDesc = "New";
                                                            }


                                                            // The message is saved before inmsg runs, because
                                                            // inmsg reloads the contact row by its ID in a
                                                            // separate context and records the queue outcome
                                                            // there.
                                                            context.MessagesQueues.ApplyChanges(msq);
                                                            context.SaveChanges();
                                                            // true marks the message as online, which makes
                                                            // inmsg switch hidden blocks in the HTML body to
                                                            // visible before sending.
                                                            inmsg(msq, true);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the stored procedure for the call and returns the CallDescription column of the
        /// first row. Returns an empty string when no table or row comes back, and a database null
        /// also gives an empty string through ToString.
        /// </summary>
        public string GetCallDescriptionToWhatsapp(int callID)
        {
            string result = string.Empty;
            ListDictionary parameters;
            parameters = new ListDictionary();
            parameters.Add("@CallID", callID);


            var ds = sqlProviders.LoadFromSqlDataSet("SP_GetCallDescription4Whatsapp", parameters);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                result = ds.Tables[0].Rows[0]["CallDescription"].ToString();
            }
            return result;
        }

        /// <summary>
        /// Joins BasicURL and URLParameters from the first result row with no separator added, so
        /// any joining character must already be in the stored values. Returns an empty string when
        /// no row is found.
        /// </summary>
        public string GetURLForAPI(int customerID, int formID)
        {
            string result = string.Empty;
            ListDictionary parameters;
            parameters = new ListDictionary();
            parameters.Add("@FormID", formID);
            parameters.Add("@CustomerID", customerID);

            var ds = sqlProviders.LoadFromSqlDataSet("SP_GetAPIDistribution", parameters);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                result = ds.Tables[0].Rows[0]["BasicURL"].ToString() + ds.Tables[0].Rows[0]["URLParameters"].ToString();
            }
            return result;
        }

        /// <summary>
        /// Prepares the unsaved recipients of the call's unsaved messages. Each gets status New, a
        /// contact type, a normalized SendTo and an SMS count. SendTo is taken from the contact,
        /// else from the emergency contact, else from a free address already in SendTo. An address
        /// that fails its length or email check gets status 99 instead.
        /// </summary>
        private void GenerateMessagesQueueFromCall(Call NewCall)
        {
            //גנרציה של תפוצה פנימית
            int? lastFreeContactID = null;

            // lastFreeContactID is read from the database once per call of this method and then
            // incremented locally, so free recipients across all of this call's messages get
            // consecutive IDs.
            if (NewCall.MessagesQueues.Count > 0)
            {
                foreach (MessagesQueue msq in NewCall.MessagesQueues)
                {
                    // ID 0 marks a message or recipient that has not been saved yet; saved rows
                    // are left untouched.
                    if (msq.ID == 0 && msq.ContactMessagesQueues.Count > 0)
                    {
                        foreach (ContactMessagesQueue msgContact in msq.ContactMessagesQueues)
                        {
                            if (msgContact.ID == 0)
                            {
                                msgContact.StatusID = (int)Enu_MsgState.New;
                                msgContact.StatusDesc = "New";

                                //יש איש קשר
                                if (msgContact.Contact != null)
                                {
                                    // A linked contact takes precedence over an emergency contact
                                    // and a free address; which address field is read depends on
                                    // the message type.
                                    msgContact.ContactType = (int)ContactType.Contact;
                                    msgContact.ContactID = msgContact.Contact.ID;

                                    // Message types not listed here leave SendTo as it was, with
                                    // status New.
                                    switch (msq.MsgType)
                                    {
                                        case 1: //fax
                                            msgContact.SendTo = GetSendToValue(msgContact.Contact.Fax, msq.MsgType);
                                            // Fax numbers must have 8 digits after normalization.
                                            // For example, 03-1234567 becomes 031234567, then
                                            // loses its leading zero and ends as 31234567.
                                            if (string.IsNullOrWhiteSpace(msgContact.SendTo) || msgContact.SendTo.Length != 8)
                                            {
                                                msgContact.StatusID = 99;
                                                msgContact.StatusDesc = "מספר נמען לא חוקי";
                                            }
                                            break;
                                        case 2: //email
                                            msgContact.SendTo = GetSendToValue(msgContact.Contact.Email, msq.MsgType);
                                            if (!RegExp.Email(msgContact.SendTo))
                                            {
                                                msgContact.StatusID = 99;
                                                msgContact.StatusDesc = "כתובת מייל לא חוקית";
                                            }
                                            break;
                                        case 3: //sms
                                        case 4: //voice
                                            msgContact.SendTo = GetSendToValue(msgContact.Contact.Cellular, msq.MsgType);
                                            // SMS and voice numbers must have 9 digits. For
                                            // example, 050-123 4567 becomes 0501234567 and then
                                            // 501234567.
                                            if (string.IsNullOrWhiteSpace(msgContact.SendTo) || msgContact.SendTo.Length != 9)
                                            {
                                                msgContact.StatusID = 99;
                                                msgContact.StatusDesc = "מספר נמען לא חוקי";
                                            }
                                            else{
                                                // Only for a linked contact, a valid mobile number
                                                // is followed by a pipe and the contact's FirsName,
                                                // giving the number, then |, then the name.
                                                msgContact.SendTo = msgContact.SendTo + "|"+ msgContact.Contact.FirsName ;
                                            }
                                            break;
                                    }
                                }
                                else
                                {
                                    //אין איש קשר אבל יש גורם חירום
                                    if (msgContact.EmergencyContact != null && msgContact.Contact == null)
                                    {
                                        // Reached only when Contact is null. The emergency
                                        // contact's Mobile field feeds SMS and voice, and no name
                                        // is appended.
                                        msgContact.ContactType = (int)ContactType.EmergencyContact;
                                        msgContact.EmergencyContactID = msgContact.EmergencyContact.ID;

                                        switch (msq.MsgType)
                                        {
                                            case 1: //fax
                                                msgContact.SendTo = GetSendToValue(msgContact.EmergencyContact.Fax, msq.MsgType);
                                                if (string.IsNullOrWhiteSpace(msgContact.SendTo) || msgContact.SendTo.Length != 8)
                                                {
                                                    msgContact.StatusID = 99;
                                                    msgContact.StatusDesc = "מספר נמען לא חוקי";
                                                }
                                                break;
                                            case 2: //email
                                                msgContact.SendTo = GetSendToValue(msgContact.EmergencyContact.Email, msq.MsgType);
                                                if (!RegExp.Email(msgContact.SendTo))
                                                {
                                                    msgContact.StatusID = 99;
                                                    msgContact.StatusDesc = "כתובת מייל לא חוקית";
                                                }
                                                break;
                                            case 3: //sms
                                            case 4: //voice
                                                msgContact.SendTo = GetSendToValue(msgContact.EmergencyContact.Mobile, msq.MsgType);
                                                if (string.IsNullOrWhiteSpace(msgContact.SendTo) || msgContact.SendTo.Length != 9)
                                                {
                                                    msgContact.StatusID = 99;
                                                    msgContact.StatusDesc = "מספר נמען לא חוקי";
                                                }
                                                break;
                                        }
                                    }

                                    //לא קיבל איש קשר או גורם חירום
                                    if (!string.IsNullOrWhiteSpace(msgContact.SendTo) && (msgContact.EmergencyContact == null && msgContact.Contact == null))
                                    {
                                        // A free recipient has neither a contact nor an emergency
                                        // contact but has a non-blank SendTo. A recipient with
                                        // none of the three gets no contact type or address here
                                        // and keeps status New.
                                        msgContact.ContactType = (int)ContactType.FreeSendTo;              //שליחה לכתובת חופשית
                                        //create  FreeContactID  
                                        if (lastFreeContactID == null)
                                        {
                                            using (CallBizEntities context = new CallBizEntities())
                                            {
                                                // The free-contact IDs follow the count of existing
                                                // rows with a non-zero FreeContactID. For example,
                                                // with 41 such rows, the free contacts built here
                                                // get 42, 43 and so on.
                                                lastFreeContactID = context.ContactMessagesQueues.Count(p => p.FreeContactID != 0 && p.FreeContactID != null);
                                            }
                                        }
                                        msgContact.FreeContactID = ++lastFreeContactID;


                                        switch (msq.MsgType)
                                        {
                                            case 1: //fax
                                                // The free address is normalized and checked with
                                                // the same length and email rules as contact
                                                // addresses.
                                                msgContact.SendTo = GetSendToValue(msgContact.SendTo, msq.MsgType);
                                                if (string.IsNullOrWhiteSpace(msgContact.SendTo) || msgContact.SendTo.Length != 8)
                                                {
                                                    msgContact.StatusID = 99;
                                                    msgContact.StatusDesc = "מספר נמען לא חוקי";
                                                }
                                                break;
                                            case 2: //email
                                                msgContact.SendTo = GetSendToValue(msgContact.SendTo, msq.MsgType);
                                                if (!RegExp.Email(msgContact.SendTo))
                                                {
                                                    msgContact.StatusID = 99;
                                                    msgContact.StatusDesc = "כתובת מייל לא חוקית";
                                                }
                                                break;
                                            case 3: //sms
                                            case 4: //voice
                                                msgContact.SendTo = GetSendToValue(msgContact.SendTo, msq.MsgType);
                                                if (string.IsNullOrWhiteSpace(msgContact.SendTo) || msgContact.SendTo.Length != 9)
                                                {
                                                    msgContact.StatusID = 99;
                                                    msgContact.StatusDesc = "מספר נמען לא חוקי";
                                                }
                                                break;
                                        }
                                    }
                                }


                                // The SMS count uses 70-character segments, rounded up. For
                                // example, 140 characters gives 2, and 141 gives 3. A null
                                // MsgValue throws here.
                                if (msq.MsgValue.Length > 70)
                                {
                                    msgContact.SmsCount = (msq.MsgValue.Length + 69) / 70;
                                }
                                else
                                {
                                    // A message of 70 characters or fewer, including an empty one,
                                    // counts as one SMS. The count is set for every new recipient,
                                    // whatever its message type.
                                    msgContact.SmsCount = 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends each recipient of msq whose status is New to the local private queue for its
        /// message type and records the outcome on the recipient's database row. Recipients in any
        /// other status, such as 99, are skipped. MyMessageQ, MyMessage and parameters are class
        /// members, not locals.
        /// </summary>
        private void inmsg(MessagesQueue msq, bool IsOnline)
        {
            foreach (ContactMessagesQueue msgContact in msq.ContactMessagesQueues)
            {
                if (msgContact.StatusID == (int)Enu_MsgState.New)
                {
                    QueueMessage qm = new QueueMessage();
                    qm.isOnLine = IsOnline;

                    if (IsOnline)
                    {
                        // For online messages, hidden blocks are switched to visible in
                        // msq.MsgValue itself. The replacement is repeated for each recipient but
                        // changes nothing after the first. The match is exact text, so markup with
                        // different spacing is left alone.
                        msq.MsgValue = msq.MsgValue.Replace("style=\"display: none\">", "style=\"display: block\">");
                    }
                    qm.MessageID = msq.ID;
                    // Added is sent as text, using the default ToString formatting of its value.
                    qm.Added = msq.Added.ToString();
                    qm.CustomerID = msq.CustomerID;
                    qm.MessageSubject = msq.MsgSubject;
                    if (msq.DistributionID != null)
                        qm.DistributionID = msq.DistributionID.Value;
                    else
                        qm.DistributionID = null;
                    qm.CallID = msq.CallID;                        
                    if (msq.CallStepID != null)
                    {
                        qm.CallStepID = msq.CallStepID.Value;
                    }
                    qm.MessageType = msq.MsgType;
                    qm.MessageValue = msq.MsgValue;
                    // When the message has no call step, or the step has no form, the exception is
                    // swallowed and FormID keeps its default.
                    try
                    {
                        qm.FormID = msq.CallStep.FormID.Value;
                    }
                    catch { };

                    qm.ContactQueueID = msgContact.ID;
                    qm.ContactType = msgContact.ContactType;
                    if (msgContact.ContactID != null)
                    {
                        qm.ContactID = msgContact.ContactID.Value;
                    }
                    else
                    {
                        qm.ContactID = null;
                    }

                    if (msgContact.EmergencyContactID != null)
                    {
                        qm.EmergencyContactID = msgContact.EmergencyContactID.Value;
                    }
                    else
                    {
                        qm.EmergencyContactID = null;
                    }

                    if (msgContact.FreeContactID != null)
                    {
                        qm.FreeContactID = msgContact.FreeContactID.Value;
                    }
                    else
                    {
                        qm.FreeContactID = null;
                    }
                    qm.SendTo = msgContact.SendTo;
                    // The queued copy already says In Queue; the database row gets its status only
                    // after Send below.
                    qm.StatusID = (int)Enu_MsgState.InQeque;//In Queue
                    qm.StatusDesc = "In Queue";

                    //תפוצה לקיו

                    string envType = ConfigurationManager.AppSettings["MessageQueueSystemType"].ToString();

                    // The value of the MessageQueueSystemType app setting is appended to the queue
                    // name on the local machine's private queues, for example EmailQueue followed
                    // by that value. A missing setting makes ToString throw.
                    switch (msq.MsgType)
                    {
                        // Types 3 and 4 share the SMS queue. Type 5 has its own queue here,
                        // although GenerateMessagesQueueFromCall has no case for it.
                        case 1: //fax
                            MyMessageQ = new MessageQueue(".\\private$\\FaxQueue" + envType);
                            break;
                        case 2: //email
                            MyMessageQ = new MessageQueue(".\\private$\\EmailQueue" + envType);
                            break;
                        case 3: //sms
                        case 4: //Voice
                            MyMessageQ = new MessageQueue(".\\private$\\SmsQueue" + envType);
                            break;
                        case 5: //Whatsapp
                            MyMessageQ = new MessageQueue(".\\private$\\WhatsappQueue" + envType);
                            break;
                        default:
                            break;
                    }

                    if (MyMessageQ != null)
                    {
                        using (CallBizEntities context2 = new CallBizEntities())
                        {
                            ContactMessagesQueue queueMsg;
                            queueMsg = null;
                            // Voice recipients get a blank in-memory row instead of the stored
                            // one, so their label is 0 and the finally block saves nothing for
                            // them.
                            if (msq.MsgType != 4)//'Voice msg
                            {
                                queueMsg = context2.ContactMessagesQueues.SingleOrDefault(p => p.ID == msgContact.ID);
                            }
                            else
                            {
                                queueMsg = new ContactMessagesQueue();
                            }

                            try
                            {
                                // The QueueMessage object is serialized by the queue's formatter,
                                // and the label carries the recipient row ID as text.
                                MyMessage = new System.Messaging.Message(qm);
                                MyMessage.Label = queueMsg.ID.ToString();
                                // Send is non-transactional; the queue is closed on both the
                                // success and the failure path.
                                MyMessageQ.Send(MyMessage, MessageQueueTransactionType.None);
                                MyMessageQ.Close();
                                queueMsg.StatusID = (int)Enu_MsgState.InQeque; //statusInQueue
                                queueMsg.StatusDesc = "In Queue";
                            }
                            catch (Exception ex)
                            {
                                // On failure, the row is marked FailedToAdd with the exception
                                // text after a newline, and the error is logged through
                                // sp_set_logs. Nothing is rethrown, so the remaining recipients
                                // are still tried.
                                MyMessageQ.Close();
                                queueMsg.StatusID = (int)Enu_MsgState.FailedToAdd; //status תקלה
                                queueMsg.StatusDesc = "Failed To Add Queue" + '\n' + ex.Message;
                                parameters = new ListDictionary();
                                parameters.Add("@mess_desc", "Alex test inmsg MyMessageQ.Send catch: " + "Message= " + ex.Message + ",InnerException=" + ex.InnerException);
                                sqlProviders.LoadFromSql("sp_set_logs", parameters);
                            }
                            finally
                            {
                                // Saving the status is wrapped separately, so a save error is
                                // logged instead of thrown. Only non-voice rows are written, with
                                // LastUpdate stamped to now.
                                try
                                {
                                    if (msq.MsgType != 4)//'Voice msg
                                    {
                                        queueMsg.LastUpdate = DateTime.Now;
                                        context2.ContactMessagesQueues.ApplyChanges(queueMsg);
                                        context2.SaveChanges();
                                    }
                                }
                                catch (Exception e)
                                {
                                    parameters = new ListDictionary();
                                    parameters.Add("@mess_desc", "Alex test inmsg context.ContactMessagesQueues.ApplyChanges finally: " + "Message= " + e.Message + ",InnerException=" + e.InnerException);
                                    sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues every message of the call as non-online, so bodies are sent without the markup
        /// change; inmsg itself limits sending to recipients with status New.
        /// </summary>
        private void InsertMessageToQueue(Call NewCall)
        {
            foreach (MessagesQueue msq in NewCall.MessagesQueues)
            {
                inmsg(msq, false);          
            }
        }

        /// <summary>
        /// Normalizes an address. Blank input gives an empty string and spaces are always removed.
        /// For fax, SMS and voice (types 1, 3 and 4), dashes and one leading zero are removed as
        /// well, so 050-123 4567 with type 3 gives 501234567, while an email address only loses
        /// spaces. Only a single zero is dropped, so 0012 becomes 012.
        /// </summary>
        private string GetSendToValue(string SentToValue, int MsgType)
        {
            if (string.IsNullOrWhiteSpace(SentToValue))
            {
                return string.Empty;
            }

            SentToValue = SentToValue.Replace(" ", "");
            switch (MsgType)
            {
                //fax
                case 1 :
                case 3:// sms
                case 4:// voice
                    SentToValue = SentToValue.Replace("-", "");
                    // Input made only of spaces and dashes is empty at this point and stays empty.
                    if (SentToValue.StartsWith("0"))
                    {
                        SentToValue = SentToValue.Remove(0, 1);
                    }
                    break;
            }

            return SentToValue;
        }



        #region Report For Customer

        /// <summary>
        /// Builds the customer report for one department, taking calls whose StartDate is from
        /// FromDateTime up to but not including ToDateTime, each with its CallString text. Returns
        /// null for department 0 and an empty array when nothing matches.
        /// </summary>
        public CustomerCallsMessagesManager[] GetCallsMessagesByDepartmentID(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime)
        {
            List<CustomerCallsMessagesManager>  ListCustomerCallsMessagesManager = new List<CustomerCallsMessagesManager>();

            if (DepartmentID == 0 )
                return null;

            using (CallBizEntities context = new CallBizEntities())
            {
                var ListCall = context.Calls.Where(p => p.DepartmentID == DepartmentID
                                                && p.StartDate >= FromDateTime  && p.StartDate < ToDateTime).ToList();
                foreach (var call in ListCall)
                {
                    // Runs one description query per call. Calls with no description, a blank one,
                    // or one starting with Error are left out of the report.
                    CallDescription OneCallDescription = context.CallDescriptions.SingleOrDefault(p => p.CallID == call.ID);
                    if (OneCallDescription != null && !OneCallDescription.CallString.StartsWith("Error") && !string.IsNullOrWhiteSpace(OneCallDescription.CallString))
                    {
                        ListCustomerCallsMessagesManager.Add(new CustomerCallsMessagesManager(call.ID, call.StartDate, call.EndTime, call.TotalTime, OneCallDescription.CallString));
                    }
                }
            }
            // The sort runs in memory after the context is disposed and puts the newest
            // MessageDate first.
            ListCustomerCallsMessagesManager = ListCustomerCallsMessagesManager.OrderByDescending(p => p.MessageDate).ToList();
            return ListCustomerCallsMessagesManager.ToArray();
        }
        #endregion

    }
}
