/*
 * Tests leads, web sign-up and portal login. Leads are saved and filtered by a unique customer
 * name. SignUp builds a WebCustomer around a fresh lead, and SaveWebCustomer turns it into a
 * customer whose number, code, payment, call script, contacts and emergency procedure are read
 * back for both bundle types. Portal tests insert customers directly with chosen active and
 * product flags and check the codes that WebLogin and WebLoginDeshBoars return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// Sales leads and web sign-up (J34) and the customer portal login (J35).
    /// </summary>
    [Collection("service")]
    public class WebCustomersTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public WebCustomersTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        [Fact]
        public void SavesAndListsLeads()
        {
            string name = "Lead " + CustomersTests.Number();
            // The two AddDates are a week apart, so a date range can include the first lead and
            // exclude the second.
            int first = service.SaveLead(new lead { CustomerName = name, FirstName = "Dana", AddDate = new DateTime(2001, 2, 3, 10, 0, 0) });
            int second = service.SaveLead(new lead { CustomerName = name, FirstName = "Avi", AddDate = new DateTime(2001, 2, 10, 10, 0, 0) });

            lead[] mine = service.GetAllLeads().Where(l => l.CustomerName == name).ToArray();
            Assert.Equal(new[] { first, second }, mine.Select(l => l.ID).OrderBy(id => id));
            Assert.Equal(first, service.GetLeadsBetweenDates(new DateTime(2001, 2, 1), new DateTime(2001, 2, 5)).Single(l => l.CustomerName == name).ID);
            lead avi = mine.Single(l => l.ID == second);
            avi.FirstName = "Avraham";
            // Saving a lead that already has an ID updates it and returns the same ID.
            Assert.Equal(second, service.SaveLead(avi));
            Assert.Equal("Avraham", service.GetAllLeads().Single(l => l.ID == second).FirstName);
            // A lead that has not become a customer is not in the completed list.
            Assert.DoesNotContain(service.GetLeadsThatCompletedProcess(), l => l.CustomerName == name);
        }

        private string FreeSubscriberNumber()
        {
            // Joins every subscriber number, then takes the lowest unused four-digit value from
            // 1000 to 9999; with 1000 and 1001 taken it returns 1002.
            HashSet<string> used = new HashSet<string>(fixture.Sql("SELECT group_concat(SubscriberNum) FROM Customers").ToString().Split(','));
            return Enumerable.Range(1000, 9000).Select(n => n.ToString()).First(n => !used.Contains(n));
        }

        /// <summary>
        /// INSERT OR IGNORE lets every call seed the fixed rows without failing on duplicate keys.
        /// The lead's name becomes the customer title, and Noa Levi becomes a department contact.
        /// </summary>
        private WebCustomer SignUp(string name, int bundleType)
        {
            // The question type and the answer that a signed-up customer's questions take.
            fixture.Sql("INSERT OR IGNORE INTO QuestionTypes (ID, Name) VALUES (21, 'Free text'); INSERT OR IGNORE INTO idxAnswers (ID, txtValue) VALUES (27, 'Text')");
            int leadID = service.SaveLead(new lead { CustomerName = name, FirstName = "Noa", LastName = "Levi", Phone = "031234567", Email = "noa@example.com" });
            return new WebCustomer
            {
                BundleType = bundleType,
                LeadID = leadID,
                credit = new WebCustomerCredit { FullName = "Noa Levi", IdNumber = "123", CreditCardType = "Visa", CreditNumber = "4580000000000000", expierdMounth = "5", expierdYear = "27" }
            };
        }

        [Fact]
        public void SignsUpWebCustomersOfBothBundles()
        {
            string name = "Web " + CustomersTests.Number();
            WebCustomer human = SignUp(name + " human", 1);
            human.HumanData = new Humen { opener = "Hello " + name, bFName = "First name " + name, bCompany = "Company " + name, bIU_Urgent = "Flood", bIU_Tel1 = "0501111111",
                Contact_fullname1 = "Avi Levi", Contact_position1 = "CEO", Contact_fullname3 = "Rina Cohen", Contact_position3 = "CFO" };
            // Computed before saving, since the new customer takes the lowest free number.
            string expected = FreeSubscriberNumber();

            int humanID = service.SaveWebCustomer(human);
            Customer customer = service.GetSingleCustomerDetails(humanID);
            Assert.Equal(name + " human", customer.Title);
            Assert.Equal(expected, customer.SubscriberNum);
            Assert.Matches("^[0-9]{4}$", customer.SecureCode);
            // Valid credentials still give -1, the same code the portal test gets for a valid
            // customer without the portal product.
            Assert.Equal(-1, service.WebLogin(int.Parse(expected), customer.SecureCode));
            // Month 5 and year 27 are stored as the six-digit expiry 052027.
            Assert.Equal("052027", service.GetCustomerPayWay(humanID).CustomerPayWays.Single().CC_ExpirationDate);
            Department department = service.GetCustomerCallScripts_ByCustomerId(humanID).Departments.Single();
            Question[] questions = department.Categories.Single().Forms.Single().CallScripts.Single().Questions.ToArray();
            // The opener, first-name and company fields become the script's questions in that
            // order. The first is flagged as first, and its single answer leads to the second.
            Assert.Equal(new[] { "Hello ", "First name ", "Company " }.Select(q => q + name), questions.Select(q => q.idxQuestion.txtValue));
            Assert.True(questions[0].IsFirstQuestion);
            Assert.Equal(questions[1].ID, questions[0].QuestionAnswers.Single().NextQuestionID);
            // Two contacts come from the form and one from the lead, whose empty job leaves a
            // trailing space.
            Assert.Equal(new[] { "Avi Levi CEO", "Noa Levi ", "Rina Cohen CFO" }, service.GetDepartmentContacts(department.ID).Select(c => c.FirsName + " " + c.LastName + " " + c.Job).OrderBy(c => c));
            EmergencyMessage emergency = service.GetEmergencyProcedureByDepartmentID(department.ID).Single();
            Assert.Equal("Flood", emergency.Subject);
            Assert.Equal("0501111111", emergency.EmergencyContacts.Single().Phone);
            // Completing sign-up links the lead to the new customer.
            Assert.Equal(humanID, service.GetLeadsThatCompletedProcess().Single(l => l.ID == human.LeadID).CustomerID);

            WebCustomer pasgo = SignUp(name + " pasgo", 2);
            pasgo.PasgoData = new PayAsGo { bCompany = "Company " + name, bPhone = "Phone " + name, contactPerson = "Moshe", gender = "m" };
            int pasgoID = service.SaveWebCustomer(pasgo);
            // The second sign-up takes a different subscriber number and secure code.
            Assert.NotEqual(expected, service.GetSingleCustomerDetails(pasgoID).SubscriberNum);
            Assert.NotEqual(customer.SecureCode, service.GetSingleCustomerDetails(pasgoID).SecureCode);
            Category category = service.GetCustomersDetailsAndSetting_ByCustomerId(pasgoID).Single().Categories.Single();
            Assert.Contains("contactPerson: Moshe", category.Description);
            Question[] pasgoQuestions = service.GetCustomerCallScripts_ByCustomerId(pasgoID).Departments.Single().Categories.Single().Forms.Single().CallScripts.Single().Questions.ToArray();
            // Both scripts share the company question text, so they point at the same stored
            // question value; the phone field becomes the second question.
            Assert.Equal(questions[2].ValueID, pasgoQuestions[0].ValueID);
            Assert.Equal("Phone " + name, pasgoQuestions[1].idxQuestion.txtValue);
        }

        [Fact]
        public void UnknownBundleTypeFailsWithTheServiceMessage()
        {
            WebCustomer unknown = SignUp("Unknown bundle " + CustomersTests.Number(), 3);

            FaultException fault = Assert.Throws<FaultException>(() => service.SaveWebCustomer(unknown));

            Assert.StartsWith("שגיאה בשמירת לקוח", fault.Message);
            // A failed save leaves the lead without a customer.
            Assert.Null(service.GetAllLeads().Single(l => l.ID == unknown.LeadID).CustomerID);
        }

        private int PortalCustomer(string number, bool active, bool portal)
        {
            // The secure code is pw followed by the number. Product 13 grants portal access, and
            // any other product, such as 4, does not.
            int id = Convert.ToInt32(fixture.Sql("INSERT INTO Customers (Title, SubscriberNum, SecureCode, IsActive, Priority) VALUES ('Portal', @p0, 'pw' || @p0, @p1, 50); SELECT last_insert_rowid()", number, active));
            fixture.Sql("INSERT INTO CustomerProducts (CustomerID, ProductID, IsActive) VALUES (@p0, @p1, 1)", id, portal ? 13 : 4);
            return id;
        }

        [Fact]
        public void LogsCustomersIntoThePortal()
        {
            string number = CustomersTests.Number();
            int id = PortalCustomer(number, true, true);
            string other = CustomersTests.Number();
            PortalCustomer(other, true, false);
            string closed = CustomersTests.Number();
            PortalCustomer(closed, false, true);

            // WebLogin returns the customer ID on success, -1 for right credentials without the
            // portal product, and 0 for a wrong code or an inactive customer.
            Assert.Equal(id, service.WebLogin(int.Parse(number), "pw" + number));
            Assert.Equal(-1, service.WebLogin(int.Parse(other), "pw" + other));
            Assert.Equal(0, service.WebLogin(int.Parse(number), "pw" + other));
            Assert.Equal(0, service.WebLogin(int.Parse(closed), "pw" + closed));

            GeneralListItems login = service.WebLoginDeshBoars(int.Parse(number), "pw" + number);
            // OrderID is 1 until SetCustomerLoginMessage is called for the customer, then 0.
            Assert.Equal(new[] { id, 1 }, new[] { login.ID, login.OrderID });
            service.SetCustomerLoginMessage(id);
            login = service.WebLoginDeshBoars(int.Parse(number), "pw" + number);
            Assert.Equal(new[] { id, 0 }, new[] { login.ID, login.OrderID });
            Assert.Equal(-1, service.WebLoginDeshBoars(int.Parse(other), "pw" + other).ID);
            Assert.Equal(0, service.WebLoginDeshBoars(int.Parse(closed), "pw" + closed).ID);
            // An empty code fails like a wrong one.
            Assert.Equal(0, service.WebLoginDeshBoars(int.Parse(number), "").ID);
        }
    }
}
