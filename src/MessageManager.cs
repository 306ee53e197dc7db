/*
 * Reads and maintains messages and their per-user links (User_Message). Every write first passes
 * VerifyMessageIntegrity and checks that the entity's ChangeTracker state matches the operation;
 * if either check fails it returns without saving or raising an error. Deletes are soft: a Deleted
 * entity is switched to Modified with IsActive set to false, and the read methods return only
 * active rows, so deleted items drop out of reads while their rows remain.
 */
using System;
using System.Data;
using System.ServiceModel;
using HelperCommon.Interfaces;
using System.Data.Entity;
using CallBizDTO;
using System.Linq;

namespace DorvoFen
{
    class MessageManager
    {
        public Message[] GetSystemMessages()
        {
            using (var context = new CallBizEntities())
            {
                // System-wide messages are returned while they are active, and no check of
                // StartDate or EndDate is made here.
                return context.Messages.Where(p => p.IsActive == true && p.IsSystemWide == true).ToArray();
            }
        }

        public User_Message[] GetMessagesByUserID(int userId)
        {
            using (var context = new CallBizEntities())
            {
                // Include loads each link's Message before the context closes, so callers can read
                // it afterwards. A link is returned only if both the link and its message are
                // active.
                return context.User_Messages.Include("Message").Where(p => p.UserID == userId && p.IsActive == true && p.Message.IsActive == true).ToArray();
            }
        }


        public void AddUserMessages(Message Message)
        {
            using (var context = new CallBizEntities())
            {
                // An invalid message skips the whole operation, including its links, without
                // raising an error.
                if (VerifyMessageIntegrity(Message))
                {
                    foreach (var userMessage in Message.User_Message)
                    {
                        if (VerifyUser_MessageIntegrity(userMessage))
                        {
                            // Only links that pass VerifyUser_MessageIntegrity are applied one by
                            // one here.
                            context.User_Messages.ApplyChanges(userMessage);
                        }
                    }
                    // The message is applied after its links, and a single SaveChanges then
                    // commits them together.
                    context.Messages.ApplyChanges(Message);
                    context.SaveChanges();
                }

            }
        }

        public void AddSystemWideMessages(Message message)
        {
            using (var context = new CallBizEntities())
            {
                // Only a message marked Added is accepted, so this method cannot edit an existing
                // message.
                if (VerifyMessageIntegrity(message) && (message.ChangeTracker.State == CallBizDTO.ObjectState.Added))
                {
                    context.Messages.ApplyChanges(message);
                    context.SaveChanges();
                }

            }
        }

        public void UpdateSystemMessage(Message message)
        {
            using (var context = new CallBizEntities())
            {
                // Limited to system-wide messages in the Modified state; per-user messages go
                // through UpdateMessage.
                if (VerifyMessageIntegrity(message) && (message.ChangeTracker.State == CallBizDTO.ObjectState.Modified) && (message.IsSystemWide == true))
                {
                    context.Messages.ApplyChanges(message);
                    context.SaveChanges();
                }
            }
        }

        public void DeleteMessage(Message message)
        {
            using (var context = new CallBizEntities())
            {
                if (VerifyMessageIntegrity(message) && (message.ChangeTracker.State == CallBizDTO.ObjectState.Deleted))
                {
                    // Turns the delete into an update that clears IsActive, which keeps the row
                    // and its links in the database.
                    message.ChangeTracker.State = CallBizDTO.ObjectState.Modified;
                    message.IsActive = false;
                    context.Messages.ApplyChanges(message);
                    context.SaveChanges();
                }
            }
        }

        public void UpdateMessage(Message message)
        {
            using (var context = new CallBizEntities())
            {
                if (VerifyMessageIntegrity(message) && (message.ChangeTracker.State == CallBizDTO.ObjectState.Modified) && (message.IsSystemWide == false))
                {
                    foreach (var userMessage in message.User_Message)
                    {
                        if (VerifyUser_MessageIntegrity(userMessage))
                        {
                            // A link marked Deleted is soft-deleted like a message: it becomes
                            // Modified with IsActive false, so GetMessagesByUserID stops returning
                            // it.
                            if (userMessage.ChangeTracker.State == CallBizDTO.ObjectState.Deleted)
                            {
                                userMessage.ChangeTracker.State = CallBizDTO.ObjectState.Modified;
                                userMessage.IsActive = false;
                            }
                            context.User_Messages.ApplyChanges(userMessage);
                        }
                    }
                    context.Messages.ApplyChanges(message);
                    context.SaveChanges();
                }
            }
        }

        public void UpdateUserMessage(User_Message message)
        {
            using (var context = new CallBizEntities())
            {
                // Only a link already marked Modified is saved, and its message is not
                // re-validated.
                if (VerifyUser_MessageIntegrity(message) && (message.ChangeTracker.State == CallBizDTO.ObjectState.Modified))
                {
                    context.User_Messages.ApplyChanges(message);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Requires a non-blank MessageContect and Subject. The date rule parses as (IsSystemWide
        /// == true &amp;&amp; both dates set) || IsSystemWide == false. A per-user message passes
        /// without dates, while a system-wide message with StartDate set but EndDate null fails.
        /// </summary>
        private bool VerifyMessageIntegrity(Message message)
        {
            if (message == null)
                return false;
            bool captionValid = true;
            bool datesValid = false;

            if (String.IsNullOrWhiteSpace(message.MessageContect) || String.IsNullOrWhiteSpace(message.Subject))
                captionValid = false;
            if (message.IsSystemWide == true && (message.StartDate != null && message.EndDate != null) || message.IsSystemWide == false)
                datesValid = true;

            if (captionValid && datesValid)
                return true;
            return false;

        }
        private bool VerifyUser_MessageIntegrity(User_Message um)
        {
            if (um == null)
                return true;
            // A link passes when it identifies both sides, each either by a nonzero ID or by a
            // loaded navigation object. For example, MessageID 5 with User loaded passes, while
            // MessageID 5 with UserID 0 and no User fails.
            if ((um.MessageID != 0 && um.UserID != 0) ||
                (um.Message != null && um.User != null) ||
                (um.MessageID != 0 && um.User != null) ||
                (um.Message != null && um.UserID != 0))
                return true;
            return false;
        }
    }
}
