/*
 * Plain data holder for one queued outbound message: only public read/write auto-properties with
 * no logic, which is the shape XmlSerializer-based formatters such as XmlMessageFormatter need to
 * rebuild an instance on the receiving side.
 */
namespace HelperCommon
{
    /// <summary>
    /// Body of the MSMQ messages for the fax, e-mail, SMS and WhatsApp senders (XmlMessageFormatter).
    /// </summary>
    public class QueueMessage
    {
        public bool isOnLine { get; set; }
        public int MessageID { get; set; }
        public string Added { get; set; }
        /// <summary>
        /// The nullable ids may be absent from a message, so readers must check HasValue; the plain
        /// int properties read as 0 when never set.
        /// </summary>
        public int? CustomerID { get; set; }
        public string MessageSubject { get; set; }
        public int? DistributionID { get; set; }
        public int? CallID { get; set; }
        public int? CallStepID { get; set; }
        public int MessageType { get; set; }
        public string MessageValue { get; set; }
        public int FormID { get; set; }
        public int ContactQueueID { get; set; }
        public int ContactType { get; set; }
        public int? ContactID { get; set; }
        public int? EmergencyContactID { get; set; }
        public int? FreeContactID { get; set; }
        public string SendTo { get; set; }
        public int StatusID { get; set; }
        public string StatusDesc { get; set; }
    }
}
