/*
 * Builds an outbound URL for a call from a per-customer, per-form template returned by
 * SP_GetAPIDistribution. GetAPIUrl loads the call and takes the form, customer and operator from
 * its first step that has a form, and then fills the template in two passes. First, each question
 * marker {text} has the question's answer put into the next empty {} slot after it, and is then
 * replaced by the text itself. Second, the named placeholders listed in URLParameters.xml are
 * replaced with call, form, operator and customer data. When any part is missing, the result is an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Collections.Specialized;
using HelperCommon;
using System.Data;
using CallBizDTO;
using System.Data.SqlClient;
using System.Xml.Linq;
using EM.Common;

namespace DorvoFen.Managers
{
    public class APIUrlManager
    {
        /// <summary>
        /// Matched against the numeric keys read from URLParameters.xml; with Undefine at -1 the
        /// rest count up from 0, so CallNumber is 0 and PhoneNumber is 8.
        /// </summary>
        private enum GetURLParametersEnum
        {
            Undefine = -1,
            CallNumber,
            CallStartTime,
            CallStartDate,
            SubscriberNum,
            FormName,
            FormNumber,
            OperatorName,
            CallTotalTime,
            PhoneNumber
        }

        /// <summary>
        /// Question type IDs whose answers are taken from the step's FreeAnswerDetails text instead
        /// of a chosen answer.
        /// </summary>
        List<int> FreeQuestions = new List<int>() { 21, 22, 23, 24, 25, 26, 27, 28 };

        /// <summary>
        /// A question marker is FDelimiter, then the question text, then LDelimiter; an answer slot
        /// is the pair with nothing between them.
        /// </summary>
        private const string FDelimiter = "{";
        private const string LDelimiter = "}";

        // id 23 in DB
        private const int cPhoneType = 23;

        private SqlProviders _sqlProviders;

        /// <summary>
        /// A missing SqlCallbiz connection string is swallowed, which leaves RawConnectionString
        /// unset.
        /// </summary>
        public APIUrlManager()
        {
            _sqlProviders = new SqlProviders();
            try
            {
                _sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            }
            catch { }
        }

        /// <summary>
        /// Returns the filled URL, or an empty string when no step carries a form, the customer
        /// cannot be read, the form has no active script, or no template row exists.
        /// </summary>
        public string GetAPIUrl(int callId)
        {
            Call call = GetCallByID(callId);
            string url = string.Empty;
            int formID = 0;
            int customerId = 0;
            string formName = string.Empty;
            string operatorName = string.Empty;
            DateTime StartDate = call.StartDate;
            CallScript cs = null;

            // Only the first step with a FormID is used: both the try and the catch break, so a
            // missing Department leaves customerId at 0 and ends the search.
            if (call.CallSteps.Count > 0)
            {
                foreach (var step in call.CallSteps)
                {
                    if (step.FormID != null)
                    {
                        formID = step.FormID.Value;
                        if (step.Form != null)
                        {
                            formName = step.Form.Name;
                        }
                        if (step.CallScript != null)
                        {
                            cs = step.CallScript;
                        }
                        try
                        {
                            customerId = call.Department.CustomerID;
                            break;
                        }
                        catch { break; }
                    }
                }
            }

            // The form's active script replaces any script taken from the step, so cs becomes null
            // if the form has no active script.
            if (formID > 0)
            {
                CallScriptManager csManager = new CallScriptManager();
                cs = csManager.GetCallScriptByFormID(formID);
            }
            if (call.UserID > 0)
            {
                UserManager userManager = new UserManager();
                User user = userManager.GetUserByUserID(call.UserID);
                operatorName = user.FirstName + " " + user.LastName;
            }

            if (formID > 0 && customerId > 0 && cs != null)
            {
                // Get URL with parameters
                string urlParameters = GetURLForAPI(customerId, formID);
                // The customer is loaded only for the SubscriberNum placeholder.
                Customer customer = null;
                using (CallBizEntities callBizDB = new CallBizEntities())
                {
                    customer = callBizDB.Customers.SingleOrDefault(i => i.ID == customerId);
                }
                if (urlParameters != null)
                {
                    string finalUrl = urlParameters;
                    // Each question runs in its own try, so an exception on one skips the rest of
                    // that question's work and moves on to the next.
                    foreach (Question question in cs.Questions)
                    {
                        try
                        {
                            string txtQuestion = question.idxQuestion.txtValue;
                            string findVariable = FDelimiter + txtQuestion + LDelimiter;
                            bool isFreeType = IsFreeType(question);
                            string valueAnswer = string.Empty;

                            CallStep callStep = null;
                            try
                            {
                                // SingleOrDefault throws when several non-emergency steps match
                                // the same question text; the catch leaves callStep null, so no
                                // answer is filled in, although the marker is still replaced
                                // below.
                                callStep = call.CallSteps.SingleOrDefault(p => p.EmergencyID == null && p.FormID != null && p.Question != null && p.Question.idxQuestion.txtValue == txtQuestion);
                            }
                            catch (Exception)
                            {
                            }
                            if (callStep != null)
                            {
                                if (isFreeType)
                                {
                                    valueAnswer = callStep.FreeAnswerDetails;
                                }
                                else
                                {

                                    try
                                    {
                                        if (callStep.Question.QuestionAnswers != null && callStep.Question.QuestionAnswers.Count > 0)
                                        {
                                            foreach (var answer in callStep.Question.QuestionAnswers)
                                            {
                                                // Picks the answer equal to the step's chosen one;
                                                // when the step has no chosen answer, the first
                                                // answer with an idxAnswer is used.
                                                if (answer == callStep.QuestionAnswer || callStep.QuestionAnswer == null)
                                                {
                                                    if (answer.idxAnswer != null)
                                                    {
                                                        valueAnswer = answer.idxAnswer.txtValue;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                }
                                if (!string.IsNullOrEmpty(valueAnswer))
                                {
                                    // If the marker is missing, IndexOf returns -1 and the search
                                    // start throws; the outer catch then skips this question and
                                    // leaves the template unchanged. With no empty slot after the
                                    // marker, the answer is left out.
                                    int indexQuestion = finalUrl.IndexOf(findVariable);
                                    // For example, with the template "q={Age}&a={}", the text Age
                                    // and the answer 42, the slot after {Age} becomes 42 and the
                                    // marker replacement below gives "q=Age&a=42".
                                    int indexAnswer = finalUrl.IndexOf(FDelimiter + LDelimiter, indexQuestion);
                                    StringBuilder sb = new StringBuilder(finalUrl);
                                    // Newlines are trimmed from the ends, and the answer is
                                    // escaped as URL data.
                                    if (indexAnswer > -1)
                                    {
                                        // Limiting Replace to the two characters at indexAnswer
                                        // changes only this slot and leaves later {} slots for
                                        // later questions.
                                        sb.Replace(FDelimiter + LDelimiter, Uri.EscapeDataString(valueAnswer.Trim(new char[] { '\r', '\n' })), indexAnswer, 2);
                                    }
                                    finalUrl = sb.ToString();
                                }
                            }

                            // Every occurrence of the marker becomes the plain question text,
                            // whether or not an answer was found.
                            finalUrl = finalUrl.Replace(findVariable, txtQuestion);
                        }
                        catch
                        {
                        }
                    }

                    // Get parameters from xml file
                    List<KeyValuePair<int, string>> ParametersValues = GetURLParameters();

                    // Each configured placeholder {name} is replaced everywhere with its value; an
                    // item whose enum value matches no case changes nothing.
                    foreach (KeyValuePair<int, string> item in ParametersValues)
                    {
                        GetURLParametersEnum GPEnum = EnumHelperT<GetURLParametersEnum>.GetEnum(item.Key);
                        string input = FDelimiter + item.Value + LDelimiter;

                        switch (GPEnum)
                        {
                            case GetURLParametersEnum.CallNumber:
                                finalUrl = finalUrl.Replace(input, callId.ToString());
                                break;

                            case GetURLParametersEnum.FormName:
                                finalUrl = finalUrl.Replace(input, Uri.EscapeDataString(formName ?? ""));
                                break;

                            // Numbers, times and dates go in unescaped; ToShortTimeString and
                            // ToShortDateString follow the current culture's formats.
                            case GetURLParametersEnum.CallStartTime:
                                finalUrl = finalUrl.Replace(input, StartDate.ToShortTimeString());
                                break;

                            case GetURLParametersEnum.CallStartDate:
                                finalUrl = finalUrl.Replace(input, StartDate.ToShortDateString());
                                break;

                            case GetURLParametersEnum.FormNumber:
                                finalUrl = finalUrl.Replace(input, formID.ToString());
                                break;

                            case GetURLParametersEnum.OperatorName:
                                finalUrl = finalUrl.Replace(input, Uri.EscapeDataString(operatorName));
                                break;

                            case GetURLParametersEnum.CallTotalTime:
                                finalUrl = finalUrl.Replace(input, call.TotalTime.ToString());
                                break;

                            case GetURLParametersEnum.SubscriberNum:
                                finalUrl = finalUrl.Replace(input, Uri.EscapeDataString(customer.SubscriberNum ?? ""));
                                break;

                            case GetURLParametersEnum.PhoneNumber:
                                // The PhoneNumber placeholder takes the call's Remark text.
                                finalUrl = finalUrl.Replace(input, Uri.EscapeDataString(call.Remark ?? ""));
                                break;
                        }
                    }

                    // An empty template stays empty through every replacement, so url keeps its
                    // empty default.
                    if (!string.IsNullOrEmpty(finalUrl))
                    {
                        url = finalUrl;
                    }
                }
            }

            return url;
        }

        /// <summary>
        /// Joins BasicURL and URLParameters from the first row of the first table; returns an empty
        /// string, not null, when the procedure gives no row.
        /// </summary>
        public string GetURLForAPI(int customerID, int formID)
        {
            string result = string.Empty;

            ListDictionary listDic = new ListDictionary();
            listDic.Add("@FormID", formID);
            listDic.Add("@CustomerID", customerID);

            DataSet ds = _sqlProviders.LoadFromSqlDataSet("SP_GetAPIDistribution", listDic);

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                result = ds.Tables[0].Rows[0]["BasicURL"].ToString() + ds.Tables[0].Rows[0]["URLParameters"].ToString();
            }

            return result;
        }

        /// <summary>
        /// Delegates to CallsManager.GetCallsByID2.
        /// </summary>
        public Call GetCallByID(int callId)
        {
            CallsManager callsManager = new CallsManager();
            return callsManager.GetCallsByID2(callId);
        }

        /// <summary>
        /// A question without a QuestionType makes the comparison throw, and the catch turns that
        /// into false.
        /// </summary>
        private bool IsPhoneType(Question question)
        {
            bool result = false;

            try
            {
                result = (question.QuestionType.ID == cPhoneType);
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// True when the type ID is listed in FreeQuestions; any exception gives false, as in
        /// IsPhoneType.
        /// </summary>
        private bool IsFreeType(Question question)
        {
            bool result = false;

            try
            {
                result = FreeQuestions.Count(p => p == question.QuestionType.ID) > 0;
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the first free-text answer, from a non-emergency form step for this question
        /// text, shaped like 050-1234567: 11 characters, starting with 05, with a hyphen at index
        /// 3. Returns empty if none matches.
        /// </summary>
        private string GetValidPhoneNumber(string txtQuestion, CallStep[] callSteps)
        {
            string phoneNumber = string.Empty;

            foreach (CallStep step in callSteps)
            {
                if (step.EmergencyID == null)
                {
                    if (step.FormID != null && step.Question != null && step.Question.idxQuestion.txtValue == txtQuestion)
                    {
                        string curAnswer = step.FreeAnswerDetails;
                        if (!string.IsNullOrEmpty(curAnswer) && curAnswer.Length == 11 && curAnswer.Substring(0, 2) == "05" && curAnswer.Substring(3, 1) == "-")
                        {
                            phoneNumber = curAnswer;
                            break;
                        }
                    }
                }
            }

            return phoneNumber;
        }

        /// <summary>
        /// Each Item element's first attribute, whatever its name, is parsed as the integer key,
        /// and the element's text is the placeholder name.
        /// </summary>
        private List<KeyValuePair<int, string>> GetURLParameters()
        {

            List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>>();

            string FilePath = string.Empty;
            // Trailing slashes, backslashes and spaces are trimmed before the file name is
            // appended, so C:\xml\ becomes C:\xml/URLParameters.xml.
            try
            {
                // A missing setting leaves the path empty, and the list then comes back empty.
                FilePath = System.Configuration.ConfigurationManager.AppSettings["XmlFilesPath"].ToString().TrimEnd(new char[] { '\\', '/', ' ' }) + "/URLParameters.xml";
            }
            catch
            {
            }

            if (!string.IsNullOrEmpty(FilePath))
            {
                // Load errors and int.Parse failures on a non-numeric key are not caught here and
                // propagate to GetAPIUrl's caller.
                XDocument doc = XDocument.Load(FilePath);

                foreach (XElement el in doc.Descendants("Item"))
                {
                    result.Add(new KeyValuePair<int, string>(int.Parse(el.FirstAttribute.Value), el.Value));
                }
            }
            return result;

        }

        /// <summary>
        /// Sends the message to sp_set_logs through its own provider, built from the SqlCallbiz
        /// connection string.
        /// </summary>
        private void SetLog(string strLog)
        {
            SqlProviders sp = new SqlProviders();
            sp.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            ListDictionary listDic = new ListDictionary();
            listDic.Add("@mess_desc", strLog);
            sp.LoadFromSql("sp_set_logs", listDic);
        }

        /// <summary>
        /// True when SP_GetAPIDistribution returns at least one row for the form and customer, the
        /// same lookup GetURLForAPI uses to build the template.
        /// </summary>
        public bool IsExistsApiDistribution(int formID, int customerID)
        {
            bool result = false;

            ListDictionary listDic = new ListDictionary();
            listDic.Add("@FormID", formID);
            listDic.Add("@CustomerID", customerID);
            DataSet ds = _sqlProviders.LoadFromSqlDataSet("SP_GetAPIDistribution", listDic);

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                result = true;
            }

            return result;
        }

    }
}
