/*
 * Reads products and saves batches of them, each call in its own short-lived context.
 */
using CallBizDTO;
using System.Linq;

namespace DorvoFen
{
    public class ProductsManager
    {

        public Product[] GetAllProducts()
        {
            using (var context = new CallBizEntities())
            {
                return context.Products.ToArray();
            }
        }

        public Product GetProductByID(int ProductID)
        {
            using (var context = new CallBizEntities())
            {
                // SingleOrDefault returns null when no product has the ID and throws when more
                // than one does.
                return context.Products.SingleOrDefault(i => i.ID == ProductID);
            }
        }

        public void SaveProduct(Product[] ProductsArr)
        {
            using (var context = new CallBizEntities())
            {
                // Every product is applied to one context and committed by a single SaveChanges
                // after the loop, so an empty array saves nothing.
                foreach (Product p in ProductsArr)
                {
                    context.Products.ApplyChanges(p);
                }
                
                context.SaveChanges();
            }
        }
    }
}
