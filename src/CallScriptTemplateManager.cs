/*
 * Saves and reads call script templates, opening a new CallBizEntities context for each call and
 * disposing it before returning, so returned objects outlive their context.
 */
using CallBizDTO;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Objects.DataClasses;

namespace DorvoFen
{
    public class CallScriptTemplateManager
    {
        /// <summary>
        /// 保存剧本的数据到数据库中。
        /// </summary>
        /// <param name="cst">剧本对象数据</param>
        /// <returns>保存的剧本ID</returns>
        public int SaveCallScriptTemplate(CallScriptTemplate cst)
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                // ApplyChanges brings cst into this fresh context so that SaveChanges has
                // something to write.
                cbe.CallScriptTemplates.ApplyChanges(cst);
                cbe.SaveChanges();
            }

            // ID is read after SaveChanges so that a key assigned by the save is returned.
            return cst.ID;
        }

        /// <summary>
        /// 通过ID查询剧本数据明细。
        /// </summary>
        /// <param name="CsTemplateID">剧本ID</param>
        /// <returns>剧本对象数据</returns>
        public CallScriptTemplate GetCallScriptTemplate(int CsTemplateID)
        {
            CallScriptTemplate item = null;

            using (CallBizEntities cbe = new CallBizEntities())
            {
                // Questions and answers are loaded here because the context is disposed before the
                // caller uses them; SingleOrDefault gives null when no ID matches.
                item = cbe.CallScriptTemplates
                    .Include("CallScriptTemplateQuestions.CallScriptTemplateAnswers")
                    .SingleOrDefault(p => p.ID == CsTemplateID);
            }

            return item;
        }

        /// <summary>
        /// 获取所有剧本数据。
        /// </summary>
        /// <returns>剧本对象数据集</returns>
        public List<CallScriptTemplate> GetAllGetCallScriptTemplate()
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                // ToList runs the query before disposal; questions are not included.
                return cbe.CallScriptTemplates.ToList();
            }
        }
    }
}
