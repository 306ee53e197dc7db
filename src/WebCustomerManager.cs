/*
 * Turns a web sign-up form and an existing lead into a new customer account, and checks web logins
 * against stored subscriber numbers and access codes. SaveWebCustomer builds a whole graph in
 * memory: customer, department, category, sheet, call script with chained questions, contacts,
 * emergency messages and a credit-card pay way. The private helpers attach their objects to the
 * shared newDep field, which SaveWebCustomer has already linked to the new customer, so everything
 * is reachable from that customer when CustomerManager saves it. The returned customer ID is then
 * written back to the lead. The login methods return a numeric result where 0 means no match, -1
 * means a match without product 13, and a positive value is the customer ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CallBizDTO;
using System.Web;
using System.Data.Entity.Core.Objects;
using System.Data.Common;
using System.ComponentModel;
using System.Data.Entity.Core.EntityClient;
using System.Configuration;
using HelperCommon;
using System.Data.SqlClient;
using System.Collections.Specialized;
using System.Data;
using System.Web.Mail;
using CallBizDTO.Reports;
using CallBizDTO.BLL.IO;
using System.Linq.Expressions;

namespace DorvoFen
{
    /// <summary>
    /// Holds per-instance state. newDep is created once with the object and then filled and linked
    /// during SaveWebCustomer, so the helper methods only work as part of that call.
    /// </summary>
    public class WebCustomerManager
    {
        /// <summary>
        /// Saves the finished customer graph and returns its ID, which is then stored on the lead.
        /// </summary>
        CustomerManager cusManager = new CustomerManager();
        /// <summary>
        /// Saves the lead after its CustomerID and AddDate have been changed.
        /// </summary>
        LeadesManager leadman = new LeadesManager();
        /// <summary>
        /// Shared with AddContact and AddEmergencyInfo, which link their new objects to it. It must
        /// already be linked to the new customer before they run, so that the customer save reaches
        /// those objects through the department.
        /// </summary>
        Department newDep = new Department();

        /// <summary>
        /// Save data from web-form to SQL. return Customer.ID
        /// </summary>
        public int SaveWebCustomer(WebCustomer customerFromClient)
        {
            //BundleType { 1:Human, 2:Pasgo }
            if (customerFromClient.BundleType != (int)BundleType.Human && customerFromClient.BundleType != (int)BundleType.Pasgo)
                throw new Exception(string.Format("BundleType {0} is not defined", customerFromClient.BundleType));

            // This context is only used to load the lead. The new objects are built without it and
            // saved through cusManager and leadman.
            using (CallBizEntities context = new CallBizEntities())
            {
                //get lead
                lead lead = context.leads.Single(p => p.ID == customerFromClient.LeadID);
                // Tracking is switched on before any field of the lead changes. AddDate and
                // CustomerID are both set after this point.
                lead.ChangeTracker.ChangeTrackingEnabled = true;

                // The objects are created empty here and linked to each other before any field is
                // set. Children point up to their parents: category to department, sheet to
                // category, script to sheet, and contact and pay way to department or customer.
                Customer newCustomer = new Customer();
                Category newCategory = new Category();
                Sheet newSheet = new Sheet();
                CallScript newCallScript = new CallScript();
                Contact newContact = new Contact();
                CustomerPayWay newPayWay = new CustomerPayWay();

                //link objects...
                newDep.Customer = newCustomer;
                // Completes the chain customer <- department <- category <- sheet <- call script.
                // The script is reached from the customer only through this path.
                newCategory.Department = newDep;
                newSheet.Category = newCategory;
                newCallScript.Form = newSheet;
                newContact.Department = newDep;
                newPayWay.Customer = newCustomer;

                #region Create Customer

                // Fixed values, not read from the form or the lead. Every web customer starts with
                // the same city, business code, priority and business category.
                newCustomer.CityID = 10;
                newCustomer.MailCityID = 10;

                // The title and email come from the lead, not from the form data in
                // customerFromClient.
                newCustomer.Title = lead.CustomerName;
                newCustomer.Phone = lead.Phone; // המספר ממנו הגיעה שיחת הנינג מבחוץ. (לא בהכרח הטלפונים בחלק השדות יועצים או צור קשר)
                newCustomer.IsActive = true;
                // Four-digit access code used later by WebLogin. Four random bytes are taken from
                // a new Guid as an unsigned int, reduced mod 9000, and raised by 1000, which keeps
                // the result in 1000..9999. For example, 123456 % 9000 = 6456, plus 1000 gives
                // "7456".
                newCustomer.SecureCode = (BitConverter.ToUInt32(Guid.NewGuid().ToByteArray(), 0) % 9000 + 1000).ToString(); // סיסמת גישה
                newCustomer.BizCodeID = 1;
                newCustomer.StartService = DateTime.Now;
                // Picks the lowest free number in the configured range. This throws if the range
                // is exhausted, and in that case nothing is saved.
                newCustomer.SubscriberNum = GetAvailablePhoneNumber();
                newCustomer.Email = lead.Email;
                newCustomer.Priority = 50; //50 regular | 75 redial_50_25_25 | 100 closer
                newCustomer.BusinessCategoryID = 2;//חדר חירום

                // The new customer always gets exactly one active department, one default category
                // and one default sheet, each with OrderID 1.
                newDep.Name = "מחלקה 1";
                newDep.IsActive = true;
                newDep.OrderID = 1;
                newDep.Priority = 50; //50/50/0/0

                newCategory.Name = "קטגוריה 1";
                newCategory.IsActive = true;
                newCategory.IsDefault = true;
                newCategory.OrderID = 1;

                newSheet.Name = "טופס 1";
                newSheet.IsActive = true;
                newSheet.IsDefault = true;
                newSheet.OrderID = 1;

                // The call script only gets its flags here. Its questions are attached by
                // AddQuestion in the branch below.
                newCallScript.IsActive = true;
                newCallScript.Created = DateTime.Now;

                #endregion

                // These two values carry state between AddQuestion calls. The order is the next
                // question's SetOrder, and previousQA is the answer whose NextQuestion will point
                // to the next question that gets added.
                int currentQuestionOrder;
                QuestionAnswer previousQA;

                #region CreateCallScript

                // BundleType was validated at the top of the method, so only the Human and Pasgo
                // branches are reached in practice.
                if (customerFromClient.BundleType == (int)BundleType.Human)
                {
                    // HumanData is dereferenced without a null check. A Human bundle sent without
                    // HumanData fails here.
                    Humen HumanData = customerFromClient.HumanData;

                    currentQuestionOrder = 1;
                    previousQA = null;

                    // The question texts are added in this fixed order. Blank ones are skipped and
                    // do not use up an order number. For example, if opener is blank and bFName is
                    // "X", then "X" gets order 1 and becomes the first question.
                    AddQuestion(newCallScript, HumanData.opener, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bFName, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bLname, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bPhoneGeneral, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bPhoneHome, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bPhoneCellular, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bCompany, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bMessage, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bForWhoMessage, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bReject, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bProductIntersting, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bServiceIntersting, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bIsUrgent, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bAddress, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bArea, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bZip, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bEmail, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bID, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bHowYouRichUs, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.bHourForCall, ref currentQuestionOrder, ref previousQA);


                    // These continue the same chain and numbering, so they follow the last
                    // non-blank b-field question.
                    AddQuestion(newCallScript, HumanData.MR_email, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.MR_SMS, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.MR_FACEBOOK, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.MR_TWITER, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.MR_MailForHour, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, HumanData.MR_Hour, ref currentQuestionOrder, ref previousQA);

                    //add 3 new contacts if needed
                    AddContact(HumanData.Contact_fullname1, HumanData.Contact_position1);
                    // Each of the three name/position pairs becomes an extra contact under newDep
                    // only when its name is not blank.
                    AddContact(HumanData.Contact_fullname2, HumanData.Contact_position2);
                    AddContact(HumanData.Contact_fullname3, HumanData.Contact_position3);

                    //add 6 info about emergency if needed
                    if (!HumanData.bIU_NoUrgentIssue)
                    {
                        // Each non-blank issue text becomes its own EmergencyMessage. Every
                        // message gets its own copy of the contacts built from bIU_Tel1..3, so two
                        // filled issues with two phones produce two messages and four contacts. If
                        // bIU_NoUrgentIssue is true, all six are skipped.
                        if (!string.IsNullOrWhiteSpace(HumanData.bIU_death)) AddEmergencyInfo(HumanData.bIU_death, HumanData);
                        if (!string.IsNullOrWhiteSpace(HumanData.bIU_Urgent)) AddEmergencyInfo(HumanData.bIU_Urgent, HumanData);
                        if (!string.IsNullOrWhiteSpace(HumanData.bIU_MeetingCancel)) AddEmergencyInfo(HumanData.bIU_MeetingCancel, HumanData);
                        if (!string.IsNullOrWhiteSpace(HumanData.bIU_Angry)) AddEmergencyInfo(HumanData.bIU_Angry, HumanData);
                        if (!string.IsNullOrWhiteSpace(HumanData.bIU_CallFromCourt)) AddEmergencyInfo(HumanData.bIU_CallFromCourt, HumanData);
                        if (!string.IsNullOrWhiteSpace(HumanData.bIU_ShikulDaat)) AddEmergencyInfo(HumanData.bIU_ShikulDaat, HumanData);
                    }
                }
                else if (customerFromClient.BundleType == (int)BundleType.Pasgo)
                {
                    // The Pasgo bundle builds a shorter question chain and puts its contact
                    // details into the category description instead of creating Contact rows.
                    PayAsGo pgoData = customerFromClient.PasgoData;

                    #region CallScript

                    // The question chain restarts at order 1 for this bundle, the same as in the
                    // Human branch.
                    currentQuestionOrder = 1;
                    previousQA = null;
                    AddQuestion(newCallScript, pgoData.bFName, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, pgoData.bLname, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, pgoData.bCompany, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, pgoData.bPhone, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, pgoData.bMessage, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, pgoData.bTypeMessage_Email, ref currentQuestionOrder, ref previousQA);
                    AddQuestion(newCallScript, pgoData.bTypeMessage_SMS, ref currentQuestionOrder, ref previousQA);
                    #endregion

                    #region Description
                    // Only non-blank fields are written, one "label: value" line each. For
                    // example, a contactPerson of "A" and an email of "b" with everything else
                    // blank give two lines, "contactPerson: A" and "email: b".
                    StringBuilder description = new StringBuilder();

                    if (!string.IsNullOrWhiteSpace(pgoData.contactPerson)) description.AppendLine("contactPerson: " + pgoData.contactPerson);
                    if (!string.IsNullOrWhiteSpace(pgoData.officePhone)) description.AppendLine("officePhone: " + pgoData.officePhone);
                    if (!string.IsNullOrWhiteSpace(pgoData.cellphone)) description.AppendLine("cellphone: " + pgoData.cellphone);
                    if (!string.IsNullOrWhiteSpace(pgoData.email)) description.AppendLine("email: " + pgoData.email);
                    if (!string.IsNullOrWhiteSpace(pgoData.gender)) description.AppendLine("gender: " + pgoData.gender);

                    newCategory.Description = description.ToString();
                    #endregion
                }
                else
                {
                    throw new Exception(string.Format("BundleType {0} is not defined in switch-case", customerFromClient.BundleType));
                }
                // These lines run for both bundles. The lead's AddDate is overwritten with the
                // save time.
                lead.AddDate = DateTime.Now;
                // The primary contact always copies the lead's name, phone and email, whatever the
                // form contained. Cellular is set to an empty string rather than left null.
                newContact.FirsName = lead.FirstName;
                newContact.LastName = lead.LastName;
                newContact.Phone = lead.Phone;
                newContact.IsActive = true;
                newContact.Cellular = string.Empty;
                newContact.Email = lead.Email;

                // The card fields come straight from customerFromClient.credit with no null check,
                // so a request without credit data fails here.
                newPayWay.PayWayID = 3;//כרטיס אשראי
                newPayWay.CC_OwnerID = customerFromClient.credit.IdNumber;
                newPayWay.CC_Owner = customerFromClient.credit.FullName;
                newPayWay.CC_Type = customerFromClient.credit.CreditCardType;
                newPayWay.CC_Number = customerFromClient.credit.CreditNumber;
                // This throws for month/year strings that can't be normalised to MMYYYY, before
                // anything is saved.
                newPayWay.CC_ExpirationDate = GetFormatedExpiredDate(customerFromClient.credit.expierdMounth, customerFromClient.credit.expierdYear);
                newPayWay.CC_Type = customerFromClient.credit.CreditCardType;
                newPayWay.IsActive = true;
                newPayWay.StartDate = DateTime.Now;
                #endregion

                #region Save


                // The customer must be saved first because the lead stores the ID that comes back
                // from this call.
                int customerID = cusManager.SaveCustomer(newCustomer);
                //connect to lead
                lead.CustomerID = customerID;
                // The lead is saved after the customer. If this call throws, the customer has
                // already been saved but the lead is not linked to it.
                leadman.SaveLead(lead);

                // The customer ID is the method's result. Callers get nothing back if any step
                // above throws.
                return customerID;
                #endregion
            }
        }

        /// <summary>
        /// Builds one EmergencyMessage whose subject, description and procedure all hold the same
        /// issue text. It adds one EmergencyContact for each non-blank bIU_Tel1..3. The message is
        /// never attached to a context here; it only becomes part of the customer graph through
        /// newDep.
        /// </summary>
        private void AddEmergencyInfo(string message, Humen human)
        {
            try
            {
                using (CallBizEntities context = new CallBizEntities())
                {
                    //create only emergencyMessage, without HookUp with Customer
                    EmergencyMessage emrMessage = new EmergencyMessage();

                    //create 1-3 EmrgContacts and connect to emrMessage )
                    if (!string.IsNullOrWhiteSpace(human.bIU_Tel1))
                    {
                        // Each contact gets a fixed label as its name and the same number in both
                        // Phone and Mobile, because the form gives only one number per slot.
                        EmergencyContact emrContact = new EmergencyContact();
                        emrContact.FullName = "איש_קשר1 למקרה חירום";
                        emrContact.Phone = human.bIU_Tel1;
                        emrContact.Mobile = human.bIU_Tel1;
                        emrContact.IsActive = true;

                        emrMessage.EmergencyContacts.Add(emrContact);
                    }

                    if (!string.IsNullOrWhiteSpace(human.bIU_Tel2))
                    {
                        EmergencyContact emrContact = new EmergencyContact();
                        emrContact.FullName = "איש_קשר2 למקרה חירום";
                        emrContact.Phone = human.bIU_Tel2;
                        emrContact.Mobile = human.bIU_Tel2;
                        emrContact.IsActive = true;
                        emrMessage.EmergencyContacts.Add(emrContact);
                    }

                    if (!string.IsNullOrWhiteSpace(human.bIU_Tel3))
                    {
                        EmergencyContact emrContact = new EmergencyContact();
                        emrContact.FullName = "איש_קשר3 למקרה חירום";
                        emrContact.Phone = human.bIU_Tel3;
                        emrContact.Mobile = human.bIU_Tel3;
                        emrContact.IsActive = true;
                        emrMessage.EmergencyContacts.Add(emrContact);
                    }

                    // The same text fills all three fields. Callers pass only non-blank text.
                    emrMessage.Subject = message;
                    emrMessage.MessageDesc = message;
                    emrMessage.ProcedureDesc = message;
                    emrMessage.IsActive = true;

                    // This link is the only thing that connects the message, and its contacts, to
                    // the new customer.
                    emrMessage.Department = newDep;
                    //newDep linked to newCustomer

                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception with the issue text and the inner
                // message. The original exception object is not kept.
                throw new Exception(string.Format("<Error [AddEmergencyInfo(...)]: can't add AddEmergencyInfo. message: {0}> |{1}", message, ex.Message));
            }
        }

        /// <summary>
        /// Adds one contact under newDep built from a free-text full name and a job title. A blank
        /// name is a silent no-op, so callers can pass empty slots unchanged.
        /// </summary>
        private void AddContact(string contactFullName, string contactPosition)
        {
            try
            {
                // The contact is never added to this context. It reaches the database only through
                // its Department link when the customer graph is saved.
                using (CallBizEntities context = new CallBizEntities())
                {
                    if (!string.IsNullOrWhiteSpace(contactFullName))
                    {
                        string fName, lName;
                        // The name is split on spaces. A one-word name leaves the last name as the
                        // fixed default set in SplitFullName.
                        SplitFullName(contactFullName, out fName, out lName);

                        Contact contact = new Contact();

                        contact.FirsName = fName;
                        contact.LastName = lName;
                        contact.IsActive = true;

                        // Phone, cellular and email are stored as empty strings, not nulls. The
                        // form gives only a name and a position for these contacts.
                        contact.Phone = string.Empty;
                        contact.Cellular = string.Empty;
                        contact.Email = string.Empty;
                        contact.Job = contactPosition;
                        contact.Department = newDep;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown with the contact name so the failing slot can be identified. Only the
                // inner exception's message is carried over.
                throw new Exception(string.Format("<Error [AddContact(...)]: can't add contact. contactName: {0}> |{1}", contactFullName, ex.Message));
            }
        }

        /// <summary>
        /// Splits on single spaces only, dropping empty pieces. The first word becomes fName and
        /// the rest, rejoined with single spaces, becomes lName. For example, "A  B C" gives fName
        /// "A" and lName "B C", and "A" gives fName "A" with the default lName. Tabs are not
        /// separators.
        /// </summary>
        private void SplitFullName(string contactFullName, out string fName, out string lName)
        {
            fName = null;
            lName = "חסר";
            string[] parts = contactFullName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Only a string made entirely of spaces reaches this throw. AddContact already filters
            // blank names, so in practice it is reached only by direct callers.
            if (parts.Length == 0)
                throw new Exception(string.Format("error [contactFullName: {0}]", contactFullName));
            if (parts.Length >= 1)
                fName = parts[0];
            if (parts.Length == 2)
                lName = parts[1];
            else if (parts.Length > 2)
                lName = string.Join(" ", parts, 1, parts.Length - 1);
        }

        /// <summary>
        /// Create idxQuestion (if not exist) and link to callScript, create Question, add questionAnswer and link PreviousQ with CurrentQ
        /// </summary>
        private void AddQuestion(CallScript callScript, string clientQuestion, ref int qOrder, ref QuestionAnswer lastQA)
        {
            // Adds one question to the script and extends the chain. qOrder and lastQA are
            // advanced only when a question is actually added, which keeps the numbering gap-free
            // across blank inputs.
            try
            {
                // This context is used only to look up an existing idxQuestion with the same text.
                // The new Question and QuestionAnswer are linked by navigation properties, not
                // added here.
                using (CallBizEntities context = new CallBizEntities())
                {
                    if (!string.IsNullOrWhiteSpace(clientQuestion))
                    {
                        //Create Q&A
                        Question q = new Question();
                        // The question is attached through its CallScript property; it is not
                        // added to the context directly.
                        q.CallScript = callScript; //autolink handle add to CallScript.Questions
                        // TypeID 21 and ValueID 27 are fixed for every web question. The code
                        // never varies them.
                        q.TypeID = 21;
                        q.IsActive = true;
                        q.IsNextQuestionEnabled = false;
                        q.SetOrder = qOrder;
                        // Only the question saved with order 1 is marked as first. That is the
                        // first non-blank text in each bundle.
                        if (qOrder == 1)
                            q.IsFirstQuestion = true;

                        //create idxquestion if not exist
                        idxQuestion ixq = context.idxQuestions.SingleOrDefault(p => p.txtValue == clientQuestion);
                        if (ixq == null)
                        {
                            ixq = new idxQuestion();
                            ixq.txtValue = clientQuestion;
                            idxQuestionManager ixQMan = new idxQuestionManager();
                            // A new text is handed to idxQuestionManager.SaveIdxQuestion, and its
                            // ID is read into q.ValueID just after. This relies on that ID being
                            // set once the save returns.
                            ixQMan.SaveIdxQuestion(ixq);
                        }

                        //link q->ixq
                        q.ValueID = ixq.ID;

                        //create QA and link with q
                        QuestionAnswer qa = new QuestionAnswer();
                        // Each question gets exactly one answer, and the answer is what points to
                        // the next question in the chain.
                        qa.Question = q;
                        qa.ValueID = 27; //text-type

                        //link previousQA to CurrentQ
                        if (lastQA != null)
                            lastQA.NextQuestion = q;

                        //forvard
                        lastQA = qa;
                        // The ref parameters are updated only on this path. The caller's next call
                        // then links from qa and uses the next order number.
                        qOrder++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure, including a duplicate-text lookup, with the question text
                // that caused it.
                throw new Exception(string.Format("<Error [AddQuestion(...)]: can't add question. clientQuestion: {0}> |{1}", clientQuestion, ex.Message));
            }
        }

        /// <summary>
        /// Returns, as a string, the lowest integer in the configured inclusive range that no
        /// customer already uses as SubscriberNum. For example, with a range of 100..105 and "100"
        /// and "101" taken, it returns "102".
        /// </summary>
        private string GetAvailablePhoneNumber()
        {
            int startFrom, endOn;

            //read from XML
            try
            {
                // Positions 1 and 2 of the list are read by index, not by key. Those entries must
                // hold integer text, or int.Parse throws and the error is wrapped below.
                List<KeyValuePair<int, string>> forTypeSubscriberRange = Dictionaries.SubscriberRange;
                startFrom = int.Parse(forTypeSubscriberRange[1].Value);
                endOn = int.Parse(forTypeSubscriberRange[2].Value);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error in Method [GetAvailablePhoneNumber()]: can't read data from xml. |{0}", ex.Message));
            }

            //get from SQL
            List<string> allPhones;
            try
            {
                using (CallBizEntities context = new CallBizEntities())
                {
                    // All non-empty subscriber numbers are loaded into memory. The free-number
                    // search below then compares against this list.
                    allPhones = context.Customers.Where(cus => cus.SubscriberNum != string.Empty && cus.SubscriberNum != null)
                        .Select(snum => snum.SubscriberNum).ToList();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error in Method [GetAvailablePhoneNumber()]: can't read data from DB |{0}", ex.Message));
            }

            //linear search for small amount of data better then binary search
            for (int optional = startFrom; optional <= endOn; optional++)
            {
                bool isExistInList = false;
                // Matching is exact string equality with optional.ToString(). A stored value such
                // as "0102" or " 102" does not block 102.
                for (int index = 0; index < allPhones.Count; index++)
                {
                    if (allPhones[index] == optional.ToString())
                    {
                        isExistInList = true;
                        break;
                    }
                }
                if (!isExistInList)
                {
                    //finally! this is optional phoneNumber
                    return optional.ToString();
                }
            }
            // Reached only when every number in the range is already taken, or when startFrom is
            // greater than endOn.
            throw new Exception(string.Format("No Available Number in the range of {0}..{1}", startFrom, endOn));
        }

        /// <summary>
        /// Normalises the card expiry to MMYYYY. A one-digit month gets a leading zero and a
        /// two-digit year gets "20" prepended, so ("5", "27") gives "052027" and ("12", "2026")
        /// gives "122026". Only the lengths are checked, and a null argument throws before the
        /// check.
        /// </summary>
        public string GetFormatedExpiredDate(string month, string year)
        {
            //MMYYYY
            if (month.Length == 1) month = "0" + month;
            // A three-digit year stays three digits and is then rejected by the length check
            // below.
            if (year.Length == 2) year = "20" + year;

            if (month.Length == 2 && year.Length == 4)
                return month + year;
            throw new Exception(string.Format("Error in method [GetFormatedExpiredDate(...)]: invalid date"));
        }

        /// <summary>
        /// Subscriber is a number, like common user, in future more appropriative this a login + pass (string)
        /// </summary>
        public int WebLogin(int Subscriber, string password)
        {
            // Returns 0 when there is no active customer with this subscriber number and access
            // code. It returns -1 when such a customer exists without product 13, and returns the
            // customer ID when that product is present.
            using (CallBizEntities context = new CallBizEntities())
            {
                //check if active
                Customer c = context.Customers.Include("CustomerProducts").SingleOrDefault(p => p.SubscriberNum == Subscriber.ToString() && p.SecureCode == password && p.IsActive == true);
                // SingleOrDefault throws instead of returning null if two active customers share
                // the same subscriber number and code.
                if (c != null)
                {
                    //activ, need to check if product "51" is enabled
                    int RedirectCount = c.CustomerProducts.Count(p => p.ProductID == 13);
                    if (RedirectCount == 0) // dont have 51 products: log ok but rerdirect to "other"
                    {
                        return -1;//logis ok BUT redirect to "other"
                    }
                    else //we have product 51, redirect to biz, no care
                    {
                        return c.ID;
                    }
                }
            }
            return 0; //email/subscriber not exist in sql OR not active
        }
        /// <summary>
        /// Subscriber is a number, like common user, in future more appropriative this a login + pass (string)
        /// </summary>
        public GeneralListItems WebLoginDeshBoars(int Subscriber, string password)
        {
            // Uses the same matching rules and ID results as WebLogin. The result also carries a
            // display flag in OrderID.
            GeneralListItems loginResult = new GeneralListItems();
            // OrderID stays 0 unless the login succeeds with product 13.
            loginResult.OrderID = 0;
            using (CallBizEntities context = new CallBizEntities())
            {
                //check if active
                Customer c = context.Customers.Include("CustomerProducts").SingleOrDefault(p => p.SubscriberNum == Subscriber.ToString() && p.SecureCode == password && p.IsActive == true);
                
                if (c != null)
                {
                    //activ, need to check if product "51" is enabled
                    int RedirectCount = c.CustomerProducts.Count(p => p.ProductID == 13);
                    if (RedirectCount == 0) // dont have 51 products: log ok but rerdirect to "other"
                    {
                        loginResult.ID = -1;//logis ok BUT redirect to "other"
                    }
                    else
                    {
                        loginResult.ID = c.ID;//log and go forward to desh bord
                        // A customer with product 13 and no stored IsMessageDeshVisible value gets
                        // 1. Otherwise the stored value is converted with Input.Num.
                        loginResult.OrderID = (!c.IsMessageDeshVisible.HasValue) ? 1 : Input.Num(c.IsMessageDeshVisible);

                        
                    }
                }
                else {//email/subscriber not exist in sql OR not active
                    // No match leaves the ID at 0 and OrderID at its default of 0.
                    loginResult.ID = 0;
                }
            }
            // The same object is returned in every case, so callers must read ID to tell failure
            // (0), partial access (-1) and full access (customer ID) apart.
            return loginResult;
        }

        /// <summary>
        /// Set CustomerParameterID = 1 on @CustomerID 
        /// (change login-window message to customer)
        /// </summary>
        public void SetCustomerLoginMessage(int CustomerID)
        {
            // Runs the stored procedure sp_set_customer_login_message with @CustomerID on the
            // "SqlCallbiz" connection string from the app config.
            SqlProviders providers = new SqlProviders();
            providers.RawConnectionString = ConfigurationManager.ConnectionStrings["SqlCallbiz"].ConnectionString;
            ListDictionary parameters = new ListDictionary();
            parameters.Add("@CustomerID", CustomerID);

            // Anything the procedure returns is ignored, and nothing in this method checks that
            // the customer exists.
            providers.LoadFromSql("sp_set_customer_login_message", parameters);
        }

    }
}
