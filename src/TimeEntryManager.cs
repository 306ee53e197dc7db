/*
 * Records employee clock-in, clock-out and break events both in a remote time-attendance REST API,
 * addressed by the MeckanoUrl app setting, and in the local SqlCallbiz database.
 * SetHoursReporting2User resolves the worker tag to a remote user and posts the time entry through
 * Request. Only after a positive remote id does it write the local hours row and the audit row.
 * SetBreakHours2User posts a break the same way and then stores a UsersBreaksReporting entity. The
 * remote helpers signal failure with 0 or -1 instead of throwing, while the public entry points
 * turn failures into false or a rethrown exception.
 */
using CallBizDTO;
using Newtonsoft.Json; // nuget  https://www.nuget.org/packages/Newtonsoft.Json/
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using HelperCommon;
using System.Collections.Specialized;
using System.Configuration;

namespace DorvoFen
{
    public class TimeEntryManager
    {
        /// <summary>
        /// Read once when the type is initialized, so later changes to the app settings are not
        /// seen. It is sent as the value of the header named by MECKANO_AUTH_KEY_NAME on each
        /// remote call shown here.
        /// </summary>
        private static readonly string MECKANO_AUTH_KEY_VALUE = ConfigurationManager.AppSettings["MeckanoToken"];
        /// <summary>
        /// Base address of the remote API. Endpoint paths such as /users/{tag}, /times-entries and
        /// /breaks are appended directly, so a trailing slash here would produce a doubled
        /// separator.
        /// </summary>
        private static readonly string MECKANO_URL = ConfigurationManager.AppSettings["MeckanoUrl"];
        private const string MECKANO_AUTH_KEY_NAME = "token";

        /// <summary>
        /// Shared by all stored-procedure calls of this instance. Each call builds its own
        /// ListDictionary, so calls do not share parameter state.
        /// </summary>
        SqlProviders _sqlProviders;

        public TimeEntryManager()
        {
            _sqlProviders = new SqlProviders();
            // Any exception while reading the SqlCallbiz connection string is swallowed, so the
            // instance is still built with RawConnectionString left unassigned.
            try
            {
                _sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            }
            catch (Exception) { }
        }

        #region Public Methods

        /// <summary>
        /// Writes one audit row per successful remote time entry through
        /// sp_set_logs_hours_reporting, and the scalar result is discarded. workerTag and
        /// meckanoUserID may be null and are passed as such.
        /// </summary>
        public void LogReportingHours(int userID, string userName, bool isOut, int meckanoTaskID, int? workerTag, int? meckanoUserID)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@UserID", userID);
            parameters.Add("@UserName", userName);
            parameters.Add("@IsOut", isOut);
            parameters.Add("@MeckanoTaskID", meckanoTaskID);
            parameters.Add("@WorkerTag", workerTag);
            parameters.Add("@MeckanoUserID", meckanoUserID);
            _sqlProviders.LoadFromSqlScalar("[dbo].[sp_set_logs_hours_reporting]", parameters);
        }

