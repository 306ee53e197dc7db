/*
 * Manages monthly debit records. setCharge passes the month's first day to sp_set_Debits,
 * GetDebitsToMonthAndYear reads a month's debits back in batches, and
 * SaveDebitAndTransferToAccount writes changed debit entities through the entity context.
 * deleteCharge removes a month's rows with a direct SQL command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallBizDTO;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Collections.Specialized;
using HelperCommon;
using System.Configuration;
using System.Data.Entity;
using System.Data;

namespace DorvoFen
{
    public class DebitManager
    {
        public bool CheckIfDebitIsAvailable(int Month, int Year)
        {
            return true;
        }

         

        public List<Debit> GetDebitsToMonthAndYear(int Month, int Year, int fromChargeNumber)
        {
            List<Debit> CustomerCharges = new List<Debit>();
            using (CallBizEntities context = new CallBizEntities())
            {
                try
                {
                   
                    // Reads pages of at most 1000 rows ordered by ChargeNumber. Passing the
                    // largest ChargeNumber of one page returns the next page, until an empty list
                    // comes back.
                    CustomerCharges = context.Debits
                                       .Where(p => p.ChargeNumber > fromChargeNumber  && p.Year == Year && p.Month == Month)
                                       .OrderBy(p => p.ChargeNumber).Take(1000).ToList();
                 }
                catch (Exception ex)
                {
                    // The exception is caught here, so a failing query returns the empty list
                    // created above.
                    string msg = ex.Message;
                }
            }
            return CustomerCharges;
        }

 

        public void setCharge(int Month, int Year)
        {

            // Only year and month matter; the procedure receives the first day of that month, so
            // Month 3 gives day 1 of month 3. A month outside 1 to 12 makes the DateTime
            // constructor throw before any database call.
            DateTime firstDay = new DateTime(Year, Month, 1);
            ListDictionary parameters = new ListDictionary();

            SqlProviders lobjSqlFunction = new SqlProviders();
            lobjSqlFunction.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            parameters = new ListDictionary();
            parameters.Add("@firstDay", firstDay);
            lobjSqlFunction.LoadFromSql("sp_set_Debits", parameters);

        }

        private SqlParameter[] SetYearMontAndMonthParameters(int Month, int Year)
        {
            SqlParameter[] spar = new SqlParameter[2];


            SqlParameter param = new SqlParameter("@Month", Month);
            param.SqlDbType = SqlDbType.Int;
            spar[0] = param;

            param = new SqlParameter("@Year", Year);
            param.SqlDbType = SqlDbType.Int;
            spar[1] = param;

            return spar;
        }
        public void deleteCharge(int Month, int Year)
        {
            using (SQLiteConnection con = new SQLiteConnection(ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString))
            using (SQLiteCommand com = new SQLiteCommand())
            {
                com.Connection = con;
                com.CommandText = "Delete From Debits Where Month=@month and year=@year";

                // Only the name and value of each SqlParameter are copied into the SQLite command;
                // the SqlDbType set on them is not carried over.
                foreach (SqlParameter p in SetYearMontAndMonthParameters(Month, Year)) com.Parameters.AddWithValue(p.ParameterName, p.Value);
                con.Open();
                com.ExecuteNonQuery();
                if (con.State == ConnectionState.Open)
                    con.Close();
            }

        }
        public void SaveDebitAndTransferToAccount(List<Debit> debits)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                for (int i = 0; i < debits.Count; i++)
                {
                   
                    context.Debits.ApplyChanges(debits[i]);
                }
                // This one SaveChanges call writes all the applied debits.
                context.SaveChanges();
            }
        }

 
    }
}
