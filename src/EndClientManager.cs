/*
 * Builds the end-client SMS text for a call and finds the caller's phone number, using stored
 * per-customer SMS profiles, the call's script questions and a shared XML list of call-level
 * placeholders. GetEndClientSmsViewMessageByID is the main path. It finds the call's form and
 * customer, loads the profile row and fills each "<$name$>" placeholder with the call's answers
 * and common values. GarbageFree then strips any placeholders that remain and writes the cleaned
 * template back to the database. Every database call goes through the one SqlProviders instance
 * that the constructor configures.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using CallBizDTO;
using HelperCommon;
using EM.Common;
using System.Collections.Generic;
using System;

namespace DorvoFen
{
    /// <summary>
    /// Instances hold no per-call state beyond the configured SQL provider, so one object can serve
    /// many calls in sequence.
    /// </summary>
    public class EndClientManager
    {
        /// <summary>
        /// A placeholder in a template is a name wrapped between these two markers, as in
        /// "&lt;$Name$&gt;".
        /// </summary>
        const string FDelimiter = "<$";
        const string LDelimiter = "$>";

        /// <summary>
        /// Questions whose QuestionType ID equals this value are treated as phone-number questions.
        /// </summary>
        const int cPhoneType = 23;
        /// <summary>
        /// Shared by every stored-procedure call in the class; its connection string is set only in
        /// the constructor.
        /// </summary>
        SqlProviders _sqlProviders;
        /// <summary>
        /// QuestionType IDs whose answers are free text taken from the step's FreeAnswerDetails,
        /// not from a chosen answer.
        /// </summary>
        List<int> FreeQuestions = new List<int>() { 21, 22, 23, 24, 25, 26, 27, 28 };

        //Setup
        public EndClientManager()
        {
            _sqlProviders = new SqlProviders();
            // A missing SqlBrimenex connection string is swallowed, and the provider is left
            // without one.
            try
          {
                _sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            }
            catch { }
        }

        //Public interface
        public EndClienSmsState IsEndClientSmsDefined(int customerId, int formId)
        {
            // Undefine is returned when the customer has no profile row for the form.
            var result = EndClienSmsState.Undefine;
            var endClientSmsPtrofile = GetEndClientSmsPtrofile(customerId, formId);
            if (endClientSmsPtrofile != null)
            {
                // The row's SendAllMessages column is read through setValue with true as the
                // default argument, which chooses All or None.
                result = endClientSmsPtrofile.setValue<bool>(GetEndClientSmsPtrofileFields.SendAllMessages.ToString(), true) ? EndClienSmsState.All : EndClienSmsState.None;
            }
            return result;
        }
        /// <summary>
        /// A new CallsManager is created on each call.
        /// </summary>
        public Call GetCallByID(int callId)
        {
            var _callsManager = new CallsManager();
            return _callsManager.GetCallsByID2(callId);
        }
        public string GetEndClientSmsViewMessageByID(Call call, ref string strPhone)
        {
            var result = string.Empty;
            // The ref phone is cleared first, so a caller never sees a value left from an earlier
            // call.
            strPhone = string.Empty; ;
            //Init
            int callId = call.ID;
            int formId = 0;
            int customerId = 0;
            string formName = string.Empty;
            DateTime callStartTime = call.StartDate;
            CallScript callScript = null;
            //get form from call steps
            if (call.CallSteps.Count > 0)
            {
                // Only the first step that carries a FormID is used. It supplies the form, its
                // name, a script and the customer, and then the loop breaks.
                foreach (var callStep in call.CallSteps)
                {
                    if (callStep.FormID != null)
                    {
                        formId = callStep.FormID.Value;
                        if (callStep.Form != null)
                        {
                            formName = callStep.Form.Name;
                        }
                        if (callStep.CallScript != null)
                        {
                            callScript = callStep.CallScript;
                        }
                        try
                        {
                            // A call without a department throws here; the exception is swallowed,
                            // customerId stays 0 and no message is built.
                            customerId = call.Department.CustomerID;
                        }
                        catch
                        {

                        }
                        break;
                    }
                }
            }
            //get callscript of the form
            if (formId > 0)
            {
                var callScriptManager = new CallScriptManager();
                // Whenever a form was found, this lookup replaces any script taken from the call
                // step.
                callScript = callScriptManager.GetCallScriptByFormID(formId);
            }

            // The result stays an empty string unless the form, the customer and the script are
            // all present and a profile row exists.
            if (formId > 0 && customerId > 0 && callScript != null)
            {
                //Get Template Message
                var endClientSmsPtrofile = GetEndClientSmsPtrofile(customerId, formId);
                if (endClientSmsPtrofile != null)
                {
                    //get values
                    var strSmsValue = endClientSmsPtrofile.setValue<string>(GetEndClientSmsPtrofileFields.Message.ToString(), string.Empty);
                    // The unfilled template is kept so that GarbageFree can remove leftover
                    // placeholders from the stored copy.
                    string strTemplate = strSmsValue;
                    foreach (var question in callScript.Questions)
                    {
                        try
                        {
                            string txtQuestion = question.idxQuestion.txtValue;
                            // For a question whose text is Age, the placeholder searched for is
                            // "<$Age$>".
                            var delQuestion = FDelimiter + txtQuestion + LDelimiter;
                            //phone
                            if (IsPhoneType(question))
                            {
                                // Only the first phone question that yields a valid number sets
                                // the phone; later phone questions are skipped once it is set.
                                if (string.IsNullOrEmpty(strPhone))
                                {
                                    strPhone = GetValidPhoneNumber(txtQuestion, call.CallSteps.ToArray());
                                }
                            }

                            // Free-type questions take the typed text, and the others take the
                            // text of the selected answer.
                            var isFreeType = IsFreeType(question);
                            var questionValue = string.Empty;
                            CallStep callStep = null;
                            try
                            {
                                // When more than one step answers this question, the last
                                // one holds the answer that stands.
                                callStep = call.CallSteps.LastOrDefault(
                                        p => p.EmergencyID == null
                                        && p.FormID != null
                                        && p.Question != null
                                        && p.Question.idxQuestion.txtValue == txtQuestion);
                            }
                            catch (Exception)
                            {

                            }

                            if (callStep != null)
                            {
                                if (isFreeType)
                                {
                                    //free question
                                    questionValue = callStep.FreeAnswerDetails;
                                }
                                else
                                {
                                    try
                                    {
                                        if (callStep.Question.QuestionAnswers != null && callStep.Question.QuestionAnswers.Count > 0)
                                        {
                                            foreach (var answer in callStep.Question.QuestionAnswers)
                                            {
                                                // Only the answer chosen in the step is used; a step
                                                // with none leaves the value empty.
                                                if (answer == callStep.QuestionAnswer)
                                                {
                                                    if (answer.idxAnswer != null)
                                                    {
                                                        questionValue = answer.idxAnswer.txtValue;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                if (!string.IsNullOrEmpty(questionValue))
                                {
                                    // Leading and trailing line breaks are trimmed so that a
                                    // multi-line free answer does not add blank lines to the SMS.
                                    strSmsValue = strSmsValue.Replace(delQuestion, questionValue.Trim('\r', '\n'));
                                }
                            }

                            // An unanswered question, or one with no matching step, has its
                            // placeholder removed instead of left in the text.
                            if (string.IsNullOrEmpty(questionValue))
                            {
                                strSmsValue = strSmsValue.Replace(delQuestion, string.Empty);
                            }
                        }
                        catch
                        {
                        }
                    }

                    //get common parameter values
                    var commonParameters = GetCommonParameters();
                    // Each XML item maps an integer key to a placeholder name. For example, key 0
                    // is CallNumber, so "<$name$>" for that item becomes the call ID.
                    foreach (var commonParameter in commonParameters)
                    {
                        // Keys that map to no handled case fall to default, and their placeholders
                        // are left for GarbageFree to remove.
                        GetCommonParametersEnum key = EnumHelperT<GetCommonParametersEnum>.GetEnum(commonParameter.Key);
                        var delCP = FDelimiter + commonParameter.Value + LDelimiter;
                        switch (key)
                        {
                            case GetCommonParametersEnum.CallNumber:
                                strSmsValue = strSmsValue.Replace(delCP, callId.ToString());
                                break;
                            case GetCommonParametersEnum.FormName:
                                strSmsValue = strSmsValue.Replace(delCP, formName);
                                break;
                            case GetCommonParametersEnum.CallStartTime:
                                // Time and date use the current culture's short formats.
                                strSmsValue = strSmsValue.Replace(delCP, callStartTime.ToShortTimeString());
                                break;
                            case GetCommonParametersEnum.CallStartDate:
                                strSmsValue = strSmsValue.Replace(delCP, callStartTime.ToShortDateString());
                                break;
                            default:
                                break;
                        }
                    }

                    if (!string.IsNullOrEmpty(strSmsValue))
                    {
                        result = strSmsValue;
                    }

                    // Without a valid phone number, the filled message is replaced by a fixed
                    // notice text.
                    if (string.IsNullOrEmpty(strPhone))
                    {
                        result = @"טלפון לא חוקי";
                    }

                    // Runs on the notice text as well; the template cleanup happens whenever
                    // anything was stripped.
                    result = GarbageFree(strTemplate, formId, ref result);
                }
            }
            return result;
        }
        /// <summary>
        /// Loads the call by ID and then builds the message from it.
        /// </summary>
        public string GetEndClientSmsViewMessageByID(int callId, ref string strPhone)
        {
            var call = GetCallByID(callId);
            return GetEndClientSmsViewMessageByID(call, ref strPhone);
        }
        /// <summary>
        /// Strips every remaining "&lt;$...$&gt;" span from result. If any were found, it also
        /// removes them from the template and saves that template for the form, so the same unknown
        /// placeholders are gone from later messages.
        /// </summary>
        private string GarbageFree(string strTemplate, int formId, ref string result)
        {
            var list = new List<string>();
            while (true)
            {
                int startIndex = -1;
                int endIndex = -1;
                // Each pass removes the span from the first opening marker to the first closing
                // marker after it, plus every other copy of that span. For example, "Hi <$Name$> ok"
                // becomes "Hi  ok", and "<$Name$>" is recorded for the template update.
                if ((startIndex = result.IndexOf(FDelimiter)) > -1)
                {
                    // The closing marker is searched only after the opening one, so a stray "$>"
                    // before it is ignored.
                    if ((endIndex = result.IndexOf(LDelimiter, startIndex)) > -1)
                    {
                        endIndex += LDelimiter.Length;
                        var strGarbage = result.Substring(startIndex, endIndex - startIndex);
                        list.Add(strGarbage);
                        result = result.Replace(strGarbage, "");
                    }
                    else
                    {
                        // An opening marker with no closing marker after it causes every opening
                        // marker to be removed. The next pass then finds none, and the loop ends.
                        result = result.Replace(FDelimiter, "");
                    }
                }
                else
                {
                    break;
                }
            }
            // The database is written only when at least one placeholder was stripped; otherwise
            // the stored template is left as is.
            if (list.Count > 0)
            {
                foreach (var toReplace in list)
                {
                    strTemplate = strTemplate.Replace(toReplace, "");
                }

                // The returned success flag is ignored.
                FixEndClientSmsPtrofile(formId, strTemplate);
            }
            return result;
        }
        //Helpers
        private string GetValidPhoneNumber(string txtQuestion, CallStep[] callSteps)
        {
            // Returns an empty string when no step for the question holds a number in the accepted
            // format.
            string result = string.Empty;

            foreach (var callStep in callSteps)
            {
                if (callStep.EmergencyID == null &&
                    callStep.FormID != null &&
                    callStep.Question != null &&
                    callStep.Question.idxQuestion.txtValue == txtQuestion)
                {
                    var strPhone = callStep.FreeAnswerDetails;
                    // The accepted format is 11 characters that begin with "05" and have a hyphen
                    // at index 3, for example "050-1234567". Steps are checked in order, and the
                    // first match wins.
                    if (!string.IsNullOrEmpty(strPhone) && strPhone.Length == 11 &&
                        strPhone.Substring(0, 2) == "05" &&
                        strPhone.Substring(3, 1) == "-")
                    {
                        result = strPhone;
                        break;
                    }
                }
            }

            return result;
        }
        private bool IsPhoneType(Question question)
        {
            var result = false;
            try
            {
                // A question with no QuestionType throws here, and the catch turns that into
                // false.
                result = question.QuestionType.ID == cPhoneType;
            }
            catch { }
            return result;
        }
        private bool IsFreeType(Question question)
        {
            var result = false;
            try
            {
                // The question is free type when its QuestionType ID appears in FreeQuestions; a
                // missing type gives false.
                result = FreeQuestions.Count(p => p == question.QuestionType.ID) > 0;
            }
            catch { }
            return result;
        }
        private List<KeyValuePair<int, string>> GetCommonParameters()
        {
            var result = new List<KeyValuePair<int, string>>();

            //CommonParameters.xml
            var commonParametersURI = string.Empty;
            try
            {
                // A missing XmlFilesPath setting throws; the catch leaves the path empty, so no
                // parameters are returned.
                commonParametersURI = ConfigurationManager.AppSettings["XmlFilesPath"].ToString().TrimEnd('\\', '/', ' ') + "/CommonParameters.xml";
            }
            catch
            {
            }
            if (!string.IsNullOrEmpty(commonParametersURI))
            {
                // Failures to load or parse the XML file are not caught here and pass to the
                // caller.
                XDocument xdocument = XDocument.Load(commonParametersURI);
                foreach (XElement xe in xdocument.Descendants("Item"))
                {
                    // The first attribute of each Item must parse as an integer, or int.Parse
                    // throws and the whole load fails.
                    result.Add(new KeyValuePair<int, string>(int.Parse(xe.FirstAttribute.Value), xe.Value));
                }
            }
            return result;
        }
        private DataRow GetEndClientSmsPtrofile(int customerId, int formId)
        {
            DataRow result = null;
            var endClientSmsPtrofile = GetEndClientSmsPtrofile(customerId);
            if (endClientSmsPtrofile.Rows.Count > 0)
            {
                string filter = string.Empty;
                // With formId 0 the filter is empty, so Select returns every row of the customer
                // and the first one is used.
                if (formId > 0)
                {
                    filter = string.Format("FormID = {0}", formId);
                }
                // The customer's table may have several rows; only the first row that matches the
                // form is returned.
                DataRow[] endClientSmsPtrofileRows = endClientSmsPtrofile.Select(filter);
                if (endClientSmsPtrofileRows.Length > 0)
                {
                    result = endClientSmsPtrofileRows[0];
                }
            }
            return result;
        }
        private DataTable GetEndClientSmsPtrofile(int customerId)
        {
            var mapArguments = new ListDictionary();
            mapArguments.Add("@CustomerID", customerId);
            // Loads every SMS profile row for the customer; the overload above filters them by
            // form.
            return _sqlProviders.LoadFromSqlDataTable("EndClient.SP_GetEndClientSmsPtrofile", mapArguments);
        }
        private bool FixEndClientSmsPtrofile(int formId, string strTemplate)
        {
            var mapArguments = new ListDictionary();
            mapArguments.Add("@FormID", formId);
            mapArguments.Add("@Message", strTemplate);
            // Saves the cleaned template as the form's message.
            return _sqlProviders.LoadFromSql("EndClient.SP_FixEndClientSmsPtrofile", mapArguments);
        }

        /// <summary>
        /// Finds the caller's phone number without building the SMS. Unlike the message path, it
        /// skips steps that carry an EmergencyID when choosing the form.
        /// </summary>
        public string GetEndClientPhone(Call call)
        {
            var result = string.Empty;

            int formId = 0;
            CallScript callScript = null;
            // ToArray throws if CallSteps is null, so the later null check does not guard against
            // that.
            CallStep[] callSteps = call.CallSteps.ToArray();
            if (callSteps != null)
            {
                string txtQuestion = string.Empty;
                foreach (var callStep in callSteps)
                {
                    if (callStep.EmergencyID == null
                        && callStep.FormID != null
                        && formId == 0)
                    {
                        formId = callStep.FormID.Value;
                        break;
                    }
                }

                if (formId > 0)
                {
                    var service = new CBInternalService();
                    if (callScript == null)
                    {
                        // The script comes from CBInternalService here, while the other methods
                        // use CallScriptManager.
                        callScript = service.GetCallScriptByFormID(formId);
                    }

                    if (callScript != null)
                    {
                        foreach (var question in callScript.Questions)
                        {
                            try
                            {
                                //phone
                                if (IsPhoneType(question) && string.IsNullOrEmpty(result))
                                {
                                    // Phone questions are tried in script order until one yields a
                                    // valid number.
                                    txtQuestion = question.idxQuestion.txtValue;
                                    result = GetValidPhoneNumber(txtQuestion, callSteps);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the IDs of the form's questions whose placeholder appears in the stored
        /// template. The array is empty when there is no template or no script.
        /// </summary>
        public int[] GetQuestIdArrayOfEndClientSmsDefined(int formId)
        {
            var result = new List<int>();
            string strTemplate = GetTemplateMessage(formId);

            if (!string.IsNullOrEmpty(strTemplate))
            {
                CallScript callScript = null;
                if (formId > 0)
                {
                    var callScriptManager = new CallScriptManager();
                    callScript = callScriptManager.GetCallScriptByFormID(formId);
                }

                if (callScript != null)
                {
                    foreach (var question in callScript.Questions)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(question.idxQuestion.txtValue))
                            {
                                string txtQuestion = FDelimiter + question.idxQuestion.txtValue + LDelimiter;
                                // This is a plain substring test, so the placeholder only has to
                                // appear somewhere in the template.
                                if (strTemplate.IndexOf(txtQuestion) != -1)
                                {
                                    result.Add(question.ID);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return result.ToArray();
        }
        private string GetTemplateMessage(int formId)
        {
            var mapArguments = new ListDictionary();
            mapArguments.Add("@FormID", formId);
            // The scalar result is cast straight to string.
            return (string)_sqlProviders.LoadFromSqlScalar("EndClient.SP_GetTemplateMessageByFormID", mapArguments);
        }
        public bool DeleteSmsEndClientService(int customerId)
        {
            var mapArguments = new ListDictionary();
            mapArguments.Add("@CustomerID", customerId);
            _sqlProviders.LoadFromSql("EndClient.SP_DeleteSmsEndClientService", mapArguments);
            // Returns true whatever the procedure did, so the flag carries no success information.
            return true;
        }

        public bool SetNoSmsEndClientLogInfo(int MessageID, int CallID, int CustomerID, int FormID, string Phone, string Message, int Status, int ResultCode, string ErrorMessage)
        {
            // Records one SMS attempt with its status, result code and error text; the returned
            // true does not reflect the outcome.
            _sqlProviders.SetEndClientSmsMessages(MessageID, CallID, CustomerID, FormID, Phone, Message, Status, ResultCode, ErrorMessage);
            return true;
        }

        /// <summary>
        /// Undefine means no profile exists for the form. None and All follow the profile's
        /// SendAllMessages value.
        /// </summary>
        public enum EndClienSmsState
        {
            Undefine,
            None,
            All
        }
        /// <summary>
        /// Member names are turned into strings with ToString and used as DataRow column names, so
        /// they must match the procedure's column names exactly.
        /// </summary>
        enum GetEndClientSmsPtrofileFields
        {
            CustomerID,
            FormID,
            Message,
            SendAllMessages,
            SmsEndClientName
        }
        /// <summary>
        /// The numeric values must equal the integer keys in CommonParameters.xml; FormName is set
        /// to 4, so the value 3 has no member.
        /// </summary>
        enum GetCommonParametersEnum
        {
            Undefine = -1,
            CallNumber,
            CallStartTime,
            CallStartDate,
            FormName = 4
        }
    }
}
