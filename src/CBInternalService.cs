/*
 * Forwards each public operation to one business manager held in a field and returns that
 * manager's result, so the class adds little beyond error handling; its operations cover
 * customers, contacts, call scripts, calls, products, billing, distribution and reports. Most
 * methods catch any failure and rethrow a new Exception with a Hebrew message. Some keep the
 * original as InnerException, but many keep only its text. The call-saving methods log failures
 * through the sp_set_logs stored procedure, fall back to writing the call to a file, and return
 * the caller's ID. Batch processes log to the Windows event log and return a bool, while a few
 * methods read configuration, create a manager per call, or load a call graph through an entity
 * context. Methods share only the manager fields, and the class itself imposes no order of calls.
 */
using CallBizDTO;
using CallBizDTO.BLL;
using HelperCommon;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web.Services;

namespace DorvoFen
{
    public class CBInternalService : ICBInternalService
    {
        #region global
        /// <summary>
        /// Every manager below is built once for each service instance. Public methods reach
        /// storage and outside services only through these fields or through a manager they create
        /// on the spot, and no other state is shared between methods.
        /// </summary>
        CustomerManager cm = new CustomerManager();
        SheetManager fm = new SheetManager();
        CallScriptManager csm = new CallScriptManager();
        QuestionManager qm = new QuestionManager();
        idxAnswerManager iam = new idxAnswerManager();
        idxQuestionManager iqm = new idxQuestionManager();
        QuestionTypesManager qtm = new QuestionTypesManager();
        QuestonAnswerManager qam = new QuestonAnswerManager();
        CategoryManager catm = new CategoryManager();
        ContactManager conm = new ContactManager();
        UserManager um = new UserManager();
        WarningsManager wm = new WarningsManager();
        WarningGridViewGenerator wgvg = new WarningGridViewGenerator();
        EmergencyManager em = new EmergencyManager();
        CallsManager Callm = new CallsManager();
        DepartmentManager dm = new DepartmentManager();
        CallScriptTemplateManager cstm = new CallScriptTemplateManager();
        BundleManager bm = new BundleManager();
        ProductsManager pm = new ProductsManager();
        BundleProductsManager bpm = new BundleProductsManager();
        CustomerProductManager cpm = new CustomerProductManager();
        DistributionManager dism = new DistributionManager();
        CommunicationManager dcm = new CommunicationManager();
        IndexTableManager itm = new IndexTableManager();
        VipContacManager vipm = new VipContacManager();
        QueueManager QueueM = new QueueManager();
        LeadesManager leadMan = new LeadesManager();
        WebCustomerManager webCMan = new WebCustomerManager();
        ReportsManager repman = new ReportsManager();
        MailSender EmailManager = new MailSender();
        DebitManager debitman = new DebitManager();
        SpecialCallsManager spcallmanager = new SpecialCallsManager();
        EasyRunManager easyRunManager = new EasyRunManager();
        EndClientManager endClientManager = new EndClientManager();
        TimeEntryManager timeEntryManager = new TimeEntryManager();
        /// <summary>
        /// These two are fully qualified, so they resolve to the DorvoFen.Managers types whatever
        /// the imported namespaces contain.
        /// </summary>
        DorvoFen.Managers.APIUrlManager apiUrlManager = new DorvoFen.Managers.APIUrlManager();
        DorvoFen.Managers.LogManager lm = new DorvoFen.Managers.LogManager();

        #endregion

