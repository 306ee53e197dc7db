/*
 * Finds the distributions that are due, sends each recipient one message built from recent call
 * records, and keeps the distribution records that drive this. StartDistributionProccessForExel
 * reads rows from sp_distributionRender and groups them by customer and recipient value. For each
 * group it collects call IDs, writes an HTML body file and can build an Excel workbook through
 * CreateExcelNew. It then stores a message row and hands it to InsertMessageToQueue, which pushes
 * it to a private MSMQ queue for its channel. The Interop Excel builders GreateExel and
 * CreateExelRound share GetSheetExcel, releaseObject and the fields sqlProviders and log_type, so
 * calls on one instance go through that shared state.
 */
using CallBizDTO;
using CallBizDTO.BLL.IO;
using HelperCommon;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DataTable = System.Data.DataTable;

namespace DorvoFen
{
    /// <summary>
    /// Methods share the sqlProviders and log_type fields and the two Excel state collections
    /// declared further down, so calls made on one instance all read and overwrite that state.
    /// </summary>
    public class DistributionManager
    {
        private const int ConstManageSmsEndClientDetailsID = 44;
        /// <summary>
        /// Level string passed to every log call in the Excel builders. Each builder sets it to
        /// Information or Error just before logging, so between calls it holds whatever the last
        /// writer left.
        /// </summary>
        string log_type = "Information";
        /// <summary>
        /// Shared SQL helper. The public methods that call stored procedures set
        /// RawConnectionString from the SqlCallbiz connection string first. Private helpers such as
        /// SetLog do not set it, so they depend on an earlier caller having done so.
        /// </summary>
        SqlProviders sqlProviders = new SqlProviders();
        
        #region Singal Distribution
        //Get the single Distribution with all her details
        public CustomerDistribution GetDistributioByID(int DistributionID)
        {
            // An ID of zero returns null at once, before any database context is opened.
            if (DistributionID == 0)
                return null;

            // Only the navigation chains named in the Include calls are loaded while this context
            // is open, so any other related data must be read inside this using block.
            using (CallBizEntities ent = new CallBizEntities())
            {
                // SingleOrDefault throws if more than one distribution row shares the ID.
                var cd = ent.CustomerDistributions.Include("CustomerProduct.Product")
                            .Include("DistributuionsDetails.Form.Category.Department")
                            .SingleOrDefault(c => c.ID == DistributionID);
                // Inactive details are removed in memory: a new collection with only the IsActive
                // details replaces the loaded one, so callers see active details only. For
                // example, three loaded details with one inactive leave two.
                var activeDetails = new TrackableCollection<DistributuionsDetail>();
                foreach (var item in cd.DistributuionsDetails.Where(p => p.IsActive))
                {
                    activeDetails.Add(item);
                }
                cd.DistributuionsDetails = activeDetails;

                return cd;
            }
        }
        
        //Save the distribution
        //If the dto is new, then Added
        //if the DTO is not new, then Update
        public void SaveDistribution(CustomerDistribution CusDis)
        {
            using (CallBizEntities ent = new CallBizEntities())
            {
                // ApplyChanges attaches the whole object graph according to the change-tracking
                // state each self-tracking entity carries, and one SaveChanges then writes every
                // change in the graph together.
                ent.CustomerDistributions.ApplyChanges(CusDis);
                ent.SaveChanges();
            }
        }
        #endregion

        #region CustomerDistributionByQuestion
        /// <summary>
        /// The delete is done entirely by the stored procedure. The returned true is fixed and says
        /// nothing about how many rows the procedure touched.
        /// </summary>
        public bool DeleteCustomerDistributionByQuestion(int customerId)
        {
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", customerId);
            // The connection string is set again on every call because sqlProviders is shared with
            // the other methods of the instance.
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            sqlProviders.LoadFromSql("SP_DeleteCustomerDistributionByQuestion", parameters);
            return true;
        }

        public List<CustomerDistributionByQuestion> GetListCustomerDistributionByQuestion(int customerID)
        {
            using (CallBizEntities ent = new CallBizEntities())
            {
                // Only the customer's active rules are loaded, with their answers included in the
                // same query.
                List<CustomerDistributionByQuestion> distributionByQuestionList = ent.CustomerDistributionByQuestions.Include("CustomerDistributionAnswers").Where(d => d.CustomerID == customerID && d.IsActive == true).ToList();
                foreach (var customerDistributionByQuestion in distributionByQuestionList)
                {
                    // Inactive answers are filtered out in memory, the same way GetDistributioByID
                    // filters details, and the filtered collection replaces the loaded one on each
                    // rule.
                    var answers = new TrackableCollection<CustomerDistributionAnswer>();
                    foreach (var answer in customerDistributionByQuestion.CustomerDistributionAnswers.Where(p => p.IsActive))
                    {
                        answers.Add(answer);
                    }
                    customerDistributionByQuestion.CustomerDistributionAnswers = answers;
                }
                return distributionByQuestionList;
            }
        }

        public List<CustomerDistributionByQuestion> SaveCustomerDistributionByQuestion(List<CustomerDistributionByQuestion> distributionByQuestionList, int customerID)
        {
            using (CallBizEntities ent = new CallBizEntities())
            {
                foreach (CustomerDistributionByQuestion distributionByQuestion in distributionByQuestionList)
                {
                    // Every rule in the list gets the ID of the customer's first active customer
                    // product whose ProductID is 47, looked up once per rule. If no such product
                    // exists, reading ID throws before SaveChanges runs, so no rule in the list is
                    // saved.
                    distributionByQuestion.CustomerProductID = ent.CustomerProducts.FirstOrDefault(cp => 
                        cp.CustomerID == customerID
                        && cp.ProductID == 47
                        && cp.IsActive == true).ID;//get customerProductId
                    ent.CustomerDistributionByQuestions.ApplyChanges(distributionByQuestion);
                }
                // One SaveChanges after all the ApplyChanges calls writes every rule of the list
                // in the same save.
                ent.SaveChanges();
                // The same list instance comes back, now with CustomerProductID set on every rule.
                return distributionByQuestionList;
            }
        }

        #endregion
        /// <summary>
        /// The plain entry point of the distribution run; it runs StartDistributionProccessForExel.
        /// </summary>
        public void StartDistributionProccess ()
        {
            StartDistributionProccessForExel();
        }

        /// <summary>
        /// The monthly entry point of the distribution run: sp_distributionRender chooses the
        /// distributions that are due, so it runs the same process as StartDistributionProccessForExel.
        /// </summary>
        public void StartDistributionProccessMonthly()
        {
            StartDistributionProccessForExel();
        }

