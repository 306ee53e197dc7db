/*
 * Saves calls with their follow-up messages, and pushes saved calls out to a customer's online
 * distribution channels. SaveCall2 wraps SaveCall, stores an audio link and, when SMS is
 * requested, attaches an end-client SMS queue entry to a reloaded copy of the call before handing
 * it to InsertMessageToQueue. OnlineDistribution reloads a call and matches it against the
 * customer's active online distributions. For each product it queues an email, SMS or WhatsApp
 * message, calls an API URL directly, or posts a WhatsApp message through SendWhatsapp.
 * SaveCallToFile mirrors a call tree into the Err tables, and most methods log failures through
 * sp_set_logs or SetLog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data;
using System.Net;
using System.IO;
using System.Messaging;
using DorvoFen.Util;
using DorvoFen.Managers;
using CallBizDTO;

namespace DorvoFen
{
    public partial class CallsManager
    {
        /// <summary>
        /// Save call and all related with the call
        /// </summary>
        /// <param name="NewCall">The call to save.</param>
        public int SaveCall2(Call NewCall, bool withSMS)
        {
            // The ordinary save runs first and its result is returned unchanged; everything after
            // it depends on the save having given NewCall a non-zero ID, so with ID 0 nothing else
            // is attempted.
            int result = SaveCall(NewCall, withSMS);
            if (NewCall.ID != 0)
            {
                // The audio link is stored for every saved call, whatever withSMS is; its bool
                // result is ignored, and failures inside it are logged there rather than thrown.
                SaveReshetCallAudioLink(NewCall);
            }

            // The SMS path needs a saved call and at least one step, because the first step is
            // later attached to the queue entry as its CallStep.
            if (withSMS && NewCall.ID != 0 && NewCall.CallSteps != null && NewCall.CallSteps.Count > 0)
            {
                // The call is reloaded by ID so the queue entries hang off the stored entity, and
                // NoBillingReasonID is then copied across from the caller's object.
                Call ChangedCall = GetCallsByID(NewCall.ID);
                ChangedCall.NoBillingReasonID = NewCall.NoBillingReasonID;
                if (NewCall.MessagesQueues == null)
                    NewCall.MessagesQueues = new CallBizDTO.TrackableCollection<MessagesQueue>();

                // add endClient SMS
                MessagesQueue mq = new MessagesQueue();
                // mq is tied to the reloaded call and its customer, and its text comes from the
                // end-client SMS view, which also fills SendTo through the ref argument with the
                // recipient number.
                mq.Call = ChangedCall;
                mq.CustomerID = ChangedCall.Department.CustomerID;
                mq.MsgType = (int)enumMessageType.EndClientSms;
                EndClientManager endClientManager = new EndClientManager();
                string SendTo = "";
                mq.MsgValue = endClientManager.GetEndClientSmsViewMessageByID(NewCall.ID, ref SendTo);
                // The display name is looked up per customer and comes back empty when the
                // procedure returns no row.
                string smsEndClientName = GetSmsEndClientName(NewCall.Department.CustomerID);
                // text message
                if (mq.ContactMessagesQueues == null)
                    mq.ContactMessagesQueues = new CallBizDTO.TrackableCollection<ContactMessagesQueue>();
                // The recipient contact gets the same SendTo as both Cellular and Phone and is
                // linked to mq through its MessagesQueue property.
                ContactMessagesQueue cqm = new ContactMessagesQueue();
                cqm.MessagesQueue = mq;
                cqm.Contact = new Contact();
                cqm.Contact.Cellular = SendTo;
                cqm.Contact.Phone = SendTo;
                cqm.Contact.FirsName = smsEndClientName;
              
                // mq is appended at the end, so the Last() taken just below is normally this same
                // entry.
                NewCall.MessagesQueues.Add(mq);
                if (NewCall.MessagesQueues != null && NewCall.MessagesQueues.Count > 0)
                {
                    MessagesQueue msq = NewCall.MessagesQueues.ToArray().Last();
                    if (msq.ID == 0) // to send only for new queue
                    {
                        // For an entry without an ID, a copy is built against the reloaded call's
                        // ID and customer, carrying over timing, distribution and message fields
                        // from msq.
                        MessagesQueue msqNew = new MessagesQueue();
                        msqNew.Call = ChangedCall;
                        msqNew.CallID = ChangedCall.ID;
                        msqNew.Added = msq.Added;
                        msqNew.CustomerID = ChangedCall.Department.CustomerID;
                        msqNew.DistributionID = msq.DistributionID;
                        msqNew.LastDistribution = msq.LastDistribution;
                        msqNew.MsgType = msq.MsgType;
                        msqNew.MsgValue = msq.MsgValue;

                        foreach (ContactMessagesQueue cmq in msq.ContactMessagesQueues)
                        {
                            // Only contacts with ID 0, meaning not yet stored, are copied; each
                            // copy points at msqNew and keeps the original's contact references
                            // and last-update time.
                            if (cmq.ID == 0)
                            {                               
                                ContactMessagesQueue cmqNew = new ContactMessagesQueue();
                                cmqNew.MessagesQueue = msqNew;
                                cmqNew.Contact = cmq.Contact; 
                                cmqNew.EmergencyContact = cmq.EmergencyContact;
                                cmqNew.FreeContactID = cmq.FreeContactID;
                                cmqNew.LastUpdate = cmq.LastUpdate;
                            }
                        }
                        // The queue for the reloaded call is generated from ChangedCall itself
                        // once the copies have been made.
                        GenerateMessagesQueueFromCall(ChangedCall);
                    }
                }
                // The insert runs only when the reloaded call ends up with queue entries; the
                // first entry lacking a step gets NewCall's first step, as the note below says.
                if (ChangedCall.MessagesQueues.Count > 0)
                {
                    if (ChangedCall.MessagesQueues != null && ChangedCall.MessagesQueues.Count > 0 &&
                        ChangedCall.MessagesQueues.ToArray()[0].CallStep == null)
                        ChangedCall.MessagesQueues.ToArray()[0].CallStep = NewCall.CallSteps.First(); //this is added to insert, and the first is the questionnaire
                    // ChangedCall, not NewCall, is passed on, so the insert works with the
                    // reloaded entity and the entries attached to it.
                    InsertMessageToQueue(ChangedCall);
                }
            }
            return result;
        }

        /// <summary>
        /// Runs EndClient.SP_GetSmsEndClientName for the customer on the SqlCallbiz connection and
        /// reads the SmsEndClientName column, with string.Empty as the fallback passed to setValue.
        /// </summary>
        private string GetSmsEndClientName(int customerId)
        {
            string Value = string.Empty;
            HelperCommon.SqlProviders sqlProviders = new HelperCommon.SqlProviders();
            sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            System.Collections.Specialized.ListDictionary parameters = new System.Collections.Specialized.ListDictionary();
            parameters.Add("@CustomerID", customerId);
            DataTable dt = sqlProviders.LoadFromSqlDataTable("EndClient.SP_GetSmsEndClientName", parameters);
            // Only the first row is read, and an empty result leaves the value as an empty string.
            if (dt.Rows.Count > 0)
            {
                Value = HelperCommon.SqlProviders.setValue<string>(dt.Rows[0], "SmsEndClientName", string.Empty);
            }

            return Value;
        }

        /// <summary>
        /// Builds the audio file link for a call and stores it against the call's ReshetCallUUID.
        /// Returns true once the procedure has run, and false when there is no UUID or anything
        /// throws.
        /// </summary>
        private bool SaveReshetCallAudioLink(Call call)
        {

            try
            {
                // the link is the configured url, then the call UUID with the .mp3 extension
                string audioLink = string.Empty;
                // Calls without a ReshetCallUUID are skipped entirely and return false without
                // touching the database.
                if (!string.IsNullOrEmpty(call.ReshetCallUUID)) {
                    // When the ReshetCallUrl setting is missing, the link starts empty and ends up
                    // as a relative path beginning with "/".
                    if (System.Configuration.ConfigurationManager.AppSettings["ReshetCallUrl"] != null)
                    {
                        audioLink = System.Configuration.ConfigurationManager.AppSettings["ReshetCallUrl"];
                    }

                    // Base, slash, UUID, ".mp3" and a query string are joined, so a base that
                    // already ends in "/" produces a double slash just before the UUID.
                    audioLink = audioLink + "/" + call.ReshetCallUUID + ".mp3?api_key=YOUR_API_KEY";
                    // the url maybe contains two '/' near the callUUID-we will replace them with one '/'
                    int schemeEnd = audioLink.IndexOf("://");
                    int pathStart = schemeEnd >= 0 ? schemeEnd + 3 : 0;
                    audioLink = audioLink.Substring(0, pathStart) + audioLink.Substring(pathStart).Replace("//", "/");

                    HelperCommon.SqlProviders sqlProviders = new HelperCommon.SqlProviders();
                    sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

                    System.Collections.Specialized.ListDictionary parameters = new System.Collections.Specialized.ListDictionary();
                    parameters.Add("@ReshetCallUUID", call.ReshetCallUUID);
                    parameters.Add("@AudioLink", audioLink);
                    // The procedure is run through LoadFromSqlDataTable, and the returned table is
                    // discarded because only the write matters.
                    sqlProviders.LoadFromSqlDataTable("dbo.sp_set_reshetcall_audioLink", parameters);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // The error, with call ID, message and inner exception, is written to sp_set_logs,
                // and false is returned so the caller's save carries on.
                parameters = new System.Collections.Specialized.ListDictionary();
                parameters.Add("@mess_desc", "SaveReshetCallAudioLink Catch CallID=" + call.ID + ";Message= " + ex.Message + ",InnerException=" + ex.InnerException);
                sqlProviders.LoadFromSql("sp_set_logs", parameters);

                return false;
            }
        }

        //שדות טלפון של איש קשר והנמען בשעת חירום אינם רשומים בטבלת 
        private void CheckContactEmergency(ref Call check_call)
        {
            // Drops unsaved steps whose contact or emergency ID the sp_checkContactEmergency check
            // answers with 0 for the call's department. check_call is passed by ref, but only its
            // CallSteps collection changes. Every failure is logged to sp_set_logs and swallowed.
            try
            {
                sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                int? contactID = 0;
                int? emergencyID = 0;

                CallStep[] deleteSteps = new CallStep[0];


                // Only steps with ID 0, which are not yet stored, are checked; stored steps are
                // always kept.
                foreach (CallStep step in check_call.CallSteps)
                {
                    if (step.ID == 0)
                    {
                        // Null IDs count as 0, so a step with neither a positive contact ID nor a
                        // positive emergency ID is skipped without a database call.
                        contactID = step.ContactID != null ? step.ContactID : 0;
                        emergencyID = step.EmergencyID != null ? step.EmergencyID : 0;
                        if (contactID <= 0 && emergencyID <= 0)
                            continue;

                        parameters = new System.Collections.Specialized.ListDictionary();
                        parameters.Add("@ContactID", contactID);
                        parameters.Add("@EmergencyID", emergencyID);
                        parameters.Add("@DepartmentID", check_call.DepartmentID);

                        // Both IDs are always sent, one of them possibly 0, together with the
                        // call's DepartmentID.
                        DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_checkContactEmergency", parameters);
                        if (dt.Rows.Count > 0)
                        {
                            // A first cell whose numeric value is 0 writes a log line and marks
                            // the step for removal; an empty result table leaves the step in
                            // place.
                            if (CallBizDTO.BLL.IO.Input.Num(dt.Rows[0][0]) == 0)
                            {
                                parameters = new System.Collections.Specialized.ListDictionary();
                                parameters.Add("@mess_desc", "CheckContactEmergency:CallID=" + check_call.ID
                                    + ";ContactID=" + contactID
                                    + ";EmergencyID=" + emergencyID
                                    + ";DepartmentID=" + check_call.DepartmentID);
                                sqlProviders.LoadFromSql("sp_set_logs", parameters);
                                // deleteSteps grows by one slot per hit through Array.Resize, so i
                                // is the index of the new last slot.
                                int i = deleteSteps.Length;
                                Array.Resize(ref deleteSteps, deleteSteps.Length + 1);
                                deleteSteps[i] = step;
                            }
                        }
                    }

                }
                //remove step withou completed ID or EmergencyID
                if (deleteSteps.Length > 0)
                {
                    // Removal waits until after the loop because changing CallSteps while the
                    // foreach enumerates it would throw. Each removal has its own try, so one
                    // failure is logged and the rest still run.
                    foreach (CallStep step in deleteSteps)
                    {
                        try
                        {
                            check_call.CallSteps.Remove(step);
                        }
                        catch (Exception catch2_ex)
                        {
                            parameters = new System.Collections.Specialized.ListDictionary();
                            parameters.Add("@mess_desc", "CheckContactEmergency Catch 2:CallID=" + check_call.ID
                                        + ";Message= " + catch2_ex.Message
                                        + ",InnerException=" + catch2_ex.InnerException);
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including from the check procedure, ends the method after
                // logging, and steps gathered so far are not removed.
                parameters = new System.Collections.Specialized.ListDictionary();
                parameters.Add("@mess_desc", "CheckContactEmergency Catch 1:CallID=" + check_call.ID + ";Message= " + ex.Message + ",InnerException=" + ex.InnerException);
                sqlProviders.LoadFromSql("sp_set_logs", parameters);
            }
        }

        /// <summary>
        /// Saves the call to the db file.
        /// </summary>
        /// <param name="CallToSave">The call to save.</param>
        public void SaveCallToFile(Call CallToSave)
        {
            // Copies the call, its steps, message queues and contact queues into the Err tables,
            // reusing each source ID as the Err ID. Each record is saved in its own
            // CallBizEntities context, so earlier rows stay saved if a later one fails. CallSteps,
            // MessagesQueues and each ContactMessagesQueues must be non-null, or the loops throw.
            CallsErr CallToSaveErr = new CallsErr();
            CallToSaveErr.ID = CallToSave.ID;
            CallToSaveErr.CallCenterID = CallToSave.CallCenterID;
            CallToSaveErr.StartDate = CallToSave.StartDate;
            CallToSaveErr.CallTime = CallToSave.CallTime;
            CallToSaveErr.TotalTime = CallToSave.TotalTime;
            CallToSaveErr.EndTime = CallToSave.EndTime;
            CallToSaveErr.UserID = CallToSave.UserID;
            CallToSaveErr.IsUrgent = CallToSave.IsUrgent;
            CallToSaveErr.IsCallBack = CallToSave.IsCallBack;
            CallToSaveErr.IsMobile = CallToSave.IsMobile;
            CallToSaveErr.DepartmentID = CallToSave.DepartmentID;
            CallToSaveErr.CustomerInfo = CallToSave.CustomerInfo;
            CallToSaveErr.IsNoBilling = CallToSave.IsNoBilling;
            CallToSaveErr.NoBillingRemark = CallToSave.NoBillingRemark;
            CallToSaveErr.NoBillingApprove = CallToSave.NoBillingApprove;
            CallToSaveErr.IsClose = CallToSave.IsClose;
            CallToSaveErr.Remark = CallToSave.Remark;

            using (CallBizEntities data = new CallBizEntities())
            {
                // The header row is saved before any child, and ApplyChanges attaches it according
                // to the object's own change-tracking state.
                data.CallsErrs.ApplyChanges(CallToSaveErr);
                data.SaveChanges();
            }

            foreach (CallStep cs in CallToSave.CallSteps)
            {
                CallStepsErr cse = new CallStepsErr();
                // Every child row takes CallErrId from the header as it stands after that save,
                // which ties all Err rows of one call together.
                cse.CallErrId = CallToSaveErr.ID;
                cse.ID = cs.ID;
                cse.CallID = cs.CallID;
                cse.StepNumber = cs.StepNumber;
                cse.FormID = cs.FormID;
                cse.CallScriptID = cs.CallScriptID;
                cse.QuestionID = cs.QuestionID;
                cse.AnswerID = cs.AnswerID;
                cse.FreeAnswerDetails = cs.FreeAnswerDetails;
                cse.ActionID = cs.ActionID;
                cse.CallCenterID = cs.CallCenterID;
                cse.EmergencyID = cs.EmergencyID;
                cse.State = cs.State;
                cse.StateValue = cs.StateValue;
                cse.Remark = cs.Remark;
                cse.ContactID = cs.ContactID;
                cse.ContactActionID = cs.ContactActionID;
                cse.ContactPhoneType = cs.ContactPhoneType;
                using (CallBizEntities data = new CallBizEntities())
                {
                    data.CallStepsErrs.ApplyChanges(cse);
                    data.SaveChanges();
                }
            }

            // Each message queue is copied field by field, followed by its contact entries, and
            // all of them carry the same CallErrId.
            foreach (MessagesQueue Msg in CallToSave.MessagesQueues)
            {
                MessagesQueueErr mqe = new MessagesQueueErr();
                mqe.CallErrId = CallToSaveErr.ID;
                mqe.ID = Msg.ID;
                mqe.Added = Msg.Added;
                mqe.CustomerID = Msg.CustomerID;
                mqe.CallID = Msg.CallID;
                mqe.CallStepID = Msg.CallStepID;
                mqe.MsgType = Msg.MsgType;
                mqe.MsgValue = Msg.MsgValue;
                mqe.DistributionID = Msg.DistributionID;
                mqe.LastDistribution = Msg.LastDistribution;
                using (CallBizEntities data = new CallBizEntities())
                {
                    data.MessagesQueueErrs.ApplyChanges(mqe);
                    data.SaveChanges();
                }

                foreach (ContactMessagesQueue cmq in Msg.ContactMessagesQueues)
                {
                    ContactMessagesQueueErr cmqe = new ContactMessagesQueueErr();
                    cmqe.CallErrId = CallToSaveErr.ID;
                    cmqe.ID = cmq.ID;
                    cmqe.MessageID = cmq.MessageID;
                    cmqe.ContactType = cmq.ContactType;
                    cmqe.ContactID = cmq.ContactID;
                    cmqe.EmergencyContactID = cmq.EmergencyContactID;
                    cmqe.FreeContactID = cmq.FreeContactID;
                    cmqe.SendTo = cmq.SendTo;
                    cmqe.StatusID = cmq.StatusID;
                    cmqe.StatusDesc = cmq.StatusDesc;
                    cmqe.LastUpdate = cmq.LastUpdate;
                    cmqe.SmsCount = cmq.SmsCount;

                    using (CallBizEntities data = new CallBizEntities())
                    {
                        data.ContactMessagesQueueErrs.ApplyChanges(cmqe);
                        data.SaveChanges();
                    }
                }
            }
        }


        /// <summary>
        /// Reloads a call with department, customer and steps, and returns at once if the ID is
        /// unknown. For every online, active distribution of the customer whose product is active,
        /// it builds one MessagesQueue from the call's CallDescription and validates the recipient.
        /// It then stores the entry and passes it to inmsg, or, for API products, calls the URL
        /// directly and logs the outcome instead of queueing it.
        /// </summary>
        public void OnlineDistribution(int callid)
        {
            // The shared sqlProviders connection is set here; it is set again in the API branch
            // before SetAPIDistributionLogs is called.
            sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            using (CallBizEntities Datas = new CallBizEntities())
            {
                Company company = null;
                Call NewCall = Datas.Calls
                    .Include("Department.Customer")
                    .Include("CallSteps").SingleOrDefault(p => p.ID == callid);
                if (NewCall == null)
                {
                    return;
                }
                // Only distributions of this customer with both IsOnline and IsActive true are
                // loaded, along with their product and details.
                List<CustomerDistribution> CustomerDistributions = Datas.CustomerDistributions
                    .Include("CustomerProduct")
                    .Include("DistributuionsDetails")
                    .Where(p => p.CustomerID == NewCall.Department.CustomerID && p.IsOnline == true && p.IsActive == true)
                    .ToList();
                // The customer's company supplies the WhatsApp settings; if the department,
                // customer or company is missing, DEFAULT_COMPANY is used, and company stays null
                // if that is absent too.
                if (NewCall.Department != null && NewCall.Department.CustomerID > 0
                       && NewCall.Department.Customer != null)
                {
                    company = Datas.Companies.FirstOrDefault(c => c.ID == NewCall.Department.Customer.CompanyID);
                }
                if (company == null)
                {
                    company = Datas.Companies.FirstOrDefault(c => c.ID == DEFAULT_COMPANY);
                }
                if (CustomerDistributions != null && CustomerDistributions.Count > 0)
                {

                    foreach (var item in CustomerDistributions)
                    {
                        // Distributions whose product is inactive are skipped without any log.
                        if (item.CustomerProduct.IsActive)
                        {
                            // Non-API products need a recipient value and at least one active
                            // detail form that appears among the call's steps. Example: forms 5
                            // and 7 with steps on form 7 pass, while steps only on form 3 skip.
                            // API products bypass these checks and are only logged.
                            if (item.CustomerProduct.ProductID != APIDistribution)
                            {
                                if (string.IsNullOrWhiteSpace(item.DistributionValue))
                                    continue;
                                List<DistributuionsDetail> details = Datas.DistributuionsDetails
                                                                   .Where(p => p.DistributionID == item.ID && p.IsActive == true).ToList();
                                List<int> formIDs = details.Select(p => p.FormID).ToList();
                                if (formIDs.Count == 0)
                                {
                                    continue;
                                }
                                bool isFormDistributed = false;
                                // One match is enough; the loop runs through every form, but the
                                // flag only ever switches on.
                                foreach (int fID in formIDs)
                                {
                                    int result = NewCall.CallSteps.Count(p => p.FormID == fID);
                                    if (result > 0)
                                    {
                                        isFormDistributed = true;
                                    }
                                }
                                if (!isFormDistributed)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                SetLog("API Distribution: CustomerDistributionID " + item.ID.ToString());
                            }

                            // Without a CallDescription row for the call, nothing is queued for
                            // this distribution; SingleOrDefault throws if more than one row
                            // exists.
                            CallDescription cd = Datas.CallDescriptions.SingleOrDefault(p => p.CallID == NewCall.ID);
                            if (cd != null)
                            {
                                if (item.CustomerProduct.ProductID == APIDistribution)
                                {
                                    SetLog("API Distribution: CallDescription callID" + cd.CallID);
                                }
                                // MQ gets the current time, call, customer and subject here, and
                                // the product ID below picks its text and type.
                                MessagesQueue MQ = new MessagesQueue();
                                MQ.Added = DateTime.Now;
                                MQ.CallID = NewCall.ID;
                                MQ.CustomerID = NewCall.Department.CustomerID;
                                MQ.MsgSubject = cd.MsgSubject;
                                // Products 4, 21, 22, 32, 48, APIDistribution and
                                // WHATSAPP_DISTRIBUTION each set MsgValue and MsgType; any other
                                // product leaves MsgValue null, so the check below skips it.
                                switch (item.CustomerProduct.ProductID)
                                {
                                    case 4:
                                        MQ.MsgValue = cd.SmsString;
                                        MQ.MsgType = (int)enumMessageType.sms;
                                        break;
                                    case 21: //המצרכת + התמונות אליי
                                        MQ.MsgValue = cd.HtmlOnlineString;
                                        MQ.MsgType = (int)enumMessageType.Online;
                                        break;
                                    case 22: //מסכמת + תמונות אלי
                                        MQ.MsgValue = cd.HtmlOnlineString;
                                        MQ.MsgType = (int)enumMessageType.Online;
                                        break;
                                    case 48:// distribution by whatsapp
                                        MQ.MsgValue = GetCallDescriptionToWhatsapp(cd.CallID);
                                        MQ.MsgType = (int)enumMessageType.Whatsapp;
                                        break;
                                    case 32:// המצרכת+ קבצים אליי
                                        MQ.MsgValue = cd.HtmlOnlineString;
                                        MQ.MsgType = (int)enumMessageType.Online;
                                        break;
                                    case APIDistribution:
                                        APIUrlManager manager = new APIUrlManager();
                                        MQ.MsgValue = manager.GetAPIUrl(callid);
                                        MQ.MsgType = (int)enumMessageType.ApiDistribution;
                                        break;
                                    case WHATSAPP_DISTRIBUTION:
                                        MQ.MsgValue = cd.CallString;
                                        MQ.MsgType = (int)enumMessageType.CallString;
                                        break;
                                }
                                // Blank values and values starting with "Error" are dropped with
                                // nothing saved or sent for this distribution.
                                if (!string.IsNullOrWhiteSpace(MQ.MsgValue) && !MQ.MsgValue.StartsWith("Error"))
                                {
                                    // One free-contact entry is made per distribution:
                                    // FreeContactID is the distribution's ID, and SendTo starts as
                                    // the raw DistributionValue.
                                    ContactMessagesQueue CMQ = new ContactMessagesQueue();
                                    CMQ.MessagesQueue = MQ;
                                    CMQ.ContactType = (int)enumContactType.Free;
                                    CMQ.FreeContactID = item.ID;
                                    CMQ.SendTo = item.DistributionValue;
                                    CMQ.LastUpdate = DateTime.Now;

                                    switch (MQ.MsgType)
                                    {
                                        case (int)enumMessageType.Online:
                                            // For Online messages, SendTo is normalised by
                                            // GetSendToValue and must pass the email check;
                                            // otherwise StatusID 99 marks the entry, which is
                                            // still saved.
                                            CMQ.SendTo = GetSendToValue(CMQ.SendTo, MQ.MsgType); ;
                                            if (!HelperCommon.RegExp.Email(CMQ.SendTo))
                                            {
                                                CMQ.StatusID = 99;
                                                CMQ.StatusDesc = "כתובת מייל לא חוקית";
                                            }
                                            break;
                                        case (int)enumMessageType.sms:
                                            //  standardize Israeli phone number in SMS step
                                            CMQ.SendTo = GetSendToValue(CMQ.SendTo, MQ.MsgType); ;
                                            // For SMS, the normalised number must be exactly 9
                                            // characters long, or the entry is marked with
                                            // StatusID 99.
                                            if (String.IsNullOrWhiteSpace(CMQ.SendTo) || CMQ.SendTo.Length != 9)
                                            {
                                                CMQ.StatusID = 99;
                                                CMQ.StatusDesc = "מספר נמען לא חוקי";
                                            }
                                            // This counts 70-character segments, rounded up: 150
                                            // characters give (150+69)/70 = 3, 140 give 2, and
                                            // anything up to 70 gives 1.
                                            if (MQ.MsgValue.Length > 70)
                                            {
                                                CMQ.SmsCount = (MQ.MsgValue.Length + 69) / 70;
                                            }
                                            else
                                            {
                                                CMQ.SmsCount = 1;
                                            }
                                            break;
                                        case (int)enumMessageType.Whatsapp:
                                            // WhatsApp recipients follow the same 9-character
                                            // rule, but no SmsCount is set.
                                            CMQ.SendTo = GetSendToValue(CMQ.SendTo, MQ.MsgType); ;
                                            if (String.IsNullOrWhiteSpace(CMQ.SendTo) || CMQ.SendTo.Length != 9)
                                            {
                                                CMQ.StatusID = 99;
                                                CMQ.StatusDesc = "מספר נמען לא חוקי";
                                            }
                                            break;
                                        case (int)enumMessageType.ApiDistribution:
                                            // Status stays 0 and ResultCode -1 unless a response
                                            // or an error changes them, and these are the values
                                            // logged in finally.
                                            int Status = 0;
                                            int ResultCode = -1;
                                            string StatusDesc = string.Empty;

                                            string urlString = MQ.MsgValue;
                                            SetLog("API Distribution: url " + urlString);
                                            // FormId is the first step's FormID, or 0 when there
                                            // are no steps, and it is used only for logging.
                                            int FormId = NewCall.CallSteps.Select(c => c.FormID.Value).FirstOrDefault();
                                            SetLog("API Distribution: formid " + FormId);
                                            try
                                            {
                                                // avoids the error: could not create SSL/TLS secure channel
                                                System.Net.ServicePointManager.Expect100Continue = true;
                                                // ServicePointManager settings are process-wide, so
                                                // these protocol choices also apply to later
                                                // requests made anywhere in the process.
                                                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls | SecurityProtocolType.Ssl3;

                                                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(urlString);

                                                if (webRequest != null)
                                                {
                                                    // Timeout is in milliseconds, so 200000 means 200
                                                    // seconds.
                                                    webRequest.Timeout = 200000;
                                                    webRequest.Method = "GET";
                                                    HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();

                                                    // HttpWebRequest throws WebException for error
                                                    // status codes, so the non-200 branch only sees
                                                    // codes that do not throw, which get Status -2.
                                                    ResultCode = (int)httpWebResponse.StatusCode;
                                                    if (ResultCode == 200)
                                                    {
                                                        Status = 1;
                                                    }
                                                    else
                                                    {
                                                        StatusDesc = httpWebResponse.StatusDescription;
                                                        Status = -2;
                                                    }
                                                    httpWebResponse.Close();
                                                }
                                                else
                                                {
                                                    StatusDesc = "webRequest is null";
                                                    Status = -1;
                                                }
                                            }
                                            catch (WebException wex)
                                            {
                                                SetLog("API Distribution:catch 1:WebException: ex=" + wex.Message);

                                                // Only this exact message text triggers a second
                                                // attempt; Status -3 remains if the retry also
                                                // fails.
                                                if (wex.Message == "The request was aborted: Could not create SSL/TLS secure channel.")
                                                {
                                                    StatusDesc = wex.Message;
                                                    Status = -3;

                                                    // 2) re-send the request
                                                    try
                                                    {
                                                        SetLog("API Distribution: second sending");

                                                        // The retry sets no timeout, so HttpWebRequest's
                                                        // default applies; a 200 response sets Status 1 and
                                                        // any other code sets -2.
                                                        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(urlString);
                                                        webRequest.Method = "GET";

                                                        HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
                                                        int ResultCode2 = (int)httpWebResponse.StatusCode;
                                                        httpWebResponse.Close();

                                                        SetLog("API Distribution: Secon Try Sending ResultCode2 " + ResultCode2.ToString());
                                                        ResultCode = ResultCode2;
                                                        Status = ResultCode == 200 ? 1 : -2;
                                                    }
                                                    catch (Exception ex2)
                                                    {
                                                        SetLog("API Distribution:catch 3:WebException: ex2=" + ex2.Message);
                                                    }
                                                }
                                                else
                                                {
                                                    // For other web errors, the server's status code and
                                                    // description are recorded when a response exists,
                                                    // otherwise the exception text; Status is -1 either
                                                    // way.
                                                    HttpWebResponse httpWebResponse = (HttpWebResponse)wex.Response;
                                                    if (httpWebResponse != null)
                                                    {
                                                        ResultCode = (int)httpWebResponse.StatusCode;
                                                        StatusDesc = httpWebResponse.StatusDescription;
                                                        httpWebResponse.Close();
                                                    }
                                                    else
                                                    {
                                                        StatusDesc = wex.Message;
                                                    }

                                                    Status = -1;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                SetLog("API Distribution:catch 2: ex=" + ex.Message);
                                                StatusDesc = ex.Message;
                                                Status = -1;
                                            }
                                            finally
                                            {
                                                SetLog("API Distribution: finally ResultCode=" + ResultCode.ToString() + "Status=" + Status);
                                                SetLog("API Distribution: ResultCode " + ResultCode.ToString());

                                                // finally always writes the outcome to
                                                // SetAPIDistributionLogs, on success or failure,
                                                // after setting the connection string again.
                                                sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                                                sqlProviders.SetAPIDistributionLogs(callid, MQ.CustomerID, FormId, urlString, Status, ResultCode, StatusDesc);
                                            }
                                            break;
                                        case (int)enumMessageType.CallString:
                                            // The CallString type posts at once through
                                            // SendWhatsapp with the raw DistributionValue and the
                                            // company, and the entry is then also stored like
                                            // other non-API types.
                                            SendWhatsapp(company, MQ.MsgValue, CMQ.SendTo);
                                            break;
                                    }

                                    // API entries are never stored. All others get status New
                                    // unless already marked 99, are saved with ApplyChanges and
                                    // SaveChanges per distribution, and are then passed to inmsg
                                    // with true.
                                    if (MQ.MsgType != (int)enumMessageType.ApiDistribution)
                                    {
                                        if (CMQ.StatusID != 99)
                                        {
                                            CMQ.StatusID = (int)Enu_MsgState.New;
                                            CMQ.StatusDesc = "New";
                                        }
                                        Datas.MessagesQueues.ApplyChanges(MQ);
                                        Datas.SaveChanges();
                                        inmsg(MQ, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the first match: "a-b-c" with "-" gives "ab-c". Input comes back unchanged
        /// when there is no match, and an empty textToRemove is found at index 0 and removes
        /// nothing.
        /// </summary>
        private string RemoveFirstOccurrence(string input, string textToRemove)
        {
            int index = input.IndexOf(textToRemove);
            if (index >= 0)
            {
                input = input.Remove(index, textToRemove.Length);
            }

            return input;
        }

        private void SendWhatsapp(Company company, string callString, string phoneNumber)
        {
            // Posts one text message, made of the company intro followed by callString, to the
            // configured messaging endpoint. Any exception, including a null company or a failed
            // request, is logged through SetLog and swallowed, so the caller's loop continues.
            try
            {
                // A leading 0 is replaced by 972, so 0XXXXXXXXX becomes 972XXXXXXXXX; numbers
                // without a leading 0 are sent unchanged.
                if (phoneNumber.StartsWith("0"))
                {
                    phoneNumber = phoneNumber.Remove(0, 1);
                    phoneNumber = "972" + phoneNumber;
                }

                SetLog("SendWhatsapp phoneNumber= " + phoneNumber);


                // The endpoint is the WhatsappUrl setting followed directly by the company's
                // WhatsappPhoneID and "/messages", so the setting must end with the separator.
                string url = System.Configuration.ConfigurationManager.AppSettings["WhatsappUrl"] + company.WhatsappPhoneID + "/messages";
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.ServicePoint.Expect100Continue = false;
                httpRequest.Headers.Add("Cache-Control", "no-cache");
                httpRequest.ContentType = "application/json";
                httpRequest.Method = "POST";
                // The company's WhatsappToken is sent as a bearer token.
                httpRequest.Headers.Add("Authorization", "Bearer " + company.WhatsappToken);

                WhatsappModel whatsappModel = new WhatsappModel();
                whatsappModel.messaging_product = "whatsapp";
                whatsappModel.recipient_type = "individual";
                whatsappModel.to = phoneNumber;
                whatsappModel.type = "text";
                whatsappModel.text = new WhatsappTextModel();
                whatsappModel.text.preview_url = false;
                // The intro holds escape sequences as literal text, so "\n", "\r" and one escaped
                // emoji code are turned into real characters before callString is appended.
                whatsappModel.text.body = company.WhatsappMessageIntro.Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\U0001f973","🥳") + callString;
                // The JSON is written and the writer disposed before GetResponse, so the whole
                // body is in place when the request is sent.
                using (StreamWriter writer = new StreamWriter(httpRequest.GetRequestStream()))
                {
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(whatsappModel);
                    SetLog("SendWhatsapp json= " + json);
                    writer.Write(json);
                }

                // The response body is only read and logged; HTTP error statuses throw a
                // WebException, which the catch below logs.
                HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();
                using (StreamReader responseReader = new StreamReader(response.GetResponseStream()))
                {
                    var responseResult = responseReader.ReadToEnd();
                    SetLog("SendWhatsapp result=" + responseResult);
                }

            }
            catch (Exception ex)
            {
                SetLog("SendWhatsapp ex=" + ex.Message);
            }
        }
    }
}
