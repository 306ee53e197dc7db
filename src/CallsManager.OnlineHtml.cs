/*
 * Turns one call's XML record into an HTML e-mail body built from a template file, and extends the
 * caller's subject line as it goes. Both methods follow the same path: parse the XML, pick a
 * template by companyID, cut the fragments out of it with GetTemplate, fill the call details, then
 * add form answers, emergency actions, user actions, a stored message and an SMS block in place of
 * bracketed placeholders. One shared flag, isActiveMail, decides the result: it is set only when a
 * form, emergency or user-action section produced rows, and otherwise the methods return an empty
 * string. GetCallDescriptionToOnlineHtmlMotag also fills a banner placeholder and closes each form
 * and user-action table with extra markup, which GetCallDescriptionToOnlineHtml does not.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace DorvoFen
{
    public partial class CallsManager
    {
        /// <summary>
        /// Returns the filled HTML, or an empty string when xml is blank, the template is missing
        /// or empty, or no form, emergency or user-action row had content; strSubject is appended
        /// to only once a non-empty template was read. The XML root must be CallID holding a
        /// CallDate that holds a TotalTime, because these are dereferenced without checks.
        /// </summary>
        public string GetCallDescriptionToOnlineHtmlMotag(string xml ,ref string strSubject , int companyID)
        {
            // Stays empty unless the template file is read, and every later step is gated on it
            // being non-empty.
            string OnlineHtml = "";
            // Set to true only by the form, emergency and user-action sections; the message,
            // banner and SMS blocks never set it, so they alone cannot make the mail non-empty.
            bool isActiveMail = false;
            if (!string.IsNullOrWhiteSpace(xml))
            {
                var byteArray = Encoding.UTF8.GetBytes(xml);
                var stream = new MemoryStream(byteArray);
                // Whitespace is preserved, so an element's FirstNode is its leading text exactly
                // as written, including any line breaks; this is why later reads trim or strip
                // "\r\n".
                XDocument doc = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                // Element looks only at the document's root, so a root named anything but CallID
                // gives null here and the next line throws.
                XElement CallIDXElement = doc.Element("CallID");
                XElement CallDateXElement = CallIDXElement.Element("CallDate");
                XElement TotalTimeXElement = CallDateXElement.Element("TotalTime");
                string subscriberNumStr = "";
                XElement subscriberNumXElement;
                try
                {
                    // SubscriberNum is optional: a missing element leaves the value empty, and any
                    // failure while reading it is also turned into an empty string.
                    subscriberNumXElement = CallIDXElement.Element("SubscriberNum");
                    if (subscriberNumXElement != null)
                    {
                        subscriberNumStr = CallBizDTO.BLL.IO.Input.Str(subscriberNumXElement.FirstNode);
                    }
                }
                catch (Exception ex)
                {
                    subscriberNumStr = "";
                }

                // Only the first ClientCount and first Remark anywhere in the document are used,
                // at any nesting depth.
                XElement[] CountXElement = doc.Descendants("ClientCount").ToArray();
                XElement[] RemarkXElement = doc.Descendants("Remark").ToArray();
                // Defaults to "0", so with no ClientCount element the subject still gets ",0"
                // appended further down.
                string clientCountStr = "0";
                string RemarkStr = "";
                if (CountXElement.Length > 0)
                {
                    // A ClientCount element with no content has a null FirstNode and throws here,
                    // unlike Remark below, which checks for it.
                    clientCountStr = CountXElement[0].FirstNode.ToString().Trim();
                }

                if (RemarkXElement.Length > 0 && RemarkXElement[0].FirstNode != null)
                {
                    RemarkStr = RemarkXElement[0].FirstNode.ToString().Trim();
                }

                // companyID 2 selects the second template name and every other value, including 0
                // and negatives, selects the default; ".html" is appended afterwards in both
                // cases.
                string FileNameOnLineDistribution ="OnLineDistributionNew2022";
                if(companyID == 2){
                  FileNameOnLineDistribution="OnLineDistribution_Dradatro";
                }
                
                FileNameOnLineDistribution += ".html";

                // The setting is concatenated directly with the file name, so TemplatesPath must
                // end with a path separator; a missing setting throws on ToString.
                string pathOnLineDistribution = System.Configuration.ConfigurationManager.AppSettings["TemplatesPath"].ToString() + FileNameOnLineDistribution;
                FileInfo fileInfoOnLineDistribution = new FileInfo(pathOnLineDistribution);
                // A missing file, or any read error swallowed below, leaves OnlineHtml empty, and
                // the method then returns an empty string.
                if (fileInfoOnLineDistribution.Exists)
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(pathOnLineDistribution))
                        {
                            OnlineHtml = sr.ReadToEnd();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // From here on every placeholder replacement works on OnlineHtml, which must
                // already hold the whole template.
                if (OnlineHtml.Trim() != "")
                {

                    // Each call gets OnlineHtml as left by the previous call and may rewrite it
                    // through the ref parameter, so the calls run in this fixed order on one
                    // shared string; the numbers pick fragments and the variable names differ from
                    // them (fragment 11 is Template_TableEmail_14).
                    string Template_1 = GetTemplate(OnlineHtml, 1, ref OnlineHtml);
                    string Template_2 = GetTemplate(OnlineHtml, 2, ref OnlineHtml);
                    string Template_TableEmail_4_replaceFrist = GetTemplate(OnlineHtml, 22, ref OnlineHtml);
                    string Template_TableEmail_4 = GetTemplate(OnlineHtml, 3, ref OnlineHtml);
                    string Template_TableEmail_4_td = GetTemplate(OnlineHtml, 4, ref OnlineHtml);
                    string Template_TableEmail_4_td_Middle = GetTemplate(OnlineHtml, 41, ref OnlineHtml);
                    string Template_TableEmail_4_td_Last = GetTemplate(OnlineHtml, 42, ref OnlineHtml);
                    string Template_TableEmail_4_td_Frist = GetTemplate(OnlineHtml, 43, ref OnlineHtml);
                    string Template_TableEmail_5 = GetTemplate(OnlineHtml, 5, ref OnlineHtml);
                    string Template_TableEmail_6 = GetTemplate(OnlineHtml, 6, ref OnlineHtml);
                    string Template_TableEmail_6_EmUserActionID = GetTemplate(OnlineHtml, 7, ref OnlineHtml);
                    string Template_TableEmail_8 = GetTemplate(OnlineHtml, 8, ref OnlineHtml);
                    string Template_TableEmail_8_1 = GetTemplate(OnlineHtml, 81, ref OnlineHtml);
                    string Template_TableEmail_8_2 = GetTemplate(OnlineHtml, 82, ref OnlineHtml);
                    string Template_TableEmail_8_3 = GetTemplate(OnlineHtml, 83, ref OnlineHtml);
                    string Template_TableEmail_8_4 = GetTemplate(OnlineHtml, 84, ref OnlineHtml);
                    string Template_TableEmail_8_5 = GetTemplate(OnlineHtml, 85, ref OnlineHtml);
                    string Template_TableEmail_8_6 = GetTemplate(OnlineHtml, 86, ref OnlineHtml);
                    string Template_TableEmail_8_7 = GetTemplate(OnlineHtml, 87, ref OnlineHtml);
                    string Template_TableEmail_14 = GetTemplate(OnlineHtml, 11, ref OnlineHtml);
                    string Template_TableEmail_14_1 = GetTemplate(OnlineHtml, 12, ref OnlineHtml);
                    string Template_TableEmail_15 = GetTemplate(OnlineHtml, 15, ref OnlineHtml);
                    string Template_TableEmail_15_1 = GetTemplate(OnlineHtml, 16, ref OnlineHtml);
                    string Template_TableEmail_15_2 = GetTemplate(OnlineHtml, 17, ref OnlineHtml);
                    string Template_TableEmail_15_3 = GetTemplate(OnlineHtml, 18, ref OnlineHtml);
                    string Template_TableEmail_23 = GetTemplate(OnlineHtml, 19, ref OnlineHtml);
                    string Template_TableEmail_24 = GetTemplate(OnlineHtml, 240, ref OnlineHtml);
                    // Only the effect of this call on OnlineHtml through the ref parameter is
                    // kept; its return value is dropped.
                    GetTemplate(OnlineHtml, 191, ref OnlineHtml);
                    string Template_TableEmail_23_2 = GetTemplate(OnlineHtml, 192, ref OnlineHtml);
                    string Template_TableEmail_40 = GetTemplate(OnlineHtml, 441, ref OnlineHtml);
                    string Template_TableEmail_44_div = GetTemplate(OnlineHtml, 443, ref OnlineHtml);
                    string Template_TableEmail_44_1 = GetTemplate(OnlineHtml, 444, ref OnlineHtml);
                    string FormStr = "";
                    string FormsMail = "";
                    string EmergncyIDStr = "";
                    string UserActionNameStr = "";
                    // Line breaks are removed from the main body only after the fragments are
                    // taken out, so the fragment strings keep theirs unless cleared separately, as
                    // Template_2 is below.
                    OnlineHtml = OnlineHtml.Replace("\r\n","");
                    string isBilling = "";

                    
                    // The dashes fill the call-details slot when there is no remark, and the same
                    // dashes are later used as the signal to keep the remark out of the subject.
                    if (RemarkStr == "")
                    {
                        RemarkStr = "------";
                    }
                    //***********************************************************************************
                    // Dat From Call
                    //***********************************************************************************

                    Template_2 = Template_2.Replace("[ClientPhoneNumber]", RemarkStr);
                    // The call-details fragment gets the remark, client count, date, call ID and
                    // total time from the leading text of their elements; these values go in
                    // unencoded, while subscriberNumStr is already empty when missing.
                    Template_2 = Template_2.Replace("[CountNumber]", clientCountStr);
                    Template_2 = Template_2.Replace("[CallDate]", CallDateXElement.FirstNode.ToString());
                    Template_2 = Template_2.Replace("[CallID]", CallIDXElement.FirstNode.ToString());
                    Template_2 = Template_2.Replace("[TotalTime]", TotalTimeXElement.FirstNode.ToString());
                    Template_2 = Template_2.Replace("[SubscriberNum]", subscriberNumStr);
                    //-------------------------------------
                    //isBilling
                    try
                    {
                        // Matches "true" in any case. A missing IsBilling element throws here and
                        // is swallowed, so isBilling stays empty and the [21] slot is cleared.
                        if (CallIDXElement.Element("IsBilling").FirstNode.ToString().ToLower()=="true")
                            {
                                isBilling = Template_TableEmail_4_replaceFrist;
                            }
                    }
                    catch (Exception ex)
                    {
                    }
                 //--------------------  
                    
                    Template_2 = Template_2.Replace("[21]", isBilling);

                    // Collapses empty list separators left by blank values, for example "A,,B" and
                    // "A, ,B" both become "A,B"; each Replace makes a single left-to-right pass,
                    // so ",,," becomes ",,".
                    Template_2 = Template_2.Replace("\r\n", "").Replace(",,", ",").Replace(", ,", ",");
                    // The finished call details go into the body at the [CallDetails] placeholder.
                    OnlineHtml = OnlineHtml.Replace("[CallDetails]", Template_2);

                    //----------------
                    string formName = String.Empty;

                    // Takes only the first FormName in document order, wherever it sits, and
                    // stops; the form sections below read each form's own FormName instead.
                    foreach (var Item in doc.Descendants("FormName"))
                    {                                      
                        formName  = Item.Value;
                        break;
                    }

                    // With a form name the subject gets ", name"; without one it gets a literal
                    // label followed by the CallID's leading text.
                    if(!string.IsNullOrEmpty(formName))
                    {
                        strSubject = strSubject + ", "+formName;
                    }
                    else
                    {
                        strSubject = strSubject + ",מס' פניה: " + CallIDXElement.FirstNode + "";
                    }
                    
                    // Worked example: subject "S", form name "F", remark "R", count "3" and date
                    // "D" give "S, F,R,3" followed by the date label and "D".
                    if (RemarkStr != "------")
                    {
                        strSubject = strSubject + "," + RemarkStr;
                    }
                    // clientCountStr is empty only when the first ClientCount holds whitespace
                    // alone, because it defaults to "0".
                    if (clientCountStr != "")
                    {
                        strSubject = strSubject + "," + clientCountStr;
                    }

                    // The date label is always added last, directly after whatever came before it.
                    strSubject = strSubject + " תאריך:" + CallDateXElement.FirstNode;

                    //---------------
                    if (doc.Descendants("FormID").Count() > 0)
                    {
                        // FormStr is reset for every FormID, while FormsMail keeps growing across
                        // all forms in document order.
                        foreach (var Item in doc.Descendants("FormID"))
                        {

                            FormStr = "";
                            string FormStrItem = "";
                            // Searches all descendants, so Question elements nested at any depth
                            // under this FormID count as its rows.
                            XElement[] xlementQuestion = Item.Descendants("Question").ToArray();
                            if (xlementQuestion.Length > 0)
                            {
                                for (int i = 0; i < xlementQuestion.Length; i++)
                                {
                                    // Questions with a blank or whitespace-only Answer produce no
                                    // row; a Question without an Answer child throws, since
                                    // Element returns null.
                                    if (!string.IsNullOrWhiteSpace(xlementQuestion[i].Element("Answer").Value))
                                    {

                                        // The row fragment depends on the position i among all
                                        // Question elements, counting those skipped for blank
                                        // answers: one question uses fragment 43, the first of
                                        // several uses 4, the last uses 42 and the rest use 41.
                                        if (xlementQuestion.Length == 1)
                                        {
                                            FormStrItem = Template_TableEmail_4_td_Frist;
                                        }
                                        else if (i == 0)
                                        {
                                            FormStrItem = Template_TableEmail_4_td;
                                        }
                                        else if (i == (xlementQuestion.Length - 1))
                                        {
                                            FormStrItem = Template_TableEmail_4_td_Last;
                                        }
                                        else
                                        {
                                            FormStrItem = Template_TableEmail_4_td_Middle;
                                        }
                                        // The answer text is HTML-encoded before it replaces [A];
                                        // the question's leading text replaces [Q] without
                                        // encoding.
                                        FormStrItem = FormStrItem.Replace("[A]", WebUtility.HtmlEncode(xlementQuestion[i].Element("Answer").Value));
                                        FormStrItem = FormStrItem.Replace("[Q]", xlementQuestion[i].FirstNode.ToString());
                                        FormStr = FormStr + FormStrItem;
                                    }
                                }

                            }

                            if (FormStr.Trim() != "")
                            {
                                // Closes the table that the header fragments opened and adds an
                                // 8-pixel spacer row before the next form.
                                FormStr = FormStr + @"</tbody></table></div></td></tr><tr><td style='height:8px;'></td></tr>";
                                isActiveMail = true;
                                // A form section is added only when at least one row was built:
                                // fragment 1 with the HTML-encoded form name as its heading, then
                                // fragment 3, then the rows.
                                FormsMail = FormsMail + Template_1.Replace("[FormName]", WebUtility.HtmlEncode(Item.Element("FormName").Value));
                                FormsMail = FormsMail + Template_TableEmail_4;
                                FormsMail = FormsMail + FormStr;
                            }
                        }
                    }

                    // An empty FormsMail still replaces [9], so the placeholder never stays in the
                    // output.
                    OnlineHtml = OnlineHtml.Replace("[9]", FormsMail);

                    //---------------
                    if (doc.Descendants("EmergncyID").Count() > 0)
                    {
                        string emergnc = "";
                        string emergncTable = "";
                        // emergncTable is declared outside this loop, so it keeps the tables of
                        // every earlier EmergncyID as well.
                        foreach (var Item in doc.Descendants("EmergncyID"))
                        {
                            // emergnc is cleared only when this emergency has actions, and a row
                            // is built only for actions with a non-blank EmUserActionRemark.
                            XElement[] emergncActionElement = Item.Descendants("EmUserActionID").ToArray();
                            if (emergncActionElement.Length > 0)
                            {
                                emergnc = "";
                                for (int i = 0; i < emergncActionElement.Length; i++)
                                {
                                    if (!string.IsNullOrWhiteSpace(emergncActionElement[i].Element("EmUserActionRemark").Value))
                                    {
                                        // The action's leading text, with line breaks removed, is
                                        // the status code that picks between the two row fragment
                                        // families.
                                        string valStatus = emergncActionElement[i].FirstNode.ToString().Replace("\r\n", "");
                                        string emergncActionElementClient = "";
                                        // Codes 5, 7, 8, 4 and 9 use the fragment family 84 to 87
                                        // and fill name, sender name, recipient, status and
                                        // remark; any other code, including an empty one, uses 8
                                        // and 81 to 83 with only name, remark and recipient.
                                        if (valStatus == "5" || valStatus == "7" || valStatus == "8" || valStatus == "4" || valStatus == "9")
                                        {
                                            // The same single, first, last and middle choice as
                                            // the form rows, by index among all actions, applied
                                            // to fragments 87, 84, 85 and 86.
                                            if (emergncActionElement.Length == 1)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_7;
                                            }
                                            else if (i == 0)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_4;
                                            }
                                            else if (i == (emergncActionElement.Length - 1))
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_5;
                                            }
                                            else
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_6;
                                            }
                                            // All five action fields are HTML-encoded; each named
                                            // child must exist, or Element returns null and
                                            // reading Value throws.
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Q]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionName").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[SendName]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionSendName").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[SendTo2]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionSendTo").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[CallStatus]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionStatus").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Remark2]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionRemark").Value));
                                            emergnc = emergnc + emergncActionElementClient;
                                        }
                                        else
                                        {
                                            // Fragments 83, 8, 81 and 82 are chosen for single,
                                            // first, last and middle positions in this family.
                                            if (emergncActionElement.Length == 1)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_3;
                                            }
                                            else if (i == 0)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8;
                                            }
                                            else if (i == (emergncActionElement.Length - 1))
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_1;
                                            }
                                            else
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_2;
                                            }

                                            // [SendName] and [CallStatus] are not replaced here,
                                            // so these fragments only take name, remark and
                                            // recipient.
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Q]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionName").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Remark1]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionRemark").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[SendTo1]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionSendTo").Value));
                                            emergnc = emergnc + emergncActionElementClient;
                                        }

                                    }
                                }
                                if (emergnc.Trim() != "")
                                {
                                    // Each emergency with rows adds fragment 6 titled with
                                    // EmergncyName's leading text (unencoded), fragment 7, the
                                    // rows, and closing markup with a 5-pixel spacer.
                                    emergncTable = emergncTable + Template_TableEmail_6.Replace("[EmergencyTitle]", Item.Element("EmergncyName").FirstNode.ToString());
                                    emergncTable = emergncTable + Template_TableEmail_6_EmUserActionID;
                                    emergncTable = emergncTable + emergnc;
                                    emergncTable = emergncTable + @"</tbody></table></div></td></tr><tr><td style='height:5px;'></td></tr>";
                                }
                            }
                            // EmergncyIDStr is rebuilt each time from fragment 5 plus all tables
                            // so far, so after the loop it holds one fragment 5 header followed by
                            // every emergency table.
                            if (emergncTable.Trim() != "")
                            {
                                isActiveMail = true;
                                EmergncyIDStr = Template_TableEmail_5;
                                EmergncyIDStr = EmergncyIDStr + emergncTable;
                            }
                        }
                    }
                    // Replaces [10] even when nothing was built, clearing the placeholder.
                    OnlineHtml = OnlineHtml.Replace("[10]", EmergncyIDStr);
                    //---------------
                    XElement[] UserActionXElement = doc.Descendants("UserActionName").ToArray();
                    // Every UserActionName element in the document is a row, its leading text is
                    // the action name and its UserActionRemark child is the answer; blank remarks
                    // are skipped.
                    if (UserActionXElement.Length > 0)
                    {
                        string UserActionNameStr_T = "";
                        for (int i = 0; i < UserActionXElement.Length; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(UserActionXElement[i].Element("UserActionRemark").Value))
                            {
                                string UserActionItem = "";
                                // Position choice over all UserActionName elements: one uses
                                // fragment 18, the first of several uses 15, the last uses 16 and
                                // the rest use 17.
                                if (UserActionXElement.Length == 1)
                                {
                                    UserActionItem = Template_TableEmail_15_3;
                                }
                                else if (i == 0)
                                {
                                    UserActionItem = Template_TableEmail_15;
                                }
                                else if (i == (UserActionXElement.Length - 1))
                                {
                                    UserActionItem = Template_TableEmail_15_1;
                                }
                                else
                                {
                                    UserActionItem = Template_TableEmail_15_2;
                                }
                                // The remark is HTML-encoded into [A]; the action name goes into
                                // [Q] as read.
                                UserActionItem = UserActionItem.Replace("[A]", WebUtility.HtmlEncode(UserActionXElement[i].Element("UserActionRemark").Value));
                                UserActionItem = UserActionItem.Replace("[Q]", UserActionXElement[i].FirstNode.ToString());
                                UserActionNameStr_T = UserActionNameStr_T + UserActionItem;
                            }
                        }
                        // A user-action section with rows is fragments 11 and 12, then the rows,
                        // then closing markup that ends with an open table row.
                        if (UserActionNameStr_T.Trim() != "")
                        {
                            isActiveMail = true;
                            UserActionNameStr = Template_TableEmail_14;
                            UserActionNameStr = UserActionNameStr + Template_TableEmail_14_1;
                            UserActionNameStr = UserActionNameStr + UserActionNameStr_T;
                            UserActionNameStr = UserActionNameStr + "</tbody></table></div></td></tr><tr>";
                        }
                    }
                    // [14] is cleared when there are no user-action rows.
                    OnlineHtml = OnlineHtml.Replace("[14]", UserActionNameStr);
                    //---------------
                    string Template_TableEmail_24_Code = "";
                    // Only the first row of the stored procedure's result is used; the procedure
                    // is called with null parameters.
                    DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_get_messages_email_distribution", null);
                    if (dt.Rows.Count > 0)
                    {
                        // The title and text are read through the Input.Str helper and trimmed,
                        // and are inserted into the fragments without HTML encoding.
                        string message_title = CallBizDTO.BLL.IO.Input.Str(dt.Rows[0]["message_title"]).Trim();
                        string message_text = CallBizDTO.BLL.IO.Input.Str(dt.Rows[0]["message_text"]).Trim();
                        // The block appears only when the text is non-empty; an empty title still
                        // keeps fragment 19, with [NewsTitle] cleared.
                        if (message_text != "")
                        {
                            Template_TableEmail_24_Code = "";
                            if (message_title != "")
                            {
                                // The block is fragment 19 with the title followed by fragment 192
                                // with the text.
                                Template_TableEmail_24_Code = Template_TableEmail_24_Code + Template_TableEmail_23.Replace("[NewsTitle]", message_title);
                            }
                            else
                            {
                                Template_TableEmail_24_Code = Template_TableEmail_24_Code + Template_TableEmail_23.Replace("[NewsTitle]", "");
                            }
                            Template_TableEmail_24_Code = Template_TableEmail_24_Code + Template_TableEmail_23_2.Replace("[NewsText]", message_text);
                        }
                    }
                    // Replaces [23] with the block or with an empty string.
                    OnlineHtml = OnlineHtml.Replace("[23]", Template_TableEmail_24_Code);
                    //---------------
                    string link_banner_T = "";
                    // As with the message block, only the first row is read.
                    DataTable dtBaner = sqlProviders.LoadFromSqlDataTable("sp_get_baner_email_ditribution",null);
                    if (dtBaner.Rows.Count > 0)
                    {
                        string link_banner = CallBizDTO.BLL.IO.Input.Str(dtBaner.Rows[0]["link_banner"]).Trim();
                        // Builds only an opening anchor tag from the trimmed link, with the link
                        // inserted unencoded as its href; the fragment itself must supply the
                        // matching closing tag.
                        string url_banner = "<a target='blank' style='color:#000000' href='" + link_banner + "'>";
                        if (link_banner != "")
                        {
                            // With a non-empty link, fragment 240 is used and its [BannerFooter]
                            // becomes the anchor; an empty link or no row clears [24].
                            link_banner_T = Template_TableEmail_24;
                            if (link_banner != "")
                            {
                                link_banner_T = link_banner_T.Replace("[BannerFooter]", url_banner);
                            }
                        }
                    }

                    OnlineHtml = OnlineHtml.Replace("[24]", link_banner_T);
                    //---------------
                    bool SmsEndClient = false;
                    string div_sms = string.Empty;
                    string message = string.Empty;
                    //SmsEndClient
                    var element = doc.Descendants("SmsEndClient");
                    // The SMS block needs a SmsEndClient element whose first enable descendant
                    // parses as true.
                    if (element.Count() > 0)
                    {
                        try
                        {

                            // TryParse accepts "true" in any case and ignores surrounding
                            // whitespace; any other text leaves SmsEndClient false. With no enable
                            // element ElementAt throws, the outer catch swallows it and div_sms
                            // stays empty.
                            Boolean.TryParse(element.Descendants("enable").ElementAt(0).Value, out SmsEndClient);
                            
                            if (SmsEndClient)
                            {
                                message = "";
                                try
                                {
                                    // A missing message element is caught here and leaves the text
                                    // empty, so the block is still built with an empty message.
                                    message = element.Descendants("message").ElementAt(0).Value;
                                }
                                catch { }
                                // The block is fragment 441, then 443, then fragment 444 with the
                                // message in [A].
                                div_sms = Template_TableEmail_40 + Template_TableEmail_44_div;
                                string div_sms_message = Template_TableEmail_44_1;

                                if(string.IsNullOrEmpty(message))
                                {
                                    message = "";
                                }

                                // The message is HTML-encoded, then carriage returns are dropped
                                // and newlines become breaks; for example "Hi\r\nAll" becomes
                                // "Hi<br />All".
                                message = WebUtility.HtmlEncode(message).Replace("\r", "").Replace("\n", "<br />");
                                div_sms_message = div_sms_message.Replace("[A]", message);

                                div_sms = div_sms + div_sms_message;
                            }



                        }
                        catch { }

                    }
                    // [440] is replaced even when the block is empty.
                    OnlineHtml = OnlineHtml.Replace("[440]", div_sms);
                }
            }

            // Without any form, emergency or user-action row the whole body is discarded, even if
            // the message, banner or SMS blocks were filled.
            if (isActiveMail)
            {
                int indexEndHtml = OnlineHtml.IndexOf("</html>");
                if (indexEndHtml > -1)
                {
                    // Cuts off everything after the first "</html>", whose length is 7: if it
                    // starts at index 1000, the result keeps characters 0 to 1006. Without that
                    // tag the string is left whole.
                    OnlineHtml = OnlineHtml.Substring(0, indexEndHtml + 7);
                }
            }
            else
            {
                OnlineHtml = "";
            }
           // The empty string returned for blank xml, a missing template or a mail with no rows
           // lets the caller tell that there is nothing to send.
           return OnlineHtml;
        }

         
        /// <summary>
        /// Builds the same body as GetCallDescriptionToOnlineHtmlMotag with the same inputs,
        /// subject rules and empty-string results, except that form and user-action tables get no
        /// closing markup here and there is no banner step.
        /// </summary>
        public string GetCallDescriptionToOnlineHtml(string xml ,ref string strSubject , int companyID)
        {
            string OnlineHtml = "";
            bool isActiveMail = false;
            if (!string.IsNullOrWhiteSpace(xml))
            {
                // The XML must have the same shape: a CallID root with CallDate and TotalTime
                // under it, all dereferenced without checks.
                var byteArray = Encoding.UTF8.GetBytes(xml);
                var stream = new MemoryStream(byteArray);
                XDocument doc = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                XElement CallIDXElement = doc.Element("CallID");
                XElement CallDateXElement = CallIDXElement.Element("CallDate");
                XElement TotalTimeXElement = CallDateXElement.Element("TotalTime");
                string subscriberNumStr = "";
                XElement subscriberNumXElement;
                try
                {
                    // A missing SubscriberNum, or any failure reading it, gives an empty value.
                    subscriberNumXElement = CallIDXElement.Element("SubscriberNum");
                    if (subscriberNumXElement != null)
                    {
                        subscriberNumStr = CallBizDTO.BLL.IO.Input.Str(subscriberNumXElement.FirstNode);
                    }
                }
                catch (Exception ex)
                {
                    subscriberNumStr = "";
                }

                XElement[] CountXElement = doc.Descendants("ClientCount").ToArray();
                XElement[] RemarkXElement = doc.Descendants("Remark").ToArray();
                // The "0" default again means the subject gets ",0" when there is no ClientCount
                // element.
                string clientCountStr = "0";
                string RemarkStr = "";
                if (CountXElement.Length > 0)
                {
                    clientCountStr = CountXElement[0].FirstNode.ToString().Trim();
                }

                if (RemarkXElement.Length > 0 && RemarkXElement[0].FirstNode != null)
                {
                    RemarkStr = RemarkXElement[0].FirstNode.ToString().Trim();
                }

                // companyID 2 picks the second template name, every other value the default one.
                string FileNameOnLineDistribution ="OnLineDistributionNew2022";
                if(companyID == 2){
                  FileNameOnLineDistribution = "OnLineDistribution_Dradatro";
                }
                
                FileNameOnLineDistribution += ".html";

                // TemplatesPath has to end with a separator, because the file name is appended
                // directly.
                string pathOnLineDistribution = System.Configuration.ConfigurationManager.AppSettings["TemplatesPath"].ToString() + FileNameOnLineDistribution;
                FileInfo fileInfoOnLineDistribution = new FileInfo(pathOnLineDistribution);
                // A missing or unreadable template leaves OnlineHtml empty, and the method returns
                // an empty string without touching strSubject.
                if (fileInfoOnLineDistribution.Exists)
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(pathOnLineDistribution))
                        {
                            OnlineHtml = sr.ReadToEnd();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (OnlineHtml.Trim() != "")
                {

                    // The same fragment numbers as in the other method are cut out in the same
                    // order, each call working on OnlineHtml as left by the one before; fragment
                    // 240 is not requested here.
                    string Template_1 = GetTemplate(OnlineHtml, 1, ref OnlineHtml);
                    string Template_2 = GetTemplate(OnlineHtml, 2, ref OnlineHtml);
                    string Template_TableEmail_4_replaceFrist = GetTemplate(OnlineHtml, 22, ref OnlineHtml);
                    string Template_TableEmail_4 = GetTemplate(OnlineHtml, 3, ref OnlineHtml);
                    string Template_TableEmail_4_td = GetTemplate(OnlineHtml, 4, ref OnlineHtml);
                    string Template_TableEmail_4_td_Middle = GetTemplate(OnlineHtml, 41, ref OnlineHtml);
                    string Template_TableEmail_4_td_Last = GetTemplate(OnlineHtml, 42, ref OnlineHtml);
                    string Template_TableEmail_4_td_Frist = GetTemplate(OnlineHtml, 43, ref OnlineHtml);
                    string Template_TableEmail_5 = GetTemplate(OnlineHtml, 5, ref OnlineHtml);
                    string Template_TableEmail_6 = GetTemplate(OnlineHtml, 6, ref OnlineHtml);
                    string Template_TableEmail_6_EmUserActionID = GetTemplate(OnlineHtml, 7, ref OnlineHtml);
                    string Template_TableEmail_8 = GetTemplate(OnlineHtml, 8, ref OnlineHtml);
                    string Template_TableEmail_8_1 = GetTemplate(OnlineHtml, 81, ref OnlineHtml);
                    string Template_TableEmail_8_2 = GetTemplate(OnlineHtml, 82, ref OnlineHtml);
                    string Template_TableEmail_8_3 = GetTemplate(OnlineHtml, 83, ref OnlineHtml);
                    string Template_TableEmail_8_4 = GetTemplate(OnlineHtml, 84, ref OnlineHtml);
                    string Template_TableEmail_8_5 = GetTemplate(OnlineHtml, 85, ref OnlineHtml);
                    string Template_TableEmail_8_6 = GetTemplate(OnlineHtml, 86, ref OnlineHtml);
                    string Template_TableEmail_8_7 = GetTemplate(OnlineHtml, 87, ref OnlineHtml);
                    string Template_TableEmail_14 = GetTemplate(OnlineHtml, 11, ref OnlineHtml);
                    string Template_TableEmail_14_1 = GetTemplate(OnlineHtml, 12, ref OnlineHtml);
                    string Template_TableEmail_15 = GetTemplate(OnlineHtml, 15, ref OnlineHtml);
                    string Template_TableEmail_15_1 = GetTemplate(OnlineHtml, 16, ref OnlineHtml);
                    string Template_TableEmail_15_2 = GetTemplate(OnlineHtml, 17, ref OnlineHtml);
                    string Template_TableEmail_15_3 = GetTemplate(OnlineHtml, 18, ref OnlineHtml);
                    string Template_TableEmail_23 = GetTemplate(OnlineHtml, 19, ref OnlineHtml);
                    // Only the ref update of OnlineHtml is kept from this call.
                    GetTemplate(OnlineHtml, 191, ref OnlineHtml);
                    string Template_TableEmail_23_2 = GetTemplate(OnlineHtml, 192, ref OnlineHtml);
                    string Template_TableEmail_40 = GetTemplate(OnlineHtml, 441, ref OnlineHtml);
                    string Template_TableEmail_44_div = GetTemplate(OnlineHtml, 443, ref OnlineHtml);
                    string Template_TableEmail_44_1 = GetTemplate(OnlineHtml, 444, ref OnlineHtml);
                    string FormStr = "";
                    string FormsMail = "";
                    string EmergncyIDStr = "";
                    string UserActionNameStr = "";
                    // Line breaks are stripped from the body after the fragments have been taken
                    // out.
                    OnlineHtml = OnlineHtml.Replace("\r\n","");
                    string isBilling = "";

                    
                    // The dashes fill the call details and also keep the remark out of the
                    // subject.
                    if (RemarkStr == "")
                    {
                        RemarkStr = "------";
                    }
                    //***********************************************************************************
                    // Dat From Call
                    //***********************************************************************************

                    Template_2 = Template_2.Replace("[ClientPhoneNumber]", RemarkStr);
                    // Call details are filled from the leading text of the CallID, CallDate,
                    // TotalTime, Remark and ClientCount elements, without encoding.
                    Template_2 = Template_2.Replace("[CountNumber]", clientCountStr);
                    Template_2 = Template_2.Replace("[CallDate]", CallDateXElement.FirstNode.ToString());
                    Template_2 = Template_2.Replace("[CallID]", CallIDXElement.FirstNode.ToString());
                    Template_2 = Template_2.Replace("[TotalTime]", TotalTimeXElement.FirstNode.ToString());
                    Template_2 = Template_2.Replace("[SubscriberNum]", subscriberNumStr);
                    //-------------------------------------
                    //isBilling
                    try
                    {
                        // A missing IsBilling throws and is swallowed, which leaves [21] empty;
                        // any casing of "true" selects fragment 22.
                        if (CallIDXElement.Element("IsBilling").FirstNode.ToString().ToLower()=="true")
                            {
                                isBilling = Template_TableEmail_4_replaceFrist;
                            }
                    }
                    catch (Exception ex)
                    {
                    }
                 //--------------------  
                    
                    Template_2 = Template_2.Replace("[21]", isBilling);

                    // Removes line breaks and collapses ",," and ", ," into a single comma, each
                    // in one pass.
                    Template_2 = Template_2.Replace("\r\n", "").Replace(",,", ",").Replace(", ,", ",");
                    OnlineHtml = OnlineHtml.Replace("[CallDetails]", Template_2);

                    //----------------
                    string formName = String.Empty;

                    // Only the first FormName in the document is used for the subject.
                    foreach (var Item in doc.Descendants("FormName"))
                    {                                      
                        formName  = Item.Value;
                        break;
                    }

                    if(!string.IsNullOrEmpty(formName))
                    {
                        strSubject = strSubject + ", "+formName;
                    }
                    else
                    {
                        // Without a form name the subject gets a literal label and the call ID
                        // instead.
                        strSubject = strSubject + ",מס' פניה: " + CallIDXElement.FirstNode + "";
                    }
                    
                    // The remark is added only when it is not the dash placeholder, and the count
                    // unless it is empty.
                    if (RemarkStr != "------")
                    {
                        strSubject = strSubject + "," + RemarkStr;
                    }
                    if (clientCountStr != "")
                    {
                        strSubject = strSubject + "," + clientCountStr;
                    }

                    // The date label and date always end the subject.
                    strSubject = strSubject + " תאריך:" + CallDateXElement.FirstNode;

                    //---------------
                    if (doc.Descendants("FormID").Count() > 0)
                    {
                        // Every FormID is handled in document order, and its rows are built into a
                        // fresh FormStr.
                        foreach (var Item in doc.Descendants("FormID"))
                        {

                            FormStr = "";
                            string FormStrItem = "";
                            XElement[] xlementQuestion = Item.Descendants("Question").ToArray();
                            if (xlementQuestion.Length > 0)
                            {
                                for (int i = 0; i < xlementQuestion.Length; i++)
                                {
                                    // Questions with blank answers are skipped, but they still
                                    // count toward the position used to pick a row fragment.
                                    if (!string.IsNullOrWhiteSpace(xlementQuestion[i].Element("Answer").Value))
                                    {

                                        // A single question uses fragment 43, the first of several
                                        // 4, the last 42 and any other 41.
                                        if (xlementQuestion.Length == 1)
                                        {
                                            FormStrItem = Template_TableEmail_4_td_Frist;
                                        }
                                        else if (i == 0)
                                        {
                                            FormStrItem = Template_TableEmail_4_td;
                                        }
                                        else if (i == (xlementQuestion.Length - 1))
                                        {
                                            FormStrItem = Template_TableEmail_4_td_Last;
                                        }
                                        else
                                        {
                                            FormStrItem = Template_TableEmail_4_td_Middle;
                                        }
                                        // Answers are HTML-encoded and question text is inserted
                                        // as read.
                                        FormStrItem = FormStrItem.Replace("[A]", WebUtility.HtmlEncode(xlementQuestion[i].Element("Answer").Value));
                                        FormStrItem = FormStrItem.Replace("[Q]", xlementQuestion[i].FirstNode.ToString());
                                        FormStr = FormStr + FormStrItem;
                                    }
                                }

                            }

                            // A form with rows adds its header, fragment 3 and the rows; unlike
                            // the other method, no closing table markup or spacer follows.
                            if (FormStr.Trim() != "")
                            {
                                isActiveMail = true;
                                FormsMail = FormsMail + Template_1.Replace("[FormName]", WebUtility.HtmlEncode(Item.Element("FormName").Value));
                                FormsMail = FormsMail + Template_TableEmail_4;
                                FormsMail = FormsMail + FormStr;
                            }
                        }
                    }

                    // [9] gets all form sections, or an empty string.
                    OnlineHtml = OnlineHtml.Replace("[9]", FormsMail);

                    //---------------
                    if (doc.Descendants("EmergncyID").Count() > 0)
                    {
                        string emergnc = "";
                        string emergncTable = "";
                        // emergncTable accumulates over all EmergncyID elements, because it is
                        // declared outside this loop.
                        foreach (var Item in doc.Descendants("EmergncyID"))
                        {
                            XElement[] emergncActionElement = Item.Descendants("EmUserActionID").ToArray();
                            if (emergncActionElement.Length > 0)
                            {
                                emergnc = "";
                                for (int i = 0; i < emergncActionElement.Length; i++)
                                {
                                    // Only actions with a non-blank remark become rows; missing
                                    // children throw.
                                    if (!string.IsNullOrWhiteSpace(emergncActionElement[i].Element("EmUserActionRemark").Value))
                                    {
                                        // The line-break-free leading text of the action is its
                                        // status code.
                                        string valStatus = emergncActionElement[i].FirstNode.ToString().Replace("\r\n", "");
                                        string emergncActionElementClient = "";
                                        // Codes 5, 7, 8, 4 and 9 select fragments 84 to 87 with
                                        // five fields, and any other code selects 8 and 81 to 83
                                        // with three fields.
                                        if (valStatus == "5" || valStatus == "7" || valStatus == "8" || valStatus == "4" || valStatus == "9")
                                        {
                                            // Single, first, last and middle positions map to
                                            // fragments 87, 84, 85 and 86.
                                            if (emergncActionElement.Length == 1)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_7;
                                            }
                                            else if (i == 0)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_4;
                                            }
                                            else if (i == (emergncActionElement.Length - 1))
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_5;
                                            }
                                            else
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_6;
                                            }
                                            // Every field put into an action row is HTML-encoded.
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Q]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionName").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[SendName]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionSendName").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[SendTo2]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionSendTo").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[CallStatus]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionStatus").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Remark2]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionRemark").Value));
                                            emergnc = emergnc + emergncActionElementClient;
                                        }
                                        else
                                        {
                                            // Single, first, last and middle positions map to
                                            // fragments 83, 8, 81 and 82.
                                            if (emergncActionElement.Length == 1)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_3;
                                            }
                                            else if (i == 0)
                                            {
                                                emergncActionElementClient = Template_TableEmail_8;
                                            }
                                            else if (i == (emergncActionElement.Length - 1))
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_1;
                                            }
                                            else
                                            {
                                                emergncActionElementClient = Template_TableEmail_8_2;
                                            }

                                            emergncActionElementClient = emergncActionElementClient.Replace("[Q]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionName").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[Remark1]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionRemark").Value));
                                            emergncActionElementClient = emergncActionElementClient.Replace("[SendTo1]", WebUtility.HtmlEncode(emergncActionElement[i].Element("EmUserActionSendTo").Value));
                                            emergnc = emergnc + emergncActionElementClient;
                                        }

                                    }
                                }
                                if (emergnc.Trim() != "")
                                {
                                    // Each emergency with rows is wrapped in fragment 6 with its
                                    // unencoded title, fragment 7 and closing markup with a
                                    // 5-pixel spacer.
                                    emergncTable = emergncTable + Template_TableEmail_6.Replace("[EmergencyTitle]", Item.Element("EmergncyName").FirstNode.ToString());
                                    emergncTable = emergncTable + Template_TableEmail_6_EmUserActionID;
                                    emergncTable = emergncTable + emergnc;
                                    emergncTable = emergncTable + @"</tbody></table></div></td></tr><tr><td style='height:5px;'></td></tr>";
                                }
                            }
                            // Rebuilding from fragment 5 each time leaves a single header in front
                            // of all the accumulated tables.
                            if (emergncTable.Trim() != "")
                            {
                                isActiveMail = true;
                                EmergncyIDStr = Template_TableEmail_5;
                                EmergncyIDStr = EmergncyIDStr + emergncTable;
                            }
                        }
                    }
                    // [10] is always replaced, with an empty string when there are no emergency
                    // rows.
                    OnlineHtml = OnlineHtml.Replace("[10]", EmergncyIDStr);
                    //---------------
                    XElement[] UserActionXElement = doc.Descendants("UserActionName").ToArray();
                    if (UserActionXElement.Length > 0)
                    {
                        string UserActionNameStr_T = "";
                        // Each UserActionName is a row when its UserActionRemark is non-blank,
                        // with its position chosen among all of them.
                        for (int i = 0; i < UserActionXElement.Length; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(UserActionXElement[i].Element("UserActionRemark").Value))
                            {
                                string UserActionItem = "";
                                // One action uses fragment 18, the first of several 15, the last
                                // 16 and any other 17.
                                if (UserActionXElement.Length == 1)
                                {
                                    UserActionItem = Template_TableEmail_15_3;
                                }
                                else if (i == 0)
                                {
                                    UserActionItem = Template_TableEmail_15;
                                }
                                else if (i == (UserActionXElement.Length - 1))
                                {
                                    UserActionItem = Template_TableEmail_15_1;
                                }
                                else
                                {
                                    UserActionItem = Template_TableEmail_15_2;
                                }
                                // The remark is encoded into [A] and the action name goes into [Q]
                                // as read.
                                UserActionItem = UserActionItem.Replace("[A]", WebUtility.HtmlEncode(UserActionXElement[i].Element("UserActionRemark").Value));
                                UserActionItem = UserActionItem.Replace("[Q]", UserActionXElement[i].FirstNode.ToString());
                                UserActionNameStr_T = UserActionNameStr_T + UserActionItem;
                            }
                        }
                        // The section is fragments 11 and 12 followed by the rows; this method
                        // adds no closing markup after them.
                        if (UserActionNameStr_T.Trim() != "")
                        {
                            isActiveMail = true;
                            UserActionNameStr = Template_TableEmail_14;
                            UserActionNameStr = UserActionNameStr + Template_TableEmail_14_1;
                            UserActionNameStr = UserActionNameStr + UserActionNameStr_T;
                        }
                    }
                    // [14] is cleared when no action has a remark.
                    OnlineHtml = OnlineHtml.Replace("[14]", UserActionNameStr);
                    //---------------
                    string Template_TableEmail_24_Code = "";
                    // Only the first row of this procedure's result is read, and the block appears
                    // only when its trimmed message text is non-empty.
                    DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_get_messages_email_distribution", null);
                    if (dt.Rows.Count > 0)
                    {
                        string message_title = CallBizDTO.BLL.IO.Input.Str(dt.Rows[0]["message_title"]).Trim();
                        string message_text = CallBizDTO.BLL.IO.Input.Str(dt.Rows[0]["message_text"]).Trim();
                        if (message_text != "")
                        {
                            Template_TableEmail_24_Code = "";
                            // An empty title clears [NewsTitle] and keeps fragment 19.
                            if (message_title != "")
                            {
                                Template_TableEmail_24_Code = Template_TableEmail_24_Code + Template_TableEmail_23.Replace("[NewsTitle]", message_title);
                            }
                            else
                            {
                                Template_TableEmail_24_Code = Template_TableEmail_24_Code + Template_TableEmail_23.Replace("[NewsTitle]", "");
                            }
                            // The message text goes into fragment 192 without encoding.
                            Template_TableEmail_24_Code = Template_TableEmail_24_Code + Template_TableEmail_23_2.Replace("[NewsText]", message_text);
                        }
                    }
                    // Replaces [23] with the message block, or with an empty string when there is
                    // none.
                    OnlineHtml = OnlineHtml.Replace("[23]", Template_TableEmail_24_Code);
                    //---------------
                    bool SmsEndClient = false;
                    string div_sms = string.Empty;
                    string message = string.Empty;
                    //SmsEndClient
                    var element = doc.Descendants("SmsEndClient");
                    // The SMS block appears only when the first enable under SmsEndClient parses
                    // as true.
                    if (element.Count() > 0)
                    {
                        try
                        {

                            // No enable element makes ElementAt throw, and the outer catch then
                            // leaves div_sms empty.
                            Boolean.TryParse(element.Descendants("enable").ElementAt(0).Value, out SmsEndClient);

                            if (SmsEndClient)
                            {
                                message = "";
                                try
                                {
                                    // A missing message element leaves the message empty, and the
                                    // block is still built.
                                    message = element.Descendants("message").ElementAt(0).Value;
                                }
                                catch { }
                                div_sms = Template_TableEmail_40 + Template_TableEmail_44_div;
                                string div_sms_message = Template_TableEmail_44_1;

                                if(string.IsNullOrEmpty(message))
                                {
                                    message = "";
                                }

                                // The message is encoded, carriage returns are removed and
                                // newlines become "<br />" tags.
                                message = WebUtility.HtmlEncode(message).Replace("\r", "").Replace("\n", "<br />");
                                div_sms_message = div_sms_message.Replace("[A]", message);

                                div_sms = div_sms + div_sms_message;
                            }



                        }
                        catch { }

                    }
                    // [440] is always replaced, so the placeholder does not reach the output.
                    OnlineHtml = OnlineHtml.Replace("[440]", div_sms);
                }
            }

            // Only form, emergency or user-action rows keep the body; otherwise it is cleared to
            // an empty string.
            if (isActiveMail)
            {
                int indexEndHtml = OnlineHtml.IndexOf("</html>");
                if (indexEndHtml > -1)
                {
                    // Adding 7, the length of "</html>", keeps the closing tag and drops anything
                    // after its first occurrence.
                    OnlineHtml = OnlineHtml.Substring(0, indexEndHtml + 7);
                }
            }
            else
            {
                OnlineHtml = "";
            }
           // An empty result signals that the call had nothing to report.
           return OnlineHtml;
        }
    }
}
