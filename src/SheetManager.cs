/*
 * Adds, updates, soft-deletes and loads Sheet entities, opening a new CallBizEntities context for
 * each call. Each write first checks the entity's change-tracker state and ID against the
 * operation: Added with ID 0, or Modified or Deleted with a nonzero ID. Add and update also need
 * ValidateSheet to pass; otherwise the call does nothing.
 */
using System.Linq;
using CallBizDTO;
using System.Data.Entity;

namespace DorvoFen
{
    public class SheetManager
    {
        public void AddSheet(Sheet f)
        {

            if (ValidateSheet(f) &&
                   f.ChangeTracker.State == ObjectState.Added &&
                   f.ID == 0)
            {
                using (CallBizEntities contect = new CallBizEntities())
                {
                    contect.Sheets.ApplyChanges(f);
                    contect.SaveChanges();
                }
            }

        }

        public void UpdateSheet(Sheet f)
         {
            if (ValidateSheet(f) &&
                  f.ChangeTracker.State == ObjectState.Modified &&
                  f.ID != 0)
            {
                using (CallBizEntities contect = new CallBizEntities())
                {
                    contect.Sheets.ApplyChanges(f);
                    contect.SaveChanges();
                }
            }
        }

        public void DeleteSheet(Sheet f)
        {
            if (f != null &&
                  f.ChangeTracker.State == ObjectState.Deleted &&
                  f.ID != 0)
            {
                using (CallBizEntities contect = new CallBizEntities())
                {
                    // Deletion is soft: the entity is switched to Modified with IsActive set to
                    // false, so ApplyChanges saves an update and the row stays in the table.
                    f.ChangeTracker.State = ObjectState.Modified;
                    f.IsActive = false;
                    contect.Sheets.ApplyChanges(f);
                    contect.SaveChanges();
                }
            }
        }


        /// <summary>
        /// A sheet is valid only when it is not null and has a nonzero CategoryID; DeleteSheet does
        /// not use this check.
        /// </summary>
        public static bool ValidateSheet(Sheet f)
        {
            if (f == null)
                return false;
            return f.CategoryID != 0;
        }

        public Sheet GetSheetBySheetId(int SheetId)
        {

            using (var myDB = new CallBizEntities())
            {
                // Returns null when no sheet has that ID.
                return myDB.Sheets.FirstOrDefault(s => s.ID == SheetId);
            }
        }

        public Sheet GetFormWithCallScriptByFormID(int ID)
        {
            using (var myDB = new CallBizEntities())
            {
                // Include loads the related CallScripts in the same query, so they come back with
                // the sheet even though the context is disposed on return.
                return myDB.Sheets.Include("CallScripts").FirstOrDefault(s => s.ID == ID);
            }
        }
    }
}
