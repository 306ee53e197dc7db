/*
 * Data contracts for a web sign-up payload that WCF's DataContractSerializer can carry.
 * WebCustomer is the root: it holds an integer bundle selector, a lead number and three nested
 * contracts. HumanData and PasgoData are separate branches, and nothing here forces only the
 * branch that matches BundleType to be set, so a reader must check the selector and null-check the
 * branch it uses. Apart from the two integers and one flag, every field is a plain string, so
 * phones, dates and card data arrive unparsed and unchecked.
 */
using System.Runtime.Serialization;

namespace CallBizDTO
{
    /// <summary>
    /// The web sign-up form: a lead, its bundle (1 Human, 2 Pasgo) with that bundle's data, and the card.
    /// </summary>
    [DataContract]
    public class WebCustomer
    {
        /// <summary>
        /// No range is enforced. Any integer deserializes, and a payload without this member leaves
        /// the default 0.
        /// </summary>
        [DataMember]
        public int BundleType { get; set; }

        /// <summary>
        /// Because this is an int, a missing lead reads as 0, not null, so 'no lead' cannot be told
        /// apart from lead 0.
        /// </summary>
        [DataMember]
        public int LeadID { get; set; }

        /// <summary>
        /// Null unless the sender includes it; it is filled independently of BundleType.
        /// </summary>
        [DataMember]
        public Humen HumanData { get; set; }

        [DataMember]
        public PayAsGo PasgoData { get; set; }

        /// <summary>
        /// DataMember sets no Name, so the wire element is the property name as written: lower-case
        /// 'credit', while the sibling members are Pascal case.
        /// </summary>
        [DataMember]
        public WebCustomerCredit credit { get; set; }
    }

    /// <summary>
    /// A flat bag of form fields. Only bIU_NoUrgentIssue is typed, so a missing value there becomes
    /// false, while every other missing field becomes null.
    /// </summary>
    [DataContract]
    public class Humen
    {
        [DataMember] public string opener { get; set; }
        [DataMember] public string bFName { get; set; }
        [DataMember] public string bLname { get; set; }
        [DataMember] public string bPhoneGeneral { get; set; }
        [DataMember] public string bPhoneHome { get; set; }
        [DataMember] public string bPhoneCellular { get; set; }
        [DataMember] public string bCompany { get; set; }
        [DataMember] public string bMessage { get; set; }
        [DataMember] public string bForWhoMessage { get; set; }
        [DataMember] public string bReject { get; set; }
        [DataMember] public string bProductIntersting { get; set; }
        [DataMember] public string bServiceIntersting { get; set; }
        [DataMember] public string bIsUrgent { get; set; }
        [DataMember] public string bAddress { get; set; }
        [DataMember] public string bArea { get; set; }
        [DataMember] public string bZip { get; set; }
        [DataMember] public string bEmail { get; set; }
        [DataMember] public string bID { get; set; }
        [DataMember] public string bHowYouRichUs { get; set; }
        [DataMember] public string bHourForCall { get; set; }
        [DataMember] public string MR_email { get; set; }
        [DataMember] public string MR_SMS { get; set; }
        [DataMember] public string MR_FACEBOOK { get; set; }
        [DataMember] public string MR_TWITER { get; set; }
        [DataMember] public string MR_MailForHour { get; set; }
        [DataMember] public string MR_Hour { get; set; }
        /// <summary>
        /// Three numbered contact slots with no count field. Each pair must be read on its own and
        /// may be null or empty.
        /// </summary>
        [DataMember] public string Contact_fullname1 { get; set; }
        [DataMember] public string Contact_position1 { get; set; }
        [DataMember] public string Contact_fullname2 { get; set; }
        [DataMember] public string Contact_position2 { get; set; }
        [DataMember] public string Contact_fullname3 { get; set; }
        [DataMember] public string Contact_position3 { get; set; }
        /// <summary>
        /// The only bool in the class, so it cannot carry an 'unset' state the way the neighbouring
        /// string fields can.
        /// </summary>
        [DataMember] public bool bIU_NoUrgentIssue { get; set; }
        [DataMember] public string bIU_death { get; set; }
        [DataMember] public string bIU_Urgent { get; set; }
        [DataMember] public string bIU_MeetingCancel { get; set; }
        [DataMember] public string bIU_Angry { get; set; }
        [DataMember] public string bIU_CallFromCourt { get; set; }
        [DataMember] public string bIU_ShikulDaat { get; set; }
        [DataMember] public string bIU_Tel1 { get; set; }
        [DataMember] public string bIU_Tel2 { get; set; }
        [DataMember] public string bIU_Tel3 { get; set; }
    }

    /// <summary>
    /// Has no shared base with Humen. Fields with the same names (bFName, bLname, bCompany,
    /// bMessage) are separate, and changing one class does not affect the other.
    /// </summary>
    [DataContract]
    public class PayAsGo
    {
        [DataMember] public string bFName { get; set; }
        [DataMember] public string bLname { get; set; }
        [DataMember] public string bCompany { get; set; }
        [DataMember] public string bPhone { get; set; }
        [DataMember] public string bMessage { get; set; }
        /// <summary>
        /// The email and SMS choices are strings, not bools, so their encoding is whatever the
        /// sender writes.
        /// </summary>
        [DataMember] public string bTypeMessage_Email { get; set; }
        [DataMember] public string bTypeMessage_SMS { get; set; }
        [DataMember] public string contactPerson { get; set; }
        [DataMember] public string officePhone { get; set; }
        [DataMember] public string cellphone { get; set; }
        [DataMember] public string email { get; set; }
        [DataMember] public string gender { get; set; }
    }

    /// <summary>
    /// Every card field is a string. Leading zeros in numbers survive, but expiry month and year
    /// get no range or date check on deserialization.
    /// </summary>
    [DataContract]
    public class WebCustomerCredit
    {
        [DataMember] public string IdNumber { get; set; }
        [DataMember] public string FullName { get; set; }
        [DataMember] public string CreditCardType { get; set; }
        [DataMember] public string CreditNumber { get; set; }
        [DataMember] public string expierdMounth { get; set; }
        [DataMember] public string expierdYear { get; set; }
    }
}
