-- Tables of the entity model. Written by db/model.py from db/model.txt.

CREATE TABLE "CallScripts" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Created" DATETIME,
    "FormID" INT NOT NULL DEFAULT 0,
    "IsActive" BIT,
    FOREIGN KEY ("FormID") REFERENCES "Sheets"(ID)
);

CREATE TABLE "CallScriptTemplates" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "CallScriptTemplateAnswers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallScriptTemplateQuestionID" INT,
    FOREIGN KEY ("CallScriptTemplateQuestionID") REFERENCES "CallScriptTemplateQuestions"(ID)
);

CREATE TABLE "CallScriptTemplateQuestions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallScriptTemplateID" INT,
    FOREIGN KEY ("CallScriptTemplateID") REFERENCES "CallScriptTemplates"(ID)
);

CREATE TABLE "Categories" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DepartmentID" INT,
    "Description" NVARCHAR,
    "FileAddedDate" DATETIME,
    "InfoFile" NVARCHAR,
    "IsActive" BIT,
    "IsBina" BIT,
    "IsConnected" BIT,
    "IsDefault" BIT,
    "Name" NVARCHAR,
    "OrderID" INT,
    "SourceFilePath" NVARCHAR,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID)
);

CREATE TABLE "Citys" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "ContactAvailabilities" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "ContactId" INT NOT NULL DEFAULT 0,
    "EndDate" DATETIME,
    "EndTime" DATETIME,
    "Friday" BIT NOT NULL DEFAULT 0,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "Monday" BIT NOT NULL DEFAULT 0,
    "Saturday" BIT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "StartTime" DATETIME,
    "Sunday" BIT NOT NULL DEFAULT 0,
    "Thursday" BIT NOT NULL DEFAULT 0,
    "Tuesday" BIT NOT NULL DEFAULT 0,
    "Wednesday" BIT NOT NULL DEFAULT 0,
    FOREIGN KEY ("ContactId") REFERENCES "Contacts"(ID)
);

CREATE TABLE "Contacts" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Cellular" NVARCHAR,
    "DepartmentID" INT,
    "Email" NVARCHAR,
    "Fax" NVARCHAR,
    "FirsName" NVARCHAR,
    "IsActive" BIT,
    "Job" NVARCHAR,
    "LastName" NVARCHAR,
    "Phone" NVARCHAR,
    "TemporaryAvailability" INT,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID)
);

CREATE TABLE "Customers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "AboutUs" NVARCHAR,
    "BizCodeID" INT,
    "BlockIsNoDistribution" BIT,
    "Building" INT,
    "BuildingStr" NVARCHAR,
    "BusinessCategoryID" INT,
    "CityID" INT,
    "CompanyID" INT,
    "CustomerCode" INT,
    "CustomerKey" NVARCHAR,
    "CustomerManager" NVARCHAR,
    "DefaultForBilling" BIT,
    "Description" NVARCHAR,
    "Email" NVARCHAR,
    "EndService" DATETIME,
    "EndServiceReason" INT,
    "EndServiceRemark" NVARCHAR,
    "Fax" NVARCHAR,
    "IsActive" BIT,
    "IsMessageDeshVisible" BIT,
    "MailBuilding" INT,
    "MailBuildingStr" NVARCHAR,
    "MailCityID" INT,
    "MailStreet" NVARCHAR,
    "MailZipCode" INT,
    "More" NVARCHAR,
    "Phone" NVARCHAR,
    "Phone2" NVARCHAR,
    "Priority" INT NOT NULL DEFAULT 0,
    "ReshetCallTag" NVARCHAR,
    "SalesContact" NVARCHAR,
    "SecureCode" NVARCHAR,
    "SendExcel" BIT,
    "SendInvoiceByEmail" BIT,
    "StartService" DATETIME,
    "Street" NVARCHAR,
    "SubscriberNum" NVARCHAR,
    "Title" NVARCHAR,
    "WebSite" NVARCHAR,
    "ZipCode" INT
);

