// Stand-in for HelperCommon.DistributionCommunication, the SMS gateway client. Instead of sending,
// it appends one line per message to sms-outbox.log in the folder named by appSetting
// "SmsOutboxPath" (created when missing): phone, TAB, the message lines joined by TAB (tabs and
// line breaks inside a line become spaces). It answers "OK" when written, else an error text.
using System;
using System.Configuration;
using System.IO;
using System.Linq;

namespace HelperCommon
{
    public static class DistributionCommunication
    {
        static readonly object Gate = new object();

        public static string SenedSMS(string user, string password, string phone, string[] lines)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return "ERROR: no phone number";
            string folder = ConfigurationManager.AppSettings["SmsOutboxPath"];
            if (string.IsNullOrEmpty(folder))
                return "ERROR: SmsOutboxPath is not set";
            try
            {
                string text = string.Join("\t", (lines ?? new string[0]).Select(Clean));
                lock (Gate)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "sms-outbox.log"), Clean(phone.Trim()) + "\t" + text + Environment.NewLine);
                }
                return "OK";
            }
            catch (Exception ex)
            {
                return "ERROR: " + ex.Message;
            }
        }

        static string Clean(string s)
        {
            return (s ?? "").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
        }
    }
}
