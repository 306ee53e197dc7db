/*
 * Declares MailSender as a public class with no members.
 */
using HelperCommon;
using HelperCommon.Interfaces;
using System.Net.Mail;
using System.Xml.Serialization;

namespace DorvoFen
{
    public class MailSender
    {
    }
}
