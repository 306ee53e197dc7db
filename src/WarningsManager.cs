/*
 * Manages customer warnings through validated batch saves, lookups of active warnings by customer
 * with an optional relation-type filter, and soft deletion that sets IsActive to false instead of
 * removing rows. Deleting warnings with relation type 4 also deactivates the warnings tied to the
 * questions and answers of the call scripts whose FormID is the given ID, using a second context
 * after the first one has saved. SetWarnings only passes a customer ID to the sp_set_warnings
 * procedure.
 */
using CallBizDTO;
using HelperCommon;
using System.Collections.Generic;
using System.Linq;

namespace DorvoFen
{
   public  class WarningsManager
    {
       public void SaveMultiWarnings(Warning[] w)
       {
           // A null array is ignored and invalid items are skipped silently, while all valid ones
           // are committed in one SaveChanges, so a failed save affects the whole batch; a null
           // element throws inside ValidateWarning.
           if (w != null)
           {
               using (CallBizEntities context = new CallBizEntities())
               {
                   foreach (Warning item in w)
                   {
                       if (ValidateWarning(item))
                       {
                           context.Warnings.ApplyChanges(item);
                       }
                       
                   }
                   context.SaveChanges();
               }
           }
       }

       private bool ValidateWarning(Warning w)
       {
           // A null or empty message fails this check.
           if (w.CustomerID != 0 && !string.IsNullOrEmpty(w.Message) && w.RelationId != 0 && w.RelationType != 0)
               return true;

           return false;
       }

       public Warning[] GetWarningsByRelationType(string RelationType, int CustomerId)
       {
           using (CallBizEntities context = new CallBizEntities())
           {
               // Only warnings with a non-null message whose related RelationsType has a Value
               // equal to the given string are returned; the int overload below skips both of
               // these filters.
               return context.Warnings.Where(c => c.IsActive == true && c.Message != null && c.RelationsType.Value == RelationType && c.CustomerID == CustomerId).ToArray();
           }
       }
       public Warning[] GetWarningsByRelationType(int CustomerId)
       {
           using (CallBizEntities context = new CallBizEntities())
           {
               return context.Warnings.Where(p => p.CustomerID == CustomerId && p.IsActive==true).ToArray();
           }
       }

       public void DeleteWarningByTypeAndID(int type, int id)
       {
           using (CallBizEntities context = new CallBizEntities())
           {
               // Already inactive warnings match too, and each is saved with IsActive false in a
               // single SaveChanges that commits before any call-script cascade runs, so a failure
               // in the cascade leaves these warnings deactivated.
               Warning[] w = context.Warnings.Where(p => p.RelationType == type && p.RelationId == id).ToArray();
               for (int i = 0; i < w.Length; i++)
               {
                   w[i].IsActive = false;
                   w[i].MarkAsModified();
                   context.Warnings.ApplyChanges(w[i]);
               }
               context.SaveChanges();
               context.AcceptAllChanges();
           }

           //Deactivate the warnings of the call script's questions and answers
           if (type == 4) //callscript
           {
               DeleteCallscriptAlerts(id);
           }

       }

       private static void DeleteCallscriptAlerts(int id)
       {
           using (CallBizEntities context = new CallBizEntities())
           {
              List<CallScript> callscript = context.CallScripts.Include("Questions.QuestionAnswers").Where(p => p.FormID == id).ToList();

               for (int i = 0; i < callscript.Count; i++)
               {
                   for (int j = 0; j < callscript[i].Questions.Count; j++)
                   {
                       int qid = callscript[i].Questions[j].ID;
                       // Each matching warning is saved on its own, so if a later save throws, the
                       // earlier deactivations stay committed; one script with 2 questions of 3
                       // answers each costs 2 question queries and 6 answer queries.
                       Warning[] questionWarnings = context.Warnings.Where(p => p.RelationType == 5 && p.RelationId == qid).ToArray();
                       for (int y = 0; y < questionWarnings.Length; y++)
                       {
                           questionWarnings[y].IsActive = false;
                           questionWarnings[y].MarkAsModified();
                           context.Warnings.ApplyChanges(questionWarnings[y]);
                           context.SaveChanges();
                           context.AcceptAllChanges();
                       }

                       for (int z = 0; z < callscript[i].Questions[j].QuestionAnswers.Count; z++)
                       {
                           int qaid = callscript[i].Questions[j].QuestionAnswers[z].ID;
                           Warning[] answerWarnings = context.Warnings.Where(p => p.RelationType == 6 && p.RelationId == qaid).ToArray();
                           for (int k = 0; k < answerWarnings.Length; k++)
                           {
                               answerWarnings[k].IsActive = false;
                               answerWarnings[k].MarkAsModified();
                               context.Warnings.ApplyChanges(answerWarnings[k]);
                               context.SaveChanges();
                               context.AcceptAllChanges();
                           }
           
                       }
                   }
               }
        
           
           }

       }

       public void SetWarnings(int CustomerId)
       {
           SqlProviders SP = new SqlProviders();
           SP.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
           System.Collections.Specialized.ListDictionary spInput = new System.Collections.Specialized.ListDictionary();
           spInput = new System.Collections.Specialized.ListDictionary();
           //add the param varibles
           spInput.Add("@CustomerID", CustomerId);

           // The customer ID is passed as the @CustomerID parameter, and nothing is returned to
           // the caller.
           SP.LoadFromSql("sp_set_warnings", spInput);
           
       }
    }
    
}
