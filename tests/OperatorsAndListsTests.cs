/*
 * Exercises operator accounts, companies, reference lists and client utility calls through the
 * service client. Each test seeds rows either through the fixture's raw SQL or through the
 * service's own save methods, then reads them back through the service and compares. An
 * eight-character tag from a fresh GUID is appended to every name the tests create. That lets
 * Contains, Single and Count checks pick out this test's rows in a database shared with other
 * tests and earlier runs. The "service" collection makes xUnit run these tests one at a time
 * alongside the other members of that collection, all sharing the injected ServiceFixture.
 */
using System;
using System.IO;
using System.Linq;
using CallBizDTO;
using HelperCommon;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>Operators, companies, reference lists and client utilities (J1, J2, J9, J22, J23, J42, J43).</summary>
    [Collection("service")]
    public class OperatorsAndListsTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own tag.
        /// Every name below ends with it, and filters such as EndsWith(tag) rely on that.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public OperatorsAndListsTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            // All reads and saves under test go through this client. Only seeding and some checks
            // go straight to the database through fixture.Sql.
            service = fixture.Client();
        }

        private int Company(string name)
        {
            // Only DistributionName is set. The second statement returns the new row's ID through
            // SQLite's last_insert_rowid, and fixture.Sql hands back that scalar as an object,
            // hence the conversion.
            return Convert.ToInt32(fixture.Sql("INSERT INTO Companies (DistributionName) VALUES (@p0); SELECT last_insert_rowid()", name));
        }

        private int SaveUser(string username, string plain, bool active, int? companyID = null, string reshetID = null)
        {
            // The stored password is the PasswordEncrypt form of plain, while the login calls pass
            // the plain text. The tests therefore expect the service to match plain input against
            // the encrypted value. The returned value is the ID that service.SaveUser reports,
            // which is 0 when the save is refused.
            return service.SaveUser(new User { FirstName = "Dana", LastName = "Levi", Username = username, Password = EncryptManagement.PasswordEncrypt(plain), IsActive = active, CompanyID = companyID, ReshetCallUserId = reshetID });
        }

        [Fact]
        public void OperatorLogsInWithPlainPasswordAndBindsDevice()
        {
            int first = SaveUser("op1" + tag, "secret-1", true);
            int second = SaveUser("op2" + tag, "secret-2", true);
            // Only the second user gets a UsersAgents row, so the Single assertion below shows
            // that login loads that collection for the matched user.
            fixture.Sql("INSERT INTO UsersAgents (UserID) VALUES (@p0)", second);

            User user = service.GetSingleUserByUsernameAndPassword("op2" + tag, "secret-2");

            Assert.Equal(second, user.ID);
            Assert.NotEqual(first, second);
            Assert.Single(user.UsersAgents);
            // Binding is by username. The last assertion checks that the first user's DeviceId
            // stays null, so only the named user is changed.
            Assert.True(service.SetDeviceAndConnectionForUser("op2" + tag, "device-" + tag, "conn-" + tag));
            User bound = service.GetUserByUserID(second);
            Assert.Equal("device-" + tag, bound.DeviceId);
            Assert.Equal("conn-" + tag, bound.ConnectionId);
            Assert.Null(service.GetUserByUserID(first).DeviceId);
        }

        [Fact]
        public void LoginAndBindingFindNobodyForWrongPasswordInactiveUserOrUnknownName()
        {
            SaveUser("ok" + tag, "right", true);
            SaveUser("off" + tag, "right", false);

            // These cover three separate ways to fail login: a wrong password, an inactive account
            // with the right password, and a name that does not exist. All three must return null
            // rather than throw.
            Assert.Null(service.GetSingleUserByUsernameAndPassword("ok" + tag, "wrong"));
            Assert.Null(service.GetSingleUserByUsernameAndPassword("off" + tag, "right"));
            Assert.Null(service.GetSingleUserByUsernameAndPassword("nobody" + tag, "right"));
            // Binding refuses the same inactive and unknown users that login refuses, and reports
            // this as false.
            Assert.False(service.SetDeviceAndConnectionForUser("off" + tag, "d", "c"));
            Assert.False(service.SetDeviceAndConnectionForUser("nobody" + tag, "d", "c"));
        }

        [Fact]
        public void OperatorAccountsAreSavedUpdatedAndReadByCompanyIdAndTelephonyId()
        {
            int company = Company("Users " + tag);
            int first = SaveUser("a" + tag, "p", true, company, "rc1" + tag);
            int second = SaveUser("b" + tag, "p", true, company, "rc2" + tag);
            // A third user with no company and no telephony ID must not show up in the company's
            // list below.
            SaveUser("c" + tag, "p", true, null, null);

            User user = service.GetUserByUserID(first);
            user.LastName = "Cohen";
            // Saving an entity that already has an ID updates it and returns that same ID rather
            // than inserting a new row.
            Assert.Equal(first, service.SaveUser(user));

            // The IDs are sorted before comparing, so the check does not depend on the order
            // GetAllUsers returns.
            Assert.Equal(new[] { first, second }, service.GetAllUsers(company).Select(u => u.ID).OrderBy(i => i).ToArray());
            Assert.Equal("Cohen", service.GetUserByUserID(first).LastName);
            // The lookup matches the value saved as ReshetCallUserId. An unknown value gives null.
            Assert.Equal(second, service.GetUserByZalsatoCallUserID("rc2" + tag).ID);
            Assert.Null(service.GetUserByZalsatoCallUserID("none" + tag));
        }

        [Fact]
        public void UserWithABlankNameUsernameOrPasswordIsNotSaved()
        {
            int company = Company("Blank " + tag);
            // Each user fails in exactly one field: a whitespace first name, a null last name, an
            // empty username, or a tab as password. All the other fields are valid, so each
            // rejection is pinned to that single field.
            User[] users =
            {
                new User { FirstName = " ", LastName = "L", Username = "x1" + tag, Password = "p", CompanyID = company },
                new User { FirstName = "F", LastName = null, Username = "x2" + tag, Password = "p", CompanyID = company },
                new User { FirstName = "F", LastName = "L", Username = "", Password = "p", CompanyID = company },
                new User { FirstName = "F", LastName = "L", Username = "x4" + tag, Password = "\t", CompanyID = company },
            };

            // A refused save returns 0 instead of throwing. The Empty check then proves that no
            // row reached the company.
            Assert.All(users, u => Assert.Equal(0, service.SaveUser(u)));
            Assert.Empty(service.GetAllUsers(company));
        }

        [Fact]
        public void CompaniesAreListedAndACustomersCompanyIsFound()
        {
            int first = Company("North " + tag);
            int second = Company("South " + tag);
            // The customer belongs to the second company. GetCompanyID2Customer must resolve the
            // customer back to that company's ID.
            int customer = Convert.ToInt32(fixture.Sql("INSERT INTO Customers (Title, CompanyID, IsActive, Priority) VALUES (@p0, @p1, 1, 0); SELECT last_insert_rowid()", "Shop " + tag, second));

            Assert.Contains("North " + tag, service.GetCompanies().Select(c => c.DistributionName));
            Assert.Contains("South " + tag, service.GetCompaniesList().Select(c => c.DistributionName));
            Assert.Equal("North " + tag, service.GetCompanyDetails(first).DistributionName);
            // An ID of -1 matches no row. Both lookups return null for it rather than throwing.
            Assert.Null(service.GetCompanyDetails(-1));
            Assert.Equal(second, service.GetCompanyID2Customer(customer));
            Assert.Null(service.GetCompanyID2Customer(-1));
        }

        [Fact]
        public void UserActionsAreSavedAndOnlyActiveOnesListed()
        {
            int open = service.SaveUserAction(new UsersAction { Name = "Callback " + tag, IsActive = true });
            int closed = service.SaveUserAction(new UsersAction { Name = "Old " + tag, IsActive = false });

            UsersAction[] actions = service.GetAllUserActions();

            Assert.Contains(actions, a => a.ID == open && a.Name == "Callback " + tag);
            Assert.DoesNotContain(actions, a => a.ID == closed);
            // A name made only of spaces is refused with 0, the same way blank user fields are.
            Assert.Equal(0, service.SaveUserAction(new UsersAction { Name = "  ", IsActive = true }));
        }

        [Fact]
        public void CallHandlingReasonListsShowActiveRows()
        {
            foreach (string table in new[] { "CallActionStatuses", "ReasonsNoDistributions", "ReasonsNoBillings" })
            {
                // The active column is spelled isActive in ReasonsNoBillings and IsActive in the
                // other two tables. Each table gets one active row and one inactive row.
                string flag = table == "ReasonsNoBillings" ? "isActive" : "IsActive";
                fixture.Sql("INSERT INTO " + table + " (Name, " + flag + ") VALUES (@p0, 1), (@p1, 0)", table + " on " + tag, table + " off " + tag);
            }
            // These two tables are seeded without an active flag, and every seeded row is expected
            // back.
            fixture.Sql("INSERT INTO ReleaseReasons (Name) VALUES (@p0), (@p1)", "Break " + tag, "Lunch " + tag);
            fixture.Sql("INSERT INTO RSReasonTypes (Name) VALUES (@p0)", "Meeting " + tag);

            string[] statuses = service.GetCallActionStatus().Select(s => s.Name).ToArray();
            string[] noDistribution = service.GetReasonsNoDistribution().Select(s => s.Name).ToArray();
            string[] noBilling = service.GetReasonsNoBilling().Select(s => s.Name).ToArray();

            Assert.Contains("CallActionStatuses on " + tag, statuses);
            Assert.DoesNotContain("CallActionStatuses off " + tag, statuses);
            Assert.Contains("ReasonsNoDistributions on " + tag, noDistribution);
            Assert.DoesNotContain("ReasonsNoDistributions off " + tag, noDistribution);
            Assert.Contains("ReasonsNoBillings on " + tag, noBilling);
            Assert.DoesNotContain("ReasonsNoBillings off " + tag, noBilling);
            // Every returned billing reason, not only this test's, must be active.
            Assert.True(service.GetReasonsNoBilling().All(r => r.isActive == true));
            // The ?? "" keeps rows with a null Name from other tests from throwing in EndsWith.
            // Exactly the two tagged release reasons must come back.
            Assert.Equal(2, service.GetReleaseReasons().Count(r => (r.Name ?? "").EndsWith(tag)));
            Assert.Contains("Meeting " + tag, service.GetRSReasonTypes().Select(r => r.Name));
        }

        [Fact]
        public void CitiesAreSavedAndLookupTablesRead()
        {
            // Eilat is first saved misspelled and then renamed through the fetched entity. The
            // second save must return the same ID, which shows it was an update.
            int haifa = service.SaveCity(new City { Name = "Haifa " + tag });
            int eilat = service.SaveCity(new City { Name = "Elat " + tag });
            City city = service.GetCitys().Single(c => c.ID == eilat);
            city.Name = "Eilat " + tag;
            Assert.Equal(eilat, service.SaveCity(city));
            // One area code is active and one is not. GetAreaCodes returns both, and each keeps
            // its own IsActive value.
            fixture.Sql("INSERT INTO AreaCodes (Name, IsActive) VALUES (@p0, 1), (@p1, 0)", "04" + tag, "08" + tag);
            fixture.Sql("INSERT INTO BizCategories (Name) VALUES (@p0)", "Law " + tag);
            fixture.Sql("INSERT INTO BusinessCategories (Name) VALUES (@p0)", "Clinic " + tag);
            // The bank's ID is kept so that the branch's BankID can be checked against it.
            int bank = Convert.ToInt32(fixture.Sql("INSERT INTO idxBanks (Name) VALUES (@p0); SELECT last_insert_rowid()", "Bank " + tag));
            fixture.Sql("INSERT INTO idxBankBranches (Name, BankID) VALUES (@p0, @p1)", "Branch " + tag, bank);

            // Only this test's two cities are picked, ordered by ID, and compared in the order
            // they were saved. The second name shows the rename was stored.
            Assert.Equal(new[] { "Haifa " + tag, "Eilat " + tag }, service.GetCitys().Where(c => c.ID == haifa || c.ID == eilat).OrderBy(c => c.ID).Select(c => c.Name));
            AreaCode[] codes = service.GetAreaCodes();
            Assert.True(codes.Single(a => a.Name == "04" + tag).IsActive);
            Assert.False(codes.Single(a => a.Name == "08" + tag).IsActive);
            Assert.Contains("Law " + tag, service.GetBizCategory().Select(c => c.Name));
            Assert.Contains("Clinic " + tag, service.GetBusinessCategory().Select(c => c.Name));
            Assert.Contains("Bank " + tag, service.GetBanks().Select(b => b.Name));
            Assert.Equal(bank, service.GetBankBranchs().Single(b => b.Name == "Branch " + tag).BankID);
        }

        [Fact]
        public void ClientErrorAndTraceLogsAreSaved()
        {
            service.SaveErrorLog(new ApiErrorLog { SourceName = "wpf", ExceptionMessage = "boom " + tag, CreateDate = DateTime.Now });
            service.SaveTraceLog(new ApiTraceLog { Url = "/calls", Request = "req " + tag, Response = "ok", CreateDate = DateTime.Now });
            service.SaveTraceLog(new ApiTraceLog { Url = "/users", Request = "req " + tag, Response = "ok", CreateDate = DateTime.Now });

            Assert.Equal("wpf", fixture.Sql("SELECT SourceName FROM ApiErrorLogs WHERE ExceptionMessage = @p0", "boom " + tag));
            // SQLite returns COUNT as a 64-bit integer, so the expected value is 2L. Both trace
            // rows share the same Request text.
            Assert.Equal(2L, fixture.Sql("SELECT COUNT(*) FROM ApiTraceLogs WHERE Request = @p0", "req " + tag));
            // The test expects this setting to be on in this setup.
            Assert.True(service.GetIsWriteLogWPF());
        }

        [Fact]
        public void ServerClockFileCopyAndConnectionString()
        {
            // The folder name carries the tag, so parallel runs and earlier runs do not clash.
            string dir = Path.Combine(ServiceFixture.Repo, "run/files/apps-" + tag);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "app.txt"), "version " + tag);

            string copied = service.CopyFileApps(Path.Combine(dir, "app.txt"), Path.Combine(dir, "copy.txt"));
            string missing = service.CopyFileApps(Path.Combine(dir, "none.txt"), Path.Combine(dir, "copy2.txt"));

            // CopyFileApps returns a trace of numbered steps separated by semicolons. A successful
            // copy ends with step 3, the copy, followed by step 4, the return.
            Assert.EndsWith(";3:File.Copy;4:return;", copied);
            Assert.Equal("version " + tag, File.ReadAllText(Path.Combine(dir, "copy.txt")));
            // When the source file does not exist, the trace holds step 1 with both paths, then
            // jumps straight to step 4. No copy is made, as the next line checks.
            Assert.Equal("1:" + Path.Combine(dir, "none.txt") + "," + Path.Combine(dir, "copy2.txt") + ";4:return;", missing);
            Assert.False(File.Exists(Path.Combine(dir, "copy2.txt")));
            // The server clock must be within one minute of the test machine's clock either way.
            Assert.InRange(service.GetServerDateTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal("Data Source=run/callbiz.db", service.GetConnectionString());
        }
    }
}
