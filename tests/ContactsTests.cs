/*
 * Tests a department's contacts and the service's availability answers. It covers saving contacts
 * with weekly time rules, who counts as reachable now or unreachable, how dated, inactive and
 * mixed rules combine, zero IDs, and the dashboard and mobile calls that set temporary
 * availability. Each test seeds its own customer and department with SQL and saves contacts
 * through the client. A short per-instance tag marks this test's rows so they can be told apart.
 */
using System;
using System.Data;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class ContactsTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;
        /// <summary>
        /// The first eight hex digits of a GUID. Because xUnit makes a new instance for every test,
        /// each test gets its own tag for last names and titles.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public ContactsTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        /// <summary>Seeds an active customer with one active department; answers both IDs.</summary>
        internal static int[] CustomerWithDepartment(ServiceFixture fixture, string tag)
        {
            int customer = Convert.ToInt32(fixture.Sql("INSERT INTO Customers (Title, IsActive, Priority) VALUES (@p0, 1, 0); SELECT last_insert_rowid()", "Customer " + tag));
            int department = Convert.ToInt32(fixture.Sql("INSERT INTO Departments (CustomerID, Name, IsActive, Priority) VALUES (@p0, @p1, 1, 0); SELECT last_insert_rowid()", customer, "Department " + tag));
            return new[] { customer, department };
        }

        /// <summary>
        /// A rule covering all seven days or none. Only the time of day counts: seconds from
        /// midnight, where 0 to 86399 (23:59:59) spans the whole day.
        /// </summary>
        private static ContactAvailability Week(bool days, int fromSeconds, int toSeconds, bool active = true)
        {
            DateTime day = new DateTime(2000, 1, 1);
            return new ContactAvailability
            {
                Sunday = days, Monday = days, Tuesday = days, Wednesday = days, Thursday = days, Friday = days, Saturday = days,
                StartTime = day.AddSeconds(fromSeconds), EndTime = day.AddSeconds(toSeconds), IsActive = active
            };
        }

        private int Save(int department, string name, params ContactAvailability[] availability)
        {
            // Cellular is "050" followed by the name's length, so a three-letter name gives
            // "0503".
            Contact contact = new Contact { DepartmentID = department, FirsName = name, LastName = tag, Cellular = "050" + name.Length, IsActive = true };
            foreach (ContactAvailability a in availability)
            {
                contact.ContactAvailabilities.Add(a);
            }
            // The call answers the saved contact's ID.
            return service.SaveContact(contact);
        }

        private static string[] Names(Contact[] contacts)
        {
            // Sorting makes the asserts independent of the order the service returns.
            return contacts.Select(c => c.FirsName).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void DepartmentContactsAndWhoIsReachableNow()
        {
            int[] ids = CustomerWithDepartment(fixture, tag);
            // A whole-day rule on every day is matched at any clock time; the same hours on no day
            // never match. The contact with no rules shows in neither availability list, only in
            // the department list.
            int available = Save(ids[1], "Avi", Week(true, 0, 86399));
            int away = Save(ids[1], "Ben", Week(false, 0, 86399));
            Save(ids[1], "Chen");

            // A null contact is not saved and answers 0.
            Assert.Equal(0, service.SaveContact(null));
            ContactAvailability[] rows = service.GetContactAvailability_ByContactId(available);
            // The end time round-trips to the second.
            Assert.Equal(86399, (int)rows.Single().EndTime.Value.TimeOfDay.TotalSeconds);
            Assert.Equal(new[] { "Avi", "Ben", "Chen" }, Names(service.GetDepartmentContacts(ids[1])));
            Assert.Equal(new[] { "Avi" }, Names(service.GetAvailableContacts_ByDepartmentID(ids[1])));
            Assert.Equal(new[] { "Avi" }, Names(service.GetAvailableContacts_ToCustomer(ids[0])));
            Assert.Equal(new[] { "Ben" }, Names(service.GetUnAvailableContacts_ToCustomer(ids[0])));

            Contact ben = service.GetDepartmentContacts(ids[1]).Single(c => c.ID == away);
            ben.IsActive = false;
            // Saving an existing contact answers its ID; once inactive, the contact leaves the
            // department list.
            Assert.Equal(away, service.SaveContact(ben));
            Assert.Equal(new[] { "Avi", "Chen" }, Names(service.GetDepartmentContacts(ids[1])));
        }

        [Fact]
        public void ZeroIdsAnswerNothing()
        {
            // Every lookup given 0 answers null, not an empty array.
            Assert.Null(service.GetContactAvailability_ByContactId(0));
            Assert.Null(service.GetAvailableContacts_ByDepartmentID(0));
            Assert.Null(service.GetAvailableContacts_ToCustomer(0));
            Assert.Null(service.GetUnAvailableContacts_ToCustomer(0));
            Assert.Null(service.GetDepartmentContacts(0));
            Assert.Null(service.GetAllContactsForDashBoard(0, false));
        }

        private static ContactAvailability Dated(int? fromDays, int? toDays)
        {
            ContactAvailability rule = Week(true, 0, 86399);
            // Dates are counted in days from today; a null leaves that side of the range open.
            rule.StartDate = fromDays.HasValue ? DateTime.Today.AddDays(fromDays.Value) : (DateTime?)null;
            rule.EndDate = toDays.HasValue ? DateTime.Today.AddDays(toDays.Value) : (DateTime?)null;
            return rule;
        }

        [Fact]
        public void DatedRulesMatchOnlyWithinTheirDates()
        {
            int[] ids = CustomerWithDepartment(fixture, tag);
            Save(ids[1], "Hila", Dated(-7, 7));
            Save(ids[1], "Ido", Dated(-14, -7));
            Save(ids[1], "Lior", Dated(7, 14));
            Save(ids[1], "Noa", Dated(-7, null));
            Save(ids[1], "Omer", Dated(null, -7));

            // A dated rule matches only when today lies within its range, and an open side counts
            // as within. The rules that ended a week ago, or start in a week, put their contacts
            // in the unavailable list.
            Assert.Equal(new[] { "Hila", "Noa" }, Names(service.GetAvailableContacts_ByDepartmentID(ids[1])));
            Assert.Equal(new[] { "Hila", "Noa" }, Names(service.GetAvailableContacts_ToCustomer(ids[0])));
            Assert.Equal(new[] { "Ido", "Lior", "Omer" }, Names(service.GetUnAvailableContacts_ToCustomer(ids[0])));
        }

        [Fact]
        public void AvailabilityRulesOfTimeWindowInactiveRowsAndMixedRows()
        {
            int[] ids = CustomerWithDepartment(fixture, tag);
            // This window lasts one second after midnight, so the contact is unavailable at almost
            // any clock time.
            Save(ids[1], "Dana", Week(true, 0, 1));
            Save(ids[1], "Eli", Week(true, 0, 86399, active: false));
            Save(ids[1], "Gal", Week(true, 0, 86399), Week(false, 0, 86399));

            Assert.Equal(new[] { "Gal" }, Names(service.GetAvailableContacts_ByDepartmentID(ids[1])));
            Assert.Equal(new[] { "Gal" }, Names(service.GetAvailableContacts_ToCustomer(ids[0])));
            Assert.Equal(new[] { "Dana", "Gal" }, Names(service.GetUnAvailableContacts_ToCustomer(ids[0])));
            Assert.Empty(service.GetContactAvailability_ByContactId(service.GetDepartmentContacts(ids[1]).Single(c => c.FirsName == "Eli").ID));
        }

        [Fact]
        public void AvailabilityFromDashboardAndMobile()
        {
            int[] ids = CustomerWithDepartment(fixture, tag);
            int distribution = Convert.ToInt32(fixture.Sql("INSERT INTO CustomerDistributions (CustomerID, DistributionValue, IsActive) VALUES (@p0, 'app', 1); SELECT last_insert_rowid()", ids[0]));
            int reason = Convert.ToInt32(fixture.Sql("INSERT INTO NotAvailabityReasons (Name, Order_ID) VALUES (@p0, 2); SELECT last_insert_rowid()", "Meeting " + tag));
            fixture.Sql("INSERT INTO NotAvailabityReasons (Name, Order_ID) VALUES (@p0, 1)", "Sick " + tag);
            int interval = Convert.ToInt32(fixture.Sql("INSERT INTO NotAvailabityTimeIntervals (Name, Order_ID) VALUES (@p0, 1); SELECT last_insert_rowid()", "Hour " + tag));
            int avi = service.SetContact(ids[1], "Avi", tag, "03", "050", "", "CEO", "avi@example.com");
            int ben = service.SetContact(ids[1], "Ben", tag, "04", "052", "", "CTO", "ben@example.com");
            service.SetContactsTemporaryAvailabilityForDashBoard(avi, 2);
            service.SetContactsTemporaryAvailabilityForDashBoard(ben, 3);
            Contact inactive = service.GetDepartmentContacts(ids[1]).Single(c => c.ID == ben);
            inactive.IsActive = false;
            service.SaveContact(inactive);
            // The insert creates a mobile user for the first contact and returns its row, whose
            // user_id drives the mobile calls below.
            DataTable users = service.SetSmartPhoneDetails("insert", "", distribution, 0, "avi" + tag, "Avi", tag, "pw", avi).Tables[0];
            int user = (int)users.Rows[0]["user_id"];

            service.SetContactAvailabilityFromMobile(user, reason, interval, false);
            service.SetContactAvailabilityFromMobile(user + 100000, reason, interval, true);

            Assert.Equal(new[] { "Sick " + tag, "Meeting " + tag }, service.GetNotAvailabityReasons().Select(r => r.Name).Where(n => n.EndsWith(tag)).ToArray());
            Assert.Equal(interval, service.GetNotAvailabityTimeIntervals().Single(i => i.Name == "Hour " + tag).ID);
            Assert.Equal(new[] { "Avi:0:True", "Ben:3:False" }, service.GetAllContactsForDashBoard(ids[0], false).Select(c => c.FirsName + ":" + c.TemporaryAvailability + ":" + c.IsActive).ToArray());
            Assert.Equal(new[] { avi }, service.GetAllContactsForDashBoard(ids[0], true).Select(c => c.ID).ToArray());
            // True sets TemporaryAvailability to 1.
            service.SetContactAvailabilityFromMobile(user, reason, interval, true);
            Assert.Equal(1, service.GetAllContactsForDashBoard(ids[0], true).Single().TemporaryAvailability);
        }
    }
}
