/*
 * Sends the answers recorded on a call by SMS to each of a list of distribution targets, and logs
 * one DistributionsList row per target with its outcome. The answer texts are gathered once, so
 * every recipient gets the same array. The log rows are then saved together in one context.
 */
namespace DorvoFen
{
    using CallBizDTO;
    using HelperCommon;
    using System;
    using System.Collections.Generic;

    public class CommunicationManager
    {
        public bool SendSMS_Call(CustomerDistribution[] To, Call CallMessage)
        {
            List<string> answers = new List<string>();
            foreach (CallStep step in CallMessage.CallSteps)
            {
                // Steps lacking a question or an answer add nothing, so a call without answered
                // steps sends an empty array.
                if (step.QuestionID.HasValue && step.AnswerID.HasValue)
                {
                    // Answer ID 27 takes its text from FreeAnswerDetails instead of the
                    // answer's stored value.
                    if (step.QuestionAnswer.idxAnswer.ID == 27)
                    {
                        answers.Add(step.FreeAnswerDetails);
                    }
                    else
                    {
                        answers.Add(step.QuestionAnswer.idxAnswer.txtValue);
                    }
                }
            }
            List<DistributionsList> dl = new List<DistributionsList>();
            foreach (CustomerDistribution distribution in To)
            {
                string reply = DistributionCommunication.SenedSMS("CallBiz", "2010", distribution.DistributionValue, answers.ToArray());
                DistributionsList item = new DistributionsList();
                item.DistributionType = (int)Enu_DistributionType.DistributionBySms;
                item.Call = CallMessage;
                item.SendDate = DateTime.Now;
                // Only the exact reply "OK" counts as delivered; any other reply text is kept as
                // the Remark.
                if (reply == "OK")
                {
                    item.Status = true;
                }
                else
                {
                    item.Status = false;
                    item.Remark = reply;
                }
                dl.Add(item);
            }
            this.SaveDistributionList(dl.ToArray());
            // The result is true whatever the replies were; per-target success is found in the
            // saved Status values.
            return true;
        }

        public void SaveDistributionList(DistributionsList[] dl)
        {
            using (CallBizEntities entities = new CallBizEntities())
            {
                foreach (DistributionsList row in dl)
                {
                    entities.DistributionsLists.ApplyChanges(row);
                }
                entities.SaveChanges();
            }
        }
    }
}
