/*
 * Exercises the customer side of the internal service against a shared database: each test seeds
 * rows directly with SQL through the fixture, reads them back through the service client, and
 * checks what the service filters, orders and assembles. Insert is the only seeding path;
 * Customer, Department and Tree build on it. Tree returns the ids the tests index into, in the
 * order customer, department, form, empty form, script. Number keeps subscriber numbers and phones
 * apart between tests that share the database.
 */
using System;
using System.Linq;
using System.ServiceModel;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    /// <summary>
    /// Customers: identifying a call's customer (J4), its call-handling configuration (J5), search and
    /// maintenance (J6), departments and their files (J10), VIP callers and descriptions (J33).
    /// </summary>
    [Collection("service")]
    public class CustomersTests
    {
        /// <summary>
        /// Shared by every instance, so Number locks it; Random is not thread-safe.
        /// </summary>
        private static readonly Random random = new Random();
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;

        public CustomersTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            // Every check goes through this client, while seeding goes straight to SQL through the
            // fixture.
            service = fixture.Client();
        }

        internal static string Number()
        {
            lock (random)
            {
                // Next excludes its upper bound, so the result is a nine-digit string from
                // 500000000 to 599999998. Random values keep tests from matching each other's
                // numbers, though a clash is not ruled out.
                return random.Next(500000000, 599999999).ToString();
            }
        }

        private int Insert(string sql, params object[] values)
        {
            // The appended query makes the batch's result the id SQLite gave the last insert, so a
            // batch of several inserts returns the id of its final row, converted to int.
            return Convert.ToInt32(fixture.Sql(sql + "; SELECT last_insert_rowid()", values));
        }

        private int Customer(string title, string number, bool active = true)
        {
            // Priority is fixed at 50. The tag is "tag" plus the number, which GetCustomerByTag
            // finds again. The description is "About" plus the title, which the description
            // listing is checked against.
            return Insert("INSERT INTO Customers (Title, SubscriberNum, ReshetCallTag, IsActive, Priority, Description) VALUES (@p0, @p1, @p2, @p3, 50, @p4)",
                title, number, "tag" + number, active, "About " + title);
        }

        private int Department(int customer, string name, bool active = true)
        {
            // @p1 fills both Name and Description; the phone is a fresh random number that the
            // phone-lookup test reads back through GetDepartmentDetails.
            return Insert("INSERT INTO Departments (CustomerID, Name, Description, Phone, IsActive, OrderID, Priority) VALUES (@p0, @p1, @p1, @p2, @p3, 1, 50)",
                customer, name, Number(), active);
        }

        /// <summary>
        /// A customer whose department has a category with a form that has an active call script (two
        /// active questions stored out of order, one inactive; the first question's answer leads to the second) and a form
        /// without one, and current and ended warnings. Returns customer, department, form, empty form, script.
        /// </summary>
        private int[] Tree(string title)
        {
            int customer = Customer(title, Number());
            int department = Department(customer, title + " sales");
            int category = Insert("INSERT INTO Categories (DepartmentID, Name, IsActive, IsDefault, OrderID, IsConnected) VALUES (@p0, 'Calls', 1, 1, 1, 0)", department);
            int form = Insert("INSERT INTO Sheets (CategoryID, Name, IsActive, IsDefault, OrderID) VALUES (@p0, 'Message', 1, 1, 1)", category);
            int emptyForm = Insert("INSERT INTO Sheets (CategoryID, Name, IsActive, IsDefault, OrderID) VALUES (@p0, 'Order', 1, 0, 2)", category);
            // An inactive script is inserted first on the same form, so the expected script must
            // be picked by its active flag, not by being the only or lowest row.
            Insert("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 0)", form);
            int script = Insert("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 1)", form);
            int type = Insert("INSERT INTO QuestionTypes (Name) VALUES ('Text')");
            // Each item runs two statements: last_insert_rowid inside the second points at the
            // idxQuestions row just added, while Insert's appended query returns the Questions id.
            // Traced: i=0 Message is active with SetOrder 2; i=1 Caller name is active, first,
            // with SetOrder 1; i=2 Old question is inactive with SetOrder 3. So the service is
            // expected to list Caller name, then Message.
            int[] questions = new[] { "Message", "Caller name", "Old question" }.Select((text, i) => Insert(
                "INSERT INTO idxQuestions (txtValue) VALUES (@p0); INSERT INTO Questions (CallScriptID, IsActive, IsFirstQuestion, SetOrder, TypeID, ValueID, MoreInfoBefore) VALUES (@p1, @p2, @p3, @p4, @p5, last_insert_rowid(), 0)",
                text + " " + title, script, i < 2, i == 1, new[] { 2, 1, 3 }[i], type)).ToArray();
            // The answer belongs to Caller name (questions[1]) and leads on to Message
            // (questions[0]), which is what the NextQuestionID check compares.
            int answer = Insert("INSERT INTO idxAnswers (txtValue) VALUES (@p0); INSERT INTO QuestionAnswers (QuestionID, NextQuestionID, ValueID) VALUES (@p1, @p2, last_insert_rowid())",
                "Yes " + title, questions[1], questions[0]);
            // One current active warning, one that gets ended below and one inactive; only Speak
            // slowly should reach the caller views.
            Insert("INSERT INTO WarningsByCustomers (RelationId, IsActive, Message) VALUES (@p0, 1, 'Speak slowly'), (@p0, 1, 'Ended'), (@p0, 0, 'Off')", customer);
            // There is no customer filter, so every Ended row from every Tree call gets the past
            // end date, which each of them wants.
            fixture.Sql("UPDATE WarningsByCustomers SET EndDate = '2000-01-01 00:00:00' WHERE Message = 'Ended'");
            Insert("INSERT INTO WarningsByForms (CustomerID, RelationId, IsActive, Message) VALUES (@p0, @p1, 1, 'Form note')", customer, form);
            // The far-future end date keeps this warning current.
            Insert("INSERT INTO WarningsByQuestions (CustomerID, RelationId, IsActive, Message, EndDate) VALUES (@p0, @p1, 1, 'Spell it', '2999-01-01 00:00:00')", customer, questions[1]);
            Insert("INSERT INTO WarningsByAnswers (CustomerID, RelationId, IsActive, Message) VALUES (@p0, @p1, 1, 'Say thanks')", customer, answer);
            return new[] { customer, department, form, emptyForm, script };
        }

        [Fact]
        public void IdentifiesTheCustomerOfAnIncomingCall()
        {
            // Two trees with different priority codes show that lookups by tag, phone and id pick
            // the right customer, not merely the only one.
            int[] a = Tree("Dental clinic");
            int[] b = Tree("Law office");
            fixture.Sql("INSERT INTO PriorityCustomers (CustomerID, PriorityCode) VALUES (@p0, 75), (@p1, 100)", a[0], b[0]);
            string phone = service.GetSingleCustomerDetails(a[0]).SubscriberNum;

            // The tag is read from the service rather than rebuilt, so the check follows whatever
            // tag the stored row holds.
            Assert.Equal("Law office", service.GetCustomerByTag(service.GetSingleCustomerDetails(b[0]).ReshetCallTag).Title);
            // An empty tag matches no customer.
            Assert.Null(service.GetCustomerByTag(""));
            Customer customer = service.GetCustomerByPhone(phone);
            Assert.Equal(a[0], customer.ID);
            // The ended and the inactive warnings are left out.
            Assert.Equal(new[] { "Speak slowly" }, customer.WarningsByCustomers.Select(w => w.Message));
            Department department = Assert.Single(customer.Departments);
            Sheet[] forms = Assert.Single(department.Categories).Forms.ToArray();
            // Both forms of the default category come back in OrderID order, including the one
            // with no script.
            Assert.Equal(new[] { "Message", "Order" }, forms.Select(f => f.Name));
            Assert.Equal("Form note", Assert.Single(forms[0].WarningsByForms).Message);
            CallScript script = Assert.Single(forms[0].CallScripts);
            Assert.Equal(a[4], script.ID);
            // Ordered by SetOrder, with the inactive question left out.
            Assert.Equal(new[] { "Caller name Dental clinic", "Message Dental clinic" }, script.Questions.Select(q => q.idxQuestion.txtValue));
            Assert.Equal("Yes Dental clinic", Assert.Single(script.Questions[0].QuestionAnswers).idxAnswer.txtValue);
            Assert.Equal("Spell it", Assert.Single(script.Questions[0].WarningsByQuestions).Message);
            Assert.Empty(forms[1].CallScripts);
            Assert.Equal(75, service.GetCustomerPriority(a[0]));
            Assert.Equal(100, service.GetCustomerPriority(b[0]));
            // A customer with no PriorityCustomers row yields 0.
            Assert.Equal(0, service.GetCustomerPriority(Customer("No priority", Number())));
        }

        [Fact]
        public void UnknownPhoneFindsNoCustomer()
        {
            // A number no customer holds gives null rather than an empty customer.
            Assert.Null(service.GetCustomerByPhone("no such number"));
        }

        [Fact]
        public void LoadsTheCallHandlingConfiguration()
        {
            int[] t = Tree("Garage");

            // With department 0, the customer's single department still comes back.
            Customer customer = service.GetCustomerDetailsAndCallScriptByDefault(t[0], 0);
            Assert.Equal("Garage", customer.Title);
            Assert.Equal("Speak slowly", Assert.Single(customer.WarningsByCustomers).Message);
            Department department = Assert.Single(customer.Departments);
            Assert.Equal("Garage sales", department.Name);
            Sheet[] forms = Assert.Single(department.Categories).Forms.ToArray();
            Assert.Equal(new[] { t[2], t[3] }, forms.Select(f => f.ID));
            Assert.Equal("Form note", Assert.Single(forms[0].WarningsByForms).Message);
            CallScript script = Assert.Single(forms[0].CallScripts);
            Assert.Equal(t[4], script.ID);
            Assert.Equal(new[] { "Caller name Garage", "Message Garage" }, script.Questions.Select(q => q.idxQuestion.txtValue));
            Assert.Equal("Text", script.Questions[0].QuestionType.Name);
            QuestionAnswer answer = Assert.Single(script.Questions[0].QuestionAnswers);
            Assert.Equal("Yes Garage", answer.idxAnswer.txtValue);
            // The answer's next question is the second one listed, which ties the answer chain to
            // the SetOrder order.
            Assert.Equal(script.Questions[1].ID, answer.NextQuestionID);
            Assert.Equal("Say thanks", Assert.Single(answer.WarningsByAnswers).Message);

            CallScript[] scripts = service.GetCustomerScriptsByDepartmentID(t[0], t[1]);
            // One entry per form: the scripted form gives its active script, and the form without
            // one gives a script with ID 0.
            Assert.Equal(new[] { t[4], 0 }, scripts.Select(s => s.ID));
            Assert.Equal(t[2], scripts[0].Form.ID);
            Assert.Equal(new[] { "Caller name Garage", "Message Garage" }, scripts[0].Questions.Select(q => q.idxQuestion.txtValue));
            Assert.Equal("Yes Garage", scripts[0].Questions[0].QuestionAnswers.Single().idxAnswer.txtValue);

            // Both lighter loaders return the same tree of one department and one category with
            // its two forms.
            Assert.Equal(2, service.GetCustomerCallScripts_ByCustomerId(t[0]).Departments.Single().Categories.Single().Forms.Count);
            Department setting = Assert.Single(service.GetCustomersDetailsAndSetting_ByCustomerId(t[0]));
            Assert.Equal(new[] { "Message", "Order" }, setting.Categories.Single().Forms.Select(f => f.Name));
        }

        [Fact]
        public void ConfigurationHoldsOnlyTheDefaultFormsCategory()
        {
            int[] t = Tree("Clinic");
            // A second, non-default category with its own default form and active script acts as
            // the decoy: only the IsDefault category may appear.
            int billing = Insert("INSERT INTO Categories (DepartmentID, Name, IsActive, IsDefault, OrderID) VALUES (@p0, 'Billing', 1, 0, 2)", t[1]);
            int invoice = Insert("INSERT INTO Sheets (CategoryID, Name, IsActive, IsDefault, OrderID) VALUES (@p0, 'Invoice', 1, 1, 1)", billing);
            Insert("INSERT INTO CallScripts (FormID, IsActive) VALUES (@p0, 1)", invoice);

            Customer customer = service.GetCustomerDetailsAndCallScriptByDefault(t[0], 0);

            Category category = Assert.Single(customer.Departments.Single().Categories);
            Assert.Equal("Calls", category.Name);
            Assert.Equal(new[] { t[2], t[3] }, category.Forms.Select(f => f.ID));
            Assert.Equal(t[4], category.Forms[0].CallScripts.Single().ID);
        }

        [Fact]
        public void ConfigurationWithoutScriptOrDepartment()
        {
            int[] t = Tree("Bakery");
            // With the only active script switched off, no form has a script.
            fixture.Sql("UPDATE CallScripts SET IsActive = 0 WHERE ID = @p0", t[4]);
            int bare = Customer("Bare", Number());

            Customer customer = service.GetCustomerDetailsAndCallScriptByDefault(t[0], t[1]);
            Assert.All(customer.Departments.Single().Categories.Single().Forms, f => Assert.Empty(f.CallScripts));
            // Each form then yields an ID 0 placeholder, two in all.
            Assert.Equal(new[] { 0, 0 }, service.GetCustomerScriptsByDepartmentID(t[0], 0).Select(s => s.ID));
            // A customer without departments, and customer id 0, give null rather than an empty
            // configuration.
            Assert.Null(service.GetCustomerDetailsAndCallScriptByDefault(bare, 0));
            Assert.Null(service.GetCustomerDetailsAndCallScriptByDefault(0, t[1]));
            Assert.Null(service.GetCustomerScriptsByDepartmentID(bare, 0));
        }

        [Fact]
        public void SearchesAndMaintainsCustomers()
        {
            string number = Number();
            // The whole graph is sent in one SaveCustomer call: two departments, one of them with
            // a category holding two forms.
            Customer sent = new Customer { Title = "Pizza " + number, SubscriberNum = number, IsActive = true, Priority = 50 };
            Department department = new Department { Name = "Delivery", Description = "Hot delivery " + number, Phone = Number(), IsActive = true, Priority = 50 };
            Category category = new Category { Name = "Orders", IsActive = true };
            category.Forms.Add(new Sheet { Name = "Order form", IsActive = true });
            category.Forms.Add(new Sheet { Name = "Complaint", IsActive = true });
            department.Categories.Add(category);
            sent.Departments.Add(department);
            sent.Departments.Add(new Department { Name = "Office", IsActive = true, Priority = 50 });

            int id = service.SaveCustomer(sent);
            Customer saved = service.GetSingleCustomerDetails(id);
            Assert.Equal(sent.Title, saved.Title);
            // The service assigns CustomerKey as a GUID string on the first save.
            Assert.True(Guid.TryParse(saved.CustomerKey, out Guid key));
            Department[] departments = service.GetCustomersDetailsAndSetting_ByCustomerId(id);
            // Names are sorted before comparing, so the checks don't depend on the service's
            // order.
            Assert.Equal(new[] { "Delivery", "Office" }, departments.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(new[] { "Complaint", "Order form" }, departments.Single(d => d.Name == "Delivery").Categories.Single().Forms.Select(f => f.Name).OrderBy(n => n));

            saved.Title = "Pizza house " + number;
            // Saving the loaded customer again updates the same row and keeps its key.
            Assert.Equal(id, service.SaveCustomer(saved));
            Assert.Equal(key.ToString(), service.GetSingleCustomerDetails(id).CustomerKey);

            // Kind 1 is given a title fragment, kind 2 the number and kind 3 a department
            // description fragment, and each finds only this customer; kind 4 finds nothing for
            // the number.
            Assert.Equal(id, Assert.Single(service.SearchCustomer(1, "house " + number)).ID);
            Assert.Equal(id, Assert.Single(service.SearchCustomer(2, number)).ID);
            Assert.Equal(id, Assert.Single(service.SearchCustomer(3, "delivery " + number)).ID);
            Assert.Empty(service.SearchCustomer(4, number));
            // The customer is active, so the inactive search misses it.
            Assert.Empty(service.SearchCustomerNotActive(2, number));
            Assert.Equal(id, service.CheckIfCustomerNameExist("Pizza house " + number).ID);
            // After the rename, the old title no longer matches.
            Assert.Null(service.CheckIfCustomerNameExist("Pizza " + number));
            Assert.Equal(id, service.CheckIfCustomerPhoneAlreadyExist(number).ID);
            Assert.Contains(id, service.GetAllCustomers().Select(c => c.ID));
            // Returns a string flag, not a bool: "1" for a number held by an active customer, "0"
            // for a fresh number.
            Assert.Equal("1", service.GetSubnumberIsactive(number));
            Assert.Equal("0", service.GetSubnumberIsactive(Number()));
        }

        [Fact]
        public void InactiveCustomerReturnsToService()
        {
            string number = Number();
            string shared = Number();
            // gone is inactive and holds its number alone; taken is inactive but shares its number
            // with an active customer.
            int gone = Customer("Closed shop " + number, number, false);
            int taken = Customer("Closed twin " + number, shared, false);
            Customer("Active holder " + number, shared);

            // Inactive customers are hidden from the ordinary lookups and searches but found by
            // the NotActive variants.
            Assert.Null(service.GetSingleCustomerDetails(gone));
            Assert.Null(service.GetCustomerCallScripts_ByCustomerId(gone));
            Assert.Equal(gone, Assert.Single(service.SearchCustomerNotActive(1, "Closed shop " + number)).ID);
            Assert.Empty(service.SearchCustomer(1, "Closed shop " + number));
            // Description carries a flag here: "0" when no active customer holds the number, "1"
            // when one does.
            Assert.Equal("0", service.GetSingleCustomerDetailsNotActive(gone).Description);
            Assert.Equal("1", service.GetSingleCustomerDetailsNotActive(taken).Description);

            DateTime start = new DateTime(2024, 3, 1, 8, 30, 0);
            // Reactivates the customer with a new start and number. Afterwards the ordinary lookup
            // finds it with both values, and the inactive lookup no longer does.
            service.SetCustomersReturnService(gone, start, number + "1");
            Customer back = service.GetSingleCustomerDetails(gone);
            Assert.Equal(number + "1", back.SubscriberNum);
            Assert.Equal(start, back.StartService);
            Assert.Null(service.GetSingleCustomerDetailsNotActive(gone));
        }

        [Fact]
        public void DepartmentsAndTheirFiles()
        {
            int customer = Customer("Vet " + Number(), Number());
            int department = Department(customer, "Clinic");
            int closed = Department(customer, "Closed", false);
            string phone = service.GetDepartmentDetails(department).Phone;

            // The phone check is scoped to one customer: another customer id or another phone
            // gives null.
            Assert.Equal(department, service.CheckIfDepartmentPhoneAlreadyExist(customer, phone).ID);
            Assert.Null(service.CheckIfDepartmentPhoneAlreadyExist(customer, Number()));
            Assert.Null(service.CheckIfDepartmentPhoneAlreadyExist(customer + 1, phone));
            Assert.Equal("Clinic", service.GetDepartmentDetails(department).Name);
            // Inactive departments and id 0 are not returned.
            Assert.Null(service.GetDepartmentDetails(closed));
            Assert.Null(service.GetDepartmentDetails(0));

            Department d = service.GetDepartmentFilesByDepartmentID(department);
            Assert.Empty(d.DepartmentFiles);
            // Three new files, one of them inactive; only the two active ones come back from the
            // save.
            d.DepartmentFiles.Add(new DepartmentFile { IsActive = true });
            d.DepartmentFiles.Add(new DepartmentFile { IsActive = true });
            d.DepartmentFiles.Add(new DepartmentFile { IsActive = false });
            d = service.SaveDepartmentFiles(d);
            Assert.Equal(2, d.DepartmentFiles.Count);
            // Switching one saved file off and saving again leaves only the other, checked both in
            // the save's result and in a fresh read.
            d.DepartmentFiles[0].IsActive = false;
            int kept = d.DepartmentFiles[1].ID;
            Assert.Equal(kept, Assert.Single(service.SaveDepartmentFiles(d).DepartmentFiles).ID);
            Assert.Equal(kept, Assert.Single(service.GetDepartmentFilesByDepartmentID(department).DepartmentFiles).ID);
            // Saving files leaves the department's own fields intact.
            Assert.Equal("Clinic", service.GetDepartmentDetails(department).Name);

            Assert.Null(service.GetDepartmentFilesByDepartmentID(closed));
            d = service.GetDepartmentFilesByDepartmentID(department);
            // Saving with the department switched off returns null, and the department then reads
            // as inactive.
            d.IsActive = false;
            Assert.Null(service.SaveDepartmentFiles(d));
            Assert.Null(service.GetDepartmentDetails(department));
        }

        [Fact]
        public void VipCallersAndCustomerDescriptions()
        {
            int vip = Customer("Bank " + Number(), Number());
            int plain = Customer("Kiosk " + Number(), Number());
            int open = Department(vip, "Private banking");
            int closed = Department(vip, "Old branch", false);
            string caller = Number();
            // Four contacts, traced: active on the open department (caller), active on the closed
            // one (caller+1), inactive on the open one (caller+2), and active with no department
            // (caller+3).
            fixture.Sql("INSERT INTO VipContacts (CustomerID, DepartmentID, IsActive, IdentificationValue, Answer) VALUES " +
                "(@p0, @p1, 1, @p3, 'Good morning, sir'), (@p0, @p2, 1, @p3 || '1', 'Old'), (@p0, @p1, 0, @p3 || '2', 'Off'), (@p0, NULL, 1, @p3 || '3', 'Nowhere')",
                vip, open, closed, caller);

            // Only the open department and its active contact are returned.
            Customer customer = service.GetVipContactsByCustomerID(vip);
            Assert.Equal(open, Assert.Single(customer.Departments).ID);
            VipContact contact = Assert.Single(customer.VipContacts);
            Assert.Equal(caller, contact.IdentificationValue);

            // The answer list keeps every active contact whatever its department, so caller,
            // caller+1 and caller+3 appear and caller+2 does not. Sorting by value gives that
            // order because the shorter prefix sorts first.
            EasyRun_CustomerVipContact[] answers = service.GetVipContactsAnswer().Where(v => v.CustomerID == vip).OrderBy(v => v.IdentificationValue).ToArray();
            Assert.Equal(new[] { caller, caller + "1", caller + "3" }, answers.Select(v => v.IdentificationValue));
            Assert.Equal("Good morning, sir", answers[0].Answer);
            Assert.Equal(open, answers[0].DepartmentID);

            sp_get_customerDescription_Result[] descriptions = service.GetCustomerDescription();
            // The customer with contacts is flagged VIP; the plain one is not, and its description
            // starts with the About text Customer wrote.
            Assert.True(descriptions.Single(r => r.CustomerID == vip).IsVIP);
            sp_get_customerDescription_Result other = descriptions.Single(r => r.CustomerID == plain);
            Assert.False(other.IsVIP);
            Assert.StartsWith("About Kiosk", other.Description);

            // An unknown id gives null.
            Assert.Null(service.GetVipContactsByCustomerID(-1));
        }
    }
}
