/*
 * Reads call records and their text descriptions for a customer or a department within a date
 * window, and turns them into arrays of CustomerCallsMessagesManager plus dashboard data. The
 * first three methods use the entity context. They load departments, then calls whose StartDate
 * falls in [FromDateTime, ToDateTime), then each call's description, and they skip descriptions
 * that are missing, blank or start with "Error". The two dashboard methods instead run stored
 * procedures through SqlProviders on the "SqlCallbiz" connection string and map the result tables
 * to objects by position. Each method opens and disposes its own context or helper, so no state is
 * kept between calls.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Configuration;
using System.Collections.Specialized;
using System.Data.SqlClient;
using CallBizDTO;
using HelperCommon;
using CallBizDTO.ServiceLibrary.Framework;
using DorvoFen.HelperClasses;
using DorvoFen.WebReference;
using CallBizDTO.BLL.IO;
using System.Security.Cryptography;
using CallBizDTO.BLL;

namespace DorvoFen
{
    public partial class CallsManager
    {

        /// <summary>
        /// Gathers messages from all of the customer's departments, with no IsActive filter, unlike
        /// GetCallsDescriptionByCustomerID. It returns null instead of an empty array when
        /// CustomerID is 0.
        /// </summary>
        public CustomerCallsMessagesManager[] GetCallsMessagesByCustomerID(int CustomerID,  DateTime  FromDateTime, DateTime ToDateTime)
        {
            var results = new List<CustomerCallsMessagesManager>();
            if (CustomerID == 0)
                return null;
            
            using (CallBizEntities entities = new CallBizEntities())
            {
                var Departments = entities.Departments.Where(p => p.CustomerID == CustomerID).ToList();
                List<Call> calls = new List<Call>();

                foreach (Department dep in Departments)
                {
                    // All three conditions must hold, and the window is half-open. With From 1 Jan
                    // 00:00 and To 2 Jan 00:00, only calls that start on 1 Jan are taken, and a
                    // call starting exactly at 2 Jan 00:00 is left out.
                    calls.AddRange(entities.Calls.Where(p => p.DepartmentID == dep.ID & p.StartDate >= FromDateTime & p.StartDate < ToDateTime).ToList());
                }

                foreach (Call item in calls)
                {

                    // SingleOrDefault throws if more than one description row shares this CallID,
                    // so the code relies on at most one description per call. It issues one query
                    // per call.
                    CallDescription description = entities.CallDescriptions.SingleOrDefault(p => p.CallID == item.ID);
                    if (description != null)
                    {
                        // Only descriptions whose text is not blank and does not begin with
                        // "Error" become entries. StartsWith(string) compares culture-sensitively
                        // and case-sensitively, so "error ..." in lower case is kept.
                        if (!description.CallString.StartsWith("Error") && !string.IsNullOrWhiteSpace(description.CallString))
                        {
                            CustomerCallsMessagesManager ccm = new CustomerCallsMessagesManager();
                            ccm.CallID = item.ID;
                            ccm.MessageDate = item.StartDate;
                            // MessageDate holds the call's start and MessageTime holds its end, so
                            // both fields are full DateTime values.
                            ccm.MessageTime = item.EndTime;
                            ccm.MessageDuration = item.TotalTime;
                            ccm.MessageInformation = description.CallString;
                            results.Add(ccm);
                            ccm = null;
                        }
                    }

                }
            }

            // Newest call first across all departments combined.
            results = results.OrderByDescending(p => p.MessageDate).ToList();
            return results.ToArray();
        }

        /// <summary>
        /// Queries a single department directly, with no department lookup. A DepartmentID of 0
        /// returns null.
        /// </summary>
        public CustomerCallsMessagesManager[] GetCallsDescriptionByDepartmentID(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime)
        {
            var results = new List<CustomerCallsMessagesManager>();
            if (DepartmentID == 0)
                return null;

            using (CallBizEntities entities = new CallBizEntities())
            {
                var Calls = entities.Calls.Where(p => p.DepartmentID == DepartmentID & p.StartDate >= FromDateTime & p.StartDate < ToDateTime).ToList();

                foreach (Call item in Calls)
                {

                    CallDescription description = entities.CallDescriptions.SingleOrDefault(p => p.CallID == item.ID);
                    if (description != null)
                    {
                        // The empty branch skips descriptions that are blank or start with
                        // "Error". Every other description is added.
                        if (description.CallString.StartsWith("Error") || string.IsNullOrWhiteSpace(description.CallString))
                        {
                        }
                        else
                        {
                            // The five-argument constructor receives the call ID, its start, its
                            // end, its total time and the description text, in that order.
                            results.Add(new CustomerCallsMessagesManager(item.ID, item.StartDate, item.EndTime, item.TotalTime, description.CallString));
                        }
                    }

                }
            }

            // Sorted oldest first, unlike the two customer-level methods, which sort newest first.
            results = results.OrderBy(p => p.MessageDate).ToList();
            return results.ToArray();
        }


        /// <summary>
        /// Only departments with IsActive true are read. Each entry records customerID and
        /// DepartmentID so the caller can tell which department a message came from.
        /// </summary>
        public CustomerCallsMessagesManager[] GetCallsDescriptionByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            var results = new List<CustomerCallsMessagesManager>();
            if (CustomerID == 0)
                return null;

            using (CallBizEntities entities = new CallBizEntities())
            {
                var Departments = entities.Departments.Where(p => p.CustomerID == CustomerID && p.IsActive== true).ToList();

                foreach (Department dep in Departments)
                {
                    // One calls query runs per active department, using the same half-open date
                    // window.
                    List<Call> calls = entities.Calls.Where(p => p.DepartmentID == dep.ID & p.StartDate >= FromDateTime & p.StartDate < ToDateTime).ToList();

                    foreach (Call item in calls)
                    {

                        CallDescription description = entities.CallDescriptions.SingleOrDefault(p => p.CallID == item.ID);
                        if (description != null)
                        {
                            if (description.CallString.StartsWith("Error") || string.IsNullOrWhiteSpace(description.CallString))
                            {
                            }
                            else
                            {
                                CustomerCallsMessagesManager ccm = new CustomerCallsMessagesManager();
                                ccm.customerID = dep.CustomerID;
                                ccm.DepartmentID = dep.ID;
                                ccm.CallID = item.ID;
                                ccm.MessageDate = item.StartDate;
                                ccm.MessageTime = item.EndTime;
                                ccm.MessageDuration = item.TotalTime;
                                ccm.MessageInformation = description.CallString;
                                results.Add(ccm);
                                ccm = null;
                            }
                        }

                    }
                }
            }

            // Results from every department are merged and then sorted newest first.
            results = results.OrderByDescending(p => p.MessageDate).ToList();
            return results.ToArray();
        }
        /// <summary>
        /// The stored procedure's result tables are read by index, and rows of different kinds are
        /// packed into one array. Apart from the call rows, each kind is marked by a fixed
        /// MessageDuration value (-999, -1111, -7777, -3030, -301301), so consumers must check
        /// MessageDuration to tell the rows apart.
        /// </summary>
        public CustomerCallsMessagesManager[] GetCallsDescriptionByCustomerIDForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            var results = new List<CustomerCallsMessagesManager>();
            if (CustomerID == 0)
                return null;

            HelperCommon.SqlProviders helper = new HelperCommon.SqlProviders();
            helper.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary info = new ListDictionary();
            info.Add("@CustomerID", CustomerID);
            info.Add("@StartDate", FromDateTime);
            // The end of the window is sent as @EndTime here, while GetCountFormsForDashBoard
            // sends it as @EndDate. The names must match each procedure's parameters.
            info.Add("@EndTime", ToDateTime);
            DataSet ds = helper.LoadFromSqlDataSet("sp_get_calls_desc_forDashBoard", info);

            if (ds.Tables.Count > 0)
            {
                DataTable dtCallsDetails = ds.Tables[0];

                // Table 0 holds the call rows, and customerID is filled from the FormID column.
                // The direct (int) and (DateTime) casts throw on DBNull. decimal.Parse reads
                // TotalTime through its ToString text using the current culture. bool.Parse
                // accepts only "true" or "false" text, ignoring case.
                results = dtCallsDetails.Rows.Cast<DataRow>().Select(row => new CustomerCallsMessagesManager
                {
                    CallID = (int)row["CallID"],
                    DepartmentID = (int)row["DepartmentID"],
                    customerID=(int)row["FormID"] ,
                    MessageDate = (DateTime)row["StartDate"],
                    MessageTime = (DateTime)row["EndTime"],
                    MessageDuration = decimal.Parse(row["TotalTime"].ToString()),
                    MessageInformation = !string.IsNullOrEmpty(row["CallString"].ToString()) ? Input.Str(row["CallString"]) : "",
                    AudioLink = !string.IsNullOrEmpty(row["AudioLink"].ToString()) ? Input.Str(row["AudioLink"] ): "",
                    IsServiceListening = bool.Parse(Input.Str(row["IsServiceListening"])),
                    IsDone = bool.Parse(Input.Str(row["isDone"]))
                }).ToList();
            }


            // Table 1 yields at most one summary entry, built from its first row only. It carries
            // countD, countW and countM, a date pair from one year ago to now, and the marker
            // -999. If table 0 was absent, results is still the empty list created at the start,
            // and later tables keep appending to it.
            if (ds.Tables.Count > 1)
            {
                DataTable dtCallsDetails = ds.Tables[1];
                if (dtCallsDetails.Rows.Count > 0)
                {
                    results.Add(new CustomerCallsMessagesManager(
                        Input.Num(dtCallsDetails.Rows[0]["countD"]),
                        Input.Num(dtCallsDetails.Rows[0]["countW"]),
                        Input.Num(dtCallsDetails.Rows[0]["countM"]),
                        Input.DateT(DateTime.Now.AddYears(-1)),
                        Input.DateT(DateTime.Now),
                        -999,
                        "", "", 
                        Input.Bool("1"), Input.Bool("0")));
                }
            }


            // Each row of table 2 is a per-form count. countF goes into DepartmentID, FormID into
            // customerID and FormName into MessageInformation, with default dates, and the row is
            // marked -1111.
            if (ds.Tables.Count > 2)
            {
                DataTable dtCallsDetails = ds.Tables[2];
                if (dtCallsDetails.Rows.Count > 0)
                {
                    results.AddRange(dtCallsDetails.Rows.Cast<DataRow>().Select(row => new CustomerCallsMessagesManager
                    {
                        CallID = 0, 
                        DepartmentID = (int)row["countF"],
                        customerID = (int)row["FormID"] ,
                        MessageDate = new DateTime(),
                        MessageTime = new DateTime(),
                        MessageDuration = -1111,
                        MessageInformation =Input.Str(row["FormName"]),
                        AudioLink = "",
                        IsServiceListening = false,
                        IsDone = false
                    }).ToList());
                }
            }


            // Table 3 has the same shape as table 2 and is mapped the same way, but it is marked
            // -7777.
            if (ds.Tables.Count > 3)
            {
                DataTable dtCallsDetails = ds.Tables[3];
                if (dtCallsDetails.Rows.Count > 0)
                {
                    results.AddRange(dtCallsDetails.Rows.Cast<DataRow>().Select(row => new CustomerCallsMessagesManager
                    {
                        CallID = 0,
                        DepartmentID = (int)row["countF"],
                        customerID = (int)row["FormID"],
                        MessageDate = new DateTime(),
                        MessageTime = new DateTime(),
                        MessageDuration = -7777,
                        MessageInformation = Input.Str(row["FormName"]),
                        AudioLink = "",
                        IsServiceListening = false,
                        IsDone = false
                    }).ToList());
                }
            }


            // Table 4 has the same shape again and is marked -3030.
            if (ds.Tables.Count > 4)
            {
                DataTable dtCallsDetails = ds.Tables[4];
                if (dtCallsDetails.Rows.Count > 0)
                {
                    results.AddRange(dtCallsDetails.Rows.Cast<DataRow>().Select(row => new CustomerCallsMessagesManager
                    {
                        CallID = 0,
                        DepartmentID = (int)row["countF"],
                        customerID = (int)row["FormID"],
                        MessageDate = new DateTime(),
                        MessageTime = new DateTime(),
                        MessageDuration = -3030,
                        MessageInformation = Input.Str(row["FormName"]),
                        AudioLink = "",
                        IsServiceListening = false,
                        IsDone = false
                    }).ToList());
                }
            }


            // Each row of table 5 is a per-day entry. day_id goes into CallID, StartDate into
            // MessageDate and the text StartDateStr into MessageInformation. The count countC is
            // carried as a string in AudioLink, and the row is marked -301301.
            if (ds.Tables.Count > 5)
            {
                DataTable dtCallsDetails = ds.Tables[5];
                if (dtCallsDetails.Rows.Count > 0)
                {
                    results.AddRange(dtCallsDetails.Rows.Cast<DataRow>().Select(row => new CustomerCallsMessagesManager
                    {
                        CallID = (int)row["day_id"],
                        DepartmentID = 0,
                        customerID = 0,
                        MessageDate = Input.DateT(row["StartDate"]),
                        MessageTime = new DateTime(),
                        MessageDuration = -301301,
                        MessageInformation = Input.Str(row["StartDateStr"]),
                        AudioLink = Input.Str(row["countC"]),
                        IsServiceListening = false,
                        IsDone = false
                    }).ToList());
                }
            }

            // Nothing is sorted here. Entries stay in table order (calls, summary, then tables 2
            // to 5), with rows in the order the procedure returned them.
            return results.ToArray();
        }
        /// <summary>
        /// Returns the form name, count and FormID for each form. When CustomerID is 0, or when the
        /// procedure returns no tables, the result is the single placeholder Dashbord("", "", 0).
        /// </summary>
        public Dashbord[] GetCountFormsForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            var results = new List<Dashbord>();

            results.Add(new Dashbord("", "",0));
            if (CustomerID == 0)
                return results.ToArray();

            HelperCommon.SqlProviders helper = new HelperCommon.SqlProviders();
            helper.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary info = new ListDictionary();
            info.Add("@CustomerID", CustomerID);
            info.Add("@StartDate", FromDateTime);
            info.Add("@EndDate", ToDateTime);
            DataSet ds = helper.LoadFromSqlDataSet("sp_get_count_forms_forDashBoard", info);
            if (ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                // Once table 0 exists, the placeholder is dropped. An empty table 0 then yields an
                // empty array rather than the placeholder.
                results = new List<Dashbord>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // The count countF is passed as text through Input.Str, while FormID goes
                        // through Input.Num.
                        results.Add(new Dashbord(CallBizDTO.BLL.IO.Input.Str(dr["Name"]), CallBizDTO.BLL.IO.Input.Str(dr["countF"]), CallBizDTO.BLL.IO.Input.Num(dr["FormID"])));
                    }
                }
            }

            return results.ToArray();
        }
    }

}
