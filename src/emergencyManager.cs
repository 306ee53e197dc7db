/*
 * Reads and saves emergency procedures and their contacts for departments, plus the calls that
 * still have an open emergency step. Each method opens and disposes its own entity context. Saves
 * hand the passed entities to ApplyChanges, which inserts or updates them by the change state they
 * carry. Reads keep only active procedures and contacts, and calls belonging to active departments
 * of active customers.
 */
using System;
using CallBizDTO;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;


namespace DorvoFen
{
    public class EmergencyManager
    {

        public EmergencyMessage[] GetEmergencyProcedureByDepartmentID(int department)
        {
            EmergencyMessage[] result = null;
            // Department 0 gives null rather than an empty array.
            if (department != 0)
            {
                using (CallBizEntities context = new CallBizEntities())
                {
                    // Include loads each procedure's contacts in the same query, so the loop below
                    // filters data that is already loaded.
                    result = (from p in context.EmergencyMessages.Include("EmergencyContacts") where p.DepartmentID == department && p.IsActive == true orderby p.Subject select p).ToArray();

                    foreach (EmergencyMessage em in result)
                    {
                        TrackableCollection<EmergencyContact> active_ec = new TrackableCollection<EmergencyContact>();
                        foreach (EmergencyContact ec in em.EmergencyContacts)
                        {
                            if (ec.IsActive)
                                active_ec.Add(ec);
                        }
                        // The collection is replaced only when at least one contact is active; a
                        // procedure whose contacts are all inactive keeps its full list.
                        if (active_ec.Count > 0)
                            em.EmergencyContacts = active_ec;
                    }
                }
            }
            return result;
        }

        public int SaveEmergncyProcedure(EmergencyMessage em)
        {
            // A procedure needs a department and a non-blank subject; otherwise 0 is returned and
            // nothing is saved.
            if (em != null && em.DepartmentID != 0 && !string.IsNullOrWhiteSpace(em.Subject))
            {
                using (CallBizEntities context = new CallBizEntities())
                {
                    // After SaveChanges a newly inserted procedure has its generated key set, so
                    // the returned ID is the stored row's ID.
                    context.EmergencyMessages.ApplyChanges(em);
                    context.SaveChanges();
                    return em.ID;
                }
            }
            else
                return 0;



        }

        public int SaveEmergncyContact(EmergencyContact emc)
        {
            // A contact without its parent procedure object is not saved, and 0 is returned.
            if (emc != null && emc.EmergencyMessage != null)
            {
                using (CallBizEntities context = new CallBizEntities())
                {
                    context.EmergencyContacts.ApplyChanges(emc);
                    context.SaveChanges();
                    return emc.ID;
                }
            }
            return 0;
        }

        public Call[] GetEmergencyCallsInTreatment()
        {
            IQueryable<Call> calls;

            using (CallBizEntities context = new CallBizEntities())
            {
                // A call qualifies if any of its steps has an emergency ID and State false, and
                // the call's department and that department's customer are both active.
                calls = from p in context.Calls.Include("CallSteps")
                        where (from i in
                                   p.CallSteps
                               where i.Call.Department.Customer.IsActive == true && i.Call.Department.IsActive == true && i.EmergencyID != null && i.State == false
                               select i).Count() > 0
                        select p;

                List<KeyValuePair<DateTime, Call>> callsByStart = new List<KeyValuePair<DateTime, Call>>();
                foreach (var call in calls)
                {
                    // Keys are start times; calls starting at the same moment are all kept.
                    callsByStart.Add(new KeyValuePair<DateTime, Call>(call.StartDate, call));
                }

                // OrderBy is stable, so calls with equal start times keep the order the query
                // returned them in.
                var ordered = callsByStart.OrderBy(p => p.Key);
                return ordered.Select(p => p.Value).ToArray();
            }
        }

        public bool CheckIfEmergencyContactAlreadyExist(int departmentID, string EmergencyContactName)
        {
            if (departmentID == 0 || EmergencyContactName == string.Empty)
                return false;

            using (CallBizEntities context = new CallBizEntities())
            {
                // Only active contacts with this name in this department's procedures are matched.
                if (context.EmergencyContacts.Count(p => p.FullName == EmergencyContactName && p.IsActive == true && p.EmergencyMessage.DepartmentID == departmentID) > 0)
                    return true;
            }
            return false;
        }

        public void SaveDepartmentEmergencyMessages(EmergencyMessage[] EmArr)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                // All procedures are applied to one context and committed by a single SaveChanges,
                // so they are stored together or, if saving fails, none are.
                foreach (EmergencyMessage em in EmArr)
                {
                    context.EmergencyMessages.ApplyChanges(em);
                }
                context.SaveChanges();
            }
        }
    }
}