CREATE TABLE "Departments" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "AboutUs" NVARCHAR,
    "CustomerID" INT NOT NULL DEFAULT 0,
    "Description" NVARCHAR,
    "IsActive" BIT,
    "LocationDesc" NVARCHAR,
    "LocationUrl" NVARCHAR,
    "More" NVARCHAR,
    "Name" NVARCHAR,
    "OpenTime" NVARCHAR,
    "OrderID" INT,
    "Phone" NVARCHAR,
    "Priority" INT NOT NULL DEFAULT 0,
    "Profession" NVARCHAR,
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "EmergencyContacts" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "FullName" NVARCHAR,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "Mobile" NVARCHAR,
    "Phone" NVARCHAR,
    "Fax" NVARCHAR,
    "Email" NVARCHAR,
    "EmergencyMessageID" INT,
    FOREIGN KEY ("EmergencyMessageID") REFERENCES "EmergencyMessages"(ID)
);

CREATE TABLE "EmergencyMessages" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DepartmentID" INT,
    "IsActive" BIT,
    "MessageDesc" NVARCHAR,
    "ProcedureDesc" NVARCHAR,
    "Subject" NVARCHAR,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID)
);

CREATE TABLE "Sheets" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CategoryID" INT,
    "Description" NVARCHAR,
    "IsActive" BIT,
    "IsDefault" BIT,
    "Name" NVARCHAR,
    "OrderID" INT,
    FOREIGN KEY ("CategoryID") REFERENCES "Categories"(ID)
);

CREATE TABLE "idxAnswers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "txtValue" NVARCHAR
);

CREATE TABLE "idxQuestions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "txtValue" NVARCHAR
);

CREATE TABLE "Messages" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "IsSystemWide" BIT,
    "MessageContect" NVARCHAR,
    "StartDate" DATETIME,
    "Subject" NVARCHAR
);

CREATE TABLE "Questions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallScriptID" INT,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "IsFirstQuestion" BIT,
    "IsNextQuestionEnabled" BIT,
    "IsRequired" BIT,
    "MoreInfo" NVARCHAR,
    "MoreInfoBefore" BIT NOT NULL DEFAULT 0,
    "SetOrder" INT NOT NULL DEFAULT 0,
    "TypeID" INT,
    "ValueID" INT NOT NULL DEFAULT 0,
    "WaterMark" NVARCHAR,
    FOREIGN KEY ("CallScriptID") REFERENCES "CallScripts"(ID),
    FOREIGN KEY ("TypeID") REFERENCES "QuestionTypes"(ID),
    FOREIGN KEY ("ValueID") REFERENCES "idxQuestions"(ID)
);

CREATE TABLE "QuestionAnswers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT,
    "MoreInfo" NVARCHAR,
    "NextQuestionID" INT,
    "QuestionID" INT,
    "ValueID" INT NOT NULL DEFAULT 0,
    FOREIGN KEY ("NextQuestionID") REFERENCES "Questions"(ID),
    FOREIGN KEY ("QuestionID") REFERENCES "Questions"(ID),
    FOREIGN KEY ("ValueID") REFERENCES "idxAnswers"(ID)
);

CREATE TABLE "QuestionTypes" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "RelationsTypes" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Value" NVARCHAR
);

CREATE TABLE "User_Messages" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT,
    "MessageID" INT,
    "UserID" INT,
    FOREIGN KEY ("MessageID") REFERENCES "Messages"(ID),
    FOREIGN KEY ("UserID") REFERENCES "Users"(ID)
);

CREATE TABLE "UsersActions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT,
    "Name" NVARCHAR
);

CREATE TABLE "Warnings" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT NOT NULL DEFAULT 0,
    "RelationType" INT NOT NULL DEFAULT 0,
    FOREIGN KEY ("RelationType") REFERENCES "RelationsTypes"(ID),
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "BizCategories" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "BusinessCategories" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "UsersPresences" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "idxBanks" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "idxBankBranches" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "BankID" INT,
    "Name" NVARCHAR
);

CREATE TABLE "DepartmentFiles" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "DepartmentID" INT,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID)
);

CREATE TABLE "Bundles" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT
);

CREATE TABLE "BundleProducts" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "BundleID" INT NOT NULL DEFAULT 0,
    "IsActive" BIT,
    "ProductID" INT NOT NULL DEFAULT 0,
    FOREIGN KEY ("ProductID") REFERENCES "Products"(ID),
    FOREIGN KEY ("BundleID") REFERENCES "Bundles"(ID)
);

CREATE TABLE "Products" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "Distribution" INT
);

