/*
 * Drives the mobile-app flow for one customer distribution. Contacts are added to a department and
 * listed for the phone. App users are then inserted, updated and deleted through
 * SetSmartPhoneDetails, and the result is read back with GetSmartPhoneDetails and the
 * username-and-password login. A random eight-character tag keeps names unique in the shared
 * database.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class SmartPhoneTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public SmartPhoneTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        /// <summary>
        /// Flattens each row to its chosen columns joined by a bar, so a row with Dana and Levi in
        /// those columns gives "Dana|Levi". This lets whole tables be compared as string arrays.
        /// </summary>
        private static string[] Rows(DataTable table, params string[] columns)
        {
            return table.Rows.Cast<DataRow>().Select(r => string.Join("|", columns.Select(c => r[c].ToString()))).ToArray();
        }

        [Fact]
        public void AppUsersOfADistributionAndContactsFromThePhone()
        {
            int[] ids = ContactsTests.CustomerWithDepartment(fixture, tag);
            int distribution = Convert.ToInt32(fixture.Sql("INSERT INTO CustomerDistributions (CustomerID, DistributionValue, IsActive) VALUES (@p0, @p1, 1); SELECT last_insert_rowid()", ids[0], "app " + tag));
            int dana = service.SetContact(ids[1], "Dana", "Levi", "03-1", "050-1", "03-9", "Manager", "dana@example.com");
            int omer = service.SetContact(ids[1], "Omer", "Cohen", "03-2", "050-2", "", "Driver", "omer@example.com");
            Assert.True(omer > dana);
            Assert.Equal(new[] { "Dana|Levi|050-1|Manager|Department " + tag, "Omer|Cohen|050-2|Driver|Department " + tag },
                Rows(service.GetContactForMobile(ids[0]), "FirsName", "LastName", "Cellular", "Job", "DepartmentName"));

            service.SetSmartPhoneDetails("insert", "1,2", distribution, 0, "dana" + tag, "Dana", "Levi", "secret1", dana);
            DataTable users = service.SetSmartPhoneDetails("insert", "3", distribution, 0, "omer" + tag, "Omer", "Cohen", "secret2", omer).Tables[0];
            // The second insert returns every user of the distribution; Dana was inserted first,
            // so she holds the smaller user_id.
            int danaUser = users.Rows.Cast<DataRow>().Select(r => (int)r["user_id"]).Min();
            int omerUser = users.Rows.Cast<DataRow>().Select(r => (int)r["user_id"]).Max();
            // The update changes Dana's last name, password and list to 1. The delete needs only
            // the user ID, so its other arguments are left blank.
            service.SetSmartPhoneDetails("update", "1", distribution, danaUser, "dana" + tag, "Dana", "Levi-Bar", "secret3", dana);
            service.SetSmartPhoneDetails("delete", "", distribution, omerUser, "", "", "", "", 0);

            DataSet details = service.GetSmartPhoneDetails(distribution);
            Assert.Equal(new[] { "app " + tag }, Rows(details.Tables[0], "DistributionValue"));
            Assert.Equal(new[] { danaUser + "|Levi-Bar|" + dana + "|1" }, Rows(details.Tables[1], "user_id", "user_last_name", "ContactID", "ListDetails"));
            // Only the newest password logs in; the first one now returns null.
            Assert.Equal(danaUser, service.GetSingleUserByUsernameAndPassword("dana" + tag, "secret3").ID);
            Assert.Null(service.GetSingleUserByUsernameAndPassword("dana" + tag, "secret1"));
        }
    }
}
