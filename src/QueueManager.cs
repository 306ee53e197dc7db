/*
 * Moves outgoing messages between the database and local private MSMQ queues. Saving a
 * MessagesQueue through the entity context is followed by InsertMessageToQueue. That method builds
 * a QueueMessage for each contact entry still in the New state, sends it to the fax, email or SMS
 * queue picked by the message type, and stores the entry's resulting status. The other methods
 * read one contact entry with its related data, or update its status either through the entity
 * context or through a stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallBizDTO;
using System.Configuration;
using HelperCommon;
using System.Messaging;
using System.Collections.Specialized;

namespace DorvoFen
{
    public class QueueManager
    {
        // Get Contact Message Queue By ID
        public ContactMessagesQueue GetContacQueueMessageByID(int ContactMsgID)
        {
            // Any exception is swallowed, so callers get null both when no row matches and when
            // the query fails, including when SingleOrDefault finds more than one row with the ID.
            try
            {
                using (CallBizEntities entity = new CallBizEntities())
                {
                    // The Include paths load the parent message with its customer and both contact
                    // navigations before the context is disposed, so those can still be read after
                    // return.
                    return entity.ContactMessagesQueues.Include("MessagesQueue.Customer")
                       .Include("Contact")
                       .Include("EmergencyContact").SingleOrDefault(p => p.ID == ContactMsgID);
                }
            }
            catch (Exception ex)
            {
            }

            return null;

        }

        // Update Contact Message Queue Status
        public void UpdateContacMessageStatus(ContactMessagesQueue ContactMsgQueue)
        {

            try
            {
                using (CallBizEntities entity = new CallBizEntities())
                {
                    // ApplyChanges attaches the caller's entity to a fresh context so SaveChanges
                    // can persist its changes; failures are rethrown with their original stack.
                    entity.ContactMessagesQueues.ApplyChanges(ContactMsgQueue);
                    entity.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Updates the status without the entity model by passing ID, StatusID and StatusDesc to
        /// sp_set_ContactMessagesQueue on the given connection string.
        /// </summary>
        public void UpdateContacMessageStatusSP(int ID, int StatusID, string StatusDesc, string StrConn)
        {
            HelperCommon.SqlProviders spCore = new HelperCommon.SqlProviders();
            spCore.RawConnectionString = StrConn;

            ListDictionary Parameters = new ListDictionary();
            Parameters.Add("@ID", ID);
            Parameters.Add("@StatusID", StatusID);
            Parameters.Add("@StatusDesc", StatusDesc);

            spCore.LoadFromSql("sp_set_ContactMessagesQueue", Parameters);
        }

        // Save One MessageQueue
        public void SaveSingelMessage(MessagesQueue msg, bool IsOnline)
        {
            using (CallBizEntities entity = new CallBizEntities())
            {
                // The row is saved before queuing so that any store-generated keys, such as
                // msg.ID, are set before they are copied into the queued message.
                entity.MessagesQueues.ApplyChanges(msg);
                entity.SaveChanges();
                entity.AcceptAllChanges();
                InsertMessageToQueue(msg, IsOnline);
            }
        }
        // Save Multi MessageQueue
        public void SaveMultiMessage(List<MessagesQueue> msgs, bool IsOnline)
        {
            using (CallBizEntities entity = new CallBizEntities())
            {
                // Each message is saved and queued in turn, so a failure partway leaves the
                // earlier messages already saved and queued.
                foreach (var msg in msgs)
                {
                    entity.MessagesQueues.ApplyChanges(msg);
                    entity.SaveChanges();
                    entity.AcceptAllChanges();
                    InsertMessageToQueue(msg, IsOnline);
                }
            }
        }
        // Insert MessageQueue To Queus
        public static void InsertMessageToQueue(MessagesQueue msg, bool IsOnline)
        {
            MessageQueue MsgQueues = null;

            // Dont Add If ther is no Contacts
            if (msg.ContactMessagesQueues.Count == 0)
                return;
            // Assign QueueMessages From MessageQueues
            foreach (ContactMessagesQueue contactMessage in msg.ContactMessagesQueues)
            {
                // Only New entries are sent, so entries already queued or marked as failed are not
                // sent again.
                if (contactMessage.StatusID == (int)Enu_MsgState.New)
                {
                    QueueMessage q = new QueueMessage();

                    q.isOnLine = IsOnline;

                    q.MessageID = msg.ID;

                    // The added time travels as a string, formatted with the current culture.
                    q.Added = msg.Added.ToString();

                    q.CustomerID = msg.CustomerID;

                    if (msg.DistributionID != null)
                        q.DistributionID = msg.DistributionID.Value;
                    else
                        q.DistributionID = null;

                    if (msg.CallID != null)
                        q.CallID = msg.CallID;
                    else
                        q.CallID = null;

                    if (msg.CallStepID != null)
                        q.CallStepID = msg.CallStepID;
                    else
                        q.CallStepID = null;

                    q.MessageType = msg.MsgType;

                    q.MessageValue = msg.MsgValue;

                    q.ContactQueueID = contactMessage.ID;

                    q.ContactType = contactMessage.ContactType;

                    q.SendTo = contactMessage.SendTo;

                    q.StatusID = (int)Enu_MsgState.InQeque;

                    q.StatusDesc = "In Queue";

                    // The setting is appended to the queue name. For example, MsgType 2 with the
                    // value "Test" gives .\private$\EmailQueueTest.
                    string MessageQueueSystemType = ConfigurationManager.AppSettings["MessageQueueSystemType"].ToString();

                    switch (msg.MsgType)
                    {
                        case 1:
                            MsgQueues = new MessageQueue(@".\private$\FaxQueue" + MessageQueueSystemType);
                            break;
                        case 2:
                            MsgQueues = new MessageQueue(@".\private$\EmailQueue" + MessageQueueSystemType);
                            break;
                        case 3:
                            MsgQueues = new MessageQueue(@".\private$\SmsQueue" + MessageQueueSystemType);
                            break;
                    }
                    // An unrecognised MsgType picks no queue, so nothing is sent and the entry's
                    // status is left unchanged.
                    if (MsgQueues != null)
                    {
                        using (CallBizEntities entity = new CallBizEntities())
                        {
                            int contactMessageID = contactMessage.ID;
                            // The entry is reloaded in this new context so its status change is
                            // saved independently of the caller's object graph.
                            ContactMessagesQueue mc = entity.ContactMessagesQueues.SingleOrDefault(p => p.ID == contactMessageID);
                            try
                            {
                                // Add Message TO Private Queues
                                System.Messaging.Message message = new System.Messaging.Message(q);
                                message.Label = mc.ID.ToString();
                                // Sent without a transaction; the queue is closed after each send.
                                MsgQueues.Send(message, MessageQueueTransactionType.None);
                                MsgQueues.Close();

                                mc.StatusID = (int)Enu_MsgState.InQeque;
                                mc.StatusDesc = "In Queue";
                            }
                            catch
                            {
                                MsgQueues.Close();
                                // A send failure is recorded as FailedToAdd instead of thrown, so
                                // the remaining contacts are still processed.
                                mc.StatusID = (int)Enu_MsgState.FailedToAdd;
                                mc.StatusDesc = "Failed To Add Queue";
                            }
                            finally
                            {
                                // Runs after either branch, so the outcome and its timestamp are
                                // always saved.
                                mc.LastUpdate = DateTime.Now;
                                entity.ContactMessagesQueues.ApplyChanges(mc);
                                entity.SaveChanges();
                            }
                        }
                    }

                }
            }
        }
    }
}
