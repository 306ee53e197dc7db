/*
 * Reads and writes customer records and their nested call-handling configuration: departments,
 * categories, forms (Sheet), call scripts, questions, answers and warnings at each level. Two data
 * paths are used side by side. Entity queries run through a short-lived CallBizEntities context
 * per call. Stored procedures run through SqlProviders with the SqlCallbiz connection string, and
 * their DataRows are mapped by the private Set* helpers. Nothing is kept between calls: each
 * method opens and disposes its own context or provider, so returned entities are detached
 * snapshots. A few methods reach outside the database: one posts card data to a company's token
 * endpoint, and one caches remote audio files in a configured folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HelperCommon;
using System.Collections.Specialized;
using CallBizDTO;
using System.Data;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.SqlServer;
using System.Configuration;
using CallBizDTO.BLL;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using CallBizDTO.BLL.IO;

namespace DorvoFen
{
    /// <summary>
    /// Holds no instance state, so one instance can serve any number of calls. Every public method
    /// is independent, and callers need not call them in any particular order.
    /// </summary>
    public class CustomerManager
    {
        public const string PELECARD_URL = "PelecardUrl";
        public const string PELECARD_TERMINAL = "PelecardTerminal";
        public const string PELECARD_USER = "PelecardUser";
        public const string PELECARD_PASSWORD = "PelecardPassword";

        #region Customer Management
        /// <summary>
        /// Checks if customer name exist and if it does return the customer
        /// </summary>
        /// <param name="CustomerName"></param>
        /// <returns></returns>
        public Customer CheckIfCustomerNameExist(string CustomerName)
        {
            // SingleOrDefault returns null when no customer has this exact title. It throws
            // InvalidOperationException when two or more customers share the title, and inactive
            // customers are included in the check.
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Query the database to check if the name already exist.
                return dbContext.Customers.SingleOrDefault(p => p.Title == CustomerName);
            }
        }

        /// <summary>
        /// Matches the exact subscriber number among active customers only, so an inactive customer
        /// with the same number is not reported; two active customers with one number make
        /// SingleOrDefault throw.
        /// </summary>
        public Customer CheckIfCustomerPhoneAlreadyExist(string phone)
        {
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Query the database to check if the phone already exist.
                return dbContext.Customers.SingleOrDefault(p => p.SubscriberNum == phone && p.IsActive == true);
            }
        }

        /// <summary>
        /// Search Customer function - for staff use only..
        /// </summary>
        /// <param name="SearchCode">1 - by customer name, 2 - bycustomer serial number, 3 - by department search</param>
        /// <param name="SearchParameter"> search string</param>
        /// <returns></returns>
        public List<Customer> SearchCustomer(int SearchCode, string SearchParameter)
        {
            // Searches active customers across all companies, because companyID keeps its null
            // default and the company filter is skipped.
            return SearchCustomer(SearchCode, SearchParameter, true);
        }

        /// <summary>
        /// Search Customer function - for staff use only..
        /// </summary>
        /// <param name="SearchCode">1 - by customer name, 2 - bycustomer serial number, 3 - by department search</param>
        /// <param name="SearchParameter"> search string</param>
        /// <returns></returns>
        public List<Customer> SearchCustomerNotActive(int SearchCode, string SearchParameter)
        {
            // Runs the same search with isActive false, so it finds only deactivated customers
            // and, in department search, only deactivated departments of deactivated customers.
            return SearchCustomer(SearchCode, SearchParameter, false);
        }

        /// <summary>
        /// Search Customer function - for staff use only..
        /// </summary>
        /// <param name="SearchCode">1 - by customer name, 2 - bycustomer serial number, 3 - by department search</param>
        /// <param name="SearchParameter"> search string</param>
        /// <returns></returns>
        public List<Customer> SearchCustomer(int SearchCode, string SearchParameter, bool isActive, string companyID = null)
        {
            // Starts empty, so an unrecognised SearchCode with no companyID returns an empty list.
            List<Customer> retCustomersList = new List<Customer>();
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Query the database to get all matching customers.
                IQueryable<Customer> customers = dbContext.Customers;

                // The company filter applies only to a non-empty companyID. Null and an empty
                // string both skip it.
                if ((companyID != string.Empty) && (companyID != null))
                {
                    // Int32.Parse throws FormatException for any non-numeric companyID, before any
                    // query runs.
                    int company = Int32.Parse(companyID);
                    // A customer whose CompanyID is null compares its substituted value with
                    // itself and always passes. For companyID "7", customers with CompanyID 7 or
                    // no company are kept and those with CompanyID 8 are dropped.
                    customers = customers.Where(p => ((p.CompanyID.HasValue) ? p.CompanyID.Value : company) == company);
                    // This list is returned only when SearchCode matches no case. It then holds
                    // every customer of the company, both active and inactive, because no IsActive
                    // filter is applied here.
                    retCustomersList = customers.ToList();
                }

                // Each case builds its query on the company-filtered customers, so the company
                // filter composes into the SQL of the chosen search rather than being applied in
                // memory.
                switch (SearchCode)
                {
                    case 1:
                        // Contains becomes a substring match in SQL, so the parameter "ab" matches
                        // the titles "Cab" and "Abba" only as far as the database collation treats
                        // case.
                        retCustomersList = customers.Where(p => p.Title.Contains(SearchParameter) && p.IsActive == isActive).ToList();
                        break;
                    case 2:
                        // Partial matches are accepted, so "123" finds every subscriber number
                        // that contains those digits anywhere.
                        retCustomersList = customers.Where(p => p.IsActive == isActive && p.SubscriberNum.Contains(SearchParameter)).ToList();
                        break;
                    case 3:
                        // Finds departments whose description contains the text. The customers.Any
                        // subquery keeps the company filter in force, and Include loads each
                        // department's Customer so it can be read after the context closes. Both
                        // the department and its customer must have the requested IsActive value.
                        Department[] retDepartmentList = dbContext.Departments.Include("Customer").Where(p => customers.Any(c => c.ID == p.CustomerID) && p.Customer.IsActive == isActive && p.Description.Contains(SearchParameter) && p.IsActive == isActive).ToArray();
                        // Clearing drops the company-wide list from the company filter, so only
                        // customers that own a matching department remain.
                        retCustomersList.Clear();
                        foreach (Department currenDepartment in retDepartmentList)
                        {
                            retCustomersList.Add(currenDepartment.Customer);
                        }
                        break;
                    default:
                        break;
                }
            }
            // One customer owning several matching departments appears once per department above.
            // The context hands back a single instance per customer key, so Distinct collapses
            // those repeats into one entry.
            return retCustomersList.Distinct().ToList();
        }

        /// <summary>
        /// get priority of customer by priority_code from table priority_customers in db
        /// </summary>
        /// <param name="customerID"> search string</param>
        /// <returns>Priority</returns>
        public int GetCustomerPriority(int customerID)
        {
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Selecting the int PriorityCode and calling SingleOrDefault gives 0 when the
                // customer has no priority row. Two rows for one customer throw.
                return dbContext.PriorityCustomers.Where(p => p.CustomerID == customerID).Select(p => p.PriorityCode).SingleOrDefault();
            }
        }

        /// <summary>
        /// Fetch all customers
        /// </summary>
        /// <returns></returns>
        public Customer[] GetAllCustomers()
        {
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Only active customers are returned. The array is materialised before the context
                // is disposed, so navigation properties that were not loaded stay empty.
                return dbContext.Customers.Where(p => p.IsActive == true).ToArray();
            }
        }

        /// <summary>
        /// Pages through active customers for a debit run. The caller passes the highest ID it has
        /// seen, starting below the first ID, and receives up to 500 customers ordered by ID.
        /// </summary>
        public List<Customer> GetAllCustomersForDebitsFull(int Month, int Year,int CustomerIDLast)
        {
            List<Customer> retCustomersList = new List<Customer>();
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Ordering by ID before Take makes the pages follow each other without gaps. After
                // a page ending at ID 1500, passing 1500 returns the customers from 1501 on.
                retCustomersList = dbContext.Customers.Where(p => p.IsActive == true && p.ID > CustomerIDLast).OrderBy(c => c.ID).Take(500).ToList();
                // Once the active pages are used up, the same call switches to customers whose
                // service ended, so one more call after the last active page yields the ended
                // customers.
                if((retCustomersList==null)||(retCustomersList.Count()==0))
                {
                    // Builds midnight on the first day of the month, so Month 3 includes every
                    // customer whose service ended on or after the first of March. A Month outside
                    // 1 to 12 makes the DateTime constructor throw.
                    DateTime dtDebit = new DateTime(Year, Month, 1, 0, 0, 0);
                    // Rows with a null EndService fail the comparison in SQL and are left out,
                    // which is why EndService.Value below never meets a null.
                    retCustomersList = dbContext.Customers.Where(p => p.IsActive == false && p.EndService.Value >= dtDebit).ToList();
                    foreach (Customer itm in retCustomersList)
                    {
                        // Appends the end date in parentheses to the title, as in
                        // "Acme(15/03/...)" with the year after the last slash. The change stays
                        // on the returned objects only, because SaveChanges is never called here.
                        itm.Title = itm.Title + "(" + itm.EndService.Value.ToString("dd/MM/yyy") + ")";
                    }

                }
            }
            return retCustomersList;
        }

        /// <summary>
        /// Fetch all customers debits
        /// </summary>
        /// <returns></returns>
        public List<Customer> GetAllCustomersForDebits(int Month, int Year)
        {
            List<Customer> retCustomersList = new List<Customer>();
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Midnight on the first of the requested month is the cut-off, as in the paged
                // version above.
                DateTime dtDebit = new DateTime(Year, Month, 1, 0, 0, 0);
                // Returns only deactivated customers whose service ended on or after that first
                // day. Active customers are never included here.
                retCustomersList = dbContext.Customers.Where(p => p.IsActive == false && p.EndService.Value >= dtDebit).ToList();
                foreach (Customer itm in retCustomersList)
                {
                    // The suffixed title is for display in the returned list and is not written
                    // back to the database.
                    itm.Title = itm.Title + "(" + itm.EndService.Value.ToString("dd/MM/yyy") + ")";
                }
            }
            return retCustomersList;
        }

        /// <summary>
        /// Get all the details about a single customer
        /// </summary>
        /// <param name="CustomerId"></param>
        /// <returns></returns>
        public Customer GetSingleCustomerDetails(int CustomerId, bool isActive)
        {
            // An ID of 0 returns null without opening a context.
            if (CustomerId == 0)
            { return null; }
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // The IsActive filter means an existing customer with the other status yields
                // null.
                return dbContext.Customers.SingleOrDefault(p => p.ID == CustomerId && p.IsActive == isActive);
            }
        }

        /// <summary>
        /// Get all the details about a single customer
        /// </summary>
        /// <param name="CustomerId"></param>
        /// <returns></returns>
        public Customer GetSingleCustomerDetails(int CustomerId)
        {
            // Returns only an active customer, or null when the ID is 0, missing or inactive.
            return GetSingleCustomerDetails(CustomerId, true);
        }

        /// <summary>
        /// Get all the details about a single customer
        /// </summary>
        /// <param name="CustomerId"></param>
        /// <returns></returns>
        public Customer GetSingleCustomerDetailsNotActive(int CustomerId)
        {
            // Loads the customer only if it is deactivated, then reuses its Description field to
            // carry the result of a stored-procedure check on its subscriber number.
            Customer customer = GetSingleCustomerDetails(CustomerId, false);
            if (customer != null)
            {
                string SubscriberNum = customer.SubscriberNum;
                // Stays "0" when the procedure returns no rows. GetSubnumberIsactive uses "1" for
                // the same case.
                string isExistSubNum = "0";

                SqlProviders slqData = new SqlProviders();
                ListDictionary ld = new ListDictionary();
                ld.Add("@SubscriberNum", SubscriberNum);
                slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString; ;
                // sp_get_subnumber_isactive receives the customer's own subscriber number, and
                // only the isExistSubNum column of its first row is read.
                DataTable dtIsExist = slqData.LoadFromSqlDataTable("sp_get_subnumber_isactive", ld);
                if (dtIsExist.Rows.Count > 0)
                {
                    isExistSubNum = CallBizDTO.BLL.IO.Input.Str(dtIsExist.Rows[0]["isExistSubNum"]);
                }
                // Overwrites the description text on the returned object only, so callers of this
                // method read Description as the procedure's flag rather than as the stored text.
                customer.Description = isExistSubNum;
            }
            return customer;
        }

        public Customer GetCustomerByPhone(string Phone)
        {
            // A null, empty or whitespace phone returns null without touching the database.
            if (string.IsNullOrWhiteSpace(Phone))
            {
                return null;
            }
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Finds the active customer by subscriber number. Two active customers sharing it
                // make SingleOrDefault throw.
                Customer currentCustomer = dbContext.Customers.SingleOrDefault(p => p.SubscriberNum == Phone && p.IsActive == true);//phone number of the company
                if (currentCustomer == null) { return null; }
                // Hands only the ID on, so the full graph is loaded again in a second context by
                // GetCustomerCallScripts_ByCustomerId, which also repeats the active check.
                return this.GetCustomerCallScripts_ByCustomerId(currentCustomer.ID);
            }
        }

        /// <summary>
        /// Returns the customer's active departments, each holding only active categories, and each
        /// category holding only active sheets in Forms. No warnings or call scripts are loaded. It
        /// runs one query per department and one per category.
        /// </summary>
        public Department[] GetCustomersDetailsAndSetting_ByCustomerId(int id)
        {
            if (id == 0)
            { return null; }

            using (CallBizEntities dbContext = new CallBizEntities())
            {
                Department[] depsList = dbContext.Departments.Where(i => i.CustomerID == id && i.IsActive == true).ToArray();
                
                foreach (Department dep in depsList)
                {
                    // A fresh collection replaces whatever Categories held, so inactive categories
                    // never reach the caller.
                    TrackableCollection<Category> catList = new TrackableCollection<Category>();
                    List<Category> activeCategories = dbContext.Categories.Where(i => i.DepartmentID == dep.ID && i.IsActive == true).ToList();

                    foreach (Category c in activeCategories)
                    {
                        TrackableCollection<Sheet> trackSheetList = new TrackableCollection<Sheet>();
                        List<Sheet> sheetList = dbContext.Sheets.Where(p => p.CategoryID == c.ID && p.IsActive == true).ToList();
                        foreach (Sheet s in sheetList)
                        {
                            trackSheetList.Add(s);
                        }
                        // Assigning the filtered list replaces the category's Forms, so inactive
                        // sheets are left out.
                        c.Forms = trackSheetList;
                        catList.Add(c);
                    }
                    dep.Categories = catList;
                }
                return depsList;
            }
        }


        /// <summary>
        /// Get all the customer details with there script and setting, and return 
        /// </summary>
        /// <param name="CustomerID"></param>
        /// <returns></returns>
        public Customer GetCustomerDetailsAndCallScriptByDefault(int CustomerID, int DefaultDepartmentID)
        {
            // This path uses stored procedures and builds plain objects from DataRows instead of
            // loading entities.
            SqlProviders slqData = new SqlProviders();
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            ListDictionary ld = new ListDictionary();
            // An ID of 0 returns null, as does failing to find a department further down.
            if (CustomerID == 0)
            { return null; }

            // A DefaultDepartmentID of 0 means the caller wants the customer's default department,
            // and it is read from the first row of sp_get_departmentDefault.
            if (DefaultDepartmentID == 0)
            {
                ld.Add("@CustomerID", CustomerID);
                DataTable depDefault = slqData.LoadFromSqlDataTable("sp_get_departmentDefault", ld);
                if (depDefault.Rows.Count > 0)
                {
                    DefaultDepartmentID = CallBizDTO.BLL.IO.Input.Num(depDefault.Rows[0]["DepartmentID"]);
                }
            }
            // Still 0 after the lookup means the customer has no default department, and then null
            // is returned instead of an empty customer.
            if (DefaultDepartmentID == 0)
            { return null; }

            // When the result set is not shaped as expected, this empty Customer with ID 0 is
            // returned rather than null.
            Customer customer = new Customer();

            // A new dictionary is needed because the earlier one may already hold @CustomerID, and
            // adding that key again to a ListDictionary throws ArgumentException.
            ld = new ListDictionary();
            ld.Add("@CustomerID", CustomerID);
            ld.Add("@DepartmentID", DefaultDepartmentID);
            
            // The procedure must return exactly six tables in this order: customer, departments,
            // categories, forms, call-script question rows and answer rows.
            DataSet ds = slqData.LoadFromSqlDataSet("sp_get_customerDetails_warnings", ld);
            // Any other table count skips all mapping, and the empty Customer is returned.
            if (ds.Tables.Count == 6)
            {
                DataTable drC = ds.Tables[0];
                DataTable drDeps = ds.Tables[1];
                DataTable drCats = ds.Tables[2];
                DataTable drForms = ds.Tables[3];
                DataTable drCallScript = ds.Tables[4];
                DataTable drQuestions = ds.Tables[5];

                if (drC.Rows.Count > 0)
                {
                    //Set the customer object
                    SetCustomer(ref customer, drC.Rows[0]);
                    // Only the first customer row is mapped, but every department row is attached
                    // to it. Categories and forms are then matched to their parent by ID through
                    // DataTable.Select filters.
                    foreach (DataRow drDep in drDeps.Rows)
                    {
                        Department d = new Department();
                        SetDepartment(ref customer, drDep, ref d);
                        // The filter text is built from the numeric ID, so for department 12 it
                        // reads "DepartmentID=12".
                        foreach (DataRow drCat in drCats.Select("DepartmentID=" + d.ID))
                        {
                            Category ct = new Category();
                            SetCategory(ref d, drCat, ref ct);
                            foreach (DataRow drForm in drForms.Select("CategoryID=" + ct.ID))
                            {
                                Sheet f = new Sheet();
                                SetForm(ref ct, drForm, ref f);
                                // An empty call-script table gives every form one empty
                                // CallScript, as the else branch shows.
                                if (drCallScript.Rows.Count > 0)
                                {
                                    // A first cell of "-1" in the first call-script row skips
                                    // script building for every form, and those forms get no
                                    // CallScript at all.
                                    if (drCallScript.Rows[0][0].ToString() != "-1")
                                    {

                                        // FormID and CallScriptID come from the first row only, so
                                        // all question rows are taken to belong to that one
                                        // script.
                                        int FormID = CallBizDTO.BLL.IO.Input.Num(drCallScript.Rows[0]["FormID"]);
                                        int CallScriptID = CallBizDTO.BLL.IO.Input.Num(drCallScript.Rows[0]["CallScriptID"]);
                                        // Only the form whose ID equals that FormID receives the
                                        // script. The other forms of the customer are left with no
                                        // script.
                                        if (f.ID == FormID)
                                        {
                                            CallScript cs = new CallScript();
                                            f.CallScripts.Add(cs);
                                            cs.IsActive = true;
                                            cs.FormID = f.ID;
                                            cs.ID = CallScriptID;//Set  callscript in f
                                            // Each call-script row becomes one Question, and
                                            // SetQuestion adds it to cs.Questions.
                                            foreach (DataRow drq in drCallScript.Rows)
                                            {
                                                Question q = new Question();
                                                SetQuestion(ref cs, drq, ref q);
                                                // The table's shared DefaultView is refiltered for
                                                // every question, and ToTable copies the matching
                                                // answer rows. For QuestionID 40, only the answer
                                                // rows of question 40 are mapped.
                                                drQuestions.DefaultView.RowFilter = "QuestionID=" + q.ID;
                                                DataTable drAnswersFiltered = drQuestions.DefaultView.ToTable();
                                                foreach (DataRow dra in drAnswersFiltered.Rows)
                                                {
                                                    SetAnswer(ref q, dra);
                                                }
                                            }
                                        }
                                    }//end if (drCallScript.Rows[0][0].ToString() != "-1")
                                }
                                else
                                {
                                    // Adds an empty script, so a form with no script still has one
                                    // entry in CallScripts.
                                    f.CallScripts.Add(new CallScript());//this is for if customer no call script asigning or end time
                                }
                            }
                        }
                    }
                }
            }
            // Returns the partly filled customer when the customer table had no rows, and never
            // null at this point.
            return customer;
        }


        /// <summary>
        /// Returns one CallScript per form row of the department, with an empty CallScript standing
        /// in for each form that has no script, so the array lines up with the form rows.
        /// </summary>
        public CallScript[] GetCustomerScriptsByDepartmentID(int CustomerID, int DefaultDepartmentID)
        {
            if (CustomerID == 0)
            { return null; }

            SqlProviders slqData = new SqlProviders();
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            ListDictionary ld = new ListDictionary();
            // The same dictionary is reused. @DepartmentID is added only after the
            // default-department lookup, so the lookup receives @CustomerID alone.
            ld.Add("@CustomerID", CustomerID);
            DataTable depDefault;
            if (DefaultDepartmentID == 0)
            {
                depDefault = slqData.LoadFromSqlDataTable("sp_get_departmentDefault", ld);
                if (depDefault.Rows.Count > 0)
                {
                    DefaultDepartmentID = CallBizDTO.BLL.IO.Input.Num(depDefault.Rows[0]["DepartmentID"]);
                }
            }
            if (DefaultDepartmentID == 0)
            { return null; }

            List<CallScript> CsList = new List<CallScript>();

            // Adding to the existing dictionary works because @DepartmentID has not been added
            // yet; calling the procedure with both keys is what it expects.
            ld.Add("@DepartmentID", DefaultDepartmentID);

            DataSet ds = slqData.LoadFromSqlDataSet("sp_get_customerScriptsByDepartmentID", ld);
            // The procedure must return exactly three tables, namely forms, call-script question
            // rows and answer rows. Any other count gives an empty array.
            if (ds.Tables.Count == 3)
            {
                DataTable drForms = ds.Tables[0];
                DataTable drCallScript = ds.Tables[1];
                DataTable drQuestions = ds.Tables[2];

                if (drForms.Rows.Count > 0)
                {
                    foreach (DataRow drForm in drForms.Rows)
                    {
                        int sheetID = CallBizDTO.BLL.IO.Input.Num(drForm["FormID"]);

                        // Picks the question rows of this form through the shared view. For FormID
                        // 5, only rows with FormID 5 are kept, and the script ID is read from the
                        // first of them.
                        drCallScript.DefaultView.RowFilter = "FormID=" + sheetID;
                        DataTable callScriptsFiltered = drCallScript.DefaultView.ToTable();
                        // A form with no question rows gets an empty CallScript in the else
                        // branch, so one entry is added per form either way.
                        if (callScriptsFiltered.Rows.Count > 0)
                        {
                            CallScript csTemp = new CallScript();
                            csTemp.ID = CallBizDTO.BLL.IO.Input.Num(callScriptsFiltered.Rows[0]["CallScriptID"]);
                            csTemp.IsActive = true;
                            csTemp.FormID = sheetID;

                            Sheet s = new Sheet();
                            s.ID = sheetID;

                            // These objects hold only IDs. They give the caller the chain script,
                            // form, category and department without another database call.
                            Department d = new Department();
                            d.ID = DefaultDepartmentID;
                            d.CustomerID = CustomerID;

                            Category c = new Category();
                            c.ID = CallBizDTO.BLL.IO.Input.Num(drForm["CategoryID"]);
                            c.Department = d;

                            s.Category = c;
                            csTemp.Form = s;

                            // Each filtered row becomes one question of this script, and its
                            // answers are taken from the answer table filtered by question ID.
                            foreach (DataRow drq in callScriptsFiltered.Rows)
                            {
                                Question q = new Question();
                                SetQuestion(ref csTemp, drq, ref q);
                                drQuestions.DefaultView.RowFilter = "QuestionID=" + q.ID;
                                DataTable drAnswersFiltered = drQuestions.DefaultView.ToTable();

                                foreach (DataRow dra in drAnswersFiltered.Rows)
                                {
                                    SetAnswer(ref q, dra);
                                }
                            }
                            CsList.Add(csTemp);
                        }
                        else
                        {
                            // Keeps the array aligned with the form rows even when a form has no
                            // script.
                            CsList.Add(new CallScript());//this is for if customer no call script asigning or end time
                        }
                    }

                }
            }
            // An empty array, not null, is returned when the forms table is empty or the table
            // count is wrong.
            return CsList.ToArray();
        }
        /// <summary>
        /// Copies one customer row onto the object. A column holding DBNull is skipped, so the
        /// property keeps its default, and every column named here must exist or the DataRow
        /// indexer throws.
        /// </summary>
        private void SetCustomer(ref Customer customer, DataRow drCustomer)
        {
            customer.ID = CallBizDTO.BLL.IO.Input.Num(drCustomer["ID"]);
            if (drCustomer["CustomerCode"] != DBNull.Value) { customer.CustomerCode = CallBizDTO.BLL.IO.Input.Num(drCustomer["CustomerCode"]); }
            if (drCustomer["Title"] != DBNull.Value) { customer.Title = CallBizDTO.BLL.IO.Input.Str(drCustomer["Title"]); }
            if (drCustomer["Phone"] != DBNull.Value) { customer.Phone = CallBizDTO.BLL.IO.Input.Str(drCustomer["Phone"]); }
            // Every customer mapped here is marked active, whatever the row says.
            customer.IsActive = true;
            if (drCustomer["Description"] != DBNull.Value) { customer.Description = CallBizDTO.BLL.IO.Input.Str(drCustomer["Description"]); }
            if (drCustomer["AboutUs"] != DBNull.Value) { customer.AboutUs = CallBizDTO.BLL.IO.Input.Str(drCustomer["AboutUs"]); }
            if (drCustomer["More"] != DBNull.Value) { customer.More = CallBizDTO.BLL.IO.Input.Str(drCustomer["More"]); }
            if (drCustomer["SecureCode"] != DBNull.Value) { customer.SecureCode = CallBizDTO.BLL.IO.Input.Str(drCustomer["SecureCode"]); }
            if (drCustomer["BizCodeID"] != DBNull.Value) { customer.BizCodeID = CallBizDTO.BLL.IO.Input.Num(drCustomer["BizCodeID"]); }
            if (drCustomer["StartService"] != DBNull.Value) { customer.StartService = CallBizDTO.BLL.IO.Input.DateT(drCustomer["StartService"]); }
            if (drCustomer["EndService"] != DBNull.Value) { customer.EndService = CallBizDTO.BLL.IO.Input.DateT(drCustomer["EndService"]); }
            if (drCustomer["EndServiceRemark"] != DBNull.Value) { customer.EndServiceRemark = CallBizDTO.BLL.IO.Input.Str(drCustomer["EndServiceRemark"]); }
            if (drCustomer["EndServiceReason"] != DBNull.Value) { customer.EndServiceReason = CallBizDTO.BLL.IO.Input.Num(drCustomer["EndServiceReason"]); }
            if (drCustomer["Street"] != DBNull.Value) { customer.Street = CallBizDTO.BLL.IO.Input.Str(drCustomer["Street"]); }
            if (drCustomer["Building"] != DBNull.Value) { customer.Building = CallBizDTO.BLL.IO.Input.Num(drCustomer["Building"]); }
            if (drCustomer["BuildingStr"] != DBNull.Value) { customer.BuildingStr = CallBizDTO.BLL.IO.Input.Str(drCustomer["BuildingStr"]); }
            if (drCustomer["CityID"] != DBNull.Value) { customer.CityID = CallBizDTO.BLL.IO.Input.Num(drCustomer["CityID"]); }
            if (drCustomer["ZipCode"] != DBNull.Value) { customer.ZipCode = CallBizDTO.BLL.IO.Input.Num(drCustomer["ZipCode"]); }
            if (drCustomer["MailStreet"] != DBNull.Value) { customer.MailStreet = CallBizDTO.BLL.IO.Input.Str(drCustomer["MailStreet"]); }
            if (drCustomer["MailBuilding"] != DBNull.Value) { customer.MailBuilding = CallBizDTO.BLL.IO.Input.Num(drCustomer["MailBuilding"]); }
            if (drCustomer["MailBuildingStr"] != DBNull.Value) { customer.MailBuildingStr = CallBizDTO.BLL.IO.Input.Str(drCustomer["MailBuildingStr"]); }
            if (drCustomer["MailCityID"] != DBNull.Value) { customer.MailCityID = CallBizDTO.BLL.IO.Input.Num(drCustomer["MailCityID"]); }
            if (drCustomer["MailZipCode"] != DBNull.Value) { customer.MailZipCode = CallBizDTO.BLL.IO.Input.Num(drCustomer["MailZipCode"]); }
            if (drCustomer["WebSite"] != DBNull.Value) { customer.WebSite = CallBizDTO.BLL.IO.Input.Str(drCustomer["WebSite"]); }
            if (drCustomer["Phone2"] != DBNull.Value) { customer.Phone2 = CallBizDTO.BLL.IO.Input.Str(drCustomer["Phone2"]); }
            if (drCustomer["Fax"] != DBNull.Value) { customer.Fax = CallBizDTO.BLL.IO.Input.Str(drCustomer["Fax"]); }
            if (drCustomer["BusinessCategoryID"] != DBNull.Value) { customer.BusinessCategoryID = CallBizDTO.BLL.IO.Input.Num(drCustomer["BusinessCategoryID"]); }
            if (drCustomer["SubscriberNum"] != DBNull.Value) { customer.SubscriberNum = CallBizDTO.BLL.IO.Input.Str(drCustomer["SubscriberNum"]); }
            if (drCustomer["SalesContact"] != DBNull.Value) { customer.SalesContact = CallBizDTO.BLL.IO.Input.Str(drCustomer["SalesContact"]); }
            if (drCustomer["CustomerManager"] != DBNull.Value) { customer.CustomerManager = CallBizDTO.BLL.IO.Input.Str(drCustomer["CustomerManager"]); }
            if (drCustomer["Email"] != DBNull.Value) { customer.Email = CallBizDTO.BLL.IO.Input.Str(drCustomer["Email"]); }
            if (drCustomer["Priority"] != DBNull.Value) { customer.Priority = CallBizDTO.BLL.IO.Input.Num(drCustomer["Priority"]); }
            if (drCustomer["BlockIsNoDistribution"] != DBNull.Value) { customer.BlockIsNoDistribution = CallBizDTO.BLL.IO.Input.Bool(drCustomer["BlockIsNoDistribution"]); }
            if (drCustomer["SendInvoiceByEmail"] != DBNull.Value) { customer.SendInvoiceByEmail = CallBizDTO.BLL.IO.Input.Bool(drCustomer["SendInvoiceByEmail"]); }
            if (drCustomer["DefaultForBilling"] != DBNull.Value) { customer.DefaultForBilling = CallBizDTO.BLL.IO.Input.Bool(drCustomer["DefaultForBilling"]); }

            // The warning columns are joined onto the customer row, so one row can carry at most
            // one warning. A null WarningsID means the customer row has no warning attached.
            if (drCustomer["WarningsID"] != DBNull.Value)
            {
                WarningsByCustomer Warn = new WarningsByCustomer();
                Warn.ID = CallBizDTO.BLL.IO.Input.Num(drCustomer["WarningsID"]);
                if (drCustomer["WarningsEndDate"] != DBNull.Value){ Warn.EndDate = CallBizDTO.BLL.IO.Input.DateT(drCustomer["WarningsEndDate"]); }
                Warn.IsActive = true;
                if (drCustomer["WarningsMessage"] != DBNull.Value){ Warn.Message = CallBizDTO.BLL.IO.Input.Str(drCustomer["WarningsMessage"]); }
                if (drCustomer["WarningsRelationId"] != DBNull.Value){ Warn.RelationId = CallBizDTO.BLL.IO.Input.Num(drCustomer["WarningsRelationId"]); }
                if (drCustomer["WarningsRelationType"] != DBNull.Value){ Warn.RelationType = CallBizDTO.BLL.IO.Input.Num(drCustomer["WarningsRelationType"]); }
                if (drCustomer["WarningsStartDate"] != DBNull.Value) { Warn.StartDate = CallBizDTO.BLL.IO.Input.DateT(drCustomer["WarningsStartDate"]); }
                
                customer.WarningsByCustomers.Add(Warn);
            }
        }
        /// <summary>
        /// Adds the department to the customer before filling it. Since it is the same object, the
        /// values set afterwards are visible through customer.Departments.
        /// </summary>
        private void SetDepartment(ref Customer customer, DataRow drDep, ref Department d)
        {
            // The department's ID is still 0 when it is added here, so nothing should look the
            // department up by ID until this method returns.
            customer.Departments.Add(d);
            d.ID = CallBizDTO.BLL.IO.Input.Num(drDep["ID"]);
            d.CustomerID = CallBizDTO.BLL.IO.Input.Num(drDep["CustomerID"]);
            d.Name = CallBizDTO.BLL.IO.Input.Str(drDep["Name"]);
            if (drDep["Description"] != DBNull.Value) { d.Description = CallBizDTO.BLL.IO.Input.Str(drDep["Description"]); }
            d.IsActive = true;
            if (drDep["Profession"] != DBNull.Value) { d.Profession = CallBizDTO.BLL.IO.Input.Str(drDep["Profession"]); }
            if (drDep["AboutUs"] != DBNull.Value) { d.AboutUs = CallBizDTO.BLL.IO.Input.Str(drDep["AboutUs"]); }
            if (drDep["OrderID"] != DBNull.Value) { d.OrderID = CallBizDTO.BLL.IO.Input.Num(drDep["OrderID"]); }
            if (drDep["More"] != DBNull.Value) { d.More = CallBizDTO.BLL.IO.Input.Str(drDep["More"]); }
            if (drDep["Phone"] != DBNull.Value) { d.Phone = CallBizDTO.BLL.IO.Input.Str(drDep["Phone"]); }
            if (drDep["Priority"] != DBNull.Value) { d.Priority = CallBizDTO.BLL.IO.Input.Num(drDep["Priority"]); }
            if (drDep["OpenTime"] != DBNull.Value) { d.OpenTime = CallBizDTO.BLL.IO.Input.Str(drDep["OpenTime"]); }
            if (drDep["LocationUrl"] != DBNull.Value) { d.LocationUrl = CallBizDTO.BLL.IO.Input.Str(drDep["LocationUrl"]); }
            if (drDep["LocationDesc"] != DBNull.Value) { d.LocationDesc = CallBizDTO.BLL.IO.Input.Str(drDep["LocationDesc"]); }

            if (drDep["WarningsID"] != DBNull.Value)
            {
                WarningsByDepartment Warn = new WarningsByDepartment();
                Warn.ID = CallBizDTO.BLL.IO.Input.Num(drDep["WarningsID"]);
                if (drDep["WarningsEndDate"] != DBNull.Value) { Warn.EndDate = CallBizDTO.BLL.IO.Input.DateT(drDep["WarningsEndDate"]); }
                Warn.IsActive = true;
                if (drDep["WarningsMessage"] != DBNull.Value) { Warn.Message = CallBizDTO.BLL.IO.Input.Str(drDep["WarningsMessage"]); }
                if (drDep["WarningsRelationId"] != DBNull.Value) { Warn.RelationId = CallBizDTO.BLL.IO.Input.Num(drDep["WarningsRelationId"]); }
                if (drDep["WarningsRelationType"] != DBNull.Value) { Warn.RelationType = CallBizDTO.BLL.IO.Input.Num(drDep["WarningsRelationType"]); }
                if (drDep["WarningsStartDate"] != DBNull.Value) { Warn.StartDate = CallBizDTO.BLL.IO.Input.DateT(drDep["WarningsStartDate"]); }
                
                d.WarningsByDepartments.Add(Warn);
            }
        }
        /// <summary>
        /// Attaches the category to its department first and then copies the row. IsDefault,
        /// OrderID and IsConnected are read without a DBNull check, so their conversion is left to
        /// the Input helpers.
        /// </summary>
        private void SetCategory(ref Department d, DataRow drCat, ref Category ct)
        {
            d.Categories.Add(ct);
            ct.ID = CallBizDTO.BLL.IO.Input.Num(drCat["ID"]);
            ct.DepartmentID = CallBizDTO.BLL.IO.Input.Num(drCat["DepartmentID"]);
            ct.Name = CallBizDTO.BLL.IO.Input.Str(drCat["Name"]);
            if (drCat["Description"] != DBNull.Value) { ct.Description = CallBizDTO.BLL.IO.Input.Str(drCat["Description"]); }
            ct.IsActive = true;
            // Category flags are read for every row, unlike the optional text columns above that
            // are checked for DBNull first.
            ct.IsDefault = CallBizDTO.BLL.IO.Input.Bool(drCat["IsDefault"]);
            ct.OrderID = CallBizDTO.BLL.IO.Input.Num(drCat["OrderID"]);
            ct.IsConnected = CallBizDTO.BLL.IO.Input.Bool(drCat["IsConnected"]);
            if (drCat["InfoFile"] != DBNull.Value) { ct.InfoFile = CallBizDTO.BLL.IO.Input.Str(drCat["InfoFile"]); }
            if (drCat["SourceFilePath"] != DBNull.Value) { ct.SourceFilePath = CallBizDTO.BLL.IO.Input.Str(drCat["SourceFilePath"]); }
            if (drCat["FileAddedDate"] != DBNull.Value) { ct.FileAddedDate = CallBizDTO.BLL.IO.Input.DateT(drCat["FileAddedDate"]); }
            if (drCat["isBina"] != DBNull.Value) { ct.IsBina = CallBizDTO.BLL.IO.Input.Bool(drCat["isBina"]); }

            if (drCat["WarningsID"] != DBNull.Value)
            {
                WarningsByCategory Warn = new WarningsByCategory();
                Warn.ID = CallBizDTO.BLL.IO.Input.Num(drCat["WarningsID"]);
                if (drCat["WarningsEndDate"] != DBNull.Value) { Warn.EndDate = CallBizDTO.BLL.IO.Input.DateT(drCat["WarningsEndDate"]); }
                Warn.IsActive = true;
                if (drCat["WarningsMessage"] != DBNull.Value) { Warn.Message = CallBizDTO.BLL.IO.Input.Str(drCat["WarningsMessage"]); }
                if (drCat["WarningsRelationId"] != DBNull.Value) { Warn.RelationId = CallBizDTO.BLL.IO.Input.Num(drCat["WarningsRelationId"]); }
                if (drCat["WarningsRelationType"] != DBNull.Value) { Warn.RelationType = CallBizDTO.BLL.IO.Input.Num(drCat["WarningsRelationType"]); }
                if (drCat["WarningsStartDate"] != DBNull.Value) { Warn.StartDate = CallBizDTO.BLL.IO.Input.DateT(drCat["WarningsStartDate"]); }
                
                ct.WarningsByCategories.Add(Warn);
            }
        }
        /// <summary>
        /// Maps one form row into a Sheet that is already attached to its category, marks it
        /// active, and adds at most one joined warning.
        /// </summary>
        private void SetForm(ref Category ct, DataRow drForm, ref Sheet f)
        {
            ct.Forms.Add(f);
            f.ID = CallBizDTO.BLL.IO.Input.Num(drForm["ID"]);
            f.CategoryID = CallBizDTO.BLL.IO.Input.Num(drForm["CategoryID"]);
            f.Name = CallBizDTO.BLL.IO.Input.Str(drForm["Name"]);
            if (drForm["Description"] != DBNull.Value) { f.Description = CallBizDTO.BLL.IO.Input.Str(drForm["Description"]); }
            f.IsActive = true;
            f.IsDefault = CallBizDTO.BLL.IO.Input.Bool(drForm["IsDefault"]);
            f.OrderID = CallBizDTO.BLL.IO.Input.Num(drForm["OrderID"]);

            if (drForm["WarningsID"] != DBNull.Value)
            {
                WarningsByForm Warn = new WarningsByForm();
                Warn.ID = CallBizDTO.BLL.IO.Input.Num(drForm["WarningsID"]);
                if (drForm["WarningsEndDate"] != DBNull.Value) { Warn.EndDate = CallBizDTO.BLL.IO.Input.DateT(drForm["WarningsEndDate"]); }
                Warn.IsActive = true;
                if (drForm["WarningsMessage"] != DBNull.Value) { Warn.Message = CallBizDTO.BLL.IO.Input.Str(drForm["WarningsMessage"]); }
                if (drForm["WarningsRelationId"] != DBNull.Value) { Warn.RelationId = CallBizDTO.BLL.IO.Input.Num(drForm["WarningsRelationId"]); }
                if (drForm["WarningsRelationType"] != DBNull.Value) { Warn.RelationType = CallBizDTO.BLL.IO.Input.Num(drForm["WarningsRelationType"]); }
                if (drForm["WarningsStartDate"] != DBNull.Value) { Warn.StartDate = CallBizDTO.BLL.IO.Input.DateT(drForm["WarningsStartDate"]); }
                
                f.WarningsByForms.Add(Warn);
            }
        }
        /// <summary>
        /// Creates the answer, adds it to the question, then fills it. ValueID is stored both as
        /// the answer's ValueID and as the ID of a new idxAnswer that carries txtValue, so the
        /// answer text travels with the answer.
        /// </summary>
        private void SetAnswer(ref Question q, DataRow dra)
        {
            QuestionAnswer ans = new QuestionAnswer();
            q.QuestionAnswers.Add(ans);
            ans.ID = CallBizDTO.BLL.IO.Input.Num(dra["ID"]);
            ans.QuestionID = CallBizDTO.BLL.IO.Input.Num(dra["QuestionID"]);
            if (dra["NextQuestionID"] != DBNull.Value) { ans.NextQuestionID = CallBizDTO.BLL.IO.Input.Num(dra["NextQuestionID"]); }
            if (dra["MoreInfo"] != DBNull.Value) { ans.MoreInfo = CallBizDTO.BLL.IO.Input.Str(dra["MoreInfo"]); }
            //Set type and valueid
            ans.idxAnswer = new idxAnswer();
            // ValueID feeds both idxAnswer.ID and ans.ValueID, so the two always hold the same
            // number.
            ans.idxAnswer.ID = CallBizDTO.BLL.IO.Input.Num(dra["ValueID"]);
            ans.idxAnswer.txtValue = CallBizDTO.BLL.IO.Input.Str(dra["txtValue"]);
            ans.ValueID = CallBizDTO.BLL.IO.Input.Num(dra["ValueID"]);

            if (dra["WarningsID"] != DBNull.Value)
            {
                WarningsByAnswer Warn = new WarningsByAnswer();
                Warn.ID = CallBizDTO.BLL.IO.Input.Num(dra["WarningsID"]);
                if (dra["WarningsEndDate"] != DBNull.Value){ Warn.EndDate = CallBizDTO.BLL.IO.Input.DateT(dra["WarningsEndDate"]); }
                Warn.IsActive = true;
                if (dra["WarningsMessage"] != DBNull.Value){ Warn.Message = CallBizDTO.BLL.IO.Input.Str(dra["WarningsMessage"]); }
                if (dra["WarningsRelationId"] != DBNull.Value){ Warn.RelationId = CallBizDTO.BLL.IO.Input.Num(dra["WarningsRelationId"]); }
                if (dra["WarningsRelationType"] != DBNull.Value){ Warn.RelationType = CallBizDTO.BLL.IO.Input.Num(dra["WarningsRelationType"]); }
                if (dra["WarningsStartDate"] != DBNull.Value) { Warn.StartDate = CallBizDTO.BLL.IO.Input.DateT(dra["WarningsStartDate"]); }

                ans.WarningsByAnswers.Add(Warn);
            }
        }
        /// <summary>
        /// Fills a question from one call-script row and adds it to the script only at the end,
        /// after its type, value text and optional warning are set. TypeID and ValueID are each
        /// written both to the foreign-key property and to a new related object.
        /// </summary>
        private void SetQuestion (ref CallScript cs, DataRow drq, ref Question q)
        {
            q.ID = CallBizDTO.BLL.IO.Input.Num(drq["ID"]);
            q.CallScriptID = CallBizDTO.BLL.IO.Input.Num(drq["CallScriptID"]);
            q.SetOrder = CallBizDTO.BLL.IO.Input.Num(drq["SetOrder"]);
            q.IsFirstQuestion = CallBizDTO.BLL.IO.Input.Bool(drq["IsFirstQuestion"]);
            q.IsRequired = CallBizDTO.BLL.IO.Input.Bool(drq["IsRequired"]);
            q.IsActive = true;
            q.IsNextQuestionEnabled = CallBizDTO.BLL.IO.Input.Bool(drq["IsNextQuestionEnabled"]);
            if (drq["MoreInfo"] != DBNull.Value) { q.MoreInfo = CallBizDTO.BLL.IO.Input.Str(drq["MoreInfo"]); }
            q.MoreInfoBefore = CallBizDTO.BLL.IO.Input.Bool(drq["MoreInfoBefore"]);
            q.WaterMark = CallBizDTO.BLL.IO.Input.Str(drq["WaterMark"]);

            //Fix Type id
            q.QuestionType = new QuestionType();
            // TypeID is copied into both QuestionType.ID and q.TypeID, so the two stay in step.
            q.QuestionType.ID = CallBizDTO.BLL.IO.Input.Num(drq["TypeID"]);
            q.QuestionType.Name = CallBizDTO.BLL.IO.Input.Str(drq["TypeName"]);

            q.TypeID = CallBizDTO.BLL.IO.Input.Num(drq["TypeID"]);

            q.idxQuestion = new idxQuestion();
            q.idxQuestion.ID = CallBizDTO.BLL.IO.Input.Num(drq["ValueID"]);
            q.idxQuestion.txtValue = CallBizDTO.BLL.IO.Input.Str(drq["txtValue"]);

            q.ValueID = CallBizDTO.BLL.IO.Input.Num(drq["ValueID"]);

            if (drq["WarningsID"] != DBNull.Value)
            {
                WarningsByQuestion Warn = new WarningsByQuestion();
                Warn.ID = CallBizDTO.BLL.IO.Input.Num(drq["WarningsID"]);
                if (drq["WarningsEndDate"] != DBNull.Value){ Warn.EndDate = CallBizDTO.BLL.IO.Input.DateT(drq["WarningsEndDate"]); }
                Warn.IsActive = true;
                if (drq["WarningsMessage"] != DBNull.Value){ Warn.Message = CallBizDTO.BLL.IO.Input.Str(drq["WarningsMessage"]); }
                if (drq["WarningsRelationId"] != DBNull.Value){ Warn.RelationId = CallBizDTO.BLL.IO.Input.Num(drq["WarningsRelationId"]); }
                if (drq["WarningsRelationType"] != DBNull.Value){ Warn.RelationType = CallBizDTO.BLL.IO.Input.Num(drq["WarningsRelationType"]); }
                if (drq["WarningsStartDate"] != DBNull.Value) { Warn.StartDate = CallBizDTO.BLL.IO.Input.DateT(drq["WarningsStartDate"]); }

                q.WarningsByQuestions.Add(Warn);
            }
            // Adding the question is the last step, so the script never holds a half-filled
            // question.
            cs.Questions.Add(q);//Sheet in Call Script
        }
        /// <summary>
        /// Loads an active customer and rebuilds its whole graph in one context, keeping only
        /// active children and warnings that are active with no end date or an end date after now.
        /// It runs separate queries per department, category, form, question and answer, so the
        /// cost grows with the size of the tree.
        /// </summary>
        public Customer GetCustomerCallScripts_ByCustomerId(int id)
        {
            if (id == 0) { return null; }
            using (CallBizEntities dbEntities = new CallBizEntities())
            {
                Customer customer = dbEntities.Customers.Where(i => i.ID == id && i.IsActive == true).SingleOrDefault();
                if (customer == null) { return null; }

                // set the customer warnings
                TrackableCollection<WarningsByCustomer> trackcustomerWarningsList = new TrackableCollection<WarningsByCustomer>();
                // Customer warnings are matched on RelationId equal to the customer ID. The deeper
                // levels below match on both CustomerID and RelationId.
                List<WarningsByCustomer> customerWarningsList = dbEntities.WarningsByCustomers.Where(p => p.RelationId == customer.ID && p.IsActive == true && ((p.EndDate > System.DateTime.Now) || (p.EndDate == null))).ToList();

                foreach (WarningsByCustomer wac in customerWarningsList)
                {
                    trackcustomerWarningsList.Add(wac);
                }

                customer.WarningsByCustomers = trackcustomerWarningsList;


                // Get all department , categories and call scripts.
                Department[] depsList = dbEntities.Departments.Where(i => i.CustomerID == id && i.IsActive == true).ToArray();
                //Get warnings by department
                int depID;
                // The first pass only attaches warnings to the departments. Categories are filled
                // in the pass that follows.
                for (int i = 0; i < depsList.Length; i++)
                {
                    depID = depsList[i].ID;
                    TrackableCollection<WarningsByDepartment> trackdepWarningsList = new TrackableCollection<WarningsByDepartment>();
                    // The department ID is copied into a local before the query, so the lambda
                    // captures the value of this iteration.
                    List<WarningsByDepartment> depWarningsList = dbEntities.WarningsByDepartments.Where(p => p.CustomerID == customer.ID && p.RelationId == depID && p.IsActive == true && ((p.EndDate > System.DateTime.Now) || (p.EndDate == null))).ToList();

                    foreach (WarningsByDepartment wag in depWarningsList)
                    {
                        trackdepWarningsList.Add(wag);
                    }

                    depsList[i].WarningsByDepartments = trackdepWarningsList;
                }
                foreach (Department dep in depsList)
                {
                    TrackableCollection<Category> catList = new TrackableCollection<Category>();

                    //Get all categorys by department id and active == true
                    List<Category> activeCategories = dbEntities.Categories.Where(i => i.DepartmentID == dep.ID && i.IsActive == true).ToList();

                    //Get warnings by category
                    int catID;
                    // For category 8 of customer 3, only warnings with CustomerID 3 and RelationId
                    // 8 that are active and not expired are kept.
                    for (int i = 0; i < activeCategories.Count; i++)
                    {
                        catID = activeCategories[i].ID;
                        TrackableCollection<WarningsByCategory> trackWarningsByCatList = new TrackableCollection<WarningsByCategory>();
                        List<WarningsByCategory> WarningsByCatList = dbEntities.WarningsByCategories.Where(p => p.CustomerID == customer.ID && p.RelationId == catID && p.IsActive == true && ((p.EndDate > System.DateTime.Now) || (p.EndDate == null))).ToList();

                        foreach (WarningsByCategory wag in WarningsByCatList)
                        {
                            trackWarningsByCatList.Add(wag);
                        }

                        activeCategories[i].WarningsByCategories = trackWarningsByCatList;
                    }

                    foreach (Category c in activeCategories)
                    {
                        // Each child's link back to its parent is cleared, while its parent's
                        // collection is rebuilt to point down, so the returned graph is walked
                        // from the customer downward only.
                        c.Department = null;
                        TrackableCollection<Sheet> trackSheetList = new TrackableCollection<Sheet>();
                        List<Sheet> sheetList = dbEntities.Sheets.Where(p => p.CategoryID == c.ID && p.IsActive == true).ToList();

                        //Get warnings by form
                        int FormID;
                        for (int i = 0; i < sheetList.Count; i++)
                        {
                            FormID = sheetList[i].ID;
                            TrackableCollection<WarningsByForm> trackWarningsByFormList = new TrackableCollection<WarningsByForm>();
                            List<WarningsByForm> WarningsByFormList = dbEntities.WarningsByForms.Where(p => p.CustomerID == customer.ID && p.RelationId == FormID && p.IsActive == true && ((p.EndDate > System.DateTime.Now) || (p.EndDate == null))).ToList();

                            foreach (WarningsByForm wag in WarningsByFormList)
                            {
                                trackWarningsByFormList.Add(wag);
                            }
                            sheetList[i].WarningsByForms = trackWarningsByFormList;
                        }

                        foreach (Sheet s in sheetList)
                        {
                            // The script query Includes questions with their type and value and
                            // answers with their value in one round trip. SingleOrDefault throws
                            // if a form has more than one active script.
                            s.Category = null;
                            //Get call scrip header by form id and active status
                            CallScript csTemp = dbEntities.CallScripts.Include("Questions.QuestionType").Include("Questions.idxQuestion").Include("Questions.QuestionAnswers.idxAnswer").SingleOrDefault(p => p.FormID == s.ID && p.IsActive == true);
                            TrackableCollection<CallScript> csList = new TrackableCollection<CallScript>();
                            if (csTemp != null)
                            {
                                csTemp.Form = null;
                                TrackableCollection<Question> qList = new TrackableCollection<Question>();
                                // Inactive questions are dropped here. Answers are not filtered by
                                // IsActive.
                                List<Question> qListRes = csTemp.Questions.ToList();
                                foreach (Question q in qListRes)
                                {
                                    if (q.IsActive)
                                        qList.Add(q);
                                }
                                //For questions & QuestionAnswer
                                int qID;
                                int qaID;
                                // The loop bound takes a copy of qList on every pass, and the list
                                // is not changed inside the loop.
                                for (int i = 0; i < qList.ToList().Count; i++)
                                {
                                    qID = qList[i].ID;
                                    // Clearing the back-reference keeps the question from pointing
                                    // back at its script in the returned graph.
                                    qList[i].CallScript = null;
                                    TrackableCollection<WarningsByQuestion> trackWarningsByQList = new TrackableCollection<WarningsByQuestion>();
                                    List<WarningsByQuestion> WarningsByQList = dbEntities.WarningsByQuestions.Where(p => p.CustomerID == customer.ID && p.RelationId == qID && p.IsActive == true && ((p.EndDate > System.DateTime.Now) || (p.EndDate == null))).ToList();

                                    foreach (WarningsByQuestion wag in WarningsByQList)
                                    {
                                        trackWarningsByQList.Add(wag);
                                    }

                                    qList[i].WarningsByQuestions = trackWarningsByQList;

                                    for (int j = 0; j < qList[i].QuestionAnswers.Count; j++)
                                    {
                                        qaID = qList[i].QuestionAnswers[j].ID;
                                        // The question's NextQuestionAnswers collection is cleared
                                        // once per answer, so it is empty after the loop whenever
                                        // the question has at least one answer.
                                        qList[i].NextQuestionAnswers = null;
                                        TrackableCollection<WarningsByAnswer> trackWarningsByAnswerList = new TrackableCollection<WarningsByAnswer>();
                                        List<WarningsByAnswer> WarningsByAnswerList = dbEntities.WarningsByAnswers.Where(p => p.CustomerID == customer.ID && p.RelationId == qaID && p.IsActive == true && ((p.EndDate > System.DateTime.Now) || (p.EndDate == null))).ToList();

                                        foreach (WarningsByAnswer wag in WarningsByAnswerList)
                                        {
                                            trackWarningsByAnswerList.Add(wag);
                                        }

                                        qList[i].QuestionAnswers[j].WarningsByAnswers = trackWarningsByAnswerList;
                                    }
                                }

                                // Questions are ordered by SetOrder, so orders 3, 1 and 2 come
                                // back as 1, 2 and 3.
                                TrackableCollection<Question> qListSort = new TrackableCollection<Question>();
                                foreach (Question q in qList.OrderBy(p => p.SetOrder))
                                {
                                    qListSort.Add(q);
                                }
                                // Tracking is paused while the Questions collection is swapped, so
                                // the replacement is not recorded as a change on the script.
                                // Tracking is resumed for later edits.
                                csTemp.StopTracking();
                                csTemp.Questions = qListSort;
                                csTemp.StartTracking();

                                csList.Add(csTemp);

                            }
                            s.CallScripts = csList;
                            trackSheetList.Add(s);
                        }
                        c.Forms = trackSheetList;
                        catList.Add(c);
                    }
                    dep.Categories = catList;
                }
                // Departments are attached to the customer only after their whole subtree is
                // built.
                foreach (Department d in depsList)
                {
                    customer.Departments.Add(d);
                }
                return customer;
            }
        }

        /// <summary>
        /// Gets all current warnings of a customer, returns an array of warnings or null if empty
        /// </summary>
        /// <param name="CustomerId">Customer id</param>
        /// <returns></returns>
        public Warning[] GetWarningsByCustomerId(int CustomerId)
        {
            // ToArray gives an empty array, not null, when the customer has no current warnings.
            // An EndDate of now or earlier counts as expired.
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                //Query for relevant warnings
                return dbContext.Warnings.Where(c => c.IsActive == true && c.CustomerID == CustomerId && ((c.EndDate > System.DateTime.Now) || (c.EndDate == null))).ToArray();
            }
        }
        #endregion

        #region Payments

        /// <summary>
        /// Get customer paymnet informatin
        /// </summary>
        /// <param name="CustomerID"></param>
        /// <returns></returns>
        public Customer GetCustomerPayWay(int CustomerID)
        {
            // Include loads CustomerPayWays in the same query, so they can be read after the
            // context is disposed. The customer's IsActive status is not checked.
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                return dbContext.Customers.Include("CustomerPayWays").Where(p => p.ID == CustomerID).SingleOrDefault();
            }
        }
        #endregion

        #region Products

        public Customer GetCustomerProducts(int CustomerID)
        {
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Loads products and distributions with their linked products eagerly, in both
                // include paths. SingleOrDefault yields null for an unknown ID.
                return dbContext.Customers.Include("CustomerProducts.Product").Include("CustomerDistributions.CustomerProduct.Product").Where(p => p.ID == CustomerID).SingleOrDefault();
            }
        }

        #endregion

        /// <summary>
        /// Inserts or updates a customer from its tracked state and returns the ID. A null customer
        /// returns 0 without opening a context.
        /// </summary>
        public int SaveCustomer(Customer c)
        {
            if (c == null) { return 0; }
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // An ID below 1 marks a new customer, which gets a fresh GUID string as
                // CustomerKey. Existing customers keep their key.
                if (c.ID < 1)
                {
                    System.Guid customerKey = System.Guid.NewGuid();
                    c.CustomerKey = customerKey.ToString();
                }

                // ApplyChanges attaches the graph using the change state each entity recorded, and
                // SaveChanges writes it. For an insert the database-generated ID is written back
                // into c, which is why c.ID is returned.
                dbContext.Customers.ApplyChanges(c);
                dbContext.SaveChanges();
            }
            return c.ID;
        }

        /// <summary>
        /// Exchanges a card number and its MMYY expiry for a token through the company's configured
        /// endpoint. Without a CompanyID no request is made and an empty response object is
        /// returned.
        /// </summary>
        public CreditCardTokenResponse GetCreditCardToken(string creditCardNumber, string creditCardExpiryDate, int? CompanyID = null)
        {
            string result = String.Empty;
            CreditCardTokenResponse response = new CreditCardTokenResponse();
            if (CompanyID.HasValue)
            {
                // The company row supplies the endpoint base address, terminal, user and password
                // sent in the request body.
                Company company = GetCompanyDetails(CompanyID.Value);
                // The path is appended to the stored base URL, so the base must not end with a
                // slash or the path gets a doubled slash.
                string stringURL = company.PelecardUrl + "/services/ConvertToToken";
                CreditCardTokenRequest request = new CreditCardTokenRequest
                {
                    terminalNumber = company.PelecardTerminal,
                    user = company.PelecardUser,
                    password = company.PelecardPassword,
                    creditCard = creditCardNumber,
                    creditCardDateMmYy = creditCardExpiryDate
                };

                // The request is sent as a JSON POST. The body is written and the writer closed
                // before GetResponse, because the request is not sent until the stream is done.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(stringURL);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";

                using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(request));
                    streamWriter.Close();
                }

                HttpWebResponse httpResponse = null;
                try
                {
                    // A non-success HTTP status makes GetResponse throw WebException, which is
                    // passed on. An empty body deserialises to null, so the method can return null
                    // instead of a response object.
                    httpResponse = (HttpWebResponse)webRequest.GetResponse();

                    using (Stream reader = httpResponse.GetResponseStream())
                    {
                        if (reader != null)
                        {
                            using (StreamReader streamReader = new StreamReader(reader))
                            {
                                result = streamReader.ReadToEnd();
                            }
                        }
                    }

                    //response received
                    response = JsonConvert.DeserializeObject<CreditCardTokenResponse>(result);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            // Holds either the deserialised service reply or the empty object made at the start
            // when no CompanyID was passed.
            return response;
        }

        /// <summary>
        /// Makes a remote audio file available locally and returns its public URL, or an empty
        /// string. The file is cached under ListenFilesPath in a folder named after the customer
        /// ID. Each step is appended to a trace string that is written through sp_set_logs.
        /// </summary>
        public string DownLoadFileListen(int CustomerID, string FilePath)
        {
            string txtReturn = "";
            // The trace is a chain of numbered steps separated by semicolons. A cached file gives
            // steps 1, 2, 3, 4 and 7, and a fresh download adds 5 and 6.
            string dateContent = "1:" + CustomerID + "," + FilePath + ";";
            // Both settings are read without a null check, so a missing key throws
            // NullReferenceException before anything else runs.
            string WorkFolder = System.Configuration.ConfigurationManager.AppSettings["ListenFilesPath"].ToString();
            string WorkURL = System.Configuration.ConfigurationManager.AppSettings["ListenFilesURL"].ToString();
            try
            {
                // Folder errors are caught and only written to the trace, so the method goes on
                // and the later file checks decide the result.
                if (!System.IO.Directory.Exists(WorkFolder))
                {
                    System.IO.Directory.CreateDirectory(WorkFolder);
                    dateContent += "2:not exists=" + WorkFolder + ";";
                }
                else
                {
                    dateContent += "2:exists=" + WorkFolder + ";";
                }
            }
            catch (Exception Errx)
            {
                dateContent += "2:catch=" + WorkFolder + ",Error=" + Errx.Message + ";";
            }
            try
            {
                // Each customer gets a sub-folder of WorkFolder named by its ID, for example
                // WorkFolder/12.
                if (!System.IO.Directory.Exists(WorkFolder + "/" + CustomerID.ToString()))
                {
                    System.IO.Directory.CreateDirectory(WorkFolder + "/" + CustomerID.ToString());
                    dateContent += "3:true=" + WorkFolder + "\\" + CustomerID.ToString() + ";";
                }
                else
                {
                    dateContent += "3:false=" + WorkFolder + "\\" + CustomerID.ToString() + ";";
                }
            }
            catch (Exception Errx)
            {
                dateContent += "3:catch=" + WorkFolder + "\\" + CustomerID.ToString() + ",Error=" + Errx.Message + ";";
            }
            // The file name is the part after the last slash of FilePath. A path with no slash is
            // used whole.
            string[] FilesUrl = FilePath.Split('/');
            string FileName = "";
            // The name must contain ".mp3", checked case-sensitively, and no character invalid in
            // file names. On Windows "rec.mp3?x=1" fails because of '?', and the method returns
            // "".
            if (FilesUrl[FilesUrl.Length - 1].IndexOf(".mp3") > -1 && FilesUrl[FilesUrl.Length - 1].Trim().IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            {
                FileName = FilesUrl[FilesUrl.Length - 1].Trim();
                // An existing local copy is reused without downloading, and the URL is WorkURL
                // followed by "12/rec.mp3" for customer 12. WorkURL therefore needs its own
                // trailing slash.
                if (System.IO.File.Exists(WorkFolder + "/" + CustomerID.ToString() + "/" + FileName))
                {
                    dateContent += "4:exists=" + WorkFolder + "\\" + CustomerID.ToString() + "\\" + FileName + ";";
                    txtReturn = WorkURL + CustomerID.ToString() + "/" + FileName;
                }
                else
                {
                    dateContent += "4:not exists=" + WorkFolder + "\\" + CustomerID.ToString() + "\\" + FileName + ";";
                    // DownloadFile needs an absolute URI. A failed download is caught and written
                    // to the trace, and the existence check below then decides the result.
                    WebClient webClient = new WebClient();
                    try
                    {
                        webClient.DownloadFile(new Uri(FilePath), WorkFolder + "/" + CustomerID.ToString() + "/" + FileName);
                        dateContent += "5:DownloadFile;";
                    }
                    catch (Exception Errx)
                    {
                        dateContent += "5:catch DownloadFile,Error=" + Errx.Message + ";";
                    }
                    // The file is checked again after the download, so a partial or failed
                    // download that left no file returns "".
                    if (System.IO.File.Exists(WorkFolder + "/" + CustomerID.ToString() + "/" + FileName))
                    {
                        dateContent += "6:File Exists=" + WorkFolder + "\\" + CustomerID.ToString() + "\\" + FileName + ";";
                        txtReturn = WorkURL + CustomerID.ToString() + "/" + FileName;
                    }
                    else
                    {
                        dateContent += "6:File Not Exists=" + WorkFolder + "\\" + CustomerID.ToString() + "\\" + FileName + ";";
                    }
                }
            }
            // The returned value is added to the trace before it is written, so every call leaves
            // one log row.
            dateContent += "7:returnValue=" + txtReturn + ";";
            SqlProviders slqData = new SqlProviders();
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString; ;
            ListDictionary ld = new ListDictionary();
            ld.Add("@mess_desc", dateContent);
            // The log write is outside any try, so a database error here reaches the caller even
            // after a successful download.
            slqData.LoadFromSql("sp_set_logs", ld);
            return txtReturn;
        }

                
        /// <summary>
        /// Runs sp_get_distributionCount for the customer and casts its scalar to int. The cast
        /// requires the procedure's first value to be a non-null int.
        /// </summary>
        public int GetDistributionCount(int CustomerID)
        {
            SqlProviders slqData = new SqlProviders();
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString; ;
            ListDictionary ldPram = new ListDictionary();            
            ldPram.Add("@CustomerID", CustomerID);
            return (int)slqData.LoadFromSqlScalar("sp_get_distributionCount",ldPram);
        }


        /// <summary>
        /// Returns the isExistSubNum text from the first row of sp_get_subnumber_isactive for the
        /// given subscriber number.
        /// </summary>
        public string GetSubnumberIsactive(string SubscriberNum)
        {
            // "1" is the result when the procedure returns no rows. The inactive-customer lookup
            // above uses "0" for the same case.
            string returnResult = "1";
            SqlProviders slqData = new SqlProviders();
            ListDictionary ld = new ListDictionary();
            ld.Add("@SubscriberNum", SubscriberNum);
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString; ;
            DataTable dtIsExist = slqData.LoadFromSqlDataTable("sp_get_subnumber_isactive",ld);
            if (dtIsExist.Rows.Count > 0)
            {
                returnResult = CallBizDTO.BLL.IO.Input.Str(dtIsExist.Rows[0]["isExistSubNum"]);
            }
            return returnResult;
        }
        /// <summary>
        /// Sends the customer ID, new start date and subscriber number to
        /// sp_set_customersReturnService. Nothing is read back, and any database error reaches the
        /// caller.
        /// </summary>
        public void SetCustomersReturnService(int CustomerID, DateTime StartService, string SubscriberNum)
        {
            SqlProviders slqData = new SqlProviders();
            ListDictionary ldPram = new ListDictionary();
            ldPram.Add("@CustomerID", CustomerID);
            ldPram.Add("@StartService", StartService);
            ldPram.Add("@SubscriberNum", SubscriberNum);
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString; ;
            slqData.LoadFromSql("sp_set_customersReturnService", ldPram);

        }

        /// <summary>
        /// Maps every area code row to an AreaCode with ID, name and active flag. Inactive codes
        /// are included.
        /// </summary>
        public AreaCode[] GetAreaCodes()
        {
            List<AreaCode> lstReturn = new List<AreaCode>();
            SqlProviders slqData = new SqlProviders();
            slqData.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString; ;
            // The procedure takes no parameters, so null is passed for the dictionary.
            DataTable dtAreaCodes = slqData.LoadFromSqlDataTable("sp_get_area_codes", null);
            for (int i = 0; i < dtAreaCodes.Rows.Count; i++)
            {
                lstReturn.Add(new AreaCode());
                lstReturn[i].ID = CallBizDTO.BLL.IO.Input.Num(dtAreaCodes.Rows[i]["ID"]);
                lstReturn[i].Name = CallBizDTO.BLL.IO.Input.Str(dtAreaCodes.Rows[i]["Name"]);
                lstReturn[i].IsActive = CallBizDTO.BLL.IO.Input.Bool(dtAreaCodes.Rows[i]["IsActive"]);
            }

            return lstReturn.ToArray();
        }

        /// <summary>
        /// Returns null for an unknown company ID. GetCreditCardToken reads its fields without
        /// checking for that.
        /// </summary>
        public Company GetCompanyDetails(int companyID)
        {
            using (CallBizEntities callBizDBContext = new CallBizEntities())
            {
                return callBizDBContext.Companies.FirstOrDefault(c => c.ID == companyID);
            }
        }

        /// <summary>
        /// Returns every company, with no active filter.
        /// </summary>
        public List<Company> GetCompaniesList()
        {
            using (CallBizEntities callBizDBContext = new CallBizEntities())
            {
                return callBizDBContext.Companies.ToList();
            }
        }
        /// <summary>
        /// Returns null both when no customer has this ID and when the customer has no CompanyID,
        /// so callers cannot tell the two apart. Inactive customers are included.
        /// </summary>
        public int? GetCompanyID2Customer(int customerID)
        {
            using (CallBizEntities callBizDBContext = new CallBizEntities())
            {
                Customer customer = callBizDBContext.Customers.FirstOrDefault(c => c.ID == customerID);
                if (customer != null)
                {
                    return customer.CompanyID;
                }
            }
            return null;
        }

        /// <summary>
        /// A blank tag returns null without a query. Otherwise only an active customer whose
        /// ReshetCallTag equals the tag is returned.
        /// </summary>
        public Customer GetCustomerByTag(string Tag)
        {
            if (string.IsNullOrWhiteSpace(Tag))
            {
                return null;
            }
            using (CallBizEntities dbContext = new CallBizEntities())
            {
                // Two active customers with the same tag make SingleOrDefault throw.
                return dbContext.Customers.SingleOrDefault(p => p.ReshetCallTag == Tag && p.IsActive == true);
            }
        }
    }
}
