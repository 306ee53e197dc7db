/*
 * Writes and reads customer products in two ways: entity batches go through the CallBizEntities
 * context, while dashboard and free-period operations call stored procedures through SqlProviders.
 * Each stored-procedure method builds its own SqlProviders on the SqlCallbiz connection string,
 * fills a ListDictionary whose keys match the procedure's parameter names, and runs one call. The
 * methods therefore share no state and can be called in any order.
 */
using System;
using CallBizDTO;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;

namespace DorvoFen
{
    public class CustomerProductManager 
    {
        
        public void SaveCustomerProducts(CustomerProduct[] cp)
        {

            // A null array is ignored without opening a context; an empty array opens one and
            // saves nothing.
            if (cp == null) { return; }
            using (CallBizEntities context = new CallBizEntities())
            {                
                foreach (CustomerProduct c in cp)
                { 
                   // ApplyChanges attaches each product with its tracked state, and the single
                   // SaveChanges below writes the whole batch in one call.
                   context.CustomerProducts.ApplyChanges(c);
                }
                context.SaveChanges();

            }

         
        }

        public void SaveCustomerProductsFromDashBoard(int CustomerID, int ProductID, float DataValue, int ProductDataType, DateTime StartDate)
        {
            HelperCommon.SqlProviders lobjSqlFunction = new HelperCommon.SqlProviders();
            lobjSqlFunction.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", CustomerID);
            parameters.Add("@ProductID", ProductID);
            parameters.Add("@DataValue", DataValue);
            parameters.Add("@ProductDataType", ProductDataType);
            parameters.Add("@StartDate", StartDate);
            lobjSqlFunction.LoadFromSql("sp_set_customerProducts", parameters);
        }
        public DataTable GetCustomerProductFree(int CustomerID)
        {
            HelperCommon.SqlProviders lobjSqlFunction = new HelperCommon.SqlProviders();
            lobjSqlFunction.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", CustomerID);
            // Returns whatever table sp_get_customerProductFree produces for the customer; the
            // procedure defines the columns, not this code.
            return lobjSqlFunction.LoadFromSqlDataTable("sp_get_customerProductFree", parameters);

        }
        public int SetCustomerProductFree(int free_product_id, int customer_product_id,
            DateTime free_start_date, DateTime free_end_date, string type_action, int free_type_id)
        {

            HelperCommon.SqlProviders lobjSqlFunction = new HelperCommon.SqlProviders();
            lobjSqlFunction.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            ListDictionary parameters = new ListDictionary();
            parameters.Add("@free_product_id", free_product_id);
            parameters.Add("@customer_product_id", customer_product_id);
            parameters.Add("@free_start_date", free_start_date);
            parameters.Add("@free_end_date", free_end_date);
            // type_action is passed through as text; the procedure decides which values it
            // accepts.
            parameters.Add("@type_action", type_action);
            parameters.Add("@free_type_id", free_type_id);
            // The scalar result is cast to int and returned; sp_set_customerProductFree decides
            // what that value means.
            return (int)lobjSqlFunction.LoadFromSqlScalar("sp_set_customerProductFree", parameters);
                
        }
        public DataTable GetCustomerProductFreeHistory(int CustomerID)
        {
            HelperCommon.SqlProviders lobjSqlFunction = new HelperCommon.SqlProviders();
            lobjSqlFunction.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", CustomerID);
            return lobjSqlFunction.LoadFromSqlDataTable("sp_get_customerProductFreeHistory", parameters);

        }

    }
}
