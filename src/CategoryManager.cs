/*
 * Reads and writes Category rows through self-tracking entities, opening a fresh CallBizEntities
 * context for each call and disposing it before returning. Writes depend on the ChangeTracker
 * state the caller has set, and removal is a soft delete through IsActive.
 */
namespace DorvoFen
{
    using CallBizDTO;
    using HelperCommon;
    using System.Linq;

    public class CategoryManager
    {
        public Category GetCategoryByID(int id)
        {
            // An ID of 0 means no saved category, so no query is run and null comes back.
            if (id == 0)
            {
                return null;
            }
            using (CallBizEntities entities = new CallBizEntities())
            {
                return entities.Categories.Where(i => i.ID == id).FirstOrDefault<Category>();
            }
        }

        public int AddCategory(Category cat)
        {
            // Only a new, named, unsaved category is written; anything else returns 0, the same
            // count as a save that wrote nothing.
            if (cat != null && cat.ChangeTracker.State == ObjectState.Added && (!string.IsNullOrEmpty(cat.Name) && (cat.ID == 0)))
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    entities.Categories.ApplyChanges(cat);
                    return entities.SaveChanges();
                }
            }
            return 0;
        }

        public void DeleteCategory(Category cat)
        {
            if ((cat != null) && (cat.ID != 0))
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    // The row is kept and only marked inactive; the state is forced to Modified so
                    // ApplyChanges issues an update whatever state the caller set.
                    cat.ChangeTracker.State = ObjectState.Modified;
                    cat.IsActive = false;
                    entities.Categories.ApplyChanges(cat);
                    entities.SaveChanges();
                }
            }
        }

        public void UpdateCategory(Category cat)
        {
            if (((cat != null) && (cat.ChangeTracker.State == ObjectState.Modified)) && (!string.IsNullOrEmpty(cat.Name) && (cat.ID != 0)))
            {
                using (CallBizEntities entities = new CallBizEntities())
                {
                    entities.Categories.ApplyChanges(cat);
                    entities.SaveChanges();
                }
            }
        }
    }
}
