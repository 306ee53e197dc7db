/*
 * Declares the WCF service contract ICBInternalService, a single stateless interface whose methods
 * are the remote operations clients call. These cover customers, users, contacts, call scripts,
 * calls and reports, distribution, billing and lookup tables. Every method but one carries both
 * OperationContract and SerializedExceptionExtension. No operation sets IsOneWay, so every call is
 * request-reply and the client waits for the reply even when the method returns void. Arguments
 * and results cross the wire through the data contract serializer, including CallBizDTO and
 * DorvoFen.Entities types, DataTable and DataSet results, and nullable values. The interface
 * imposes no call order; its method and parameter names are the wire contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using CallBizDTO;
using HelperCommon;
using System.Data;
using System.ServiceModel.Activation;
using CallBiz.utilities;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using DorvoFen.Entities;

namespace DorvoFen
{
    /// <summary>
    /// No Name or Namespace is set, so the contract takes the interface name and the WCF default
    /// namespace. Renaming the interface, or any operation below, changes what existing clients
    /// must send and breaks them until they regenerate their proxies.
    /// </summary>
    [ServiceContract]
    public interface ICBInternalService
    {
        #region A
        /// <summary>
        /// The two attributes appear in either order throughout this contract. C# applies both to
        /// the method whatever the order, so swapping them changes nothing.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        bool AAATest(int CallID);
        #endregion

        #region idxAnswer

        [SerializedExceptionExtension]
        [OperationContract]
        int SaveIdxAnswer(idxAnswer ia);

        /// <summary>
        /// The single int is the only input, so any filtering by it happens in the implementation.
        /// The whole result comes back in one reply, so a large array is limited by the client
        /// binding's maximum received message size.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        idxAnswer[] GetAllAnswers(int lastID);

        #endregion

        #region idxQuestion

        [OperationContract]
        [SerializedExceptionExtension]
        idxQuestion[] GetAllQuestions(int lastID);

        [OperationContract]
        [SerializedExceptionExtension]
        int SaveIdxQuestion(idxQuestion iq);

        #endregion

        #region QuestionType

        /// <summary>
        /// Takes no arguments, so every call returns whatever set the implementation produces, and
        /// a long list counts in full against the reply size limit.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        QuestionType[] GetAllQuestionTypes();

        /// <summary>
        /// Although this returns void, the operation is not one-way. The caller blocks until the
        /// service finishes and can receive a fault if the implementation throws.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        void SaveQuestionType(QuestionType qt);
        #endregion

        #region Question

        [SerializedExceptionExtension]
        [OperationContract]
        Question GetQuestionByIdWithidxQuestion(int id);
        #endregion

        #region Question Answer

        [OperationContract]
        [SerializedExceptionExtension]
        QuestionAnswer GetAnswerByIdWithidxAnswer(int id);
        #endregion

        #region User

        [OperationContract]
        [SerializedExceptionExtension]
        int SaveUser(User user);

        /// <summary>
        /// Both credentials are plain string parameters. A null User returned by the implementation
        /// reaches the caller as null, not as a fault, so callers must check the result before
        /// using it.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        User GetSingleUserByUsernameAndPassword(string username, string password);
        /// <summary>
        /// The nullable companyID lets a caller send no company at all; null travels as a nil
        /// element. The contract does not fix what null selects, which is left to the
        /// implementation.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        List<User> GetAllUsers(int? companyID);
        [SerializedExceptionExtension]
        [OperationContract]
        bool SetDeviceAndConnectionForUser(string username, string deviceId, string connectionId);

        [SerializedExceptionExtension]
        [OperationContract]
        UsersAction[] GetAllUserActions();

        [SerializedExceptionExtension]
        [OperationContract]
        int SaveUserAction(UsersAction userA);
        /// <summary>
        /// The blank lines between the attributes and the method have no effect; both attributes
        /// still apply to GetUserByUserID.
        /// </summary>
        [SerializedExceptionExtension]

        [OperationContract]

        User GetUserByUserID(int userId);
        [SerializedExceptionExtension]
        [OperationContract]
        User GetUserByZalsatoCallUserID(string zalsatoCallUserId);

        #endregion

        #region Customer

        [SerializedExceptionExtension]

        [OperationContract]
        Customer GetCustomerByTag(string Tag);

        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetCustomerByPhone(string Phone);

        [SerializedExceptionExtension]
        [OperationContract]
        int GetCustomerPriority(int customerID);

        [SerializedExceptionExtension]
        [OperationContract]
        Customer CheckIfCustomerPhoneAlreadyExist(string phone);

        [SerializedExceptionExtension]
        [OperationContract]
        List<Customer> SearchCustomer(int SearchCode, string SearchParameter);

        [OperationContract]
        [SerializedExceptionExtension]
        List<Customer> SearchCustomerNotActive(int SearchCode, string SearchParameter);

        [SerializedExceptionExtension]
        [OperationContract]
        Customer CheckIfCustomerNameExist(string CustomerName);

        [OperationContract]
        [SerializedExceptionExtension]
        Customer[] GetAllCustomers();

        /// <summary>
        /// Month and Year are plain ints with no range set by the contract. A value such as Month
        /// 13 or Year 0 reaches the implementation unchanged, and any checking must happen there.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        List<Customer> GetAllCustomersForDebits(int Month, int Year);
        /// <summary>
        /// Same inputs as the method above plus a third int. On the wire, the List&lt;Customer&gt;
        /// result is serialized exactly as a Customer array would be.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        List<Customer> GetAllCustomersForDebitsFull(int Month, int Year, int CustomerIDLast);

        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetSingleCustomerDetails(int CustomerId);

        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetSingleCustomerDetailsNotActive(int CustomerId);

        [OperationContract]
        [SerializedExceptionExtension]
        string GetSubnumberIsactive(string SubscriberNum);

        #region Customer with settings
        /// <summary>
        /// Despite the name, this returns an array of Department, not a Customer. Callers receive
        /// one element per department that the implementation yields for the given CustomerId.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        Department[] GetCustomersDetailsAndSetting_ByCustomerId(int CustomerId);

        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetCustomerCallScripts_ByCustomerId(int CustomerId);

        [SerializedExceptionExtension]
        [OperationContract]
        Warning[] GetWarningsByCustomerId(int CustomerId);

        [SerializedExceptionExtension]
        [OperationContract]
        void SetWarnings(int CustomerId);

        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetCustomerPayWay(int CustomerID);
        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetCustomerProducts(int CustomerID);

        [SerializedExceptionExtension]
        [OperationContract]
        int SaveCustomer(Customer c);



        #endregion

        /// <summary>
        /// The return type is fully qualified to CallBizDTO.BLL. The default of null for CompanyID
        /// applies to callers compiled directly against this interface; the service metadata
        /// carries no default values.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        CallBizDTO.BLL.CreditCardTokenResponse GetCreditCardToken(string creditCardNumber, string creditCardExpiryDate, int? CompanyID = null);

        [SerializedExceptionExtension]
        [OperationContract]
        int GetDistributionCount(int CustomerID);

        [OperationContract]
        [SerializedExceptionExtension]
        void SetCustomersReturnService(int CustomerID, DateTime StartService, string SubscriberNum);
        #endregion

        [OperationContract]
        [SerializedExceptionExtension]
        AreaCode[] GetAreaCodes();

        #region Callscript
        [SerializedExceptionExtension]
        [OperationContract]
        Customer GetCustomerDetailsAndCallScriptByDefault(int CustomerID, int DefaultDepartmentID);
        [OperationContract]
        [SerializedExceptionExtension]
        CallScript[] GetCustomerScriptsByDepartmentID(int CustomerID, int DefaultDepartmentID);
        /// <summary>
        /// The whole Customer and every CallsReport in rpt are serialized into the request message.
        /// Long report lists therefore count against the service's maximum received message size,
        /// along with the call ID list.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        MessagesQueue GenerateMessageQueueToFaxAndMail(int msgType, string sendTo, List<int> lstCallId, Customer CurrentCustomer, List<CallsReport> rpt);

        #endregion
        #region Contact
        [SerializedExceptionExtension]
        [OperationContract]
        ContactAvailability[] GetContactAvailability_ByContactId(int ContactID);
        [OperationContract]
        [SerializedExceptionExtension]
        Contact[] GetAvailableContacts_ByDepartmentID(int DepartmentId);

        [OperationContract]
        [SerializedExceptionExtension]
        int SaveContact(Contact c);

        [SerializedExceptionExtension]
        [OperationContract]
        Contact[] GetAvailableContacts_ToCustomer(int customerId);

        [OperationContract]
        [SerializedExceptionExtension]
        Contact[] GetUnAvailableContacts_ToCustomer(int customerId);

        [OperationContract]
        [SerializedExceptionExtension]
        List<Contact> GetAllContactsForDashBoard(int customerId, bool IsActiveNow);
        /// <summary>
        /// TemporaryAvailability is an int rather than a bool or enum, so the contract itself
        /// accepts any integer value.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        void SetContactsTemporaryAvailabilityForDashBoard(int ContactID, int TemporaryAvailability);

        #endregion        

        #region Sheet
        [SerializedExceptionExtension]
        [OperationContract]
        Sheet GetFormWithCallScriptByForm(int ID);

        [OperationContract]
        [SerializedExceptionExtension]
        bool CheckIfCallScriptHaveCalls(int CallScriptID);

        [SerializedExceptionExtension]
        [OperationContract]
        CallScript[] GetAllHistoryCallScriptsByFormID(int FormID);

        [SerializedExceptionExtension]
        [OperationContract]
        CallScript GetCallScriptByForm(Sheet f);

        [SerializedExceptionExtension]
        [OperationContract]
        CallScript GetCallScriptByFormID(int FormID);

        [SerializedExceptionExtension]
        [OperationContract]
        void ActiveCallscriptByCallScriptID(int csID);

        [SerializedExceptionExtension]
        [OperationContract]
        void DeleteCallScriptByFormID(int FormID);
        
        /// <summary>
        /// TypeAction is free text on the wire. Nothing in the contract limits which strings a
        /// caller may send, so the implementation alone decides which values it accepts.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        int SaveCallScriptNew(CallScript cs, bool CreateNewCallScript, string TypeAction, int CustomerID);

        #endregion

        #region cs Template
        [SerializedExceptionExtension]
        [OperationContract]
        CallScriptTemplate GetCallScriptTemplate(int CsTemlateID);
        [SerializedExceptionExtension]
        [OperationContract]
        int SaveCallScriptTemplate(CallScriptTemplate cst);
        [SerializedExceptionExtension]
        [OperationContract]
        List<CallScriptTemplate> GetAllGetCallScriptTemplate();
        #endregion

        #region Contact Warnings
        /// <summary>
        /// An array parameter may arrive as null or as an empty array, and the two are distinct on
        /// the wire. The implementation has to handle both.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        void SaveMultiWarnings(Warning[] w);

        [SerializedExceptionExtension]
        [OperationContract]
        void DeleteWarningByTypeAndID(int type, int id);
        #endregion

        #region  Emergency procedure
        [SerializedExceptionExtension]
        [OperationContract]
        EmergencyMessage[] GetEmergencyProcedureByDepartmentID(int department);

        [SerializedExceptionExtension]
        [OperationContract]
        int SaveEmergncyProcedure(EmergencyMessage em);

        [SerializedExceptionExtension]
        [OperationContract]
        bool CheckIfEmergencyContactAlreadyExist(int departmentID, string EmergencyContactName);

        [SerializedExceptionExtension]
        [OperationContract]
        int SaveEmergncyContact(EmergencyContact emc);

        [SerializedExceptionExtension]
        [OperationContract]
        Call[] GetEmergencyCallsInTreatment();

        [SerializedExceptionExtension]
        [OperationContract]
        void SaveDepartmentEmergencyMessages(EmergencyMessage[] EmArr);
        #endregion


        #region Department
        [SerializedExceptionExtension]
        [OperationContract]
        Department CheckIfDepartmentPhoneAlreadyExist(int CustomerID, string phone);

        [SerializedExceptionExtension]
        [OperationContract]
        Contact[] GetDepartmentContacts(int CustomerId);

        [SerializedExceptionExtension]
        [OperationContract]
        Department GetDepartmentDetails(int DepartmentID);

        [SerializedExceptionExtension]
        [OperationContract]
        Department GetDepartmentFilesByDepartmentID(int DepartmentID);

        [SerializedExceptionExtension]
        [OperationContract]
        Department SaveDepartmentFiles(Department d);

        #endregion

        #region   RELEASE REASON
        /// <summary>
        /// Lists and arrays are interchangeable in the data contract model. Changing
        /// List&lt;ReleaseReason&gt; to ReleaseReason[] would not change the message format, only
        /// the .NET type.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        List<ReleaseReason> GetReleaseReasons();
        [SerializedExceptionExtension]
        [OperationContract]
        List<RSReasonType> GetRSReasonTypes();
        #endregion
        #region Call
        [SerializedExceptionExtension]
        [OperationContract]
        Call[] GetCallsByCustomer(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        [OperationContract]
        [SerializedExceptionExtension]
        Call GetCallsByID(int CallID);

        [SerializedExceptionExtension]
        [OperationContract]
        int SaveCall(Call NewCall);

        /// <summary>
        /// The distinct name is required here. WCF cannot expose two operations with the same name,
        /// so an overload SaveCall(Call, bool) would need an explicit Name on its
        /// OperationContract.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        int SaveCall2(Call NewCall, bool withSMS);
        [SerializedExceptionExtension]
        [OperationContract]
        CustomerCallsMessagesManager[] GetCallsMessagesByDepartmentID(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime);


        [SerializedExceptionExtension]
        [OperationContract]
        CustomerCallsMessagesManager[] GetCallsMessagesByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        [SerializedExceptionExtension]
        [OperationContract]
        CustomerCallsMessagesManager[] GetCallsDescriptionByDepartmentID(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime);

        [OperationContract]
        [SerializedExceptionExtension]
        CustomerCallsMessagesManager[] GetCallsDescriptionByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);


        /// <summary>
        /// The xml argument is a plain string, so any markup in it is escaped inside the SOAP body
        /// rather than embedded as XML. The caller and the implementation exchange it as text.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        string GetCallDescriptionToSMS(string xml);

        [SerializedExceptionExtension]
        [OperationContract]
        string GetCallDescriptionToHtml(string xml);

        [OperationContract]
        [SerializedExceptionExtension]
        string GetCallDescriptionToString(string xml);

        [SerializedExceptionExtension]
        [OperationContract]
        void GenerateXmlStringToCallIsNotClose(int CallID);

        [SerializedExceptionExtension]
        [OperationContract]
        CustomerCallsMessagesManager[] GetCallsDescriptionByCustomerIDForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        #endregion

        #region CONTACT NOT AVAILABLE

        [OperationContract]
        [SerializedExceptionExtension]
        GeneralListItems[] GetNotAvailabityReasons();

        [OperationContract]
        [SerializedExceptionExtension]
        GeneralListItems[] GetNotAvailabityTimeIntervals();

        [OperationContract]
        [SerializedExceptionExtension]
        void SetContactAvailabilityFromMobile(int user_id, int ReasonID, int TimeIntervalID, bool IsAvailabity);
        #endregion


        #region DashBoard

        [OperationContract]
        [SerializedExceptionExtension]
        Dashbord[] GetCountFormsForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        [OperationContract]
        [SerializedExceptionExtension]
        Dashbord[] GetCountCallsForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);


        #endregion
        #region CallActionStatus
        [OperationContract]
        [SerializedExceptionExtension]
        CallActionStatus[] GetCallActionStatus();
        #endregion
        #region ReasonsNoDistribution
        [SerializedExceptionExtension]
        [OperationContract]
        ReasonsNoDistribution[] GetReasonsNoDistribution();

        [OperationContract]
        [SerializedExceptionExtension]
        ReasonsNoBilling[] GetReasonsNoBilling();

        [OperationContract]
        [SerializedExceptionExtension]
        void SetCallsIsdone(int CallID, bool IsDone);
        #endregion

        #region BUNDLE

        [SerializedExceptionExtension]
        [OperationContract]
        Bundle[] GetAllBundles();

        [OperationContract]
        [SerializedExceptionExtension]
        Bundle GetBundleByID(int BundleID);

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveBundle(Bundle[] BundleArr);


        #endregion

        #region PRODUCT

        [OperationContract]
        [SerializedExceptionExtension]
        Product[] GetAllProducts();

        [OperationContract]
        [SerializedExceptionExtension]
        Product GetProductByID(int ProductID);

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveProduct(Product[] ProductsArr);

        #endregion

        #region BUNDLEPRODUCT

        [OperationContract]
        [SerializedExceptionExtension]
        BundleProduct[] GetBundleProductsByBundleID(int BundleID);

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveBundleProducts(BundleProduct[] BundleProd);


        #endregion        

        #region CUSTOMERPRODUCT

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveCustomerProducts(CustomerProduct[] cp);

        /// <summary>
        /// DataValue is a float, which keeps about seven significant digits. For example,
        /// 1234567.89 is stored as 1234568, so larger or more precise amounts lose their fraction
        /// before reaching the implementation.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        void SaveCustomerProductsFromDashBoard (int CustomerID, int ProductID, float DataValue, int ProductDataType, DateTime StartDate);
        #endregion

        #region CUSTOMER PRODUCT FREE
        /// <summary>
        /// Returning a DataTable over WCF requires the table to have a TableName. An implementation
        /// that returns an unnamed table fails during serialization, not when the method runs.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        DataTable GetCustomerProductFree(int CustomerID);

        /// <summary>
        /// The DateTime values keep their Kind across the wire. A Local value is written with the
        /// sender's offset and converted to the receiver's local time, so the two sides may see
        /// different clock values for the same instant.
        /// </summary>
        [SerializedExceptionExtension] 
        [OperationContract] 
        int SetCustomerProductFree(int free_product_id, int customer_product_id, DateTime free_start_date, DateTime free_end_date, string type_action , int free_type_id);

        [SerializedExceptionExtension]
        [OperationContract]
        DataTable GetCustomerProductFreeHistory(int CustomerID);

       
        #endregion
        
        #region CUSTOMERDISTRIBUTIONSMS

        [OperationContract]
        [SerializedExceptionExtension]
        CustomerDistribution GetDistributioByID(int DistributionID);

        [SerializedExceptionExtension]
        [OperationContract]
        void SaveDistribution(CustomerDistribution CusDis);

        [SerializedExceptionExtension]
        [OperationContract]
        List<CustomerDistribution> GetAllDistributionByCustomerID(int CutomerID);

        [OperationContract]
        [SerializedExceptionExtension]
        DataTable GetMessagesEmailDistribution();

        [OperationContract]
        [SerializedExceptionExtension]
        void SetMessagesEmailDistribution(string title, string body, bool is_active);

        [SerializedExceptionExtension]
        [OperationContract]
        bool SendSMS_Call(CustomerDistribution[] To, Call CallMessage);

        /// <summary>
        /// Takes no arguments and answers only with a bool. Because the call is request-reply, the
        /// client waits for the whole process and is subject to its binding's send timeout, which
        /// is one minute by default.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        bool StartDistributionProccess();

        [OperationContract]
        [SerializedExceptionExtension]
        bool StartDistributionProccessForExel();
        #endregion

        [SerializedExceptionExtension]
        [OperationContract]
        bool StartDistributionProccessMonthly();

        #region Vip Contacts
        [OperationContract]
        [SerializedExceptionExtension]
        Customer GetVipContactsByCustomerID(int CustomerID);
        [OperationContract]
        [SerializedExceptionExtension]
        EasyRun_CustomerVipContact[] GetVipContactsAnswer();
        #endregion

        /// <summary>
        /// The result element type carries the generated name sp_get_customerDescription_Result,
        /// and that name is part of the wire contract as it stands.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        sp_get_customerDescription_Result[] GetCustomerDescription();

        #region City

        [OperationContract]
        [SerializedExceptionExtension]
        City[] GetCitys();

        [OperationContract]
        [SerializedExceptionExtension]
        int SaveCity(City c);
        #endregion

        #region BizCategory and BusinessCategory


        [OperationContract]
        [SerializedExceptionExtension]
        BizCategory[] GetBizCategory();

        [OperationContract]
        [SerializedExceptionExtension]
        BusinessCategory[] GetBusinessCategory();

        #endregion

        #region BANKS
        [OperationContract]
        [SerializedExceptionExtension]
        idxBank[] GetBanks();

        [OperationContract]
        [SerializedExceptionExtension]
        idxBankBranch[] GetBankBranchs();
        #endregion

        [OperationContract]
        [SerializedExceptionExtension]
        bool GetIsWriteLogWPF();

        #region ContacMessageQueue
        [OperationContract]
        [SerializedExceptionExtension]
        ContactMessagesQueue GetContacQueueMessageByID(int ContactMsgID);

        [SerializedExceptionExtension]
        [OperationContract]
        void UpdateContacMessageStatus(ContactMessagesQueue ContactMsgQueue);
        #endregion
        #region MessageQueue

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveSingelMessage(MessagesQueue msg,bool IsOnline);

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveMultiMessage(List<MessagesQueue> msgs, bool IsOnline);
        #endregion

        #region "Lead"
        [OperationContract]
        [SerializedExceptionExtension]
        int SaveLead(lead NewLead);

        [OperationContract]
        [SerializedExceptionExtension]
        lead[] GetAllLeads();

        [SerializedExceptionExtension]
        [OperationContract]
        lead[] GetLeadsThatCompletedProcess();

        [OperationContract]
        [SerializedExceptionExtension]
        lead[] GetLeadsBetweenDates(DateTime fromDate, DateTime toDate);
        #endregion

        #region  WebCustomer

        [OperationContract]
        [SerializedExceptionExtension]
        int SaveWebCustomer(WebCustomer NewWebCustomer);

        /// <summary>
        /// Subscriber is an int here, whereas other operations take a subscriber number as a
        /// string. Leading zeros are lost, and values above 2,147,483,647 cannot be sent; a
        /// ten-digit 3000000000, for example, does not fit.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        int WebLogin(int Subscriber, string password);
        [OperationContract]
        [SerializedExceptionExtension]
        GeneralListItems WebLoginDeshBoars(int Subscriber, string password);

        [OperationContract]
        [SerializedExceptionExtension]
        void SetCustomerLoginMessage(int CustomerID);
        #endregion

        #region CallsReport

        [SerializedExceptionExtension]
        [OperationContract]
        List<CallsReport> GetCallReportByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        [SerializedExceptionExtension]
        [OperationContract]
        CallsReport[] GetCallReportByCustomerIDAndLastCall(int CustomerID, DateTime FromDateTime, DateTime ToDateTime, int LastID);

        [OperationContract]
        [SerializedExceptionExtension]
        List<CallsReportIsNotClose> GetCallReportByCustomerIDIsNotClose(int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        /// <summary>
        /// listCalls carries several call identifiers in one string. The contract fixes no
        /// separator or format, so the client and the implementation must agree on it.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        DataTable GetCallDetailsAdminForExel(string listCalls, int CustomerID, DateTime FromDateTime, DateTime ToDateTime);

        [SerializedExceptionExtension]
        [OperationContract]
        DataTable GetCallForExel(string listCalls, int CustomerID, DateTime FromDateTime, DateTime ToDateTime, int lastID);

        /// <summary>
        /// Both CustomerID and IsClose are nullable, so callers can leave either unset.
        /// limitMinutes is a plain int that passes unchecked, negative values included.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        CallsReport[] GetCallReportByCustomerIDAboveXXXMin(int? CustomerID, DateTime FromDateTime, DateTime ToDateTime, bool? IsClose, int limitMinutes);


        #endregion

        #region Debits
        /// <summary>
        /// Operation names are matched case-sensitively in the message, so the lowercase setCharge
        /// must be sent exactly as spelled.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        void setCharge(int Month, int Year);

        [OperationContract]
        [SerializedExceptionExtension]
        List<Debit> GetDebitsToMonthAndYear(int Month, int Year, int fromChargeNumber);

        [SerializedExceptionExtension]
        [OperationContract]
        void deleteCharge(int Month, int Year);

        [OperationContract]
        [SerializedExceptionExtension]
        void SaveDebitAndTransferToAccount(List<Debit> debits);
        #endregion

        #region SpecialCall
        [OperationContract]
        [SerializedExceptionExtension]
        void SaveSpecialCall(SpecialCall scall);

        [OperationContract]
        [SerializedExceptionExtension]
        bool SpecialCallProccess();

        [SerializedExceptionExtension]
        [OperationContract]
        List<SpecialCallsStatu> GetSpecialCall();
        #endregion


        [OperationContract]
        [SerializedExceptionExtension]
        List<CallDescription> getcalldesc();

        [SerializedExceptionExtension]
        [OperationContract]
        void savecalldesc(CallDescription cd);

        #region Audio Management
        [SerializedExceptionExtension]
        [OperationContract]
        string AudioUrlProsses();
        [SerializedExceptionExtension]
        [OperationContract]
        string DownLoadFileListen(int CustomerID, string FilePath);
        #endregion


        /// <summary>
        /// The returned DateTime keeps its Kind. A Local value is converted to the client's local
        /// time on arrival, which shifts the clock reading when client and server are in different
        /// time zones.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        DateTime GetServerDateTime();

        #region AppsManagement

        [OperationContract]
        [SerializedExceptionExtension]
        string CopyFileApps(string sourcePath, string destinPath);

        #endregion
        [OperationContract]
        [SerializedExceptionExtension]
        DataSet GetSmartPhoneDetails(int DistributionID);

        /// <summary>
        /// Parameter names become element names in the request message, so renaming any of these
        /// nine parameters breaks existing clients even if the order and types stay the same.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        DataSet SetSmartPhoneDetails(string type_action, string listDetails,int DistributionID, int user_id, string user_name, string user_first_name, string user_last_name , string user_password, int ContactID );

        [OperationContract]
        [SerializedExceptionExtension]
        DataTable GetContactForMobile(int CustomerID);

        [OperationContract]
        [SerializedExceptionExtension]
        int SetContact(int DepartmentID, string FirsName, string LastName, string Phone, string Cellular, string Fax, string Job, string Email);

        /// <summary>
        /// This is the only method without OperationContract, so WCF does not expose it as a remote
        /// operation. It is reachable only by code holding the implementing class or this interface
        /// directly.
        /// </summary>
        void convertecimalTotime();

        #region GetConnectionString
        [SerializedExceptionExtension]
        [OperationContract]
        string GetConnectionString();

        [OperationContract]
        [SerializedExceptionExtension]
        string GetMessageQueueSystemType();

        #endregion

        [OperationContract]
        [SerializedExceptionExtension]
        bool GenerateXmlStringToCallTest(int CallID);

        #region END CLIENT
        /// <summary>
        /// The return type is EndClienSmsState nested inside EndClientManager. It must be
        /// serializable for this operation to return it to clients.
        /// </summary>
        [SerializedExceptionExtension]

        [OperationContract]
        EndClientManager.EndClienSmsState IsEndClientSmsDefined(int customerId, int formId);

        [OperationContract]
        [SerializedExceptionExtension]
        string GetEndClientSmsViewMessageByID(int callId);

        [OperationContract]
        [SerializedExceptionExtension]
        string GetEndClientSmsViewMessageByID2(Call call);

        [OperationContract]
        [SerializedExceptionExtension]
        Call GetCallsByID2(int CallID);

        [SerializedExceptionExtension]
        [OperationContract]
        string GetEndClientPhone(Call call);

        [OperationContract]
        [SerializedExceptionExtension]
        int[] GetQuestIdArrayOfEndClientSmsDefined(int formId);

        [OperationContract]
        [SerializedExceptionExtension]
        bool DeleteSmsEndClientService(int customerId);

        [SerializedExceptionExtension]
        [OperationContract]
        bool SetNoSmsEndClientLogInfo(int MessageID, int CallID, int CustomerID, int FormID, string Phone, string Message, int Status, int ResultCode, string ErrorMessage);
        #endregion

        #region Users hours reporting

        /// <summary>
        /// The nullable int result lets the implementation return no value at all; the client
        /// receives null rather than a default of zero.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        int? GetOpenTimeEntry2User(int userID);



        [SerializedExceptionExtension]
        [OperationContract]
        bool SetHoursReporting2User(int userId, int? meckanoWorkerTag, bool isOut, string userName);



        [SerializedExceptionExtension]
        [OperationContract]
        bool SetBreakHours2User(int userID, int? meckanoWorkerTag, bool onBreak, string userName);

        /// <summary>
        /// As with the int? result above, a null DateTime? comes back as null rather than
        /// DateTime.MinValue, so callers must test HasValue first.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        DateTime? GetTimeEntry2User(int userID);
        #endregion


        #region Error Log
        [SerializedExceptionExtension]
        [OperationContract]
        void SaveErrorLog(ApiErrorLog errorLog);
        #endregion


        #region Trace Log
        [SerializedExceptionExtension]
        [OperationContract]
        void SaveTraceLog(ApiTraceLog traceLog);
        #endregion


        #region Customer Decteion Calls
        [OperationContract]
        [SerializedExceptionExtension]

        void SetCustomerDetectionCalls(int CallID);

        [OperationContract]
        [SerializedExceptionExtension]

        List<CustomerDetectionCall> GetEndClientDetectionDetails(int customerID, string phoneNumber);
        #endregion

        #region Distribution by questions
        [OperationContract]
        [SerializedExceptionExtension]

        List<CustomerDistributionByQuestion> GetListCustomerDistributionByQuestion(int customerID);

        /// <summary>
        /// The list is sent in full and a list is returned. Callers receive the implementation's
        /// result list, which need not be the same objects they sent.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        List<CustomerDistributionByQuestion> SaveCustomerDistributionByQuestion(List<CustomerDistributionByQuestion> distributionByQuestionList, int customerID);

        [OperationContract]
        [SerializedExceptionExtension]

        bool DeleteCustomerDistributionByQuestion(int customerId);


        #endregion

        #region company
        /// <summary>
        /// The Company element type is fully qualified to CallBizDTO, so it binds to that type
        /// regardless of other Company types in scope.
        /// </summary>
        [OperationContract]
        [SerializedExceptionExtension]
        CallBizDTO.Company[] GetCompanies();

        /// <summary>
        /// Company is unqualified here, so it binds by ordinary lookup. A Company type in the
        /// enclosing DorvoFen namespace would win over both using directives, and the same name in
        /// both CallBizDTO and DorvoFen.Entities would be ambiguous.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        Company GetCompanyDetails(int companyID);

        [OperationContract]
        [SerializedExceptionExtension]
        List<CallBizDTO.Company> GetCompaniesList();

        /// <summary>
        /// Returns int? keyed by a customer, so a customer without a company can be reported as
        /// null instead of a sentinel number.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        int? GetCompanyID2Customer(int customerID);

        #endregion

        [OperationContract]
        [SerializedExceptionExtension]
        string GetAPIUrl(int callId);

        /// <summary>
        /// Takes two ints and returns only a bool, so callers learn whether a match exists but get
        /// nothing about the match itself.
        /// </summary>
        [SerializedExceptionExtension]
        [OperationContract]
        bool IsExistsApiDistribution(int formID, int customerID);
    }
}
