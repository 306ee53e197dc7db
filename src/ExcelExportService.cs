/*
 * Builds an .xlsx report with NPOI from a DataTable of call rows, with one worksheet per FormID.
 * Each row's ExelString holds JSON for a small table of question texts and answers. The two export
 * methods parse that JSON and write a title row of questions whenever the call script or the
 * question count changes. They buffer the answer rows in a string matrix that
 * InsertCallsIntoExcel_NPOI flushes under that title. A shared lastRowWrited index, reset for each
 * form, tells each block where to start. After a form is written, fixed columns are removed and
 * widths refitted, and the file is saved only when some answer row was written.
 */
using CallBizDTO;
using CallBizDTO.BLL.IO;
using HelperCommon;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;

namespace DorvoFen
{
    public class ExcelExportService
    {
        private const int ConstManageSmsEndClientDetailsID = 44;
        private readonly SqlProviders sqlProviders;
        private string log_type = "Information";
        private readonly Dictionary<int, bool> _SmsSendedState = new Dictionary<int, bool>();
        private List<int> _EndClientForms = new List<int>();

        /// <summary>
        /// Stores the references passed in. The dictionary and list are assigned, not copied, so
        /// later changes made by the caller through the same objects are seen here.
        /// </summary>
        public ExcelExportService(
            SqlProviders sqlProviders,
            Dictionary<int, bool> SmsSendedState,
            List<int> EndClientForms)
        {
            this.sqlProviders = sqlProviders;
            _EndClientForms = EndClientForms;
            _SmsSendedState = SmsSendedState;
        }

        #region Period Service

