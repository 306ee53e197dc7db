/*
 * Builds a call's step history as nested XML, renders that XML as display text, and loads lookup
 * lists for calls. GenerateXmlStringToCallIsNotClose reads one call with its steps and writes Q&A,
 * operator-action and emergency-procedure sections into a nested XML string. It passes that string
 * to three renderers, one of which is GetCallDescriptionToString, and stores all four results
 * through a stored procedure. Other methods read lookup tables either through Entity Framework
 * contexts that are disposed per call, or through the shared sqlProviders field, whose connection
 * string each method sets before use.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using CallBizDTO;
using HelperCommon;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.Data;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using System.Web.Services;

namespace DorvoFen
{
    public partial class CallsManager
    {
        /// <summary>
        /// Shared by the lookup methods and SetCallsIsdone. Each of them assigns
        /// RawConnectionString just before calling, so the field carries no state that a caller
        /// must set beforehand.
        /// </summary>
        private SqlProviders sqlProviders = new SqlProviders();
        /// <summary>
        /// Reassigned by SetCallsIsdone before each use, so parameters from an earlier call never
        /// leak into the next one.
        /// </summary>
        private ListDictionary parameters = new ListDictionary();

        /// <summary>
        /// Names the positions 0 through 7 of the fields of a customer detection record, from ID up
        /// to QuestionValue.
        /// </summary>
        enum GetCustomerDetectionFields
        {
            ID = 0,
            CustomerID = 1,
            DepartmentID = 2,
            FormID = 3,
            FormName = 4,
            QuestionID = 5,
            QuestionValueID = 6,
            QuestionValue = 7,
        }

        /// <summary>
        /// The detection answers stored by SetCustomerDetectionCall for this phone at this customer.
        /// </summary>
        public List<CustomerDetectionCall> GetEndClientDetectionDetails(int customerID, string phoneNumber)
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                // ToList runs the query inside the using block, so the results are materialized
                // before the context is disposed.
                return db.CustomerDetectionCalls.Where(p => p.CustomerID == customerID && p.Phone == phoneNumber).ToList();
            }
        }

        /// <summary>
        /// Question TypeIDs 21 to 28. For these types the XML generator takes the answer from the
        /// step's FreeAnswerDetails instead of the indexed answer text.
        /// </summary>
        List<int> FreeQuestions = new List<int>() { 21, 22, 23, 24, 25, 26, 27, 28 };

        #region Old

        /// <summary>
        /// Parses the XML built by GenerateXmlStringToCallIsNotClose into plain text with three
        /// sections: answered questions per form, operator actions with remarks, and emergency
        /// procedures. Each section is added only if at least one entry in it has a non-blank
        /// answer or remark. A null or blank input returns an empty string.
        /// </summary>
        public string GetCallDescriptionToString(string xml)
        {
            bool isHasQA = false;
            bool isHasEmergency = false;
            bool isHasUserActions = false;
            StringBuilder strBuilderQA = new StringBuilder();
            StringBuilder strBuilderEmergency = new StringBuilder();
            StringBuilder strBuilderUserActions = new StringBuilder();
            StringBuilder strBuilder = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(xml))
            {
                // The string is loaded through a UTF-8 byte stream. PreserveWhitespace keeps the
                // line breaks that the generator wrote after each opening tag, so text nodes read
                // with FirstNode include those breaks.
                byte[] byteArray = Encoding.UTF8.GetBytes(xml);
                MemoryStream stream = new MemoryStream(byteArray);

                XDocument xdoc = XDocument.Load(stream, LoadOptions.PreserveWhitespace);

                strBuilder.AppendLine("");

                int countFormId = xdoc.Descendants("FormID").Count();
                int x = 0;
                if (countFormId > 0)
                {
                    x++;
                    if (x > 1)
                    {
                        strBuilderQA.AppendLine("");
                    }
                    // A form's block, its name followed by its answered pairs, goes into
                    // strBuilderQA only if at least one of its questions has a non-blank Answer.
                    // This keeps forms with no answers out of the text.
                    foreach (var formElement in xdoc.Descendants("FormID"))
                    {
                        var allQuestins = formElement.Descendants("Question").ToArray();
                        bool isHasAnswer = false;
                        StringBuilder strBForAddAnswer = new StringBuilder();
                        if (allQuestins.Length > 0)
                        {
                            strBForAddAnswer.AppendLine(formElement.Element("FormName").Value);
                            for (int j = 0; j < allQuestins.Length; j++)
                            {
                                if (!string.IsNullOrWhiteSpace(allQuestins[j].Element("Answer").Value))
                                {
                                    isHasAnswer = true;
                                    // FirstNode is the question text that sits directly inside the
                                    // Question element, ahead of its Answer child.
                                    strBForAddAnswer.AppendLine("נציג: " + allQuestins[j].FirstNode + "\r\nפונה: " + allQuestins[j].Element("Answer").Value + "\n");
                                    isHasQA = true;
                                }
                            }
                        }
                        if (isHasAnswer)
                        {
                            strBuilderQA.AppendLine(strBForAddAnswer.ToString());
                        }
                    }
                }
                if (isHasQA)
                {
                    strBuilder.AppendLine(strBuilderQA.ToString());
                }

                // Each UserActionName element holds the action name as its first text node and has
                // a UserActionRemark child. Actions with blank remarks are skipped.
                var userActions = xdoc.Descendants("UserActionName").ToArray();
                if (userActions.Length > 0)
                {
                    strBuilderUserActions.AppendLine("\n\nפעולות מוקדן");
                    for (int i = 0; i < userActions.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(userActions[i].Element("UserActionRemark").Value))
                        {
                            strBuilderUserActions.AppendLine("פעולת מוקדן: " + userActions[i].FirstNode + "\nתיעוד: " + userActions[i].Element("UserActionRemark").Value + "\n");
                            isHasUserActions = true;
                        }
                    }
                }
                if (isHasUserActions)
                {
                    strBuilder.AppendLine(strBuilderUserActions.ToString());
                }

                int countEmergencyID = xdoc.Descendants("EmergncyID").Count();
                int j2 = 0;
                if (countEmergencyID > 0)
                {
                    j2++;
                    strBuilderEmergency.AppendLine("\n\nנהלים דחופים");
                    if (j2 > 1)
                    {
                        strBuilderEmergency.AppendLine("");
                    }
                    // Each EmergncyID element groups the steps of one procedure. Its EmergncyName
                    // first node is the procedure subject, and the EmUserActionID elements found
                    // under it are that procedure's steps.
                    foreach (var emergencyElement in xdoc.Descendants("EmergncyID"))
                    {
                        var allEmergency = emergencyElement.Descendants("EmUserActionID").ToArray();
                        bool isHasAnswer = false;
                        StringBuilder strBForAddAnswer = new StringBuilder();
                        if (allEmergency.Length > 0)
                        {
                            strBForAddAnswer.AppendLine("נוהל: " + emergencyElement.Element("EmergncyName").FirstNode);
                            for (int e = 0; e < allEmergency.Length; e++)
                            {
                                if (!string.IsNullOrWhiteSpace(allEmergency[e].Element("EmUserActionRemark").Value))
                                {
                                    isHasAnswer = true;
                                    // The line break is removed because whitespace was preserved.
                                    // For example, a text node of "5\r\n" becomes "5", so it can
                                    // match the listed IDs.
                                    string actionId = allEmergency[e].FirstNode.ToString().Replace("\r\n", "");
                                    string ActionRemark = "";
                                    // The action IDs 4, 5, 7, 8 and 9 select the longer layout,
                                    // which adds EmUserActionSendName, EmUserActionStatus and the
                                    // number. Every other ID gets the shorter layout with only the
                                    // send-to value and the remark.
                                    if (actionId == "5" || actionId == "7" || actionId == "8" || actionId == "4" || actionId == "9")
                                    {
                                        ActionRemark = "בוצע חיוג ל: " + allEmergency[e].Element("EmUserActionSendName").Value + "\n";
                                        ActionRemark = ActionRemark + "מספר הטלפון שחוייג: " + allEmergency[e].Element("EmUserActionSendTo").Value + "\n";
                                        ActionRemark = ActionRemark + "סטטוס שיחה: " + allEmergency[e].Element("EmUserActionStatus").Value + "\n";
                                        ActionRemark = ActionRemark + "תיעוד פעולה: " + allEmergency[e].Element("EmUserActionRemark").Value + "\n";
                                        strBForAddAnswer.AppendLine("פעולה: " + allEmergency[e].Element("EmUserActionName").Value + "\n" + ActionRemark + "\n");
                                    }
                                    else
                                    {
                                        ActionRemark = "נשלח ל: " + allEmergency[e].Element("EmUserActionSendTo").Value + "\n";
                                        ActionRemark = ActionRemark + "תיעוד: " + allEmergency[e].Element("EmUserActionRemark").Value + "\n";
                                        strBForAddAnswer.AppendLine("פעולה: " + allEmergency[e].Element("EmUserActionName").Value + "\nתיעוד: " + ActionRemark + "\n");
                                    }

                                    isHasEmergency = true;
                                }
                            }
                        }
                        if (isHasAnswer)
                        {
                            strBuilderEmergency.AppendLine(strBForAddAnswer.ToString());
                        }
                    }
                }
                if (isHasEmergency)
                {
                    strBuilder.AppendLine(strBuilderEmergency.ToString());
                }
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Finds the text between the markers "[n]" and "[/n]" in strTemplate, returns it, and
        /// removes the whole marked block from strHTML, which is passed by ref. If either marker is
        /// missing, it returns "" and leaves strHTML unchanged.
        /// </summary>
        string GetTemplate(string strTemplate, int numTemplate, ref string strHTML)
        {
            int numPos1 = 0;
            int numPpos2 = 0;
            numPos1 = strTemplate.IndexOf("[" + numTemplate.ToString() + "]", 0);
            numPpos2 = strTemplate.IndexOf("[/" + numTemplate.ToString() + "]", 0);
            if ((numPos1 > -1) && (numPpos2 > -1))
            {
                // Skips past the opening marker, whose length depends on the number of digits: 3
                // for one digit, 4 for two, 5 for three. For example, in "a[7]xyz[/7]b" numPos1
                // goes from 1 to 4, numPpos2 is 7, and the block is "xyz".
                if (numTemplate < 10)
                    numPos1 = numPos1 + 3;
                else if (numTemplate < 100)
                    numPos1 = numPos1 + 4;
                else // < 1000
                    numPos1 = numPos1 + 5;
                string block = strTemplate.Substring(numPos1, numPpos2 - numPos1);
                // Replace removes every copy of the marked block from strHTML, not only the first
                // one.
                strHTML = strHTML.Replace("[" + numTemplate.ToString() + "]" + block + "[/" + numTemplate.ToString() + "]", "");
                return block;
            }
            return "";
        }

        #endregion

        /// <summary>
        /// Builds the call's XML, renders it in three forms, and saves all four strings through
        /// sp_seet_calls_isnotclose. The Include paths load the form, question text, answer text,
        /// user action, emergency message and status for each step in one query.
        /// </summary>
        public void GenerateXmlStringToCallIsNotClose(int CallID)
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                // SingleOrDefault returns null when no call has this ID, and the first dereference
                // of query below then throws.
                var query = (from p in db.Calls.Include("Department.Customer")
                                                    .Include("CallSteps.Question.CallScript.Form")
                                                    .Include("CallSteps.Question.idxQuestion")
                                                    .Include("CallSteps.QuestionAnswer.idxAnswer")
                                                    .Include("CallSteps.UsersAction")
                                                    .Include("CallSteps.EmergencyMessage")
                                                    .Include("CallSteps.CallActionStatus")
                             where p.ID == CallID
                             select p).SingleOrDefault();

                StringBuilder sb = new StringBuilder();
                // CallID, CallDate, TotalTime, CustomerID and DepartmentID are opened here and
                // stay open. Their text values come first and the later sections nest inside them.
                // They are closed in reverse order near the end.
                sb.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>" + "\n");
                sb.AppendLine(@"<CallID>" + query.ID);
                sb.AppendLine(@"<IsBilling>" + query.IsNoBilling + @"</IsBilling>");
                sb.AppendLine(@"<CallDate>" + query.StartDate.ToString("dd/MM/yyyy HH:mm"));
                sb.AppendLine(@"<TotalTime>" + query.TotalTime);
                sb.AppendLine(@"<CustomerID>" + query.Department.CustomerID);
                sb.AppendLine(@"<DepartmentID>" + query.DepartmentID);

                int currentFormId = 0;
                int i = 0;
                int countQA = 0;

                // A Q&A step is one with a question and no emergency message, taken in StepNumber
                // order. The counter i carries on through the user-action and emergency sections,
                // so Step numbers run on across all three.
                var allQA = query.CallSteps
                                .Where(p =>
                                     p.Question != null
                                     && p.EmergencyMessage == null
                                      ).OrderBy(p => p.StepNumber)
                                .ToArray();
                sb.AppendLine(@"<QuestionAnswer>");
                foreach (var Step in allQA)
                {
                    i++;
                    countQA++;
                    int FormId = Step.Question.CallScript.FormID;
                    // A new FormID element opens only when the form changes from the previous
                    // step. currentFormId starts at 0, so the first step always opens one as long
                    // as no FormID is 0. For example, forms 3,3,5 give FormID 3 with two steps and
                    // then FormID 5 with one.
                    if (FormId != currentFormId)
                    {
                        currentFormId = FormId;

                        sb.AppendLine(@"<FormID>" + currentFormId);
                        sb.AppendLine(@"<FormName>" + EscapeXmlText(Step.Question.CallScript.Form.Name) + @"</FormName>");
                    }

                    sb.AppendLine(@"<Step>" + i);
                    sb.AppendLine(@"<StepTime>" + Step.StepNumber);
                    // SingleOrDefault returns the TypeID itself when it is in FreeQuestions and 0
                    // otherwise. For example, type 23 gives 23 and takes FreeAnswerDetails, while
                    // type 5 gives 0 and takes the indexed answer text.
                    int TypeID = FreeQuestions.SingleOrDefault(c => c == Step.QuestionAnswer.Question.TypeID);
                    sb.AppendLine("<Question>" + EscapeXmlText(Step.Question.idxQuestion.txtValue));
                    if (TypeID != 0)
                    {
                        sb.AppendLine("<Answer>" + EscapeXmlText(Step.FreeAnswerDetails) + @"</Answer>");
                    }
                    else
                    {
                        sb.AppendLine("<Answer>" + EscapeXmlText(Step.QuestionAnswer.idxAnswer.txtValue) + @"</Answer>");
                    }

                    sb.AppendLine(@"</Question>");
                    sb.AppendLine(@"</StepTime>");
                    sb.AppendLine(@"</Step>");

                    // After the increment, countQA is the index of the next step. If that step
                    // belongs to another form, the current FormID is closed here. The last open
                    // FormID is closed after the loop.
                    if (allQA.Length > countQA)
                    {
                        if (allQA[countQA].Question.CallScript.FormID != currentFormId)
                        {
                            sb.AppendLine(@"</FormID>");
                        }
                    }
                }
                if (allQA.Length > 0)
                {
                    sb.AppendLine(@"</FormID>");
                }
                sb.AppendLine(@"</QuestionAnswer>");

                // Operator actions outside emergency procedures, in StepNumber order. Each one
                // nests UserActionName, with its remark, inside UserActionID.
                var allUserAction = query.CallSteps.Where(p => p.UsersAction != null && p.EmergencyMessage == null).OrderBy(p => p.StepNumber).ToArray();
                sb.AppendLine(@"<UserActions>");
                foreach (var Step in allUserAction)
                {
                    i++;
                    sb.AppendLine(@"<Step>" + i);
                    sb.AppendLine(@"<StepTime>" + Step.StepNumber);
                    sb.AppendLine(@"<UserActionID>" + Step.UsersAction.ID);
                    sb.AppendLine(@"<UserActionName>" + EscapeXmlText(Step.UsersAction.Name));
                    sb.AppendLine(@"<UserActionRemark>" + EscapeXmlText(Step.Remark) + @"</UserActionRemark>");
                    sb.AppendLine(@"</UserActionName>");
                    sb.AppendLine(@"</UserActionID>");
                    sb.AppendLine(@"</StepTime>");
                    sb.AppendLine(@"</Step>");
                }
                sb.AppendLine(@"</UserActions>");

                sb.AppendLine(@"<EmergencyMessages>");
                // Ordered by EmergencyID and then StepNumber, so each procedure's steps are next to
                // each other. Grouping by EmergencyID below relies on that order.
                var allEmergencyMessage = query.CallSteps.Where(p => p.EmergencyMessage != null && p.Question == null).OrderBy(p => p.EmergencyID).ThenBy(p => p.StepNumber).ToArray();
                int currentEmergencyId = 0;
                int countEM = 0;
                foreach (var Step in allEmergencyMessage)
                {
                    i++;
                    countEM++;
                    int emergencyId = Step.EmergencyID.Value;

                    // Same open-on-change pattern as FormID. currentEmergencyId starts at 0 and
                    // tracks the current EmergencyID.
                    if (emergencyId != currentEmergencyId)
                    {
                        currentEmergencyId = emergencyId;
                        sb.AppendLine(@"<EmergncyID>" + currentEmergencyId);
                        sb.AppendLine(@"<EmergncyName>" + EscapeXmlText(Step.EmergencyMessage.Subject));
                    }

                    sb.AppendLine(@"<Step>" + i);
                    sb.AppendLine(@"<StepTime>" + Step.StepNumber);
                    sb.AppendLine(@"<EmUserActionID>" + Step.UsersAction.ID);
                    sb.AppendLine(@"<EmUserActionName>" + EscapeXmlText(Step.UsersAction.Name) + @"</EmUserActionName>");

                    //GetSmsSentTo
                    var stepMessage = (from p in db.MessagesQueues
                                  where p.CallStepID == Step.ID
                                  select p).SingleOrDefault();
                    if (stepMessage != null)
                    {
                        sb.AppendLine(@"<EmUserActionRemark>" + EscapeXmlText(stepMessage.MsgValue) + @"</EmUserActionRemark>");
                    }
                    else
                    {
                        sb.AppendLine(@"<EmUserActionRemark>" + EscapeXmlText(Step.Remark) + @"</EmUserActionRemark>");
                    }
                    // The status is left empty when the step has no CallActionStatus.
                    sb.AppendLine(@"<EmUserActionStatus>" + EscapeXmlText(Step.CallActionStatus != null ? Step.CallActionStatus.Name : "") + @"</EmUserActionStatus>");
                    sb.AppendLine(@"<EmUserActionSendTo>" + EscapeXmlText(Step.ActionSendTo) + @"</EmUserActionSendTo>");
                    sb.AppendLine(@"<EmUserActionSendName>" + EscapeXmlText(Step.ActionSendName) + @"</EmUserActionSendName>");

                    sb.AppendLine(@"</EmUserActionID>");
                    sb.AppendLine(@"</StepTime>");
                    sb.AppendLine(@"</Step>");

                    // Peeks at the next emergency step, using the same index arithmetic as the Q&A
                    // loop. The group's closing tags are written when that step's
                    // EmergencyMessage.ID differs from currentEmergencyId.
                    if (allEmergencyMessage.Length > countEM)
                    {
                        if (allEmergencyMessage[countEM].EmergencyMessage.ID != currentEmergencyId)
                        {
                            sb.AppendLine("</EmergncyName>");
                            sb.AppendLine("</EmergncyID>");
                        }
                    }
                }
                if (allEmergencyMessage.Length > 0)
                {
                    sb.AppendLine("</EmergncyName>");
                    sb.AppendLine("</EmergncyID>");
                }
                sb.AppendLine(@"</EmergencyMessages>");
                sb.AppendLine(@"</DepartmentID>");
                sb.AppendLine(@"</CustomerID>");
                sb.AppendLine(@"</TotalTime>");
                sb.AppendLine(@"</CallDate>");
                sb.AppendLine(@"</CallID>");

                string strSms = string.Empty;
                string strHtml = string.Empty;
                string strCall = string.Empty;

                //หาค่า sms text
                try
                {
                    // Each rendering is tried on its own. If one throws, its column gets "Error"
                    // and the others are still produced and saved.
                    strSms = GetCallDescriptionToSMS(sb.ToString());
                }
                catch
                {
                    strSms = "Error";
                }

                //หาค่า Html
                try
                {
                    strHtml = GetCallDescriptionToHtml(sb.ToString());
                }
                catch
                {
                    strHtml = "Error";
                }

                //หาค่า string
                try
                {
                    strCall = GetCallDescriptionToString(sb.ToString());
                }
                catch
                {
                    strCall = "Error";
                }

                // A local provider and parameter list, separate from the shared fields, are used
                // so this save leaves them untouched.
                SqlProviders sqlProviders = new SqlProviders();
                sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
                ListDictionary parameters = new ListDictionary();
                parameters.Add("@CallID", query.ID);
                parameters.Add("@CustomerID", query.Department.CustomerID);
                parameters.Add("@DepartmentID", query.DepartmentID);
                parameters.Add("@XmlString", sb.ToString());
                parameters.Add("@SmsString", strSms);
                parameters.Add("@HtmlString", strHtml);
                parameters.Add("@CallString", strCall);
                sqlProviders.LoadFromSql("sp_seet_calls_isnotclose", parameters);
            }
        }
        public List<CallDescription> getcalldesc()
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                return db.CallDescriptions.ToList();
            }
        }

        /// <summary>
        /// Applies the change state that cd carries to a new context, then saves. The context is
        /// disposed when the method returns.
        /// </summary>
        public void savecalldesc(CallDescription cd)
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                db.CallDescriptions.ApplyChanges(cd);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Reads ID and Name from each row returned by sp_get_callActionCtatuses and marks every
        /// result active. An empty result gives an empty array.
        /// </summary>
        public CallActionStatus[] GetCallActionStatus()
        {
            List<CallActionStatus> allCallActionStatus = new List<CallActionStatus>();
            CallActionStatus callActionStatus = new CallActionStatus();

            sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_get_callActionCtatuses", null);

            foreach (DataRow row in dt.Rows)
            {
                callActionStatus = new CallActionStatus();

                callActionStatus.ID = CallBizDTO.BLL.IO.Input.Num(row["ID"]);
                callActionStatus.Name = CallBizDTO.BLL.IO.Input.Str(row["Name"]);
                callActionStatus.IsActive = true;

                allCallActionStatus.Add(callActionStatus);
            }

            return allCallActionStatus.ToArray();
        }
        /// <summary>
        /// Same mapping as GetCallActionStatus, using sp_get_reasonsNoDistribution.
        /// </summary>
        public ReasonsNoDistribution[] GetReasonsNoDistribution()
        {
            List<ReasonsNoDistribution> allReasonsNoDistribution = new List<ReasonsNoDistribution>();
            ReasonsNoDistribution reasonsNoDistribution = new ReasonsNoDistribution();

            sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_get_reasonsNoDistribution", null);

            foreach (DataRow row in dt.Rows)
            {
                reasonsNoDistribution = new ReasonsNoDistribution();

                reasonsNoDistribution.ID = CallBizDTO.BLL.IO.Input.Num(row["ID"]);
                reasonsNoDistribution.Name = CallBizDTO.BLL.IO.Input.Str(row["Name"]);
                reasonsNoDistribution.IsActive = true;

                allReasonsNoDistribution.Add(reasonsNoDistribution);
            }

            return allReasonsNoDistribution.ToArray();
        }

        /// <summary>
        /// Same mapping as GetCallActionStatus, using sp_get_reasonsNoBilling. Here the flag is set
        /// through isActive.
        /// </summary>
        public ReasonsNoBilling[] GetReasonsNoBilling()
        {
            List<ReasonsNoBilling> allReasonsNoBilling = new List<ReasonsNoBilling>();
            ReasonsNoBilling reasonsNoBilling = new ReasonsNoBilling();

            sqlProviders.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_get_reasonsNoBilling", null);

            foreach (DataRow row in dt.Rows)
            {
                reasonsNoBilling = new ReasonsNoBilling();

                reasonsNoBilling.ID = CallBizDTO.BLL.IO.Input.Num(row["ID"]);
                reasonsNoBilling.Name = CallBizDTO.BLL.IO.Input.Str(row["Name"]);
                reasonsNoBilling.isActive = true;

                allReasonsNoBilling.Add(reasonsNoBilling);
            }

            return allReasonsNoBilling.ToArray();
        }

        public bool GenerateXmlStringToCallTest(int CallID)
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                var query = (from p in db.Calls.Include("Department.Customer")
                                                   .Include("CallSteps.Question.CallScript.Form")
                                                   .Include("CallSteps.Question.idxQuestion")
                                                   .Include("CallSteps.QuestionAnswer.idxAnswer")
                                                   .Include("CallSteps.UsersAction")
                                                   .Include("CallSteps.EmergencyMessage")
                                                   .Include("CallSteps.CallActionStatus")
                             where p.ID == CallID
                             select p).SingleOrDefault();
            }
            // The method's return value is the result of GenerateXmlStringToCall for the same ID.
            return GenerateXmlStringToCall(CallID);
        }

        /// <summary>
        /// Collects phone-like numbers from a free-text answer. Spaces, hyphens and underscores are
        /// removed, so "050-123 4567" becomes one run of digits. Each run of 7 to 10 digits is
        /// appended with a "^" prefix. If any run qualifies, the original answer, the runs and
        /// "@^@" are appended to strArr.
        /// </summary>
        private void SearchClientNumber(ref string strArr, string answFree)
        {
            double numTest;
            string strTemp = answFree.Trim().Replace(" ", "");
            strTemp = strTemp.Replace("-", "");
            strTemp = strTemp.Replace("_", "");

            string tempNumber = "";
            string tempArray = "";

            for (int i = 0; i < strTemp.Length; i++)
            {
                if (Char.IsDigit(strTemp, i) == true)
                {
                    tempNumber = tempNumber + strTemp.Substring(i, 1);
                }
                else
                {
                    // A non-digit ends the current run, which is kept only if it parses as an
                    // integer and has 7 to 10 digits. A run of 11 or more digits is dropped
                    // entirely, not cut down.
                    if ((double.TryParse(tempNumber, System.Globalization.NumberStyles.Integer, (new CultureInfo("he-IL")).NumberFormat, out numTest) == true)
                            && (tempNumber.Trim().Length >= 7) && (tempNumber.Trim().Length <= 10)
                        )
                    {
                        tempArray = tempArray + "^" + tempNumber;
                    }
                    tempNumber = "";
                }
            }
            // The last run is checked after the loop because no non-digit follows it. For example,
            // "call 050-1234567 or 12" appends "call 050-1234567 or 12^0501234567@^@", and "12" is
            // too short to be kept.
            if ((tempNumber.Trim() != "") && (double.TryParse(tempNumber, System.Globalization.NumberStyles.Integer, (new CultureInfo("he-IL")).NumberFormat, out numTest) == true)
                && (tempNumber.Trim().Length >= 7) && (tempNumber.Trim().Length <= 10)
                )
            {
                tempArray = tempArray + "^" + tempNumber;
            }

            // tempArray holds at least "^" plus the digits when any number was found, so a length
            // greater than 1 means there was a match.
            if (tempArray.Trim().Length > 1)
            {
                strArr = strArr + answFree + tempArray + "@^@";
            }
        }

        /// <summary>
        /// Sends the call ID and the done flag to sp_set_calls_isdone on a fresh parameter list.
        /// </summary>
        public void SetCallsIsdone(int CallID, bool IsDone)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            parameters = new ListDictionary();
            parameters.Add("@CallID", CallID);
            parameters.Add("IsDone", IsDone);
            sqlProviders.LoadFromSql("sp_set_calls_isdone", parameters);
        }

        /// <summary>
        /// The host and addresses are fixed in the code, and the credentials come from AppSettings.
        /// Sending happens only when none of these values is an empty string.
        /// </summary>
        private void SendEmailLocal(string body)
        {
            string mailHost = "mail.example";
            string mailUser = ConfigurationManager.AppSettings["MailUser"];
            string mailPass = ConfigurationManager.AppSettings["MailPassword"];
            string mailFrom = "support@company.example";
            string mailTo = "user1@company.example,user2@company.example,user3@company.example,user4@company.example";

            if ((mailHost != "") && (mailUser != "") && (mailPass != "") && (mailTo != "") && (mailFrom != ""))
            {
                SmtpClient client = new SmtpClient();
                client.Host = mailHost;
                client.Credentials = new System.Net.NetworkCredential(mailUser, mailPass);
                MailMessage message = new MailMessage();
                // The comma-separated recipient string is split, and each address is added as a
                // separate To recipient.
                string[] strTemp2 = mailTo.Split(',');
                foreach (string temp in strTemp2)
                {
                    message.To.Add(temp);
                }

                message.Subject = "טסט חדשות.דנה ת אם זה בסדר-תן אישור לעביר לפרוד";
                message.From = new MailAddress(mailFrom);
                message.Body = body;
                message.BodyEncoding = System.Text.Encoding.UTF8;
                message.SubjectEncoding = System.Text.Encoding.UTF8;
                message.IsBodyHtml = true;
                // Send failures, including failed recipients, are caught here, so no exception
                // reaches the caller.
                try
                {
                    client.Send(message);
                }
                catch (SmtpFailedRecipientsException ex)
                {
                    try
                    {
                        string ss = ex.Message + ";" + ex.InnerException.ToString();
                    }
                    catch { }
                }
                catch (Exception ex)
                {
                    try
                    {
                        string ss = ex.Message + ";" + ex.InnerException.ToString();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Writes one log message through sp_set_logs, using its own provider and parameter list so
        /// the shared fields are left alone.
        /// </summary>
        private void SetLog(string strLog)
        {
            SqlProviders sqlProviders = new SqlProviders();
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            ListDictionary par = new ListDictionary();
            par.Add("@mess_desc", strLog);
            sqlProviders.LoadFromSql("sp_set_logs", par);
        }

        /// <summary>
        /// ToList loads every release reason before the context is disposed.
        /// </summary>
        public List<ReleaseReason> GetReleaseReasons()
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                return db.ReleaseReasons.ToList();
            }
        }

        /// <summary>
        /// ToList loads every reason type before the context is disposed.
        /// </summary>
        public List<RSReasonType> GetRSReasonTypes()
        {
            using (CallBizEntities db = new CallBizEntities())
            {
                return db.RSReasonTypes.ToList();
            }
        }
    }
}
