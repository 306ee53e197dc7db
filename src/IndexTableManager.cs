/*
 * Loads whole reference tables as arrays: cities, both category tables, banks, bank branches and
 * companies. It also saves a city and reads one configuration flag. Each call opens its own
 * CallBizEntities context and disposes it before returning, so calls share no state.
 */
using CallBizDTO;
using CallBizDTO.BLL.IO;
using System.Linq;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Configuration;

namespace DorvoFen
{
    public class IndexTableManager
    {
        public City[] GetCitys()
        {
            using (var context = new CallBizEntities())
            {
                // ToArray runs the query while the context is still open, so the caller gets
                // loaded rows rather than a query tied to a disposed context.
                return context.Citys.ToArray();
            }
        }

        public int SaveCity(City c)
        {
            using (var context = new CallBizEntities())
            {
                // ApplyChanges acts on the change-tracker state the city carries, so one call can
                // insert, update or delete depending on how the caller marked it.
                context.Citys.ApplyChanges(c);
                context.SaveChanges();
            }
            // This is read after SaveChanges, so for an added city whose key the database
            // generates it returns the newly assigned ID.
            return c.ID;
        }

        public BizCategory[] GetBizCategory()
        {
            using (var context = new CallBizEntities())
            {
                return context.BizCategories.ToArray();
            }
        }

        public BusinessCategory[] GetBusinessCategory()
        {
            using (var context = new CallBizEntities())
            {
                return context.BusinessCategories.ToArray();
            }
        }

        public CallBizDTO.idxBank[] GetBanks()
        {
            using (var context = new CallBizEntities())
            {
                return context.idxBanks.ToArray();
            }
        }

        public CallBizDTO.idxBankBranch[] GetBankBranchs()
        {
            using (var context = new CallBizEntities())
            {
                return context.idxBankBranches.ToArray();
            }
        }

        public CallBizDTO.Company[] GetCompanies()
        {
            using (var context = new CallBizEntities())
            {
                return context.Companies.ToArray();
            }
        }

        public bool GetIsWriteLogWPF()
        {
            // The raw appSettings value is converted by Input.Bool and is re-read on every call.
            return Input.Bool(ConfigurationManager.AppSettings["IsWriteLogWPF"].ToString());
        }
    }
}
