/*
 * Exercises the emergency part of the service against the shared "service" fixture. One test saves
 * procedures and contacts through the client and checks what comes back by department. The other
 * seeds calls and steps straight into the database with SQL, then checks which calls the service
 * reports as emergency calls still in treatment, and in what order.
 */
using System;
using System.Linq;
using CallBizDTO;
using Xunit;

namespace DorvoFen.Tests
{
    [Collection("service")]
    public class EmergencyTests
    {
        private readonly ServiceFixture fixture;
        private readonly ICBInternalService service;
        /// <summary>
        /// Eight hex characters of a new GUID, used to tag names and call remarks so this test's
        /// rows can be told apart from other rows in the shared database.
        /// </summary>
        private readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        public EmergencyTests(ServiceFixture fixture)
        {
            this.fixture = fixture;
            service = fixture.Client();
        }

        [Fact]
        public void EmergencyProceduresWithTheirContacts()
        {
            // Element 1 of the returned array is used as the department ID that every save below
            // refers to.
            int department = ContactsTests.CustomerWithDepartment(fixture, tag)[1];
            int flood = service.SaveEmergncyProcedure(new EmergencyMessage { DepartmentID = department, Subject = "Flood", ProcedureDesc = "Close the valve", IsActive = true });
            int fire = service.SaveEmergncyProcedure(new EmergencyMessage { DepartmentID = department, Subject = "Fire", ProcedureDesc = "Call 102", IsActive = true });
            // Saves with a blank subject or with department 0 are rejected and return 0 instead of
            // an ID.
            Assert.Equal(0, service.SaveEmergncyProcedure(new EmergencyMessage { DepartmentID = department, Subject = " ", IsActive = true }));
            Assert.Equal(0, service.SaveEmergncyProcedure(new EmergencyMessage { DepartmentID = 0, Subject = "No department", IsActive = true }));

            EmergencyMessage[] procedures = service.GetEmergencyProcedureByDepartmentID(department);
            // Fire, saved second, is expected before Flood in the list.
            Assert.Equal(new[] { fire, flood }, procedures.Select(p => p.ID).ToArray());
            int keeper = service.SaveEmergncyContact(new EmergencyContact { FullName = "Keeper " + tag, Mobile = "0501", IsActive = true, EmergencyMessage = procedures[0] });
            // This contact is saved inactive, so it must not appear in the department's contacts
            // or existence checks below.
            service.SaveEmergncyContact(new EmergencyContact { FullName = "Former " + tag, Mobile = "0502", IsActive = false, EmergencyMessage = service.GetEmergencyProcedureByDepartmentID(department)[0] });
            // A contact with no procedure and no mobile is rejected with 0.
            Assert.Equal(0, service.SaveEmergncyContact(new EmergencyContact { FullName = "Nobody " + tag, IsActive = true }));

            procedures = service.GetEmergencyProcedureByDepartmentID(department);
            Assert.Equal(2, procedures.Length);
            // Only the active contact is listed under the first procedure.
            Assert.Equal(new[] { keeper }, procedures[0].EmergencyContacts.Select(c => c.ID).ToArray());
            // The existence check matches an active contact by exact name within the given
            // department, so a different department, an empty name or department 0 all give false.
            Assert.True(service.CheckIfEmergencyContactAlreadyExist(department, "Keeper " + tag));
            Assert.False(service.CheckIfEmergencyContactAlreadyExist(department, "Former " + tag));
            Assert.False(service.CheckIfEmergencyContactAlreadyExist(ContactsTests.CustomerWithDepartment(fixture, tag + "b")[1], "Keeper " + tag));
            Assert.False(service.CheckIfEmergencyContactAlreadyExist(department, ""));
            Assert.False(service.CheckIfEmergencyContactAlreadyExist(0, "Former " + tag));
            // An unknown department gives null, not an empty array.
            Assert.Null(service.GetEmergencyProcedureByDepartmentID(0));

            procedures[0].ProcedureDesc = "Call 102 and evacuate";
            procedures[1].IsActive = false;
            // One batch save both edits the first procedure and deactivates the second, so Single
            // proves inactive procedures drop out of the lookup.
            service.SaveDepartmentEmergencyMessages(procedures);
            EmergencyMessage left = service.GetEmergencyProcedureByDepartmentID(department).Single();
            Assert.Equal("Call 102 and evacuate", left.ProcedureDesc);
        }

        [Fact]
        public void OpenEmergencyCallsOfActiveDepartmentsInStartOrder()
        {
            int department = ContactsTests.CustomerWithDepartment(fixture, tag)[1];
            // Adds an inactive department for the same customer; last_insert_rowid returns the new
            // row's ID from SQLite.
            int closedDepartment = Convert.ToInt32(fixture.Sql("INSERT INTO Departments (CustomerID, Name, IsActive, Priority) SELECT CustomerID, 'Closed', 0, 0 FROM Departments WHERE ID = @p0; SELECT last_insert_rowid()", department));
            int procedure = service.SaveEmergncyProcedure(new EmergencyMessage { DepartmentID = department, Subject = "Gas", IsActive = true });
            // One random offset of up to a day is shared by all calls here, so their minute
            // offsets keep the same relative order.
            int seconds = new Random().Next(86400);
            // Inserts a call with the tag as remark, one step pointing at the procedure whose
            // State is the done flag, and one plain step with State 0; it returns the call ID.
            Func<int, int, bool, int> call = (dep, minutes, done) =>
            {
                string start = new DateTime(2031, 1, 1).AddSeconds(seconds).AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm:ss");
                int id = Convert.ToInt32(fixture.Sql("INSERT INTO Calls (DepartmentID, StartDate, EndTime, Remark) VALUES (@p0, @p1, @p1, @p2); SELECT last_insert_rowid()", dep, start, tag));
                fixture.Sql("INSERT INTO CallSteps (CallID, EmergencyID, State) VALUES (@p0, @p1, @p2)", id, procedure, done);
                fixture.Sql("INSERT INTO CallSteps (CallID, State) VALUES (@p0, 0)", id);
                return id;
            };
            int later = call(department, 5, false);
            int earlier = call(department, 1, false);
            int twin = call(department, 5, false);
            // This call's emergency step is done, and the next belongs to the inactive department,
            // so neither should be listed.
            call(department, 3, true);
            call(closedDepartment, 2, false);

            Call[] calls = service.GetEmergencyCallsInTreatment().Where(c => c.Remark == tag).ToArray();

            // Calls are ordered by start time; later and twin share a start, and later, inserted
            // first, comes first.
            Assert.Equal(new[] { earlier, later, twin }, calls.Select(c => c.ID).ToArray());
            // The returned call carries its steps, and exactly one of them has an emergency ID.
            Assert.Equal(procedure, calls[0].CallSteps.Single(s => s.EmergencyID != null).EmergencyID);
        }
    }
}
