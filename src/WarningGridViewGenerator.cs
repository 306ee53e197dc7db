/*
 * Loads a customer by ID with its warnings and each warning's relation type eagerly included, or
 * null when no customer has that ID.
 */
using CallBizDTO;
using HelperCommon;
using System.Linq;

namespace DorvoFen
{
    public class WarningGridViewGenerator
    {
        public Customer GetCustomerWarnings(int customerId)
        {
            using (var context = new CallBizEntities())
            {
                return context.Customers.Include("Warnings.RelationsType").SingleOrDefault(p => p.ID == customerId);
            }
        }
    }
}
