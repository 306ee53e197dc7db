// Self-tracking entities of the CallBizEntities model. Written by db/model.py from db/model.txt.
using System;
using System.Runtime.Serialization;

namespace CallBizDTO
{
    [DataContract(IsReference = true)]
    public partial class CallScript : IObjectWithChangeTracker
    {
        /// <summary>
        /// Scalar setters in these entities never assign their field directly. They pass the field
        /// by ref to SetValue together with the new value, and the getters read the field.
        /// IsReference on the contract makes DataContractSerializer write each instance once and
        /// refer back to it later, which lets a CallScript and its Sheet point at each other
        /// without endless nesting. CallScript is tied to one Sheet through Form and owns its
        /// Questions, and both links are kept in step with the list on the other side.
        /// </summary>
        [DataMember]
        public DateTime? Created { get { return _created; } set { this.SetValue(ref _created, value); } }
        /// <summary>
        /// Backing fields like this one hold the value that SetValue writes through the ref. They
        /// carry no DataMember of their own, so only the public property appears in the contract.
        /// </summary>
        private DateTime? _created;
        /// <summary>
        /// Form holds a Sheet object. Its setter keeps Sheet.CallScripts in step by hand instead of
        /// calling SetValue, so reference changes do not take the same path as scalar changes.
        /// </summary>
        [DataMember]
        public Sheet Form
        {
            get { return _form; }
            set
            {
                // The ReferenceEquals test makes a repeated assignment of the current Sheet a
                // no-op, so the remove and add below run only on a real change, and a re-entrant
                // call with the same Sheet stops here.
                if (!ReferenceEquals(_form, value))
                {
                    // Detaching from the old Sheet first keeps the script from sitting in two
                    // CallScripts lists at the same time.
                    if (_form != null) { _form.CallScripts.Remove(this); }
                    // The field is updated before the Add, so if adding re-enters this setter with
                    // the same Sheet, the guard already sees that Sheet as current.
                    _form = value;
                    // Example: moving from Sheet A to Sheet B removes this script from
                    // A.CallScripts, stores B, then adds it to B.CallScripts; assigning null only
                    // removes it from A. FormID is not touched, so it keeps its old number until
                    // it is set separately.
                    if (value != null) { value.CallScripts.Add(this); }
                }
            }
        }
        private Sheet _form;
        /// <summary>
        /// A plain int, so a script whose FormID was never set reads 0, not null, and the value
        /// does not follow the Form reference above.
        /// </summary>
        [DataMember]
        public int FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int _formID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Three states: a test of IsActive == true treats null the same as false, while a test of
        /// IsActive == false treats null as not false.
        /// </summary>
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// The getter builds a missing list through the property setter rather than the field, so
        /// even a lazily created list gets its Fixup. Fixup is a lambda that sets a Question's
        /// CallScript to this script, which runs the Question side's remove-then-add logic.
        /// Assigning null clears the field, and the next read then builds a fresh empty list.
        /// </summary>
        [DataMember]
        public TrackableCollection<Question> Questions { get { return _questions ?? (Questions = new TrackableCollection<Question>()); } set { _questions = value; if (value != null) { value.Fixup = item => item.CallScript = this; } } }
        private TrackableCollection<Question> _questions;

