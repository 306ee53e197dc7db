/*
 * Reads and saves bundle products, each call in its own CallBizEntities context; the read returns
 * only active rows for the bundle, with the bundle and its products eager-loaded.
 */
using System.Linq;
using CallBizDTO;
using System.Data.Entity;

namespace DorvoFen
{
	public class BundleProductsManager
	{
		public BundleProduct[] GetBundleProductsByBundleID(int BundleID)
		{
			using (CallBizEntities callBizDB = new CallBizEntities())
			{
				return callBizDB.BundleProducts.Include("Bundle.BundleProducts.Product").Where(p => p.BundleID == BundleID && p.IsActive == true).ToArray();
			}
		}
		public void SaveBundleProducts(BundleProduct[] BundleProd)
		{
			using (CallBizEntities callBizDB = new CallBizEntities())
			{
				foreach (BundleProduct bp in BundleProd)
				{
					callBizDB.BundleProducts.ApplyChanges(bp);
					// Saving inside the loop commits each item on its own, so items before a
					// failing one stay saved.
					callBizDB.SaveChanges();
				}
			}
		}
	}
}
