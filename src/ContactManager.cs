/*
 * Works out which of a customer's or department's contacts can be reached now, and reads or sets
 * availability data through stored procedures. The Entity Framework queries load contacts with
 * their ContactAvailability rules and pass each active rule to CheckContactAvailability. That
 * method checks today's weekday flag and then CheckDateTime's date and time window against the
 * local clock. The dashboard, reason, interval and mobile methods skip the entity model and call
 * named procedures through SqlProviders with the SqlCallbiz connection string. Each ID-based read
 * returns null for an ID of 0 rather than an empty result.
 */
namespace DorvoFen
{
    using CallBizDTO;
    using CallBizDTO.BLL.IO;
    using HelperCommon;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.Data;
    using System.Linq;

    public class ContactManager
    {
        public ContactAvailability[] GetContactAvailability_ByContactId(int ContactID)
        {
            if (ContactID != 0)
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    // Inactive availability rows are filtered out in the query; a contact with
                    // none active yields an empty array, not null.
                    return entities.ContactAvailabilities.Where(c => (c.ContactId == ContactID) && (c.IsActive == true)).ToArray<ContactAvailability>();
                }
            }
            return null;
        }

        public Contact[] GetAvailableContacts_ByDepartmentID(int DepartmentID)
        {
            if (DepartmentID != 0)
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    // Include loads each contact's availability rows in the same query, so the
                    // returned contacts carry their rules with them.
                    List<Contact> departmentContacts = (from p in entities.Contacts.Include("ContactAvailabilities")
                        where p.DepartmentID == DepartmentID
                        select p).ToList<Contact>();
                    List<Contact> availableContacts = new List<Contact>();
                    foreach (Contact contact in departmentContacts)
                    {
                        foreach (ContactAvailability availability in contact.ContactAvailabilities)
                        {
                            // A contact is added once, on the first active rule that matches now;
                            // later matching rules are skipped by the Contains check.
                            if ((availability.IsActive && this.CheckContactAvailability(availability)) && !availableContacts.Contains(contact))
                            {
                                availableContacts.Add(contact);
                            }
                        }
                    }
                    availableContacts = availableContacts.Distinct<Contact>().ToList<Contact>();
                    return availableContacts.ToArray();
                }
            }
            return null;
        }

        public int SaveContact(Contact c)
        {
            if (c == null)
            {
                return 0;
            }
            using (CallBizEntities entities = new CallBizEntities())
            {
                // No state, name or ID check is made before saving, unlike the category methods;
                // the ID returned is read from c after SaveChanges.
                entities.Contacts.ApplyChanges(c);
                entities.SaveChanges();
            }
            return c.ID;
        }

        public List<Contact> GetAllContactsToCustomer(int customerId)
        {
            if (customerId == 0)
            {
                return null;
            }
            List<Contact> contacts = new List<Contact>();
            using (CallBizEntities entities = new CallBizEntities())
            {
                // Every contact of every department of the customer is returned, with no
                // availability or IsActive filter; a customer with no departments gets an empty
                // list.
                List<Department> departments = (from p in entities.Departments.Include("Contacts")
                    where p.CustomerID == customerId
                    select p).ToList<Department>();
                for (int i = 0; i < departments.Count; i++)
                {
                    contacts.AddRange(departments[i].Contacts);
                }
            }
            return contacts;
        }

        public Contact[] GetAvailableContacts_ToCustomer(int customerId)
        {
            if (customerId != 0)
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    List<Contact> availableContacts = new List<Contact>();
                    // The dotted Include path loads departments, their contacts and each contact's
                    // availability rules in one query.
                    List<Department> departments = (from p in entities.Departments.Include("Contacts.ContactAvailabilities")
                        where p.CustomerID == customerId
                        select p).ToList<Department>();
                    for (int i = 0; i < departments.Count; i++)
                    {
                        for (int j = 0; j < departments[i].Contacts.Count; j++)
                        {
                            foreach (ContactAvailability availability in departments[i].Contacts[j].ContactAvailabilities)
                            {
                                // Same rule as the department version: one matching active rule is
                                // enough. A contact with no active rules is never returned.
                                if ((availability.IsActive && this.CheckContactAvailability(availability)) && !availableContacts.Contains(departments[i].Contacts[j]))
                                {
                                    availableContacts.Add(departments[i].Contacts[j]);
                                }
                            }
                        }
                    }
                    availableContacts = availableContacts.Distinct<Contact>().ToList<Contact>();
                    return availableContacts.ToArray();
                }
            }
            return null;
        }

        public Contact[] GetUnAvailableContacts_ToCustomer(int customerId)
        {
            if (customerId != 0)
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    List<Contact> unavailableContacts = new List<Contact>();
                    List<Department> departments = (from p in entities.Departments.Include("Contacts.ContactAvailabilities")
                        where p.CustomerID == customerId
                        select p).ToList<Department>();
                    for (int i = 0; i < departments.Count; i++)
                    {
                        for (int j = 0; j < departments[i].Contacts.Count; j++)
                        {
                            foreach (ContactAvailability availability in departments[i].Contacts[j].ContactAvailabilities)
                            {
                                // The test is inverted, so any active rule that does not match now
                                // lists the contact. A contact with a Monday rule and a Tuesday
                                // rule, checked on Monday during the window, fails the Tuesday
                                // rule. It therefore appears here as well as in the available
                                // list.
                                if ((availability.IsActive && !this.CheckContactAvailability(availability)) && !unavailableContacts.Contains(departments[i].Contacts[j]))
                                {
                                    unavailableContacts.Add(departments[i].Contacts[j]);
                                }
                            }
                        }
                    }
                    unavailableContacts = unavailableContacts.Distinct<Contact>().ToList<Contact>();
                    return unavailableContacts.ToArray();
                }
            }
            return null;
        }

        public List<Contact> GetAllContactsForDashBoard(int customerId, bool IsActiveNow)
        {
            if (customerId == 0)
            {
                return null;
            }
            List<Contact> list = new List<Contact>();
            SqlProviders providers = new SqlProviders();
            // The connection string is read from configuration on each call; a missing SqlCallbiz
            // entry fails here before any query.
            providers.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", customerId);
            parameters.Add("@IsActiveNow", IsActiveNow);
            DataSet set = providers.LoadFromSqlDataSet("sp_get_contactAvailability_forDashBoard", parameters);
            // A procedure that returns no result set yields an empty list; otherwise only the
            // first table is read.
            if (set.Tables.Count == 0)
            {
                return list;
            }
            DataTable table = set.Tables[0];
            // Each row becomes a new Contact built by the Input helpers, not one loaded through
            // the entity model. TemporaryAvailability is wrapped in a new int?, so it always has a
            // value even though the property is nullable.
            return table.Rows.Cast<DataRow>().Select(row => new Contact { ID = Input.Num(row["ContactID"]), FirsName = Input.Str(row["FirsName"]), LastName = Input.Str(row["LastName"]), DepartmentID = Input.Num(row["DepartmentID"]), Phone = Input.Str(row["Phone"]), Cellular = Input.Str(row["Cellular"]), Fax = Input.Str(row["Fax"]), IsActive = Input.Bool(row["IsActive"]), Job = Input.Str(row["Job"]), Email = Input.Str(row["Email"]), TemporaryAvailability = new int?(Input.Num(row["TemporaryAvailability"])) }).ToList<Contact>();
        }

        /// <summary>
        /// Writes a temporary availability value for one contact through a procedure; unlike the
        /// reads, a ContactID of 0 is passed on unchecked and any result is discarded.
        /// </summary>
        public void SetContactsTemporaryAvailabilityForDashBoard(int ContactID, int TemporaryAvailability)
        {
            SqlProviders providers = new SqlProviders();
            providers.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@ID", ContactID);
            parameters.Add("@TemporaryAvailability", TemporaryAvailability);
            providers.LoadFromSql("sp_set_contactAvailability_forDashBoard", parameters);
        }

        private bool CheckContactAvailability(ContactAvailability ca)
        {
            // DateTime.Now is local server time, so the weekday is that of the server's time zone.
            DateTime now = DateTime.Now;
            // Only today's weekday flag is consulted. Example: on a Wednesday, a rule with
            // Wednesday false returns false without checking any dates or times; with Wednesday
            // true, the result is whatever CheckDateTime says.
            switch (now.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    if (ca.Sunday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;

                case DayOfWeek.Monday:
                    if (ca.Monday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;

                case DayOfWeek.Tuesday:
                    if (ca.Tuesday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;

                case DayOfWeek.Wednesday:
                    if (ca.Wednesday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;

                case DayOfWeek.Thursday:
                    if (ca.Thursday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;

                case DayOfWeek.Friday:
                    if (ca.Friday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;

                case DayOfWeek.Saturday:
                    if (ca.Saturday && this.CheckDateTime(ca))
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Each branch covers one combination of StartDate and EndDate being set. StartTime and
        /// EndTime must hold values, or reading them throws.
        /// </summary>
        private bool CheckDateTime(ContactAvailability ca)
        {
            // Both time bounds are inclusive and compare time of day only. Example: StartTime
            // 08:00 and EndTime 17:00 match at exactly 08:00 and 17:00. A window of 22:00 to 02:00
            // matches at no time, since no time is both at or after 22:00 and at or before 02:00.
            if ((!ca.StartDate.HasValue && !ca.EndDate.HasValue) && ((ca.StartTime.Value.TimeOfDay <= DateTime.Now.TimeOfDay) && (ca.EndTime.Value.TimeOfDay >= DateTime.Now.TimeOfDay)))
            {
                return true;
            }
            // With dates, today must also fall within them; an open end is no limit.
            if ((!ca.StartDate.HasValue && ca.EndDate.HasValue) && ((ca.EndDate.Value.Date >= DateTime.Now.Date) && (ca.StartTime.Value.TimeOfDay <= DateTime.Now.TimeOfDay) && (ca.EndTime.Value.TimeOfDay >= DateTime.Now.TimeOfDay)))
            {
                return true;
            }
            // Example: a StartDate of tomorrow with no EndDate fails here, so the rule does not
            // apply until that date arrives.
            if ((ca.StartDate.HasValue && !ca.EndDate.HasValue) && ((ca.StartDate.Value.Date <= DateTime.Now.Date) && (ca.StartTime.Value.TimeOfDay <= DateTime.Now.TimeOfDay) && (ca.EndTime.Value.TimeOfDay >= DateTime.Now.TimeOfDay)))
            {
                return true;
            }
            // Both date bounds are inclusive, so a rule whose StartDate and EndDate are the same
            // day matches only during that day's time window.
            if ((((ca.StartDate.HasValue && ca.EndDate.HasValue) && ((ca.StartDate.Value.Date <= DateTime.Now.Date) && (ca.EndDate.Value.Date >= DateTime.Now.Date))) && (ca.StartTime.Value.TimeOfDay <= DateTime.Now.TimeOfDay)) && (ca.EndTime.Value.TimeOfDay >= DateTime.Now.TimeOfDay))
            {
                return true;
            }
            return false;
        }

        public GeneralListItems[] GetNotAvailabityReasons()
        {
            SqlProviders providers = new SqlProviders();
            providers.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            // No parameters are passed. The columns are cast directly, so a DBNull in ID, Name or
            // Order_ID throws InvalidCastException.
            DataTable table = providers.LoadFromSqlDataTable("sp_get_notAvailabityReasons", null);
            return table.Rows.Cast<DataRow>().Select(row => new GeneralListItems { ID = (int) row["ID"], Name = (string) row["Name"], OrderID = (int) row["Order_ID"] }).ToArray<GeneralListItems>();
        }

        public GeneralListItems[] GetNotAvailabityTimeIntervals()
        {
            SqlProviders providers = new SqlProviders();
            providers.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            DataTable table = providers.LoadFromSqlDataTable("sp_get_notAvailabityTimeIntervals", null);
            // Same shape and casts as the reasons list, read from a different procedure; rows keep
            // the order the procedure returns.
            return table.Rows.Cast<DataRow>().Select(row => new GeneralListItems { ID = (int) row["ID"], Name = (string) row["Name"], OrderID = (int) row["Order_ID"] }).ToArray<GeneralListItems>();
        }

        public void SetContactAvailabilityFromMobile(int user_id, int ReasonID, int TimeIntervalID, bool IsAvailabity)
        {
            SqlProviders providers = new SqlProviders();
            providers.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@user_id", user_id);
            parameters.Add("@ReasonID", ReasonID);
            parameters.Add("@TimeIntervalID", TimeIntervalID);
            parameters.Add("@IsAvailabity", IsAvailabity);
            // The contact is identified by user_id rather than a contact ID; the reason, interval
            // and flag go to the procedure as given, with no check and no returned result.
            providers.LoadFromSql("sp_set_contactAvailabilityFromMobile", parameters);
        }
    }
}