        /// <summary>
        /// Created on first read. Null may be assigned, and the next read then makes a new tracker,
        /// so this getter never returns null. ChangeTracker is itself a data member, so the tracker
        /// travels with the entity and arrives with the other members.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// Runs after DataContractSerializer has filled every member, so tracking is switched on
        /// only once the received values are in place. Instances made with new skip this step and
        /// keep whatever state their tracker starts with.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallScriptTemplate : IObjectWithChangeTracker
    {
        /// <summary>
        /// A template holds just its ID and a list of CallScriptTemplateQuestion. The list carries
        /// no Fixup, because the question type has no object reference back to its template, only
        /// the nullable CallScriptTemplateID number.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// The setter only stores the list, so a question added to it keeps its old
        /// CallScriptTemplateID; the number has to be set separately for the two to agree.
        /// </summary>
        [DataMember]
        public TrackableCollection<CallScriptTemplateQuestion> CallScriptTemplateQuestions { get { return _callScriptTemplateQuestions ?? (CallScriptTemplateQuestions = new TrackableCollection<CallScriptTemplateQuestion>()); } set { _callScriptTemplateQuestions = value; } }
        private TrackableCollection<CallScriptTemplateQuestion> _callScriptTemplateQuestions;

        /// <summary>
        /// The ?? keeps any tracker already assigned, including one carried in by deserialization,
        /// and creates a tracker only when the field is empty.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// If the payload carried no tracker, reading ChangeTracker here creates one, so the flag
        /// always lands on a live object.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallScriptTemplateAnswer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Leaf of the template tree: an ID and the nullable number of its question, with no object
        /// reference in either direction.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Null means no question. Nothing in this class checks the number against any question's
        /// CallScriptTemplateAnswers list.
        /// </summary>
        [DataMember]
        public int? CallScriptTemplateQuestionID { get { return _callScriptTemplateQuestionID; } set { this.SetValue(ref _callScriptTemplateQuestionID, value); } }
        private int? _callScriptTemplateQuestionID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// Same switch-on after deserialization as every entity here; an answer built in code does
        /// not pass through it.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallScriptTemplateQuestion : IObjectWithChangeTracker
    {
        /// <summary>
        /// Middle level of the template tree, linked upward only by the CallScriptTemplateID number
        /// and downward by a plain list of answers.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Without a Fixup, putting an answer in this list does not set its
        /// CallScriptTemplateQuestionID, so the list and the numbers agree only if both are set.
        /// </summary>
        [DataMember]
        public TrackableCollection<CallScriptTemplateAnswer> CallScriptTemplateAnswers { get { return _callScriptTemplateAnswers ?? (CallScriptTemplateAnswers = new TrackableCollection<CallScriptTemplateAnswer>()); } set { _callScriptTemplateAnswers = value; } }
        private TrackableCollection<CallScriptTemplateAnswer> _callScriptTemplateAnswers;
        /// <summary>
        /// Nullable, so a question can exist without any template number; the template's own list
        /// is not updated when this number changes.
        /// </summary>
        [DataMember]
        public int? CallScriptTemplateID { get { return _callScriptTemplateID; } set { this.SetValue(ref _callScriptTemplateID, value); } }
        private int? _callScriptTemplateID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Category : IObjectWithChangeTracker
    {
        /// <summary>
        /// Category sits between Department and Sheet. Its Department setter keeps
        /// Department.Categories in step, and its Forms list keeps each Sheet's Category in step.
        /// If Department's Fixup runs for this category it assigns Department to that department,
        /// and once _department already holds it the guard below makes the call a no-op, so the two
        /// sides cannot loop.
        /// </summary>
        [DataMember]
        public Department Department
        {
            get { return _department; }
            set
            {
                // Same guard as the other reference setters: an unchanged value means nothing is
                // removed or added.
                if (!ReferenceEquals(_department, value))
                {
                    // Removal uses _department while it still holds the old Department, so the
                    // category leaves the correct list.
                    if (_department != null) { _department.Categories.Remove(this); }
                    _department = value;
                    // DepartmentID stays as it was; code that moves a Category and relies on the
                    // number has to set it as well.
                    if (value != null) { value.Categories.Add(this); }
                }
            }
        }
        private Department _department;
        /// <summary>
        /// Nullable: a Category may have no department number while its Department reference is
        /// set, and the reverse.
        /// </summary>
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public string Description { get { return _description; } set { this.SetValue(ref _description, value); } }
        private string _description;
        [DataMember]
        public DateTime? FileAddedDate { get { return _fileAddedDate; } set { this.SetValue(ref _fileAddedDate, value); } }
        private DateTime? _fileAddedDate;
        /// <summary>
        /// The Fixup assigns item.Category, which runs Sheet's Category setter, so when the fixup
        /// runs for a Sheet, that Sheet first leaves any other Category's Forms list.
        /// </summary>
        [DataMember]
        public TrackableCollection<Sheet> Forms { get { return _forms ?? (Forms = new TrackableCollection<Sheet>()); } set { _forms = value; if (value != null) { value.Fixup = item => item.Category = this; } } }
        private TrackableCollection<Sheet> _forms;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string InfoFile { get { return _infoFile; } set { this.SetValue(ref _infoFile, value); } }
        private string _infoFile;
        /// <summary>
        /// Like the other bool? flags here, null, false and true are three distinct values;
        /// IsActive == true counts null as not active.
        /// </summary>
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public bool? IsBina { get { return _isBina; } set { this.SetValue(ref _isBina, value); } }
        private bool? _isBina;
        [DataMember]
        public bool? IsConnected { get { return _isConnected; } set { this.SetValue(ref _isConnected, value); } }
        private bool? _isConnected;
        [DataMember]
        public bool? IsDefault { get { return _isDefault; } set { this.SetValue(ref _isDefault, value); } }
        private bool? _isDefault;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;
        /// <summary>
        /// Nullable order: under LINQ ordering on int?, categories without an OrderID sort before
        /// any numbered one.
        /// </summary>
        [DataMember]
        public int? OrderID { get { return _orderID; } set { this.SetValue(ref _orderID, value); } }
        private int? _orderID;
        [DataMember]
        public string SourceFilePath { get { return _sourceFilePath; } set { this.SetValue(ref _sourceFilePath, value); } }
        private string _sourceFilePath;
        /// <summary>
        /// Plain holder without Fixup; each WarningsByCategory records its owner only through its
        /// own CategoryID number.
        /// </summary>
        [DataMember]
        public TrackableCollection<WarningsByCategory> WarningsByCategories { get { return _warningsByCategories ?? (WarningsByCategories = new TrackableCollection<WarningsByCategory>()); } set { _warningsByCategories = value; } }
        private TrackableCollection<WarningsByCategory> _warningsByCategories;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// As elsewhere, tracking turns on only for instances produced by deserialization.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class City : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup pair of ID and Name with no links of its own; Customer holds city values only as
        /// the CityID and MailCityID numbers.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// The same deserialization hook as the larger entities, even though this type has just two
        /// scalars.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ContactAvailability : IObjectWithChangeTracker
    {
        /// <summary>
        /// Availability window for a contact: a date range, a time range and seven day flags.
        /// Contact.ContactAvailabilities has no Fixup, so adding an instance there does not set
        /// ContactId, and ContactId is a plain int that reads 0 until it is assigned.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int ContactId { get { return _contactId; } set { this.SetValue(ref _contactId, value); } }
        private int _contactId;
        /// <summary>
        /// StartDate and EndDate, and StartTime and EndTime, are separate nullable DateTime pairs,
        /// and any of the four may be null independently of the others.
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public DateTime? EndTime { get { return _endTime; } set { this.SetValue(ref _endTime, value); } }
        private DateTime? _endTime;
        /// <summary>
        /// The day flags are non-nullable, so a new instance has all seven false until set; a
        /// Monday-to-Thursday window sets exactly four of them.
        /// </summary>
        [DataMember]
        public bool Friday { get { return _friday; } set { this.SetValue(ref _friday, value); } }
        private bool _friday;
        /// <summary>
        /// Unlike the bool? IsActive on most entities, this one cannot be null and starts false.
        /// </summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        [DataMember]
        public bool Monday { get { return _monday; } set { this.SetValue(ref _monday, value); } }
        private bool _monday;
        [DataMember]
        public bool Saturday { get { return _saturday; } set { this.SetValue(ref _saturday, value); } }
        private bool _saturday;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        [DataMember]
        public DateTime? StartTime { get { return _startTime; } set { this.SetValue(ref _startTime, value); } }
        private DateTime? _startTime;
        [DataMember]
        public bool Sunday { get { return _sunday; } set { this.SetValue(ref _sunday, value); } }
        private bool _sunday;
        [DataMember]
        public bool Thursday { get { return _thursday; } set { this.SetValue(ref _thursday, value); } }
        private bool _thursday;
        [DataMember]
        public bool Tuesday { get { return _tuesday; } set { this.SetValue(ref _tuesday, value); } }
        private bool _tuesday;
        [DataMember]
        public bool Wednesday { get { return _wednesday; } set { this.SetValue(ref _wednesday, value); } }
        private bool _wednesday;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Contact : IObjectWithChangeTracker
    {
        /// <summary>
        /// Contact belongs to one Department through a reference kept in step with
        /// Department.Contacts, and holds a plain list of ContactAvailability.
        /// </summary>
        [DataMember]
        public string Cellular { get { return _cellular; } set { this.SetValue(ref _cellular, value); } }
        private string _cellular;
        /// <summary>
        /// No Fixup here: ContactAvailability points back only through its ContactId number.
        /// </summary>
        [DataMember]
        public TrackableCollection<ContactAvailability> ContactAvailabilities { get { return _contactAvailabilities ?? (ContactAvailabilities = new TrackableCollection<ContactAvailability>()); } set { _contactAvailabilities = value; } }
        private TrackableCollection<ContactAvailability> _contactAvailabilities;
        [DataMember]
        public Department Department
        {
            get { return _department; }
            set
            {
                // Guards against reassigning the current Department, which would otherwise remove
                // this contact and add it back.
                if (!ReferenceEquals(_department, value))
                {
                    // Leave the old department's Contacts list before the field changes.
                    if (_department != null) { _department.Contacts.Remove(this); }
                    _department = value;
                    // Join the new list only after the field holds the new reference; assigning
                    // null leaves the contact in no list. DepartmentID is not updated here.
                    if (value != null) { value.Contacts.Add(this); }
                }
            }
        }
        private Department _department;
        /// <summary>
        /// Nullable and independent of the Department reference above.
        /// </summary>
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public string Email { get { return _email; } set { this.SetValue(ref _email, value); } }
        private string _email;
        [DataMember]
        public string Fax { get { return _fax; } set { this.SetValue(ref _fax, value); } }
        private string _fax;
        [DataMember]
        public string FirsName { get { return _firsName; } set { this.SetValue(ref _firsName, value); } }
        private string _firsName;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Job { get { return _job; } set { this.SetValue(ref _job, value); } }
        private string _job;
        [DataMember]
        public string LastName { get { return _lastName; } set { this.SetValue(ref _lastName, value); } }
        private string _lastName;
        [DataMember]
        public string Phone { get { return _phone; } set { this.SetValue(ref _phone, value); } }
        private string _phone;
        /// <summary>
        /// Nullable number; null and 0 are different values here.
        /// </summary>
        [DataMember]
        public int? TemporaryAvailability { get { return _temporaryAvailability; } set { this.SetValue(ref _temporaryAvailability, value); } }
        private int? _temporaryAvailability;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        /// <summary>
        /// Tracking starts here for contacts received through the serializer, after Department and
        /// the other members are filled.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Customer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Customer carries business and mail addresses, billing and distribution flags, service
        /// dates and several child lists. Only Departments and CustomerPayWays are wired with a
        /// Fixup, since Department and CustomerPayWay are the children with a Customer reference;
        /// CustomerProducts, VipContacts, WarningsByCustomers, CustomerDistributions and Warnings
        /// are plain holders whose items point back only by their CustomerID numbers.
        /// </summary>
        [DataMember]
        public string AboutUs { get { return _aboutUs; } set { this.SetValue(ref _aboutUs, value); } }
        private string _aboutUs;
        [DataMember]
        public int? BizCodeID { get { return _bizCodeID; } set { this.SetValue(ref _bizCodeID, value); } }
        private int? _bizCodeID;
        [DataMember]
        public bool? BlockIsNoDistribution { get { return _blockIsNoDistribution; } set { this.SetValue(ref _blockIsNoDistribution, value); } }
        private bool? _blockIsNoDistribution;
        /// <summary>
        /// The building is stored twice, as int? Building and as BuildingStr, and setting one does
        /// not change the other.
        /// </summary>
        [DataMember]
        public int? Building { get { return _building; } set { this.SetValue(ref _building, value); } }
        private int? _building;
        [DataMember]
        public string BuildingStr { get { return _buildingStr; } set { this.SetValue(ref _buildingStr, value); } }
        private string _buildingStr;
        [DataMember]
        public int? BusinessCategoryID { get { return _businessCategoryID; } set { this.SetValue(ref _businessCategoryID, value); } }
        private int? _businessCategoryID;
        /// <summary>
        /// The city is held only as a number; Customer has no City reference.
        /// </summary>
        [DataMember]
        public int? CityID { get { return _cityID; } set { this.SetValue(ref _cityID, value); } }
        private int? _cityID;
        [DataMember]
        public int? CompanyID { get { return _companyID; } set { this.SetValue(ref _companyID, value); } }
        private int? _companyID;
        [DataMember]
        public int? CustomerCode { get { return _customerCode; } set { this.SetValue(ref _customerCode, value); } }
        private int? _customerCode;
        [DataMember]
        public string CustomerKey { get { return _customerKey; } set { this.SetValue(ref _customerKey, value); } }
        private string _customerKey;
        [DataMember]
        public string CustomerManager { get { return _customerManager; } set { this.SetValue(ref _customerManager, value); } }
        private string _customerManager;
        /// <summary>
        /// Plain list: adding a CustomerProduct here does not set its CustomerID.
        /// </summary>
        [DataMember]
        public TrackableCollection<CustomerProduct> CustomerProducts { get { return _customerProducts ?? (CustomerProducts = new TrackableCollection<CustomerProduct>()); } set { _customerProducts = value; } }
        private TrackableCollection<CustomerProduct> _customerProducts;
        [DataMember]
        public bool? DefaultForBilling { get { return _defaultForBilling; } set { this.SetValue(ref _defaultForBilling, value); } }
        private bool? _defaultForBilling;
        /// <summary>
        /// The Fixup sets each Department's Customer to this customer, and the Department setter
        /// adds it to this list only when its Customer was something else, so that path cannot add
        /// a department twice.
        /// </summary>
        [DataMember]
        public TrackableCollection<Department> Departments { get { return _departments ?? (Departments = new TrackableCollection<Department>()); } set { _departments = value; if (value != null) { value.Fixup = item => item.Customer = this; } } }
        private TrackableCollection<Department> _departments;
        [DataMember]
        public string Description { get { return _description; } set { this.SetValue(ref _description, value); } }
        private string _description;
        [DataMember]
        public string Email { get { return _email; } set { this.SetValue(ref _email, value); } }
        private string _email;
        /// <summary>
        /// The three EndService members are independent; setting EndService neither fills nor
        /// clears EndServiceReason or EndServiceRemark.
        /// </summary>
        [DataMember]
        public DateTime? EndService { get { return _endService; } set { this.SetValue(ref _endService, value); } }
        private DateTime? _endService;
        [DataMember]
        public int? EndServiceReason { get { return _endServiceReason; } set { this.SetValue(ref _endServiceReason, value); } }
        private int? _endServiceReason;
        [DataMember]
        public string EndServiceRemark { get { return _endServiceRemark; } set { this.SetValue(ref _endServiceRemark, value); } }
        private string _endServiceRemark;
        [DataMember]
        public string Fax { get { return _fax; } set { this.SetValue(ref _fax, value); } }
        private string _fax;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public bool? IsMessageDeshVisible { get { return _isMessageDeshVisible; } set { this.SetValue(ref _isMessageDeshVisible, value); } }
        private bool? _isMessageDeshVisible;
        /// <summary>
        /// The mail address repeats the business address shape (building as number and text,
        /// street, city number, zip) in its own fields, and nothing copies one set into the other.
        /// </summary>
        [DataMember]
        public int? MailBuilding { get { return _mailBuilding; } set { this.SetValue(ref _mailBuilding, value); } }
        private int? _mailBuilding;
        [DataMember]
        public string MailBuildingStr { get { return _mailBuildingStr; } set { this.SetValue(ref _mailBuildingStr, value); } }
        private string _mailBuildingStr;
        [DataMember]
        public int? MailCityID { get { return _mailCityID; } set { this.SetValue(ref _mailCityID, value); } }
        private int? _mailCityID;
        [DataMember]
        public string MailStreet { get { return _mailStreet; } set { this.SetValue(ref _mailStreet, value); } }
        private string _mailStreet;
        [DataMember]
        public int? MailZipCode { get { return _mailZipCode; } set { this.SetValue(ref _mailZipCode, value); } }
        private int? _mailZipCode;
        [DataMember]
        public string More { get { return _more; } set { this.SetValue(ref _more, value); } }
        private string _more;
        [DataMember]
        public string Phone { get { return _phone; } set { this.SetValue(ref _phone, value); } }
        private string _phone;
        [DataMember]
        public string Phone2 { get { return _phone2; } set { this.SetValue(ref _phone2, value); } }
        private string _phone2;
        /// <summary>
        /// Non-nullable, so Priority is never missing; an unset customer reads 0.
        /// </summary>
        [DataMember]
        public int Priority { get { return _priority; } set { this.SetValue(ref _priority, value); } }
        private int _priority;
        [DataMember]
        public string ReshetCallTag { get { return _reshetCallTag; } set { this.SetValue(ref _reshetCallTag, value); } }
        private string _reshetCallTag;
        [DataMember]
        public string SalesContact { get { return _salesContact; } set { this.SetValue(ref _salesContact, value); } }
        private string _salesContact;
        [DataMember]
        public string SecureCode { get { return _secureCode; } set { this.SetValue(ref _secureCode, value); } }
        private string _secureCode;
        [DataMember]
        public bool? SendExcel { get { return _sendExcel; } set { this.SetValue(ref _sendExcel, value); } }
        private bool? _sendExcel;
        [DataMember]
        public bool? SendInvoiceByEmail { get { return _sendInvoiceByEmail; } set { this.SetValue(ref _sendInvoiceByEmail, value); } }
        private bool? _sendInvoiceByEmail;
        /// <summary>
        /// Nullable, and not compared with EndService anywhere in this class.
        /// </summary>
        [DataMember]
        public DateTime? StartService { get { return _startService; } set { this.SetValue(ref _startService, value); } }
        private DateTime? _startService;
        [DataMember]
        public string Street { get { return _street; } set { this.SetValue(ref _street, value); } }
        private string _street;
        [DataMember]
        public string SubscriberNum { get { return _subscriberNum; } set { this.SetValue(ref _subscriberNum, value); } }
        private string _subscriberNum;
        [DataMember]
        public string Title { get { return _title; } set { this.SetValue(ref _title, value); } }
        private string _title;
        [DataMember]
        public TrackableCollection<VipContact> VipContacts { get { return _vipContacts ?? (VipContacts = new TrackableCollection<VipContact>()); } set { _vipContacts = value; } }
        private TrackableCollection<VipContact> _vipContacts;
        [DataMember]
        public TrackableCollection<WarningsByCustomer> WarningsByCustomers { get { return _warningsByCustomers ?? (WarningsByCustomers = new TrackableCollection<WarningsByCustomer>()); } set { _warningsByCustomers = value; } }
        private TrackableCollection<WarningsByCustomer> _warningsByCustomers;
        [DataMember]
        public string WebSite { get { return _webSite; } set { this.SetValue(ref _webSite, value); } }
        private string _webSite;
        [DataMember]
        public int? ZipCode { get { return _zipCode; } set { this.SetValue(ref _zipCode, value); } }
        private int? _zipCode;
        /// <summary>
        /// The Fixup sets each CustomerPayWay's Customer to this customer, so the pay way's setter
        /// removes it from any other customer's CustomerPayWays first; CustomerPayWay.CustomerID is
        /// left unchanged.
        /// </summary>
        [DataMember]
        public TrackableCollection<CustomerPayWay> CustomerPayWays { get { return _customerPayWays ?? (CustomerPayWays = new TrackableCollection<CustomerPayWay>()); } set { _customerPayWays = value; if (value != null) { value.Fixup = item => item.Customer = this; } } }
        private TrackableCollection<CustomerPayWay> _customerPayWays;
        [DataMember]
        public TrackableCollection<CustomerDistribution> CustomerDistributions { get { return _customerDistributions ?? (CustomerDistributions = new TrackableCollection<CustomerDistribution>()); } set { _customerDistributions = value; } }
        private TrackableCollection<CustomerDistribution> _customerDistributions;
        /// <summary>
        /// Plain list of Warning; each Warning records its customer only through its CustomerID
        /// number.
        /// </summary>
        [DataMember]
        public TrackableCollection<Warning> Warnings { get { return _warnings ?? (Warnings = new TrackableCollection<Warning>()); } set { _warnings = value; } }
        private TrackableCollection<Warning> _warnings;

        /// <summary>
        /// Customer's tracker is created lazily like the others; replacing it with null just means
        /// the next read builds a fresh one.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Department : IObjectWithChangeTracker
    {
        /// <summary>
        /// Department is the hub of the tree: one Customer above, and Categories, Contacts and
        /// EmergencyMessages below, all three lists wired with a Fixup so their items' Department
        /// reference follows. DepartmentFiles and WarningsByDepartments are plain lists whose items
        /// carry only a DepartmentID number.
        /// </summary>
        [DataMember]
        public string AboutUs { get { return _aboutUs; } set { this.SetValue(ref _aboutUs, value); } }
        private string _aboutUs;
        /// <summary>
        /// The Fixup sets item.Department to this department; Category's setter then moves the
        /// category out of another department's Categories list if it was in one.
        /// </summary>
        [DataMember]
        public TrackableCollection<Category> Categories { get { return _categories ?? (Categories = new TrackableCollection<Category>()); } set { _categories = value; if (value != null) { value.Fixup = item => item.Department = this; } } }
        private TrackableCollection<Category> _categories;
        /// <summary>
        /// Same pattern for contacts: the fixup goes through Contact's Department setter, which
        /// removes the contact from its previous department first.
        /// </summary>
        [DataMember]
        public TrackableCollection<Contact> Contacts { get { return _contacts ?? (Contacts = new TrackableCollection<Contact>()); } set { _contacts = value; if (value != null) { value.Fixup = item => item.Department = this; } } }
        private TrackableCollection<Contact> _contacts;
        [DataMember]
        public Customer Customer
        {
            get { return _customer; }
            set
            {
                // No change means no list work, which also ends a re-entrant call from Customer's
                // Departments fixup.
                if (!ReferenceEquals(_customer, value))
                {
                    // Example: moving from customer A to customer B removes this department from
                    // A.Departments, stores B, then adds it to B.Departments.
                    if (_customer != null) { _customer.Departments.Remove(this); }
                    _customer = value;
                    // CustomerID below is not changed by this setter.
                    if (value != null) { value.Departments.Add(this); }
                }
            }
        }
        private Customer _customer;
        /// <summary>
        /// Non-nullable, unlike most link numbers here: a Department always has a CustomerID value,
        /// 0 when it was never set.
        /// </summary>
        [DataMember]
        public int CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int _customerID;
        /// <summary>
        /// Plain list: DepartmentFile points back only through its nullable DepartmentID.
        /// </summary>
        [DataMember]
        public TrackableCollection<DepartmentFile> DepartmentFiles { get { return _departmentFiles ?? (DepartmentFiles = new TrackableCollection<DepartmentFile>()); } set { _departmentFiles = value; } }
        private TrackableCollection<DepartmentFile> _departmentFiles;
        [DataMember]
        public string Description { get { return _description; } set { this.SetValue(ref _description, value); } }
        private string _description;
        /// <summary>
        /// The Fixup routes through EmergencyMessage's Department setter, so each message sits in
        /// at most one department's list at a time.
        /// </summary>
        [DataMember]
        public TrackableCollection<EmergencyMessage> EmergencyMessages { get { return _emergencyMessages ?? (EmergencyMessages = new TrackableCollection<EmergencyMessage>()); } set { _emergencyMessages = value; if (value != null) { value.Fixup = item => item.Department = this; } } }
        private TrackableCollection<EmergencyMessage> _emergencyMessages;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string LocationDesc { get { return _locationDesc; } set { this.SetValue(ref _locationDesc, value); } }
        private string _locationDesc;
        [DataMember]
        public string LocationUrl { get { return _locationUrl; } set { this.SetValue(ref _locationUrl, value); } }
        private string _locationUrl;
        [DataMember]
        public string More { get { return _more; } set { this.SetValue(ref _more, value); } }
        private string _more;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;
        /// <summary>
        /// Opening time is free text, not a DateTime, so no parsing or range applies to it.
        /// </summary>
        [DataMember]
        public string OpenTime { get { return _openTime; } set { this.SetValue(ref _openTime, value); } }
        private string _openTime;
        /// <summary>
        /// Nullable order number; null sorts before numbered departments under LINQ int? ordering.
        /// </summary>
        [DataMember]
        public int? OrderID { get { return _orderID; } set { this.SetValue(ref _orderID, value); } }
        private int? _orderID;
        [DataMember]
        public string Phone { get { return _phone; } set { this.SetValue(ref _phone, value); } }
        private string _phone;
        /// <summary>
        /// Non-nullable like Customer.Priority; reads 0 when unset.
        /// </summary>
        [DataMember]
        public int Priority { get { return _priority; } set { this.SetValue(ref _priority, value); } }
        private int _priority;
        [DataMember]
        public string Profession { get { return _profession; } set { this.SetValue(ref _profession, value); } }
        private string _profession;
        [DataMember]
        public TrackableCollection<WarningsByDepartment> WarningsByDepartments { get { return _warningsByDepartments ?? (WarningsByDepartments = new TrackableCollection<WarningsByDepartment>()); } set { _warningsByDepartments = value; } }
        private TrackableCollection<WarningsByDepartment> _warningsByDepartments;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class EmergencyContact : IObjectWithChangeTracker
    {
        /// <summary>
        /// Person to reach for an EmergencyMessage; the EmergencyMessage setter keeps
        /// EmergencyMessage.EmergencyContacts in step with this reference.
        /// </summary>
        [DataMember]
        public EmergencyMessage EmergencyMessage
        {
            get { return _emergencyMessage; }
            set
            {
                // Reassigning the same message does nothing, which also stops a re-entrant call
                // from the message's fixup.
                if (!ReferenceEquals(_emergencyMessage, value))
                {
                    // Leave the previous message's list while the field still points at it.
                    if (_emergencyMessage != null) { _emergencyMessage.EmergencyContacts.Remove(this); }
                    _emergencyMessage = value;
                    // EmergencyMessageID below is not updated; the reference and the number are
                    // set separately.
                    if (value != null) { value.EmergencyContacts.Add(this); }
                }
            }
        }
        private EmergencyMessage _emergencyMessage;
        [DataMember]
        public string FullName { get { return _fullName; } set { this.SetValue(ref _fullName, value); } }
        private string _fullName;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Non-nullable here, unlike the bool? IsActive of EmergencyMessage, so a new contact
        /// starts inactive.
        /// </summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        [DataMember]
        public string Mobile { get { return _mobile; } set { this.SetValue(ref _mobile, value); } }
        private string _mobile;
        [DataMember]
        public string Phone { get { return _phone; } set { this.SetValue(ref _phone, value); } }
        private string _phone;
        [DataMember]
        public string Fax { get { return _fax; } set { this.SetValue(ref _fax, value); } }
        private string _fax;
        [DataMember]
        public string Email { get { return _email; } set { this.SetValue(ref _email, value); } }
        private string _email;
        [DataMember]
        public int? EmergencyMessageID { get { return _emergencyMessageID; } set { this.SetValue(ref _emergencyMessageID, value); } }
        private int? _emergencyMessageID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class EmergencyMessage : IObjectWithChangeTracker
    {
        /// <summary>
        /// EmergencyMessage belongs to one Department, kept in step with
        /// Department.EmergencyMessages, and owns its EmergencyContacts with a Fixup back to
        /// itself.
        /// </summary>
        [DataMember]
        public Department Department
        {
            get { return _department; }
            set
            {
                // The guard makes reassigning the current department a no-op.
                if (!ReferenceEquals(_department, value))
                {
                    if (_department != null) { _department.EmergencyMessages.Remove(this); }
                    _department = value;
                    // Add to the new department's list only after the field changed; assigning
                    // null just detaches.
                    if (value != null) { value.EmergencyMessages.Add(this); }
                }
            }
        }
        private Department _department;
        /// <summary>
        /// Nullable and independent of the Department reference.
        /// </summary>
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        /// <summary>
        /// The Fixup sets each contact's EmergencyMessage to this message, which removes the
        /// contact from any other message's list first.
        /// </summary>
        [DataMember]
        public TrackableCollection<EmergencyContact> EmergencyContacts { get { return _emergencyContacts ?? (EmergencyContacts = new TrackableCollection<EmergencyContact>()); } set { _emergencyContacts = value; if (value != null) { value.Fixup = item => item.EmergencyMessage = this; } } }
        private TrackableCollection<EmergencyContact> _emergencyContacts;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// Message text and procedure text are separate strings, and neither is required by this
        /// class.
        /// </summary>
        [DataMember]
        public string MessageDesc { get { return _messageDesc; } set { this.SetValue(ref _messageDesc, value); } }
        private string _messageDesc;
        [DataMember]
        public string ProcedureDesc { get { return _procedureDesc; } set { this.SetValue(ref _procedureDesc, value); } }
        private string _procedureDesc;
        [DataMember]
        public string Subject { get { return _subject; } set { this.SetValue(ref _subject, value); } }
        private string _subject;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Sheet : IObjectWithChangeTracker
    {
        /// <summary>
        /// Sheet sits under a Category, kept in step with Category.Forms, and owns CallScripts,
        /// whose Fixup sets each script's Form back to this sheet. Other entities that hold a
        /// Sheet, namely CallStep.Form and DistributuionsDetail.Form, use plain auto-properties and
        /// do not touch these lists.
        /// </summary>
        [DataMember]
        public TrackableCollection<CallScript> CallScripts { get { return _callScripts ?? (CallScripts = new TrackableCollection<CallScript>()); } set { _callScripts = value; if (value != null) { value.Fixup = item => item.Form = this; } } }
        private TrackableCollection<CallScript> _callScripts;
        [DataMember]
        public Category Category
        {
            get { return _category; }
            set
            {
                // Unchanged category: no remove or add, which ends a re-entrant call from
                // Category's Forms fixup.
                if (!ReferenceEquals(_category, value))
                {
                    // Leaving the old Category's Forms list first keeps the sheet in at most one
                    // such list.
                    if (_category != null) { _category.Forms.Remove(this); }
                    _category = value;
                    // CategoryID is not updated by this setter; set it too where the number is
                    // used.
                    if (value != null) { value.Forms.Add(this); }
                }
            }
        }
        private Category _category;
        /// <summary>
        /// Nullable, so a sheet may have no category number at all.
        /// </summary>
        [DataMember]
        public int? CategoryID { get { return _categoryID; } set { this.SetValue(ref _categoryID, value); } }
        private int? _categoryID;
        [DataMember]
        public string Description { get { return _description; } set { this.SetValue(ref _description, value); } }
        private string _description;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// Three-state: a null IsDefault fails both a test against true and a test against false.
        /// </summary>
        [DataMember]
        public bool? IsDefault { get { return _isDefault; } set { this.SetValue(ref _isDefault, value); } }
        private bool? _isDefault;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;
        [DataMember]
        public int? OrderID { get { return _orderID; } set { this.SetValue(ref _orderID, value); } }
        private int? _orderID;
        /// <summary>
        /// Plain list; WarningsByForm points back only through its SheetID number.
        /// </summary>
        [DataMember]
        public TrackableCollection<WarningsByForm> WarningsByForms { get { return _warningsByForms ?? (WarningsByForms = new TrackableCollection<WarningsByForm>()); } set { _warningsByForms = value; } }
        private TrackableCollection<WarningsByForm> _warningsByForms;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class idxAnswer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup text for an answer, referenced from QuestionAnswer.idxAnswer through a plain
        /// auto-property, so nothing here lists the answers that use it.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string txtValue { get { return _txtValue; } set { this.SetValue(ref _txtValue, value); } }
        private string _txtValue;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class idxQuestion : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup text for a question; unlike idxAnswer it keeps a Questions list whose Fixup sets
        /// each Question's idxQuestion back to this entry.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string txtValue { get { return _txtValue; } set { this.SetValue(ref _txtValue, value); } }
        private string _txtValue;
        /// <summary>
        /// The fixup goes through Question's idxQuestion setter, so a question leaves any other
        /// entry's list before joining this one.
        /// </summary>
        [DataMember]
        public TrackableCollection<Question> Questions { get { return _questions ?? (Questions = new TrackableCollection<Question>()); } set { _questions = value; if (value != null) { value.Fixup = item => item.idxQuestion = this; } } }
        private TrackableCollection<Question> _questions;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Message : IObjectWithChangeTracker
    {
        /// <summary>
        /// Message has a date range, subject and content, and a User_Message list that links it to
        /// users; the list's Fixup sets each row's Message back to this one.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// StartDate and EndDate are both nullable and set independently.
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// IsSystemWide is three-state like IsActive, so null counts as neither system-wide nor
        /// not.
        /// </summary>
        [DataMember]
        public bool? IsSystemWide { get { return _isSystemWide; } set { this.SetValue(ref _isSystemWide, value); } }
        private bool? _isSystemWide;
        [DataMember]
        public string MessageContect { get { return _messageContect; } set { this.SetValue(ref _messageContect, value); } }
        private string _messageContect;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        [DataMember]
        public string Subject { get { return _subject; } set { this.SetValue(ref _subject, value); } }
        private string _subject;
        /// <summary>
        /// The property and its item type share the name User_Message; the Fixup goes through
        /// User_Message's Message setter, which removes the row from another message's list first.
        /// </summary>
        [DataMember]
        public TrackableCollection<User_Message> User_Message { get { return _user_Message ?? (User_Message = new TrackableCollection<User_Message>()); } set { _user_Message = value; if (value != null) { value.Fixup = item => item.Message = this; } } }
        private TrackableCollection<User_Message> _user_Message;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Question : IObjectWithChangeTracker
    {
        /// <summary>
        /// Question is the busiest node of the script graph. It belongs to a CallScript, a
        /// QuestionType and an idxQuestion, each through a synced setter, and owns two lists of
        /// QuestionAnswer: QuestionAnswers, whose items have this as Question, and
        /// NextQuestionAnswers, whose items have this as NextQuestion.
        /// </summary>
        [DataMember]
        public CallScript CallScript
        {
            get { return _callScript; }
            set
            {
                // Guard: no change, no list work.
                if (!ReferenceEquals(_callScript, value))
                {
                    // Leave the old script's Questions while _callScript still points at it.
                    if (_callScript != null) { _callScript.Questions.Remove(this); }
                    _callScript = value;
                    // Joining the new script's Questions happens last; CallScriptID below is left
                    // as it was.
                    if (value != null) { value.Questions.Add(this); }
                }
            }
        }
        private CallScript _callScript;
        /// <summary>
        /// Nullable and separate from the CallScript reference.
        /// </summary>
        [DataMember]
        public int? CallScriptID { get { return _callScriptID; } set { this.SetValue(ref _callScriptID, value); } }
        private int? _callScriptID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Non-nullable IsActive, unlike the bool? on most entities, so a new question starts
        /// false.
        /// </summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        [DataMember]
        public bool? IsFirstQuestion { get { return _isFirstQuestion; } set { this.SetValue(ref _isFirstQuestion, value); } }
        private bool? _isFirstQuestion;
        [DataMember]
        public bool? IsNextQuestionEnabled { get { return _isNextQuestionEnabled; } set { this.SetValue(ref _isNextQuestionEnabled, value); } }
        private bool? _isNextQuestionEnabled;
        [DataMember]
        public bool? IsRequired { get { return _isRequired; } set { this.SetValue(ref _isRequired, value); } }
        private bool? _isRequired;
        [DataMember]
        public string MoreInfo { get { return _moreInfo; } set { this.SetValue(ref _moreInfo, value); } }
        private string _moreInfo;
        /// <summary>
        /// Non-nullable companion to MoreInfo; a new question reads false.
        /// </summary>
        [DataMember]
        public bool MoreInfoBefore { get { return _moreInfoBefore; } set { this.SetValue(ref _moreInfoBefore, value); } }
        private bool _moreInfoBefore;
        /// <summary>
        /// The Fixup sets item.NextQuestion to this question. An answer can be in one question's
        /// QuestionAnswers and another's NextQuestionAnswers: answer X with Question Q1 and
        /// NextQuestion Q2 sits in Q1.QuestionAnswers and Q2.NextQuestionAnswers, and if both are
        /// Q1 it appears in both of Q1's lists.
        /// </summary>
        [DataMember]
        public TrackableCollection<QuestionAnswer> NextQuestionAnswers { get { return _nextQuestionAnswers ?? (NextQuestionAnswers = new TrackableCollection<QuestionAnswer>()); } set { _nextQuestionAnswers = value; if (value != null) { value.Fixup = item => item.NextQuestion = this; } } }
        private TrackableCollection<QuestionAnswer> _nextQuestionAnswers;
        /// <summary>
        /// The Fixup sets item.Question to this question, moving the answer out of another
        /// question's QuestionAnswers first.
        /// </summary>
        [DataMember]
        public TrackableCollection<QuestionAnswer> QuestionAnswers { get { return _questionAnswers ?? (QuestionAnswers = new TrackableCollection<QuestionAnswer>()); } set { _questionAnswers = value; if (value != null) { value.Fixup = item => item.Question = this; } } }
        private TrackableCollection<QuestionAnswer> _questionAnswers;
        [DataMember]
        public QuestionType QuestionType
        {
            get { return _questionType; }
            set
            {
                // Unchanged type means nothing to do, which also stops a re-entrant call from
                // QuestionType's Questions fixup.
                if (!ReferenceEquals(_questionType, value))
                {
                    // The question leaves the old type's Questions before the field changes.
                    if (_questionType != null) { _questionType.Questions.Remove(this); }
                    _questionType = value;
                    // TypeID is not updated here; the number and the reference are set separately.
                    if (value != null) { value.Questions.Add(this); }
                }
            }
        }
        private QuestionType _questionType;
        /// <summary>
        /// Non-nullable position value; it reads 0 when never set.
        /// </summary>
        [DataMember]
        public int SetOrder { get { return _setOrder; } set { this.SetValue(ref _setOrder, value); } }
        private int _setOrder;
        /// <summary>
        /// Nullable number kept apart from the QuestionType reference.
        /// </summary>
        [DataMember]
        public int? TypeID { get { return _typeID; } set { this.SetValue(ref _typeID, value); } }
        private int? _typeID;
        /// <summary>
        /// Non-nullable, reads 0 until set.
        /// </summary>
        [DataMember]
        public int ValueID { get { return _valueID; } set { this.SetValue(ref _valueID, value); } }
        private int _valueID;
        /// <summary>
        /// Plain list; WarningsByQuestion records its question only by QuestionID.
        /// </summary>
        [DataMember]
        public TrackableCollection<WarningsByQuestion> WarningsByQuestions { get { return _warningsByQuestions ?? (WarningsByQuestions = new TrackableCollection<WarningsByQuestion>()); } set { _warningsByQuestions = value; } }
        private TrackableCollection<WarningsByQuestion> _warningsByQuestions;
        [DataMember]
        public string WaterMark { get { return _waterMark; } set { this.SetValue(ref _waterMark, value); } }
        private string _waterMark;
        /// <summary>
        /// Synced like the other Question references: the setter keeps idxQuestion.Questions in
        /// step with this property.
        /// </summary>
        [DataMember]
        public idxQuestion idxQuestion
        {
            get { return _idxQuestion; }
            set
            {
                // A repeated assignment is a no-op, which also ends a re-entrant call from
                // idxQuestion's Questions fixup.
                if (!ReferenceEquals(_idxQuestion, value))
                {
                    // Remove from the old entry's list first.
                    if (_idxQuestion != null) { _idxQuestion.Questions.Remove(this); }
                    _idxQuestion = value;
                    // Add to the new entry's list last; null just detaches.
                    if (value != null) { value.Questions.Add(this); }
                }
            }
        }
        private idxQuestion _idxQuestion;

        /// <summary>
        /// Question's tracker follows the same lazy rule; it is replaced wholesale when a
        /// serialized tracker arrives.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class QuestionAnswer : IObjectWithChangeTracker
    {
        /// <summary>
        /// QuestionAnswer points at two questions, Question and NextQuestion, and each reference is
        /// kept in step with a different list on Question. idxAnswer is a plain auto-property
        /// without any sync.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string MoreInfo { get { return _moreInfo; } set { this.SetValue(ref _moreInfo, value); } }
        private string _moreInfo;
        [DataMember]
        public Question NextQuestion
        {
            get { return _nextQuestion; }
            set
            {
                // Guard: the same next question again does nothing.
                if (!ReferenceEquals(_nextQuestion, value))
                {
                    // Leaves the previous NextQuestionAnswers list, not QuestionAnswers; the two
                    // references never touch each other's lists.
                    if (_nextQuestion != null) { _nextQuestion.NextQuestionAnswers.Remove(this); }
                    _nextQuestion = value;
                    // Null detaches from any next question; NextQuestionID stays unchanged.
                    if (value != null) { value.NextQuestionAnswers.Add(this); }
                }
            }
        }
        private Question _nextQuestion;
        /// <summary>
        /// Nullable number, independent of the NextQuestion reference.
        /// </summary>
        [DataMember]
        public int? NextQuestionID { get { return _nextQuestionID; } set { this.SetValue(ref _nextQuestionID, value); } }
        private int? _nextQuestionID;
        [DataMember]
        public Question Question
        {
            get { return _question; }
            set
            {
                // Same guard for the Question reference.
                if (!ReferenceEquals(_question, value))
                {
                    // Leave the old question's QuestionAnswers while _question still refers to it.
                    if (_question != null) { _question.QuestionAnswers.Remove(this); }
                    _question = value;
                    // QuestionID is not updated by this setter.
                    if (value != null) { value.QuestionAnswers.Add(this); }
                }
            }
        }
        private Question _question;
        [DataMember]
        public int? QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int? _questionID;
        /// <summary>
        /// Non-nullable, reads 0 until set.
        /// </summary>
        [DataMember]
        public int ValueID { get { return _valueID; } set { this.SetValue(ref _valueID, value); } }
        private int _valueID;
        /// <summary>
        /// Plain list; WarningsByAnswer points back only by QuestionAnswerID.
        /// </summary>
        [DataMember]
        public TrackableCollection<WarningsByAnswer> WarningsByAnswers { get { return _warningsByAnswers ?? (WarningsByAnswers = new TrackableCollection<WarningsByAnswer>()); } set { _warningsByAnswers = value; } }
        private TrackableCollection<WarningsByAnswer> _warningsByAnswers;
        /// <summary>
        /// An auto-property: it is not routed through SetValue and is not reflected in any list on
        /// idxAnswer.
        /// </summary>
        [DataMember]
        public idxAnswer idxAnswer { get; set; }

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class QuestionType : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup of question kinds whose Questions list has a Fixup that sets each Question's
        /// QuestionType back to this one.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;
        /// <summary>
        /// The fixup uses Question's QuestionType setter, which removes the question from another
        /// type's list first.
        /// </summary>
        [DataMember]
        public TrackableCollection<Question> Questions { get { return _questions ?? (Questions = new TrackableCollection<Question>()); } set { _questions = value; if (value != null) { value.Fixup = item => item.QuestionType = this; } } }
        private TrackableCollection<Question> _questions;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class RelationsType : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup pair of ID and Value; Warning holds it both as the RelationType number and as its
        /// RelationsType auto-property.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Value { get { return _value; } set { this.SetValue(ref _value, value); } }
        private string _value;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class User_Message : IObjectWithChangeTracker
    {
        /// <summary>
        /// Link row between a Message and a user: the Message side is synced with
        /// Message.User_Message, while the User side is a plain auto-property.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public Message Message
        {
            get { return _message; }
            set
            {
                // Guard against reassigning the current message.
                if (!ReferenceEquals(_message, value))
                {
                    // Leave the old message's list first.
                    if (_message != null) { _message.User_Message.Remove(this); }
                    _message = value;
                    // Join the new message's list; MessageID is left as it was.
                    if (value != null) { value.User_Message.Add(this); }
                }
            }
        }
        private Message _message;
        [DataMember]
        public int? MessageID { get { return _messageID; } set { this.SetValue(ref _messageID, value); } }
        private int? _messageID;
        /// <summary>
        /// Auto-property with no list on User to keep in step; UserID below is separate.
        /// </summary>
        [DataMember]
        public User User { get; set; }
        [DataMember]
        public int? UserID { get { return _userID; } set { this.SetValue(ref _userID, value); } }
        private int? _userID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class UsersAction : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup of user actions with ID, Name and a three-state IsActive; CallStep holds one
        /// through its UsersAction auto-property.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Warning : IObjectWithChangeTracker
    {
        /// <summary>
        /// Warning carries a message, an end date, an active flag and a relation given by the
        /// RelationId and RelationType numbers, plus a RelationsType auto-property.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        /// <summary>
        /// Non-nullable here, while the WarningsBy types use int? RelationId; a Warning always has
        /// a number, 0 when unset.
        /// </summary>
        [DataMember]
        public int RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int _relationId;
        /// <summary>
        /// RelationType is a plain number; the RelationsType object below is not derived from it,
        /// so the two can disagree.
        /// </summary>
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        /// <summary>
        /// Auto-property, not routed through SetValue.
        /// </summary>
        [DataMember]
        public RelationsType RelationsType { get; set; }

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class BizCategory : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup pair of ID and Name with no links of its own.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class BusinessCategory : IObjectWithChangeTracker
    {
        /// <summary>
        /// Another ID and Name lookup; Customer's BusinessCategoryID is a plain nullable number,
        /// and nothing here holds a BusinessCategory object.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class UsersPresence : IObjectWithChangeTracker
    {
        /// <summary>
        /// Only an ID and the tracker make up the contract.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class idxBank : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup of ID and Name; idxBankBranch carries a BankID number but no reference to this
        /// type.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class idxBankBranch : IObjectWithChangeTracker
    {
        /// <summary>
        /// Nullable BankID: a branch may exist with no bank number.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? BankID { get { return _bankID; } set { this.SetValue(ref _bankID, value); } }
        private int? _bankID;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class DepartmentFile : IObjectWithChangeTracker
    {
        /// <summary>
        /// DepartmentFile records only an ID, an active flag and a department number;
        /// Department.DepartmentFiles holds these without a Fixup.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Non-nullable flag, false on a new instance.
        /// </summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Bundle : IObjectWithChangeTracker
    {
        /// <summary>
        /// Bundle owns BundleProducts through a list whose Fixup sets each row's Bundle back to
        /// this bundle.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// The fixup goes through BundleProduct's Bundle setter, moving the row out of another
        /// bundle's list first.
        /// </summary>
        [DataMember]
        public TrackableCollection<BundleProduct> BundleProducts { get { return _bundleProducts ?? (BundleProducts = new TrackableCollection<BundleProduct>()); } set { _bundleProducts = value; if (value != null) { value.Fixup = item => item.Bundle = this; } } }
        private TrackableCollection<BundleProduct> _bundleProducts;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class BundleProduct : IObjectWithChangeTracker
    {
        /// <summary>
        /// Row joining a Bundle and a Product. Bundle is synced with Bundle.BundleProducts; Product
        /// is a plain auto-property. BundleID and ProductID are non-nullable ints, 0 until set.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int BundleID { get { return _bundleID; } set { this.SetValue(ref _bundleID, value); } }
        private int _bundleID;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// Auto-property: no list on Product is updated and ProductID is left alone.
        /// </summary>
        [DataMember]
        public Product Product { get; set; }
        [DataMember]
        public Bundle Bundle
        {
            get { return _bundle; }
            set
            {
                // Reassigning the same bundle is a no-op.
                if (!ReferenceEquals(_bundle, value))
                {
                    // Leave the old bundle's list before the field changes.
                    if (_bundle != null) { _bundle.BundleProducts.Remove(this); }
                    _bundle = value;
                    // BundleID is not touched here.
                    if (value != null) { value.BundleProducts.Add(this); }
                }
            }
        }
        private Bundle _bundle;
        [DataMember]
        public int ProductID { get { return _productID; } set { this.SetValue(ref _productID, value); } }
        private int _productID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Product : IObjectWithChangeTracker
    {
        /// <summary>
        /// Product has an ID, a non-nullable IsActive and a nullable Distribution number, and no
        /// lists.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        /// <summary>
        /// Nullable: null and 0 are distinct values.
        /// </summary>
        [DataMember]
        public int? Distribution { get { return _distribution; } set { this.SetValue(ref _distribution, value); } }
        private int? _distribution;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class DistributuionsDetail : IObjectWithChangeTracker
    {
        /// <summary>
        /// Detail row with a DistributionID, a non-nullable FormID and a Sheet auto-property; it is
        /// held in CustomerDistribution.DistributuionsDetails, a list without Fixup, so membership
        /// there changes none of these numbers.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? DistributionID { get { return _distributionID; } set { this.SetValue(ref _distributionID, value); } }
        private int? _distributionID;
        [DataMember]
        public int FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int _formID;
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        /// <summary>
        /// Nullable; null and 0 are distinct values.
        /// </summary>
        [DataMember]
        public int? LastCallID { get { return _lastCallID; } set { this.SetValue(ref _lastCallID, value); } }
        private int? _lastCallID;
        /// <summary>
        /// Auto-property: setting Form changes neither FormID nor any list on Sheet.
        /// </summary>
        [DataMember]
        public Sheet Form { get; set; }

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class DistributionsList : IObjectWithChangeTracker
    {
        /// <summary>
        /// Record of one send: a type, a remark, a date and a status, with a Call auto-property and
        /// a nullable CallID number kept separately.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Auto-property; Call keeps no list of these rows.
        /// </summary>
        [DataMember]
        public Call Call { get; set; }
        [DataMember]
        public int DistributionType { get { return _distributionType; } set { this.SetValue(ref _distributionType, value); } }
        private int _distributionType;
        [DataMember]
        public string Remark { get { return _remark; } set { this.SetValue(ref _remark, value); } }
        private string _remark;
        [DataMember]
        public DateTime? SendDate { get { return _sendDate; } set { this.SetValue(ref _sendDate, value); } }
        private DateTime? _sendDate;
        /// <summary>
        /// Non-nullable Status: a new row reads false.
        /// </summary>
        [DataMember]
        public bool Status { get { return _status; } set { this.SetValue(ref _status, value); } }
        private bool _status;
        [DataMember]
        public int? CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int? _callID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class UsersAgent : IObjectWithChangeTracker
    {
        /// <summary>
        /// Links an ID to a nullable user number; User.UsersAgents holds these without a Fixup.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? UserID { get { return _userID; } set { this.SetValue(ref _userID, value); } }
        private int? _userID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class VipContact : IObjectWithChangeTracker
    {
        /// <summary>
        /// VipContact has an identification value and an answer, with customer and department
        /// numbers; its Department auto-property and DepartmentID number are independent, and
        /// Customer.VipContacts keeps it without a Fixup.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Answer { get { return _answer; } set { this.SetValue(ref _answer, value); } }
        private string _answer;
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public string IdentificationValue { get { return _identificationValue; } set { this.SetValue(ref _identificationValue, value); } }
        private string _identificationValue;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// Auto-property: not routed through SetValue and not listed on Department.
        /// </summary>
        [DataMember]
        public Department Department { get; set; }
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerProduct : IObjectWithChangeTracker
    {
        /// <summary>
        /// Customer product row: customer and product numbers, a Product auto-property, a decimal
        /// data value with its nullable data type, and a start date.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        /// <summary>
        /// Non-nullable flag, false on a new row.
        /// </summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        [DataMember]
        public int? ProductID { get { return _productID; } set { this.SetValue(ref _productID, value); } }
        private int? _productID;
        /// <summary>
        /// Auto-property independent of ProductID.
        /// </summary>
        [DataMember]
        public Product Product { get; set; }
        /// <summary>
        /// decimal? keeps exact decimal digits; null means no value, which is distinct from 0.
        /// </summary>
        [DataMember]
        public decimal? DataValue { get { return _dataValue; } set { this.SetValue(ref _dataValue, value); } }
        private decimal? _dataValue;
        [DataMember]
        public int? ProductDataType { get { return _productDataType; } set { this.SetValue(ref _productDataType, value); } }
        private int? _productDataType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerDistribution : IObjectWithChangeTracker
    {
        /// <summary>
        /// A customer's distribution setting, tied to a CustomerProduct through both an
        /// auto-property and a nullable number, with flags for online and empty sends and a list of
        /// detail rows.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public CustomerProduct CustomerProduct { get; set; }
        [DataMember]
        public string DistributionValue { get { return _distributionValue; } set { this.SetValue(ref _distributionValue, value); } }
        private string _distributionValue;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// Three-state flags: a null IsOnline or IsSendEmptyEmail is neither true nor false.
        /// </summary>
        [DataMember]
        public bool? IsOnline { get { return _isOnline; } set { this.SetValue(ref _isOnline, value); } }
        private bool? _isOnline;
        [DataMember]
        public bool? IsSendEmptyEmail { get { return _isSendEmptyEmail; } set { this.SetValue(ref _isSendEmptyEmail, value); } }
        private bool? _isSendEmptyEmail;
        /// <summary>
        /// Plain list without Fixup.
        /// </summary>
        [DataMember]
        public TrackableCollection<DistributuionsDetail> DistributuionsDetails { get { return _distributuionsDetails ?? (DistributuionsDetails = new TrackableCollection<DistributuionsDetail>()); } set { _distributuionsDetails = value; } }
        private TrackableCollection<DistributuionsDetail> _distributuionsDetails;
        /// <summary>
        /// Separate from the CustomerProduct auto-property above.
        /// </summary>
        [DataMember]
        public int? CustomerProductID { get { return _customerProductID; } set { this.SetValue(ref _customerProductID, value); } }
        private int? _customerProductID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ContactMessagesQueue : IObjectWithChangeTracker
    {
        /// <summary>
        /// Queue entry for one contact of a MessagesQueue. The MessagesQueue reference is synced
        /// with MessagesQueue.ContactMessagesQueues; Contact and EmergencyContact are
        /// auto-properties. ContactType and StatusID are non-nullable ints.
        /// </summary>
        [DataMember]
        public Contact Contact { get; set; }
        [DataMember]
        public int? ContactID { get { return _contactID; } set { this.SetValue(ref _contactID, value); } }
        private int? _contactID;
        /// <summary>
        /// Non-nullable, reads 0 until set.
        /// </summary>
        [DataMember]
        public int ContactType { get { return _contactType; } set { this.SetValue(ref _contactType, value); } }
        private int _contactType;
        [DataMember]
        public EmergencyContact EmergencyContact { get; set; }
        [DataMember]
        public int? EmergencyContactID { get { return _emergencyContactID; } set { this.SetValue(ref _emergencyContactID, value); } }
        private int? _emergencyContactID;
        [DataMember]
        public int? FreeContactID { get { return _freeContactID; } set { this.SetValue(ref _freeContactID, value); } }
        private int? _freeContactID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? LastUpdate { get { return _lastUpdate; } set { this.SetValue(ref _lastUpdate, value); } }
        private DateTime? _lastUpdate;
        [DataMember]
        public int? MessageID { get { return _messageID; } set { this.SetValue(ref _messageID, value); } }
        private int? _messageID;
        [DataMember]
        public MessagesQueue MessagesQueue
        {
            get { return _messagesQueue; }
            set
            {
                // Guard: reassigning the same queue changes nothing.
                if (!ReferenceEquals(_messagesQueue, value))
                {
                    // Leave the old queue's list while the field still points at it.
                    if (_messagesQueue != null) { _messagesQueue.ContactMessagesQueues.Remove(this); }
                    _messagesQueue = value;
                    // MessageID is left alone; the reference and the number are set separately.
                    if (value != null) { value.ContactMessagesQueues.Add(this); }
                }
            }
        }
        private MessagesQueue _messagesQueue;
        [DataMember]
        public string SendTo { get { return _sendTo; } set { this.SetValue(ref _sendTo, value); } }
        private string _sendTo;
        /// <summary>
        /// Nullable count; null and 0 are distinct.
        /// </summary>
        [DataMember]
        public int? SmsCount { get { return _smsCount; } set { this.SetValue(ref _smsCount, value); } }
        private int? _smsCount;
        [DataMember]
        public string StatusDesc { get { return _statusDesc; } set { this.SetValue(ref _statusDesc, value); } }
        private string _statusDesc;
        /// <summary>
        /// Non-nullable status number, 0 on a new entry.
        /// </summary>
        [DataMember]
        public int StatusID { get { return _statusID; } set { this.SetValue(ref _statusID, value); } }
        private int _statusID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class WarningsByAnswer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Warnings attached to a QuestionAnswer share one shape with the other WarningsBy types:
        /// an optional customer number, start and end dates, an active flag, a message, a nullable
        /// RelationId, a non-nullable RelationType, and finally the number of the record they hang
        /// on, here QuestionAnswerID.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        [DataMember]
        public int? RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int? _relationId;
        /// <summary>
        /// Non-nullable, unlike RelationId above: a new row reads RelationType 0 and RelationId
        /// null.
        /// </summary>
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// Only a number: QuestionAnswer.WarningsByAnswers holds these rows without a Fixup, so
        /// adding to that list does not set it.
        /// </summary>
        [DataMember]
        public int? QuestionAnswerID { get { return _questionAnswerID; } set { this.SetValue(ref _questionAnswerID, value); } }
        private int? _questionAnswerID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class WarningsByCategory : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same shape as WarningsByAnswer, hanging on a Category through CategoryID.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        [DataMember]
        public int? RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int? _relationId;
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// Category.WarningsByCategories has no Fixup, so this number is set on its own.
        /// </summary>
        [DataMember]
        public int? CategoryID { get { return _categoryID; } set { this.SetValue(ref _categoryID, value); } }
        private int? _categoryID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class WarningsByCustomer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same shape again, except that the owner number is CustomerID itself, so there is no
        /// second customer field.
        /// </summary>
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        [DataMember]
        public int? RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int? _relationId;
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// Customer.WarningsByCustomers has no Fixup; adding to that list does not set this number.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class WarningsByDepartment : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same shape, hanging on a Department through DepartmentID.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        [DataMember]
        public int? RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int? _relationId;
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// Set on its own; Department.WarningsByDepartments does not fill it.
        /// </summary>
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class WarningsByForm : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same shape, hanging on a Sheet through SheetID.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        [DataMember]
        public int? RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int? _relationId;
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// The rows are held in Sheet.WarningsByForms, and neither that list nor this number sets
        /// the other.
        /// </summary>
        [DataMember]
        public int? SheetID { get { return _sheetID; } set { this.SetValue(ref _sheetID, value); } }
        private int? _sheetID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class WarningsByQuestion : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same shape, hanging on a Question through QuestionID.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Message { get { return _message; } set { this.SetValue(ref _message, value); } }
        private string _message;
        [DataMember]
        public int? RelationId { get { return _relationId; } set { this.SetValue(ref _relationId, value); } }
        private int? _relationId;
        [DataMember]
        public int RelationType { get { return _relationType; } set { this.SetValue(ref _relationType, value); } }
        private int _relationType;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// Question.WarningsByQuestions has no Fixup, so this number is set on its own.
        /// </summary>
        [DataMember]
        public int? QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int? _questionID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class lead : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lead row: contact names, phone, e-mail, an optional customer number and name, and the
        /// date it was added, with no Customer reference.
        /// </summary>
        [DataMember]
        public DateTime? AddDate { get { return _addDate; } set { this.SetValue(ref _addDate, value); } }
        private DateTime? _addDate;
        /// <summary>
        /// Nullable: a lead may have no customer number while CustomerName still holds text.
        /// </summary>
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public string CustomerName { get { return _customerName; } set { this.SetValue(ref _customerName, value); } }
        private string _customerName;
        [DataMember]
        public string Email { get { return _email; } set { this.SetValue(ref _email, value); } }
        private string _email;
        [DataMember]
        public string FirstName { get { return _firstName; } set { this.SetValue(ref _firstName, value); } }
        private string _firstName;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string LastName { get { return _lastName; } set { this.SetValue(ref _lastName, value); } }
        private string _lastName;
        [DataMember]
        public string Phone { get { return _phone; } set { this.SetValue(ref _phone, value); } }
        private string _phone;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerTracking : IObjectWithChangeTracker
    {
        /// <summary>
        /// Only the ID and the shared tracker plumbing are exposed.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class sysdiagram : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID plus tracker; with IsReference, even this small type is written once and referred
        /// back to on repeat.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class EasyRun_Customer : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID plus tracker only.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Temp4 : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID plus tracker only, like the other single-key types.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallTrace : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID plus tracker only; no call or step references are held.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallsReport : IObjectWithChangeTracker
    {
        /// <summary>
        /// Report row of one call: customer and department numbers, the user name as text, the call
        /// rendered as plain, HTML and SMS strings, a start date, a no-billing flag and two decimal
        /// durations.
        /// </summary>
        [DataMember]
        public string CallString { get { return _callString; } set { this.SetValue(ref _callString, value); } }
        private string _callString;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public string HtmlString { get { return _htmlString; } set { this.SetValue(ref _htmlString, value); } }
        private string _htmlString;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsNoBilling { get { return _isNoBilling; } set { this.SetValue(ref _isNoBilling, value); } }
        private bool? _isNoBilling;
        [DataMember]
        public string SmsString { get { return _smsString; } set { this.SetValue(ref _smsString, value); } }
        private string _smsString;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        /// <summary>
        /// TotalTime and CallTime are non-nullable decimals, 0 when unset.
        /// </summary>
        [DataMember]
        public decimal TotalTime { get { return _totalTime; } set { this.SetValue(ref _totalTime, value); } }
        private decimal _totalTime;
        [DataMember]
        public string UserName { get { return _userName; } set { this.SetValue(ref _userName, value); } }
        private string _userName;
        [DataMember]
        public decimal CallTime { get { return _callTime; } set { this.SetValue(ref _callTime, value); } }
        private decimal _callTime;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class MessagesQueue : IObjectWithChangeTracker
    {
        /// <summary>
        /// MessagesQueue is one queued message of a Call. Call is synced with Call.MessagesQueues;
        /// CallStep and Customer are auto-properties; ContactMessagesQueues holds the per-contact
        /// entries with a Fixup back to this queue.
        /// </summary>
        [DataMember]
        public DateTime? Added { get { return _added; } set { this.SetValue(ref _added, value); } }
        private DateTime? _added;
        [DataMember]
        public Call Call
        {
            get { return _call; }
            set
            {
                // Guard: the same Call again does nothing, which ends a re-entrant call from
                // Call's fixup.
                if (!ReferenceEquals(_call, value))
                {
                    // Leave the old call's list first.
                    if (_call != null) { _call.MessagesQueues.Remove(this); }
                    _call = value;
                    // CallID is not changed by this setter.
                    if (value != null) { value.MessagesQueues.Add(this); }
                }
            }
        }
        private Call _call;
        [DataMember]
        public int? CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int? _callID;
        /// <summary>
        /// Auto-property, independent of CallStepID.
        /// </summary>
        [DataMember]
        public CallStep CallStep { get; set; }
        [DataMember]
        public int? CallStepID { get { return _callStepID; } set { this.SetValue(ref _callStepID, value); } }
        private int? _callStepID;
        /// <summary>
        /// The Fixup sets each entry's MessagesQueue to this queue, so an entry leaves any other
        /// queue's list before joining this one.
        /// </summary>
        [DataMember]
        public TrackableCollection<ContactMessagesQueue> ContactMessagesQueues { get { return _contactMessagesQueues ?? (ContactMessagesQueues = new TrackableCollection<ContactMessagesQueue>()); } set { _contactMessagesQueues = value; if (value != null) { value.Fixup = item => item.MessagesQueue = this; } } }
        private TrackableCollection<ContactMessagesQueue> _contactMessagesQueues;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? DistributionID { get { return _distributionID; } set { this.SetValue(ref _distributionID, value); } }
        private int? _distributionID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string LastDistribution { get { return _lastDistribution; } set { this.SetValue(ref _lastDistribution, value); } }
        private string _lastDistribution;
        [DataMember]
        public string MsgSubject { get { return _msgSubject; } set { this.SetValue(ref _msgSubject, value); } }
        private string _msgSubject;
        /// <summary>
        /// Non-nullable type number, 0 when unset.
        /// </summary>
        [DataMember]
        public int MsgType { get { return _msgType; } set { this.SetValue(ref _msgType, value); } }
        private int _msgType;
        [DataMember]
        public string MsgValue { get { return _msgValue; } set { this.SetValue(ref _msgValue, value); } }
        private string _msgValue;
        /// <summary>
        /// Auto-property: setting it leaves CustomerID alone and adds to no list on Customer.
        /// </summary>
        [DataMember]
        public Customer Customer { get; set; }

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Setting : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID plus tracker only.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class DistributionRender : IObjectWithChangeTracker
    {
        /// <summary>
        /// Rendering row for a distribution: CustomerID, DistributionType and FormID are
        /// non-nullable ints, while DistributionID and FromCall are nullable; IsSendEmptyEmail is a
        /// plain bool here, unlike the bool? on CustomerDistribution.
        /// </summary>
        [DataMember]
        public int CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int _customerID;
        [DataMember]
        public int? DistributionID { get { return _distributionID; } set { this.SetValue(ref _distributionID, value); } }
        private int? _distributionID;
        [DataMember]
        public int DistributionType { get { return _distributionType; } set { this.SetValue(ref _distributionType, value); } }
        private int _distributionType;
        [DataMember]
        public string DistributionValue { get { return _distributionValue; } set { this.SetValue(ref _distributionValue, value); } }
        private string _distributionValue;
        [DataMember]
        public int FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int _formID;
        /// <summary>
        /// Nullable; null and 0 are distinct.
        /// </summary>
        [DataMember]
        public int? FromCall { get { return _fromCall; } set { this.SetValue(ref _fromCall, value); } }
        private int? _fromCall;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool IsSendEmptyEmail { get { return _isSendEmptyEmail; } set { this.SetValue(ref _isSendEmptyEmail, value); } }
        private bool _isSendEmptyEmail;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class SpecialCallsStatu : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID and a three-state active flag.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class SpecialCall : IObjectWithChangeTracker
    {
        /// <summary>
        /// Call record with a non-nullable long CallCenterID, unlike the long? on Call and
        /// CallsErr, so a new row reads 0.
        /// </summary>
        [DataMember]
        public long CallCenterID { get { return _callCenterID; } set { this.SetValue(ref _callCenterID, value); } }
        private long _callCenterID;
        [DataMember]
        public int? CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int? _callID;
        [DataMember]
        public int CallType { get { return _callType; } set { this.SetValue(ref _callType, value); } }
        private int _callType;
        /// <summary>
        /// Duration is kept as text, not as a number or TimeSpan.
        /// </summary>
        [DataMember]
        public string DurationTime { get { return _durationTime; } set { this.SetValue(ref _durationTime, value); } }
        private string _durationTime;
        [DataMember]
        public DateTime? EndTime { get { return _endTime; } set { this.SetValue(ref _endTime, value); } }
        private DateTime? _endTime;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Non-nullable, false on a new row.
        /// </summary>
        [DataMember]
        public bool IsDone { get { return _isDone; } set { this.SetValue(ref _isDone, value); } }
        private bool _isDone;
        [DataMember]
        public DateTime? StartTime { get { return _startTime; } set { this.SetValue(ref _startTime, value); } }
        private DateTime? _startTime;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Debit : IObjectWithChangeTracker
    {
        /// <summary>
        /// Charge row with Month and Year as separate non-nullable ints, so a charge for month 5
        /// stores Month 5 and the year as a plain number, both 0 when unset.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Non-nullable charge number, 0 until set.
        /// </summary>
        [DataMember]
        public int ChargeNumber { get { return _chargeNumber; } set { this.SetValue(ref _chargeNumber, value); } }
        private int _chargeNumber;
        [DataMember]
        public int Month { get { return _month; } set { this.SetValue(ref _month, value); } }
        private int _month;
        [DataMember]
        public int Year { get { return _year; } set { this.SetValue(ref _year, value); } }
        private int _year;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? ProductID { get { return _productID; } set { this.SetValue(ref _productID, value); } }
        private int? _productID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallsReportIsNotClose : IObjectWithChangeTracker
    {
        /// <summary>
        /// Report row with an ID, an optional customer number and an optional start date.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallActionStatus : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup of action statuses with ID, Name and a three-state IsActive; CallStep holds one
        /// through its CallActionStatus auto-property.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ReasonsNoDistribution : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup with ID, Name and a three-state IsActive.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ReasonsNoBilling : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same lookup shape as ReasonsNoDistribution.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;
        /// <summary>
        /// The contract member takes the property's name, isActive in lower case, so serialized
        /// data for this type uses that spelling, unlike IsActive elsewhere.
        /// </summary>
        [DataMember]
        public bool? isActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallsErr : IObjectWithChangeTracker
    {
        /// <summary>
        /// Holds a subset of Call's scalar members and no object references. DepartmentID, EndTime,
        /// StartDate and UserID are nullable here but not on Call, so copying into a Call needs a
        /// rule for null.
        /// </summary>
        [DataMember]
        public long? CallCenterID { get { return _callCenterID; } set { this.SetValue(ref _callCenterID, value); } }
        private long? _callCenterID;
        /// <summary>
        /// Non-nullable decimals, like Call's CallTime and TotalTime.
        /// </summary>
        [DataMember]
        public decimal CallTime { get { return _callTime; } set { this.SetValue(ref _callTime, value); } }
        private decimal _callTime;
        [DataMember]
        public string CustomerInfo { get { return _customerInfo; } set { this.SetValue(ref _customerInfo, value); } }
        private string _customerInfo;
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public DateTime? EndTime { get { return _endTime; } set { this.SetValue(ref _endTime, value); } }
        private DateTime? _endTime;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsCallBack { get { return _isCallBack; } set { this.SetValue(ref _isCallBack, value); } }
        private bool? _isCallBack;
        [DataMember]
        public bool? IsClose { get { return _isClose; } set { this.SetValue(ref _isClose, value); } }
        private bool? _isClose;
        [DataMember]
        public bool? IsMobile { get { return _isMobile; } set { this.SetValue(ref _isMobile, value); } }
        private bool? _isMobile;
        [DataMember]
        public bool? IsNoBilling { get { return _isNoBilling; } set { this.SetValue(ref _isNoBilling, value); } }
        private bool? _isNoBilling;
        [DataMember]
        public bool? IsUrgent { get { return _isUrgent; } set { this.SetValue(ref _isUrgent, value); } }
        private bool? _isUrgent;
        [DataMember]
        public bool? NoBillingApprove { get { return _noBillingApprove; } set { this.SetValue(ref _noBillingApprove, value); } }
        private bool? _noBillingApprove;
        [DataMember]
        public string NoBillingRemark { get { return _noBillingRemark; } set { this.SetValue(ref _noBillingRemark, value); } }
        private string _noBillingRemark;
        [DataMember]
        public string Remark { get { return _remark; } set { this.SetValue(ref _remark, value); } }
        private string _remark;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        [DataMember]
        public decimal TotalTime { get { return _totalTime; } set { this.SetValue(ref _totalTime, value); } }
        private decimal _totalTime;
        [DataMember]
        public int? UserID { get { return _userID; } set { this.SetValue(ref _userID, value); } }
        private int? _userID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallStepsErr : IObjectWithChangeTracker
    {
        /// <summary>
        /// Holds CallStep's scalar members except ActionSendName, ActionSendTo and ActionStatusID,
        /// plus a CallErrId number; CallID is nullable here while CallStep.CallID is not.
        /// </summary>
        [DataMember]
        public int? ActionID { get { return _actionID; } set { this.SetValue(ref _actionID, value); } }
        private int? _actionID;
        [DataMember]
        public int? AnswerID { get { return _answerID; } set { this.SetValue(ref _answerID, value); } }
        private int? _answerID;
        [DataMember]
        public long? CallCenterID { get { return _callCenterID; } set { this.SetValue(ref _callCenterID, value); } }
        private long? _callCenterID;
        /// <summary>
        /// Nullable number; no CallsErr object is referenced.
        /// </summary>
        [DataMember]
        public int? CallErrId { get { return _callErrId; } set { this.SetValue(ref _callErrId, value); } }
        private int? _callErrId;
        [DataMember]
        public int? CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int? _callID;
        [DataMember]
        public int? CallScriptID { get { return _callScriptID; } set { this.SetValue(ref _callScriptID, value); } }
        private int? _callScriptID;
        [DataMember]
        public int? ContactActionID { get { return _contactActionID; } set { this.SetValue(ref _contactActionID, value); } }
        private int? _contactActionID;
        [DataMember]
        public int? ContactID { get { return _contactID; } set { this.SetValue(ref _contactID, value); } }
        private int? _contactID;
        [DataMember]
        public string ContactPhoneType { get { return _contactPhoneType; } set { this.SetValue(ref _contactPhoneType, value); } }
        private string _contactPhoneType;
        [DataMember]
        public int? EmergencyID { get { return _emergencyID; } set { this.SetValue(ref _emergencyID, value); } }
        private int? _emergencyID;
        [DataMember]
        public int? FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int? _formID;
        [DataMember]
        public string FreeAnswerDetails { get { return _freeAnswerDetails; } set { this.SetValue(ref _freeAnswerDetails, value); } }
        private string _freeAnswerDetails;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int? _questionID;
        [DataMember]
        public string Remark { get { return _remark; } set { this.SetValue(ref _remark, value); } }
        private string _remark;
        /// <summary>
        /// Non-nullable, false on a new row.
        /// </summary>
        [DataMember]
        public bool State { get { return _state; } set { this.SetValue(ref _state, value); } }
        private bool _state;
        [DataMember]
        public string StateValue { get { return _stateValue; } set { this.SetValue(ref _stateValue, value); } }
        private string _stateValue;
        /// <summary>
        /// Typed as a nullable DateTime, the same as CallStep.StepNumber.
        /// </summary>
        [DataMember]
        public DateTime? StepNumber { get { return _stepNumber; } set { this.SetValue(ref _stepNumber, value); } }
        private DateTime? _stepNumber;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ContactMessagesQueueErr : IObjectWithChangeTracker
    {
        /// <summary>
        /// Same scalar members as ContactMessagesQueue plus CallErrId, without its MessagesQueue,
        /// Contact and EmergencyContact references.
        /// </summary>
        [DataMember]
        public int? CallErrId { get { return _callErrId; } set { this.SetValue(ref _callErrId, value); } }
        private int? _callErrId;
        [DataMember]
        public int? ContactID { get { return _contactID; } set { this.SetValue(ref _contactID, value); } }
        private int? _contactID;
        [DataMember]
        public int ContactType { get { return _contactType; } set { this.SetValue(ref _contactType, value); } }
        private int _contactType;
        [DataMember]
        public int? EmergencyContactID { get { return _emergencyContactID; } set { this.SetValue(ref _emergencyContactID, value); } }
        private int? _emergencyContactID;
        [DataMember]
        public int? FreeContactID { get { return _freeContactID; } set { this.SetValue(ref _freeContactID, value); } }
        private int? _freeContactID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? LastUpdate { get { return _lastUpdate; } set { this.SetValue(ref _lastUpdate, value); } }
        private DateTime? _lastUpdate;
        [DataMember]
        public int? MessageID { get { return _messageID; } set { this.SetValue(ref _messageID, value); } }
        private int? _messageID;
        [DataMember]
        public string SendTo { get { return _sendTo; } set { this.SetValue(ref _sendTo, value); } }
        private string _sendTo;
        [DataMember]
        public int? SmsCount { get { return _smsCount; } set { this.SetValue(ref _smsCount, value); } }
        private int? _smsCount;
        [DataMember]
        public string StatusDesc { get { return _statusDesc; } set { this.SetValue(ref _statusDesc, value); } }
        private string _statusDesc;
        [DataMember]
        public int StatusID { get { return _statusID; } set { this.SetValue(ref _statusID, value); } }
        private int _statusID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallDescriptionErr : IObjectWithChangeTracker
    {
        /// <summary>
        /// ID plus tracker only.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class MessagesQueueErr : IObjectWithChangeTracker
    {
        /// <summary>
        /// MessagesQueue's scalar members without MsgSubject, plus CallErrId, and no references.
        /// </summary>
        [DataMember]
        public DateTime? Added { get { return _added; } set { this.SetValue(ref _added, value); } }
        private DateTime? _added;
        [DataMember]
        public int? CallErrId { get { return _callErrId; } set { this.SetValue(ref _callErrId, value); } }
        private int? _callErrId;
        [DataMember]
        public int? CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int? _callID;
        [DataMember]
        public int? CallStepID { get { return _callStepID; } set { this.SetValue(ref _callStepID, value); } }
        private int? _callStepID;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? DistributionID { get { return _distributionID; } set { this.SetValue(ref _distributionID, value); } }
        private int? _distributionID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string LastDistribution { get { return _lastDistribution; } set { this.SetValue(ref _lastDistribution, value); } }
        private string _lastDistribution;
        [DataMember]
        public int MsgType { get { return _msgType; } set { this.SetValue(ref _msgType, value); } }
        private int _msgType;
        [DataMember]
        public string MsgValue { get { return _msgValue; } set { this.SetValue(ref _msgValue, value); } }
        private string _msgValue;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class AreaCode : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup with ID, Name and a three-state IsActive.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class EasyRun_CustomerVipContact : IObjectWithChangeTracker
    {
        /// <summary>
        /// Has VipContact's scalar members plus Name, and no Department reference.
        /// </summary>
        [DataMember]
        public string Answer { get { return _answer; } set { this.SetValue(ref _answer, value); } }
        private string _answer;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string IdentificationValue { get { return _identificationValue; } set { this.SetValue(ref _identificationValue, value); } }
        private string _identificationValue;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerPayWay : IObjectWithChangeTracker
    {
        /// <summary>
        /// Pay method of a Customer. The Customer setter is synced with Customer.CustomerPayWays;
        /// CustomerID is a separate nullable number.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string CC_ExpirationDate { get { return _cC_ExpirationDate; } set { this.SetValue(ref _cC_ExpirationDate, value); } }
        private string _cC_ExpirationDate;
        [DataMember]
        public string CC_Number { get { return _cC_Number; } set { this.SetValue(ref _cC_Number, value); } }
        private string _cC_Number;
        [DataMember]
        public string CC_Owner { get { return _cC_Owner; } set { this.SetValue(ref _cC_Owner, value); } }
        private string _cC_Owner;
        [DataMember]
        public string CC_OwnerID { get { return _cC_OwnerID; } set { this.SetValue(ref _cC_OwnerID, value); } }
        private string _cC_OwnerID;
        [DataMember]
        public string CC_Type { get { return _cC_Type; } set { this.SetValue(ref _cC_Type, value); } }
        private string _cC_Type;
        [DataMember]
        public Customer Customer
        {
            get { return _customer; }
            set
            {
                // Guard against reassigning the current customer.
                if (!ReferenceEquals(_customer, value))
                {
                    // Leave the old customer's list while the field still refers to it.
                    if (_customer != null) { _customer.CustomerPayWays.Remove(this); }
                    _customer = value;
                    // CustomerID is not changed here.
                    if (value != null) { value.CustomerPayWays.Add(this); }
                }
            }
        }
        private Customer _customer;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        /// <summary>
        /// Nullable pay-way number; null and 0 are distinct.
        /// </summary>
        [DataMember]
        public int? PayWayID { get { return _payWayID; } set { this.SetValue(ref _payWayID, value); } }
        private int? _payWayID;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerDetectionCall : IObjectWithChangeTracker
    {
        /// <summary>
        /// Flat row combining call, customer, department, form, script, question and answer numbers
        /// with the form, question and answer texts; all numbers are non-nullable ints, 0 when
        /// unset.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int _customerID;
        [DataMember]
        public int DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int _departmentID;
        [DataMember]
        public int CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int _callID;
        [DataMember]
        public string Phone { get { return _phone; } set { this.SetValue(ref _phone, value); } }
        private string _phone;
        [DataMember]
        public int FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int _formID;
        [DataMember]
        public string FormName { get { return _formName; } set { this.SetValue(ref _formName, value); } }
        private string _formName;
        [DataMember]
        public int CallScriptID { get { return _callScriptID; } set { this.SetValue(ref _callScriptID, value); } }
        private int _callScriptID;
        [DataMember]
        public int QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int _questionID;
        [DataMember]
        public string QuestionText { get { return _questionText; } set { this.SetValue(ref _questionText, value); } }
        private string _questionText;
        [DataMember]
        public int AnswerID { get { return _answerID; } set { this.SetValue(ref _answerID, value); } }
        private int _answerID;
        [DataMember]
        public string AnswerText { get { return _answerText; } set { this.SetValue(ref _answerText, value); } }
        private string _answerText;
        [DataMember]
        public string FreeAnswerDetails { get { return _freeAnswerDetails; } set { this.SetValue(ref _freeAnswerDetails, value); } }
        private string _freeAnswerDetails;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerDetection : IObjectWithChangeTracker
    {
        /// <summary>
        /// Four non-nullable numbers and no references.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int _customerID;
        [DataMember]
        public int FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int _formID;
        [DataMember]
        public int QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int _questionID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerDistributionAnswer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Answer row under a CustomerDistributionByQuestion; the parent's list has no Fixup, so
        /// CustomerDistributionByQuestionID is set on its own.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string DistributionValue { get { return _distributionValue; } set { this.SetValue(ref _distributionValue, value); } }
        private string _distributionValue;
        [DataMember]
        public int? AnswerID { get { return _answerID; } set { this.SetValue(ref _answerID, value); } }
        private int? _answerID;
        /// <summary>
        /// Non-nullable, false on a new row.
        /// </summary>
        [DataMember]
        public bool IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool _isActive;
        [DataMember]
        public int? CustomerDistributionByQuestionID { get { return _customerDistributionByQuestionID; } set { this.SetValue(ref _customerDistributionByQuestionID, value); } }
        private int? _customerDistributionByQuestionID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CustomerDistributionByQuestion : IObjectWithChangeTracker
    {
        /// <summary>
        /// Ties a customer, a customer product, a form and a question by nullable numbers, and
        /// holds a plain list of CustomerDistributionAnswer.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// The setter only stores the list; items keep their own parent number.
        /// </summary>
        [DataMember]
        public TrackableCollection<CustomerDistributionAnswer> CustomerDistributionAnswers { get { return _customerDistributionAnswers ?? (CustomerDistributionAnswers = new TrackableCollection<CustomerDistributionAnswer>()); } set { _customerDistributionAnswers = value; } }
        private TrackableCollection<CustomerDistributionAnswer> _customerDistributionAnswers;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? CustomerProductID { get { return _customerProductID; } set { this.SetValue(ref _customerProductID, value); } }
        private int? _customerProductID;
        [DataMember]
        public int? FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int? _formID;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public int? QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int? _questionID;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallDescription : IObjectWithChangeTracker
    {
        /// <summary>
        /// Stored rendering of one call in several formats (plain, Excel, HTML, online HTML, JSON,
        /// SMS and XML strings) with a message subject; CallID is non-nullable, while the customer
        /// and department numbers are not.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        /// <summary>
        /// Non-nullable, reads 0 until set.
        /// </summary>
        [DataMember]
        public int CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int _callID;
        [DataMember]
        public string CallString { get { return _callString; } set { this.SetValue(ref _callString, value); } }
        private string _callString;
        [DataMember]
        public int? CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int? _customerID;
        [DataMember]
        public int? DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int? _departmentID;
        [DataMember]
        public string ExelString { get { return _exelString; } set { this.SetValue(ref _exelString, value); } }
        private string _exelString;
        [DataMember]
        public string HtmlNewString { get { return _htmlNewString; } set { this.SetValue(ref _htmlNewString, value); } }
        private string _htmlNewString;
        [DataMember]
        public string HtmlOnlineString { get { return _htmlOnlineString; } set { this.SetValue(ref _htmlOnlineString, value); } }
        private string _htmlOnlineString;
        [DataMember]
        public string HtmlString { get { return _htmlString; } set { this.SetValue(ref _htmlString, value); } }
        private string _htmlString;
        [DataMember]
        public string JsonString { get { return _jsonString; } set { this.SetValue(ref _jsonString, value); } }
        private string _jsonString;
        [DataMember]
        public string MsgSubject { get { return _msgSubject; } set { this.SetValue(ref _msgSubject, value); } }
        private string _msgSubject;
        [DataMember]
        public string SmsString { get { return _smsString; } set { this.SetValue(ref _smsString, value); } }
        private string _smsString;
        [DataMember]
        public string XmlString { get { return _xmlString; } set { this.SetValue(ref _xmlString, value); } }
        private string _xmlString;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ApiErrorLog : IObjectWithChangeTracker
    {
        /// <summary>
        /// Error log row: creation date, source name and exception message.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? CreateDate { get { return _createDate; } set { this.SetValue(ref _createDate, value); } }
        private DateTime? _createDate;
        [DataMember]
        public string ExceptionMessage { get { return _exceptionMessage; } set { this.SetValue(ref _exceptionMessage, value); } }
        private string _exceptionMessage;
        [DataMember]
        public string SourceName { get { return _sourceName; } set { this.SetValue(ref _sourceName, value); } }
        private string _sourceName;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ApiTraceLog : IObjectWithChangeTracker
    {
        /// <summary>
        /// Trace log row with a creation date, URL, request text and response text.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? CreateDate { get { return _createDate; } set { this.SetValue(ref _createDate, value); } }
        private DateTime? _createDate;
        [DataMember]
        public string Request { get { return _request; } set { this.SetValue(ref _request, value); } }
        private string _request;
        [DataMember]
        public string Response { get { return _response; } set { this.SetValue(ref _response, value); } }
        private string _response;
        [DataMember]
        public string Url { get { return _url; } set { this.SetValue(ref _url, value); } }
        private string _url;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Call : IObjectWithChangeTracker
    {
        /// <summary>
        /// Call is the root of a recorded call: it owns CallSteps and MessagesQueues, both wired
        /// with a Fixup, and refers to its Department through an auto-property. DepartmentID,
        /// UserID, StartDate, EndTime, CallTime and TotalTime are non-nullable, so an unset Call
        /// reads 0 or DateTime.MinValue for them rather than null.
        /// </summary>
        [DataMember]
        public string AudioLink { get { return _audioLink; } set { this.SetValue(ref _audioLink, value); } }
        private string _audioLink;
        [DataMember]
        public string CallCenterAudioLink { get { return _callCenterAudioLink; } set { this.SetValue(ref _callCenterAudioLink, value); } }
        private string _callCenterAudioLink;
        [DataMember]
        public long? CallCenterID { get { return _callCenterID; } set { this.SetValue(ref _callCenterID, value); } }
        private long? _callCenterID;
        /// <summary>
        /// The Fixup sets each step's Call to this call, which moves the step out of any other
        /// call's CallSteps first; the step's CallID stays as it was.
        /// </summary>
        [DataMember]
        public TrackableCollection<CallStep> CallSteps { get { return _callSteps ?? (CallSteps = new TrackableCollection<CallStep>()); } set { _callSteps = value; if (value != null) { value.Fixup = item => item.Call = this; } } }
        private TrackableCollection<CallStep> _callSteps;
        [DataMember]
        public decimal CallTime { get { return _callTime; } set { this.SetValue(ref _callTime, value); } }
        private decimal _callTime;
        [DataMember]
        public string CustomerInfo { get { return _customerInfo; } set { this.SetValue(ref _customerInfo, value); } }
        private string _customerInfo;
        /// <summary>
        /// Auto-property: no list on Department is updated and DepartmentID is not changed.
        /// </summary>
        [DataMember]
        public Department Department { get; set; }
        [DataMember]
        public int DepartmentID { get { return _departmentID; } set { this.SetValue(ref _departmentID, value); } }
        private int _departmentID;
        /// <summary>
        /// An unset EndTime is DateTime.MinValue, the same value Input.DateT returns for an empty
        /// cell, so the two cannot be told apart afterwards.
        /// </summary>
        [DataMember]
        public DateTime EndTime { get { return _endTime; } set { this.SetValue(ref _endTime, value); } }
        private DateTime _endTime;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsCallBack { get { return _isCallBack; } set { this.SetValue(ref _isCallBack, value); } }
        private bool? _isCallBack;
        [DataMember]
        public bool? IsClose { get { return _isClose; } set { this.SetValue(ref _isClose, value); } }
        private bool? _isClose;
        [DataMember]
        public bool? IsDone { get { return _isDone; } set { this.SetValue(ref _isDone, value); } }
        private bool? _isDone;
        [DataMember]
        public bool? IsMobile { get { return _isMobile; } set { this.SetValue(ref _isMobile, value); } }
        private bool? _isMobile;
        [DataMember]
        public bool? IsNoBilling { get { return _isNoBilling; } set { this.SetValue(ref _isNoBilling, value); } }
        private bool? _isNoBilling;
        /// <summary>
        /// IsNoDistribution and the NoDistributionReasonID number are independent; setting one
        /// leaves the other as it was.
        /// </summary>
        [DataMember]
        public bool? IsNoDistribution { get { return _isNoDistribution; } set { this.SetValue(ref _isNoDistribution, value); } }
        private bool? _isNoDistribution;
        [DataMember]
        public string IsNoDistributionRemark { get { return _isNoDistributionRemark; } set { this.SetValue(ref _isNoDistributionRemark, value); } }
        private string _isNoDistributionRemark;
        [DataMember]
        public bool? IsUrgent { get { return _isUrgent; } set { this.SetValue(ref _isUrgent, value); } }
        private bool? _isUrgent;
        /// <summary>
        /// The Fixup sets each queue entry's Call to this call through MessagesQueue's synced
        /// setter.
        /// </summary>
        [DataMember]
        public TrackableCollection<MessagesQueue> MessagesQueues { get { return _messagesQueues ?? (MessagesQueues = new TrackableCollection<MessagesQueue>()); } set { _messagesQueues = value; if (value != null) { value.Fixup = item => item.Call = this; } } }
        private TrackableCollection<MessagesQueue> _messagesQueues;
        [DataMember]
        public bool? NoBillingApprove { get { return _noBillingApprove; } set { this.SetValue(ref _noBillingApprove, value); } }
        private bool? _noBillingApprove;
        /// <summary>
        /// Nullable reason number; null means no number was set.
        /// </summary>
        [DataMember]
        public int? NoBillingReasonID { get { return _noBillingReasonID; } set { this.SetValue(ref _noBillingReasonID, value); } }
        private int? _noBillingReasonID;
        [DataMember]
        public string NoBillingRemark { get { return _noBillingRemark; } set { this.SetValue(ref _noBillingRemark, value); } }
        private string _noBillingRemark;
        [DataMember]
        public int? NoDistributionReasonID { get { return _noDistributionReasonID; } set { this.SetValue(ref _noDistributionReasonID, value); } }
        private int? _noDistributionReasonID;
        [DataMember]
        public string Remark { get { return _remark; } set { this.SetValue(ref _remark, value); } }
        private string _remark;
        [DataMember]
        public string ReshetCallUUID { get { return _reshetCallUUID; } set { this.SetValue(ref _reshetCallUUID, value); } }
        private string _reshetCallUUID;
        [DataMember]
        public DateTime StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime _startDate;
        [DataMember]
        public decimal TotalTime { get { return _totalTime; } set { this.SetValue(ref _totalTime, value); } }
        private decimal _totalTime;
        [DataMember]
        public int UserID { get { return _userID; } set { this.SetValue(ref _userID, value); } }
        private int _userID;
        /// <summary>
        /// Nullable, unlike StartDate and EndTime, so null here means the value was never set.
        /// </summary>
        [DataMember]
        public DateTime? record_time { get { return _record_time; } set { this.SetValue(ref _record_time, value); } }
        private DateTime? _record_time;

        /// <summary>
        /// Call's tracker, like every other here, is created lazily and is never returned as null.
        /// </summary>
        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class CallStep : IObjectWithChangeTracker
    {
        /// <summary>
        /// CallStep is one step of a Call. The Call reference is synced with Call.CallSteps; every
        /// other reference (CallActionStatus, CallScript, EmergencyMessage, Form, Question,
        /// QuestionAnswer, UsersAction) is an auto-property beside its own nullable number, and
        /// none of them updates a list.
        /// </summary>
        [DataMember]
        public int? ActionID { get { return _actionID; } set { this.SetValue(ref _actionID, value); } }
        private int? _actionID;
        [DataMember]
        public string ActionSendName { get { return _actionSendName; } set { this.SetValue(ref _actionSendName, value); } }
        private string _actionSendName;
        [DataMember]
        public string ActionSendTo { get { return _actionSendTo; } set { this.SetValue(ref _actionSendTo, value); } }
        private string _actionSendTo;
        [DataMember]
        public int? ActionStatusID { get { return _actionStatusID; } set { this.SetValue(ref _actionStatusID, value); } }
        private int? _actionStatusID;
        [DataMember]
        public int? AnswerID { get { return _answerID; } set { this.SetValue(ref _answerID, value); } }
        private int? _answerID;
        [DataMember]
        public Call Call
        {
            get { return _call; }
            set
            {
                // Unchanged call: nothing to do, which ends a re-entrant call from Call's fixup.
                if (!ReferenceEquals(_call, value))
                {
                    // Leave the old call's CallSteps while _call still points at it.
                    if (_call != null) { _call.CallSteps.Remove(this); }
                    _call = value;
                    // CallID is non-nullable and not updated here, so a step attached only by
                    // reference still reads CallID 0.
                    if (value != null) { value.CallSteps.Add(this); }
                }
            }
        }
        private Call _call;
        [DataMember]
        public CallActionStatus CallActionStatus { get; set; }
        [DataMember]
        public long? CallCenterID { get { return _callCenterID; } set { this.SetValue(ref _callCenterID, value); } }
        private long? _callCenterID;
        [DataMember]
        public int CallID { get { return _callID; } set { this.SetValue(ref _callID, value); } }
        private int _callID;
        /// <summary>
        /// Auto-property, separate from CallScriptID; unlike Question.CallScript it does not join
        /// CallScript.Questions.
        /// </summary>
        [DataMember]
        public CallScript CallScript { get; set; }
        [DataMember]
        public int? CallScriptID { get { return _callScriptID; } set { this.SetValue(ref _callScriptID, value); } }
        private int? _callScriptID;
        [DataMember]
        public int? ContactActionID { get { return _contactActionID; } set { this.SetValue(ref _contactActionID, value); } }
        private int? _contactActionID;
        [DataMember]
        public int? ContactID { get { return _contactID; } set { this.SetValue(ref _contactID, value); } }
        private int? _contactID;
        [DataMember]
        public string ContactPhoneType { get { return _contactPhoneType; } set { this.SetValue(ref _contactPhoneType, value); } }
        private string _contactPhoneType;
        [DataMember]
        public int? EmergencyID { get { return _emergencyID; } set { this.SetValue(ref _emergencyID, value); } }
        private int? _emergencyID;
        [DataMember]
        public EmergencyMessage EmergencyMessage { get; set; }
        /// <summary>
        /// Unlike CallScript.Form, this Sheet reference is not synced with Sheet.CallScripts or any
        /// other list.
        /// </summary>
        [DataMember]
        public Sheet Form { get; set; }
        [DataMember]
        public int? FormID { get { return _formID; } set { this.SetValue(ref _formID, value); } }
        private int? _formID;
        [DataMember]
        public string FreeAnswerDetails { get { return _freeAnswerDetails; } set { this.SetValue(ref _freeAnswerDetails, value); } }
        private string _freeAnswerDetails;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public Question Question { get; set; }
        /// <summary>
        /// Auto-property beside the separate AnswerID number.
        /// </summary>
        [DataMember]
        public QuestionAnswer QuestionAnswer { get; set; }
        [DataMember]
        public int? QuestionID { get { return _questionID; } set { this.SetValue(ref _questionID, value); } }
        private int? _questionID;
        [DataMember]
        public string Remark { get { return _remark; } set { this.SetValue(ref _remark, value); } }
        private string _remark;
        /// <summary>
        /// Non-nullable, false on a new step.
        /// </summary>
        [DataMember]
        public bool State { get { return _state; } set { this.SetValue(ref _state, value); } }
        private bool _state;
        [DataMember]
        public string StateValue { get { return _stateValue; } set { this.SetValue(ref _stateValue, value); } }
        private string _stateValue;
        [DataMember]
        public DateTime? StepNumber { get { return _stepNumber; } set { this.SetValue(ref _stepNumber, value); } }
        private DateTime? _stepNumber;
        [DataMember]
        public UsersAction UsersAction { get; set; }

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class PriorityCustomer : IObjectWithChangeTracker
    {
        /// <summary>
        /// Customer priority row with non-nullable CustomerID and PriorityCode, both 0 when unset.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int CustomerID { get { return _customerID; } set { this.SetValue(ref _customerID, value); } }
        private int _customerID;
        [DataMember]
        public int PriorityCode { get { return _priorityCode; } set { this.SetValue(ref _priorityCode, value); } }
        private int _priorityCode;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class User : IObjectWithChangeTracker
    {
        /// <summary>
        /// User account with names, login fields, device and connection strings and a company
        /// number; UsersAgents is a plain list without a Fixup.
        /// </summary>
        [DataMember]
        public int? CompanyID { get { return _companyID; } set { this.SetValue(ref _companyID, value); } }
        private int? _companyID;
        [DataMember]
        public string ConnectionId { get { return _connectionId; } set { this.SetValue(ref _connectionId, value); } }
        private string _connectionId;
        [DataMember]
        public string DeviceId { get { return _deviceId; } set { this.SetValue(ref _deviceId, value); } }
        private string _deviceId;
        [DataMember]
        public string FirstName { get { return _firstName; } set { this.SetValue(ref _firstName, value); } }
        private string _firstName;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public bool? IsActive { get { return _isActive; } set { this.SetValue(ref _isActive, value); } }
        private bool? _isActive;
        [DataMember]
        public string LastName { get { return _lastName; } set { this.SetValue(ref _lastName, value); } }
        private string _lastName;
        [DataMember]
        public string Password { get { return _password; } set { this.SetValue(ref _password, value); } }
        private string _password;
        [DataMember]
        public string ReshetCallUserId { get { return _reshetCallUserId; } set { this.SetValue(ref _reshetCallUserId, value); } }
        private string _reshetCallUserId;
        [DataMember]
        public string Username { get { return _username; } set { this.SetValue(ref _username, value); } }
        private string _username;
        /// <summary>
        /// Items keep their own UserID; adding one here does not set it.
        /// </summary>
        [DataMember]
        public TrackableCollection<UsersAgent> UsersAgents { get { return _usersAgents ?? (UsersAgents = new TrackableCollection<UsersAgent>()); } set { _usersAgents = value; } }
        private TrackableCollection<UsersAgent> _usersAgents;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class Company : IObjectWithChangeTracker
    {
        /// <summary>
        /// Holds an ID and a set of string settings, all written through SetValue like the other
        /// scalars.
        /// </summary>
        [DataMember]
        public string DistributionName { get { return _distributionName; } set { this.SetValue(ref _distributionName, value); } }
        private string _distributionName;
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string PelecardPassword { get { return _pelecardPassword; } set { this.SetValue(ref _pelecardPassword, value); } }
        private string _pelecardPassword;
        [DataMember]
        public string PelecardTerminal { get { return _pelecardTerminal; } set { this.SetValue(ref _pelecardTerminal, value); } }
        private string _pelecardTerminal;
        [DataMember]
        public string PelecardUrl { get { return _pelecardUrl; } set { this.SetValue(ref _pelecardUrl, value); } }
        private string _pelecardUrl;
        [DataMember]
        public string PelecardUser { get { return _pelecardUser; } set { this.SetValue(ref _pelecardUser, value); } }
        private string _pelecardUser;
        [DataMember]
        public string WhatsappMessageIntro { get { return _whatsappMessageIntro; } set { this.SetValue(ref _whatsappMessageIntro, value); } }
        private string _whatsappMessageIntro;
        [DataMember]
        public string WhatsappPhoneID { get { return _whatsappPhoneID; } set { this.SetValue(ref _whatsappPhoneID, value); } }
        private string _whatsappPhoneID;
        [DataMember]
        public string WhatsappToken { get { return _whatsappToken; } set { this.SetValue(ref _whatsappToken, value); } }
        private string _whatsappToken;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class RSReasonType : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup pair of ID and Name.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class ReleaseReason : IObjectWithChangeTracker
    {
        /// <summary>
        /// Lookup pair of ID and Name.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public string Name { get { return _name; } set { this.SetValue(ref _name, value); } }
        private string _name;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class UsersBreaksReporting : IObjectWithChangeTracker
    {
        /// <summary>
        /// Break report for a user: a nullable UserID, a non-nullable WorkerTag, a three-state
        /// OnBreak and two timestamps.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? BreakingDate { get { return _breakingDate; } set { this.SetValue(ref _breakingDate, value); } }
        private DateTime? _breakingDate;
        [DataMember]
        public DateTime? LastUpdate { get { return _lastUpdate; } set { this.SetValue(ref _lastUpdate, value); } }
        private DateTime? _lastUpdate;
        [DataMember]
        public bool? OnBreak { get { return _onBreak; } set { this.SetValue(ref _onBreak, value); } }
        private bool? _onBreak;
        [DataMember]
        public int? UserID { get { return _userID; } set { this.SetValue(ref _userID, value); } }
        private int? _userID;
        /// <summary>
        /// Non-nullable, 0 until set.
        /// </summary>
        [DataMember]
        public int WorkerTag { get { return _workerTag; } set { this.SetValue(ref _workerTag, value); } }
        private int _workerTag;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class UsersHoursReporting : IObjectWithChangeTracker
    {
        /// <summary>
        /// Work-hours row: a user number plus nullable start and end dates, which may be null
        /// independently.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public int? UserID { get { return _userID; } set { this.SetValue(ref _userID, value); } }
        private int? _userID;
        [DataMember]
        public DateTime? StartDate { get { return _startDate; } set { this.SetValue(ref _startDate, value); } }
        private DateTime? _startDate;
        [DataMember]
        public DateTime? EndDate { get { return _endDate; } set { this.SetValue(ref _endDate, value); } }
        private DateTime? _endDate;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class MeckanoErrorLog : IObjectWithChangeTracker
    {
        /// <summary>
        /// Error log row with a creation date, source, exception message, inner exception text and
        /// request text.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? CreateDate { get { return _createDate; } set { this.SetValue(ref _createDate, value); } }
        private DateTime? _createDate;
        [DataMember]
        public string ExceptionMessage { get { return _exceptionMessage; } set { this.SetValue(ref _exceptionMessage, value); } }
        private string _exceptionMessage;
        [DataMember]
        public string InnerException { get { return _innerException; } set { this.SetValue(ref _innerException, value); } }
        private string _innerException;
        [DataMember]
        public string Request { get { return _request; } set { this.SetValue(ref _request, value); } }
        private string _request;
        [DataMember]
        public string SourceName { get { return _sourceName; } set { this.SetValue(ref _sourceName, value); } }
        private string _sourceName;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }

    [DataContract(IsReference = true)]
    public partial class MeckanoTraceLog : IObjectWithChangeTracker
    {
        /// <summary>
        /// Trace log row with a creation date, URL, request, response and a response status kept as
        /// text, not a number.
        /// </summary>
        [DataMember]
        public int ID { get { return _iD; } set { this.SetValue(ref _iD, value); } }
        private int _iD;
        [DataMember]
        public DateTime? CreateDate { get { return _createDate; } set { this.SetValue(ref _createDate, value); } }
        private DateTime? _createDate;
        [DataMember]
        public string Request { get { return _request; } set { this.SetValue(ref _request, value); } }
        private string _request;
        [DataMember]
        public string Response { get { return _response; } set { this.SetValue(ref _response, value); } }
        private string _response;
        [DataMember]
        public string ResponseStatus { get { return _responseStatus; } set { this.SetValue(ref _responseStatus, value); } }
        private string _responseStatus;
        [DataMember]
        public string Url { get { return _url; } set { this.SetValue(ref _url, value); } }
        private string _url;

        [DataMember]
        public ObjectChangeTracker ChangeTracker { get { return _changeTracker ?? (_changeTracker = new ObjectChangeTracker()); } set { _changeTracker = value; } }
        private ObjectChangeTracker _changeTracker;

        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context) { ChangeTracker.ChangeTrackingEnabled = true; }
    }
}