        /// <summary>
        /// Runs the whole distribution pass and ends quietly on any failure: each exception is
        /// logged and swallowed, either per recipient group or by the outer catch, so callers never
        /// see one.
        /// </summary>
        public void StartDistributionProccessForExel()
        {
            try
            {
                // These hard-coded folders are the fallbacks. A missing app setting makes ToString
                // throw, and the empty catch keeps the default. If only the second key is missing,
                // the first path still takes its configured value.
                string TempDistributionsFilesPath = @"D:\FTP\Services\Files\Distributions";
                string ServicesTempFilesPath = @"D:\FTP\Services\Files";
                try
                {
                    TempDistributionsFilesPath = ConfigurationManager.AppSettings["TempDistributionsFilesPath"].ToString();
                    ServicesTempFilesPath = ConfigurationManager.AppSettings["ServicesTempFilesPath"].ToString();
                }
                catch
                {
                }
                // This context stays open for the whole run. The group loop uses it for the
                // CallSteps, Sheets, CallDescriptions and Customers lookups.
                using (CallBizEntities db = new CallBizEntities())
                {
                    sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                    sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Proxy", "", "");
                    
                    // This is the global Excel switch. A missing or unparsable setting leaves it
                    // true, and a workbook is built only when the customer's own SendExcel flag is
                    // also true.
                    bool SendExcel = true;
                    try
                    {
                        SendExcel = bool.Parse(ConfigurationManager.AppSettings["SendExcel"].ToString());
                    }
                    catch { }

                    // The procedure takes no parameters. If it returns no result set, the run ends
                    // right after the start log, and returning inside the using block still
                    // disposes the context.
                    DataSet ds = sqlProviders.LoadFromSqlDataSet("sp_distributionRender", null);
                    if (ds.Tables.Count == 0)
                    {
                        return;
                    }
                    // Only the first result table is read. Each row is one distribution-recipient
                    // pairing, with its channel type and the call ID to start from.
                    DataTable dt1 = ds.Tables[0];

                    List<DistributionRender> renders = new List<DistributionRender>();
                    DistributionRender dir;



                    foreach (DataRow row in dt1.Rows)//render result to another object, becouse it's to much joins
                    {
                        dir = new DistributionRender();
                        dir.ID = Input.Num(row["ID"]);
                        dir.CustomerID = Input.Num(row["CustomerID"]);
                        dir.DistributionValue = Input.Str(row["DistributionValue"]);
                        dir.DistributionID = Input.Num(row["DistributionID"]);
                        dir.FormID = Input.Num(row["FormID"]);
                        dir.DistributionType = Input.Num(row["DistributionType"]);
                        dir.FromCall = Input.Num(row["FromCall"]);
                        dir.IsSendEmptyEmail = Input.Bool(row["IsSendEmptyEmail"]);
                        renders.Add(dir);
                    }
       
                    // Sorting by customer ID makes the groups below come out in ascending customer
                    // order.
                    renders = renders.OrderBy(p => p.CustomerID).ToList();

                    // Rows are grouped by customer, then by distinct DistributionValue, which is
                    // the recipient. For example, rows (5,A), (5,B), (5,A), (7,A) give three
                    // groups: [5/A twice], [5/B] and [7/A]. Each group becomes at most one
                    // message.
                    List<int> lstCustomers = renders.Select(p => p.CustomerID).Distinct().ToList();
                    List<List<DistributionRender>> recipientGroups = new List<List<DistributionRender>>();
                    foreach (int item in lstCustomers)
                    {
                        // renders.ToList() makes a fresh copy for every customer before filtering,
                        // so this step scans all rows once per customer.
                        List<DistributionRender> customerRenders = renders.ToList().Where(p => p.CustomerID == item).ToList();
                        sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Proxy lstCustomers", "", "");
                        // Ordering by recipient value makes the groups of one customer come out in
                        // alphabetical recipient order.
                        customerRenders = customerRenders.OrderBy(p => p.DistributionValue).ToList();
                        List<string> recipients = customerRenders.Select(p => p.DistributionValue).Distinct().ToList();
                        for (int i = 0; i < recipients.Count; i++)//p_level1 - customer
                        {
                            List<DistributionRender> recipientRenders = customerRenders.Where(p => p.DistributionValue == recipients[i]).ToList();
                            if (recipientRenders.Count > 0)
                            {
                                recipientGroups.Add(recipientRenders);
                            }
                        }
                    }
                    // Each group runs inside its own try, so a failure in one group is logged and
                    // the loop moves on to the next group.
                    for (int i0 = 0; i0 < recipientGroups.Count; i0++)//p_level2 - DistributionRender
                    {
                        try
                        {
                            sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Proxy for on lst1", "", "");
                            // The log of the customer ID has its own try, so a failure while
                            // logging cannot end the group.
                            try
                            {
                                sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Proxy for on lst1 customer is " + recipientGroups[i0][0].CustomerID, "", "");
                            }
                            catch (Exception e1)
                            {

                            }

                            // These accumulators live for one group. html gathers a heading and
                            // call bodies from every distribution in the group, and FromToCall
                            // gathers the union of their call IDs. FileName and pathExel are
                            // overwritten by each distribution that has calls, so the last such
                            // distribution decides the file names.
                            StringBuilder html = new StringBuilder();
                            // dr is a single object that is overwritten for every distribution in
                            // the group. After the loop it holds the last distribution's values,
                            // and those drive the file names, IsSendEmptyEmail, the Excel choice
                            // and the queued message.
                            DistributionRender dr = new DistributionRender();
                            List<int> FromToCall = new List<int>();
                            List<int> FromToCall_New = new List<int>();
                            string FileName = "";
                            string pathExel = "";

                            for (int i1 = 0; i1 < recipientGroups[i0].Count; i1++)//Distribution
                            {
                                dr.ID = recipientGroups[i0][i1].ID;
                                dr.CustomerID = recipientGroups[i0][i1].CustomerID;
                                dr.DistributionValue = recipientGroups[i0][i1].DistributionValue;
                                dr.DistributionID = recipientGroups[i0][i1].DistributionID;
                                dr.FormID = recipientGroups[i0][i1].FormID;
                                dr.DistributionType = recipientGroups[i0][i1].DistributionType;
                                dr.FromCall = recipientGroups[i0][i1].FromCall;
                                dr.IsSendEmptyEmail = recipientGroups[i0][i1].IsSendEmptyEmail;
                                int _customerID = recipientGroups[i0][i1].CustomerID;
                                int _FormID = recipientGroups[i0][i1].FormID;

                                // A distribution with a null FromCall adds nothing to html or
                                // FromToCall, but it still overwrites dr above.
                                if (recipientGroups[i0][i1].FromCall != null)
                                {
                                    // FromCall is the inclusive lower bound on the call IDs taken
                                    // for this distribution's form.
                                    int _FromCall = (int)recipientGroups[i0][i1].FromCall;
                                    sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel fromCall " + _FromCall + " CustomerID=" + _customerID.ToString() + " FormID=" + _FormID.ToString(), "", "");
                                    
                                    // Collects the distinct IDs of calls that have steps on this
                                    // form, have an ID of at least FromCall, and are not flagged
                                    // IsNoDistribution. There is no upper bound, so everything
                                    // newer than FromCall is included.
                                    List<int> lstFromToCall = (from Call in db.CallSteps
                                                               where Call.FormID == _FormID &&
                                        Call.CallID >= _FromCall &&
                                        Call.Call.IsNoDistribution != true
                                                               select Call.CallID).Distinct().ToList();
                                    if (lstFromToCall.Count > 0)
                                    {//check if cells to send
                                        try
                                        {
                                            // After an ascending sort the last element is the
                                            // highest call ID, and that value is stored for this
                                            // customer, recipient and form. For example, calls
                                            // {112, 105, 109} sort to 105, 109, 112 and send
                                            // @LastCallID 112. This happens before the file is
                                            // written or the message is queued.
                                            lstFromToCall = lstFromToCall.OrderBy(p => p).ToList();
                                            ListDictionary sp_param = new ListDictionary();
                                            sp_param.Add("@CustomerID", _customerID);
                                            sp_param.Add("@DistributionValue", dr.DistributionValue);
                                            sp_param.Add("@FormID", _FormID);
                                            sp_param.Add("@LastCallID", lstFromToCall[lstFromToCall.Count - 1]);
                                            sqlProviders.LoadFromSql("sp_set_distributionLastCall", sp_param);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure to store the last call is only logged, and
                                            // the body is still built and sent for these calls.
                                            try
                                            {
                                                sqlProviders.SetLogsQueueService("-1", SqlProviders.EnuLogSource.Error.ToString(), "StartDistributionProccessForExel", "sp_set_distributionLastCall:error=", ex.Message.ToString(), "");
                                            }
                                            catch { }
                                        }

                                        //write it to exel, add each from to his column
                                        html.AppendLine("<h2 align=\"center\">" + db.Sheets.SingleOrDefault(prop => prop.ID == _FormID).Name + "</h2>");//got to exel
                                        // FromToCall is the union over all distributions in the
                                        // group, kept distinct and sorted. For example, one
                                        // distribution with calls 105–112 and another with 100–103
                                        // give a range of 100 to 112, which is used in the file
                                        // name and passed to the Excel builder.
                                        FromToCall.AddRange(lstFromToCall);
                                        FromToCall = FromToCall.Distinct().ToList();
                                        FromToCall = FromToCall.OrderBy(p => p).ToList();
                                        
                                        // The timestamp becomes part of both file names. ':', '/'
                                        // and ' ' are replaced with '-' so the value is usable in
                                        // a path. FFF drops trailing zeros, so the fraction part
                                        // can be shorter or empty.
                                        FileName = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss:FFF");
                                        FileName = FileName.Replace(":", "-");
                                        FileName = FileName.Replace("/", "-");
                                        FileName = FileName.Replace(" ", "-");
                                        // The Excel path goes under ServicesTempFilesPath in a
                                        // folder per customer. The HTML file below goes under
                                        // TempDistributionsFilesPath in a folder per customer.
                                        pathExel = ServicesTempFilesPath + Path.DirectorySeparatorChar + dr.CustomerID + Path.DirectorySeparatorChar + "Distribution_" + dr.CustomerID + "_" + FileName + ".xlsx";
                                        //get all the calles into html
                                        if (FromToCall.Count > 0)
                                        {
                                            // The HTML file name holds the customer ID, the render
                                            // row ID, the timestamp and the group's overall first
                                            // and last call IDs.
                                            FileName = TempDistributionsFilesPath + Path.DirectorySeparatorChar + dr.CustomerID + Path.DirectorySeparatorChar + dr.CustomerID + "_" + dr.ID + "_" + FileName + "___FromCall-" + FromToCall[0].ToString() + "_ToCall-" + FromToCall[FromToCall.Count - 1].ToString() + ".htm";
                                        }
                                        else
                                        {
                                            FileName = TempDistributionsFilesPath + Path.DirectorySeparatorChar + dr.CustomerID + Path.DirectorySeparatorChar + dr.CustomerID + "_" + dr.ID + "_" + FileName + ".htm";
                                        }
                                        StringBuilder szRes = new StringBuilder();
                                        // Calls are appended in ascending ID order. Each call's
                                        // body depends on the channel: HtmlString for email,
                                        // SmsString for SMS, and nothing for fax. A call with no
                                        // description or a blank string still adds an empty line.
                                        for (int i3 = 0; i3 < lstFromToCall.Count; i3++)//p_level3_2 - calls
                                        {
                                            int callid = lstFromToCall[i3];

                                            // SingleOrDefault throws if two descriptions share a
                                            // call ID. Because this runs inside the group's try,
                                            // such a call drops the whole group.
                                            CallDescription cd = db.CallDescriptions.SingleOrDefault(p => p.CallID == callid);
                                            if (cd != null)
                                            {
                                                switch (recipientGroups[i0][i1].DistributionType)
                                                {
                                                    case (int)Enu_DistributionType.DistributionByEmail:
                                                        if (!string.IsNullOrWhiteSpace(cd.HtmlString))
                                                        {
                                                            szRes.Append(cd.HtmlString);
                                                            szRes.AppendLine();
                                                        }
                                                        break;
                                                    // Fax bodies get no call text, so a fax group's file
                                                    // holds only the form headings and blank lines.
                                                    case (int)Enu_DistributionType.DistributionByFax:
                                                        break;
                                                    case (int)Enu_DistributionType.DistributionBySms:
                                                        if (!string.IsNullOrWhiteSpace(cd.SmsString))
                                                        {
                                                            szRes.Append(cd.SmsString);
                                                            szRes.AppendLine();
                                                        }
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            // szRes is emptied after each call so every call's
                                            // text is appended to html only once.
                                            html.AppendLine(szRes.ToString());
                                            szRes.Clear();
                                        }
                                    }
                                }
                            }
                            // html is non-blank whenever any distribution in the group found at
                            // least one call, because a form heading is appended for it. Such a
                            // group is sent even if no call had body text, and a group with no
                            // calls at all takes the empty-email branch.
                            if (!string.IsNullOrWhiteSpace(html.ToString()))
                            {
                                try
                                {
                                    // A failure to create a folder is only logged. If the folder
                                    // is then still missing, the StreamWriter below throws and the
                                    // group's catch logs it.
                                    if (!Directory.Exists(TempDistributionsFilesPath))
                                    {
                                        sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Create Directory " + TempDistributionsFilesPath, "", "");
                                        Directory.CreateDirectory(TempDistributionsFilesPath);
                                    }
                                    if (!Directory.Exists(TempDistributionsFilesPath + Path.DirectorySeparatorChar + dr.CustomerID))
                                    {
                                        sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Create Directory " + TempDistributionsFilesPath, "", "");
                                        Directory.CreateDirectory(TempDistributionsFilesPath + Path.DirectorySeparatorChar + dr.CustomerID);
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    sqlProviders.SetLogsQueueService("-1", SqlProviders.EnuLogSource.Error.ToString(), "StartDistributionProccessForExel", "StartDistributionProccessForExel " + TempDistributionsFilesPath + " :error=", ex1.Message.ToString(), ex1.InnerException == null ? ex1.StackTrace : ex1.InnerException.ToString());
                                }
                                sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel pathHtml= " + FileName, "", "");
                                // Encoding.UTF8 writes a byte order mark at the start of the file,
                                // and false overwrites any file already at that path.
                                var sw = new StreamWriter(FileName, false, Encoding.UTF8);
                                // Every style="display: block"> in the stored call HTML becomes
                                // style="display: none">, so those blocks are hidden in the
                                // written file.
                                string strWrite = html.ToString().Replace(@"style=""display: block"">", @"style=""display: none"">");
                                sw.Write(strWrite);
                                sw.Flush();
                                sw.Close();

                                FromToCall = FromToCall.Distinct().ToList();
                                FromToCall = FromToCall.OrderBy(p => p).ToList();
                                sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel before excel path excel= " + pathExel, "", "");
                                // A workbook is built only when the global setting is true and the
                                // customer's SendExcel is true. A null customer flag counts as
                                // off.
                                if (SendExcel)
                                {
                                    CustomerManager customerManager = new CustomerManager();
                                    Customer customer = customerManager.GetSingleCustomerDetails(dr.CustomerID);

                                    if (customer.SendExcel != null)
                                    {
                                        if ((bool)customer.SendExcel)
                                        {
                                            string lstCid = string.Join(",", FromToCall_New.ToArray());
                                            // A list made up only of spaces and commas is reduced
                                            // to an empty string before it is passed on as the
                                            // call-ID list.
                                            if (lstCid.Replace(" ", "").Replace(",", "").Length == 0)
                                            {
                                                lstCid = "";
                                            }
                                            // The builder gets the group's first and last call
                                            // IDs. A non-empty result makes the message value
                                            // carry both paths joined with '#', as
                                            // htmlPath#xlsxPath.
                                            string excelResult = CreateExcelNew(pathExel, dr.CustomerID, ServicesTempFilesPath, FromToCall[0], FromToCall[FromToCall.Count - 1], lstCid);
                                            if (!string.IsNullOrEmpty(excelResult))
                                            {
                                                FileName = FileName + "#" + pathExel;
                                            }
                                        }
                                    }
                                }
                                sqlProviders.SetLogsQueueService("-99", "Information", SqlProviders.EnuLogSource.Email.ToString(), "Start DistributionProccessForExel Before CreateMsgClassToQueue", "", "");
                                // The queued value is the text "File Path: " followed by the path
                                // or paths. Customer, distribution, channel and recipient come
                                // from dr, which holds the group's last distribution.
                                CreateMsgClassToQueue("File Path: " + FileName, dr);
                            }
                            else
                            {
                                // The empty message depends only on the last distribution of the
                                // group, because dr holds its values.
                                if (dr.IsSendEmptyEmail)
                                {
                                    //add a empty message
                                    string HtmlEmail = "DistributionEmpty";
                                    // The company defaults to 1 when the customer is missing or
                                    // has no CompanyID. CompanyID 2 adds a suffix to the template
                                    // name, and any other value uses DistributionEmpty.html.
                                    int CompanyID = 1;
                                    Customer c = db.Customers.FirstOrDefault(c1 => c1.ID == dr.CustomerID);
                                    if (c != null)
                                    {
                                        CompanyID = c.CompanyID != null ? (int)c.CompanyID : 1;
                                    }
                                    if (CompanyID == 2)
                                        HtmlEmail = HtmlEmail + "_Dradatro";
                                    HtmlEmail = HtmlEmail + ".html";
                                    // TemplatesPath is joined to the file name with no separator,
                                    // so the setting must end with one. A missing setting throws,
                                    // and the group's catch logs it.
                                    string pathHtml = ConfigurationManager.AppSettings["TemplatesPath"].ToString() + HtmlEmail;
                                    string strTempHtml = "";
                                    StreamReader rdTempHtml = null;
                                    // A missing template file or a failed read leaves strTempHtml
                                    // empty, and then nothing is queued for this group.
                                    if (new FileInfo(pathHtml).Exists)
                                    {
                                        rdTempHtml = new StreamReader(pathHtml);
                                        try
                                        {
                                            strTempHtml = rdTempHtml.ReadToEnd();
                                        }
                                        catch { }
                                        rdTempHtml.Close();
                                    }
                                    if (strTempHtml.Trim() != "")
                                    {
                                        // In this branch the message value is the template's own
                                        // HTML after the "Empty Email: " prefix, not a file path.
                                        CreateMsgClassToQueue("Empty Email: " + strTempHtml, dr);
                                    }
                                }
                            }
                        }
                        catch (Exception ee)
                        {
                            // A failure anywhere in a group is logged here with its stack trace,
                            // and the pass continues with the next group.
                            sqlProviders.SetLogsQueueService("-55", SqlProviders.EnuLogSource.Error.ToString(), "StartDistributionProccessForExel", "Loop on DistributionRenders:error=", ee.Message.ToString(), ee.StackTrace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch also guards its own logging, so even a failing log call does not
                // escape to the caller.
                try {
                    sqlProviders.SetLogsQueueService("-1", SqlProviders.EnuLogSource.Error.ToString(), "StartDistributionProccessForExel", "StartDistributionProccessForExel:error=", ex.Message.ToString(), ex.StackTrace);
                }
                catch { }
            }
        }

        /// <summary>
        /// Stores one MessagesQueue row with one ContactMessagesQueue child for the recipient,
        /// after normalizing and checking the recipient for its channel. It then passes the saved
        /// message to InsertMessageToQueue, which queues only rows left in state New.
        /// </summary>
        private void CreateMsgClassToQueue(string FileName, DistributionRender dir)
        {
            using (CallBizEntities ent = new CallBizEntities())
            {
                MessagesQueue msg = new MessagesQueue();
                msg.Added = DateTime.Now;
                msg.CustomerID = dir.CustomerID;
                msg.DistributionID = dir.DistributionID;
                msg.MsgType = dir.DistributionType;
                msg.MsgValue = FileName;
                ContactMessagesQueue c = new ContactMessagesQueue();
                // Setting the parent link matters because InsertMessageToQueue reads
                // msg.ContactMessagesQueues[0]. It relies on this assignment having put c into
                // that collection before the save.
                c.MessagesQueue = msg;
                c.ContactType = (int)Enu_ContactType.DistributionClient;
                c.FreeContactID = dir.DistributionID;
                c.SendTo = dir.DistributionValue;
                c.LastUpdate = DateTime.Now;
                switch (msg.MsgType)
                {
                    case (int)Enu_DistributionType.DistributionByFax:
                        // A fax number must have exactly 8 characters after normalizing. For
                        // example, "03-123 4567" loses its space and dash, becomes "031234567",
                        // drops the leading zero and ends as "31234567", which passes.
                        c.SendTo = GetSendToValue(c.SendTo, msg.MsgType);
                        if (string.IsNullOrWhiteSpace(c.SendTo) || c.SendTo.Length != 8)
                        {
                            // Status 99 marks an invalid recipient. The row is still saved with
                            // this status and a fixed description, and InsertMessageToQueue skips
                            // it because it is not New.
                            c.StatusID = 99;
                            c.StatusDesc = "מספר נמען לא חוקי";
                        }
                        break;
                    case (int)Enu_DistributionType.DistributionByEmail:
                        c.SendTo = GetSendToValue(c.SendTo, msg.MsgType);
                        // The email address is checked only after spaces are removed. Dashes and a
                        // leading zero are kept for email.
                        if (!RegExp.Email(c.SendTo))
                        {
                            c.StatusID = 99;
                            c.StatusDesc = "כתובת מייל לא חוקית";
                        }
                        break;

                    case (int)Enu_DistributionType.DistributionBySms:
                        c.SendTo = GetSendToValue(c.SendTo, msg.MsgType);
                        // An SMS number must have exactly 9 characters after normalizing. For
                        // example, "050-123-4567" becomes "0501234567" and then "501234567", which
                        // passes.
                        if (string.IsNullOrWhiteSpace(c.SendTo) || c.SendTo.Length != 9)
                        {
                            c.StatusID = 99;
                            c.StatusDesc = "מספר נמען לא חוקי";
                        }
                        break;
                    default:
                        break;
                }
                // Any status other than 99 becomes New, including the default branch, so other
                // message types skip validation.
                if (c.StatusID != 99)
                {
                    c.StatusID = (int)Enu_MsgState.New;
                    c.StatusDesc = "New";
                }
                // Every message stored here gets the fixed CallID 2, and InsertMessageToQueue
                // copies it into the queued item.
                msg.CallID = 2;
                ent.MessagesQueues.ApplyChanges(msg);
                ent.SaveChanges();
                ent.AcceptAllChanges();
                // The send runs after SaveChanges, so msg.ID and the contact row's ID used for the
                // queued item and its label are the saved ones.
                InsertMessageToQueue(msg);
            }
        }

        /// <summary>
        /// A blank input returns an empty string, which then fails every channel check above.
        /// Spaces are removed for every type. For fax and SMS, dashes are also removed and at most
        /// one leading '0' is dropped.
        /// </summary>
        private String GetSendToValue(String SentToValue, int MsgType)
        {
            if (string.IsNullOrWhiteSpace(SentToValue))
            {
                return string.Empty;
            }
            SentToValue = SentToValue.Replace(" ", "");
            switch (MsgType)
            {
                case (int)Enu_DistributionType.DistributionByFax:
                case (int)Enu_DistributionType.DistributionBySms:
                    SentToValue = SentToValue.Replace("-", "");
                    if (SentToValue[0].ToString() == "0") //Please note: this is not the number 0 it's a text value 0
                    {
                        SentToValue = SentToValue.Remove(0, 1);
                    }
                    break;
                default:
                    break;
            }
            return SentToValue;
        }

        /// <summary>
        /// Sends one message to MSMQ for the first contact row of a saved MessagesQueue. It then
        /// reloads that contact row in a new context and records whether the send worked.
        /// </summary>
        public static void InsertMessageToQueue(MessagesQueue msg)
        {
            System.Messaging.MessageQueue qMailer = null;
            // A message with no contact rows does nothing.
            if (msg.ContactMessagesQueues.Count == 0)
                return;
            // Only rows in state New are queued. Rows marked invalid (status 99) stay in the
            // database unsent and keep their status.
            if (msg.ContactMessagesQueues[0].StatusID == (int)Enu_MsgState.New)
            {
                QueueMessage qm = new QueueMessage();
                qm.isOnLine = false;
                qm.MessageID = msg.ID;
                qm.Added = msg.Added.ToString();
                qm.CustomerID = msg.CustomerID;
                if (msg.DistributionID != null)
                    qm.DistributionID = msg.DistributionID;
                if (msg.CallID != null)
                    qm.CallID = msg.CallID;
                if (msg.CallStepID != null)
                    qm.CallStepID = msg.CallStepID;
                qm.MessageType = msg.MsgType;
                qm.MessageValue = msg.MsgValue;
                qm.ContactQueueID = msg.ContactMessagesQueues[0].ID;
                qm.ContactType = msg.ContactMessagesQueues[0].ContactType;
                qm.SendTo = msg.ContactMessagesQueues[0].SendTo;
                qm.StatusID = (int)Enu_MsgState.InQeque;
                qm.StatusDesc = "In Queue";
                // The MessageQueueSystemType setting is required on this path. A missing key makes
                // ToString throw after the message row is already saved.
                string MessageQueueSystemType = ConfigurationManager.AppSettings["MessageQueueSystemType"].ToString();
                switch (msg.MsgType)
                {
                    // The queue path is the channel's private queue name with the setting
                    // appended. For example, a suffix S gives .\private$\EmailQueueS.
                    case (int)Enu_DistributionType.DistributionByFax: qMailer = new System.Messaging.MessageQueue(@".\private$\FaxQueue" + MessageQueueSystemType); break;
                    case (int)Enu_DistributionType.DistributionByEmail: qMailer = new System.Messaging.MessageQueue(@".\private$\EmailQueue" + MessageQueueSystemType); break;
                    case (int)Enu_DistributionType.DistributionBySms: qMailer = new System.Messaging.MessageQueue(@".\private$\SmsQueue" + MessageQueueSystemType); break;
                    default:
                        break;
                }
                // Channel types with no queue leave qMailer null, so their contact row stays New
                // and nothing is sent.
                if (qMailer != null)
                {
                    using (CallBizEntities ent = new CallBizEntities())
                    {
                        int contactID = msg.ContactMessagesQueues[0].ID;
                        // The contact row is loaded again in a fresh context so its status can be
                        // changed and saved here.
                        var item = ent.ContactMessagesQueues.SingleOrDefault(p=>p.ID== contactID);
                        try
                        {
                            // The QueueMessage object becomes the message body through the queue's
                            // default formatter. The contact row ID becomes the label, which ties
                            // the queued item to its row.
                            System.Messaging.Message mMailer = new System.Messaging.Message(qm);
                            mMailer.Label = item.ID.ToString();
                            // The send is not transactional. Any exception in the try, including
                            // one from Send, turns the row into FailedToAdd instead of InQeque.
                            qMailer.Send(mMailer, System.Messaging.MessageQueueTransactionType.None);
                            qMailer.Close();
                            item.StatusID = (int)Enu_MsgState.InQeque;
                            item.StatusDesc = "In Queue";
                        }
                        catch
                        {
                            item.StatusID = (int)Enu_MsgState.FailedToAdd;
                            item.StatusDesc = "Failed To Add Queue";
                        }
                        finally
                        {
                            // The finally block saves the outcome and LastUpdate whether or not
                            // the send succeeded.
                            item.LastUpdate = DateTime.Now;
                            ent.ContactMessagesQueues.ApplyChanges(item);
                            ent.SaveChanges();
                        }
                    }
                }
            }
        }



        public List<CustomerDistribution> GetAllDistributionByCustomerID(int CutomerID)
        {
            using (CallBizEntities ent = new CallBizEntities())
            {
                // All of the customer's distributions are loaded, active or not, with their
                // product and every detail. Details are not filtered by IsActive here, unlike in
                // GetDistributioByID.
                var lstDis = (from p in ent.CustomerDistributions
                              .Include("CustomerProduct.Product")
                              .Include("DistributuionsDetails")
                              where p.CustomerID == CutomerID
                              select p).ToList();
                // Only distributions whose product is active and has a non-zero Distribution value
                // are kept. Removing at i and stepping i back re-checks the element that slid into
                // place. For example, in [A keep, B drop, C keep], B is removed at index 1 and C
                // is then checked at index 1.
                for (int i = 0; i < lstDis.Count; i++)
                {
                    if (lstDis[i].CustomerProduct.Product.IsActive && (lstDis[i].CustomerProduct.Product.Distribution.HasValue && lstDis[i].CustomerProduct.Product.Distribution != 0))
                        continue;
                    lstDis.RemoveAt(i);
                    i--;
                }
                return lstDis;
            }
        }

        #region set messages distribution mail
        public DataTable GetMessagesEmailDistribution()
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            // Message settings for email distribution are read and written only through these two
            // stored procedures, with the connection string set first each time.
            return sqlProviders.LoadFromSqlDataTable("sp_get_messages_email_distribution", null);
        }
        public void SetMessagesEmailDistribution(String title, String body,Boolean is_active)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary dic = new ListDictionary();
            dic.Add("@message_title", title);
            dic.Add("@message_text", body);
            dic.Add("@IsActive", is_active);
            sqlProviders.LoadFromSql("sp_set_messages_email_distribution", dic);
        }
        #endregion

        /// <summary>
        /// Maps a call ID to whether an SMS was sent for it. CreateExcelNew clears it and hands the
        /// same instance to ExcelExportService. CreateExelRound reads it only for the SMS-sent
        /// column.
        /// </summary>
        private Dictionary<int, bool> _SmsSendedState = new Dictionary<int, bool>();
        /// <summary>
        /// Form IDs that get the SMS-sent column. It is cleared and shared in the same way as
        /// _SmsSendedState.
        /// </summary>
        private List<int> _EndClientForms = new List<int>();

        
        /// <summary>
        /// Builds an xlsx file from arrExel. Each item is a string[,] whose [0,1] cell holds
        /// "formId^@^callScriptId^@^json", and the JSON rows carry ID, ExelColumnID, QuestionText
        /// and CallDetails. Rows go to a sheet named after the first row's CallDetails. The return
        /// value counts answer cells written, not Excel rows.
        /// </summary>
        public int GreateExel(List<object> arrExel, string pathExel, int CustomerID, string ServiceTempFilesPath)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            int num_rows_exel = 0;
            int _callscriptid = 0;
            int _formid = 0;
            string _FormName1 = "";

            log_type = "Information";
            sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 0;CustomerID=" + CustomerID.ToString(), "", "");
            try
            {

                // If the target file already exists, nothing is built and 0 is returned.
                if (!File.Exists(pathExel))
                {

                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1;CustomerID=" + CustomerID.ToString(), "", "");
                    if (!Directory.Exists(ServiceTempFilesPath + Path.DirectorySeparatorChar + CustomerID))
                    {
                        Directory.CreateDirectory(ServiceTempFilesPath + Path.DirectorySeparatorChar + CustomerID);
                    }
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-1;CustomerID=" + CustomerID.ToString(), "", "");
                    Microsoft.Office.Interop.Excel.Application xlApp = null;
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-2;CustomerID=" + CustomerID.ToString(), "", "");
                    Microsoft.Office.Interop.Excel.Workbook xlWorkBook = null;
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-3;CustomerID=" + CustomerID.ToString(), "", "");
                    Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet = null;
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-4;CustomerID=" + CustomerID.ToString(), "", "");
                    object misValue = System.Reflection.Missing.Value;
                    // Excel creation is tried a second time if the first attempt fails. If both
                    // fail, xlApp stays null, Workbooks.Add throws, and the outer catch logs it
                    // and returns 0.
                    try { xlApp = new Microsoft.Office.Interop.Excel.Application(); }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath 1 new Excel.Application():pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";"  , ex.Message.ToString(), "");
                    }
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-5;CustomerID=" + CustomerID.ToString(), "", "");
                    if (xlApp == null)
                    {
                        //release it
                        try
                        {
                            releaseObject(xlApp, "xlApp");
                            sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-6;CustomerID=" + CustomerID.ToString(), "", "");
                            xlApp = new Microsoft.Office.Interop.Excel.Application();
                        }
                        catch (Exception ex)
                        {
                            log_type = "Error";
                            sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath 2 new Excel.Application():pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";"  , ex.Message.ToString(), "");
                        }
                    }
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-7;CustomerID=" + CustomerID.ToString(), "", "");
                    xlWorkBook = xlApp.Workbooks.Add(misValue);
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-8;CustomerID=" + CustomerID.ToString(), "", "");
                    try
                    {
                        // The workbook is reduced to one sheet named Sheet1. GetSheetExcel later
                        // renames that sheet for the first form because its name contains "Sheet".
                        xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);
                        xlWorkSheet.Name = "Sheet1";
                    }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath get sheet:pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";"  , ex.Message.ToString(), "");
                    }
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 1-9;CustomerID=" + CustomerID.ToString(), "", "");
                    //delete all plus sheet1
                    try
                    {
                        // Sheets are deleted from the last index down to 2 so the remaining
                        // indices stay valid. For example, with 3 sheets it deletes sheet 3 and
                        // then sheet 2.
                        for (int i = xlWorkBook.Worksheets.Count; i > 1; i--)
                        {
                            xlWorkBook.Sheets[i].Delete();
                        }
                    }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath delete sheet:pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";"  , ex.Message.ToString(), "");
                    }
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 2;CustomerID=" + CustomerID.ToString(), "", "");
                    // This tracker holds one string[1,3] per sheet: the sheet name, the last call
                    // script ID and the last row used. SetArrayDormCallScriptID reads and updates
                    // it.
                    List<object> arrFormCallScriptID = new List<object>();

