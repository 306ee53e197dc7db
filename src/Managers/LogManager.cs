/*
 * Writes one API error-log or trace-log entity per call. Each call uses its own context, which is
 * saved and disposed at once, so every log entry is committed separately.
 */
using System.ServiceModel;
using System.Web;
using System.Messaging;
using HelperCommon.Interfaces;
using System.Data.Entity;
using CallBizDTO;
using System.Xml.Serialization;
using HelperCommon;


namespace DorvoFen.Managers
{
    public class LogManager
    {
        public void SaveErrorLog(CallBizDTO.ApiErrorLog errorLog)
        {
            using (var context = new CallBizEntities())
            {
                // The entity's tracked state decides the operation, and an entry marked Added
                // becomes a new row.
                context.ApiErrorLogs.ApplyChanges(errorLog);
                context.SaveChanges();
            }
        }

        public void SaveTraceLog(CallBizDTO.ApiTraceLog traceLog)
        {
            using (var context = new CallBizEntities())
            {
                context.ApiTraceLogs.ApplyChanges(traceLog);
                context.SaveChanges();
            }
        }
    }

}
