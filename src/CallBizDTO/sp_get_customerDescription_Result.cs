/*
 * Data contract for one row of a customer-description result: the customer id, its text and a VIP
 * flag.
 */
using System.Runtime.Serialization;

namespace CallBizDTO
{
    [DataContract]
    public class sp_get_customerDescription_Result
    {
        [DataMember]
        public int CustomerID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsVIP { get; set; }
    }
}
