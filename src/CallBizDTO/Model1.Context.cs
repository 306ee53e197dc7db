/*
 * Exposes a database model as an Entity Framework ObjectContext: each public property hands out a
 * typed ObjectSet for one entity set of the CallBizEntities container, and one method runs a
 * stored-procedure function import. Every constructor leads into Initialize, which turns proxy
 * creation off and hooks the ObjectMaterialized event. From then on, each entity a query
 * materializes passes through HandleObjectMaterialized. For entities implementing
 * IObjectWithChangeTracker, that handler calls MarkAsUnchanged, keeps the entity's change-tracking
 * flag as it was, and then calls StoreReferenceKeyValues. The set properties build their ObjectSet
 * on first read and cache it in a private field, so later reads on the same context share one
 * instance.
 */
namespace CallBizDTO
{
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.EntityClient;
    using System.ComponentModel;

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public class CallBizEntities : ObjectContext
    {
    	/// <summary>
    	/// The "name=" prefix makes the entity connection look up the connection string stored
    	/// under the key CallBizEntities in the application configuration file, rather than parse
    	/// this text as connection settings. The parameterless constructor relies on that entry
    	/// existing, and without it no connection can be built.
    	/// </summary>
    	public const string ConnectionString = "name=CallBizEntities";
    	/// <summary>
    	/// Passed to every base constructor as the default container, so bare entity set names
    	/// given to CreateObjectSet and the function name given to ExecuteFunction are resolved in
    	/// the container with this name. If it did not match the model's container, those lookups
    	/// would fail.
    	/// </summary>
    	public const string ContainerName = "CallBizEntities";

        #region Constructors
    
        /// <summary>
        /// Initializes a new CallBizEntities object using the connection string found in the 'CallBizEntities' section of the application configuration file.
        /// </summary>
        public CallBizEntities()
            : base(ConnectionString, ContainerName)
        {
            // Initialize runs after the base constructor has set up the connection and metadata. A
            // constructor that skipped it would yield a context with proxies enabled and no
            // materialization hook, so its entities would load differently from those of the other
            // constructors.
            this.Initialize();
        }
    
        /// <summary>
        /// Initialize a new CallBizEntities object.
        /// </summary>
        public CallBizEntities(string connectionString)
            : base(connectionString, ContainerName)
        {
            // The argument goes straight to the base class, so it may be a full entity connection
            // string or a "name=" reference like the constant above. Only the connection varies,
            // while the container stays fixed to ContainerName.
            this.Initialize();
        }
    
        /// <summary>
        /// Initialize a new CallBizEntities object.
        /// </summary>
        public CallBizEntities(EntityConnection connection)
            : base(connection, ContainerName)
        {
            // The caller supplies an existing EntityConnection instead of a string. Its metadata
            // has to include the CallBizEntities container, otherwise the set properties and the
            // function import below cannot resolve their names.
            this.Initialize();
        }
    
        /// <summary>
        /// Shared setup for all three constructors. Both settings belong to this context instance
        /// only, so every new CallBizEntities applies them again and no instance affects another.
        /// </summary>
        private void Initialize()
        {
            // With proxy creation off, queries return instances of the declared entity classes
            // rather than runtime subclasses, so navigation properties are not loaded on first
            // access. Related data has to be asked for, for example with Include on the query or
            // LoadProperty on the context.
            this.ContextOptions.ProxyCreationEnabled = false;
    		// Attached once per context, the handler runs for every object this context creates
    		// from query data, after scalar, complex and reference properties are set and before
    		// collections are loaded. Entities added with AddObject or Attach are not
    		// materialized, so they never pass through it.
    		this.ObjectMaterialized += HandleObjectMaterialized;
        }
    
    	/// <summary>
    	/// Puts each freshly loaded entity that implements IObjectWithChangeTracker through
    	/// MarkAsUnchanged and StoreReferenceKeyValues, while leaving its ChangeTrackingEnabled
    	/// flag as it was when loading finished. One subscription serves every entity set, because
    	/// the type test happens per object inside the handler.
    	/// </summary>
    	void HandleObjectMaterialized(object sender, ObjectMaterializedEventArgs e)
        {
            // The as-cast yields null instead of throwing for types without the interface. Such
            // entities skip the whole block and reach the caller exactly as materialized.
            IObjectWithChangeTracker entity = (e.Entity as IObjectWithChangeTracker);
            if (entity != null)
            {
                // Captured before MarkAsUnchanged so that the value the entity came in with can be
                // written back afterwards, whatever that call does to the flag.
                var changeTrackingEnabled = entity.ChangeTracker.ChangeTrackingEnabled;
                // The try makes the restore in the finally block run even if MarkAsUnchanged
                // throws. The exception still leaves the handler, and StoreReferenceKeyValues is
                // then not reached for that entity.
                try
                {
                    entity.MarkAsUnchanged();
                }
                finally
                {
                    // Worked case: an entity arrives with the flag false, and if MarkAsUnchanged
                    // switches it to true, this line sets it back to false. An entity arriving
                    // with true likewise leaves with true.
                    entity.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
                }
                // Reached only when MarkAsUnchanged returned normally, so it sees the entity after
                // that call and with its original tracking flag. It runs once per materialized
                // entity, so its cost grows with the number of rows a query returns.
                this.StoreReferenceKeyValues(entity);
            }
        }

        #endregion

        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallScript> CallScripts
        {
            // Every set property below follows this pattern: the first read finds the field null,
            // calls CreateObjectSet with the entity set name, and stores the result inside the ??
            // expression. Every later read on the same context returns that stored set. If the
            // string names no set of type CallScript in the container, the first read throws
            // instead of returning a set.
            get { return _callScripts  ?? (_callScripts = CreateObjectSet<CallScript>("CallScripts")); }
        }
        /// <summary>
        /// Stays null until CallScripts is first read and is never cleared, so the cached set lives
        /// exactly as long as this context does.
        /// </summary>
        private ObjectSet<CallScript> _callScripts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallScriptTemplate> CallScriptTemplates
        {
            // Set names are taken verbatim from the container rather than derived from the type
            // name: the type CallScriptTemplate maps to the set CallScriptTemplates. Renaming one
            // side without the other makes the first read fail.
            get { return _callScriptTemplates  ?? (_callScriptTemplates = CreateObjectSet<CallScriptTemplate>("CallScriptTemplates")); }
        }
        private ObjectSet<CallScriptTemplate> _callScriptTemplates;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallScriptTemplateAnswer> CallScriptTemplateAnswers
        {
            // A new entity set in the model needs a matching property here, built the same way
            // with its own field and the exact set name. Nothing in this class enumerates the
            // container, so a set without a property is reachable only by calling CreateObjectSet
            // directly.
            get { return _callScriptTemplateAnswers  ?? (_callScriptTemplateAnswers = CreateObjectSet<CallScriptTemplateAnswer>("CallScriptTemplateAnswers")); }
        }
        private ObjectSet<CallScriptTemplateAnswer> _callScriptTemplateAnswers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallScriptTemplateQuestion> CallScriptTemplateQuestions
        {
            // Each property needs its own backing field of the matching ObjectSet type. An
            // ObjectSet of CallScriptTemplateQuestion cannot be stored in a field typed for
            // CallScriptTemplateAnswer, so sharing fields between properties would not compile.
            get { return _callScriptTemplateQuestions  ?? (_callScriptTemplateQuestions = CreateObjectSet<CallScriptTemplateQuestion>("CallScriptTemplateQuestions")); }
        }
        private ObjectSet<CallScriptTemplateQuestion> _callScriptTemplateQuestions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Category> Categories
        {
            get { return _categories  ?? (_categories = CreateObjectSet<Category>("Categories")); }
        }
        private ObjectSet<Category> _categories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<City> Citys
        {
            // The string must equal the container's set name character for character, here Citys
            // for the type City. Changing its spelling in this file alone would make the first
            // read throw.
            get { return _citys  ?? (_citys = CreateObjectSet<City>("Citys")); }
        }
        private ObjectSet<City> _citys;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ContactAvailability> ContactAvailabilities
        {
            get { return _contactAvailabilities  ?? (_contactAvailabilities = CreateObjectSet<ContactAvailability>("ContactAvailabilities")); }
        }
        private ObjectSet<ContactAvailability> _contactAvailabilities;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Contact> Contacts
        {
            // Every Contact this set returns passes through HandleObjectMaterialized. An instance
            // whose type implements IObjectWithChangeTracker has therefore already had
            // MarkAsUnchanged applied when the query hands it over.
            get { return _contacts  ?? (_contacts = CreateObjectSet<Contact>("Contacts")); }
        }
        private ObjectSet<Contact> _contacts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Customer> Customers
        {
            // Since proxies are off, a Customer read here does not fetch its related rows when a
            // navigation property is touched. Calling Include on this set with the navigation path
            // loads them in the same query, and those related entities also go through the
            // materialization handler.
            get { return _customers  ?? (_customers = CreateObjectSet<Customer>("Customers")); }
        }
        private ObjectSet<Customer> _customers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Department> Departments
        {
            get { return _departments  ?? (_departments = CreateObjectSet<Department>("Departments")); }
        }
        private ObjectSet<Department> _departments;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<EmergencyContact> EmergencyContacts
        {
            // Queries over this set are deferred: composing LINQ operators on EmergencyContacts
            // sends nothing to the database until the result is enumerated, or until a method such
            // as ToList or First runs it.
            get { return _emergencyContacts  ?? (_emergencyContacts = CreateObjectSet<EmergencyContact>("EmergencyContacts")); }
        }
        private ObjectSet<EmergencyContact> _emergencyContacts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<EmergencyMessage> EmergencyMessages
        {
            get { return _emergencyMessages  ?? (_emergencyMessages = CreateObjectSet<EmergencyMessage>("EmergencyMessages")); }
        }
        private ObjectSet<EmergencyMessage> _emergencyMessages;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Sheet> Sheets
        {
            // Caching is per context, so two CallBizEntities instances hand out two different
            // Sheets sets, each with its own tracked entities. A Sheet loaded through one context
            // is unknown to the other.
            get { return _sheets  ?? (_sheets = CreateObjectSet<Sheet>("Sheets")); }
        }
        private ObjectSet<Sheet> _sheets;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<idxAnswer> idxAnswers
        {
            get { return _idxAnswers  ?? (_idxAnswers = CreateObjectSet<idxAnswer>("idxAnswers")); }
        }
        private ObjectSet<idxAnswer> _idxAnswers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<idxQuestion> idxQuestions
        {
            get { return _idxQuestions  ?? (_idxQuestions = CreateObjectSet<idxQuestion>("idxQuestions")); }
        }
        private ObjectSet<idxQuestion> _idxQuestions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Message> Messages
        {
            // With the default merge option, a Message already tracked by this context is returned
            // as the existing object when a later query reads the same row. No new object is
            // created, so the materialization handler does not run for it a second time.
            get { return _messages  ?? (_messages = CreateObjectSet<Message>("Messages")); }
        }
        private ObjectSet<Message> _messages;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Question> Questions
        {
            get { return _questions  ?? (_questions = CreateObjectSet<Question>("Questions")); }
        }
        private ObjectSet<Question> _questions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<QuestionAnswer> QuestionAnswers
        {
            // AddObject on this set puts a new QuestionAnswer into the Added state, and
            // DeleteObject marks a tracked one as Deleted. Neither touches the database until
            // SaveChanges is called on the context.
            get { return _questionAnswers  ?? (_questionAnswers = CreateObjectSet<QuestionAnswer>("QuestionAnswers")); }
        }
        private ObjectSet<QuestionAnswer> _questionAnswers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<QuestionType> QuestionTypes
        {
            get { return _questionTypes  ?? (_questionTypes = CreateObjectSet<QuestionType>("QuestionTypes")); }
        }
        private ObjectSet<QuestionType> _questionTypes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<RelationsType> RelationsTypes
        {
            get { return _relationsTypes  ?? (_relationsTypes = CreateObjectSet<RelationsType>("RelationsTypes")); }
        }
        private ObjectSet<RelationsType> _relationsTypes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<User_Message> User_Messages
        {
            get { return _user_Messages  ?? (_user_Messages = CreateObjectSet<User_Message>("User_Messages")); }
        }
        private ObjectSet<User_Message> _user_Messages;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UsersAction> UsersActions
        {
            get { return _usersActions  ?? (_usersActions = CreateObjectSet<UsersAction>("UsersActions")); }
        }
        private ObjectSet<UsersAction> _usersActions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Warning> Warnings
        {
            get { return _warnings  ?? (_warnings = CreateObjectSet<Warning>("Warnings")); }
        }
        private ObjectSet<Warning> _warnings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<BizCategory> BizCategories
        {
            get { return _bizCategories  ?? (_bizCategories = CreateObjectSet<BizCategory>("BizCategories")); }
        }
        private ObjectSet<BizCategory> _bizCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<BusinessCategory> BusinessCategories
        {
            // BizCategories and BusinessCategories are separate sets of separate types. Each
            // property resolves only the set named in its own string, so entities from one never
            // appear in the other.
            get { return _businessCategories  ?? (_businessCategories = CreateObjectSet<BusinessCategory>("BusinessCategories")); }
        }
        private ObjectSet<BusinessCategory> _businessCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UsersPresence> UsersPresences
        {
            get { return _usersPresences  ?? (_usersPresences = CreateObjectSet<UsersPresence>("UsersPresences")); }
        }
        private ObjectSet<UsersPresence> _usersPresences;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<idxBank> idxBanks
        {
            get { return _idxBanks  ?? (_idxBanks = CreateObjectSet<idxBank>("idxBanks")); }
        }
        private ObjectSet<idxBank> _idxBanks;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<idxBankBranch> idxBankBranches
        {
            get { return _idxBankBranches  ?? (_idxBankBranches = CreateObjectSet<idxBankBranch>("idxBankBranches")); }
        }
        private ObjectSet<idxBankBranch> _idxBankBranches;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<DepartmentFile> DepartmentFiles
        {
            get { return _departmentFiles  ?? (_departmentFiles = CreateObjectSet<DepartmentFile>("DepartmentFiles")); }
        }
        private ObjectSet<DepartmentFile> _departmentFiles;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Bundle> Bundles
        {
            get { return _bundles  ?? (_bundles = CreateObjectSet<Bundle>("Bundles")); }
        }
        private ObjectSet<Bundle> _bundles;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<BundleProduct> BundleProducts
        {
            get { return _bundleProducts  ?? (_bundleProducts = CreateObjectSet<BundleProduct>("BundleProducts")); }
        }
        private ObjectSet<BundleProduct> _bundleProducts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Product> Products
        {
            get { return _products  ?? (_products = CreateObjectSet<Product>("Products")); }
        }
        private ObjectSet<Product> _products;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<DistributuionsDetail> DistributuionsDetails
        {
            get { return _distributuionsDetails  ?? (_distributuionsDetails = CreateObjectSet<DistributuionsDetail>("DistributuionsDetails")); }
        }
        private ObjectSet<DistributuionsDetail> _distributuionsDetails;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<DistributionsList> DistributionsLists
        {
            get { return _distributionsLists  ?? (_distributionsLists = CreateObjectSet<DistributionsList>("DistributionsLists")); }
        }
        private ObjectSet<DistributionsList> _distributionsLists;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UsersAgent> UsersAgents
        {
            get { return _usersAgents  ?? (_usersAgents = CreateObjectSet<UsersAgent>("UsersAgents")); }
        }
        private ObjectSet<UsersAgent> _usersAgents;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<VipContact> VipContacts
        {
            get { return _vipContacts  ?? (_vipContacts = CreateObjectSet<VipContact>("VipContacts")); }
        }
        private ObjectSet<VipContact> _vipContacts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerProduct> CustomerProducts
        {
            get { return _customerProducts  ?? (_customerProducts = CreateObjectSet<CustomerProduct>("CustomerProducts")); }
        }
        private ObjectSet<CustomerProduct> _customerProducts;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerDistribution> CustomerDistributions
        {
            // ObjectSet implements IQueryable, so a filter written against this property, such as
            // a Where on a key column, is translated into SQL and run on the server. The whole set
            // is not loaded into memory first.
            get { return _customerDistributions  ?? (_customerDistributions = CreateObjectSet<CustomerDistribution>("CustomerDistributions")); }
        }
        private ObjectSet<CustomerDistribution> _customerDistributions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ContactMessagesQueue> ContactMessagesQueues
        {
            get { return _contactMessagesQueues  ?? (_contactMessagesQueues = CreateObjectSet<ContactMessagesQueue>("ContactMessagesQueues")); }
        }
        private ObjectSet<ContactMessagesQueue> _contactMessagesQueues;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WarningsByAnswer> WarningsByAnswers
        {
            get { return _warningsByAnswers  ?? (_warningsByAnswers = CreateObjectSet<WarningsByAnswer>("WarningsByAnswers")); }
        }
        private ObjectSet<WarningsByAnswer> _warningsByAnswers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WarningsByCategory> WarningsByCategories
        {
            get { return _warningsByCategories  ?? (_warningsByCategories = CreateObjectSet<WarningsByCategory>("WarningsByCategories")); }
        }
        private ObjectSet<WarningsByCategory> _warningsByCategories;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WarningsByCustomer> WarningsByCustomers
        {
            get { return _warningsByCustomers  ?? (_warningsByCustomers = CreateObjectSet<WarningsByCustomer>("WarningsByCustomers")); }
        }
        private ObjectSet<WarningsByCustomer> _warningsByCustomers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WarningsByDepartment> WarningsByDepartments
        {
            get { return _warningsByDepartments  ?? (_warningsByDepartments = CreateObjectSet<WarningsByDepartment>("WarningsByDepartments")); }
        }
        private ObjectSet<WarningsByDepartment> _warningsByDepartments;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WarningsByForm> WarningsByForms
        {
            get { return _warningsByForms  ?? (_warningsByForms = CreateObjectSet<WarningsByForm>("WarningsByForms")); }
        }
        private ObjectSet<WarningsByForm> _warningsByForms;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<WarningsByQuestion> WarningsByQuestions
        {
            get { return _warningsByQuestions  ?? (_warningsByQuestions = CreateObjectSet<WarningsByQuestion>("WarningsByQuestions")); }
        }
        private ObjectSet<WarningsByQuestion> _warningsByQuestions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<lead> leads
        {
            // Lowercase names are used as they stand: the entity type is lead and its set is
            // leads. Both the generic argument and the string have to match the model for the set
            // to resolve.
            get { return _leads  ?? (_leads = CreateObjectSet<lead>("leads")); }
        }
        private ObjectSet<lead> _leads;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerTracking> CustomerTrackings
        {
            get { return _customerTrackings  ?? (_customerTrackings = CreateObjectSet<CustomerTracking>("CustomerTrackings")); }
        }
        private ObjectSet<CustomerTracking> _customerTrackings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<sysdiagram> sysdiagrams
        {
            get { return _sysdiagrams  ?? (_sysdiagrams = CreateObjectSet<sysdiagram>("sysdiagrams")); }
        }
        private ObjectSet<sysdiagram> _sysdiagrams;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<EasyRun_Customer> EasyRun_Customer
        {
            get { return _easyRun_Customer  ?? (_easyRun_Customer = CreateObjectSet<EasyRun_Customer>("EasyRun_Customer")); }
        }
        private ObjectSet<EasyRun_Customer> _easyRun_Customer;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Temp4> Temp4
        {
            // Property, set and type all share the name Temp4 with no plural form. The string
            // passed must still be the set name as the container spells it.
            get { return _temp4  ?? (_temp4 = CreateObjectSet<Temp4>("Temp4")); }
        }
        private ObjectSet<Temp4> _temp4;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallTrace> CallTraces
        {
            get { return _callTraces  ?? (_callTraces = CreateObjectSet<CallTrace>("CallTraces")); }
        }
        private ObjectSet<CallTrace> _callTraces;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallsReport> CallsReports
        {
            get { return _callsReports  ?? (_callsReports = CreateObjectSet<CallsReport>("CallsReports")); }
        }
        private ObjectSet<CallsReport> _callsReports;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<MessagesQueue> MessagesQueues
        {
            get { return _messagesQueues  ?? (_messagesQueues = CreateObjectSet<MessagesQueue>("MessagesQueues")); }
        }
        private ObjectSet<MessagesQueue> _messagesQueues;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Setting> Settings
        {
            get { return _settings  ?? (_settings = CreateObjectSet<Setting>("Settings")); }
        }
        private ObjectSet<Setting> _settings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<DistributionRender> DistributionRenders
        {
            get { return _distributionRenders  ?? (_distributionRenders = CreateObjectSet<DistributionRender>("DistributionRenders")); }
        }
        private ObjectSet<DistributionRender> _distributionRenders;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<SpecialCallsStatu> SpecialCallsStatus
        {
            // The type SpecialCallsStatu and the set SpecialCallsStatus differ by a trailing
            // letter. CreateObjectSet needs the set name, so passing the type name here would fail
            // to resolve on first read.
            get { return _specialCallsStatus  ?? (_specialCallsStatus = CreateObjectSet<SpecialCallsStatu>("SpecialCallsStatus")); }
        }
        private ObjectSet<SpecialCallsStatu> _specialCallsStatus;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<SpecialCall> SpecialCalls
        {
            get { return _specialCalls  ?? (_specialCalls = CreateObjectSet<SpecialCall>("SpecialCalls")); }
        }
        private ObjectSet<SpecialCall> _specialCalls;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Debit> Debits
        {
            get { return _debits  ?? (_debits = CreateObjectSet<Debit>("Debits")); }
        }
        private ObjectSet<Debit> _debits;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallsReportIsNotClose> CallsReportIsNotCloses
        {
            get { return _callsReportIsNotCloses  ?? (_callsReportIsNotCloses = CreateObjectSet<CallsReportIsNotClose>("CallsReportIsNotCloses")); }
        }
        private ObjectSet<CallsReportIsNotClose> _callsReportIsNotCloses;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallActionStatus> CallActionStatuses
        {
            get { return _callActionStatuses  ?? (_callActionStatuses = CreateObjectSet<CallActionStatus>("CallActionStatuses")); }
        }
        private ObjectSet<CallActionStatus> _callActionStatuses;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ReasonsNoDistribution> ReasonsNoDistributions
        {
            get { return _reasonsNoDistributions  ?? (_reasonsNoDistributions = CreateObjectSet<ReasonsNoDistribution>("ReasonsNoDistributions")); }
        }
        private ObjectSet<ReasonsNoDistribution> _reasonsNoDistributions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ReasonsNoBilling> ReasonsNoBillings
        {
            get { return _reasonsNoBillings  ?? (_reasonsNoBillings = CreateObjectSet<ReasonsNoBilling>("ReasonsNoBillings")); }
        }
        private ObjectSet<ReasonsNoBilling> _reasonsNoBillings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallsErr> CallsErrs
        {
            get { return _callsErrs  ?? (_callsErrs = CreateObjectSet<CallsErr>("CallsErrs")); }
        }
        private ObjectSet<CallsErr> _callsErrs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallStepsErr> CallStepsErrs
        {
            get { return _callStepsErrs  ?? (_callStepsErrs = CreateObjectSet<CallStepsErr>("CallStepsErrs")); }
        }
        private ObjectSet<CallStepsErr> _callStepsErrs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ContactMessagesQueueErr> ContactMessagesQueueErrs
        {
            get { return _contactMessagesQueueErrs  ?? (_contactMessagesQueueErrs = CreateObjectSet<ContactMessagesQueueErr>("ContactMessagesQueueErrs")); }
        }
        private ObjectSet<ContactMessagesQueueErr> _contactMessagesQueueErrs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallDescriptionErr> CallDescriptionErrs
        {
            get { return _callDescriptionErrs  ?? (_callDescriptionErrs = CreateObjectSet<CallDescriptionErr>("CallDescriptionErrs")); }
        }
        private ObjectSet<CallDescriptionErr> _callDescriptionErrs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<MessagesQueueErr> MessagesQueueErrs
        {
            get { return _messagesQueueErrs  ?? (_messagesQueueErrs = CreateObjectSet<MessagesQueueErr>("MessagesQueueErrs")); }
        }
        private ObjectSet<MessagesQueueErr> _messagesQueueErrs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<AreaCode> AreaCodes
        {
            get { return _areaCodes  ?? (_areaCodes = CreateObjectSet<AreaCode>("AreaCodes")); }
        }
        private ObjectSet<AreaCode> _areaCodes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<EasyRun_CustomerVipContact> EasyRun_CustomerVipContact
        {
            get { return _easyRun_CustomerVipContact  ?? (_easyRun_CustomerVipContact = CreateObjectSet<EasyRun_CustomerVipContact>("EasyRun_CustomerVipContact")); }
        }
        private ObjectSet<EasyRun_CustomerVipContact> _easyRun_CustomerVipContact;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerPayWay> CustomerPayWays
        {
            get { return _customerPayWays  ?? (_customerPayWays = CreateObjectSet<CustomerPayWay>("CustomerPayWays")); }
        }
        private ObjectSet<CustomerPayWay> _customerPayWays;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerDetectionCall> CustomerDetectionCalls
        {
            get { return _customerDetectionCalls  ?? (_customerDetectionCalls = CreateObjectSet<CustomerDetectionCall>("CustomerDetectionCalls")); }
        }
        private ObjectSet<CustomerDetectionCall> _customerDetectionCalls;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerDetection> CustomerDetections
        {
            get { return _customerDetections  ?? (_customerDetections = CreateObjectSet<CustomerDetection>("CustomerDetections")); }
        }
        private ObjectSet<CustomerDetection> _customerDetections;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerDistributionAnswer> CustomerDistributionAnswers
        {
            get { return _customerDistributionAnswers  ?? (_customerDistributionAnswers = CreateObjectSet<CustomerDistributionAnswer>("CustomerDistributionAnswers")); }
        }
        private ObjectSet<CustomerDistributionAnswer> _customerDistributionAnswers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CustomerDistributionByQuestion> CustomerDistributionByQuestions
        {
            get { return _customerDistributionByQuestions  ?? (_customerDistributionByQuestions = CreateObjectSet<CustomerDistributionByQuestion>("CustomerDistributionByQuestions")); }
        }
        private ObjectSet<CustomerDistributionByQuestion> _customerDistributionByQuestions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallDescription> CallDescriptions
        {
            get { return _callDescriptions  ?? (_callDescriptions = CreateObjectSet<CallDescription>("CallDescriptions")); }
        }
        private ObjectSet<CallDescription> _callDescriptions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ApiErrorLog> ApiErrorLogs
        {
            // Rows from this set are materialized and tracked like any other entity. For read-only
            // queries, setting MergeOption.NoTracking on the set keeps them out of the state
            // manager.
            get { return _apiErrorLogs  ?? (_apiErrorLogs = CreateObjectSet<ApiErrorLog>("ApiErrorLogs")); }
        }
        private ObjectSet<ApiErrorLog> _apiErrorLogs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ApiTraceLog> ApiTraceLogs
        {
            get { return _apiTraceLogs  ?? (_apiTraceLogs = CreateObjectSet<ApiTraceLog>("ApiTraceLogs")); }
        }
        private ObjectSet<ApiTraceLog> _apiTraceLogs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Call> Calls
        {
            // Calling SaveChanges on the context writes every pending insert, update and delete
            // from all sets in one call, not only those made through Calls.
            get { return _calls  ?? (_calls = CreateObjectSet<Call>("Calls")); }
        }
        private ObjectSet<Call> _calls;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CallStep> CallSteps
        {
            // Entities loaded through different sets of the same context share one state manager.
            // If the model relates a CallStep to other entities and both ends are loaded, the
            // context links them by relationship fixup without another query.
            get { return _callSteps  ?? (_callSteps = CreateObjectSet<CallStep>("CallSteps")); }
        }
        private ObjectSet<CallStep> _callSteps;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PriorityCustomer> PriorityCustomers
        {
            get { return _priorityCustomers  ?? (_priorityCustomers = CreateObjectSet<PriorityCustomer>("PriorityCustomers")); }
        }
        private ObjectSet<PriorityCustomer> _priorityCustomers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<User> Users
        {
            // After Dispose on the context, this cached set can no longer run queries. Code that
            // keeps a reference to Users beyond the context's lifetime gets an error on its next
            // query.
            get { return _users  ?? (_users = CreateObjectSet<User>("Users")); }
        }
        private ObjectSet<User> _users;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Company> Companies
        {
            get { return _companies  ?? (_companies = CreateObjectSet<Company>("Companies")); }
        }
        private ObjectSet<Company> _companies;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<RSReasonType> RSReasonTypes
        {
            get { return _rSReasonTypes  ?? (_rSReasonTypes = CreateObjectSet<RSReasonType>("RSReasonTypes")); }
        }
        private ObjectSet<RSReasonType> _rSReasonTypes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ReleaseReason> ReleaseReasons
        {
            get { return _releaseReasons  ?? (_releaseReasons = CreateObjectSet<ReleaseReason>("ReleaseReasons")); }
        }
        private ObjectSet<ReleaseReason> _releaseReasons;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UsersBreaksReporting> UsersBreaksReportings
        {
            get { return _usersBreaksReportings  ?? (_usersBreaksReportings = CreateObjectSet<UsersBreaksReporting>("UsersBreaksReportings")); }
        }
        private ObjectSet<UsersBreaksReporting> _usersBreaksReportings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UsersHoursReporting> UsersHoursReportings
        {
            // Reads after the first are cheap: the ?? check finds the stored set, so repeated
            // access in a loop creates no new ObjectSet.
            get { return _usersHoursReportings  ?? (_usersHoursReportings = CreateObjectSet<UsersHoursReporting>("UsersHoursReportings")); }
        }
        private ObjectSet<UsersHoursReporting> _usersHoursReportings;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<MeckanoErrorLog> MeckanoErrorLogs
        {
            get { return _meckanoErrorLogs  ?? (_meckanoErrorLogs = CreateObjectSet<MeckanoErrorLog>("MeckanoErrorLogs")); }
        }
        private ObjectSet<MeckanoErrorLog> _meckanoErrorLogs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<MeckanoTraceLog> MeckanoTraceLogs
        {
            get { return _meckanoTraceLogs  ?? (_meckanoTraceLogs = CreateObjectSet<MeckanoTraceLog>("MeckanoTraceLogs")); }
        }
        private ObjectSet<MeckanoTraceLog> _meckanoTraceLogs;

        #endregion
        #region Function Imports
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public virtual ObjectResult<sp_get_customerDescription_Result> sp_get_customerDescription()
        {
            // Runs the function import sp_get_customerDescription of the default container with no
            // parameters and maps each returned row to sp_get_customerDescription_Result. The call
            // executes immediately, and the ObjectResult it returns can be enumerated only once,
            // so copy it with ToList when the rows are needed more than once. Being virtual, the
            // method can be overridden by a subclass.
            return base.ExecuteFunction<sp_get_customerDescription_Result>("sp_get_customerDescription");
        }
        #endregion
    }
}