                    for (int i = 0; i < arrExel.Count; i++)
                    {
                        _callscriptid = 0;
                        _FormName1 = "";

                        _formid = 0;

                        string strArrayItem = ((string[,])arrExel[i])[0, 1];
                        string[] parts = strArrayItem.Split(new string[] { "^@^" }, StringSplitOptions.None);//split item

                        DataTable dtFromCall = new DataTable();

                        // Items that do not split into exactly three parts are skipped without a
                        // log.
                        if (parts.Length == 3)
                        {
                            _formid = Input.Num(parts[0]);
                            _callscriptid = Input.Num(parts[1]);

                            string answersJson = Input.Str(parts[2]);
                            dtFromCall = new DataTable();
                            try
                            {
                                // A JSON failure is logged and leaves an empty table, so the item
                                // is skipped at the row check below.
                                dtFromCall = JsonConvert.DeserializeObject<DataTable>(answersJson);
                            }
                            catch (Exception ex)
                            {
                                log_type = "Error";
                                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath JsonConvert:FormID=" + _formid + ";CallScriptID=" + _callscriptid + ";"  , ex.Message.ToString(), "");
                            }
                            log_type = "Information";
                            sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 3;CustomerID=" + CustomerID.ToString(), "", "");
                            if (dtFromCall.Rows.Count > 0)
                            {
                                // The sheet name is cleaned by replacing the characters Excel does
                                // not allow in sheet names and cutting it to 30 characters, which
                                // is within Excel's 31-character limit.
                                _FormName1 = Input.Str(dtFromCall.Rows[0]["CallDetails"]).Trim();

                                _FormName1 = _FormName1.Replace("\\", "-");
                                _FormName1 = _FormName1.Replace("/", "-");
                                _FormName1 = _FormName1.Replace("?", " ");
                                _FormName1 = _FormName1.Replace("*", " ");
                                _FormName1 = _FormName1.Replace("]", " ");
                                _FormName1 = _FormName1.Replace("[", " ");
                                _FormName1 = _FormName1.Replace(":", " ");
                                if (_FormName1.Length > 30) { _FormName1 = _FormName1.Substring(0, 30); }
                                // The sheet is cleared so GetSheetExcel always assigns the sheet
                                // for this name.
                                xlWorkSheet = null;
                                log_type = "Information";
                                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 4;CustomerID=" + CustomerID.ToString(), "", "");
                                GetSheetExcel(ref xlWorkBook, ref xlWorkSheet, _FormName1);
                                log_type = "Information";
                                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 5;CustomerID=" + CustomerID.ToString(), "", "");
                                bool newCallTitle = false;
                                int numRows = 0;
                                // This call gives the row for this item and whether a title row is
                                // needed. For example, the first item on sheet F with script 10
                                // gives row 2 with a title. A second item with script 10 gives row
                                // 3 with no title. An item with script 11 then gives row 5 with a
                                // title on row 4.
                                SetArrayDormCallScriptID(ref arrFormCallScriptID, _FormName1, _callscriptid.ToString(), ref newCallTitle, ref numRows);
                                log_type = "Information";
                                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 6;CustomerID=" + CustomerID.ToString(), "", "");
                                Microsoft.Office.Interop.Excel.Range formatRange = null;
                                try
                                {
                                    if (newCallTitle)
                                    {
                                        // The title is written one row above the data row, and
                                        // numRows is restored afterwards.
                                        numRows = numRows - 1;
                                        string titleCellAddress;
                                        foreach (DataRow row in dtFromCall.Rows)
                                        {
                                            try
                                            {
                                                // The value goes to column number ID, but the
                                                // formatting uses the address built from
                                                // ExelColumnID and the row. The two must name the
                                                // same column, or the formatting lands on another
                                                // cell.
                                                titleCellAddress = Input.Str(row["ExelColumnID"]) + numRows.ToString();
                                                xlWorkSheet.Cells[numRows, Input.Num(row["ID"])] = Input.Str(row["QuestionText"]);

                                                formatRange = xlWorkSheet.get_Range(titleCellAddress, Type.Missing);

                                                formatRange.Interior.Color = System.Drawing.Color.Yellow.ToArgb();

                                                formatRange.Borders.Color = System.Drawing.Color.Black.ToArgb();
                                                formatRange.Font.Bold = true;
                                                formatRange.Font.Color = System.Drawing.Color.Blue.ToArgb();
                                                formatRange.VerticalAlignment = XlVAlign.xlVAlignTop;
                                                formatRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                                                formatRange.EntireColumn.AutoFit();
                                            }
                                            catch (Exception ex)
                                            {
                                                log_type = "Error";
                                                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,newCallTitle=true,cath new title:FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";numRows=" + numRows.ToString() + ";"  , ex.Message.ToString(), "");
                                            }
                                        }
                                        numRows = numRows + 1;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log_type = "Error";
                                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,newCallTitle=true,cath1:FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";numRows=" + numRows.ToString() + ";"  , ex.Message.ToString(), "");
                                }
                                //write avery row into exel
                                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 7-1;CustomerID=" + CustomerID.ToString(), "", "");
                                string answerCellAddress;
                                try
                                {
                                    foreach (DataRow row in dtFromCall.Rows)
                                    {
                                        // Each answer is written to its column on the data row,
                                        // right-aligned, and its column is auto-fitted.
                                        answerCellAddress = Input.Str(row["ExelColumnID"]) + numRows.ToString();
                                        xlWorkSheet.Cells[numRows, Input.Num(row["ID"])] = Input.Str(row["CallDetails"]);
                                        formatRange = xlWorkSheet.get_Range(answerCellAddress, Type.Missing);
                                        formatRange.VerticalAlignment = XlVAlign.xlVAlignTop;
                                        formatRange.HorizontalAlignment = XlHAlign.xlHAlignRight;
                                        formatRange.EntireColumn.AutoFit();
                                        // The counter goes up by one per answer cell. For example,
                                        // an item with four answers adds 4.
                                        num_rows_exel = num_rows_exel + 1;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log_type = "Error";
                                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,newCallTitle=true,cath2:FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";numRows=" + numRows.ToString() + ";"  , ex.Message.ToString(), "");
                                }
                            }
                        }
                    }
                    try
                    {
                        // When no cell was written, nothing is saved and no file is created. The
                        // workbook is still closed and Excel quit below.
                        if (num_rows_exel > 0)
                        {
                            // Each Delete shifts the later columns left. Deleting column 5 and
                            // then column 6 three times removes the original columns 5, 7, 8 and 9
                            // of every worksheet in the application.
                            foreach (Microsoft.Office.Interop.Excel.Worksheet wSheet1 in xlWorkBook.Application.Worksheets)
                            {
                                wSheet1.Columns[5, Type.Missing].EntireColumn.Delete();
                                wSheet1.Columns[6, Type.Missing].EntireColumn.Delete();
                                wSheet1.Columns[6, Type.Missing].EntireColumn.Delete();
                                wSheet1.Columns[6, Type.Missing].EntireColumn.Delete();
                            }
                            // xlOpenXMLWorkbook saves in the .xlsx format that pathExel ends with.
                            xlWorkBook.SaveAs(pathExel, Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue, misValue, misValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,newCallTitle=true,cath3:FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";"  , ex.Message.ToString(), "");
                    }
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 9;CustomerID=" + CustomerID.ToString(), "", "");
                    try
                    {
                        // Closed without saving: SaveAs above already wrote the file, and a run
                        // that wrote no cell leaves none.
                        xlWorkBook.Close(false, misValue, misValue);
                    }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath xlWorkBook.Close:FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";"  , ex.Message.ToString(), "");
                    }
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 10;CustomerID=" + CustomerID.ToString(), "", "");
                    try
                    {
                        // Quit comes before the COM references are released, and each step has its
                        // own try so one failure does not skip the rest.
                        xlApp.Quit();
                    }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath xlApp.Quit():FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";"  , ex.Message.ToString(), "");
                    }
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 11;CustomerID=" + CustomerID.ToString(), "", "");
                    try
                    {
                        releaseObject(xlWorkSheet, "xlWorkSheet");
                        releaseObject(xlWorkBook, "xlWorkBook");
                        releaseObject(xlApp, "xlApp");
                    }
                    catch (Exception ex)
                    {
                        log_type = "Error";
                        sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath releaseObject:FormID=" + _formid + ";FormName=" + _FormName1 + ";CallScriptID=" + _callscriptid + ";"  , ex.Message.ToString(), "");
                    }
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel 12", "", "");
                }
            }
            catch (Exception ex)
            {
                log_type = "Error";
                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GreateExel,cath first:pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";"  , ex.Message.ToString(), "");
            }
            // Returns 0 when the file already existed or when every failure happened before the
            // first answer cell was written.
            return num_rows_exel;
        }
        /// <summary>
        /// Finds or makes the sheet for FormName in three passes. First it looks for an exact name
        /// match. Then it renames the first sheet whose name contains "Sheet" (case-sensitive).
        /// Finally it adds a new sheet. The chosen sheet is returned through xlWorkSheet.
        /// </summary>
        private void GetSheetExcel(ref Microsoft.Office.Interop.Excel.Workbook xlWorkBook, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet, string FormName)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            string _SheetText = "";
            bool _flagSheet = false;
            for (int i1 = 1; i1 <= xlWorkBook.Worksheets.Count; i1++)
            {
                xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkBook.Worksheets[i1];
                _SheetText = xlWorkSheet.Name;
                if (FormName == _SheetText)
                {
                    _flagSheet = true;
                    break;
                }
            }
            if (!_flagSheet)
            {
                for (int i1 = 1; i1 <= xlWorkBook.Worksheets.Count; i1++)
                {
                    xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkBook.Worksheets[i1];
                    _SheetText = xlWorkSheet.Name;
                    if (_SheetText.IndexOf("Sheet") != -1)
                    {
                        try
                        {
                            // A rename that fails is logged, and the search moves on to the next
                            // sheet whose name contains "Sheet".
                            xlWorkSheet.Name = FormName;
                            _flagSheet = true;
                        }
                        catch (Exception ex)
                        {
                            log_type = "Error";
                            sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GetSheetExcel,cath1:FormName=" + FormName + ";"  , ex.Message.ToString(), "");
                            continue;
                        }
                        break;
                    }
                }
            }
            if (!_flagSheet)
            {
                //add sheet
                Microsoft.Office.Interop.Excel.Sheets sheets = null;
                sheets = xlWorkBook.Sheets;
                try
                {

                    // The new sheet is added before the first one, so sheets added this way end up
                    // in reverse order of creation. If adding fails, xlWorkSheet is left at the
                    // last sheet visited above.
                    xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)sheets.Add(sheets.get_Item(1),
                                                        System.Type.Missing,
                                                        System.Type.Missing,
                                                        System.Type.Missing);
                    xlWorkSheet.Name = FormName;
                }
                catch (Exception ex)
                {
                    log_type = "Error";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "GetSheetExcel,cath2:FormName=" + FormName + ";"  , ex.Message.ToString(), "");
                }
            }

        }
        /// <summary>
        /// Works out the next row for a sheet and whether a title row is needed. A new sheet starts
        /// at row 2 with a title. A new call script on a known sheet moves down two rows so row+1
        /// can take the title, and the same script moves down one row. The row is saved back into
        /// the tracker.
        /// </summary>
        private void SetArrayDormCallScriptID(ref List<object> lstFormCallScriptID, string FormName, string CallScriptID, ref bool newCallTitle, ref int numRows)
        {
            bool found = false;
            string[,] strItem = new string[1, 3];
            try
            {
                for (int i = 0; i < lstFormCallScriptID.Count; i++)
                {
                    if (FormName == ((string[,])lstFormCallScriptID[i])[0, 0].Trim())
                    {
                        found = true;
                        // The stored row number is kept as a string in [0,2] and read back with
                        // Input.Num.
                        numRows = Input.Num(((string[,])lstFormCallScriptID[i])[0, 2]);
                        if (CallScriptID != ((string[,])lstFormCallScriptID[i])[0, 1].Trim())
                        {
                            ((string[,])lstFormCallScriptID[i])[0, 1] = CallScriptID.ToString();
                            newCallTitle = true;
                            //plus title line
                            numRows = numRows + 2;
                        }
                        else
                        {
                            //add row to exist callscript
                            numRows = numRows + 1;
                        }
                        ((string[,])lstFormCallScriptID[i])[0, 2] = numRows.ToString();
                        break;
                    }
                }
                if (!found)
                {
                    strItem = new string[1, 3];
                    strItem[0, 0] = FormName.Trim();
                    strItem[0, 1] = CallScriptID.ToString();
                    strItem[0, 2] = "2";
                    lstFormCallScriptID.Add(strItem);
                    numRows = 2;
                    newCallTitle = true;
                }
            }
            catch (Exception ex)
            {
                sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
                log_type = "Error";
                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "SetArrayDormCallScriptID:FormName=" + FormName + ";CallScriptID=" + CallScriptID + ";"  , ex.Message.ToString(), "");
            }
        }
        /// <summary>
        /// ReleaseComObject lowers the COM wrapper's reference count. Setting obj to null changes
        /// only this local parameter. GC.Collect runs in finally on every call, even for a null
        /// object.
        /// </summary>
        private void releaseObject(object obj, string name_release)
        {
            try
            {
                if (obj != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                    obj = null;
                }
            }
            catch (Exception ex)
            {
                obj = null;
                log_type = "Error";
                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "releaseObject cath :name_release=" + name_release + ";"  , ex.Message.ToString(), "");

            }
            finally
            {
                GC.Collect();
            }
        }
        /// <summary>
        /// Builds a typed table with five columns and fills it from ReportsManager for the
        /// customer, call list and call range. It sorts the rows by form, call script and call,
        /// then lets ExcelExportService write the workbook with NPOI. The caller treats a non-empty
        /// result as a workbook that can be attached.
        /// </summary>
        private string CreateExcelNew(string pathExel, int customerId, string temp, int fromCall, int toCall,string listCalls)
        {
            DataTable dtEx = new DataTable();
            dtEx.Columns.Add("CallID", typeof(int));
            dtEx.Columns.Add("FormID", typeof(int));
            dtEx.Columns.Add("FormName", typeof(string));
            dtEx.Columns.Add("CallScriptID", typeof(int));
            dtEx.Columns.Add("ExelString", typeof(string));
            // The shared SMS state is emptied here and the same instances go to the exporter, so
            // nothing from an earlier build is carried over.
            _SmsSendedState.Clear();
            _EndClientForms.Clear();
            ReportsManager reportsManager = new ReportsManager();
            DataTable dtTemp = reportsManager.GetCallForExelDist(customerId, listCalls, fromCall, toCall);

            if (dtTemp.Rows.Count > 0)
            {
                try
                {
                    // With MissingSchemaAction.Add, the five typed columns are kept and any extra
                    // source columns are added. A merge failure is swallowed and leaves the table
                    // empty.
                    dtEx.Merge(dtTemp, false, MissingSchemaAction.Add);
                }
                catch (Exception)
                {
                }
            }
            DataView dv1 = dtEx.DefaultView;
            // The sort by form, then call script, then call is the same order CreateExelRound uses
            // within each form.
            dv1.Sort = "FormID,CallScriptID,CallID";
            DataTable sortedDT = dv1.ToTable();
            string strErr = "";
            ExcelExportService exporter = new ExcelExportService(sqlProviders, _SmsSendedState, _EndClientForms);
            return exporter.CreateExcelRound_NPOI(sortedDT, ref strErr, pathExel, customerId, temp);
        }

        /// <summary>
        /// Interop version of the workbook builder. It makes one sheet per distinct FormID, named
        /// by FormName, and one Excel row per call from the call's JSON answers. A title row starts
        /// each run of calls with the same script and answer count. Returns pathExel when the file
        /// is saved and "" otherwise, and sets str_err only when the save fails.
        /// </summary>
        public String CreateExelRound(DataTable dtEx, ref string str_err, string pathExel, int customerID, string serviceTempFilesPath)
        {
            string _returnMsg = "";
            string _FormName = "";
            Boolean addSmsSentColumn = false;
            try
            {
                log_type = "Information";
                sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "CreateExelRound 1;CustomerID=" + customerID.ToString(), "", "");
                // The customer folder is created even when the file already exists, and in that
                // case "" is returned without any Excel work.
                if (!Directory.Exists(serviceTempFilesPath + Path.DirectorySeparatorChar + customerID))
                {
                    Directory.CreateDirectory(serviceTempFilesPath + Path.DirectorySeparatorChar + customerID);
                }
                if (!File.Exists(pathExel))
                {
                    log_type = "Information";
                    sqlProviders.SetLogsQueueService("-1", log_type, SqlProviders.EnuLogSource.Email.ToString(), "CreateExelRound 1-1;CustomerID=" + customerID.ToString(), "", "");
                    Microsoft.Office.Interop.Excel.Application xlApp = null;
                    Microsoft.Office.Interop.Excel.Workbook xlWorkBook = null;
                    Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet = null;
                    CreateAppExel(ref xlApp, pathExel, ref xlWorkBook, ref xlWorkSheet, customerID);
                    object misValue = System.Reflection.Missing.Value;
                    Microsoft.Office.Interop.Excel.Range formatRange = null;
                    int lastColumnCount = -1;
                    int lastRowWrited = 0;
                    DataView dv = new DataView(dtEx);
                    // The distinct FormIDs come out in order of their first appearance in dtEx.
                    DataTable formIDs = dv.ToTable(true, "FormID");
                    int _FormID = 0;
                    int _callscriptid = 0;
                    int titleCallScriptID = 0;
                    Boolean isCallInserted = false;
                    foreach (DataRow row1 in formIDs.Rows)
                    {
                        _FormID = Input.Num(row1["FormID"]);
                        _callscriptid = 0;
                        _FormName = "";
                        lastRowWrited = 0;
                        lastColumnCount = -1;
                        // Field<int> needs FormID, CallScriptID and CallID to be non-null
                        // integers. A DBNull in any of them throws and ends the build in the outer
                        // catch.
                        DataTable formRows = dtEx.AsEnumerable().Where(row => row.Field<int>("FormID") == _FormID).OrderBy(row => row.Field<int>("CallScriptID")).ThenBy(row => row.Field<int>("CallID")).CopyToDataTable();
                        if (formRows.Rows.Count > 0)
                        {
                            isCallInserted = false;
                            _FormName = Input.Str(formRows.Rows[0]["FormName"]).Trim();
                            // titleCallScriptID is set to the first script, and lastColumnCount of
                            // -1 ensures the first row of each form gets a title.
                            titleCallScriptID = Input.Num(formRows.Rows[0]["CallScriptID"]);
                            xlWorkSheet = null;
                            GetSheetExcel(ref xlWorkBook, ref xlWorkSheet, _FormName);
                            string[,] data_calls = new string[0, 0];
                            string[,] data_titles = new string[0, 0];
                            foreach (DataRow row in formRows.Rows)
                            {
                                DataTable dtFromCall_Title = new DataTable();
                                bool newCallTitle = true;
                                string answersJson = Input.Str(row["ExelString"]);
                                _callscriptid = Input.Num(row["CallScriptID"]);
                                try
                                {
                                    dtFromCall_Title = JsonConvert.DeserializeObject<DataTable>(answersJson);
                                    if (dtFromCall_Title.Rows.Count > 0)
                                    {
                                        // The ID column is read as long because the JSON converter
                                        // gives integer columns a 64-bit type. maxID would give
                                        // the next ID for the extra question row.
                                        DataRow maxIdRow = dtFromCall_Title.AsEnumerable().OrderByDescending(r => r.Field<long>("ID")).CopyToDataTable().Rows[0];
                                        DataRow newRow;
                                        newRow = dtFromCall_Title.NewRow();
                                        long maxID = SqlProviders.setValue(maxIdRow, "ID", (long)0);
                                        // addSmsSentColumn is false and is never set in this method,
                                        // so the extra SMS-sent question column is never added
                                        // here.
                                        if (addSmsSentColumn)
                                        {
                                            if (_EndClientForms.Where(p => p == SqlProviders.setValue(row, "FormID", 0)).Count() > 0)
                                            {
                                                string _question = "האם נשלח מסרון לפונה";
                                                string _text = string.Empty;
                                                int _keyid = SqlProviders.setValue(row, "Callid", 0);
                                                if (_SmsSendedState.ContainsKey(_keyid))
                                                {
                                                    _text = _SmsSendedState[_keyid] == true ? "כן" : "לא";
                                                }
                                                newRow["ID"] = maxID + 1;
                                                newRow["QuestionText"] = _question;
                                                newRow["CallDetails"] = _text;
                                                dtFromCall_Title.Rows.Add(newRow);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SetLog(false, "CreateExelRound JsonConvert:FormID=" + _FormID + ";CallScriptID=" + _callscriptid + ";ex.Message=" + ex.Message.ToString());
                                }
                                // The number of answers is also the width of the Excel row, and
                                // the answer with ID n goes into column n. IDs must therefore run
                                // from 1 to the answer count, or the array writes below throw.
                                int dataColumnCount = dtFromCall_Title.Rows.Count;
                                if (dataColumnCount > 0)
                                {
                                    // A title row is written on the first row of a form
                                    // (lastColumnCount == -1), on a change of call script, or
                                    // when the number of answers differs from the last title.
                                    if (lastColumnCount == -1 || _callscriptid != titleCallScriptID || dataColumnCount != lastColumnCount)
                                    {
                                        newCallTitle = true;
                                        lastColumnCount = dataColumnCount;
                                        titleCallScriptID = _callscriptid;
                                    }
                                    else
                                    { newCallTitle = false; }

                                    //write avery row into exel
                                    if (newCallTitle)
                                    {
                                        // Whenever the answer count changes, a title is forced.
                                        // Flushing here first empties the buffer, so every row
                                        // buffered after a title has the same width as that title.
                                        InsertCallsIntoExel(ref data_calls, ref lastRowWrited, ref xlWorkSheet, ref isCallInserted);
                                        //inser the title
                                        lastRowWrited = lastRowWrited + 1;
                                        // The title array is a single row as wide as the answer
                                        // count, written in one range assignment.
                                        data_titles = new string[1, dataColumnCount];
                                        try
                                        {
                                            foreach (DataRow row2 in dtFromCall_Title.Rows)
                                            {
                                                int column = Input.Num(row2["ID"]) - 1;
                                                data_titles[0, column] = Input.Str(row2["QuestionText"]);
                                            }
                                            formatRange = xlWorkSheet.get_Range(xlWorkSheet.Cells[lastRowWrited, 1], xlWorkSheet.Cells[lastRowWrited, dataColumnCount]);
                                            formatRange.Value2 = data_titles;
                                            formatRange.Interior.Color = System.Drawing.Color.Yellow.ToArgb();
                                            formatRange.Borders.Color = System.Drawing.Color.Black.ToArgb();
                                            formatRange.Font.Bold = true;
                                            formatRange.Font.Color = System.Drawing.Color.Blue.ToArgb();
                                            formatRange.VerticalAlignment = XlVAlign.xlVAlignTop;
                                            formatRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                                            formatRange.EntireColumn.AutoFit();
                                        }
                                        catch (Exception ex)
                                        {
                                            SetLog(false, "CreateExelRound Insert Title of Form to Exel;ex.Message=" + ex.Message.ToString());
                                        }
                                    }
                                    //inser the data
                                    ResizeBidimArrayWithElements(ref data_calls, data_calls.GetLength(0) + 1, dataColumnCount);
                                    foreach (DataRow row2 in dtFromCall_Title.Rows)
                                    {
                                        data_calls[data_calls.GetLength(0) - 1, Input.Num(row2["ID"]) - 1] = Input.Str(row2["CallDetails"]);//convert to column exel nuber...
                                    }
                                }
                            }
                            // The last buffered block of each form is written here, after its
                            // final call.
                            InsertCallsIntoExel(ref data_calls, ref lastRowWrited, ref xlWorkSheet, ref isCallInserted);
                        }
                    }
                    //Delete the columns
                    //save the exel file
                    try
                    {
                        // isCallInserted is set by any successful flush. Deleting column 5 and
                        // then column 6 twice removes the original columns 5, 7 and 8, because
                        // columns shift left after each delete.
                        if (isCallInserted)
                        {
                            foreach (Microsoft.Office.Interop.Excel.Worksheet wSheet1 in xlWorkBook.Application.Worksheets)
                            {
                                wSheet1.Columns[5, Type.Missing].EntireColumn.Delete();
                                wSheet1.Columns[6, Type.Missing].EntireColumn.Delete();
                                wSheet1.Columns[6, Type.Missing].EntireColumn.Delete();
                            }
                            xlWorkBook.SaveAs(pathExel, Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook, misValue, misValue, misValue, misValue, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, misValue, misValue, misValue, misValue, misValue);
                            _returnMsg = pathExel;
                        }
                    }
                    catch (Exception ex)
                    {
                        SetLog(false, "CreateExelRound,newCallTitle=true,cath3:FormID=" + _FormID + ";FormName=" + _FormName + ";CallScriptID=" + _callscriptid + ";ex.Message=" + ex.Message.ToString());
                        str_err = ex.Message;
                        _returnMsg = "";
                    }
                    // CloseExel runs after the save whether or not it worked. It does not run when
                    // an exception reached the outer catch before this point.
                    CloseExel(ref xlApp,ref xlWorkBook,ref  xlWorkSheet);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // The stack trace and the message are logged as two separate records. The
                    // first log has its own try, so the second still runs.
                    SetLog(false, "CreateExelRound,cath first:pathExel=" + pathExel + ";CustomerID=" + customerID.ToString() + ";ex.StackTrace=" + ex.StackTrace.ToString());
                }
                catch (Exception ex1) { };
                SetLog(false, "CreateExelRound,cath first:pathExel=" + pathExel + ";CustomerID=" + customerID.ToString() + ";ex.Message=" + ex.Message.ToString());
            }
            return _returnMsg;
        }
        private void InsertCallsIntoExel(ref string[,] data_calls, ref int lastRowWrited, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet, ref Boolean isCallInserted)
        {
            // This value is the number of buffered rows. It is compared with zero so an empty
            // buffer writes nothing.
            int _dataColumnCount_calls = data_calls.GetLength(0);
            try
            {
                if (_dataColumnCount_calls > 0)
                {
                    // Worked example: after a title on row 1 and two buffered rows, the block goes
                    // to rows 2 and 3 and lastRowWrited ends at 4. The next title then lands on
                    // row 5, which leaves row 4 empty.
                    lastRowWrited = lastRowWrited + 1;
                    Microsoft.Office.Interop.Excel.Range cell1 = xlWorkSheet.Cells[lastRowWrited, 1];
                    lastRowWrited = lastRowWrited + data_calls.GetLength(0);
                    Microsoft.Office.Interop.Excel.Range cell2 = xlWorkSheet.Cells[(lastRowWrited - 1), data_calls.GetLength(1)];
                    Microsoft.Office.Interop.Excel.Range range = xlWorkSheet.get_Range(cell1, cell2);
                    // Assigning the 2-D array to Value2 writes the whole block in one COM call.
                    range.Value2 = data_calls;
                    range.VerticalAlignment = XlVAlign.xlVAlignTop;
                    range.HorizontalAlignment = XlHAlign.xlHAlignRight;
                    range.EntireColumn.AutoFit();
                    data_calls = new string[0, 0];
                    isCallInserted = true;
                }
            }
            catch (Exception ex)
            {
                // On failure the buffered rows are dropped and logged, and isCallInserted keeps
                // its earlier value.
                data_calls = new string[0, 0];
                SetLog(false, "InsertCallsIntoExel();ex.Message=" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Array.Copy treats the 2-D arrays as flat row-major storage, so row i is copied from
        /// offset i×oldCols to offset i×newCols. For example, resizing 2×3 to 3×3 copies offsets 0
        /// and 3, and any exception leaves original unchanged.
        /// </summary>
        private static void ResizeBidimArrayWithElements<T>(ref T[,] original, int rows, int cols)
        {
            try
            {
                // An empty array is replaced with one that has the target column count, so the row
                // stride used in the copy matches.
                if (original.GetLength(0) == 0)
                {
                    original = new T[0, cols];
                }
                var newArray = new T[rows, cols];
                int minRows = Math.Min(original.GetLength(0), newArray.GetLength(0));
                int minCols = Math.Min(original.GetLength(1), newArray.GetLength(1));
                for (int i = 0; i < minRows; i++)
                    Array.Copy(original, i * original.GetLength(1), newArray, i * newArray.GetLength(1), minCols);
                original = newArray;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Starts Excel, with one retry if the first attempt fails. It then opens a new workbook
        /// and leaves it with a single sheet named Sheet1, returning everything through the ref
        /// parameters. If Excel cannot be started, Workbooks.Add throws to the caller.
        /// </summary>
        private void CreateAppExel(ref Microsoft.Office.Interop.Excel.Application xlApp, string pathExel, ref Microsoft.Office.Interop.Excel.Workbook xlWorkBook, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet, int CustomerID)
        {
            object misValue = System.Reflection.Missing.Value;
            try
            {
                xlApp = new Microsoft.Office.Interop.Excel.Application();
            }
            catch (Exception ex)
            {
                SetLog(false, "CreateAppExel,cath 1 new Excel.Application():pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";ex.Message=" + ex.Message.ToString());
            }
            if (xlApp == null)
            {
                //release it
                try
                {
                    releaseObject(xlApp, "xlApp");
                    xlApp = new Microsoft.Office.Interop.Excel.Application();
                }
                catch (Exception ex)
                {
                    SetLog(false, "CreateAppExel,cath 2 new Excel.Application():pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";ex.Message=" + ex.Message.ToString());
                }
            }
            xlWorkBook = xlApp.Workbooks.Add(misValue);
            try
            {
                xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);
                xlWorkSheet.Name = "Sheet1";
            }
            catch (Exception ex)
            {
                SetLog(false, "CreateAppExel,cath get sheet:pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";ex.Message=" + ex.Message.ToString());
            }
            //delete all plus sheet1
            try
            {
                // Sheets are deleted from the last index down to 2 so the remaining indices stay
                // valid.
                for (int i = xlWorkBook.Worksheets.Count; i > 1; i--)
                {
                    xlWorkBook.Sheets[i].Delete();
                }
            }
            catch (Exception ex)
            {
                SetLog(false, "CreateAppExel,cath delete sheet:pathExel=" + pathExel + ";CustomerID=" + CustomerID.ToString() + ";ex.Message=" + ex.Message.ToString());
            }
        }
        //Log
        private void SetLog(bool type_mess, string mess_desc)
        {
            
            // Only messages with type_mess false are written, and they are always logged as Error
            // through sp_set_logs. Messages with true are dropped, and the local log_type hides
            // the field of the same name.
            if(!type_mess)
            {
                string log_type = (type_mess) ? "Information" : "Error";
                ListDictionary dic = new ListDictionary();
                dic.Add("@mess_desc", ("Exel Admin " + log_type + "=" + mess_desc));
                sqlProviders.LoadFromSql("sp_set_logs", dic);
            }
        }
        /// <summary>
        /// Like GetSheetExcel, but names are compared with every "..." removed. A name longer than
        /// 27 characters after trimming is cut to its first 27 characters plus "..." before any
        /// rename or new sheet. For example, a 40-character name becomes 30 characters.
        /// </summary>
        private void GetSheetExcel2(ref Microsoft.Office.Interop.Excel.Workbook xlWorkBook, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet, string FormName)
        {
            string _SheetText = "";
            bool _flagSheet = false;
            for (int i1 = 1; i1 <= xlWorkBook.Worksheets.Count; i1++)
            {
                xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkBook.Worksheets[i1];
                _SheetText = xlWorkSheet.Name;
                if (FormName.Replace("...", "") == _SheetText.Replace("...", ""))
                {
                    _flagSheet = true;
                    break;
                }
            }
            if (!_flagSheet)
            {
                FormName = FormName.Trim().Length > 27 ? FormName.Substring(0, 27) + "..." : FormName.Trim();
                for (int i1 = 1; i1 <= xlWorkBook.Worksheets.Count; i1++)
                {
                    xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)xlWorkBook.Worksheets[i1];
                    _SheetText = xlWorkSheet.Name;
                    if (_SheetText.IndexOf("Sheet") != -1)
                    {
                        try
                        {
                            xlWorkSheet.Name = FormName;
                            _flagSheet = true;
                        }
                        catch (Exception ex)
                        {
                            SetLog(false, "GetSheetExcel,cath1:FormName=" + FormName + ";ex.Message=" + ex.Message.ToString());
                            continue;
                        }
                        break;
                    }
                }
            }
            if (!_flagSheet)
            {
                Microsoft.Office.Interop.Excel.Sheets sheets = null;
                sheets = xlWorkBook.Sheets;
                try
                {

                    xlWorkSheet = (Microsoft.Office.Interop.Excel.Worksheet)sheets.Add(sheets.get_Item(1),
                                                        System.Type.Missing,
                                                        System.Type.Missing,
                                                        System.Type.Missing);
                    xlWorkSheet.Name = FormName;
                }
                catch (Exception ex)
                {
                    SetLog(false, "GetSheetExcel,cath2:FormName=" + FormName + ";ex.Message=" + ex.Message.ToString());
                }
            }
        }
        /// <summary>
        /// Closes the workbook without saving, quits Excel, then releases the sheet, the workbook
        /// and the application. Each step has its own try, so a failure is logged and the later
        /// steps still run.
        /// </summary>
        private void CloseExel(ref Microsoft.Office.Interop.Excel.Application xlApp, ref Microsoft.Office.Interop.Excel.Workbook xlWorkBook, ref Microsoft.Office.Interop.Excel.Worksheet xlWorkSheet)
        {
            object misValue = System.Reflection.Missing.Value;
            try
            {
                xlWorkBook.Close(false, misValue, misValue);
            }
            catch (Exception ex)
            {
                SetLog(false, "CreateExelRound xlWorkBook.Close ex.Message=" + ex.Message.ToString());
            }
            try
            {
                xlApp.Quit();
            }
            catch (Exception ex)
            {
                SetLog(false, "CreateExelRound xlApp.Quit() ex.Message=" + ex.Message.ToString());
            }
            try
            {
                releaseObject(xlWorkSheet, "xlWorkSheet");
                releaseObject(xlWorkBook, "xlWorkBook");
                releaseObject(xlApp, "xlApp");
            }
            catch (Exception ex)
            {
                SetLog(false, "CreateExelRound releaseObject ex.Message=" + ex.Message.ToString());
            }
        }
    }
}
