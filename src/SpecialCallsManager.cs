using System;
using System.Collections.Generic;
using System.Linq;
using CallBizDTO;
using System.Web;
using EasyRunDal;
using System.Web.Services.Description;

namespace DorvoFen
{
    /// <summary>
    /// Creates and completes special-call records through the Entity Framework context, taking call
    /// times from the call-centre data layer.
    /// </summary>
    public class SpecialCallsManager
    {
        #region Special Calls

        /// <summary>
        /// Saves the special call.
        /// </summary>
        /// <param name="scall">The scall.</param>
        public void SaveSpecialCall(SpecialCall scall)
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                // Only new records (ID 0) get their times filled in here. Existing records are
                // saved exactly as passed.
                if (scall.ID == 0)
                {
                    // call past
                    if (scall.CallType == 1)
                    {
                        // Past calls get a fixed start date of 1 Jan 1999. Their real times are
                        // set later by SpecialCallProccess.
                        scall.StartTime = new DateTime(1999, 1, 1);
                    }

                    // call live
                    else if (scall.CallType == 2)
                    {
                        // GetOutCallsDetails returns 1 Jan 1900 when the call is not found. The
                        // boolean chooses the start time (true) or the end time (false).
                        DateTime startTime = EasyRunDal.ERDal.GetOutCallsDetails(scall.CallCenterID, true);
                        // if call don'nt exist
                        if (startTime.Year == 1900 && startTime.Month == 1 && startTime.Day == 1)
                        {
                            // Returning before ApplyChanges means an unknown live call is never
                            // stored.
                            return;
                        }
                        DateTime endTime = EasyRunDal.ERDal.GetOutCallsDetails(scall.CallCenterID, false);
                        scall.StartTime = startTime;
                        scall.EndTime = endTime;
                        // For example, a start of 10:00:00 and an end of 10:03:30 give a duration
                        // of 00:03:30.
                        scall.Duration = GetCallDuration(startTime, endTime);
                        scall.IsDone = true;
                    }
                }
                cbe.SpecialCalls.ApplyChanges(scall);
                cbe.SaveChanges();
            }
        }

        /// <summary>
        /// Specials the call proccess.
        /// </summary>
        public void SpecialCallProccess()
        {
            // Any exception ends the run and goes to the caller. If SaveChanges is not reached,
            // none of the changes from this run are stored.
            try
            {
                DateTime startTime = new DateTime();
                using (CallBizEntities cbe = new CallBizEntities())
                {
                    // Selects unfinished past calls (CallType 1).
                    var callsDetails = cbe.SpecialCalls.Where(p => p.CallType == 1 && p.IsDone == false).ToList();
                    for (int i = 0; i < callsDetails.Count; i++)
                    {
                        // startTime is filled through the ref argument. The same variable is
                        // reused for every call in the loop.
                        DateTime endTime = EasyRunDal.ERDal.GetConferenceDetails(callsDetails[i].CallCenterID, ref startTime);
                        // if call don'nt exist
                        if ((endTime.Year == 1900 && endTime.Month == 1 && endTime.Day == 1) || (startTime.Year == 1900 && startTime.Month == 1 && startTime.Day == 1))
                        {
                            // If either time is missing, the record is deleted on SaveChanges
                            // instead of being completed.
                            callsDetails[i].MarkAsDeleted();
                        }
                        else
                        {
                            callsDetails[i].EndTime = endTime;
                            callsDetails[i].StartTime = startTime;
                            callsDetails[i].Duration = GetCallDuration(startTime, endTime);
                            callsDetails[i].IsDone = true;
                        }
                        cbe.SpecialCalls.ApplyChanges(callsDetails[i]);
                    }
                    // A single SaveChanges commits every update and deletion from the loop
                    // together.
                    cbe.SaveChanges();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the duration of the call.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns></returns>
        private static TimeSpan GetCallDuration(DateTime startDate, DateTime endDate)
        {
            // The result is negative when endDate is earlier than startDate. It is not clamped.
            return endDate.Subtract(startDate);
        }

        /// <summary>
        /// Gets the special call.
        /// </summary>
        /// <returns></returns>
        public List<SpecialCallsStatu> GetSpecialCall()
        {
            using (CallBizEntities cbe = new CallBizEntities())
            {
                // The list is materialised before the context is disposed, so callers get plain
                // objects.
                return cbe.SpecialCallsStatus.Where(p => p.IsActive == true).ToList();
            }
        }

        #endregion

    }
}
