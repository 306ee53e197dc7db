using System.Runtime.Serialization;

namespace CallBizDTO.BLL
{
    /// <summary>
    /// JSON body of the card gateway's ConvertToToken call; the member names are its field names.
    /// </summary>
    public class CreditCardTokenRequest
    {
        public string terminalNumber { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public string creditCard { get; set; }
        public string creditCardDateMmYy { get; set; }
    }

    /// <summary>
    /// The gateway's answer to ConvertToToken, returned as it came to the WCF caller.
    /// </summary>
    [DataContract]
    public class CreditCardTokenResponse
    {
        [DataMember]
        public string StatusCode { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public CreditCardTokenResult ResultData { get; set; }
    }

    [DataContract]
    public class CreditCardTokenResult
    {
        [DataMember]
        public string Token { get; set; }
    }
}