CREATE TABLE "DistributuionsDetails" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DistributionID" INT,
    "FormID" INT NOT NULL DEFAULT 0,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "LastCallID" INT,
    FOREIGN KEY ("FormID") REFERENCES "Sheets"(ID),
    FOREIGN KEY ("DistributionID") REFERENCES "CustomerDistributions"(ID)
);

CREATE TABLE "DistributionsLists" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DistributionType" INT NOT NULL DEFAULT 0,
    "Remark" NVARCHAR,
    "SendDate" DATETIME,
    "Status" BIT NOT NULL DEFAULT 0,
    "CallID" INT,
    FOREIGN KEY ("CallID") REFERENCES "Calls"(ID)
);

CREATE TABLE "UsersAgents" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "UserID" INT,
    FOREIGN KEY ("UserID") REFERENCES "Users"(ID)
);

CREATE TABLE "VipContacts" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Answer" NVARCHAR,
    "DepartmentID" INT,
    "IdentificationValue" NVARCHAR,
    "IsActive" BIT,
    "CustomerID" INT,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID),
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "CustomerProducts" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "ProductID" INT,
    "DataValue" DECIMAL(18,2),
    "ProductDataType" INT,
    "StartDate" DATETIME,
    FOREIGN KEY ("ProductID") REFERENCES "Products"(ID),
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "CustomerDistributions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "DistributionValue" NVARCHAR,
    "IsActive" BIT,
    "IsOnline" BIT,
    "IsSendEmptyEmail" BIT,
    "CustomerProductID" INT,
    FOREIGN KEY ("CustomerProductID") REFERENCES "CustomerProducts"(ID),
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "ContactMessagesQueues" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "ContactID" INT,
    "ContactType" INT NOT NULL DEFAULT 0,
    "EmergencyContactID" INT,
    "FreeContactID" INT,
    "LastUpdate" DATETIME,
    "MessageID" INT,
    "SendTo" NVARCHAR,
    "SmsCount" INT,
    "StatusDesc" NVARCHAR,
    "StatusID" INT NOT NULL DEFAULT 0,
    FOREIGN KEY ("ContactID") REFERENCES "Contacts"(ID),
    FOREIGN KEY ("EmergencyContactID") REFERENCES "EmergencyContacts"(ID),
    FOREIGN KEY ("MessageID") REFERENCES "MessagesQueues"(ID)
);

CREATE TABLE "WarningsByAnswers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT,
    "RelationType" INT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "QuestionAnswerID" INT,
    FOREIGN KEY ("QuestionAnswerID") REFERENCES "QuestionAnswers"(ID)
);

CREATE TABLE "WarningsByCategories" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT,
    "RelationType" INT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "CategoryID" INT,
    FOREIGN KEY ("CategoryID") REFERENCES "Categories"(ID)
);

CREATE TABLE "WarningsByCustomers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT,
    "RelationType" INT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "CustomerID" INT,
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "WarningsByDepartments" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT,
    "RelationType" INT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "DepartmentID" INT,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID)
);

CREATE TABLE "WarningsByForms" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT,
    "RelationType" INT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "SheetID" INT,
    FOREIGN KEY ("SheetID") REFERENCES "Sheets"(ID)
);

CREATE TABLE "WarningsByQuestions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "EndDate" DATETIME,
    "IsActive" BIT,
    "Message" NVARCHAR,
    "RelationId" INT,
    "RelationType" INT NOT NULL DEFAULT 0,
    "StartDate" DATETIME,
    "QuestionID" INT,
    FOREIGN KEY ("QuestionID") REFERENCES "Questions"(ID)
);

CREATE TABLE "leads" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "AddDate" DATETIME,
    "CustomerID" INT,
    "CustomerName" NVARCHAR,
    "Email" NVARCHAR,
    "FirstName" NVARCHAR,
    "LastName" NVARCHAR,
    "Phone" NVARCHAR
);

