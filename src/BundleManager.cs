/*
 * Reads and saves product bundles, each call in its own short-lived CallBizEntities context. Reads
 * eager-load each bundle's BundleProducts with their Product and materialize inside the using
 * block, so the returned graphs stay usable after disposal.
 */
using System.Linq;
using CallBizDTO;
using System.Data.Entity;

namespace DorvoFen
{
	public class BundleManager
	{
        public Bundle[] GetAllBundles()
        {
			using (CallBizEntities callBizDB = new CallBizEntities())
			{
				return callBizDB.Bundles.Include("BundleProducts.Product").Where(p => p.IsActive == true).ToArray();
			}
        }
		public Bundle GetBundleByID(int BundleID)
		{
			using (CallBizEntities callBizDB = new CallBizEntities())
			{
				return callBizDB.Bundles.Include("BundleProducts.Product").SingleOrDefault(i => i.ID == BundleID);
			}
		}
		/// <summary>
		/// All bundles commit together in one SaveChanges call.
		/// </summary>
		public void SaveBundle(Bundle[] BundleArr)
		{
			using (CallBizEntities callBizDB = new CallBizEntities())
			{
				foreach (Bundle bundle in BundleArr)
				{
					callBizDB.Bundles.ApplyChanges(bundle);
				}
				callBizDB.SaveChanges();
			}
		}
	}
}
