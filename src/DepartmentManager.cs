/*
 * Reads and saves departments and their contacts and files through CallBizEntities, with each
 * method opening and disposing its own context. Reads return only active rows, and in two of the
 * lookups a zero ID returns null before any query runs.
 */
using System.Linq;
using CallBizDTO;
using System.Data.Entity;
using EasyRunDal;

namespace DorvoFen
{
    public class DepartmentManager
    {
        public Department CheckIfDepartmentPhoneAlreadyExist (int CustomerID, string phone)
        {

            Department dep = null;

            using (CallBizEntities context = new CallBizEntities())
            {
                // SingleOrDefault returns null when no active department of this customer has the
                // phone, and throws if more than one does.
                dep = context.Departments.SingleOrDefault(p => p.CustomerID == CustomerID && p.Phone == phone && p.IsActive==true);
            }
            return dep;
        }

        public Contact[] GetDepartmentContacts(int id)
        {

  
            if (id == 0)
                return null;

            Contact[] c;

            using (CallBizEntities context = new CallBizEntities())
            {
                // ToArray runs the query before the context is disposed; if nothing matches, the
                // result is an empty array, not null.
                c = context.Contacts
                           .Where(i => i.DepartmentID == id && i.IsActive == true)
                           .ToArray();
            }
            return c;
        }
        public Department GetDepartmentDetails(int DepartmentID)
        {
            if (DepartmentID == 0)
                return null;
            Department dep;

            using (CallBizEntities context = new CallBizEntities())
            {
                dep = context.Departments
                          .SingleOrDefault(i => i.ID == DepartmentID && i.IsActive == true);
            }
            return dep;
        }

        public Department GetDepartmentFilesByDepartmentID(int DepartmentID)
        {

            using (CallBizEntities context = new CallBizEntities())
            {
                // Null when no active department has this ID.
                Department d = context.Departments.Include("DepartmentFiles").SingleOrDefault(i => i.ID == DepartmentID && i.IsActive == true);
                if (d == null)
                    return null;
                // The loaded file collection is replaced by a new one holding only active files,
                // so inactive files never reach the caller.
                TrackableCollection<DepartmentFile> activeFiles = new TrackableCollection<DepartmentFile>();
                foreach (DepartmentFile df in d.DepartmentFiles.Where(p=>p.IsActive))
                {

                    if (df.IsActive == true)
                    { 
                        activeFiles.Add(df);
                    }
                }
                d.DepartmentFiles = activeFiles;
                return d;
            }
        }


        public Department SaveDepartmentFiles(Department d)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                context.Departments.ApplyChanges(d);
                context.SaveChanges();
                // The department is reloaded through a fresh context, so the caller gets the saved
                // data with only active files, or null if the department is no longer active.
                return GetDepartmentFilesByDepartmentID(d.ID);
  
            }
        }
    }
}