CREATE TABLE "CustomerTrackings" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "sysdiagrams" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "EasyRun_Customer" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "Temp4" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "CallTraces" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "MessagesQueues" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Added" DATETIME,
    "CallID" INT,
    "CallStepID" INT,
    "CustomerID" INT,
    "DistributionID" INT,
    "LastDistribution" NVARCHAR,
    "MsgSubject" NVARCHAR,
    "MsgType" INT NOT NULL DEFAULT 0,
    "MsgValue" NVARCHAR,
    FOREIGN KEY ("CallID") REFERENCES "Calls"(ID),
    FOREIGN KEY ("CallStepID") REFERENCES "CallSteps"(ID),
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "Settings" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "DistributionRenders" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT NOT NULL DEFAULT 0,
    "DistributionID" INT,
    "DistributionType" INT NOT NULL DEFAULT 0,
    "DistributionValue" NVARCHAR,
    "FormID" INT NOT NULL DEFAULT 0,
    "FromCall" INT,
    "IsSendEmptyEmail" BIT NOT NULL DEFAULT 0
);

CREATE TABLE "SpecialCallsStatus" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT
);

CREATE TABLE "SpecialCalls" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallCenterID" BIGINT NOT NULL DEFAULT 0,
    "CallID" INT,
    "CallType" INT NOT NULL DEFAULT 0,
    "DurationTime" NVARCHAR,
    "EndTime" DATETIME,
    "IsDone" BIT NOT NULL DEFAULT 0,
    "StartTime" DATETIME
);

CREATE TABLE "Debits" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "ChargeNumber" INT NOT NULL DEFAULT 0,
    "Month" INT NOT NULL DEFAULT 0,
    "Year" INT NOT NULL DEFAULT 0,
    "CustomerID" INT,
    "ProductID" INT
);

CREATE TABLE "CallActionStatuses" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT,
    "Name" NVARCHAR
);

CREATE TABLE "ReasonsNoDistributions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT,
    "Name" NVARCHAR
);

CREATE TABLE "ReasonsNoBillings" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR,
    "isActive" BIT
);

CREATE TABLE "CallsErrs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallCenterID" BIGINT,
    "CallTime" DECIMAL(18,2) NOT NULL DEFAULT 0,
    "CustomerInfo" NVARCHAR,
    "DepartmentID" INT,
    "EndTime" DATETIME,
    "IsCallBack" BIT,
    "IsClose" BIT,
    "IsMobile" BIT,
    "IsNoBilling" BIT,
    "IsUrgent" BIT,
    "NoBillingApprove" BIT,
    "NoBillingRemark" NVARCHAR,
    "Remark" NVARCHAR,
    "StartDate" DATETIME,
    "TotalTime" DECIMAL(18,2) NOT NULL DEFAULT 0,
    "UserID" INT
);

CREATE TABLE "CallStepsErrs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "ActionID" INT,
    "AnswerID" INT,
    "CallCenterID" BIGINT,
    "CallErrId" INT,
    "CallID" INT,
    "CallScriptID" INT,
    "ContactActionID" INT,
    "ContactID" INT,
    "ContactPhoneType" NVARCHAR,
    "EmergencyID" INT,
    "FormID" INT,
    "FreeAnswerDetails" NVARCHAR,
    "QuestionID" INT,
    "Remark" NVARCHAR,
    "State" BIT NOT NULL DEFAULT 0,
    "StateValue" NVARCHAR,
    "StepNumber" DATETIME
);

CREATE TABLE "ContactMessagesQueueErrs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallErrId" INT,
    "ContactID" INT,
    "ContactType" INT NOT NULL DEFAULT 0,
    "EmergencyContactID" INT,
    "FreeContactID" INT,
    "LastUpdate" DATETIME,
    "MessageID" INT,
    "SendTo" NVARCHAR,
    "SmsCount" INT,
    "StatusDesc" NVARCHAR,
    "StatusID" INT NOT NULL DEFAULT 0
);

CREATE TABLE "CallDescriptionErrs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "MessagesQueueErrs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Added" DATETIME,
    "CallErrId" INT,
    "CallID" INT,
    "CallStepID" INT,
    "CustomerID" INT,
    "DistributionID" INT,
    "LastDistribution" NVARCHAR,
    "MsgType" INT NOT NULL DEFAULT 0,
    "MsgValue" NVARCHAR
);

CREATE TABLE "AreaCodes" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "IsActive" BIT,
    "Name" NVARCHAR
);

CREATE TABLE "EasyRun_CustomerVipContact" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Answer" NVARCHAR,
    "CustomerID" INT,
    "DepartmentID" INT,
    "IdentificationValue" NVARCHAR,
    "IsActive" BIT,
    "Name" NVARCHAR
);