        /// <summary>
        /// Runs SP_Insert_HoursReporting2User on clock-in (isOut false). Exceptions are rethrown to
        /// SetHoursReporting2User, whose catch records them.
        /// </summary>
        public void InsertHoursReporting2User(int userID)
        {
            try
            {
                ListDictionary parameters = new ListDictionary();
                parameters.Add("@UserID", userID);
                _sqlProviders.LoadFromSqlScalar("SP_Insert_HoursReporting2User", parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stores one break row with a single ApplyChanges/SaveChanges pair in a fresh context.
        /// BreakingDate comes from the caller while LastUpdate is taken here, so the two can differ
        /// slightly.
        /// </summary>
        public void AddUsersBreaksReporting(int userID, int workerTag, bool onBreak, DateTime BreakingDate)
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                UsersBreaksReporting breaking = new UsersBreaksReporting();
                breaking.BreakingDate = BreakingDate;
                breaking.LastUpdate = DateTime.Now;
                breaking.UserID = userID;
                breaking.WorkerTag = workerTag;
                breaking.OnBreak = onBreak;
                cbe.UsersBreaksReportings.ApplyChanges(breaking);
                cbe.SaveChanges();
            }
        }

        /// <summary>
        /// Counterpart of InsertHoursReporting2User, run on clock-out (isOut true) through
        /// SP_Update_HoursReporting2User.
        /// </summary>
        public void UpdateHoursReporting2User(int userID)
        {
            try
            {
                ListDictionary parameters = new ListDictionary();
                parameters.Add("@UserID", userID);
                _sqlProviders.LoadFromSqlScalar("SP_Update_HoursReporting2User", parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Prefixes the text with the level. For example, SetLog(true, "x") sends "Time Entry Admin
        /// Information=x", and false gives "Time Entry Admin Error=x". It goes through LoadFromSql,
        /// not an entity context.
        /// </summary>
        private void SetLog(bool type_mess, string mess_desc)
        {
            String messageType = type_mess == true ? "Information" : "Error";
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@mess_desc", "Time Entry Admin " + messageType + "=" + mess_desc);
            _sqlProviders.LoadFromSql("sp_set_logs", parameters);
        }

        /// <summary>
        /// Only the outer message and the first inner exception's message are kept. Deeper inner
        /// exceptions and stack traces are dropped unless the caller passes the stack trace as
        /// request, as Request does.
        /// </summary>
        public void AddErrorLog(string sourceName, string request, Exception exception)
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                MeckanoErrorLog timeEntryLog = new MeckanoErrorLog();
                timeEntryLog.SourceName = sourceName;
                timeEntryLog.Request = request;
                timeEntryLog.ExceptionMessage = exception.Message;
                timeEntryLog.InnerException = exception.InnerException != null ? exception.InnerException.Message : null;
                timeEntryLog.CreateDate = DateTime.Now;
                cbe.MeckanoErrorLogs.ApplyChanges(timeEntryLog);
                cbe.SaveChanges();
            }
        }

        /// <summary>
        /// Each call opens its own context and commits at once, so a trace row is stored even if
        /// the surrounding operation later fails.
        /// </summary>
        public void AddTraceLog(string url, string request, string response, string responseStatus)
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                MeckanoTraceLog traceLog = new MeckanoTraceLog();
                traceLog.Url = url;
                traceLog.Request = request;
                traceLog.Response = response;
                traceLog.ResponseStatus = responseStatus;
                traceLog.CreateDate = DateTime.Now;
                cbe.MeckanoTraceLogs.ApplyChanges(traceLog);
                cbe.SaveChanges();
            }
        }

