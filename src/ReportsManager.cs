/*
 * Loads customer call reports and turns chosen calls into report files. Reports come either from
 * stored procedures run through SqlProviders or from the CallBizEntities context.
 * GenerateMessageQueueToFaxAndMail merges the HTML of the chosen calls into a .htm file. It then
 * calls CreateExcelNew, which loads per-call rows, sorts them and hands them to an
 * ExcelExportService; the path it returns decides whether the workbook is named in the message
 * value. CreateExelRound2 builds a workbook through Excel automation: one worksheet per form,
 * header rows when the script or question count changes, and call rows written in blocks. The
 * sqlProviders field is shared by these paths, but its connection string is assigned only in
 * GenerateMessageQueueToFaxAndMail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using HelperCommon;
using System.Configuration;
using CallBizDTO;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using CallBizDTO.BLL.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;



namespace DorvoFen
{
    public class ReportsManager
    {
        /// <summary>
        /// A CustomerID of 0 returns null instead of an array. Otherwise sp_get_callReports runs
        /// with the date range and lastID, and each returned row is mapped by direct casts. A
        /// DBNull or a differently typed value in any mapped column therefore throws
        /// InvalidCastException. An empty result gives an empty array.
        /// </summary>
        public CallsReport[] GetCallReportByCustomerIDAndLastCall(int CustomerID, DateTime FromDateTime, DateTime ToDateTime, int lastID)
        {
            if (CustomerID == 0)
                return null;

            SqlProviders SP = new SqlProviders();
            // ConfigurationManager returns null for an unknown connection string name, so a
            // missing "SqlCallbiz" entry throws NullReferenceException here.
            SP.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            var parameters = new ListDictionary();
            parameters = new ListDictionary();

            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@FromDateTime", FromDateTime);
            parameters.Add("@ToDateTime", ToDateTime);
            parameters.Add("@lastID", lastID);

            DataTable dt = SP.LoadFromSqlDataTable("sp_get_callReports", parameters);

            // Cast<DataRow> plus Select maps rows in the table's order, and ToArray materializes
            // them before the table goes out of scope.
            return dt.Rows.Cast<DataRow>().Select(row => new CallsReport()
            {
                ID = (int)row["ID"],
                CustomerID = (int)row["CustomerID"],
                DepartmentID = (int)row["DepartmentID"],
                StartDate = (DateTime)row["StartDate"],
                TotalTime = (decimal)row["TotalTime"],
                UserName = (string)row["UserName"],
                CallString = (string)row["CallString"],
                HtmlString = (string)row["HtmlString"],
                SmsString = (string)row["SmsString"],
                IsNoBilling = (bool)row["IsNoBilling"]

            }).ToArray();

          
        }

        

        /// <summary>
        /// Filters in the database on customer and start date, inclusive at both ends. A CustomerID
        /// of 0 returns null, not an empty list.
        /// </summary>
        public List<CallsReport> GetCallReportByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            if (CustomerID == 0)
                return null;

            using (var sqlConn = new CallBizEntities())
            {
                // ToList runs inside the using block because a deferred query would run only after
                // the context is disposed, and it would then fail.
                return sqlConn.CallsReports.Where(p => p.CustomerID == CustomerID && p.StartDate >= FromDateTime && p.StartDate <= ToDateTime).ToList();

            }
        }

        /// <summary>
        /// Same inclusive date filter as GetCallReportByCustomerID, but read from the
        /// CallsReportIsNotCloses set. A CustomerID of 0 returns null.
        /// </summary>
        public List<CallsReportIsNotClose> GetCallReportByCustomerIDIsNotClose(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            if (CustomerID == 0)
                return null;

            using (var sqlConn = new CallBizEntities())
            {
                return sqlConn.CallsReportIsNotCloses.Where(p => p.CustomerID == CustomerID && p.StartDate >= FromDateTime && p.StartDate <= ToDateTime).ToList();

            }
        }

        /// <summary>
        /// Passes the call list string to sp_get_callDetailsAdminForExel unchanged and returns the
        /// raw table, so column names and types are whatever the procedure returns.
        /// </summary>
        public DataTable GetCallDetailsAdminForExel(String listCalls, int CustomerID, DateTime fromdate, DateTime todate)
        {
            SqlProviders SP = new SqlProviders();
            SP.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            var parameters = new ListDictionary();
            parameters = new ListDictionary();
            parameters.Add("@listCalls", listCalls);
            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@fromdate", fromdate);
            parameters.Add("@todate", todate);

            return SP.LoadFromSqlDataTable("sp_get_callDetailsAdminForExel", parameters);
        }

        /// <summary>
        /// Like GetCallDetailsAdminForExel, but it also passes lastID and reads from
        /// sp_get_callsForExel.
        /// </summary>
        public DataTable GetCallForExel(String listCalls, int CustomerID, DateTime fromdate, DateTime todate,int lastID)
        {
            SqlProviders SP = new SqlProviders();
            SP.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            var parameters = new ListDictionary();
            parameters = new ListDictionary();
            parameters.Add("@listCalls", listCalls);
            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@fromdate", fromdate);
            parameters.Add("@todate", todate);
            parameters.Add("@lastID", lastID);

            return SP.LoadFromSqlDataTable("sp_get_callsForExel", parameters);
        }

        /// <summary>
        /// Selects calls by list and by the fromCall/toCall range. CreateExcelNew calls it with
        /// both range values set to 0, and its result must carry the CallID, FormID, FormName,
        /// CallScriptID and ExelString columns that CreateExcelNew merges into.
        /// </summary>
        public DataTable GetCallForExelDist(int CustomerID,string listCalls, int fromCall, int toCall)
        {
            SqlProviders SP = new SqlProviders();
            SP.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            var parameters = new ListDictionary();
            parameters = new ListDictionary();
            parameters.Add("@listCalls", listCalls);
            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@fromCall", fromCall);
            parameters.Add("@toCall", toCall);
            return SP.LoadFromSqlDataTable("sp_get_callsForExel_dist", parameters);
        }

        /// <summary>
        /// Unlike the other report readers, this has no zero-customer guard. The nullable
        /// CustomerID and IsClose go to the procedure as they are. Rows are mapped with the same
        /// direct casts as GetCallReportByCustomerIDAndLastCall.
        /// </summary>
        public CallsReport[] GetCallReportByCustomerIDAboveXXXMin(int? CustomerID, DateTime FromDateTime, DateTime ToDateTime, bool? IsClose, int limitMinutes)
        {
            SqlProviders SP = new SqlProviders();
            SP.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            var parameters = new ListDictionary();
            parameters = new ListDictionary();
            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@FromDateTime", FromDateTime);
            parameters.Add("@ToDateTime", ToDateTime);
            parameters.Add("@IsClose", IsClose);
            parameters.Add("@LimitMinutes", limitMinutes);

            DataTable dt = SP.LoadFromSqlDataTable("sp_get_callReportsAboveXXXMin", parameters);

            return dt.Rows.Cast<DataRow>().Select(row => new CallsReport()
            {
                ID = (int)row["ID"],
                CustomerID = (int)row["CustomerID"],
                DepartmentID = (int)row["DepartmentID"],
                StartDate = (DateTime)row["StartDate"],
                TotalTime = (decimal)row["TotalTime"],
                UserName = (string)row["UserName"],
                CallString = (string)row["CallString"],
                HtmlString = (string)row["HtmlString"],
                SmsString = (string)row["SmsString"],
                IsNoBilling = (bool)row["IsNoBilling"]

            }).ToArray();

        }

        /// <summary>
        /// msgType 1 expands hidden blocks in each call's HTML, and msgType 2 hides shown ones. Any
        /// other type merges nothing, so no files are written, and the queue comes back without
        /// MsgValue and without a contact entry. rpt must hold exactly one report for each ID in
        /// lstCallId.
        /// </summary>
        public MessagesQueue GenerateMessageQueueToFaxAndMail(int msgType, string sendTo, List<int> lstCallId, Customer CurrentCustomer, List<CallsReport> rpt)
        {

            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

           StringBuilder mergedReport = new StringBuilder();
       
         
            MessagesQueue newMessageQueue = new MessagesQueue();
            var contactMessageQueues = new List<object>();

            // This default folder is kept when the ServicesTempFilesPath app setting is absent,
            // because the ?? returns the left side only when it is non-null.
            var ServicesTempFilesPath = @"D:\FTP\Services\Files";

            try
            {
                ServicesTempFilesPath = ConfigurationManager.AppSettings["ServicesTempFilesPath"] ?? ServicesTempFilesPath;
            }
            catch { }

            // Example: a base of "X" becomes "X\CallReport\". Directory.CreateDirectory also
            // creates any missing parent folders.
            ServicesTempFilesPath = ServicesTempFilesPath + Path.DirectorySeparatorChar + "CallReport" + Path.DirectorySeparatorChar;
            if (!Directory.Exists(ServicesTempFilesPath))
            {
                Directory.CreateDirectory(ServicesTempFilesPath);
            }

            // Each customer gets its own subfolder named by ID, and both output files are written
            // into it. A null CurrentCustomer throws here.
            if (!Directory.Exists(ServicesTempFilesPath + CurrentCustomer.ID))
            {
                Directory.CreateDirectory(ServicesTempFilesPath + CurrentCustomer.ID);
            }
          

            // Added is reused below as the contact entry's LastUpdate, which calls .Value, so it
            // must not be null at that point.
            newMessageQueue.Added = Common.GetNetworkTime();
            newMessageQueue.CustomerID = CurrentCustomer.ID;
            newMessageQueue.CallID = null;
            newMessageQueue.CallStepID = null;
            newMessageQueue.MsgType = msgType;
            newMessageQueue.DistributionID = null;
            newMessageQueue.LastDistribution = null;

         
            string callString = string.Empty;

            // SingleOrDefault throws if two reports share an ID. If no report matches, reading
            // HtmlString on the null result throws NullReferenceException.
            foreach (int cId in lstCallId)
            {
                callString = string.Empty;
                switch (msgType)
                {
                    ///report 
                    case 1:
                        callString = rpt.SingleOrDefault(p => p.ID == cId).HtmlString;
                        // Example: a fragment ending in style="display: none"> becomes
                        // style="display: block">. The match needs that exact spacing and the
                        // closing bracket.
                        callString = callString.Replace("style=\"display: none\">", "style=\"display: block\">");
                        break;
                    //table 
                    case 2:
                        callString = rpt.SingleOrDefault(p => p.ID == cId).HtmlString;
                        callString = callString.Replace("style=\"display: block\">", "style=\"display: none\">");
                        string temp = string.Empty;
                        break;
                }


                // Empty or whitespace-only HTML adds nothing, so a list of such calls ends up
                // producing no files.
                if (!string.IsNullOrWhiteSpace(callString))
                {
                    mergedReport.AppendLine(callString);
                }

            }

            if (!string.IsNullOrWhiteSpace(mergedReport.ToString()))
            {

                DateTime dtNow = DateTime.Now;
                // In a custom format the ":" specifier emits the culture's time separator. The
                // replacements turn separators and the space into "-", giving a name such as
                // dd-MM-yyyy-HH-mm-ss-FFF. FFF drops trailing zeros, so names are unique only down
                // to the millisecond.
                string date = dtNow.ToString("dd-MM-yyyy HH:mm:ss:FFF");
                date = date.Replace(":", "-");
                date = date.Replace("/", "-");
                date = date.Replace(" ", "-");

                // The workbook and HTML file share one stem. Example: customer 42 gives
                // "…\CallReport\42\42_<stamp>.xlsx" and "…\42_<stamp>.htm".
                string path_excel = ServicesTempFilesPath + CurrentCustomer.ID + Path.DirectorySeparatorChar + CurrentCustomer.ID + "_" + date + ".xlsx";
                string htmlFilePath = ServicesTempFilesPath + CurrentCustomer.ID + Path.DirectorySeparatorChar + CurrentCustomer.ID + "_" + date + ".htm";
                StreamWriter sw;


                // append is false, so an existing file with the same stamp is overwritten. The
                // file is written as UTF-8.
                sw = new StreamWriter(htmlFilePath, false, Encoding.UTF8);
                // The written HTML has every block-display fragment switched to hidden, whichever
                // msgType was used above.
                string htmlText = mergedReport.ToString().Replace("style=\"display: block\">", "style=\"display: none\">");
                sw.Write(htmlText);
                sw.Flush();
                sw.Close();

                // Example: IDs 7 and 9 give "7,9". The check below turns a result made only of
                // spaces and commas into an empty string.
                string calls_in_exel = string.Join(",", lstCallId.ToArray());

                if (calls_in_exel.Replace(" ", "").Replace(",", "").Length == 0)
                {
                    calls_in_exel = "";
                }

                // fromCall and toCall are 0, so calls are selected only by the joined ID list.
                var excelPath = CreateExcelNew(path_excel, CurrentCustomer.ID, ServicesTempFilesPath, 0, 0, calls_in_exel);


                // A non-empty return means a workbook was produced. Its path is then joined to the
                // HTML path with "#", as in "a.htm#a.xlsx", and the message value is "File Path: "
                // followed by that.
                if (!string.IsNullOrEmpty(excelPath))
                {
                    htmlFilePath = htmlFilePath + "#" + path_excel;
                }

                newMessageQueue.MsgValue = "File Path: " + htmlFilePath;

                // The contact entry points back to the message through its MessagesQueue property.
                // It is an email addressed to sendTo, starts with status New, and uses Added as
                // its time.
                ContactMessagesQueue newContactMessageQueue = new ContactMessagesQueue();
                newContactMessageQueue.MessagesQueue = newMessageQueue;
                newContactMessageQueue.ContactType = (int)ContactTypes.Email;
                newContactMessageQueue.SendTo = sendTo;
                newContactMessageQueue.StatusID = (int)StatusTypes.New;
                newContactMessageQueue.StatusDesc = "New";
                newContactMessageQueue.LastUpdate = newMessageQueue.Added.Value;
                newContactMessageQueue.SmsCount = null;
            }

            return newMessageQueue;
        }

    

        /// <summary>
        /// Builds a table with the fixed five columns, merges in the rows loaded for listCalls, and
        /// sorts them by FormID, CallScriptID and CallID. The result goes to the NPOI-based
        /// exporter. The returned string is whatever CreateExelRound2_NPOI returns;
        /// GenerateMessageQueueToFaxAndMail treats null or empty as no workbook.
        /// </summary>
        private string CreateExcelNew(string pathExel, int customerId, string temp, int fromCall, int toCall, string listCalls)
        {
            List<int> make_exel = new List<int>();

            DataTable dtEx = new DataTable();

            dtEx.Columns.Add("CallID", typeof(int));
            dtEx.Columns.Add("FormID", typeof(int));
            dtEx.Columns.Add("FormName", typeof(string));
            dtEx.Columns.Add("CallScriptID", typeof(int));
            dtEx.Columns.Add("ExelString", typeof(string));

            DataTable loadedCalls = GetCallForExelDist(customerId, listCalls, fromCall, toCall);
          

            if (loadedCalls.Rows.Count > 0)
            {
                int CurrentCallIDD = Convert.ToInt32(loadedCalls.Compute("max(CallID)", string.Empty));


                 try
                {
                    // MissingSchemaAction.Add keeps extra columns from the loaded table. A merge
                    // error is swallowed, and the export goes on with whatever dtEx holds.
                    dtEx.Merge(loadedCalls, false, MissingSchemaAction.Add);


                }
                 catch (Exception ex) { var m=ex.Message; }

            }

            // Setting Sort on the DefaultView and calling ToTable gives a new table in that order.
            // An empty dtEx yields an empty table with the same columns.
            DataView sortedView = dtEx.DefaultView;
            sortedView.Sort = "FormID,CallScriptID,CallID";
            DataTable sortedCalls = sortedView.ToTable();



            string str_err="";
            ExcelExportService exporter = new ExcelExportService(this.sqlProviders, null, null);

            return exporter.CreateExelRound2_NPOI(sortedCalls, ref str_err, pathExel, customerId, temp);
        }

        /// <summary>
        /// Writes a workbook at pathExel only if no file exists there; otherwise it returns "".
        /// Each distinct FormID gets a worksheet. Each call's ExelString is JSON for a table of
        /// cells with a 1-based ID column, QuestionText and CallDetails. Returns pathExel after a
        /// successful save and "" otherwise. str_err is set only when saving fails.
        /// </summary>
        public  string CreateExelRound2(DataTable dtEx, ref string str_err, string pathExel, int customerID, string serviceTempFilesPath)
        {
            string status = "";
            string currentFormName = "";
            string currentCallString;

            string date = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss:FFF");
            date = date.Replace(":", "-");
            date = date.Replace("/", "-");
            date = date.Replace(" ", "-");
            bool newCallTitle = false;

            try
            {
                string log_type = "Information";
                // Progress entries go through the shared sqlProviders field, so its connection
                // string must already be set.
                sqlProviders.SetLogsQueueService("-1", log_type, "Email", "CreateExelRound 1;CustomerID=" + customerID, "",
                    "");


                if (!Directory.Exists(serviceTempFilesPath + Path.DirectorySeparatorChar + customerID))
                {
                    Directory.CreateDirectory(serviceTempFilesPath + Path.DirectorySeparatorChar + customerID);
                }
           

                if (!File.Exists(pathExel))
                {
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, "Email", "CreateExelRound 1-1;CustomerID=" + customerID, "",
                        "");

                    Excel.Application xlApp = null;
                    Excel.Workbook xlWorkBook = null;
                    Excel.Worksheet xlWorkSheet = null;

                    // The workbook comes back with a single sheet named "Sheet1", which
                    // GetSheetExcel can rename for the first form.
                    CreateAppExel(ref xlApp, pathExel, ref xlWorkBook, ref xlWorkSheet, customerID);


                    #region CreateExel

                    
                    object misValue = Missing.Value;
                    int lastColumnCount = -1;
                  
                    DataView dv1 = new DataView(dtEx);
                    DataTable distinctValuesFormID = new DataTable();
                    // ToTable(true, "FormID") keeps one row for each distinct FormID, so each form
                    // is handled once.
                    distinctValuesFormID = dv1.ToTable(true, "FormID");
                    int FormID = 0;
                    int rowCallScriptID = 0;
                    int countRowsInTable = 0;
                    int callScriptID = 0;
                    bool isCallInserted = false;
                    foreach (DataRow row in distinctValuesFormID.Rows)
                    {
                        // Per-form state is reset here. lastColumnCount = -1 forces a header
                        // before the form's first call, and countRowsInTable restarts at row 0 on
                        // the form's sheet.
                        FormID = Input.Num(row["FormID"]);
                        rowCallScriptID = 0;
                        currentFormName = "";
                        countRowsInTable = 0;
                        lastColumnCount = -1;

                        // Field<int> throws InvalidCastException if FormID or CallScriptID is
                        // DBNull. Rows are ordered by script, then call, so calls of one script
                        // sit together.
                        DataTable formRows = dtEx.AsEnumerable().Where(row1 => row1.Field<int>("FormID") == FormID).OrderBy(row1 => row1.Field<int>("CallScriptID")).ThenBy(row1 => row1.Field<int>("CallID")).CopyToDataTable<DataRow>();

                        if (formRows.Rows.Count > 0)
                        {
                            isCallInserted = false;
                            currentFormName = Input.Str(formRows.Rows[0]["FormName"]).Trim();
                            // The header test below compares against this value, so it is seeded
                            // from the form's first row.
                            callScriptID = Input.Num(formRows.Rows[0]["CallScriptID"]);

                            xlWorkSheet = null;
                            // Picks or creates the sheet named after the form. Forms whose names
                            // match after trimming write into one sheet.
                            GetSheetExcel(ref xlWorkBook, ref xlWorkSheet, currentFormName);


                            // arrayAllCalls buffers data rows until a header or the form's end
                            // flushes them. arrayCallsTitles holds one header row.
                            string[,] arrayAllCalls = new string[0, 0];
                            string[,] arrayCallsTitles = new string[0, 0];


                            foreach (DataRow row1 in formRows.Rows)
                            {
                                DataTable dt = new DataTable();
                                DataRow maxIdRow;

                                bool writeTitle = true;
                                string jsonCallStringExel = Input.Str(row1["ExelString"]);
                               
                              

                                rowCallScriptID = Input.Num(row1["CallScriptID"]);

                                try
                                {
                                    // If parsing fails, dt keeps the empty table created above.
                                    // The call then has no rows and is skipped at the check below.
                                    dt = JsonConvert.DeserializeObject<DataTable>(jsonCallStringExel);

                                    if (dt.Rows.Count > 0)
                                    {

                                        dt.AsEnumerable().OrderByDescending(r => r.Field<long>("ID")).CopyToDataTable();
                                        // Field<long> is used because Json.NET gives integer JSON
                                        // values an Int64 column. Any other ID type makes this
                                        // throw, and the catch logs it.
                                        maxIdRow = dt.AsEnumerable().OrderByDescending(r => r.Field<long>("ID")).CopyToDataTable().Rows[0];

                                        dt.NewRow();
                                        SqlProviders.setValue<long>(maxIdRow, "ID", 0);
                                        SqlProviders.setValue<string>(maxIdRow, "ExelColumnID", "");
                                      

                                        if (newCallTitle)
                                        {
                                            SqlProviders.setValue<int>(row1, "FormID", 0);
                                        }

                                     
                                       
                                    }
                                }
                                catch (Exception ex)
                                {

                                    this.SetLog(false, "CreateExelRound JsonConvert:FormID=" + FormID+";CallScriptID="+ rowCallScriptID + ";ex.Message=" + ex.Message.ToString());

                                }

                                // countCellHeader is the call's question count. Each JSON row is
                                // one question, and its ID is the target column.
                                if (dt.Rows.Count > 0)
                                {

                                    var countCellHeader = dt.Rows.Count;

                                    // A header is written for the first call in the form, a
                                    // change of script, or a change of question count. Example:
                                    // calls of one script with 5, 5 and 7 questions give a header
                                    // before the first and before the third only.
                                    if (lastColumnCount == -1 || rowCallScriptID != callScriptID || lastColumnCount != countCellHeader)
                                    {
                                        writeTitle = true;
                                        lastColumnCount = countCellHeader;
                                        callScriptID = rowCallScriptID;

                                    }
                                    else
                                    {
                                        writeTitle = false;
                                    }


                                    if (writeTitle)
                                    {

                                        // Buffered rows from the previous block are written before
                                        // the new header so the sheet keeps header-then-data
                                        // order. Trace: from row 0, a header goes to row 1 and two
                                        // calls to rows 2–3, leaving the counter at 4. The next
                                        // header then goes to row 5, so row 4 stays blank.
                                        InsertCallsIntoExel(ref arrayAllCalls, ref countRowsInTable, ref xlWorkSheet, ref isCallInserted);

                                        countRowsInTable = countRowsInTable + 1;
                                        arrayCallsTitles = new string[1, countCellHeader];

                                        try
                                        {
                                            foreach (DataRow rowx in dt.Rows)
                                            {
                                                // ID is 1-based, so IDs 1..5 fill indexes 0..4. An
                                                // ID above the question count throws
                                                // IndexOutOfRangeException; that is logged and the
                                                // header is not written.
                                                var ix = Input.Num(rowx["ID"]) - 1;
                                                var valstr = Input.Str(rowx["QuestionText"]);
                                                arrayCallsTitles[0, ix] = valstr;
                                            }


                                           

                                            var firstCell = xlWorkSheet.Cells[countRowsInTable, 1];
                                            var lastCell = xlWorkSheet.Cells[countRowsInTable, countCellHeader];

                                            Excel.Range titleRange = xlWorkSheet.get_Range(firstCell, lastCell);
                                            // Assigning a 2-D array to Value2 writes the whole row
                                            // in one COM call rather than cell by cell.
                                            titleRange.Value2 = arrayCallsTitles;
                                            titleRange.Interior.Color = System.Drawing.Color.Yellow.ToArgb();
                                            titleRange.Borders.Color = System.Drawing.Color.Black.ToArgb();
                                            titleRange.Font.Bold = true;
                                            titleRange.Font.Color = System.Drawing.Color.Blue.ToArgb();
                                            titleRange.VerticalAlignment = Excel.XlVAlign.xlVAlignTop;
                                            titleRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                            titleRange.EntireColumn.AutoFit();
                                        }
                                        catch (Exception ex)
                                        {
                                            this.SetLog(false, "CreateExelRound Insert Title of Form to Exel;ex.Message=" + ex.Message.ToString());
                                        }
                                     
                                    }

                                    // Adds one row, keeping earlier rows. The buffer is flushed
                                    // whenever the width changes, so every buffered row has
                                    // countCellHeader columns.
                                    ResizeBidimArrayWithElements<string>(ref arrayAllCalls, arrayAllCalls.GetLength(0) + 1, countCellHeader);

                                    foreach (DataRow rowy in dt.Rows)
                                    {
                                        // Each answer goes to column ID-1 of the newest row, so
                                        // answers land in their question's column whatever their
                                        // JSON order.
                                        arrayAllCalls[arrayAllCalls.GetLength(0) - 1, Input.Num(rowy["ID"]) - 1] = Input.Str(rowy["CallDetails"]);
                                    }

                                }

                            }//end foreach call

                            // Flushes the form's last block, because only header changes flush
                            // inside the loop.
                            InsertCallsIntoExel(ref arrayAllCalls, ref countRowsInTable, ref xlWorkSheet, ref isCallInserted);
                        }//end if formRows!=0
                    }
                    try
                    {
                        // If no block was ever written, nothing is saved and status stays "".
                        if (isCallInserted)
                        {


                            foreach (Microsoft.Office.Interop.Excel.Worksheet currentSheetSave in xlWorkBook.Application.Worksheets)
                            {
                                ((Excel.Range)currentSheetSave.Columns[5, Type.Missing]).EntireColumn.Delete(Missing.Value);
                                ((Excel.Range)currentSheetSave.Columns[6, Type.Missing]).EntireColumn.Delete(Missing.Value);
                                ((Excel.Range)currentSheetSave.Columns[6, Type.Missing]).EntireColumn.Delete(Missing.Value);
                                ((Excel.Range)currentSheetSave.Columns[6, Type.Missing]).EntireColumn.Delete(Missing.Value);
                            }


                            // xlOpenXMLWorkbook saves as .xlsx, matching the extension chosen in
                            // GenerateMessageQueueToFaxAndMail.
                            xlWorkBook.SaveAs(pathExel, Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Excel.XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue, misValue, misValue);

                            status = pathExel;
                        }
                    }
                    catch (Exception ex)
                    {
                        SetLog(false, "CreateExelRound,newCallTitle=true,cath3:FormID=" + FormID + ";FormName=" + currentFormName + ";CallScriptID=" + rowCallScriptID + ";ex.Message=" + ex.Message.ToString());
                        str_err = ex.Message;
                        status = "";
                    }

                    #endregion

                    // Closes without saving again, quits Excel and releases the COM objects after
                    // the save attempt.
                    CloseExel(ref xlApp, ref xlWorkBook, ref xlWorkSheet);
                }
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateExelRound,cath first:pathExel=" + pathExel + ";CustomerID=" + customerID + ";ex.Message=" + ex.Message.ToString());
            }
            return status;
        }
        /// <summary>
        /// Only calls with type_mess false are written, so log_type is always "Error" here.
        /// Example: "x" is stored as "Exel Admin Error=x" through sp_set_logs. A fresh provider is
        /// built each time, so logging does not depend on the sqlProviders field.
        /// </summary>
        private void SetLog(bool type_mess, string mess_desc)
        {
            if (!type_mess) //priniti samo greshki v log databaza 
            {
                String log_type = (type_mess) ? "Information" : "Error";

                SqlProviders sqlProviders = new SqlProviders();
                sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

                var parameters = new ListDictionary
                    { 
                        { "@mess_desc", "Exel Admin " + log_type + "=" + mess_desc },
                    };


                sqlProviders.LoadFromSql("sp_set_logs", parameters);
            }
        }

        string log_type = "Information";
        /// <summary>
        /// Shared by CreateExelRound2 logging, GetSheetExcel4Mail and the exporter in
        /// CreateExcelNew. Its connection string is assigned only in
        /// GenerateMessageQueueToFaxAndMail.
        /// </summary>
        SqlProviders sqlProviders = new SqlProviders();

        /// <summary>
        /// Tries three ways to find a sheet. First it looks for an existing sheet whose name
        /// matches once "..." is stripped. Next it renames a sheet whose name still contains
        /// "Sheet". Last it adds a new sheet before the first. On return, xlWorkSheet is the chosen
        /// sheet.
        /// </summary>
        private void GetSheetExcel(ref Microsoft.Office.Interop.Excel.Workbook xlWorkBook, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet, string FormName)
        {
            string currentName = "";
            bool formNameIsEquals = false;
            for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
            {
                xlWorkSheet = xlWorkBook.Worksheets[i];
                currentName = xlWorkSheet.Name;
                if (FormName.Replace("...", "") == currentName.Replace("...", ""))
                {
                    formNameIsEquals = true;
                    break;
                }
            }

            if (!formNameIsEquals)
            {
                // Names longer than 27 characters become 27 characters plus "...", which is 30
                // characters and within Excel's 31-character sheet-name limit.
                FormName = FormName.Trim().Length > 27 ? FormName.Substring(0, 27) + "..." : FormName.Trim();
                for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
                {
                    xlWorkSheet = xlWorkBook.Worksheets[i];
                    currentName = xlWorkSheet.Name;

                    // A rename rejected by Excel, for example for a duplicate or invalid name, is
                    // logged, and the loop tries the next default-named sheet.
                    if (currentName.IndexOf("Sheet") != -1)
                    {
                        try
                        {
                            xlWorkSheet.Name = FormName;
                            formNameIsEquals = true;
                        }
                        catch (Exception ex)
                        {
                            SetLog(false, "GetSheetExcel,cath1:FormName=" + FormName + ";ex.Message=" + ex.Message.ToString());
                            continue;
                        }
                        break;//izlizame ot cikala
                    }
                }
            }
            if (!formNameIsEquals)
            {
                Excel.Sheets sheets = null;
                sheets = xlWorkBook.Sheets;
                try
                {
                    // If adding or naming fails, the error is logged and xlWorkSheet keeps
                    // whatever sheet it last referenced.
                    xlWorkSheet = sheets.Add(sheets[1], Type.Missing, Type.Missing, Type.Missing);
                    xlWorkSheet.Name = FormName;
                }
                catch (Exception ex)
                {
                    SetLog(false, "GetSheetExcel,cath2:FormName=" + FormName + ";ex.Message=" + ex.Message.ToString());
                }

            }

        }

        /// <summary>
        /// Starts Excel and retries once if the first start failed. If both fail, xlApp stays null,
        /// Workbooks.Add throws, and CreateExelRound2's outer catch handles it. The new workbook is
        /// reduced to one sheet named "Sheet1".
        /// </summary>
        private void CreateAppExel(ref Excel.Application xlApp, string pathExel, ref Excel.Workbook xlWorkBook, ref Excel.Worksheet xlWorkSheet, int CustomerID)
        {
            object misValue = Missing.Value;

            try
            {
                xlApp = new Excel.Application();
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateAppExel,cath 1 new Excel.Application():pathExel=" + pathExel + ";CustomerID=" + CustomerID + ";ex.Message=" + ex.Message.ToString());
            }

            if (xlApp == null)
            {
                try
                {
                    releaseObject(xlApp, "xlApp");

                    xlApp = new Excel.Application();
                }
                catch (Exception ex)
                { 
                    this.SetLog(false, "CreateAppExel,cath 2 new Excel.Application():pathExel=" + pathExel + ";CustomerID=" + CustomerID + ";ex.Message=" + ex.Message.ToString());
                }
            }

            xlWorkBook = xlApp.Workbooks.Add(misValue);
            try
            {
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1];
                xlWorkSheet.Name = "Sheet1";
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateAppExel,cath get sheet:pathExel=" + pathExel + ";CustomerID=" + CustomerID + ";ex.Message=" + ex.Message.ToString());
            }
            try
            {
                // Deletes from the highest index down to 2, so the indexes still to be deleted do
                // not shift.
                for (int i = xlWorkBook.Worksheets.Count; i > 1; i--)
                {
                    ((Excel.Worksheet)xlWorkBook.Sheets[i]).Delete();
                }
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateAppExel,cath delete sheet:pathExel=" + pathExel + ";CustomerID=" + CustomerID + ";ex.Message=" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// ReleaseComObject decrements the runtime wrapper's reference count. Setting obj to null
        /// clears only this parameter copy, not the caller's variable. GC.Collect runs in finally
        /// even for a null object.
        /// </summary>
        private void releaseObject(object obj, string name_release)
        {
            try
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
                this.SetLog(false, "releaseObject cath :name_release=" + name_release + ";ex.Message=" + ex.Message.ToString());
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// An empty buffer does nothing. Otherwise rows go from the row after lastRowWrited, and
        /// the counter ends one past the last data row. Example: counter 1 with 2 rows writes rows
        /// 2–3 and leaves 4. After a write the buffer is reset and isCallInserted is set. A failed
        /// write drops the buffer and logs the error.
        /// </summary>
        private void InsertCallsIntoExel(ref string[,] data_calls, ref int lastRowWrited, ref Excel.Worksheet xlWorkSheet, ref bool isCallInserted)
        {

            var countCalls = data_calls.GetLength(0);
            try
            {
                if (countCalls > 0)
                {
                    lastRowWrited = lastRowWrited + 1;

                    var firstCell = xlWorkSheet.Cells[lastRowWrited, 1];
                    lastRowWrited = lastRowWrited + data_calls.GetLength(0);
                    var lastCell = xlWorkSheet.Cells[lastRowWrited - 1, data_calls.GetLength(1)];

                    Excel.Range dataRange = xlWorkSheet.get_Range(firstCell, lastCell);

                    dataRange.Value2 = data_calls;

                    dataRange.VerticalAlignment = Excel.XlVAlign.xlVAlignTop;
                    dataRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                    dataRange.EntireColumn.AutoFit();
                    data_calls = new string[0, 0];
                    isCallInserted = true;
                }
            }
            catch (Exception ex)
            {
                data_calls = new string[0, 0];
                SetLog(false, "InsertCallsIntoExel();ex.Message=" + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Array.Copy treats a 2-D array as flat row-major storage, so row i starts at i*cols.
        /// Example: growing 2×5 to 3×5 copies ten values and leaves the new row null. An empty
        /// original is first replaced by 0×cols so the column counts match. Any exception leaves
        /// original unchanged.
        /// </summary>
        private static void ResizeBidimArrayWithElements<T>(ref T[,] original, int rows, int cols)
        {
            try
            {

                if (original.GetLength(0) == 0)
                {

                    original = new T[0, cols];
                }
                var newArray = new T[rows, cols];
                int minRows = Math.Min(original.GetLength(0), newArray.GetLength(0));

                int minCols = Math.Min(original.GetLength(1), newArray.GetLength(1));
                for (int i = 0; i < minRows; i++)
                {
                    Array.Copy(original, i * original.GetLength(1), newArray, i * newArray.GetLength(1), minCols);

                }
                original = newArray;

            }
            catch (Exception ex)
            { }
        }
        
        #region Generate Exel 4 Mail

        /// <summary>
        /// Same three-step sheet lookup as GetSheetExcel, but names must match exactly, with no
        /// truncation. Failures go to SetLogsQueueService on the shared provider.
        /// </summary>
        private void GetSheetExcel4Mail(ref Microsoft.Office.Interop.Excel.Workbook xlWorkBook, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet, string FormName)
        {
            string currentName = "";
            bool formNameIsEquals = false;
            for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
            {
                xlWorkSheet = xlWorkBook.Worksheets[i];
                currentName = xlWorkSheet.Name;
                if (FormName == currentName)
                {
                    formNameIsEquals = true;
                    break;
                }
            }

            if (!formNameIsEquals)
            {
                for (int i = 1; i <= xlWorkBook.Worksheets.Count; i++)
                {
                    xlWorkSheet = xlWorkBook.Worksheets[i];
                    currentName = xlWorkSheet.Name;

                    if (currentName.IndexOf("Sheet") != -1)
                    {
                        try
                        {
                            xlWorkSheet.Name = FormName;
                            formNameIsEquals = true;
                        }
                        catch (Exception ex)
                        {
                            string log_type = "Error";
                            sqlProviders.SetLogsQueueService("-1", log_type, "Email", "GetSheetExcel,cath1:FormName=" + FormName + ";", ex.Message.ToString(), "");
                            continue;
                        }
                        break;//izlizame ot cikala
                    }
                }
            }
            if (!formNameIsEquals)
            {
                Excel.Sheets sheets = null;
                sheets = xlWorkBook.Sheets;
                try
                {
                    xlWorkSheet = sheets.Add(sheets[1], Type.Missing, Type.Missing, Type.Missing);
                    xlWorkSheet.Name = FormName;
                }
                catch (Exception ex)
                {
                    string log_type = "Error";
                    sqlProviders.SetLogsQueueService("-1", log_type, "Email", "GetSheetExcel,cath2:FormName=" + FormName + ";", ex.Message.ToString(), "");
                }
            }

        }

        #endregion

        /// <summary>
        /// Closes the workbook without saving, quits Excel, then releases the sheet, workbook and
        /// application. Each step has its own catch so a failure still lets the later steps run.
        /// </summary>
        private void CloseExel(ref Excel.Application xlApp, ref Excel.Workbook xlWorkBook, ref Excel.Worksheet xlWorkSheet)
        {

            object misValue = Missing.Value;
            try
            {
                xlWorkBook.Close(false, misValue, misValue);
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateExelRound xlWorkBook.Close ex.Message=" + ex.Message.ToString());
            }

            try
            {
                xlApp.Quit();
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateExelRound xlApp.Quit() ex.Message=" + ex.Message.ToString());
            }
          
            try
            {
                releaseObject(xlWorkSheet, "xlWorkSheet");
                releaseObject(xlWorkBook, "xlWorkBook");
                releaseObject(xlApp, "xlApp");
            }
            catch (Exception ex)
            {
                this.SetLog(false, "CreateExelRound releaseObject ex.Message=" + ex.Message.ToString());
            }
        }

    }
}
