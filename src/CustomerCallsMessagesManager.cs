/*
 * Holds one customer call message as public fields. They are filled either by object initialisers
 * or by one of three constructors, each setting more fields than the last: the shortest sets ID,
 * date, time, duration and text; the next adds department, customer, audio link and the listening
 * flag; the longest also sets IsDone. Any field a constructor leaves out keeps its default: zero,
 * false, DateTime.MinValue, or null for MessageInformation.
 */
using System;
using CallBizDTO;

namespace DorvoFen
{
    public class CustomerCallsMessagesManager
    {
        public int CallID;
        /// <summary>
        /// Starts as an empty string rather than null, so it is non-null unless a constructor or
        /// caller assigns null.
        /// </summary>
        public string AudioLink = "";
        public DateTime MessageDate;
        public DateTime MessageTime;
        public decimal MessageDuration;
        public string MessageInformation;
        public int DepartmentID;
        public int customerID;
        public bool IsServiceListening;
        public bool IsDone;
        /// <summary>
        /// No constructor sets FormID, FormName or CountForm; they change only by direct
        /// assignment.
        /// </summary>
        public int FormID;
        public string FormName="";
        public int CountForm;

        public CustomerCallsMessagesManager()
        {
        }
        public CustomerCallsMessagesManager(int ID, DateTime MsgDate, DateTime MsgTime,
                                          decimal MsgDuration, string MsgInfo)
        {
            CallID = ID;
            MessageDate = MsgDate;
            MessageTime = MsgTime;
            MessageDuration = MsgDuration;
            MessageInformation = MsgInfo;
        }
        public CustomerCallsMessagesManager(int ID,int DepID, int CustID, DateTime MsgDate, DateTime MsgTime,
                                          decimal MsgDuration, string MsgInfo, string AudioLk, bool IsListen)
        {
            CallID = ID;
            DepartmentID = DepID;
            customerID = CustID;
            MessageDate = MsgDate;
            MessageTime = MsgTime;
            MessageDuration = MsgDuration;
            MessageInformation = MsgInfo;
            AudioLink = AudioLk;
            IsServiceListening = IsListen;
        }

        public CustomerCallsMessagesManager(int ID, int DepID, int CustID, DateTime MsgDate, DateTime MsgTime,
                                          decimal MsgDuration, string MsgInfo, string AudioLk, bool IsListen, bool isDone)
        {
            CallID = ID;
            DepartmentID = DepID;
            customerID = CustID;
            MessageDate = MsgDate;
            MessageTime = MsgTime;
            MessageDuration = MsgDuration;
            MessageInformation = MsgInfo;
            AudioLink = AudioLk;
            IsServiceListening = IsListen;
            IsDone = isDone;            
        }

        
    }
}
