/*
 * Saves leads and reads them back as arrays: all leads, leads with a CustomerID, or leads added
 * within a date range. Each call uses a context that is created and disposed within that call.
 */
using CallBizDTO;
using System;
using System.Linq;

namespace DorvoFen
{
    public class LeadesManager
    {
        public int SaveLead(lead NewLead)
        {
            using (var context = new CallBizEntities())
            {
                context.leads.ApplyChanges(NewLead);
                context.SaveChanges();
            }
            // This is read after SaveChanges, so a new lead returns the key the save assigned.
            return NewLead.ID;
        }
        public CallBizDTO.lead[] GetAllLeads()
        {
            using (var context = new CallBizEntities())
            {
                return context.leads.ToArray();
            }
        }

        public CallBizDTO.lead[] GetLeadsThatCompletedProcess()
        {
            using (var context = new CallBizEntities())
            {
                // Only leads whose CustomerID is set are returned, and leads with a null
                // CustomerID are left out.
                return context.leads.Where(l => l.CustomerID != null).ToArray();
            }
        }

        public CallBizDTO.lead[] GetLeadsBetweenDates(DateTime fromDate,DateTime toDate)
        {
            using (var context = new CallBizEntities())
            {
                // Both bounds are inclusive, and a toDate at midnight excludes later times on that
                // day.
                return context.leads.Where(l => l.AddDate >= fromDate && l.AddDate <= toDate).ToArray();
            }
        }
    }
}