        /// <summary>
        /// Returns null when the procedure yields no scalar. Otherwise the value is parsed through
        /// its string form: a scalar 42 becomes "42" and then 42.
        /// </summary>
        public int? GetOpenTimeEntry2User(int userID)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@UserID", userID);
            object returnObj = _sqlProviders.LoadFromSqlScalar("SP_GetOpenHoursReporting2User", parameters);
            if (returnObj != null)
            {
                return int.Parse(returnObj.ToString());
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetOpenTimeEntry2User, but the scalar's string form is parsed with
        /// DateTime.Parse under the current culture.
        /// </summary>
        public DateTime? GetTimeEntry2User(int userID)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@UserID", userID);
            object returnObj = _sqlProviders.LoadFromSqlScalar("dbo.GetTimeEntry2User", parameters);
            if (returnObj != null)
            {
                return DateTime.Parse(returnObj.ToString());
            }
            return null;
        }
        /// <summary>
        /// Looks up the remote user id for a worker tag. It returns the remote id on success, 0
        /// when the body deserializes to null, and -1 on any exception. SetHoursReporting2User
        /// treats anything not above zero as an unknown tag.
        /// </summary>
        public int GetUserIDByWorkerTag(int workerTag)
        {
            // The ServicePointManager settings below are process-wide, so they also apply to
            // requests made afterwards elsewhere in the application domain.
            try
            {
                //Tell the API we would like to use SSL
                ServicePointManager.Expect100Continue = true;

                //Set Security Protocol we would like to use
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // Example: tag 5 gives MECKANO_URL followed by /users/5.
                string url = $"{MECKANO_URL}/users/{workerTag}";

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                request.Headers.Add(MECKANO_AUTH_KEY_NAME, MECKANO_AUTH_KEY_VALUE);
                request.Method = "GET";

                // This trace row is written before the call with an empty response and status, so
                // a request that then fails still leaves a record of the attempt.
                AddTraceLog(url, workerTag.ToString(), "", "");
                // Retrieve the response from the server.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                string responseBody = string.Empty;
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    responseBody = reader.ReadToEnd();
                    AddTraceLog(url, workerTag.ToString(), responseBody, response.StatusCode.ToString());
                    // Newtonsoft matches property names case-insensitively by default, so a JSON
                    // member named data or Data fills UserDataResult.Data.
                    UserDataResult userData = JsonConvert.DeserializeObject<UserDataResult>(responseBody);
                    if (userData != null)
                    {
                        // If the body lacks a Data object, userData.Data is null. The resulting
                        // exception is caught below and reported as -1.
                        return userData.Data.id;
                    }
                }
                // Reached only when the body deserializes to null, such as an empty body or the
                // JSON literal null.
                return 0;
            }
            catch (Exception ex)
            {
                // A non-success HTTP status makes GetResponse throw WebException, so such
                // responses also end here. They return -1 after both an SQL log row and an error
                // entity are written.
                SetLog(false, "API Failed - url=https://app.meckano.co.il/api/v2/users/" + workerTag + ex.Message);
                AddErrorLog("", "API Failed - url=https://app.meckano.co.il/api/v2/users/" + workerTag.ToString(), ex);
                return -1; // שגיאה בדיווח
            }
        }

        /// <summary>
        /// Unlike SetHoursReporting2User, no remote user lookup runs before the break is posted. A
        /// null tag throws after logging, a non-positive break id returns false, and the local
        /// break row is written only after a positive id. Any exception, including the deliberate
        /// one, is recorded by AddErrorLog and rethrown.
        /// </summary>
        public bool SetBreakHours2User(int userID, int? meckanoWorkerTag, bool onBreak, string userName)
        {
            try
            {
                if (meckanoWorkerTag.HasValue)
                {
                    // DateTime.Now is read separately here and for the stored row, so the two
                    // timestamps can differ by the time the remote call takes.
                    int breakingRecordID = SetMeckanoBreakByTag((int)meckanoWorkerTag, onBreak, DateTime.Now);
                    if (breakingRecordID > 0)
                    {
                        AddUsersBreaksReporting(userID, (int)meckanoWorkerTag, onBreak, DateTime.Now);
                        return true;
                    }
                    else
                    {
                        AddTraceLog($"SetBreakHours2User", $"נסיון רישום הפסקה למקאנו למשתמש  = {userName} , קוד זיהוי {meckanoWorkerTag} נכשל", "", "");
                        return false;
                    }

                }
                else
                {
                    SetLog(false, $"לא הוגדר תג זיהוי למשתמש  = {userName} , id  ={userID}");
                    AddTraceLog($"SetBreakHours2User", $"לא הוגדר תג זיהוי למשתמש  = {userName} , id  ={userID}", "", "");

                    // Thrown inside the try, so the catch below adds an error entity before the
                    // exception propagates.
                    throw new Exception("לא הוגדר תג עובד");
                }
            }
            catch (Exception ex)
            {
                AddErrorLog("SetBreakHours2User", "", ex);
                throw ex; // error
            }
        }

        /// <summary>
        /// The steps run in this order: remote user lookup, remote time entry, the local insert or
        /// update, then the audit row. Local tables change only after both remote steps give
        /// positive ids, so a remote failure leaves the database untouched apart from log rows.
        /// </summary>
        public bool SetHoursReporting2User(int userID, int? meckanoWorkerTag, bool isOut, string userName)
        {
            try
            {
                if (meckanoWorkerTag.HasValue)
                {
                    int meckanoUserID = GetUserIDByWorkerTag((int)meckanoWorkerTag);
                    // Both 0 and -1 from the lookup fall to the else branch, which throws instead
                    // of returning false.
                    if (meckanoUserID > 0) //MkUserId
                    {
                        int meckanoTimeEntryID = SetMeckanoTimeEntryByTag((int)meckanoWorkerTag, isOut);
                        if (meckanoTimeEntryID > 0)
                        {
                            // isOut false is a clock-in and runs the insert procedure, while isOut
                            // true is a clock-out and runs the update. If these SQL calls throw
                            // after the remote entry succeeded, the remote entry stays and the
                            // exception is rethrown.
                            if (!isOut)
                            {
                                InsertHoursReporting2User(userID);
                            }
                            else
                            {
                                UpdateHoursReporting2User(userID);
                            }

                            LogReportingHours(userID, userName, isOut, meckanoTimeEntryID, workerTag: meckanoWorkerTag, meckanoUserID: meckanoUserID);
                            return true;
                        }
                        else
                        {
                            SetLog(false, $"נסיון רישום נוכחות למקאנו למשתמש  = {userName} , קוד זיהוי {meckanoUserID} נכשל");
                            AddTraceLog($"SetHoursReporting2User", $"נסיון רישום נוכחות למקאנו למשתמש  = {userName} , קוד זיהוי {meckanoUserID} נכשל", "", "");

                            // A failed remote entry returns false instead of throwing, unlike a
                            // failed user lookup.
                            return false;
                        }


                    }
                    else
                    {
                        SetLog(false, $"תג עובד לא מוכר במערכת נוכחות, שם משתמש  = {userName} , id  ={userID}");
                        AddTraceLog($"SetHoursReporting2User", $"תג עובד לא מוכר במערכת נוכחות, שם משתמש  = {userName} , id  ={userID}", "", "");
                        throw new Exception("שגיאה בדיווח - נא לנסות שוב");
                    }
                }
                else
                {
                    SetLog(false, $"לא הוגדר תג זיהוי למשתמש  = {userName} , id  ={userID}");
                    AddTraceLog($"SetHoursReporting2User", $"לא הוגדר תג זיהוי למשתמש  = {userName} , id  ={userID}", "", "");

                    throw new Exception("לא הוגדר תג עובד");
                }
            }
            catch (Exception ex)
            {
                // Each exception from the branches above, including the ones thrown on purpose, is
                // logged here once before being rethrown to the caller.
                AddErrorLog("SetHoursReporting2User", "", ex);
                throw ex; // error
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Serialized by Newtonsoft with property names as written. For example, tag 5 clocking out
        /// gives {"workerTag":5,"isOut":true}.
        /// </summary>
        class TimeEntry
        {
            public int workerTag { get; set; }
            public bool isOut { get; set; }
        }
        /// <summary>
        /// Returns the remote entry id on a success status, and -1 on a non-success status or any
        /// exception. It returns 0 when Request returns null. Callers treat all non-positive values
        /// as failure.
        /// </summary>
        private int SetMeckanoTimeEntryByTag(int workerTag, bool isOut)
        {
            try
            {

                var timeEntry = new TimeEntry();
                timeEntry.isOut = isOut;
                timeEntry.workerTag = workerTag;

                // An empty urlParameters makes Request send the POST to the base address itself,
                // MECKANO_URL followed by /times-entries.
                var response = Request(sourceName: "", url: "/times-entries", urlParameters: "", data: timeEntry, isPostRequest: true);

                if (response != null)
                {
                    // Parse the response body.
                    if (response.IsSuccessStatusCode)
                    {
                        // Reads the body synchronously through .Result. If the body lacks a data
                        // object, the dereference below throws and the catch returns -1.
                        var responseBody = response.Content.ReadAsStringAsync().Result;
                        SingleTimeEntryResponse timeEntryResponse = JsonConvert.DeserializeObject<SingleTimeEntryResponse>(responseBody);

                        AddTraceLog(response.RequestMessage.RequestUri.ToString(), JsonConvert.SerializeObject(timeEntry), responseBody, response.StatusCode.ToString());

                        return timeEntryResponse.data.id;
                    }
                    else
                    {
                        AddTraceLog("SetMeckanoTimeEntryByTag " + response.RequestMessage.RequestUri.ToString(), JsonConvert.SerializeObject(timeEntry), string.Empty, response.StatusCode.ToString());
                        return -1; // error
                    }
                }
                // Reached only when Request returned null, which it does after catching an
                // exception.
                return 0;
            }
            catch (Exception ex)
            {
                AddErrorLog("SetMeckanoTimeEntryByTag", "workerTag=" + workerTag + " isOut=" + isOut.ToString(), ex);
                return -1; // error
            }
        }




        /// <summary>
        /// Same JSON shape as TimeEntry but with onBreak, for example
        /// {"workerTag":5,"onBreak":true}.
        /// </summary>
        class Break
        {
            public int workerTag { get; set; }
            public bool onBreak { get; set; }
        }
        /// <summary>
        /// Same result codes as SetMeckanoTimeEntryByTag: the break id on success, -1 on a
        /// non-success status or an exception, and 0 when Request returns null.
        /// </summary>
        private int SetMeckanoBreakByTag(int workerTag, bool onBreak, DateTime breakTime)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    var breakTimeEntry = new Break();
                    breakTimeEntry.onBreak = onBreak;
                    breakTimeEntry.workerTag = workerTag;

                    var response = Request("", "/breaks", "", breakTimeEntry, isPostRequest: true);

                    if (response != null)
                    {
                        //Parse the response body.      
                        if (response.IsSuccessStatusCode)
                        {
                            var responseBody = response.Content.ReadAsStringAsync().Result;
                            SingleTimeEntryResponse breakTimeResponse = JsonConvert.DeserializeObject<SingleTimeEntryResponse>(responseBody);

                            AddTraceLog(response.RequestMessage.RequestUri.ToString(), JsonConvert.SerializeObject(breakTimeEntry), responseBody, response.StatusCode.ToString());
                            return breakTimeResponse.data.id;
                        }
                        else
                        {
                            // Unlike the time-entry path, this trace row does not record the body
                            // of the failing request.
                            AddTraceLog(response.RequestMessage.RequestUri.ToString(), string.Empty, string.Empty, response.StatusCode.ToString());
                            return -1; //error
                        }
                    }
                    return 0;



                }
            }
            catch (Exception ex)
            {
                AddErrorLog("SetMeckanoBreakByTag", "url=https://app.meckano.co.il/api/v2/breaks workerTag=" + workerTag + " onBreak=" + onBreak.ToString(), ex);
                return -1; // error
            }
        }

        /// <summary>
        /// Sends one JSON request and returns the HttpResponseMessage whatever its status code. It
        /// returns null only when an exception is thrown, after the exception is traced and logged.
        /// The target is BaseAddress (MECKANO_URL plus url) resolved against urlParameters, so an
        /// empty urlParameters hits the base address itself. The call blocks on .Result.
        /// </summary>
        private HttpResponseMessage Request(string sourceName, string url, string urlParameters, object data = null, bool isPostRequest = false)
        {
            //Tell the API we would like to use SSL
            ServicePointManager.Expect100Continue = true;

            HttpClient client = new HttpClient();
            HttpResponseMessage response = new HttpResponseMessage();

            try
            {
                // A new HttpClient is created on each call, so the default headers start from an
                // empty set before the token and the Accept header are added.
                client.DefaultRequestHeaders.Clear();

                AddTraceLog("Meckano post Request start", sourceName, url, "");
                AddTraceLog("Meckano post CallHub Request config url", sourceName, $"{MECKANO_URL}{url}", "");

                //Set our API key
                client.DefaultRequestHeaders.Add(MECKANO_AUTH_KEY_NAME, MECKANO_AUTH_KEY_VALUE);

                client.BaseAddress = new Uri($"{MECKANO_URL}{url}");


                //Serialize our concrete class into a JSON String                   
                var stringPayload = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                //Define the expected payload type from the server, Needs to be wrapped by a 'using'
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                //Now try to post our JSON to the endpoint.
                AddTraceLog("Request ", "before", JsonConvert.SerializeObject(data), "");
                AddTraceLog("Request ", "before", client.BaseAddress.AbsolutePath, "");

                if (isPostRequest)
                {
                    response = client.PostAsync(urlParameters, stringPayload).Result;
                }
                else
                {
                    response = client.GetAsync(urlParameters).Result;
                }


                AddTraceLog("Request ", "after", response.StatusCode.ToString(), "");
                client.Dispose();
                return response;
            }
            catch (Exception ex)
            {
                client.Dispose();
                AddTraceLog("Meckano Request error", ex.Message, ex.StackTrace, "");
                AddErrorLog("Meckano Request", ex.StackTrace, ex);
                return null;
            }
        }


        /// <summary>
        /// Sends a PUT with a hand-built body that carries the remote user id instead of the worker
        /// tag. Unlike the other helpers, it rethrows after logging instead of returning -1. For
        /// user 12 clocking in, the body is {userId:12,isOut:False}, since bool.ToString gives
        /// False or True.
        /// </summary>
        private int SetMeckanoTimeEntry(int meckanoUserID, bool isOut)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    //Tell the API we would like to use SSL
                    ServicePointManager.Expect100Continue = true;

                    //Set Security Protocol we would like to use
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    SetLog(true, "Before SetTimeEntryToUser userID=" + meckanoUserID + " isOut=" + isOut.ToString());

                    //Set our Content Type and API key
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    //Set our API key
                    client.Headers.Add(MECKANO_AUTH_KEY_NAME, MECKANO_AUTH_KEY_VALUE);

                    //Compose our POST String
                    string data = "{userId:" + meckanoUserID.ToString() + ",isOut:" + isOut + "}";

                    //Send to API
                    var responseBody = client.UploadString("https://app.meckano.co.il/api/v2time-entry", "PUT", data);

                    //Take the payload and transform into our concreate class
                    SingleTimeEntryResponse timeEntryResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<SingleTimeEntryResponse>(responseBody);
                    SetLog(true, "After SetTimeEntryToUser userID=" + meckanoUserID + " isOut=" + isOut.ToString());

                    return timeEntryResponse.data.id;
                }
            }
            catch (Exception ex)
            {
                SetLog(false, "API Failed - url=https://app.meckano.co.il/api/v2time-entry/ meckanoUserID=" + meckanoUserID + ex.Message);
                AddErrorLog("", "API Failed - url=https://app.meckano.co.il/api/v2time-entry/ meckanoUserID=" + meckanoUserID.ToString(), ex);
                throw ex; // יש כשלון ביומן
            }
        }

        #endregion

    }

    /// <summary>
    /// Deserialization target for the user lookup. Data is null when the response has no matching
    /// member.
    /// </summary>
    public class UserDataResult
    {
        public bool status { get; set; }

        public MeckanoUser Data { get; set; }
    }

    public class MeckanoUser
    {
        public int id { get; set; }

        public string email { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        /// <summary>
        /// Each string field must be non-null here, since ToString is called on each one. For
        /// example, id 7, names A and B, and email e give "7 A B e " with a trailing space.
        /// </summary>
        public override string ToString()
        {
            return id.ToString() + " " + firstName.ToString() + " " + lastName.ToString() + " " + email.ToString() + " ";
        }
    }
}
