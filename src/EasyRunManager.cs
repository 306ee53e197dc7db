/*
 * Fills in missing call-center audio links on stored calls by asking the data layer for each
 * call's audio file URL. The public method loads calls that have a call-center ID but no link,
 * looks up a URL for each, and saves as it goes. A private helper can also load calls through a
 * stored procedure, using a connection string read from configuration.
 */
using System;
using CallBizDTO;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using EasyRunDal;
using HelperCommon;

namespace DorvoFen
{
    public class EasyRunManager
    {

        public void AudioUrlProsses_BK_Ykv()
        {
            try
            {
                using (CallBizEntities context = new CallBizEntities())
                {
                    // Selection depends on the link being null, so a call whose lookup gives no
                    // URL is selected again on a later run.
                    List<Call> callsToUpdate = context.Calls.Where(p => p.CallCenterID != null && p.CallCenterAudioLink == null).ToList();

                    foreach (var call in callsToUpdate)
                    {
                        string audioUrl = ERDal.GetAudioFileUrl(call.CallCenterID.Value);

                        if (audioUrl != "")
                        {
                            call.CallCenterAudioLink = audioUrl;
                            context.Calls.ApplyCurrentValues(call);
                        }

                        // Saving inside the loop commits each call separately, so a failure
                        // partway leaves earlier updates stored.
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception)
            {
                // The caller reports the failure; calls not reached are tried again next run.
                throw;
            }
        }

        public void AudioUrlProsses()
        {
        }

        private DataTable GetCallsByEmptyAudio()
        {
            DataTable dtCalls = null;

            try
            {
                SqlProviders sqlProviders = new SqlProviders();
                sqlProviders.RawConnectionString = GetConnectionString();
                System.Collections.Specialized.ListDictionary parms = null;
                // With null parameters the procedure gets no arguments; if loading throws, the
                // method returns null.
                dtCalls = sqlProviders.LoadFromSqlDataTable("SP_GetCallsByEmptyAudio", parms);

            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

            return dtCalls;
        }

        private string GetConnectionString()
        {
            try
            {
                return ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            }
            catch (Exception)
            {

            }
            return "";
        }
    }
}