CREATE TABLE "CustomerPayWays" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CC_ExpirationDate" NVARCHAR,
    "CC_Number" NVARCHAR,
    "CC_Owner" NVARCHAR,
    "CC_OwnerID" NVARCHAR,
    "CC_Type" NVARCHAR,
    "IsActive" BIT,
    "PayWayID" INT,
    "StartDate" DATETIME,
    "CustomerID" INT,
    FOREIGN KEY ("CustomerID") REFERENCES "Customers"(ID)
);

CREATE TABLE "CustomerDetectionCalls" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT NOT NULL DEFAULT 0,
    "DepartmentID" INT NOT NULL DEFAULT 0,
    "CallID" INT NOT NULL DEFAULT 0,
    "Phone" NVARCHAR,
    "FormID" INT NOT NULL DEFAULT 0,
    "FormName" NVARCHAR,
    "CallScriptID" INT NOT NULL DEFAULT 0,
    "QuestionID" INT NOT NULL DEFAULT 0,
    "QuestionText" NVARCHAR,
    "AnswerID" INT NOT NULL DEFAULT 0,
    "AnswerText" NVARCHAR,
    "FreeAnswerDetails" NVARCHAR
);

CREATE TABLE "CustomerDetections" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT NOT NULL DEFAULT 0,
    "FormID" INT NOT NULL DEFAULT 0,
    "QuestionID" INT NOT NULL DEFAULT 0
);

CREATE TABLE "CustomerDistributionAnswers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DistributionValue" NVARCHAR,
    "AnswerID" INT,
    "IsActive" BIT NOT NULL DEFAULT 0,
    "CustomerDistributionByQuestionID" INT,
    FOREIGN KEY ("CustomerDistributionByQuestionID") REFERENCES "CustomerDistributionByQuestions"(ID)
);

CREATE TABLE "CustomerDistributionByQuestions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT,
    "CustomerProductID" INT,
    "FormID" INT,
    "IsActive" BIT,
    "QuestionID" INT
);

CREATE TABLE "CallDescriptions" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CallID" INT NOT NULL DEFAULT 0,
    "CallString" NVARCHAR,
    "CustomerID" INT,
    "DepartmentID" INT,
    "ExelString" NVARCHAR,
    "HtmlNewString" NVARCHAR,
    "HtmlOnlineString" NVARCHAR,
    "HtmlString" NVARCHAR,
    "JsonString" NVARCHAR,
    "MsgSubject" NVARCHAR,
    "SmsString" NVARCHAR,
    "XmlString" NVARCHAR,
    UNIQUE ("CallID") ON CONFLICT REPLACE
);

CREATE TABLE "ApiErrorLogs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreateDate" DATETIME,
    "ExceptionMessage" NVARCHAR,
    "SourceName" NVARCHAR
);

CREATE TABLE "ApiTraceLogs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreateDate" DATETIME,
    "Request" NVARCHAR,
    "Response" NVARCHAR,
    "Url" NVARCHAR
);

CREATE TABLE "Calls" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "AudioLink" NVARCHAR,
    "CallCenterAudioLink" NVARCHAR,
    "CallCenterID" BIGINT,
    "CallTime" DECIMAL(18,2) NOT NULL DEFAULT 0,
    "CustomerInfo" NVARCHAR,
    "DepartmentID" INT NOT NULL DEFAULT 0,
    "EndTime" DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "IsCallBack" BIT,
    "IsClose" BIT,
    "IsDone" BIT,
    "IsMobile" BIT,
    "IsNoBilling" BIT,
    "IsNoDistribution" BIT,
    "IsNoDistributionRemark" NVARCHAR,
    "IsUrgent" BIT,
    "NoBillingApprove" BIT,
    "NoBillingReasonID" INT,
    "NoBillingRemark" NVARCHAR,
    "NoDistributionReasonID" INT,
    "Remark" NVARCHAR,
    "ReshetCallUUID" NVARCHAR,
    "StartDate" DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    "TotalTime" DECIMAL(18,2) NOT NULL DEFAULT 0,
    "UserID" INT NOT NULL DEFAULT 0,
    "record_time" DATETIME,
    FOREIGN KEY ("DepartmentID") REFERENCES "Departments"(ID)
);

