/*
 * Reads and writes user and user-action records through a CallBizEntities context that each public
 * method opens and disposes on its own, so no entity state is shared between calls and returned
 * entities are detached from any context. Lookups by credentials, ID or external user ID eagerly
 * include UsersAgents. Saves go through ApplyChanges and SaveChanges after a field check, and
 * return the record's ID, or 0 when the check fails.
 */
using CallBizDTO;
using HelperCommon;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorvoFen
{
    public class UserManager
    {
        public User GetSingleUserByUsernameAndPassword(string username, string password)
        {
            using (var context = new CallBizEntities())
            {
                // The plain password is passed through EncryptManagement.PasswordEncrypt and
                // compared with the stored value, so stored passwords must be in that same form;
                // only active users match, and SingleOrDefault throws if two active users share
                // the same credentials.
                string encryptedPassword = EncryptManagement.PasswordEncrypt(password);
                return context.Users
                    .Include("UsersAgents")
                    .SingleOrDefault(u => u.Username == username.Trim() && u.Password == encryptedPassword.Trim() && u.IsActive == true);
            }
        }

        public bool SetDeviceAndConnectionForUser(string username, string deviceId, string connectionId)
        {
            using (var context = new CallBizEntities())
            {
                // Trim is called on username, so a null username throws instead of returning
                // false; false means only that no active user with that name exists.
                User currentUser = context.Users.FirstOrDefault(u => u.Username == username.Trim() && u.IsActive == true);
                if (currentUser != null)
                {
                    context.Users.ApplyChanges(currentUser);
                    currentUser.DeviceId = deviceId;
                    currentUser.ConnectionId = connectionId;
                    context.SaveChanges();
                    return true;
                }
            }

            return false;
        }

        private string GenerateSession()
        {
            return RandomNumbers(13);
        }

        /// <summary>
        /// Sorts the ten digit characters by fresh GUIDs and takes up to length of them, so no
        /// digit repeats and the result never exceeds ten characters; a request for 13 yields 10.
        /// </summary>
        private string RandomNumbers(int length)
        {

            var chars = "0123456789";
            return new string(chars.OrderBy(o => Guid.NewGuid()).Take(length).ToArray());
        }

        public List<User> GetAllUsers(int? companyID)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                return context.Users.Include("UsersAgents").Where(u => u.CompanyID == companyID).ToList();
            }

        }

        public int SaveUser(User user)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                // Returns 0 without touching the database when first name, last name, username or
                // password is null or whitespace; otherwise the ID read from the entity after
                // saving is returned.
                if (CheckUserValues(user))
                {
                    context.Users.ApplyChanges(user);
                    context.SaveChanges();
                    return user.ID;
                }
            }

            return 0;
        }


        public UsersAction[] GetAllUserActions()
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                return context.UsersActions.Where(p=>p.IsActive==true).ToArray();
            }
        }

        public int SaveUserAction(UsersAction userA)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                if (!string.IsNullOrWhiteSpace(userA.Name))
                {
                    context.UsersActions.ApplyChanges(userA);
                    context.SaveChanges();
                    return userA.ID;
                }
            }

            return 0;

        }


        public User GetUserByUserID(int userId)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                return context.Users.Include("UsersAgents").Where(u => u.ID == userId).FirstOrDefault();
            }

        }


        public User GetUserByReshetCallUserID(string reshetCallUserId)
        {
            using (CallBizEntities context = new CallBizEntities())
            {
                return context.Users.Include("UsersAgents").Where(u => u.ReshetCallUserId == reshetCallUserId).FirstOrDefault();
            }

        }

        private bool CheckUserValues(User user)
        {
            if (string.IsNullOrWhiteSpace(user.FirstName) ||
                string.IsNullOrWhiteSpace(user.LastName) ||
                string.IsNullOrWhiteSpace(user.Username) ||
                string.IsNullOrWhiteSpace(user.Password))
            {
                return false;
            }

            return true;
        }

    }
}