        /// <summary>
        /// NPOI: Create one sheet (worksheet) per Form (by FormName if exists).
        /// Inside each sheet, keep writing blocks under each other.
        /// pathExcel must be full file path ending with .xlsx
        /// </summary>
        public string CreateExcelRound_NPOI(System.Data.DataTable dtEx, ref string str_err, string pathExcel, int customerID, string serviceTempFilesPath)
        {
            // Returns pathExcel when the file already exists or was written by this call. Returns
            // an empty string when no answer row was written for any form, or when an exception
            // ends the export; only that last case sets str_err.
            string result = "";
            string log_type = "Information";
            bool addSmsSentColumn = false;
            try
            {
                sqlProviders.SetLogsQueueService("-1", log_type, "Email",
                    "CreateExelRound 1;CustomerID=" + customerID.ToString(), "", "");

                // The per-customer folder is created under serviceTempFilesPath, but the workbook
                // itself is written to pathExcel exactly as the caller passes it.
                string customerIDfolderPath = serviceTempFilesPath + System.IO.Path.DirectorySeparatorChar + customerID.ToString();
                if (!System.IO.Directory.Exists(customerIDfolderPath))
                {
                    System.IO.Directory.CreateDirectory(customerIDfolderPath);
                }

                // An existing file is returned as it is, without being rebuilt, so repeat calls
                // for the same path reuse the first export.
                if (System.IO.File.Exists(pathExcel))
                {
                    return pathExcel;
                }

                sqlProviders.SetLogsQueueService("-1", log_type, "Email",
                    "CreateExelRound 1-1;CustomerID=" + customerID.ToString(), "", "");

                // NPOI workbook
                IWorkbook wb = new XSSFWorkbook();
                // Placeholder sheet. GetOrCreateSheet_NPOI renames it for the first form, because
                // its name contains "Sheet" and it holds no rows yet.
                ISheet sheet = wb.CreateSheet("Sheet1");

                // ====== Styles ======
                ICellStyle titleStyle = CreateTitleStyle(wb);
                ICellStyle dataStyle = CreateDataStyle(wb);

                // ---- Logic: iterate by FormID -> CallScriptID/CallID grouping
                DataView dv = new DataView(dtEx);
                // ToTable with distinct set to true keeps one row per FormID, so each form is
                // processed once and gets one sheet.
                DataTable formsDistinct = dv.ToTable(true, "FormID");

                // lastRowWrited is the 0-based index of the last row written on the current sheet.
                // -1 means the sheet is still empty, and GetNextRowIndex then starts at row 0.
                int lastRowWrited = -1;
                int currFormID = 0;
                int currentCallScriptID = 0;
                int prevCallScriptID = 0;
                bool isCallInserted = false;
                bool isAnyCallInserted = false;

                foreach (DataRow row in formsDistinct.Rows)
                {
                    currFormID = Input.Num(row["FormID"]);
                    currentCallScriptID = 0;
                    prevCallScriptID = 0;
                    // Reset for each form because each form writes to its own sheet, so its first
                    // title lands on row 0 and the script comparison starts fresh.
                    lastRowWrited = -1;

                    // Sorting by CallScriptID, then CallID, puts all calls of one script next to
                    // each other, so a script gets one title row followed by its calls in CallID
                    // order. Field<int> needs these columns typed as int and not null; otherwise
                    // it throws and the outer catch ends the whole export.
                    var formRows = dtEx.AsEnumerable()
                        .Where(rowx => rowx.Field<int>("FormID") == currFormID)
                        .OrderBy(rowx => rowx.Field<int>("CallScriptID"))
                        .ThenBy(rowx => rowx.Field<int>("CallID"))
                        .CopyToDataTable();

                    if (formRows.Rows.Count == 0) continue;

                    string FormName = Input.Str(formRows.Rows[0]["FormName"]).Trim();
                    // A blank FormName still yields a distinct sheet name; for example, FormID 12
                    // gives "Form_12".
                    if (FormName.Length == 0) FormName = "Form_" + currFormID.ToString();

                    // ★ One sheet per form
                    sheet = GetOrCreateSheet_NPOI(wb, FormName);

                    // -1 forces a title before the form's first call. data_calls buffers the
                    // answer rows for the current title, one row per call, while data_questions
                    // holds the single title row.
                    int lastColumnCount = -1;
                    string[,] data_calls = new string[0, 0];
                    string[,] data_questions = new string[0, 0];

                    foreach (DataRow FormRow in formRows.Rows)
                    {
                        bool writeTitle = true;
                        DataTable callResultTable = new DataTable();
                        
                        string resultExelString = Input.Str(FormRow["ExelString"]);
                        currentCallScriptID = Input.Num(FormRow["CallScriptID"]);
                        try
                        {
                            // The JSON must deserialize to a table with ID, QuestionText and
                            // CallDetails columns: one row per question, where ID is the 1-based
                            // column that the question and its answer go to.
                            callResultTable = JsonConvert.DeserializeObject<DataTable>(resultExelString);
                            
                            if (callResultTable != null && callResultTable.Rows.Count > 0)
                            {
                                if (addSmsSentColumn)
                                {
                                    int formIdFromRow = SqlProviders.setValue<int>(FormRow, "FormID", 0);
                                    if (_EndClientForms.Count(p => p == formIdFromRow) > 0)
                                    {
                                        DataRow maxRow = callResultTable.AsEnumerable().OrderByDescending(r => r.Field<long>("ID")).FirstOrDefault();
                                        long maxKey = SqlProviders.setValue<long>(maxRow, "ID", 0);

                                        const string constQuestionText = "האם נשלח מסרון לפונה";
                                        string smsSentText = string.Empty;
                                        int callId = SqlProviders.setValue<int>(FormRow, "Callid", 0);
                                        if (_SmsSendedState.ContainsKey(callId))
                                            smsSentText = _SmsSendedState[callId] ? "כן" : "לא";

                                        DataRow newRow = callResultTable.NewRow();
                                        newRow["ID"] = maxKey + 1;
                                        newRow["QuestionText"] = constQuestionText;
                                        newRow["CallDetails"] = smsSentText;

                                        callResultTable.Rows.Add(newRow);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // When DeserializeObject throws, callResultTable keeps the empty table
                            // created above, so count_rows_data is 0 and the call adds nothing to
                            // the sheet.
                            SetLog(false, "CreateExelRound_NPOI JsonConvert:FormID=" + currFormID.ToString()
                                + ";CallScriptID=" + currentCallScriptID.ToString() + ";ex.Message=" + ex.Message);
                        }
                        
                        // DeserializeObject can return null, for example for the JSON text null,
                        // which is counted as zero questions.
                        int count_rows_data = callResultTable != null ? callResultTable.Rows.Count : 0;
                        if (count_rows_data > 0)
                        {
                            // A new header is written when the CallScriptID or the column count
                            // changes, so each script's answers sit under its own question texts.
                            if (lastColumnCount == -1 ||
                                currentCallScriptID != prevCallScriptID
                                || lastColumnCount != count_rows_data)
                            {
                                // Records the group this title belongs to, so the following calls
                                // with the same script and the same question count append their
                                // rows under it.
                                writeTitle = true;
                                lastColumnCount = count_rows_data;
                                prevCallScriptID = currentCallScriptID;
                            }
                            else
                            {
                                writeTitle = false;
                            }

                            if (writeTitle)
                            {
                                // Before a new title, the calls buffered under the previous title
                                // are written out, so they sit between the two titles. With an
                                // empty buffer this call does nothing.
                                InsertCallsIntoExcel_NPOI(sheet, ref data_calls, ref lastRowWrited, ref isCallInserted, dataStyle, true);
                                // Sized to this call's question count. The previous title text can
                                // be dropped because it was already written to the sheet.
                                data_questions = new string[1, count_rows_data];

                                for (int j = 0; j < count_rows_data; j++)
                                {
                                    // IDs are 1-based column positions, so a row with ID 3 fills
                                    // column index 2. An ID outside 1..count_rows_data is dropped,
                                    // and a column that no row fills stays null and is written as
                                    // an empty cell.
                                    int rowId = Input.Num(callResultTable.Rows[j]["ID"]) - 1;
                                    if (rowId >= 0 && rowId < count_rows_data)
                                    {
                                        data_questions[0, rowId] = Input.Str(callResultTable.Rows[j]["QuestionText"]);
                                    }
                                }

                                // On an empty sheet the title goes to row 0; otherwise it goes to
                                // the row after the last one written. For example, after calls
                                // ending at row 7 it goes to row 8.
                                int idxTitle = GetNextRowIndex(ref lastRowWrited, true);
                                WriteMatrixToSheet(sheet, data_questions, idxTitle, 0);
                                ApplyStyleToRange(sheet, idxTitle, 0, idxTitle, count_rows_data - 1, titleStyle);
                                lastRowWrited = idxTitle;  // because we wrote exactly 1 row
                            }

                            // Adds one row to the buffer for this call. The width always matches
                            // the rows already buffered, because a change in count_rows_data
                            // forces a title, and the flush before that title empties the buffer.
                            ResizeBidimArrayWithElements(ref data_calls, data_calls.GetLength(0) + 1, count_rows_data);
                            for (int i = 0; i < count_rows_data; i++)
                            {
                                int rowId = Input.Num(callResultTable.Rows[i]["ID"]) - 1;
                                if (rowId >= 0 && rowId < count_rows_data)
                                {
                                    data_calls[data_calls.GetLength(0) - 1, rowId] = Input.Str(callResultTable.Rows[i]["CallDetails"]);
                                }
                            }

                        }
                    }// foreach

                    // Writes the calls still buffered under the form's last title.
                    InsertCallsIntoExcel_NPOI(sheet, ref data_calls, ref lastRowWrited, ref isCallInserted, dataStyle, true);

                    // recalculate all Allignment or Autofit
                    AutoLayoutSheetForReadability(sheet);
                    // Each removal shifts the later cells left, so these three calls drop the
                    // original 0-based columns 4, 6 and 7. After column 4 goes, index 5 holds
                    // original column 6; after that goes, index 5 holds original column 7. Autofit
                    // runs again afterwards because widths stay with column indexes while the
                    // cells move.
                    DeleteColumnRange(sheet, 4, 1);
                    DeleteColumnRange(sheet, 5, 1);
                    DeleteColumnRange(sheet, 5, 1);
                    AutoLayoutSheetForReadability(sheet);
                    // isCallInserted is not reset for each form, so once any form writes a call it
                    // stays true for all later forms.
                    if (isCallInserted == true)
                    {
                        isAnyCallInserted = true;
                    }
                } // foreach DataTable

                // Save only if data was actually inserted anywhere
                if (isAnyCallInserted == true)
                {
                    // FileMode.Create overwrites any file that appeared at pathExcel after the
                    // existence check at the start.
                    using (var fs = new System.IO.FileStream(pathExcel, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        wb.Write(fs);
                    }

                    result = pathExcel;
                }
            }
            catch (Exception e)
            {
                try
                {
                    // A failure while logging the stack trace is ignored, so the method still goes
                    // on to log the message and set str_err.
                    SetLog(false, "CreateExelRound_NPOI,cath first:pathExel=" + pathExcel + ";CustomerID=" + customerID.ToString() +
              ";ex.StackTrace=" + e.StackTrace);
                }
                catch { }

                SetLog(false, "CreateExelRound_NPOI,cath first:pathExel=" + pathExcel + ";CustomerID=" + customerID.ToString() +
                      ";ex.Message=" + e.Message);
                // Only this path fills str_err; an export that simply wrote no calls leaves it
                // untouched.
                str_err = e.Message;
                result = "";
            }
            return result;
        }

        /// <summary>
        /// NPOI: same per-form sheet behavior, but WITHOUT the addSmsSentColumn/ID/CallDetails logic.
        /// </summary>
        public string CreateExelRound2_NPOI(System.Data.DataTable dtEx, ref string str_err, string pathExel, int customerID, string serviceTempFilesPath)
        {
            // Follows the same steps and return contract as CreateExcelRound_NPOI. Here the parsed
            // JSON table is used exactly as it comes, and one more column is removed after each
            // form is written.
            string result = "";
            bool isAnyCallInserted = false;

            string log_type = "Information";
            try
            {
                sqlProviders.SetLogsQueueService("-1", log_type, "Email",
                    "CreateExelRound 1;CustomerID=" + customerID.ToString(), "", "");

                string customerIDfolderPath = serviceTempFilesPath + System.IO.Path.DirectorySeparatorChar + customerID.ToString();
                if (!System.IO.Directory.Exists(customerIDfolderPath))
                {
                    System.IO.Directory.CreateDirectory(customerIDfolderPath);
                }

                if (System.IO.File.Exists(pathExel))
                {
                    return pathExel;
                }

                sqlProviders.SetLogsQueueService("-1", log_type, "Email",
                    "CreateExelRound 1-1;CustomerID=" + customerID.ToString(), "", "");

                IWorkbook wb = new XSSFWorkbook();
                ISheet sheet = wb.CreateSheet("Sheet1");

                ICellStyle titleStyle = CreateTitleStyle(wb);
                ICellStyle dataStyle = CreateDataStyle(wb);

                DataView dv = new DataView(dtEx);
                DataTable formsDistinct = dv.ToTable(true, "FormID");

                int lastRowWrited = -1;
                int currFormID = 0;
                int currentCallScriptID = 0;
                int prevCallScriptID = 0;
                bool isCallInserted = false;

                foreach (DataRow row in formsDistinct.Rows)
                {
                    currFormID = Input.Num(row["FormID"]);
                    currentCallScriptID = 0;
                    prevCallScriptID = 0;
                    lastRowWrited = -1;

                    var formRows = dtEx.AsEnumerable()
                        .Where(rowx => rowx.Field<int>("FormID") == currFormID)
                        .OrderBy(rowx => rowx.Field<int>("CallScriptID"))
                        .ThenBy(rowx => rowx.Field<int>("CallID"))
                        .CopyToDataTable();

                    if (formRows.Rows.Count == 0) continue;

                    string FormName = Input.Str(formRows.Rows[0]["FormName"]).Trim();
                    if (FormName.Length == 0) FormName = "Form_" + currFormID.ToString();

                    sheet = GetOrCreateSheet_NPOI(wb, FormName);

                    int lastColumnCount = -1;
                    string[,] data_calls = new string[0, 0];
                    string[,] data_questions = new string[0, 0];

                    foreach (DataRow FormRow in formRows.Rows)
                    {
                        bool writeTitle = true;
                        DataTable callResultTable = new DataTable();

                        string resultExelString = Input.Str(FormRow["ExelString"]);
                        currentCallScriptID = Input.Num(FormRow["CallScriptID"]);
                        try
                        {
                            callResultTable = JsonConvert.DeserializeObject<DataTable>(resultExelString);
                        }
                        catch (Exception ex)
                        {
                            SetLog(false, "CreateExelRound2_NPOI JsonConvert:FormID=" + currFormID.ToString()
                                + ";CallScriptID=" + currentCallScriptID.ToString() + ";ex.Message=" + ex.Message);
                        }

                        int count_rows_data = callResultTable != null ? callResultTable.Rows.Count : 0;
                        if (count_rows_data > 0)
                        {
                            if (lastColumnCount == -1 ||
                                currentCallScriptID != prevCallScriptID
                                || lastColumnCount != count_rows_data)
                            {
                                writeTitle = true;
                                lastColumnCount = count_rows_data;
                                prevCallScriptID = currentCallScriptID;
                            }
                            else
                            {
                                writeTitle = false;
                            }

                            if (writeTitle)
                            {
                                InsertCallsIntoExcel_NPOI(sheet, ref data_calls, ref lastRowWrited, ref isCallInserted, dataStyle, true);
                                data_questions = new string[1, count_rows_data];

                                for (int j = 0; j < count_rows_data; j++)
                                {
                                    int rowId = Input.Num(callResultTable.Rows[j]["ID"]) - 1;
                                    if (rowId >= 0 && rowId < count_rows_data)
                                    {
                                        data_questions[0, rowId] = Input.Str(callResultTable.Rows[j]["QuestionText"]);
                                    }
                                }

                                int idxTitle = GetNextRowIndex(ref lastRowWrited, true);
                                WriteMatrixToSheet(sheet, data_questions, idxTitle, 0);
                                ApplyStyleToRange(sheet, idxTitle, 0, idxTitle, count_rows_data - 1, titleStyle);
                                lastRowWrited = idxTitle;
                            }

                            ResizeBidimArrayWithElements(ref data_calls, data_calls.GetLength(0) + 1, count_rows_data);
                            for (int i = 0; i < count_rows_data; i++)
                            {
                                int rowId = Input.Num(callResultTable.Rows[i]["ID"]) - 1;
                                if (rowId >= 0 && rowId < count_rows_data)
                                {
                                    data_calls[data_calls.GetLength(0) - 1, rowId] = Input.Str(callResultTable.Rows[i]["CallDetails"]);
                                }
                            }
                        }
                    }// foreach formRows

                    InsertCallsIntoExcel_NPOI(sheet, ref data_calls, ref lastRowWrited, ref isCallInserted, dataStyle, true);

                    // recalculate all Allignment or Autofit
                    AutoLayoutSheetForReadability(sheet);

                    // These four removals at these indexes drop the original 0-based columns 4, 6,
                    // 7 and 8, since each one shifts the later cells left by one.
                    DeleteColumnRange(sheet, 4, 1);
                    DeleteColumnRange(sheet, 5, 1);
                    DeleteColumnRange(sheet, 5, 1);
                    DeleteColumnRange(sheet, 5, 1);

                    AutoLayoutSheetForReadability(sheet);

                    if (isCallInserted == true)
                    {
                        isAnyCallInserted = true;
                    }
                } // foreach form

                // Save only if data was actually inserted anywhere
                if (isAnyCallInserted == true)
                {
                    using (var fs = new System.IO.FileStream(pathExel, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        wb.Write(fs);
                    }
                    result = pathExel;
                }
            }
            catch (Exception e)
            {
                SetLog(false, "CreateExelRound2_NPOI,cath first:pathExel=" + pathExel + ";CustomerID=" + customerID.ToString() +
                      ";ex.Message=" + e.Message);
                str_err = e.Message;
                result = "";
            }

            return result;
        }

        // Returns the next 0-based index to write a NEW block.
        // If lastRowWrited == -1 -> starts at 0
        // Otherwise -> lastRowWrited + 1
        private int GetNextRowIndex(ref int lastRowWrited, bool firstBlockCanStartAtZero)
        {
            // With lastRowWrited at -1 the result is 0 whether or not the flag is set, since -1 +
            // 1 is also 0. Otherwise the index moves up by one and is stored back, so 5 becomes 6.
            if (lastRowWrited < 0)
            {
                if (firstBlockCanStartAtZero)
                {
                    lastRowWrited = 0;
                    return lastRowWrited;
                }
            }
            lastRowWrited = lastRowWrited + 1;
            return lastRowWrited;
        }

        /// <summary>
        /// Writes the buffered call rows as one block right after lastRowWrited and styles them. It
        /// then moves lastRowWrited to the block's last row and empties the buffer. For example, a
        /// title at row 0 with three buffered rows fills rows 1 to 3 and leaves lastRowWrited at 3.
        /// </summary>
        private void InsertCallsIntoExcel_NPOI(ISheet sheet, ref string[,] data_calls, ref int lastRowWrited,
                                           ref bool isCallInserted, ICellStyle dataStyle,
                                           bool firstBlockCanStartAtZero)
        {
            int rows = data_calls.GetLength(0);
            // An empty buffer writes nothing and leaves both isCallInserted and lastRowWrited
            // unchanged.
            if (rows <= 0) return;

            int idx = GetNextRowIndex(ref lastRowWrited, firstBlockCanStartAtZero);

            WriteMatrixToSheet(sheet, data_calls, idx, 0);

            // recompute actual written rows (after write)
            int writtenRows = data_calls.GetLength(0);
            int Count_cols = data_calls.GetLength(1);
            ApplyStyleToRange(sheet, idx, 0, idx + writtenRows - 1, Count_cols - 1, dataStyle);

            // update lastRowWrited to the last actual written row
            lastRowWrited = idx + writtenRows - 1;

            // reset buffer
            data_calls = new string[0, 0];
            // Marks that at least one answer row reached the sheet; the export methods use this to
            // decide whether to save the workbook.
            isCallInserted = true;
        }

        private void WriteMatrixToSheet(ISheet sheet, string[,] data, int startRow, int startCol)
        {
            // data.Length is the total number of cells, so a matrix with zero rows or zero columns
            // writes nothing.
            if (data == null || data.Length == 0) return;

            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            for (int r = 0; r < rows; r++)
            {
                int rowIndex = startRow + r;

                // ✅ reuse existing row if it already exists
                IRow row = sheet.GetRow(rowIndex);
                if (row == null)
                    row = sheet.CreateRow(rowIndex);

                for (int c = 0; c < cols; c++)
                {
                    int colIndex = startCol + c;

                    // ✅ reuse existing cell if it already exists
                    ICell cell = row.GetCell(colIndex);
                    if (cell == null)
                        cell = row.CreateCell(colIndex);

                    // A null entry, left by an ID that no row supplied, becomes an empty string
                    // cell.
                    cell.SetCellValue(data[r, c] ?? string.Empty);
                }
            }
        }

        // ResizeBidimArray preserving elements
        private static void ResizeBidimArrayWithElements<T>(ref T[,] original, int rows, int cols)
        {
            try
            {
                // A buffer with no rows is replaced by one with the target width, so the copy
                // below sees zero rows and the result is simply a fresh rows by cols array.
                if (original.GetLength(0) == 0)
                {
                    original = new T[0 , cols];
                }
                var newarray = new T[rows, cols];
                int minRows = Math.Min(original.GetLength(0), rows);
                int minCols = Math.Min(original.GetLength(1), cols);

                for (int i = 0; i < minRows; i++)
                    Array.Copy(original, i * original.GetLength(1), newarray, i * newarray.GetLength(1), minCols);

                original = newarray;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Picks the worksheet for a form in three steps: first an empty sheet with the same name,
        /// then an empty sheet whose name contains "Sheet" (renamed), and otherwise a new sheet.
        /// </summary>
        private ISheet GetOrCreateSheet_NPOI(IWorkbook wb, string formNameInput)
        {
            string sheetName = (formNameInput ?? string.Empty).Trim();
            // Cutting to 27 characters and adding "..." gives at most 30 characters, within
            // Excel's 31-character limit for sheet names.
            if (sheetName.Length > 27)
            {
                sheetName = sheetName.Substring(0, 27) + "...";
            }

            if (string.IsNullOrWhiteSpace(sheetName))
                sheetName = "Sheet1";

            // Characters that sheet names may not hold, such as '/' or ':', become spaces.
            sheetName = WorkbookUtil.CreateSafeSheetName(sheetName);

            // existing sheet with same name -> reuse
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                var sh = wb.GetSheetAt(i);
                // The match ignores "...", so two long form names that share their first 27
                // characters match. Only a sheet that is still empty is reused, so an earlier
                // form's rows are never written over.
                if (sh.SheetName.Replace("...", "") == sheetName.Replace("...", "") && sh.PhysicalNumberOfRows == 0)
                {
                    return sh;
                }
            }

            // find any sheet that has "Sheet" in name -> rename and return it
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                var sh = wb.GetSheetAt(i);
                // An empty sheet whose name contains "Sheet", such as the placeholder, can be
                // reused by renaming it. A form's filled sheet keeps its name and rows.
                if (sh.SheetName.IndexOf("Sheet", StringComparison.OrdinalIgnoreCase) != -1 && sh.PhysicalNumberOfRows == 0)
                {
                    try
                    {
                        wb.SetSheetName(i, sheetName);
                        return sh;
                    }
                    catch (Exception ex)
                    {
                        SetLog(false, "GetSheetExcel_NPOI rename:FormName=" + sheetName + ";ex=" + ex.Message);
                        continue;
                    }
                }
            }

            // otherwise create new; a name an earlier form's sheet has gets a number, such as
            // "Orders (2)"
            string newName = sheetName;
            // The base name is cut to 25 characters so the suffix still fits the 31-character
            // limit; for n below 10, 25 characters plus the 4 of " (2)" give 29.
            for (int n = 2; wb.GetSheetIndex(newName) != -1; n++)
                newName = sheetName.Substring(0, Math.Min(sheetName.Length, 25)) + " (" + n + ")";
            return wb.CreateSheet(newName);
        }

        #endregion

        #region NPOI Helpers

        /// <summary>
        /// Builds the title-row style: bold 11-point red text on a solid cyan fill, thin black
        /// borders and centred text. A style belongs to the workbook, so the export methods build
        /// it once and every title cell shares it.
        /// </summary>
        private ICellStyle CreateTitleStyle(IWorkbook wb)
        {
            var style = wb.CreateCellStyle();

            // Font
            var font = wb.CreateFont();
            font.IsBold = true;
            font.FontHeightInPoints = 11;
            font.FontName = "Aptos Narrow";
            font.Color = IndexedColors.Red.Index;   // red text
            style.SetFont(font);

            // Cyan background
            var xStyle = (XSSFCellStyle)style;
            // The cast needs an XSSF workbook; a style taken from any other workbook type would
            // throw InvalidCastException here.
            xStyle.SetFillForegroundColor(new XSSFColor(System.Drawing.Color.FromArgb(0, 255, 255)));
            style.FillPattern = FillPattern.SolidForeground;

            // Borders
            style.BorderTop = BorderStyle.Thin;
            style.BorderBottom = BorderStyle.Thin;
            style.BorderLeft = BorderStyle.Thin;
            style.BorderRight = BorderStyle.Thin;
            style.TopBorderColor = IndexedColors.Black.Index;
            style.BottomBorderColor = IndexedColors.Black.Index;
            style.LeftBorderColor = IndexedColors.Black.Index;
            style.RightBorderColor = IndexedColors.Black.Index;

            // Horizontal center, vertical top
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Top;

            return style;
        }

        /// <summary>
        /// Style for answer cells: plain black 11-point text, aligned right and top, with wrapping
        /// on so long answers grow the row height instead of running into neighbouring cells.
        /// </summary>
        private ICellStyle CreateDataStyle(IWorkbook wb)
        {
            ICellStyle style = wb.CreateCellStyle();

            // Font
            IFont font = wb.CreateFont();
            font.IsBold = false;
            font.FontHeightInPoints = 11;
            font.FontName = "Aptos Narrow";
            font.Color = IndexedColors.Black.Index;
            style.SetFont(font);

            // Horizontal alignment = Right
            style.Alignment = HorizontalAlignment.Right;

            // Vertical alignment = Top
            style.VerticalAlignment = VerticalAlignment.Top;

            // WrapText = true
            style.WrapText = true;

            return style;
        }

        /// <summary>
        /// Both corners of the range are inclusive. Any missing row or cell is created, so the
        /// whole rectangle carries the style.
        /// </summary>
        private void ApplyStyleToRange(ISheet sheet, int r1, int c1, int r2, int c2, ICellStyle style)
        {
            for (int r = r1; r <= r2; r++)
            {
                var row = sheet.GetRow(r) ?? sheet.CreateRow(r);
                for (int c = c1; c <= c2; c++)
                {
                    var cell = row.GetCell(c) ?? row.CreateCell(c);
                    cell.CellStyle = style;
                }
            }
        }

        /// <summary>
        /// Auto-fits row heights and column widths, capping very wide columns.
        /// </summary>
        /// <param name="sheet"> xslx sheet </param>
        private void AutoLayoutSheetForReadability(ISheet sheet)
        {
            // Widths are measured against the first non-null row, which on these sheets is the
            // first title row. A later block that is wider than that row gets no autofit for its
            // extra columns.
            if (sheet == null) return;

            // 1) rows height auto-fit
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row != null)
                {
                    row.Height = -1; // Excel-like "Automatic"
                }
            }

            // 2) columns auto-fit base on the first row 
            IRow firstRow = null;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                firstRow = sheet.GetRow(r);
                if (firstRow != null) break;
            }

            if (firstRow == null) return;

            // LastCellNum is -1 for a row without cells, and the check below returns in that case.
            short lastCol = firstRow.LastCellNum; // 1-based
            if (lastCol < 0) return;

            for (int c = 0; c < lastCol; c++)
            {
                sheet.AutoSizeColumn(c);

                int autoWidth = sheet.GetColumnWidth(c);

                // Cap extremely wide columns
                int MaxNpoiWidth = 10000;
                if (autoWidth > MaxNpoiWidth)
                    sheet.SetColumnWidth(c, MaxNpoiWidth);
            }
        }

        /// <summary>
        /// Removes count columns at startCol by copying each later cell left, then dropping the
        /// duplicated cells at the end of the row. For example, with cells 0-6 (LastCellNum 7),
        /// startCol 4 and count 1, cells 5 and 6 move to 4 and 5, and then cell 6 is removed.
        /// Column widths are not moved.
        /// </summary>
        private void DeleteColumnRange(ISheet sheet, int startCol, int count)
        {
            if (sheet == null) return;
            if (count <= 0) return;

            // For each row: shift cells left by 'count' starting at startCol
            for (int rowIndex = sheet.FirstRowNum; rowIndex <= sheet.LastRowNum; rowIndex++)
            {
                var row = sheet.GetRow(rowIndex);
                if (row == null) continue;

                // Move cells
                for (int c = startCol; c < row.LastCellNum - count; c++)
                {
                    var src = row.GetCell(c + count);
                    var dst = row.GetCell(c);

                    if (src != null)
                    {
                        // copy value + style
                        if (dst == null)
                            dst = row.CreateCell(c);
                        CopyCell(src, dst);
                    }
                    else if (dst != null)
                    {
                        // clear destination
                        dst.SetCellValue(string.Empty);
                        // A gap in the source also clears the destination, so blank positions
                        // shift left just as filled cells do.
                        dst.CellStyle = null;
                    }
                }

                // Delete tail cells (the "freed" region)
                for (int c = Math.Max(startCol, row.LastCellNum - count); c < row.LastCellNum; c++)
                {
                    var cell = row.GetCell(c);
                    if (cell != null) row.RemoveCell(cell);
                }
            }
        }       // End DeleteColumnRange

        /// <summary>
        /// Copies by the source's cell type, so numbers, booleans and formulas keep their type. A
        /// formula is copied as its text, and an error or any other type becomes its ToString text.
        /// </summary>
        private void CopyCell(ICell src, ICell dst)
        {
            if (src == null || dst == null) return;

            switch (src.CellType)
            {
                case CellType.String:
                    dst.SetCellValue(src.StringCellValue);
                    break;
                case CellType.Numeric:
                    dst.SetCellValue(src.NumericCellValue);
                    break;
                case CellType.Boolean:
                    dst.SetCellValue(src.BooleanCellValue);
                    break;
                case CellType.Formula:
                    dst.SetCellFormula(src.CellFormula);
                    break;
                case CellType.Blank:
                    dst.SetCellValue(string.Empty);
                    break;
                default:
                    dst.SetCellValue(src.ToString());
                    break;
            }

            dst.CellStyle = src.CellStyle;
        }


        #endregion

        #region general functions 
        /// <summary>
        /// Only calls with false are stored. They go to the sp_set_logs procedure with the prefix
        /// "Exel Admin Error=", while calls with true write nothing.
        /// </summary>
        private void SetLog(bool type_mess, string mess_desc)
        {
            if (!type_mess)
            {
                string mess_type_str = type_mess == true ? "Information" : "Error";
                ListDictionary param = new ListDictionary();
                param.Add("@mess_desc", "Exel Admin " + mess_type_str + "=" + mess_desc);
                sqlProviders.LoadFromSql("sp_set_logs", param);
            }
        }

        /// <summary>
        /// Maps null, DBNull and anything Convert.ToInt32 rejects to 0; for example, the string
        /// "12" gives 12 and "abc" gives 0.
        /// </summary>
        private static int SafeNum(object o)
        {
            try
            {
                if (o == null || o == System.DBNull.Value) return 0;
                // robust: Convert to Int32
                return Convert.ToInt32(o);
            }
            catch { return 0; }
        }
        /// <summary>
        /// Returns "" for null or DBNull, and otherwise the value's Convert.ToString text; a
        /// conversion failure also gives "".
        /// </summary>
        private static string SafeStr(object o)
        {
            try
            {
                if (o == null || o == System.DBNull.Value) return "";
                return Convert.ToString(o);
            }
            catch { return ""; }
        }

        #endregion
    }
}