CREATE TABLE "CallSteps" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "ActionID" INT,
    "ActionSendName" NVARCHAR,
    "ActionSendTo" NVARCHAR,
    "ActionStatusID" INT,
    "AnswerID" INT,
    "CallCenterID" BIGINT,
    "CallID" INT NOT NULL DEFAULT 0,
    "CallScriptID" INT,
    "ContactActionID" INT,
    "ContactID" INT,
    "ContactPhoneType" NVARCHAR,
    "EmergencyID" INT,
    "FormID" INT,
    "FreeAnswerDetails" NVARCHAR,
    "QuestionID" INT,
    "Remark" NVARCHAR,
    "State" BIT NOT NULL DEFAULT 0,
    "StateValue" NVARCHAR,
    "StepNumber" DATETIME,
    FOREIGN KEY ("CallID") REFERENCES "Calls"(ID),
    FOREIGN KEY ("ActionStatusID") REFERENCES "CallActionStatuses"(ID),
    FOREIGN KEY ("CallScriptID") REFERENCES "CallScripts"(ID),
    FOREIGN KEY ("EmergencyID") REFERENCES "EmergencyMessages"(ID),
    FOREIGN KEY ("FormID") REFERENCES "Sheets"(ID),
    FOREIGN KEY ("QuestionID") REFERENCES "Questions"(ID),
    FOREIGN KEY ("AnswerID") REFERENCES "QuestionAnswers"(ID),
    FOREIGN KEY ("ActionID") REFERENCES "UsersActions"(ID)
);

CREATE TABLE "PriorityCustomers" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CustomerID" INT NOT NULL DEFAULT 0,
    "PriorityCode" INT NOT NULL DEFAULT 0
);

CREATE TABLE "Users" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CompanyID" INT,
    "ConnectionId" NVARCHAR,
    "DeviceId" NVARCHAR,
    "FirstName" NVARCHAR,
    "IsActive" BIT,
    "LastName" NVARCHAR,
    "Password" NVARCHAR,
    "ReshetCallUserId" NVARCHAR,
    "Username" NVARCHAR
);

CREATE TABLE "Companies" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "DistributionName" NVARCHAR,
    "PelecardPassword" NVARCHAR,
    "PelecardTerminal" NVARCHAR,
    "PelecardUrl" NVARCHAR,
    "PelecardUser" NVARCHAR,
    "WhatsappMessageIntro" NVARCHAR,
    "WhatsappPhoneID" NVARCHAR,
    "WhatsappToken" NVARCHAR
);

CREATE TABLE "RSReasonTypes" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "ReleaseReasons" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" NVARCHAR
);

CREATE TABLE "UsersBreaksReportings" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "BreakingDate" DATETIME,
    "LastUpdate" DATETIME,
    "OnBreak" BIT,
    "UserID" INT,
    "WorkerTag" INT NOT NULL DEFAULT 0
);

CREATE TABLE "UsersHoursReportings" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "UserID" INT,
    "StartDate" DATETIME,
    "EndDate" DATETIME
);

CREATE TABLE "MeckanoErrorLogs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreateDate" DATETIME,
    "ExceptionMessage" NVARCHAR,
    "InnerException" NVARCHAR,
    "Request" NVARCHAR,
    "SourceName" NVARCHAR
);

CREATE TABLE "MeckanoTraceLogs" (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    "CreateDate" DATETIME,
    "Request" NVARCHAR,
    "Response" NVARCHAR,
    "ResponseStatus" NVARCHAR,
    "Url" NVARCHAR
);

CREATE VIEW "CallsReports" AS
SELECT c.ID, d.CustomerID, c.DepartmentID, c.StartDate, c.TotalTime, c.CallTime, c.IsNoBilling, u.Username AS UserName,
       cd.CallString, cd.HtmlString, cd.SmsString
FROM Calls c
JOIN Departments d ON d.ID = c.DepartmentID
LEFT JOIN Users u ON u.ID = c.UserID
LEFT JOIN CallDescriptions cd ON cd.CallID = c.ID;

CREATE VIEW "CallsReportIsNotCloses" AS
SELECT c.ID, d.CustomerID, c.StartDate
FROM Calls c
JOIN Departments d ON d.ID = c.DepartmentID
WHERE c.IsClose IS NOT 1;
