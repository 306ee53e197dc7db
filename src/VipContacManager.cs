/*
 * Reads VIP contact data for customers in two ways: an Entity Framework query that loads one
 * active customer and prunes its departments and VIP contacts down to active ones, and
 * stored-procedure calls through SqlProviders whose DataTable rows are copied field by field into
 * result objects. New VIP contacts are inserted through the same entity context. Each method opens
 * its own context or provider, so nothing is shared between calls.
 */
using CallBizDTO;
using CallBizDTO.BLL.IO;
using HelperCommon;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace DorvoFen
{    
    public class VipContacManager
    {
        public Customer GetVipContactsByCustomerID(int CustomerID)
        {
            using (var context = new CallBizEntities())
            {
                // SingleOrDefault returns null for a missing or inactive customer, and so does
                // this method.
                Customer customer = context.Customers
                                                .Include("Departments")
                                                .Include("VipContacts.Department")
                                                .SingleOrDefault(p => p.ID == CustomerID
                                                                   && p.IsActive == true);
                if (customer == null)
                    return null;

                // The loaded collections are rebuilt instead of being filtered in place, then
                // assigned back to the customer before it is returned, so callers see only the
                // active rows.
                TrackableCollection<Department> activeDepartments = new TrackableCollection<Department>();
                foreach (Department dep in customer.Departments)
                {
                    if (dep.IsActive == true) activeDepartments.Add(dep);
                }

                TrackableCollection<VipContact> activeVipContacts = new TrackableCollection<VipContact>();
                foreach (VipContact vip in customer.VipContacts)
                {
                    
                    if (vip.IsActive == true)
                    {
                        bool hasActiveDepartment = false;
                        // A contact is kept only if it is active and its non-null DepartmentID
                        // matches an active department of this customer; with department 1 active
                        // and department 2 inactive, an active contact in department 1 stays,
                        // while contacts in department 2, contacts with no department and inactive
                        // contacts are dropped.
                        foreach (Department dep in activeDepartments)
                        {
                            if (dep.ID == vip.DepartmentID && vip.DepartmentID != null) {hasActiveDepartment=true;break;}
                        }
                        if (hasActiveDepartment) activeVipContacts.Add(vip);
                    }
                }
                customer.Departments = activeDepartments;
                customer.VipContacts = activeVipContacts;


                return customer;
            }
        }

        public EasyRun_CustomerVipContact[] GetVipContactsAnswer()
        {


            List<EasyRun_CustomerVipContact> vipContact = new List<EasyRun_CustomerVipContact>();
            SqlProviders DB = new SqlProviders();
            // The connection string named SqlCallbiz must exist in configuration, otherwise
            // reading ConnectionString throws before the procedure runs.
            DB.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            DataTable dt = DB.LoadFromSqlDataTable("sp_get_vip_contact_answer");


            if (dt.Rows.Count > 0)
            {
                EasyRun_CustomerVipContact v;
                foreach (DataRow row in dt.Rows)
                { 
                    v = new EasyRun_CustomerVipContact();
                    v.ID = Input.Num(row["ID"]);
                    v.CustomerID = Input.Num(row["CustomerID"]);
                    // Name is not read from the row and is set empty, and every row is marked
                    // active whatever the data holds.
                    v.Name = "";
                    v.IdentificationValue = Input.Str(row["IdentificationValue"]);
                    v.DepartmentID = Input.Num(row["DepartmentID"]);
                    v.IsActive = true;
                    v.Answer =Input.Str(row["Answer"]);
                
               
                vipContact.Add(v);             
                                
                }
                
            }
         


            return vipContact.ToArray();

        }


        public sp_get_customerDescription_Result[] GetCustomerDescription()
        {

            List<sp_get_customerDescription_Result> descriptions = new List<sp_get_customerDescription_Result>();
            SqlProviders DB = new SqlProviders();
            DB.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;

            DataTable dt = DB.LoadFromSqlDataTable("sp_get_customerDescription");


            // An empty result table produces an empty array, never null.
            if (dt.Rows.Count > 0)
            {
                sp_get_customerDescription_Result v;
                foreach (DataRow row in dt.Rows)
                {
                    v = new sp_get_customerDescription_Result();
                    v.CustomerID = Input.Num(row["CustomerID"]);
                    v.Description = Input.Str(row["Description"]);
                    v.IsVIP = Input.Bool(row["IsVIP"]);




                    descriptions.Add(v);

                }

            }



            return descriptions.ToArray();

        }

        public VipContact AddVipContact(VipContact entity)
        {
            try
            {
                using (var context = new CallBizEntities())
                {
                    // The entity is added as a new object and saved, and the same instance is
                    // returned; any failure from saving reaches the caller.
                    context.VipContacts.AddObject(entity);
                    context.SaveChanges();
                }

                return entity;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            
        }

    }
}