        #region  idxAnswer
        /// <summary>
        /// שמירת תשובה חדשה
        /// </summary>
        /// <param name="ia"></param>
        /// <returns></returns>
        public int SaveIdxAnswer(idxAnswer ia)
        {
            // This is the pattern most methods follow: the manager call runs inside try, and any
            // failure is rethrown as a plain Exception whose text is a Hebrew prefix, two
            // newlines, then the original message. The original exception is not attached as
            // InnerException, so its type and stack trace do not reach the caller.
            try
            {
                return iam.SaveIdxAnswer(ia);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת תשובה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת רשימת תשובות
        /// </summary>
        /// <param name="lastID"></param>
        /// <returns></returns>
        public idxAnswer[] GetAllAnswers(int lastID)
        {
            try
            {
                // lastID is passed through untouched; what range of answers it selects is decided
                // inside iam.GetAllAnswers.
                return iam.GetAllAnswers(lastID);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת תשובות" + "\n\n" + ex.Message);
            }
        }
        #endregion

        #region  idxQuestion
        /// <summary>
        /// שמירת שאלה חדשה
        /// </summary>
        /// <param name="iq"></param>
        /// <returns></returns>
        public int SaveIdxQuestion(idxQuestion iq)
        {
            try
            {
                // Returns the int produced by iqm.SaveIdxQuestion directly; nothing is inspected
                // or adjusted here.
                return iqm.SaveIdxQuestion(iq);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת שאלה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת רשימת שאלות
        /// </summary>
        /// <param name="lastID"></param>
        /// <returns></returns>
        public idxQuestion[] GetAllQuestions(int lastID)
        {
            try
            {
                // Mirrors GetAllAnswers for questions: lastID goes to iqm unchanged and its array
                // comes back as is.
                return iqm.GetAllQuestions(lastID);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת שאלות" + "\n\n" + ex.Message);
            }
        }
        #endregion

        #region  QuestionType
        /// <summary>
        /// קבלת רשימת סוגי שאלות
        /// </summary>
        /// <returns></returns>
        public QuestionType[] GetAllQuestionTypes()
        {
            try
            {
                // Takes no input; the list of question types comes entirely from qtm.
                return qtm.GetAllQuestionTypes();
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת סוגי שאלות" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// שמירת סוג שאלה
        /// </summary>
        /// <param name="qt"></param>
        /// <returns></returns>
        public void SaveQuestionType(QuestionType qt)
        {
            try
            {
                // The method is void, so success is signalled only by the absence of an exception.
                qtm.SaveQuestionType(qt);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת סוג שאלה" + "\n\n" + ex.Message);
            }
        }
        #endregion

        #region  Question
        /// <summary>
        /// קבלת שאלה לצורך עדכון התראות
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Question GetQuestionByIdWithidxQuestion(int id)
        {
            try
            {
                // Looks the question up by id through qm; no null check happens here, so a missing
                // id yields whatever qm returns.
                return qm.GetQuestionByIdWithidxQuestion(id);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת שאלה לצורך עדכון התראות" + "\n\n" + ex.Message);
            }
        }
        #endregion

        #region  QuestonAnswers
        /// <summary>
        /// קבלת תשובה לצורך עדכון התראות
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuestionAnswer GetAnswerByIdWithidxAnswer(int id)
        {
            try
            {
                // Same shape as GetQuestionByIdWithidxQuestion, but goes through qam for answers.
                return qam.GetAnswerByIdWithidxAnswer(id);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת תשובה לצורך עדכון התראות" + "\n\n" + ex.Message);
            }
        }
        #endregion

        #region  User
        public int SaveUser(User user)
        {
            try
            {
                // Returns the int from um.SaveUser untouched; any failure becomes a wrapped
                // Exception with the user-data error message.
                return um.SaveUser(user);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת נתוני משתמש" + "\n\n" + ex.Message);
            }
        }

        public User GetSingleUserByUsernameAndPassword(string username, string password)
        {
            try
            {
                // Username and password are forwarded exactly as received; nothing is trimmed or
                // transformed at this layer, so any processing of them happens in um.
                return um.GetSingleUserByUsernameAndPassword(username, password);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני משתמש" + "\n\n" + ex.Message);
            }
        }

        public bool SetDeviceAndConnectionForUser(string username, string deviceId, string connectionId)
        {
            try
            {
                // Stores a device id and a connection id against a username through um. The bool
                // comes straight from the manager, and errors reuse the user-data message.
                return um.SetDeviceAndConnectionForUser(username, deviceId, connectionId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני משתמש" + "\n\n" + ex.Message);
            }
        }

        public List<User> GetAllUsers(int? companyID)
        {
            try
            {
                // companyID is nullable and forwarded as is; how a null value is interpreted is
                // left to um.GetAllUsers.
                return um.GetAllUsers(companyID);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת משתמשים" + "\n\n" + ex.Message);
            }
        }

        public UsersAction[] GetAllUserActions()
        {
            try
            {
                // Returns um's array of user actions unchanged.
                return um.GetAllUserActions();
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת משתמשים" + "\n\n" + ex.Message);
            }
        }

        public int SaveUserAction(UsersAction userA)
        {
            try
            {
                // Reuses the error prefix of the user list and of GetAllUserActions, so the
                // wrapped message alone does not show that a save rather than a read failed.
                return um.SaveUserAction(userA);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת משתמשים" + "\n\n" + ex.Message);
            }
        }

        public User GetUserByUserID(int userId)
        {
            try
            {
                return um.GetUserByUserID(userId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני משתמש" + "\n\n" + ex.Message);
            }
        }

        public User GetUserByZalsatoCallUserID(string reshetCallUserId)
        {
            try
            {
                // The public name and the manager method differ: the reshetCallUserId string is
                // looked up through um.GetUserByReshetCallUserID.
                return um.GetUserByReshetCallUserID(reshetCallUserId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני משתמש" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region Call

        public List<ReleaseReason> GetReleaseReasons()
        {
            try
            {
                // Release reasons, and the RS reason types below, are both read through Callm and
                // returned without filtering.
                return Callm.GetReleaseReasons();
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת סיבות הפסקה" + "\n\n" + ex.Message);
            }
        }

        public List<RSReasonType> GetRSReasonTypes()
        {
            try
            {
                return Callm.GetRSReasonTypes();
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת סוגי הפסקה" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region  Customer

        /// <summary>
        /// קבלת נתוני לקוח לפי מספר טלפון
        /// </summary>
        /// <param name="Phone"></param>
        /// <returns></returns>
        public Customer GetCustomerByPhone(string Phone)
        {
            try
            {
                // Phone is forwarded as given; any normalisation of the number is left to cm.
                return cm.GetCustomerByPhone(Phone);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת נתוני לקוח לפי מספר טלפון" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת נתוני לקוח לפי מזהה רשתקול
        /// </summary>
        /// <param name="Tag"></param>
        /// <returns></returns>
        public Customer GetCustomerByTag(string Tag)
        {
            try
            {
                // Looks the customer up by the Tag string through cm and returns its result
                // unchanged.
                return cm.GetCustomerByTag(Tag);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת נתוני לקוח לפי מזהה רשתקול" + "\n\n" + ex.Message);
            }
        }
        /// <summary>
        /// קבלת קדימות ללקוח
        /// </summary>
        /// <param name="customerID"></param>
        /// <returns></returns>
        public int GetCustomerPriority(int customerID)
        {
            try
            {
                // Returns cm's priority value for customerID untouched.
                return cm.GetCustomerPriority(customerID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת קדימות ללקוח" + "\n\n" + ex.Message);
            }
        }


        public Customer CheckIfCustomerPhoneAlreadyExist(string phone)
        {
            // Unlike its neighbours this call has no try/catch, so any exception from cm reaches
            // the caller with its original type and stack.
            return cm.CheckIfCustomerPhoneAlreadyExist(phone);
        }

        public List<Customer> SearchCustomer(int SearchCode, string SearchParameter)
        {
            try
            {
                // SearchCode and SearchParameter go to cm unchanged. The NotActive variant below
                // passes the same pair to cm.SearchCustomerNotActive.
                return cm.SearchCustomer(SearchCode, SearchParameter);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בחיפוש לקוח" + "\n\n" + ex.Message);
            }
        }
        public List<Customer> SearchCustomerNotActive(int SearchCode, string SearchParameter)
        {
            try
            {
                return cm.SearchCustomerNotActive(SearchCode, SearchParameter);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בחיפוש לקוח" + "\n\n" + ex.Message);
            }
        }

        public Customer CheckIfCustomerNameExist(string CustomerName)
        {
            try
            {
                // Returns the Customer that cm finds for the name rather than a flag.
                return cm.CheckIfCustomerNameExist(CustomerName);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בבדיקת הימצאות לקוח" + "\n\n" + ex.Message);
            }
        }

        public Customer[] GetAllCustomers()
        {
            try
            {
                // Returns cm's full array; no paging or filtering is applied here.
                return cm.GetAllCustomers();
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוחות" + "\n\n" + ex.Message);
            }
        }

        public List<Customer> GetAllCustomersForDebits(int Month, int Year)
        {
            try
            {
                // Month and Year are passed through without range checks, so a value such as month
                // 13 reaches cm unchanged.
                return cm.GetAllCustomersForDebits(Month, Year);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוחות" + "\n\n" + ex.Message);
            }
        }
        public List<Customer> GetAllCustomersForDebitsFull(int Month, int Year, int CustomerIDLast)
        {
            try
            {
                // Adds CustomerIDLast to the month and year. Like the lastID parameters elsewhere,
                // it is forwarded untouched and interpreted by cm.
                return cm.GetAllCustomersForDebitsFull(Month, Year, CustomerIDLast);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוחות" + "\n\n" + ex.Message);
            }
        }

        public Customer GetSingleCustomerDetails(int CustomerId)
        {
            try
            {
                return cm.GetSingleCustomerDetails(CustomerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוח" + "\n\n" + ex.Message);
            }
        }
        public Customer GetSingleCustomerDetailsNotActive(int CustomerId)
        {
            try
            {
                // The active and not-active single-customer lookups share one error message, so a
                // failure text does not tell which variant was called.
                return cm.GetSingleCustomerDetailsNotActive(CustomerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוח" + "\n\n" + ex.Message);
            }
        }

        public string GetSubnumberIsactive(string SubscriberNum)
        {
            try
            {
                // Returns cm's string for the subscriber number directly; its format is defined by
                // cm.
                return cm.GetSubnumberIsactive(SubscriberNum);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוח" + "\n\n" + ex.Message);
            }
        }

        public void SetCustomersReturnService(int CustomerID, DateTime StartService, string SubscriberNum)
        {
            // There is no error wrapping: exceptions from cm.SetCustomersReturnService surface
            // with their original type.
            cm.SetCustomersReturnService(CustomerID, StartService, SubscriberNum);
        }
        public Customer GetCustomerCallScripts_ByCustomerId(int CustomerId)
        {
            try
            {
                return cm.GetCustomerCallScripts_ByCustomerId(CustomerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת תסריט שיחה של לקוח" + "\n\n" + ex.Message);
            }
        }

        public Contact[] GetDepartmentContacts(int CustomerId)
        {
            try
            {
                // Served by dm although it sits among the customer methods; CustomerId is passed
                // to dm.GetDepartmentContacts.
                return dm.GetDepartmentContacts(CustomerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת אנשי קשר של מחלקה" + "\n\n" + ex.Message);
            }
        }

        public List<Contact> GetAllContactsForDashBoard(int customerId, bool IsActiveNow)
        {
            try
            {
                // IsActiveNow is forwarded unchanged to conm along with customerId.
                return conm.GetAllContactsForDashBoard(customerId, IsActiveNow);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת אנשי קשר של לקוח" + "\n\n" + ex.Message);
            }
        }
        public void SetContactsTemporaryAvailabilityForDashBoard(int ContactID, int TemporaryAvailability)
        {
            try
            {
                // TemporaryAvailability is an int passed straight to conm, which defines the
                // allowed values. The error message is the same one the contact lookups use.
                conm.SetContactsTemporaryAvailabilityForDashBoard(ContactID, TemporaryAvailability);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת אנשי קשר של לקוח" + "\n\n" + ex.Message);
            }
        }
        public CustomerCallsMessagesManager[] GetCallsDescriptionByCustomerIDForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {

            try
            {
                // Dashboard call descriptions come from Callm for the FromDateTime to ToDateTime
                // window; the error text is shared with the contact methods above.
                return Callm.GetCallsDescriptionByCustomerIDForDashBoard(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת אנשי קשר של לקוח" + "\n\n" + ex.Message);
            }
        }
        public GeneralListItems[] GetNotAvailabityReasons()
        {
            // The two list getters and SetContactAvailabilityFromMobile below have no try/catch,
            // so conm's exceptions pass through unchanged.
            return conm.GetNotAvailabityReasons(); 
        }
        public GeneralListItems[] GetNotAvailabityTimeIntervals()
        {
            return conm.GetNotAvailabityTimeIntervals();
        }
        public void SetContactAvailabilityFromMobile(int user_id, int ReasonID, int TimeIntervalID, bool IsAvailabity)
        {
            // Nothing here ties ReasonID or TimeIntervalID to the lists above; conm receives them
            // as given, together with user_id and IsAvailabity.
            conm.SetContactAvailabilityFromMobile(user_id, ReasonID, TimeIntervalID, IsAvailabity);

        }

        /// <summary>
        /// קבלת דוח לפי טפסים ומחלקות ללקוח מ-DashBoard
        /// </summary>
        /// <param name="CustomerID">מזהה לקוח</param>
        /// <param name="FromDateTime">מתאריך</param>
        /// <param name="ToDateTime">עד תאריך</param>
        /// <returns></returns>
        public Dashbord[] GetCountFormsForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                // Unlike most methods, this one and GetCountCallsForDashBoard keep the original
                // exception as InnerException, so its type and stack trace stay available to the
                // caller.
                return Callm.GetCountFormsForDashBoard(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת נתוני תרשים לפי טפסים מ-DashBoard", ex);
            }
        }

        public Dashbord[] GetCountCallsForDashBoard(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                return Callm.GetCountCallsForDashBoard(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת נתוני תרשים לפי שיחות מ-DashBoard", ex);
            }
        }

        public Department[] GetCustomersDetailsAndSetting_ByCustomerId(int CustomerId)
        {
            try
            {
                return cm.GetCustomersDetailsAndSetting_ByCustomerId(CustomerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת נתוני לקוח (מחלקות,קטגוריות,טפסים))" + "\n\n" + ex.Message);
            }
        }

        public Warning[] GetWarningsByCustomerId(int CustomerId)
        {
            try
            {
                // Warnings are read through cm here, while saving and deleting warnings go through
                // wm further down.
                return cm.GetWarningsByCustomerId(CustomerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת הערות ללקוח" + "\n\n" + ex.Message);
            }
        }

        public Customer GetCustomerPayWay(int CustomerID)
        {
            try
            {
                // Payment-method data comes back inside a Customer object from cm.
                return cm.GetCustomerPayWay(CustomerID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת אמצעי תשלום ללקוח" + "\n\n" + ex.Message);
            }
        }

        public Customer GetCustomerProducts(int CustomerID)
        {
            try
            {
                return cm.GetCustomerProducts(CustomerID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת מחירון לקוח" + "\n\n" + ex.Message);
            }
        }

        public int SaveCustomer(Customer c)
        {
            try
            {
                // Returns the int from cm.SaveCustomer directly; on failure only the message text
                // of the original is kept.
                return cm.SaveCustomer(c);
            }
            catch (Exception ex)
            {
                throw new Exception("שמירת נתוני לקוח נכשלה" + "\n\n" + ex.Message);
            }
        }

        public CreditCardTokenResponse GetCreditCardToken(string creditCardNumber, string creditCardExpiryDate, int? CompanyID = null)
        {
            try
            {
                // Card number and expiry go to cm together with the optional CompanyID, which is
                // null when omitted. The response object is returned as is, and the error text
                // reuses the customer-save message.
                CreditCardTokenResponse response = cm.GetCreditCardToken(creditCardNumber, creditCardExpiryDate, CompanyID);
                return response;
            }
            catch (Exception ex)
            {
                throw new Exception("שמירת נתוני לקוח נכשלה" + "\n\n" + ex.Message);
            }
        }

        public int GetDistributionCount(int CustomerID)
        {
            // This method, GetAreaCodes and the two default-department lookups below have no
            // try/catch, so cm's exceptions reach the caller directly.
            return cm.GetDistributionCount(CustomerID);
        }

        public AreaCode[] GetAreaCodes()
        {
            return cm.GetAreaCodes();
        }

        public Customer GetCustomerDetailsAndCallScriptByDefault(int CustomerID, int DefaultDepartmentID)
        {
            return cm.GetCustomerDetailsAndCallScriptByDefault(CustomerID, DefaultDepartmentID);
        }

        public CallScript[] GetCustomerScriptsByDepartmentID(int CustomerID, int DefaultDepartmentID)
        {
            return cm.GetCustomerScriptsByDepartmentID(CustomerID, DefaultDepartmentID);
        }

        /// <summary>
        /// שמירת תסריט שיחה
        /// </summary>
        /// <returns></returns>
        public int SaveCallScriptNew(CallScript cs, bool CreateNewCallScript, string TypeAction, int CustomerID)
        {
            try
            {
                // All four arguments go to csm.SaveCallScript, whose name differs from the public
                // one. CreateNewCallScript and TypeAction are interpreted by csm and are not
                // checked here.
                return csm.SaveCallScript(cs, CreateNewCallScript, TypeAction, CustomerID);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת תסריט שיחה" + "\n\n" + ex.Message);
            }
        }

        public bool CheckIfCallScriptHaveCalls(int CallScriptID)
        {
            try
            {
                // The bool comes straight from csm; errors are wrapped with a Hebrew message about
                // the call check.
                return csm.CheckIfCallScriptHaveCalls(CallScriptID);
            }
            catch (Exception ex)
            {
                throw new Exception("בדיקת שיחות בתסריט שיחה - נכשלה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת תסריט שיחה לטופס
        /// </summary>
        /// <returns></returns>
        public CallScript GetCallScriptByForm(Sheet f)
        {
            try
            {
                // Takes a whole Sheet. GetCallScriptByFormID below does the lookup from an id
                // instead, and both use the same error message.
                return csm.GetCallScriptByForm(f);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת תסריט שיחה לטופס" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת תסריט שיחה לטופס לפי מזהה טופס
        /// </summary>
        /// <returns></returns>
        public CallScript GetCallScriptByFormID(int FormID)
        {
            try
            {
                return csm.GetCallScriptByFormID(FormID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת תסריט שיחה לטופס" + "\n\n" + ex.Message);
            }
        }

        public CallScript[] GetAllHistoryCallScriptsByFormID(int FormID)
        {
            try
            {
                // Returns every historical script csm holds for FormID, in the order csm supplies.
                return csm.GetAllHistoryCallScriptsByFormID(FormID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת תסריטים היסטוריים" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// הפעלת תסריט שיחה לפי מזהה תסריט
        /// </summary>
        /// <returns></returns>
        public void ActiveCallscriptByCallScriptID(int csID)
        {
            try
            {
                // Activation of csID is done entirely inside csm; this method touches no other
                // script.
                csm.ActiveCallscriptByCallScriptID(csID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה באקטיבציית תסריט " + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// מחיקת תסריט שיחה לפי מזהה טופס
        /// </summary>
        /// <returns></returns>
        public void DeleteCallScriptByFormID(int FormID)
        {
            try
            {
                // Deletes by form id, not by script id; any effect on the form's other scripts is
                // decided by csm.
                csm.DeleteCallScriptByFormID(FormID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה במחיקת תסריט " + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת טופס+תסריט שיחה
        /// </summary>
        /// <returns></returns>
        public Sheet GetFormWithCallScriptByForm(int ID)
        {
            try
            {
                // The public name ends in ByForm, but it takes an int id and calls
                // fm.GetFormWithCallScriptByFormID, returning the Sheet with its call script.
                return fm.GetFormWithCallScriptByFormID(ID);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת טופס+תסריט שיחה" + "\n\n" + ex.Message);
            }
        }

        public CallScriptTemplate GetCallScriptTemplate(int CsTemlateID)
        {
            // The three template methods have no try/catch; exceptions from cstm surface
            // unchanged.
            return cstm.GetCallScriptTemplate(CsTemlateID);
        }

        public int SaveCallScriptTemplate(CallScriptTemplate cst)
        {
            return cstm.SaveCallScriptTemplate(cst);
        }

        public List<CallScriptTemplate> GetAllGetCallScriptTemplate()
        {
            return cstm.GetAllGetCallScriptTemplate();
        }

        #endregion

        #region  ContactAvailability
        /// <summary>
        /// קבלת נתוני זמינות איש קשר
        /// </summary>
        /// <param name="ContactID"></param>
        /// <returns></returns>
        public ContactAvailability[] GetContactAvailability_ByContactId(int ContactID)
        {
            try
            {
                return conm.GetContactAvailability_ByContactId(ContactID);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת נתוני זמינות איש קשר נכשלה" + "\n\n" + ex.Message);
            }
        }
        #endregion

        #region  Contact
        public Contact[] GetAvailableContacts_ByDepartmentID(int DepartmentId)
        {
            try
            {
                // Department-level availability goes through conm with DepartmentId. The
                // customer-level pair below differs only in the conm method called and the error
                // text.
                return conm.GetAvailableContacts_ByDepartmentID(DepartmentId);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת אנשי קשר זמינים ללקוח נכשלה" + "\n\n" + ex.Message);
            }
        }
        public Contact[] GetAvailableContacts_ToCustomer(int customerId)
        {
            try
            {
                return conm.GetAvailableContacts_ToCustomer(customerId);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת אנשי קשר זמינים ללקוח נכשלה" + "\n\n" + ex.Message);
            }
        }
        public Contact[] GetUnAvailableContacts_ToCustomer(int customerId)
        {
            try
            {
                return conm.GetUnAvailableContacts_ToCustomer(customerId);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת אנשי קשר לא זמינים ללקוח נכשלה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// שמירת נתוני איש קשר
        /// </summary>
        /// <param name="c"></param>
        /// <returns>מחזיר מזהה איש קשר</returns>
        public int SaveContact(Contact c)
        {
            try
            {
                return conm.SaveContact(c);
            }
            catch (Exception ex)
            {
                throw new Exception("שמירת נתוני איש קשר - נכשלה" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region  Warnings

        public void SaveMultiWarnings(Warning[] w)
        {
            try
            {
                // The whole Warning array goes to wm in one call, and any per-item handling
                // happens inside wm.
                wm.SaveMultiWarnings(w);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת הערות ללקוח" + "\n\n" + ex.Message);
            }
        }


        public void SetWarnings(int CustomerId)
        {
            // Unlike the other warning methods, this one has no error wrapping.
            wm.SetWarnings(CustomerId);
        }
        public void DeleteWarningByTypeAndID(int type, int id)
        {
            try
            {
                // type and id are passed to wm as given; which type values are valid is defined by
                // wm.
                wm.DeleteWarningByTypeAndID(type, id);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה במחיקת התראות" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region Department
        public Department CheckIfDepartmentPhoneAlreadyExist(int CustomerID, string phone)
        {
            // Returns the Department that dm finds for CustomerID and phone, and lets exceptions
            // through unwrapped.
            return dm.CheckIfDepartmentPhoneAlreadyExist(CustomerID, phone);
        }

        /// <summary>
        /// קבלת פרטי מחלקה
        /// </summary>
        /// <returns></returns>
        public Department GetDepartmentDetails(int DepartmentID)
        {
            try
            {
                return dm.GetDepartmentDetails(DepartmentID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת פרטי מחלקה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// קבלת קבצי מחלקה
        /// </summary>
        /// <returns></returns>
        public Department GetDepartmentFilesByDepartmentID(int DepartmentID)
        {
            try
            {
                return dm.GetDepartmentFilesByDepartmentID(DepartmentID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת קבצי מחלקה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// שמירת קבצי מחלקה
        /// </summary>
        /// <returns></returns>
        public Department SaveDepartmentFiles(Department d)
        {
            try
            {
                // Returns whatever Department dm.SaveDepartmentFiles yields after saving d.
                return dm.SaveDepartmentFiles(d);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת קבצי מחלקה" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region Calls

        public Call GetCallsByID(int CallID)
        {
            try
            {
                return Callm.GetCallsByID(CallID);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת שיחה נכשלה" + "\n\n" + ex.Message);
            }
        }

        public Call[] GetCallsByCustomer(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                // Returns one customer's calls within the FromDateTime to ToDateTime range, as an
                // array from Callm.
                return Callm.GetCallsByCustomer(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת שיחות ללקוח נכשלה" + "\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// A save failure never reaches the caller. A failed Callm.SaveCall is logged, the call is
        /// written to a file as a fallback, and the method returns the ID already on CurrentCall
        /// instead of a stored id.
        /// </summary>
        public int SaveCall(Call CurrentCall)
        {
            try
            {
                int CallId = 0;
                // The inner try logs the first failure with the "1" tag and then rethrows it with
                // throw;, which hands the same exception object to the outer catch.
                try
                {
                    CallId = Callm.SaveCall(CurrentCall);
                }
                catch (Exception ex)
                {
                    // A SqlProviders object is built on the spot against the SqlBrimenex
                    // connection string, and sp_set_logs receives a single @mess_desc text.
                    SqlProviders sqlp = new SqlProviders();
                    sqlp.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
                    System.Collections.Specialized.ListDictionary p = new System.Collections.Specialized.ListDictionary();
                    // The text is built as ";ex.Message=" plus the message, followed by
                    // ";ex.InnerException=" and the inner exception's ToString when there is one.
                    string innerMessage = ";ex.Message=";
                    if (ex.Message != null)
                        innerMessage = innerMessage + ex.Message;
                    if (ex.InnerException != null)
                        innerMessage = innerMessage + ";ex.InnerException=" + ex.InnerException.ToString();
                    // Example: a call with ID 57 that fails with message "timeout" and no inner
                    // exception is logged as "SaveCall 1 Error:CallID=57;ex.Message=timeout".
                    p.Add("@mess_desc", "SaveCall 1 Error:CallID=" + CurrentCall.ID.ToString() + innerMessage);
                    sqlp.LoadFromSql("sp_set_logs", p);
                    // If sp_set_logs itself throws above, that exception replaces the original one
                    // in the outer catch.
                    throw;
                }
                // Reached only when Callm.SaveCall succeeded; CallId is then the manager's result.
                return CallId;
            }
            catch (Exception ex)
            {
                // The outer catch handles both the rethrown save failure and any failure of the
                // logging above. Its SqlProviders and parameter list are separate from the inner
                // ones.
                SqlProviders sqlp = new SqlProviders();
                sqlp.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
                System.Collections.Specialized.ListDictionary p = new System.Collections.Specialized.ListDictionary();
                string innerMessage = ";ex.Message=";

                #region Generate Json String And Save Call To File
                try
                {
                    // As a fallback the call is persisted through Callm.SaveCallToFile; a failure
                    // here is logged and does not stop the method.
                    Callm.SaveCallToFile(CurrentCall);
                }
                catch (Exception ex1)
                {
                    if (ex1.Message != null)
                        innerMessage = innerMessage + ex1.Message;
                    if (ex1.InnerException != null)
                        innerMessage = innerMessage + ";ex.InnerException=" + ex1.InnerException.ToString();
                    // This row carries the "SaveCall SaveCallToFile Error" tag; innerMessage keeps
                    // the file error text and is reused below.
                    p.Add("@mess_desc", "SaveCall SaveCallToFile Error:CallID=" + CurrentCall.ID.ToString() + innerMessage);
                    sqlp.LoadFromSql("sp_set_logs", p);
                }
                #endregion

                // A fresh ListDictionary is needed because p may already hold @mess_desc from the
                // file-error row, and ListDictionary.Add rejects a duplicate key.
                p = new System.Collections.Specialized.ListDictionary();

                // innerMessage is not reset, so after a file failure the final text runs on from
                // it. Example: file error "disk" followed by save error "timeout" gives
                // ";ex.Message=disktimeout".
                if (ex.Message != null)
                    innerMessage = innerMessage + ex.Message;
                if (ex.InnerException != null)
                    innerMessage = innerMessage + ";ex.InnerException=" + ex.InnerException.ToString();
                p.Add("@mess_desc", "SaveCall Error:CallID=" + CurrentCall.ID.ToString() + innerMessage);
                sqlp.LoadFromSql("sp_set_logs", p);

                // Returns the ID the caller passed in, so on this path the caller gets a value
                // rather than an exception.
                return CurrentCall.ID;
            }
        }

        /// <summary>
        /// Failure handling is the same as in SaveCall. withSMS is passed through to
        /// Callm.SaveCall2, and every log tag starts with "SaveCall2" so its rows can be told
        /// apart.
        /// </summary>
        public int SaveCall2(Call CurrentCall, bool withSMS)
        {
            try
            {
                int CallId = 0;
                try
                {
                    CallId = Callm.SaveCall2(CurrentCall, withSMS);
                }
                catch (Exception ex)
                {
                    SqlProviders sqlp = new SqlProviders();
                    sqlp.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
                    System.Collections.Specialized.ListDictionary p = new System.Collections.Specialized.ListDictionary();
                    string innerMessage = ";ex.Message=";
                    if (ex.Message != null)
                        innerMessage = innerMessage + ex.Message;
                    if (ex.InnerException != null)
                        innerMessage = innerMessage + ";ex.InnerException=" + ex.InnerException.ToString();
                    p.Add("@mess_desc", "SaveCall2 1 Error:CallID=" + CurrentCall.ID.ToString() + innerMessage);
                    sqlp.LoadFromSql("sp_set_logs", p);
                    throw;
                }
                return CallId;
            }
            catch (Exception ex)
            {
                SqlProviders sqlp = new SqlProviders();
                sqlp.RawConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
                System.Collections.Specialized.ListDictionary p = new System.Collections.Specialized.ListDictionary();
                string innerMessage = ";ex.Message=";

                #region SaveCallToFile
                try
                {
                    // Falls back to the same SaveCallToFile that SaveCall uses; withSMS is not
                    // passed to it.
                    Callm.SaveCallToFile(CurrentCall);
                }
                catch (Exception ex1)
                {
                    if (ex1.Message != null)
                        innerMessage = innerMessage + ex1.Message;
                    if (ex1.InnerException != null)
                        innerMessage = innerMessage + ";ex.InnerException=" + ex1.InnerException.ToString();
                    p.Add("@mess_desc", "SaveCall2 SaveCallToFile Error:CallID=" + CurrentCall.ID.ToString() + innerMessage);
                    sqlp.LoadFromSql("sp_set_logs", p);
                }
                #endregion

                p = new System.Collections.Specialized.ListDictionary();

                if (ex.Message != null)
                    innerMessage = innerMessage + ex.Message;
                if (ex.InnerException != null)
                    innerMessage = innerMessage + ";ex.InnerException=" + ex.InnerException.ToString();
                p.Add("@mess_desc", "SaveCall2 Error:CallID=" + CurrentCall.ID.ToString() + innerMessage);
                sqlp.LoadFromSql("sp_set_logs", p);

                return CurrentCall.ID;
            }
        }

        public CustomerCallsMessagesManager[] GetCallsMessagesByDepartmentID(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                // The department-level message report comes from Callm for the date window; the
                // customer-level version below differs only in its key and error text.
                return Callm.GetCallsMessagesByDepartmentID(DepartmentID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת דוח הודעות למחלקה נכשלה" + "\n\n" + ex.Message);
            }
        }

        public CustomerCallsMessagesManager[] GetCallsMessagesByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                return Callm.GetCallsMessagesByCustomerID(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת דוח הודעות ללקוח נכשלה" + "\n\n" + ex.Message);
            }
        }

        public CustomerCallsMessagesManager[] GetCallsDescriptionByDepartmentID(int DepartmentID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                // Returns descriptions rather than messages, by department; the ByCustomerID
                // variant follows.
                return Callm.GetCallsDescriptionByDepartmentID(DepartmentID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת דוח הודעות למחלקה נכשלה" + "\n\n" + ex.Message);
            }
        }

        public CustomerCallsMessagesManager[] GetCallsDescriptionByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                return Callm.GetCallsDescriptionByCustomerID(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת דוח הודעות למנוי נכשלה" + "\n\n" + ex.Message);
            }
        }

        public string GetCallDescriptionToSMS(string xml)
        {
            try
            {
                // Each of the three GetCallDescriptionTo* methods hands the same xml string to
                // Callm and returns the rendering it produces: SMS text, HTML or a plain string.
                return Callm.GetCallDescriptionToSMS(xml);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת XML ל-SMS" + "\n\n" + ex.Message);
            }
        }

        public string GetCallDescriptionToHtml(string xml)
        {
            try
            {
                return Callm.GetCallDescriptionToHtml(xml);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת XML ל-HTML" + "\n\n" + ex.Message);
            }
        }
        public string GetCallDescriptionToString(string xml)
        {
            try
            {
                return Callm.GetCallDescriptionToString(xml);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת XML ל-string" + "\n\n" + ex.Message);
            }
        }

        public void GenerateXmlStringToCallIsNotClose(int CallID)
        {
            try
            {
                // The wrapper message names the method, then a colon and the original message,
                // without the two newlines used elsewhere.
                Callm.GenerateXmlStringToCallIsNotClose(CallID);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת GenerateXmlStringToCallIsNotClose():" + ex.Message);
            }
        }

        public CallActionStatus[] GetCallActionStatus()
        {
            // The status and reason lookups, and SetCallsIsdone below, have no try/catch; Callm's
            // exceptions pass through as thrown.
            return Callm.GetCallActionStatus();
        }

        public ReasonsNoDistribution[] GetReasonsNoDistribution()
        {
            return Callm.GetReasonsNoDistribution();

        }
        public ReasonsNoBilling[] GetReasonsNoBilling()
        {
            return Callm.GetReasonsNoBilling();

        }

        public void SetCallsIsdone(int CallID, bool IsDone)
        {
            // Callm writes IsDone for CallID as given, so this one method both sets and clears the
            // flag.
            Callm.SetCallsIsdone(CallID, IsDone);
        }
        #endregion

        #region Emergency

        public EmergencyMessage[] GetEmergencyProcedureByDepartmentID(int DepartmentID)
        {
            try
            {
                // The emergency methods pass the original exception as InnerException, so its
                // stack trace survives the wrapping.
                return em.GetEmergencyProcedureByDepartmentID(DepartmentID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת נוהל דחוף", ex);
            }
        }

        public int SaveEmergncyProcedure(EmergencyMessage emsg)
        {
            try
            {
                return em.SaveEmergncyProcedure(emsg);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת נוהל דחוף", ex);
            }
        }

        public bool CheckIfEmergencyContactAlreadyExist(int departmentID, string EmergencyContactName)
        {
            // Checks an emergency contact name within one department; with no try/catch, em's
            // exceptions pass straight through.
            return em.CheckIfEmergencyContactAlreadyExist(departmentID, EmergencyContactName);
        }

        public int SaveEmergncyContact(EmergencyContact emc)
        {
            try
            {
                return em.SaveEmergncyContact(emc);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת איש קשר לנוהל דחוף", ex);
            }
        }

        public Call[] GetEmergencyCallsInTreatment()
        {
            try
            {
                // Takes no filter; em decides which emergency calls count as still in treatment.
                return em.GetEmergencyCallsInTreatment();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת שיחות נוהל דחוף שלא טופלו", ex);
            }
        }

        public void SaveDepartmentEmergencyMessages(EmergencyMessage[] EmArr)
        {
            try
            {
                // Saves the whole array in one em call. Unlike the other emergency methods, it
                // keeps only the message text of a failure.
                em.SaveDepartmentEmergencyMessages(EmArr);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת נהלים דחופים למחלקה" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region Bundle
        public Bundle[] GetAllBundles()
        {
            try
            {
                // The bundle, product and bundle-product methods all keep the original exception
                // as InnerException.
                return bm.GetAllBundles();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת חבילות", ex);
            }
        }
        public Bundle GetBundleByID(int BundleID)
        {
            try
            {
                return bm.GetBundleByID(BundleID);
            }
            catch (Exception ex)
            {
                throw new Exception("השגיאה בקבלת רשימת חבילהv", ex);
            }
        }
        public void SaveBundle(Bundle[] BundleArr)
        {
            try
            {
                // Takes an array, so one call to bm saves several bundles; per-item order and
                // rules are decided by bm.
                bm.SaveBundle(BundleArr);
            }
            catch (Exception ex)
            {
                throw new Exception("השגיאה בשמירת חבילהv", ex);
            }
        }
        #endregion

        #region Products
        public Product[] GetAllProducts()
        {
            try
            {
                return pm.GetAllProducts();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת מוצרים", ex);
            }
        }

        public Product GetProductByID(int ProductID)
        {
            try
            {
                return pm.GetProductByID(ProductID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבל מוצר", ex);
            }
        }

        public void SaveProduct(Product[] ProductsArr)
        {
            try
            {
                // Uses the same array form as SaveBundle, handled by pm.
                pm.SaveProduct(ProductsArr);
            }
            catch (Exception ex)
            {
                throw new Exception("השגיאה בשמירת מוצר", ex);
            }
        }
        #endregion

        #region BundleProducts
        public BundleProduct[] GetBundleProductsByBundleID(int BundleID)
        {
            try
            {
                return bpm.GetBundleProductsByBundleID(BundleID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת מוצרים לחבילה", ex);
            }
        }

        public void SaveBundleProducts(BundleProduct[] BundleProd)
        {
            try
            {
                bpm.SaveBundleProducts(BundleProd);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת מוצרים לחבילה", ex);
            }
        }
        #endregion

        #region CustomerProducts
        public void SaveCustomerProducts(CustomerProduct[] cp)
        {
            try
            {
                cpm.SaveCustomerProducts(cp);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת מוצרים בהוספת מוצר ללקוח", ex);
            }
        }

        public void SaveCustomerProductsFromDashBoard(int CustomerID, int ProductID, float DataValue, int ProductDataType, DateTime StartDate)
        {
            try
            {
                // DataValue is a float and ProductDataType an int code; both are forwarded to cpm
                // with StartDate, and cpm defines what they mean.
                cpm.SaveCustomerProductsFromDashBoard(CustomerID, ProductID, DataValue, ProductDataType, StartDate);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת מוצרים בהוספת מוצר ללקוח מ-DashBoard", ex);
            }
        }

        public DataTable GetCustomerProductFree(int CustomerID)
        {
            // The free-product methods return raw DataTables and have no try/catch.
            return cpm.GetCustomerProductFree(CustomerID);
        }

        public int SetCustomerProductFree(int free_product_id, int customer_product_id, DateTime free_start_date, DateTime free_end_date, string type_action, int free_type_id)
        {
            // type_action is passed to cpm along with the ids, free_type_id and the
            // free_start_date to free_end_date range; the int result is returned unchanged.
            return cpm.SetCustomerProductFree(free_product_id, customer_product_id, free_start_date, free_end_date, type_action, free_type_id);
        }

        public DataTable GetCustomerProductFreeHistory(int CustomerID)
        {
            return cpm.GetCustomerProductFreeHistory(CustomerID);
        }

        #endregion

        #region CustomerDistribution
        public List<CustomerDistributionByQuestion> GetListCustomerDistributionByQuestion(int customerID)
        {
            try
            {
                return dism.GetListCustomerDistributionByQuestion(customerID);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בקבלת רשימת הפצות לפי תשובה" + "\n\n" + ex.Message);
            }
        }

        public bool DeleteCustomerDistributionByQuestion(int customerId)
        {
            try
            {
                // Deletes by customerId and returns dism's bool as is.
                return dism.DeleteCustomerDistributionByQuestion(customerId);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה במחיקת רשימת הפצות לפי תשובה" + "\n\n" + ex.Message);
            }
        }

        public List<CustomerDistributionByQuestion> SaveCustomerDistributionByQuestion(List<CustomerDistributionByQuestion> distributionByQuestionList, int customerID)
        {
            try
            {
                // Returns whatever list dism.SaveCustomerDistributionByQuestion produces for
                // customerID.
                return dism.SaveCustomerDistributionByQuestion(distributionByQuestionList, customerID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת פרטי הפצה", ex);
            }
        }

        public CustomerDistribution GetDistributioByID(int DistributionID)
        {
            try
            {
                return dism.GetDistributioByID(DistributionID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת פרטי הפצה", ex);
            }
        }

        public void SaveDistribution(CustomerDistribution CusDis)
        {
            try
            {
                dism.SaveDistribution(CusDis);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת פרטי הפצה", ex);
            }
        }

        public DataTable GetMessagesEmailDistribution()
        {
            // The e-mail distribution message pair has no error wrapping; title, body and
            // is_active go to dism unchanged.
            return dism.GetMessagesEmailDistribution();
        }

        public void SetMessagesEmailDistribution(string title, string body, bool is_active)
        {
            dism.SetMessagesEmailDistribution(title, body, is_active);
        }

        public List<CustomerDistribution> GetAllDistributionByCustomerID(int CutomerID)
        {
            try
            {
                return dism.GetAllDistributionByCustomerID(CutomerID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת הפצות ללקוח", ex);
            }
        }

        public bool SetHoursReporting2User(int userId, int? meckanoWorkerTag, bool isOut, string userName)
        {
            try
            {
                // The time-entry methods sit in this region but use timeEntryManager. userId, the
                // nullable meckanoWorkerTag, isOut and userName are passed unchanged, and its bool
                // is returned.
                return timeEntryManager.SetHoursReporting2User(userId, meckanoWorkerTag, isOut, userName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool SetBreakHours2User(int userID, int? meckanoWorkerTag, bool onBreak, string userName)
        {
            try
            {
                // Same shape as SetHoursReporting2User, with onBreak in place of isOut.
                return timeEntryManager.SetBreakHours2User(userID, meckanoWorkerTag, onBreak, userName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public int? GetOpenTimeEntry2User(int userID)
        {
            try
            {
                // Returns a nullable int from timeEntryManager, so a null passes through as is.
                return timeEntryManager.GetOpenTimeEntry2User(userID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בהצגת נוכחות לעובד", ex);
            }
        }

        public DateTime? GetTimeEntry2User(int userID)
        {
            try
            {
                // Returns a nullable DateTime for userID from timeEntryManager, sharing its error
                // message with GetOpenTimeEntry2User.
                return timeEntryManager.GetTimeEntry2User(userID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בהצגת נוכחות לעובד", ex);
            }
        }
        #endregion

        #region Distribution
        /// <summary>
        /// A batch entry point that reports success as a bool. It returns true once dism finishes,
        /// or false after logging the failure to the Windows event log under event id 99.
        /// </summary>
        public bool StartDistributionProccess()
        {
            try
            {
                dism.StartDistributionProccess();
                return true;
            }
            catch (Exception e)
            {
                // Unlike the two processes below, this event-log write has no guard of its own, so
                // an exception while writing the entry propagates out of the method.
                System.Diagnostics.EventLog.WriteEntry("BrimeNex-Source", "Distribution Proccess Fail.\n\n" + e.Message + "\n\n" + e.InnerException, EventLogEntryType.Error, 99);
                return false;
            }
        }

        public bool StartDistributionProccessForExel()
        {
            try
            {
                dism.StartDistributionProccessForExel();
                return true;
            }
            catch (Exception e)
            {
                // The log write has its own empty catch, so a failure to write the event entry
                // still ends in false rather than an exception.
                try
                {
                    System.Diagnostics.EventLog.WriteEntry("BrimeNex-Source", "Distribution For Exel Proccess Fail.\n\n" + e.Message + "\n\n" + e.InnerException, EventLogEntryType.Error, 99);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        public bool StartDistributionProccessMonthly()
        {
            try
            {
                dism.StartDistributionProccessMonthly();
                return true;
            }
            catch (Exception e)
            {
                try
                {
                    System.Diagnostics.EventLog.WriteEntry("BrimeNex-Source", "Distribution For Exel Monthly Proccess Fail.\n\n" + e.Message + "\n\n" + e.InnerException, EventLogEntryType.Error, 99);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        public bool SendSMS_Call(CustomerDistribution[] To, Call CallMessage)
        {
            try
            {
                // Passes the recipient distributions and the call to dcm and returns dcm's bool.
                // Exceptions are wrapped with the original kept as InnerException.
                return dcm.SendSMS_Call(To, CallMessage);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשליחת SMS ללקוח", ex);
            }
        }
        #endregion

        #region VipContact
        public Customer GetVipContactsByCustomerID(int CustomerID)
        {
            try
            {
                return vipm.GetVipContactsByCustomerID(CustomerID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת אנשי VIP ללקוח", ex);
            }
        }

        public EasyRun_CustomerVipContact[] GetVipContactsAnswer()
        {
            try
            {
                return vipm.GetVipContactsAnswer();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת פתיח VIP ללקוח", ex);
            }
        }

        public sp_get_customerDescription_Result[] GetCustomerDescription()
        {
            try
            {
                // Returns rows of the stored-procedure result type
                // sp_get_customerDescription_Result straight from vipm.
                return vipm.GetCustomerDescription();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת פתיח ללקוח", ex);
            }
        }
        #endregion

        #region Queue
        public ContactMessagesQueue GetContacQueueMessageByID(int ContactMsgID)
        {
            try
            {
                return QueueM.GetContacQueueMessageByID(ContactMsgID);
            }
            catch (Exception ex)
            {
                // The catch logs and does not rethrow, so execution falls through to return null.
                EventLog.WriteEntry("BrimeNex-Source", "שגיאה בקבלת הודעה לשליחה(איש קשר))\n" + ex.Message + "\n" + ex.InnerException, EventLogEntryType.Error, 99);
            }
            // Reached only after a logged failure, since a successful lookup returns from inside
            // try; callers get null for any failure.
            return null;
        }

        public void UpdateContacMessageStatus(ContactMessagesQueue ContactMsgQueue)
        {
            try
            {
                QueueM.UpdateContacMessageStatus(ContactMsgQueue);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("BrimeNex-Source", "שגיאה בשמירת עדכון שליחת הודעה\n" + ex.Message + "\n" + ex.InnerException, EventLogEntryType.Error, 99);
                // Here the failure is logged and then rethrown with throw;, so the caller still
                // sees the original exception.
                throw;
            }
        }

        public void SaveSingelMessage(MessagesQueue msg, bool IsOnline)
        {
            try
            {
                QueueM.SaveSingelMessage(msg, IsOnline);
            }
            catch (Exception ex)
            {
                // The wrapped message carries the original message and inner exception text, but
                // not the exception object.
                throw new Exception("שגיאה בשמירת הודעות לשליחה (Singel)\n" + ex.Message + "\n" + ex.InnerException);
            }

        }
        public void SaveMultiMessage(List<MessagesQueue> msgs, bool IsOnline)
        {
            try
            {
                // IsOnline is forwarded together with the whole list in one call to QueueM.
                QueueM.SaveMultiMessage(msgs, IsOnline);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת הודעות לשליחה (multi)\n" + ex.Message + "\n" + ex.InnerException);
            }
        }
        #endregion

        #region NewLead
        public int SaveLead(lead NewLead)
        {
            try
            {
                return leadMan.SaveLead(NewLead);
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בשמירת ליד", ex);
            }
        }

        public lead[] GetAllLeads()
        {
            try
            {
                return leadMan.GetAllLeads();
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בקבלת לידים", ex);
            }
        }

        public lead[] GetLeadsThatCompletedProcess()
        {
            try
            {
                return leadMan.GetLeadsThatCompletedProcess();
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בקבלת הלידים שהשלימו תהליך", ex);
            }
        }

        public lead[] GetLeadsBetweenDates(DateTime fromDate, DateTime toDate)
        {
            try
            {
                // The catch only rethrows, so exceptions leave exactly as they would without the
                // try.
                return leadMan.GetLeadsBetweenDates(fromDate, toDate); ;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Web
        public int WebLogin(int Subscriber, string password)
        {
            try
            {
                // Any exception from webCMan.WebLogin becomes the return value -2, so errors never
                // reach the caller and -2 is what callers get for any failure.
                return webCMan.WebLogin(Subscriber, password);
            }
            catch
            {
                return -2;
            }
        }
        public GeneralListItems WebLoginDeshBoars(int Subscriber, string password)
        {
            try
            {
                return webCMan.WebLoginDeshBoars(Subscriber, password);
            }
            catch
            {
                // On failure it returns a GeneralListItems built from an empty string, -2 and -1,
                // mirroring the -2 used by WebLogin.
                return new GeneralListItems("", -2, -1);
            }
        }
        public int SaveWebCustomer(WebCustomer NewWebCustomer)
        {
            try
            {
                return webCMan.SaveWebCustomer(NewWebCustomer);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת לקוח", ex);
            }
        }

        public void SetCustomerLoginMessage(int CustomerID)
        {
            // There is no error handling; webCMan's exceptions pass through.
            webCMan.SetCustomerLoginMessage(CustomerID);
        }
        #endregion

        #region Reports

        public CallsReport[] GetCallReportByCustomerIDAndLastCall(int CustomerID, DateTime FromDateTime, DateTime ToDateTime, int LastID)
        {
            try
            {
                // LastID is passed to repman unchanged, together with the customer and the date
                // window.
                return repman.GetCallReportByCustomerIDAndLastCall(CustomerID, FromDateTime, ToDateTime, LastID);
            }
            catch (Exception ex)
            {
                // The report methods build the wrapper text from ex.InnerException rather than
                // ex.Message. When there is no inner exception the concatenation adds nothing, so
                // the caller sees only the Hebrew prefix and two newlines.
                throw new Exception("שגיאה בקבלת דוח הודעות ללקוח\n\n" + ex.InnerException);
            }

        }

        public List<CallsReport> GetCallReportByCustomerID(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                return repman.GetCallReportByCustomerID(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת דוח הודעות ללקוח\n\n" + ex.InnerException);
            }
        }

        public CallsReport[] GetCallReportByCustomerIDAboveXXXMin(int? CustomerID, DateTime FromDateTime, DateTime ToDateTime, bool? IsClose, int LimitMinutes)
        {
            try
            {
                // CustomerID and IsClose are nullable; they, the date window and LimitMinutes are
                // forwarded to repman as given.
                return repman.GetCallReportByCustomerIDAboveXXXMin(CustomerID, FromDateTime, ToDateTime, IsClose, LimitMinutes);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת דוח הודעות ללקוח\n\n" + ex.InnerException);
            }
        }

        public List<CallsReportIsNotClose> GetCallReportByCustomerIDIsNotClose(int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                return repman.GetCallReportByCustomerIDIsNotClose(CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת דוח הודעות ללקוח\n\n" + ex.InnerException);
            }

        }

        public DataTable GetCallDetailsAdminForExel(string listCalls, int CustomerID, DateTime FromDateTime, DateTime ToDateTime)
        {
            try
            {
                // listCalls is a string passed to repman as is, and its format is defined there.
                // The result is a DataTable for export.
                return repman.GetCallDetailsAdminForExel(listCalls, CustomerID, FromDateTime, ToDateTime);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת דוח הודעות ללקוח\n\n" + ex.InnerException);
            }

        }

        public DataTable GetCallForExel(string listCalls, int CustomerID, DateTime FromDateTime, DateTime ToDateTime, int lastID)
        {
            try
            {
                // Adds lastID to the same arguments GetCallDetailsAdminForExel takes.
                return repman.GetCallForExel(listCalls, CustomerID, FromDateTime, ToDateTime, lastID);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת דוח הודעות ללקוח\n\n" + ex.InnerException);
            }

        }

        public MessagesQueue GenerateMessageQueueToFaxAndMail(int msgType, string sendTo, List<int> lstCallId, Customer CurrentCustomer, List<CallsReport> rpt)
        {
            try
            {
                // msgType, sendTo, the call ids, the customer and the report rows go to repman,
                // which returns the MessagesQueue it builds; nothing is queued by this method.
                return repman.GenerateMessageQueueToFaxAndMail(msgType, sendTo, lstCallId, CurrentCustomer, rpt);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשליחת שיחות למייל\n\n" + ex.InnerException);
            }
        }
        #endregion

        #region IndexTable

        public City[] GetCitys()
        {
            try
            {
                return itm.GetCitys();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת ערים" + "\n\n" + ex.Message);
            }
        }

        public int SaveCity(City c)
        {
            try
            {
                // Returns itm.SaveCity's int unchanged.
                return itm.SaveCity(c);
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בשמירת/עדכון עיר" + "\n\n" + ex.Message);
            }
        }

        public BizCategory[] GetBizCategory()
        {
            try
            {
                return itm.GetBizCategory();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת רשימת סיווגי Biz\n\n" + ex.Message);
            }
        }

        public BusinessCategory[] GetBusinessCategory()
        {
            try
            {
                return itm.GetBusinessCategory();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקסלת רשימת סיווגים עיסקיים\n\n" + ex.Message);
            }
        }

        public Company[] GetCompanies()
        {
            try
            {
                return itm.GetCompanies();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת חברות" + "\n\n" + ex.Message);
            }
        }

        public idxBank[] GetBanks()
        {
            try
            {
                return itm.GetBanks();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת בנקים" + "\n\n" + ex.Message);
            }
        }

        public idxBankBranch[] GetBankBranchs()
        {
            try
            {
                return itm.GetBankBranchs();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת רשימת סניפי בנקים" + "\n\n" + ex.Message);
            }
        }
        
        /// <summary>
        /// קבלת האם לרשום לוג בWPF
        /// </summary>
        /// <returns></returns>
        public bool GetIsWriteLogWPF()
        {
            try
            {
                // Reads the flag through itm; the error text names the IsWriteLogWPF setting.
                return itm.GetIsWriteLogWPF();
            }
            catch (Exception ex)
            {
                throw new Exception(" מווב קונפיג שגיאה בקבלת נתון 'IsWriteLogWPF' " + "\n\n" + ex.Message);
            }
        }

        public List<CallDescription> getcalldesc()
        {
            // These call-description helpers have no error wrapping.
            return Callm.getcalldesc();
        }
        public void savecalldesc(CallDescription cd)
        {
            Callm.savecalldesc(cd);
        }


        #endregion

        #region Debit

        public void setCharge(int Month, int Year)
        {
            // Month and Year go to debitman unchecked, and exceptions are not wrapped.
            debitman.setCharge(Month, Year);
        }

        public List<Debit> GetDebitsToMonthAndYear(int Month, int Year, int fromChargeNumber)
        {
            try
            {
                // fromChargeNumber is passed to debitman together with the month and year. A
                // failure keeps the message and inner exception text, but not the exception
                // object.
                return debitman.GetDebitsToMonthAndYear(Month, Year, fromChargeNumber);
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בקבלת חיובים" + "\n\n" + ex.Message + "\n\n" + ex.InnerException);
            }
        }
        public void deleteCharge(int Month, int Year)
        {
            try
            {
                debitman.deleteCharge(Month, Year);
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה במחיקת חיובים" + "\n\n" + ex.Message + "\n\n" + ex.InnerException);
            }
        }

        public void SaveDebitAndTransferToAccount(List<Debit> debits)
        {
            try
            {
                // The whole list goes to debitman in one call; how a partial failure is handled is
                // decided there.
                debitman.SaveDebitAndTransferToAccount(debits);
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בשמירת חיובים" + "\n\n" + ex.Message + "\n\n" + ex.InnerException);
            }
        }
        #endregion
        #region SpecialCalls


        public void SaveSpecialCall(SpecialCall scall)
        {
            try
            {
                spcallmanager.SaveSpecialCall(scall);
            }
            catch (Exception ex)
            {
                // The wrapper uses ex.InnerException text, so a failure without an inner exception
                // leaves only the Hebrew prefix.
                throw new Exception("שגיאה בשמירת שיחה מיוחדת" + "\n\n" + ex.InnerException);
            }
        }
        /// <summary>
        /// Follows the bool pattern of the distribution processes: true unless SpecialCallProccess
        /// throws. The event-log write is guarded, so false is still returned when logging fails.
        /// </summary>
        public bool SpecialCallProccess()
        {
            bool ans = true;
            try
            {
                spcallmanager.SpecialCallProccess();
            }
            catch (Exception e)
            {
                ans = false;
                try
                {
                    System.Diagnostics.EventLog.WriteEntry("BrimeNex-Source", "SpecialCall Proccess  Fail.\n\n" + e.Message + "\n\n" + e.InnerException, EventLogEntryType.Error, 99);
                }
                catch (Exception)
                {
                }
            }
            return ans;
        }
        public List<SpecialCallsStatu> GetSpecialCall()
        {
            try
            {
                return spcallmanager.GetSpecialCall();
            }
            catch (Exception ex)
            {
                throw new Exception("שגיאה בקבלת סטטוסים לשיחות מיוחדות" + "\n\n" + ex.InnerException);
            }
        }
        #endregion

        #region AudioUrl

        public string AudioUrlProsses()
        {
            try
            {
                // An empty string means success, and any exception comes back as its message text
                // rather than being thrown. The work is done by
                // easyRunManager.AudioUrlProsses_BK_Ykv.
                easyRunManager.AudioUrlProsses_BK_Ykv();
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion

        public string DownLoadFileListen(int CustomerID, string FilePath)
        {
            try
            {
                // Any failure yields an empty string, and the exception itself is dropped.
                return cm.DownLoadFileListen(CustomerID, FilePath);
            }
            catch
            {
                return "";
            }
        }

        public DateTime GetServerDateTime()
        {
            // A new ServerDateTime is created on each call, and its ServerTime result is returned.
            ServerDateTime ser = new ServerDateTime();
            return ser.ServerTime();
        }
        #region  App

        public string CopyFileApps(string sourcePath, string destinPath)
        {
            // UploadFileManager is created per call and returns a string for the copy; no error
            // handling wraps it.
            UploadFileManager ufm = new UploadFileManager();
            return ufm.CopyFileApps(sourcePath, destinPath);
        }
        #endregion

        #region SmartPhone
        public DataSet GetSmartPhoneDetails(int DistributionID)
        {
            SmartPhoneManager sp = new SmartPhoneManager();
            return sp.GetSmartPhoneDetails(DistributionID);
        }

        public DataSet SetSmartPhoneDetails(string type_action, string listDetails, int DistributionID, int user_id, string user_name, string user_first_name, string user_last_name, string user_password, int ContactID)
        {
            SmartPhoneManager sp = new SmartPhoneManager();
            // Only user_password is transformed: it passes through
            // EncryptManagement.PasswordEncrypt, so SmartPhoneManager receives the encrypted form
            // while every other argument is unchanged.
            string EncryptedPassword = EncryptManagement.PasswordEncrypt(user_password);
            return sp.SetSmartPhoneDetails(type_action, listDetails, DistributionID, user_id, user_name, user_first_name, user_last_name, EncryptedPassword, ContactID);


        }

        /// <summary>
        /// RetriveData contacts
        /// </summary>
        /// <param name="CustomerID"></param>
        /// <returns></returns>
        public DataTable GetContactForMobile(int CustomerID)
        {
            SmartPhoneManager sp = new SmartPhoneManager();
            return sp.GetContactForMobile(CustomerID);
        }

        public int SetContact(int DepartmentID, string FirsName, string LastName, string Phone, string Cellular, string Fax, string Job, string Email)
        {
            SmartPhoneManager sp = new SmartPhoneManager();
            // Returns the int from sp.SetContact; the arguments follow the manager's parameter
            // order exactly.
            return sp.SetContact(DepartmentID, FirsName, LastName, Phone, Cellular, Fax, Job, Email);
        }

        #endregion

        #region Log
        public void SaveErrorLog(ApiErrorLog errorLog)
        {
            try
            {
                // The log methods wrap failures keeping only the message text.
                lm.SaveErrorLog(errorLog);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת לוגים" + "\n\n" + ex.Message);
            }
        }

        public void SaveTraceLog(ApiTraceLog traceLog)
        {
            try
            {
                lm.SaveTraceLog(traceLog);
            }
            catch (Exception ex)
            {
                throw new Exception("תקלה בשמירת לוגים" + "\n\n" + ex.Message);
            }
        }
        #endregion Log

        public void convertecimalTotime()
        {
            Callm.convertecimalTotime();
        }

        public string GetConnectionString()
        {
            try
            {
                // Any exception, such as the one raised when the SqlBrimenex entry is missing and
                // ConnectionStrings returns null, results in an empty string instead.
                return System.Configuration.ConfigurationManager.ConnectionStrings["SqlBrimenex"].ConnectionString;
            }
            catch (Exception)
            {
            }
            return "";
        }

        public string GetMessageQueueSystemType()
        {
            try
            {
                // AppSettings returns null for a missing key, so ToString throws and the catch
                // turns that into an empty string.
                return System.Configuration.ConfigurationManager.AppSettings["MessageQueueSystemType"].ToString();
            }
            catch (Exception)
            {
            }
            return "";
        }

        #region Test

        public bool GenerateXmlStringToCallTest(int CallID)
        {
            // Both test helpers return true whenever Callm completes, and exceptions from Callm
            // are not caught.
            Callm.GenerateXmlStringToCallTest(CallID);
            return true;
        }
        
        public bool AAATest(int CallID)
        {
            // Runs Callm.OnlineDistribution for CallID.
            Callm.OnlineDistribution(CallID);
            return true;
        }

        #endregion Test

        #region End_Client

        public EndClientManager.EndClienSmsState IsEndClientSmsDefined(int customerId, int formId)
        {
            // Returns the manager's own EndClienSmsState value unchanged.
            return endClientManager.IsEndClientSmsDefined(customerId, formId);
        }

        public string GetEndClientSmsViewMessageByID(int callId)
        {
            // endClientPhone is filled by the manager through ref but is not returned, so only the
            // message string reaches the caller.
            string endClientPhone = ""; ;

            return endClientManager.GetEndClientSmsViewMessageByID(callId, ref endClientPhone);
        }

        public string GetEndClientSmsViewMessageByID2(Call call)
        {
            string endClientPhone = ""; ;

            // Same as above, but passes a loaded Call object to the overload that takes one.
            return endClientManager.GetEndClientSmsViewMessageByID(call, ref endClientPhone);
        }

        public List<CustomerDetectionCall> GetEndClientDetectionDetails(int customerID, string phoneNumber)
        {
            try
            {
                return Callm.GetEndClientDetectionDetails(customerID, phoneNumber);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת פרטי לקוח מזוהה נכשלה" + "\n\n" + ex.Message);
            }
        }
        public Call GetCallsByID2(int CallID)
        {
            try
            {
                // Uses Callm.GetCallsByID2, a separate lookup from GetCallsByID, under the same
                // error message.
                return Callm.GetCallsByID2(CallID);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת שיחה נכשלה" + "\n\n" + ex.Message);
            }
        }

        public string GetEndClientPhone(Call call)
        {
            try
            {
                return endClientManager.GetEndClientPhone(call);
            }
            catch (Exception ex)
            {
                // This method and the remaining end-client methods reuse the call-lookup error
                // message, so the text does not name the operation that failed.
                throw new Exception("קבלת שיחה נכשלה" + "\n\n" + ex.Message);
            }
        }

        public int[] GetQuestIdArrayOfEndClientSmsDefined(int formId)
        {
            try
            {
                return endClientManager.GetQuestIdArrayOfEndClientSmsDefined(formId);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת שיחה נכשלה" + "\n\n" + ex.Message);
            }
        }

        public bool DeleteSmsEndClientService(int customerId)
        {
            try
            {
                return endClientManager.DeleteSmsEndClientService(customerId);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת שיחה נכשלה" + "\n\n" + ex.Message);
            }
        }


        public bool SetNoSmsEndClientLogInfo(int MessageID, int CallID, int CustomerID, int FormID, string Phone, string Message, int Status, int ResultCode, string ErrorMessage)
        {
            try
            {
                // All nine values go to endClientManager in order, and its bool is returned.
                return endClientManager.SetNoSmsEndClientLogInfo(MessageID, CallID, CustomerID, FormID, Phone, Message, Status, ResultCode, ErrorMessage);
            }
            catch (Exception ex)
            {
                throw new Exception("קבלת שיחה נכשלה" + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region  Customer Detection

        /// <summary>
        /// Loads the call, with its department, customer and steps and their question, answer,
        /// action, emergency and status data, in one query. It then hands the graph to Callm while
        /// the context is still open.
        /// </summary>
        public void SetCustomerDetectionCalls(int CallID)
        {
            using (var db = new CallBizEntities())
            {
                // The Include paths eager-load the navigation properties Callm needs.
                // SingleOrDefault returns null when no call has this ID and throws if more than
                // one does.
                var call = db.Calls.Include("Department.Customer").
                    Include("CallSteps.Question.CallScript.Form").
                    Include("CallSteps.Question.idxQuestion").
                    Include("CallSteps.QuestionAnswer.idxAnswer").
                    Include("CallSteps.UsersAction").
                    Include("CallSteps.EmergencyMessage").
                    Include("CallSteps.CallActionStatus").
                    SingleOrDefault(p => p.ID == CallID);

                // A missing call ends the method silently; nothing is logged or thrown.
                if (call == null)
                    return;
                // Called inside the using block so the context stays alive while Callm works on
                // the loaded entities.
                Callm.SetCustomerDetectionCalls(call);
            }
        }
        #endregion

        #region Company

        public Company GetCompanyDetails(int companyID)
        {
            try
            {
                return cm.GetCompanyDetails(companyID);
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בקבלת נתונים לחברה " + "\n\n" + ex.Message);
            }
        }

        public List<Company> GetCompaniesList()
        {
            try
            {
                return cm.GetCompaniesList();
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בקבלת רשימת חברות " + "\n\n" + ex.Message);
            }

        }

        public int? GetCompanyID2Customer(int customerID)
        {
            try
            {
                // Returns the nullable company id, so a null from cm passes through.
                return cm.GetCompanyID2Customer(customerID);
            }
            catch (Exception ex)
            {
                throw new Exception(" שגיאה בקבלת  קוד חברה ללקוח " + "\n\n" + ex.Message);
            }
        }

        #endregion

        #region MoveininfoJson
        public string GetAPIUrl(int callId)
        {
            // Both methods in this region call apiUrlManager directly with no error wrapping.
            return apiUrlManager.GetAPIUrl(callId);
        }
        public bool IsExistsApiDistribution(int formID, int customerID)
        {
            return apiUrlManager.IsExistsApiDistribution(formID, customerID);
        }
        #endregion

    }
}
