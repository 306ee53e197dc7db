namespace DorvoFen
{
    /// <summary>
    /// Bundle of a web sign-up (WebCustomer.BundleType).
    /// </summary>
    public enum BundleType
    {
        Human = 1,
        Pasgo = 2
    }

    /// <summary>
    /// MessagesQueue.MsgType: 1 fax, 2 e-mail, 3 SMS, 4 voice, 5 WhatsApp go to the queues of
    /// those names. An end-client SMS goes as 4, to the SMS queue without a stored row. API
    /// distribution and call-string messages are sent here, not through a queue.
    /// </summary>
    public enum enumMessageType
    {
        Online = 2,
        sms = 3,
        EndClientSms = 4,
        Whatsapp = 5,
        ApiDistribution = 6,
        CallString = 7
    }

    /// <summary>
    /// ContactMessagesQueue.ContactType: 1 contact, 2 emergency contact, 3 distribution client,
    /// 4 e-mail address of a report, 5 free address. The enums below are views of these codes.
    /// </summary>
    public enum ContactType
    {
        Contact = 1,
        EmergencyContact = 2,
        FreeSendTo = 5
    }

    public enum enumContactType
    {
        Free = 5
    }

    public enum Enu_ContactType
    {
        DistributionClient = 3
    }

    public enum ContactTypes
    {
        Email = 4
    }

    /// <summary>
    /// CustomerDistribution distribution type; also the MsgType of the message it creates.
    /// </summary>
    public enum Enu_DistributionType
    {
        DistributionByFax = 1,
        DistributionByEmail = 2,
        DistributionBySms = 3
    }

    /// <summary>
    /// ContactMessagesQueue.StatusID (99 marks an invalid recipient).
    /// </summary>
    public enum Enu_MsgState
    {
        New = 1,
        InQeque = 2,
        FailedToAdd = 9
    }

    public enum StatusTypes
    {
        New = 1
    }
}
