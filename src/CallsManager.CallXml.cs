/*
 * Builds and stores a text description of each call, and also serves a customer dashboard query
 * and a one-pass rewrite of stored call durations. GenerateXmlStringToCall loads a call with its
 * steps and writes a hand-nested XML record from three step groups: question answers, user
 * actions, and emergency-procedure or contact actions. While doing so it fills a plain SMS text,
 * an operator text and a question/answer list. It then passes the XML to three HTML renderers,
 * fetches Excel JSON through a stored procedure, and saves everything as one CallDescription.
 * EscapeXmlText protects every free value written into that XML, and SetStrbCallString adds the
 * operator-text lines for emergency steps. GetCallDescriptionToSMS parses such an XML string back
 * and lists its non-blank answers. Database calls go through the class-level sqlProviders and
 * parameters, and parameters is replaced with a new dictionary before each stored-procedure call.
 */
using CallBizDTO;
using CallBizDTO.BLL.IO;
using HelperCommon;
using HelperCommon.Log;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using CallBizDTO.BLL.Model;

namespace DorvoFen
{
    public partial class CallsManager
    {

        #region Get Dashbord

        /// <summary>
        /// Returns one Dashbord per row of sp_get_count_calls_forDashBoard. When CustomerID is 0,
        /// or when the procedure returns no table, the result is a single placeholder ("", "", 0).
        /// When it returns a table with no rows, the result is an empty array.
        /// </summary>
        public Dashbord[] GetCountCallsForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {


            List<Dashbord> list = new List<Dashbord>();
            // This placeholder survives only the early return for CustomerID 0 and the case where
            // the data set has no tables.
            list.Add(new Dashbord("", "", 0));

            if (CustomerID == 0)
            {
                return list.ToArray();
            }


            SqlProviders sqlProviders = new SqlProviders();
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            System.Collections.Specialized.ListDictionary parameters = new System.Collections.Specialized.ListDictionary();

            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@StartDate", FromDateTime);
            parameters.Add("@EndDate", ToDateTime);

            DataSet ds = sqlProviders.LoadFromSqlDataSet("sp_get_count_calls_forDashBoard", parameters);
            if (ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                // The list is replaced as soon as a table exists, so the placeholder is dropped
                // even when that table turns out to be empty.
                list = new List<Dashbord>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The variable named year holds the StartDateStr text as it stands, and
                        // count holds countC converted to a string.
                        string year = CallBizDTO.BLL.IO.Input.Str(dr["StartDateStr"]);
                        string count = CallBizDTO.BLL.IO.Input.Str(dr["countC"]);
                        // Only the day of the month is kept, so rows from different months that
                        // share a day number get the same day value.
                        int day = CallBizDTO.BLL.IO.Input.DateT(dr["StartDate"]).Day;
                        list.Add(new Dashbord(year, count, day));
                    }
                }
            }


