using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using HelperCommon;

namespace DorvoFen
{
    /// <summary>
    /// Thin wrapper over stored procedures in the database named by the "SqlCallbiz" connection
    /// string. Each method sets the connection string, adds named parameters and runs one
    /// procedure.
    /// </summary>
    public class SmartPhoneManager
    {
        private SqlProviders sqlProviders = new SqlProviders();
        private ListDictionary parameters = new ListDictionary();

        /// <summary>
        /// Gets the smart phone details.
        /// </summary>
        /// <param name="DistributionID">The distribution ID.</param>
        /// <returns></returns>
        public DataSet GetSmartPhoneDetails(int DistributionID)
        {
            // The connection string is read from configuration on every call. A missing
            // "SqlCallbiz" entry throws here, before any parameter is added.
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            parameters.Clear();
            parameters.Add("@DistributionID", DistributionID);
            // Returns every result set the procedure produces, as one DataSet.
            return sqlProviders.LoadFromSqlDataSet("sp_get_smartPhoneDetails", parameters);
        }

        /// <summary>
        /// Sets the smart phone details.
        /// </summary>
        /// <param name="type_action">The type_action.</param>
        /// <param name="listDetails">The list details.</param>
        /// <param name="DistributionID">The distribution ID.</param>
        /// <param name="user_id">The user_id.</param>
        /// <param name="user_name">Name of the user.</param>
        /// <param name="user_first_name">First name of the user.</param>
        /// <param name="user_last_name">Last name of the user.</param>
        /// <param name="user_password">The user_password.</param>
        /// <param name="ContactID">The contact ID.</param>
        /// <returns></returns>
        public DataSet SetSmartPhoneDetails(string type_action, string listDetails, int DistributionID, int user_id, string user_name, string user_first_name, string user_last_name, string user_password, int ContactID)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            parameters.Clear();

            // Parameter names must match the procedure's parameter names exactly, including the
            // "@" prefix.
            parameters.Add("@type_action", type_action);
            parameters.Add("@listDetails", listDetails);
            parameters.Add("@DistributionID", DistributionID);
            parameters.Add("@user_id", user_id);
            parameters.Add("@user_name", user_name);
            parameters.Add("@user_first_name", user_first_name);
            parameters.Add("@user_last_name", user_last_name);
            parameters.Add("@user_password", user_password);
            parameters.Add("@ContactID", ContactID);
            // The procedure decides what type_action selects. listDetails is passed as a single
            // string and is not split here.
            return sqlProviders.LoadFromSqlDataSet("sp_set_smartPhoneDetails", parameters);
        }

        /// <summary>
        /// Gets the contact for mobile.
        /// </summary>
        /// <param name="CustomerID">The customer ID.</param>
        /// <returns></returns>
        public DataTable GetContactForMobile(int CustomerID)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            parameters.Clear();
            parameters.Add("@CustomerID", CustomerID);
            // Only a single table is returned, so the procedure is expected to produce one result
            // set.
            return sqlProviders.LoadFromSqlDataTable("sp_get_contact_forMobile", parameters);
        }

        /// <summary>
        /// Sets the contact.
        /// </summary>
        /// <param name="DepartmentID">The department ID.</param>
        /// <param name="FirsName">Name of the firs.</param>
        /// <param name="LastName">Name of the last.</param>
        /// <param name="Phone">The phone.</param>
        /// <param name="Cellular">The cellular.</param>
        /// <param name="Fax">The fax.</param>
        /// <param name="Job">The job.</param>
        /// <param name="Email">The email.</param>
        /// <returns></returns>
        public int SetContact(int DepartmentID, string FirsName, string LastName, string Phone, string Cellular, string Fax, string Job, string Email)
        {
            sqlProviders.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            parameters.Clear();
            parameters.Add("@DepartmentID", DepartmentID);
            parameters.Add("@FirsName", FirsName);
            parameters.Add("@LastName", LastName);
            parameters.Add("@Phone", Phone);
            parameters.Add("@Cellular", Cellular);
            parameters.Add("@Fax", Fax);
            parameters.Add("@Job", Job);
            parameters.Add("@Email", Email);

            // The unboxing cast needs the procedure to return a non-null int scalar. Null throws
            // NullReferenceException, and any other type, such as decimal or bigint, throws
            // InvalidCastException.
            return (int)sqlProviders.LoadFromSqlScalar("sp_set_contact", parameters);

        }
    }
}