            return list.ToArray();
        }

        #endregion

        #region Conversion of seconds and minutes

        /// <summary>
        /// Rewrites TotalTime and CallTime of every call from decimal hours into an hours.minutes
        /// decimal. For example, 1.5 gives hour 1 and minutes 0.5*60=30, stored as 1.30, and 2.25
        /// becomes 2.15. The input is always read as decimal hours, so a value already in
        /// hours.minutes form is converted again: 1.30 becomes 1.18.
        /// </summary>
        public void convertecimalTotime()
        {

            List<Call> list;
            using (CallBizEntities context = new CallBizEntities())
            {
                // Loads every call into memory and processes them one at a time within a single
                // context.
                list = context.Calls.ToList();
                for (int i = 0; i < list.Count; i++)
                {
                    try
                    {
                        decimal totaltime = list[i].TotalTime;
                        decimal hour = Math.Floor(totaltime);
                        decimal minutes = (totaltime - hour) * 60;
                        int totaltimeHour = (int)Math.Floor(hour);
                        int totaltimeMinutes = (int)Math.Floor(minutes);
                        // ToString("00") pads the minutes to two digits, so five minutes becomes
                        // ".05" and not ".5", which would read as fifty. For example, 1.0833 hours
                        // gives minutes 4.998, floored to 4, so the result is 1.04.
                        list[i].TotalTime = decimal.Parse(totaltimeHour + "." + totaltimeMinutes.ToString("00"));
                        totaltime = list[i].CallTime;
                        hour = Math.Floor(totaltime);
                        minutes = (totaltime - hour) * 60;
                        totaltimeHour = (int)Math.Floor(hour);
                        totaltimeMinutes = (int)Math.Floor(minutes);
                        list[i].CallTime = decimal.Parse(totaltimeHour + "." + totaltimeMinutes.ToString("00"));

                        // Each call is saved on its own. A failure is swallowed by the empty
                        // catch, so earlier calls stay saved and the loop goes on to the next one.
                        context.Calls.ApplyChanges(list[i]);
                        context.SaveChanges();
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        #region GenerateXmlStringToCall
        /// <summary>
        /// Same as the two-argument overload with smsEndClientFlag false, so no SmsEndClient
        /// element is written.
        /// </summary>
        bool GenerateXmlStringToCall(int CallID)
        {
            return GenerateXmlStringToCall(CallID, false);
        }

        /// <summary>
        /// Builds the call's XML record and its SMS text, operator text, three HTML renderings,
        /// subject line, Excel JSON and Q&amp;A JSON, then saves them as one CallDescription.
        /// Returns true only when the operator text is not empty. Errors are written through
        /// sp_set_logs, so the method does not throw them to the caller.
        /// </summary>
        bool GenerateXmlStringToCall(int CallID, bool smsEndClientFlag)
        {
            // Declared outside the using block so the return value can be read after the context
            // is disposed. It stays empty, and the method returns false, when an exception occurs
            // before it is assigned near the end of the XML build.
            string callString = "";

            using (CallBizEntities context = new CallBizEntities())
            {

                // smsString receives the answer list, notify the output of
                // GetCallDescriptionToHtml, and html the output of GetCallDescriptionToHtmlNew.
                string smsString = string.Empty, notify = string.Empty, html = string.Empty;
                string FormName = string.Empty;
                string callDescriptionHtmlOnlineString = string.Empty;

                Company lastcompany = null;
                #region prepare List Q A
                // Collects each non-blank answer on its own line and becomes the SMS text.
                System.Text.StringBuilder strbQA = new StringBuilder();
                #endregion

                #region prepare List Status Emeergency Actions
                // Collects the operator text: form names, question and answer pairs, user actions
                // with remarks, and emergency or contact actions with remarks.
                System.Text.StringBuilder strbCallString = new StringBuilder();
                #endregion

                try
                {

                    // Include eagerly loads every navigation property read below. If no call has
                    // this ID, SingleOrDefault returns null, the next line throws, and the outer
                    // catch logs it, so nothing is saved and false is returned.
                    Call dbCall = context.Calls
                  .Include("Department.Customer")
                  .Include("CallSteps.Question.CallScript.Form")
                  .Include("CallSteps.Question.idxQuestion")
                  .Include("CallSteps.QuestionAnswer.idxAnswer")
                  .Include("CallSteps.UsersAction")
                  .Include("CallSteps.EmergencyMessage")
                  .Include("CallSteps.CallActionStatus")
                  .SingleOrDefault(p => p.ID == CallID);

                    // The company comes from the customer's CompanyID. It falls back to
                    // DEFAULT_COMPANY when the department or customer is missing or when no
                    // company matches.
                    if (dbCall.Department != null && dbCall.Department.CustomerID > 0 && dbCall.Department.Customer != null)
                    {
                        lastcompany = context.Companies.FirstOrDefault(c => c.ID == dbCall.Department.Customer.CompanyID);
                    }

                    if (lastcompany == null)
                    {
                        lastcompany = context.Companies.FirstOrDefault(c => c.ID == DEFAULT_COMPANY);
                    }


                    #region prepare Sub Number
                    // The subscriber number is the first cell of the first row from
                    // sp_get_subnumber_by_customer_id, or an empty string when no row is returned.
                    sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                    parameters = new System.Collections.Specialized.ListDictionary();
                    parameters.Add("@ID", Input.Num(dbCall.Department.CustomerID));
                    DataTable dtSubnumber = sqlProviders.LoadFromSqlDataTable("sp_get_subnumber_by_customer_id", parameters);
                    string subNumber = "";
                    if (dtSubnumber.Rows.Count > 0)
                    {
                        subNumber = CallBizDTO.BLL.IO.Input.Str(dtSubnumber.Rows[0][0]);
                    }
                    #endregion

                    #region  Generate call rexord XML

                    StringBuilder strbXml = new StringBuilder();

                    // The XML is built by hand. CallID, CallDate, TotalTime, CustomerID and
                    // DepartmentID are opened here with their value as leading text and stay open;
                    // they are closed in reverse order after all step sections, so the whole
                    // record nests inside CallID.
                    strbXml.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
                    strbXml.AppendLine("<CallID>" + dbCall.ID);
                    strbXml.AppendLine("<IsBilling>" + dbCall.IsNoBilling + "</IsBilling>");
                    strbXml.AppendLine("<SubscriberNum>" + EscapeXmlText(subNumber) + "</SubscriberNum>");
                    strbXml.AppendLine("<CallDate>" + dbCall.StartDate.ToString("dd/MM/yyyy HH:mm"));
                    string totalTime = " ";
                    try
                    {
                        // Converts hours to whole minutes, so 1.5 becomes 90 and 0.26 becomes 16.
                        // A value too large for int throws here and leaves totalTime as a single
                        // space.
                        int totalTimeInt = (int)Math.Round(dbCall.TotalTime * 60);
                        totalTime = totalTimeInt.ToString();
                    }
                    catch
                    {

                    }
                    strbXml.AppendLine("<TotalTime>" + totalTime);

                    strbXml.AppendLine("<CustomerID>" + dbCall.Department.CustomerID);
                    strbXml.AppendLine("<DepartmentID>" + dbCall.DepartmentID);

                    #region Call Questions & Answers
                    // QuestionStep numbers every step across the question, user-action and
                    // emergency sections, so each Step number in the XML differs. QuestionFormId
                    // tracks the current form and, after the loop, holds the form of the last
                    // question step, which decides whether Excel JSON is fetched.
                    int QuestionFormId = 0, QuestionStep = 0;
                    try
                    {
                        int i = 0;
                        string charClientNumber = "";
                        // Only question steps not tied to an emergency message, in ID order.
                        // FormID grouping depends on this order: if one form's steps are not
                        // consecutive, that form gets more than one FormID element.
                        var callSteps = dbCall.CallSteps.Where(p => p.Question != null && p.EmergencyMessage == null).OrderBy(p => p.ID).ToArray();

                        strbXml.AppendLine("<QuestionAnswer>");
                        // iFirstFormID makes the form name go into the operator text once per form
                        // group, just before that group's first non-blank answer. It is set back
                        // to true whenever the form changes after the first group.
                        bool iFirstFormID = true;
                        List<CallsText> liQA = new List<CallsText>();

                        foreach (CallStep Step in callSteps)
                        {
                            QuestionStep++;
                            i++;
                            int newQuestionFormId = Step.Question.CallScript.FormID;
                            // A new FormID element is opened each time the form changes between
                            // consecutive steps; the previous one was closed after its last step,
                            // below. The first step always opens one, because QuestionFormId
                            // starts at 0.
                            if (newQuestionFormId != QuestionFormId)
                            {
                                if (QuestionFormId != 0)
                                {
                                    iFirstFormID = true;
                                }
                                QuestionFormId = newQuestionFormId;
                                strbXml.AppendLine("<FormID>" + QuestionFormId);
                                strbXml.AppendLine("<FormName>" + EscapeXmlText(Step.Question.CallScript.Form.Name) + "</FormName>");
                                // Kept so the operator text can show the form name of the current
                                // group.
                                FormName = Step.Question.CallScript.Form.Name.ToString();
                            }



                            // Step, StepTime and Question are opened here and closed after the
                            // Answer element, so each answer nests inside its question.
                            strbXml.AppendLine("<Step>" + QuestionStep);
                            strbXml.AppendLine("<StepTime>" + Step.StepNumber);
                            // Looks up the answer's question type in FreeQuestions. A non-zero
                            // result means this step's free text is used as the answer.
                            var freeTypeID = FreeQuestions.SingleOrDefault(c => c == Step.QuestionAnswer.Question.TypeID);
                            strbXml.AppendLine("<Question>" + EscapeXmlText(Step.Question.idxQuestion.txtValue));
                            var vAnswer = "";
                            // Free text is also used when the call has exactly one question step,
                            // that step has TypeID 1, and its trimmed free text passes IsReason.
                            // In every other case the text of the chosen answer is used.
                            if (freeTypeID != 0 || (callSteps.Count() == 1 && Step.Question.TypeID == 1 && Step.FreeAnswerDetails != null && IsReason(Step.FreeAnswerDetails.Trim())))
                            {
                                strbXml.AppendLine("<Answer>" + EscapeXmlText(Step.FreeAnswerDetails) + "</Answer>");
                                vAnswer = Step.FreeAnswerDetails;
                                if (Step.Question.TypeID == 21 || Step.Question.TypeID == 23 || Step.Question.TypeID == 26)
                                {
                                    // For these question types the free text goes to
                                    // SearchClientNumber, which can change charClientNumber
                                    // through its ref argument.
                                    SearchClientNumber(ref charClientNumber, vAnswer);
                                }
                            }
                            else
                            {
                                strbXml.AppendLine("<Answer>" + EscapeXmlText(Step.QuestionAnswer.idxAnswer.txtValue) + "</Answer>");
                                vAnswer = Step.QuestionAnswer.idxAnswer.txtValue;
                            }

                            // Blank answers still appear in the XML but are left out of the SMS
                            // text, the operator text and the question/answer list.
                            if (vAnswer.Trim() != "")
                            {
                                if (iFirstFormID)
                                {
                                    strbCallString.AppendLine(FormName);
                                    iFirstFormID = false;
                                }

                                strbQA.AppendLine(vAnswer);
                                // Hebrew labels mark the agent's question and the caller's answer.
                                // Only "\r\n" pairs are removed from the answer, so a lone "\n"
                                // stays in the text.
                                strbCallString.AppendLine("נציג: " + Step.Question.idxQuestion.txtValue);
                                strbCallString.AppendLine("פונה: " + vAnswer.Replace("\r\n", ""));
                                CallsText ct = new CallsText();
                                // The id is the running step number, so the list can skip numbers
                                // where a blank answer was left out.
                                ct.id = QuestionStep;
                                ct.question = Step.Question.idxQuestion.txtValue;
                                ct.answer = vAnswer.Replace("\r\n", "");
                                liQA.Add(ct);
                            }

                            strbXml.AppendLine("</Question>");

                            strbXml.AppendLine("</StepTime>");
                            strbXml.AppendLine("</Step>");

                            // i is already one past this step, so it indexes the next one.
                            if (
                                callSteps.Length > i
                                &&
                                callSteps[i].Question.CallScript.FormID != QuestionFormId
                               )
                            {
                                // Closes the current FormID when the next step belongs to another
                                // form. The last group is closed after the loop.
                                strbXml.AppendLine("</FormID>");
                            }

                        }
                        // With no question steps, nothing was opened, so no closing tag is written
                        // and QuestionAnswer stays empty.
                        if (callSteps.Length > 0)
                        {
                            strbXml.AppendLine("</FormID>");
                        }

                        strbXml.AppendLine("</QuestionAnswer>");

                        // An empty client number is stored in the XML as "0" without calling the
                        // database.
                        if (charClientNumber.Trim() == "")
                        {
                            charClientNumber = "0";
                        }
                        else
                        {

                            // A leading "@^@" marker is removed before the number is stored.
                            if (charClientNumber.Substring(0, 3) == "@^@")
                            {
                                charClientNumber = charClientNumber.Substring(3);
                            }

                            if (charClientNumber.Trim().Length > 0)
                            {
                                sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                                parameters = new System.Collections.Specialized.ListDictionary();
                                parameters.Add("@CallID", dbCall.ID);
                                parameters.Add("@StepNumber", dbCall.StartDate);
                                parameters.Add("@clientNumber", charClientNumber);
                                // sp_set_callClientNumber stores the number. The first cell of its
                                // second result table becomes the ClientCount value, or "0" when
                                // that table is missing or empty.
                                DataSet dsclientNumber = sqlProviders.LoadFromSqlDataSet("sp_set_callClientNumber", parameters);
                                DataTable dtMessage = new DataTable();
                                DataTable dtclientNumber = new DataTable();
                                if (dsclientNumber.Tables.Count > 0)
                                {
                                    dtMessage = dsclientNumber.Tables[0];
                                }
                                if (dsclientNumber.Tables.Count > 1)
                                {
                                    dtclientNumber = dsclientNumber.Tables[1];
                                }
                                charClientNumber = dtclientNumber.Rows.Count > 0 ? CallBizDTO.BLL.IO.Input.Str(dtclientNumber.Rows[0][0]) : "0";
                            }
                            else
                            {
                                charClientNumber = "0";
                            }
                        }
                        strbXml.AppendLine("<ClientCount>" + EscapeXmlText(charClientNumber) + "</ClientCount>");
                        #region Remark

                        string Remark = " ";
                        // A missing or "<Unknown>" remark is replaced by a single space.
                        if (dbCall.Remark != null && dbCall.Remark.ToString().Trim() != "<Unknown>")
                        {
                            Remark = dbCall.Remark.ToString().Trim();
                        }

                        #endregion
                        strbXml.AppendLine("<Remark>" + EscapeXmlText(Remark) + "</Remark>");

                        #endregion

                        // Runs in its own try, so a failure here is logged through sp_set_logs and
                        // the method goes on to the emergency section.
                        try
                        {
                            #region Call User Actions
                            strbXml.AppendLine("<UserActions>");
                            // User-action steps not linked to an emergency message or a contact,
                            // in ID order. They continue the step numbering after the questions.
                            var callUsersActionSteps = dbCall.CallSteps.Where(p =>
                                                       p.UsersAction != null
                                                       && p.EmergencyMessage == null
                                                       && p.ContactID == null
                                                       ).OrderBy(p => p.ID).ToArray();

                            bool iFirstUserAction = true;
                            foreach (CallStep Step in callUsersActionSteps)
                            {
                                QuestionStep++;
                                // Each user action nests Step, StepTime, UserActionID and
                                // UserActionName, with UserActionRemark as the innermost element.
                                strbXml.AppendLine("<Step>" + QuestionStep);
                                strbXml.AppendLine("<StepTime>" + Step.StepNumber);
                                strbXml.AppendLine("<UserActionID>" + Step.UsersAction.ID);
                                strbXml.AppendLine("<UserActionName>" + EscapeXmlText(Step.UsersAction.Name));
                                strbXml.AppendLine("<UserActionRemark>" + EscapeXmlText(Step.Remark) + "</UserActionRemark>");
                                strbXml.AppendLine("</UserActionName>");
                                strbXml.AppendLine("</UserActionID>");
                                strbXml.AppendLine("</StepTime>");
                                strbXml.AppendLine("</Step>");
                                // Only actions that have both a remark and a name go into the
                                // operator text. A Hebrew heading for operator actions is written
                                // once, before the first such action.
                                if (!string.IsNullOrWhiteSpace(Step.Remark) && !string.IsNullOrWhiteSpace(Step.UsersAction.Name))
                                {
                                    if (iFirstUserAction)
                                    {
                                        iFirstUserAction = false;
                                        strbCallString.AppendLine("\n\nפעולות מוקדן\r\n");
                                    }
                                    strbCallString.AppendLine("פעולת מוקדן: " + Step.UsersAction.Name + "\nתיעוד: " + Step.Remark + "\r\n");
                                }
                            }
                            strbXml.AppendLine("</UserActions>");
                            #endregion
                        }
                        catch (Exception e)
                        {
                            parameters = new System.Collections.Specialized.ListDictionary();
                            parameters.Add("@mess_desc", "GenerateXmlStringToCall:CallID=" + CallID + ";Catch region User Ac Error Messagtione= " + e.Message + ",InnerException=" + e.InnerException);
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        }
                        try
                        {
                            #region Critical Mail and Emergency Actions
                            strbXml.AppendLine("<EmergencyMessages>");

                            // Both arrays are ordered by procedure (or contact) and then by step
                            // ID, so each group's steps are next to each other.
                            var callsEmergency = dbCall.CallSteps.Where(p => p.EmergencyMessage != null && p.Question == null).OrderBy(p => p.EmergencyID).ThenBy(p => p.ID).ToArray();
                            // Contact steps are appended after the emergency-procedure steps, so
                            // all procedure groups come first and then all contact groups.
                            var callsContacts = dbCall.CallSteps.Where(p => p.ContactID != null && p.Question == null).OrderBy(p => p.ContactID).ThenBy(p => p.ID).ToArray();
                            if (callsContacts != null)
                            {
                                int PLenght = callsEmergency.Length;
                                Array.Resize(ref callsEmergency, callsEmergency.Length + callsContacts.Length);
                                callsContacts.CopyTo(callsEmergency, PLenght);
                            }

                            // iEmergencyFirst lets SetStrbCallString write the section heading
                            // once per call. iEmergencyNew lets it write a group heading once per
                            // group. EmergencyID 0 means no group has been opened yet.
                            bool iEmergencyFirst = true;
                            bool iEmergencyNew = true;
                            bool isEmergencyType = true;
                            int EmergencyID = 0;
                            for (i = 0; i < callsEmergency.Length; i++)
                            {
                                CallStep Step = callsEmergency[i];
                                QuestionStep++;

                                // The group key is the step's EmergencyID for procedure steps and
                                // its ContactID for contact steps.
                                isEmergencyType = Step.EmergencyID != null;
                                var newEmergencyID = isEmergencyType ? (int)Step.EmergencyID : (int)Step.ContactID;
                                // A new key opens EmergncyID and EmergncyName elements, which stay
                                // open for the group's steps. When a group ends, a blank line goes
                                // into the operator text and the group heading is allowed again.
                                if (newEmergencyID != EmergencyID)
                                {
                                    if (EmergencyID != 0)
                                    {
                                        iEmergencyNew = true;
                                        strbCallString.AppendLine("");
                                    }
                                    EmergencyID = newEmergencyID;
                                    strbXml.AppendLine("<EmergncyID>" + EmergencyID);
                                    if (isEmergencyType)
                                    {
                                        strbXml.AppendLine("<EmergncyName>" + EscapeXmlText(Step.EmergencyMessage.Subject));
                                    }
                                    else
                                    {
                                        // Contact groups are named after the trimmed name of their
                                        // first step's user action.
                                        strbXml.AppendLine("<EmergncyName>" + EscapeXmlText(Step.UsersAction.Name.Trim()));
                                    }
                                }

                                strbXml.AppendLine("<Step>" + QuestionStep);
                                strbXml.AppendLine("<StepTime>" + Step.StepNumber);
                                strbXml.AppendLine("<EmUserActionID>" + Step.UsersAction.ID);
                                strbXml.AppendLine("<EmUserActionName>" + EscapeXmlText(Step.UsersAction.Name) + "</EmUserActionName>");
                                // The status is the trimmed CallActionStatus name, or empty when
                                // the step has none.
                                var vEmergencyMessageStatus = Step.CallActionStatus != null ? Step.CallActionStatus.Name.ToString().Trim() : "";
                                strbXml.AppendLine("<EmUserActionRemark>" + EscapeXmlText(Step.Remark.Trim()) + "</EmUserActionRemark>");
                                strbXml.AppendLine("<EmUserActionStatus>" + EscapeXmlText(vEmergencyMessageStatus) + "</EmUserActionStatus>");
                                strbXml.AppendLine("<EmUserActionSendTo>" + EscapeXmlText(Step.ActionSendTo.ToString().Trim()) + "</EmUserActionSendTo>");
                                strbXml.AppendLine("<EmUserActionSendName>" + EscapeXmlText(Step.ActionSendName.ToString().Trim()) + "</EmUserActionSendName>");
                                strbXml.AppendLine("</EmUserActionID>");
                                strbXml.AppendLine("</StepTime>");
                                strbXml.AppendLine("</Step>");

                                // A group ends when the next step does not share its key. For
                                // example, with procedure steps keyed 3, 3, 7 followed by a
                                // contact step without a message, tags close after the second step
                                // and after the third; the final group is closed after the loop.
                                bool gruopbreak = false;

                                if (callsEmergency.Length > i + 1)
                                {
                                    if (isEmergencyType)
                                    {
                                        if (callsEmergency[i + 1].EmergencyMessage == null)
                                        {
                                            gruopbreak = true;
                                        }
                                        else if (callsEmergency[i + 1].EmergencyMessage.ID != EmergencyID)
                                        {
                                            gruopbreak = true;
                                        }
                                    }
                                    else
                                    {
                                        if (callsEmergency[i + 1].ContactID == null)
                                        {
                                            gruopbreak = true;
                                        }
                                        else if (callsEmergency[i + 1].ContactID != EmergencyID)
                                        {
                                            gruopbreak = true;
                                        }
                                    }

                                }
                                if (gruopbreak)
                                {
                                    strbXml.AppendLine("</EmergncyName>");
                                    strbXml.AppendLine("</EmergncyID>");
                                }

                                // Only steps with a non-blank remark are added to the operator
                                // text.
                                if (Step.Remark.Trim() != "")
                                {
                                    SetStrbCallString(ref iEmergencyFirst, ref iEmergencyNew, isEmergencyType, ref strbCallString, Step);
                                }

                            }
                            if (callsEmergency.Length > 0)
                            {
                                strbXml.AppendLine("</EmergncyName>");
                                strbXml.AppendLine("</EmergncyID>");
                            }
                            strbXml.AppendLine("</EmergencyMessages>");

                            #endregion
                        }
                        catch (Exception e)
                        {
                            parameters = new System.Collections.Specialized.ListDictionary();
                            parameters.Add("@mess_desc", "GenerateXmlStringToCall:CallID=" + CallID + ";Catch region Emergency Message Error Message= " + e.Message + ",InnerException=" + e.InnerException);
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        }
                        // When the flag is set, enable is True only if
                        // GetEndClientSmsViewMessageByID filled ViewMessageID, and message holds
                        // the escaped end-client text.
                        if (smsEndClientFlag)
                        {
                            strbXml.AppendLine("<SmsEndClient>");
                            var endClientManager = new EndClientManager();
                            var ViewMessageID = "";
                            var endClientMessage = endClientManager.GetEndClientSmsViewMessageByID(dbCall, ref ViewMessageID);
                            strbXml.AppendLine(string.Format("<enable>{0}</enable>", (!string.IsNullOrEmpty(ViewMessageID))));
                            strbXml.AppendLine(string.Format("<message>{0}</message>", EscapeXmlText(endClientMessage)));
                            strbXml.AppendLine("</SmsEndClient>");
                        }

                        // Closes the elements opened at the top of the record, in reverse order.
                        strbXml.AppendLine("</DepartmentID>");
                        strbXml.AppendLine("</CustomerID>");
                        strbXml.AppendLine("</TotalTime>");
                        strbXml.AppendLine("</CallDate>");
                        strbXml.AppendLine("</CallID>");

                        #region prepare Q and A 
                        // smsString is the SMS text, made of the non-blank answers one per line.
                        // callString is the operator text that decides the return value.
                        smsString = strbQA.ToString();
                        // callString is set before the renderers and the save run. A failure after
                        // this point is logged, and the return value still depends only on this
                        // text.
                        callString = strbCallString.ToString();
                        #endregion prepare Q A Emergency

                        #region Xml Generat string

                        string xml = strbXml.ToString();

                        string notifyCallDesc = "";

                        // notifyCallDesc starts as the company's DistributionName and a comma, and
                        // is passed by ref to the renderers, which may add to it. If lastcompany
                        // is null here, the exception is logged by the catch below and nothing is
                        // saved.
                        notifyCallDesc = lastcompany.DistributionName + ",";

                        try
                        {
                            // Each renderer runs in its own try. On failure the stored text is
                            // "Error", two newlines and the raw XML, so the description is still
                            // saved.
                            notify = GetCallDescriptionToHtml(xml);
                        }
                        catch
                        {
                            notify = "Error\n\n"
                            + xml;
                        }

                        try
                        {
                            html = GetCallDescriptionToHtmlNew(xml, ref notifyCallDesc, lastcompany.ID);
                        }
                        catch
                        {
                            html = "Error\n\n"
                            + xml;
                        }



                        try
                        {

                            // The reset discards whatever GetCallDescriptionToHtmlNew added, so
                            // the subject line reflects only what the online renderer appends.
                            notifyCallDesc = lastcompany.DistributionName + ",";

                            callDescriptionHtmlOnlineString = GetCallDescriptionToOnlineHtmlMotag(xml, ref notifyCallDesc, lastcompany.ID);
                        }
                        catch
                        {
                            callDescriptionHtmlOnlineString = "Error\n\n"
                            + xml;
                        }


                        // Removes CRLF pairs and replaces ",," and ", ," with one comma in a
                        // single pass each. ",,," therefore becomes ",,", and "A, ,B" becomes
                        // "A,B".
                        var callDescriptionMsgSubject = notifyCallDesc.Replace("\r\n", "").Replace(",,", ",").Replace(", ,", ",");
                        #endregion

                        string JsonString = "";
                        #region get Q and A for exel
                        try
                        {
                            // Excel JSON is requested only if at least one question step existed,
                            // using the form of the last question step.
                            if (QuestionFormId > 0)
                            {
                                sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                                parameters = new System.Collections.Specialized.ListDictionary();
                                parameters.Add("@FormID", QuestionFormId);
                                parameters.Add("@CallID", dbCall.ID);
                                DataSet dsCQandA = sqlProviders.LoadFromSqlDataSet("sp_get_callDetailsForExel", parameters);
                                if (dsCQandA.Tables.Count == 2)
                                {

                                    // Json.NET writes the first table as an array of row objects.
                                    JsonString = JsonConvert.SerializeObject(dsCQandA.Tables[0]);

                                    string vFormID = "";
                                    string vCallScriptID = "";
                                    try
                                    {
                                        vFormID = Input.Str(dsCQandA.Tables[1].Rows[0]["FormID"]);
                                        vCallScriptID = Input.Str(dsCQandA.Tables[1].Rows[0]["CallScriptID"]);
                                    }
                                    catch
                                    {
                                    }

                                    if (vFormID != "" && vCallScriptID != "")
                                    {
                                        // The form and call-script IDs are placed in front of the
                                        // JSON with "^@^" separators, for example "5^@^9^@^[...]".
                                        // If the second table has no row or lacks either column,
                                        // the catch leaves the JSON without a prefix.
                                        JsonString = vFormID + "^@^" + vCallScriptID + "^@^" + JsonString;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            parameters = new System.Collections.Specialized.ListDictionary();
                            parameters.Add("@mess_desc", "GenerateXmlStringToCall:CallID=" + CallID + ";Catch region Call To Exel Error Message= " + e.Message + ",InnerException=" + e.InnerException);
                            sqlProviders.LoadFromSql("sp_set_logs", parameters);
                        }
                        #endregion
                        #region Save XML String
                        // One record holds every rendering of the call. JsonString is the
                        // question/answer list serialized as objects with id, question and answer.
                        CallDescription objCallDescription = new CallDescription()
                        {
                            CallID = dbCall.ID,
                            CustomerID = dbCall.Department.CustomerID,

                            DepartmentID = dbCall.DepartmentID,
                            XmlString = xml,

                            SmsString = smsString,
                            HtmlString = notify,
                            CallString = callString,
                            HtmlNewString = html,
                            MsgSubject = callDescriptionMsgSubject,


                            ExelString = JsonString,
                            HtmlOnlineString = callDescriptionHtmlOnlineString,
                            JsonString = JsonConvert.SerializeObject(liQA),

                        };
                        context.CallDescriptions.ApplyChanges(objCallDescription);
                        context.SaveChanges();
                        #endregion
                    }
                    catch (Exception e)
                    {
                        // Catches any failure from the question section through the save, logs it
                        // with the call ID, and leaves no description saved unless the save itself
                        // had already finished.
                        parameters = new System.Collections.Specialized.ListDictionary();
                        parameters.Add("@mess_desc", "GenerateXmlStringToCall:CallID=" + CallID + ";Catch region Question And Answers Error Message= " + e.Message + ",InnerException=" + e.InnerException);
                        sqlProviders.LoadFromSql("sp_set_logs", parameters);

                    }
                }
                catch (Exception e)
                {
                    // Catches failures while loading the call, choosing the company or reading the
                    // subscriber number, before any XML is built.
                    parameters = new System.Collections.Specialized.ListDictionary();
                    parameters.Add("@mess_desc", "GenerateXmlStringToCall:CallID=" + CallID + ";Catch 1 Error Message= " + e.Message + ",InnerException=" + e.InnerException);
                    sqlProviders.LoadFromSql("sp_set_logs", parameters);
                }

            }
            // True only when the operator text holds something: a non-blank answer, a user action
            // with remark and name, or an emergency or contact step with a remark.
            if (callString != "")
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Adds one emergency or contact step to the operator text. The flags are passed by ref, so
        /// the section heading appears once per call. The group heading appears once until the
        /// caller sets EmergencyNew back to true for the next group.
        /// </summary>
        private void SetStrbCallString(ref bool EmergencyFirst, ref bool EmergencyNew, bool EmergencyType, ref StringBuilder strbCallString, CallStep Step)
        {
            if (EmergencyFirst)
            {
                EmergencyFirst = false;
                strbCallString.AppendLine("");
                strbCallString.AppendLine("נהלים דחופים");
            }

            if (EmergencyNew)
            {
                EmergencyNew = false;
                if (EmergencyType)
                {
                    // Procedure groups are headed with the message subject, and contact groups
                    // with a fixed Hebrew line about calling a contact.
                    strbCallString.AppendLine("נוהל: " + Step.EmergencyMessage.Subject);
                }
                else
                {
                    strbCallString.AppendLine("חיוג לאיש קשר");
                }


            }
            string _EmergencyActionID, Status;
            _EmergencyActionID = Step.UsersAction.ID.ToString().Replace("\r\n", "");
            Status = "";
            // These action IDs get a four-line block: who was called, the number dialled, the call
            // status and the remark. Every other action gets the sent-to value and the remark.
            if (_EmergencyActionID == "5" || _EmergencyActionID == "7" || _EmergencyActionID == "8" || _EmergencyActionID == "4" || _EmergencyActionID == "9")
            {
                var _CallStatusName = Step.CallActionStatus != null ? Step.CallActionStatus.Name.ToString().Trim() : "";
                Status = "בוצע חיוג ל: " + Step.ActionSendName.ToString().Trim() + "\r\n";
                Status = Status + "מספר הטלפון שחוייג: " + Step.ActionSendTo.ToString().Trim() + "\r\n";
                Status = Status + "סטטוס שיחה: " + _CallStatusName + "\r\n";
                Status = Status + "תיעוד פעולה: " + Step.Remark.Trim();

            }
            else
            {
                Status = "נשלח ל: " + Step.ActionSendTo.ToString().Trim() + "\r\n";
                Status = Status + "תיעוד: " + Step.Remark.Trim();
            }

            // Each entry ends with the action name, its status block and a blank line.
            strbCallString.AppendLine("פעולה: " + Step.UsersAction.Name + "\r\n " + Status + "\r\n");
        }

        /// <summary>
        /// Returns "" for null. Every "&amp;amp;", in any letter case, is first turned back into
        /// "&amp;" and then &amp;, &lt; and &gt; are escaped. An already escaped "a &amp;amp; b"
        /// therefore stays "a &amp;amp; b" and is not doubled, while "A&lt;B" becomes "A&amp;lt;B".
        /// Quotes are left as they are.
        /// </summary>
        private static string EscapeXmlText(string value)
        {
            if (value == null)
            {
                return "";
            }
            string text = System.Text.RegularExpressions.Regex.Replace(value, @"&amp;", "&", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
        #endregion
        #endregion

        #region Recive standerD SMS XML
        /// <summary>
        /// Reads XML in the GenerateXmlStringToCall format and returns every non-blank Answer under
        /// a FormID, one per line, in document order. Null or whitespace input returns an empty
        /// string. Malformed XML makes XDocument.Load throw, and nothing here catches it.
        /// </summary>
        public string GetCallDescriptionToSMS(string xml)
        {
            StringBuilder strb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(xml))
            {
                // The text is loaded from UTF-8 bytes, which matches the utf-8 declaration that
                // GenerateXmlStringToCall writes.
                byte[] xmlBytes = System.Text.Encoding.UTF8.GetBytes(xml);
                MemoryStream memoryStream = new MemoryStream(xmlBytes);
                XDocument xdAsset = XDocument.Load(memoryStream, LoadOptions.PreserveWhitespace);

                int formCount = xdAsset.Descendants("FormID").Count();
                int iForm = 0;
                if (formCount > 0)
                {
                    iForm++;
                    if (iForm > 1)
                    {
                        strb.AppendLine();
                    }

                    // Answers that sit outside a FormID element are not included in the result.
                    foreach (XElement xdForm in xdAsset.Descendants("FormID"))
                    {
                        XElement[] xdAnswer = xdForm.Descendants("Answer").ToArray();
                        if (xdAnswer.Length > 0)
                        {
                            foreach (XElement xn in xdAnswer)
                            {
                                // Answer values come back with XML escapes resolved, so "&amp;" in
                                // the record appears as "&" in the SMS text.
                                if (!string.IsNullOrWhiteSpace(xn.Value))
                                {
                                    strb.AppendLine(xn.Value);
                                }
                            }
                        }
                    }
                }
            }
            return strb.ToString();
        }
        #endregion

    }
}
