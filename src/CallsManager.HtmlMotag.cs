/*
 * Builds an HTML email body for a call from its XML record and extends the caller's subject line
 * along the way. It loads an HTML template from the TemplatesPath setting and cuts numbered
 * fragments out of it with GetTemplate. It then fills placeholders such as [CallDetails], [9],
 * [10], [14], [23] and [440] with sections rendered from question forms, emergency actions, base
 * user actions, a database news message and an end-client SMS message. The result is an empty
 * string unless a question, emergency or base-action section produced text; otherwise it is cut
 * after the last closing table tag.
 */
using CallBizDTO.BLL;
using CallBizDTO.BLL.IO;
using HelperCommon;
using System;
using System.Collections.Generic;
using System.Configuration;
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
        /// Returns the rendered HTML, or an empty string when xml is blank, the template is missing
        /// or empty, or no form, emergency or base-action content was found. strSubject is appended
        /// to and never reset, so the caller's existing text is kept as a prefix.
        /// </summary>
        public string GetCallDescriptionToHtmlNewMotag(string xml, ref string strSubject, int companyID)
        {
            string body = string.Empty;
            // Set only by the form, emergency and base-action sections; news and SMS content alone
            // leave it false, so the whole body is discarded at the end.
            bool isText = false;

            if (!string.IsNullOrWhiteSpace(xml))
            {
                // The string is encoded to UTF-8 bytes and loaded through a stream, with
                // whitespace preserved so that text nodes keep their original spacing.
                byte[] byteArray = Encoding.UTF8.GetBytes(xml);
                MemoryStream stream = new MemoryStream(byteArray);
                XDocument xdoc = XDocument.Load(stream, LoadOptions.PreserveWhitespace);

                // The document root must be a CallID element containing a CallDate element, which
                // in turn contains TotalTime; these three are used without null checks further
                // down.
                var root = xdoc.Element("CallID");
                var callDate = root.Element("CallDate");
                var totalTime = callDate.Element("TotalTime");
                string subscriberNum = "";
                // A missing SubscriberNum element or a failure while reading it leaves
                // subscriberNum empty instead of stopping the render.
                try
                {
                    var xSubscriberNum = root.Element("SubscriberNum");
                    if (xSubscriberNum != null)
                    {
                        subscriberNum = Input.Str(xSubscriberNum.FirstNode);
                    }
                }
                catch
                {
                    subscriberNum = "";
                }
                // Only the first ClientCount and Remark found anywhere in the document are used.
                // The count defaults to "0", which is later turned into an empty string.
                XElement[] ClientCounts = xdoc.Descendants("ClientCount").ToArray();
                XElement[] Remarks = xdoc.Descendants("Remark").ToArray();
                string ClientCount = "0";
                string Remark = "";
                if (ClientCounts.Length > 0)
                {
                    ClientCount = ClientCounts[0].FirstNode.ToString().Trim();
                }
                if (Remarks.Length > 0 && Remarks[0].FirstNode != null)
                {
                    Remark = Remarks[0].FirstNode.ToString().Trim();
                }
                string FileName = "OnLineDistributionNew2022";
                // A companyID of 2 selects the alternate template file; every other value uses the
                // default file, and both get the .html extension.
                if (companyID == 2)
                {
                    FileName = "OnLineDistribution_Dradatro";
                }
                FileName = FileName + ".html";

                // The setting is concatenated directly with the file name, so it must end with a
                // directory separator for the path to point inside that folder.
                string filePath = ConfigurationManager.AppSettings["TemplatesPath"].ToString() + FileName;
                FileInfo fileHtml = new FileInfo(filePath);
                if (fileHtml.Exists)
                {
                    // A read failure is swallowed and leaves body empty, which skips all rendering
                    // and yields an empty result.
                    try
                    {
                        using (StreamReader sr = new StreamReader(filePath))
                        {
                            body = sr.ReadToEnd();
                        }
                    }
                    catch
                    {
                    }
                }

                if (body.Trim() != "")
                {
                    // Every call passes body both by value and by ref, so each later call sees
                    // whatever the earlier calls left in body. The numeric keys name fragments of
                    // the template, for example 1 for the form header and 41, 42, 43 for the
                    // middle, bottom and single question rows.
                    string HeadWorkerFormTable = GetTemplate(body, 1, ref body);
                    string callDetail = GetTemplate(body, 2, ref body);
                    string billingDetails = GetTemplate(body, 22, ref body);
                    string qaTitleRow = GetTemplate(body, 3, ref body);
                    string qaTopRow = GetTemplate(body, 4, ref body);
                    string qaMiddleRow = GetTemplate(body, 41, ref body);
                    string qaBottomRow = GetTemplate(body, 42, ref body);
                    string qaOnlyRow = GetTemplate(body, 43, ref body);
                    string HeadCrem = GetTemplate(body, 5, ref body);
                    string emHeader = GetTemplate(body, 6, ref body);
                    string emHeaderSecondary = GetTemplate(body, 7, ref body);
                    string emTopRow = GetTemplate(body, 8, ref body);
                    string emBottomRow = GetTemplate(body, 81, ref body);
                    string emMiddleRow = GetTemplate(body, 82, ref body);
                    string emOnlyRow = GetTemplate(body, 83, ref body);
                    string emActionRowTop = GetTemplate(body, 84, ref body);
                    string emActionRowBottom = GetTemplate(body, 85, ref body);
                    string emActionRowMiddle = GetTemplate(body, 86, ref body);
                    string emActionRowOnly = GetTemplate(body, 87, ref body);
                    string HeadActionLocal = GetTemplate(body, 11, ref body);
                    string QAForWorkerActionLocal = GetTemplate(body, 12, ref body);
                    string TableQAForWorkerActionLocal0 = GetTemplate(body, 15, ref body);
                    string TableQAForWorkerActionLocal1 = GetTemplate(body, 16, ref body);
                    string TableQAForWorkerActionLocal2 = GetTemplate(body, 17, ref body);
                    string TableQAForWorkerActionLocal3 = GetTemplate(body, 18, ref body);
                    string HeadNews = GetTemplate(body, 19, ref body);
                    string TitleNews = GetTemplate(body, 191, ref body);
                    string TextNews = GetTemplate(body, 192, ref body);
                    string SmsEndClientHead = GetTemplate(body, 441, ref body);
                    string SmsEndClientA = GetTemplate(body, 443, ref body);
                    string SmsEndClientEven = GetTemplate(body, 444, ref body);

                    string formStr = "";
                    string emergencySection = "";
                    string endStr = "";
                    //clear startEnter
                    body = body.Replace("\r\n", "");
                    string isBilling = "";

                    // The Hebrew label is prefixed only when a remark exists, so an empty remark
                    // stays empty and can be tested later for the subject line.
                    if (Remark != "")
                    {
                        Remark = "שיחה מזוהה: " + Remark;
                    }
                    // A count of "0" becomes an empty string, and any other value gets a Hebrew
                    // label. For example, "3" becomes the label followed by 3.
                    ClientCount = ClientCount == "0" ? "" : "פניות קודמות: " + ClientCount;
                    // Each replacement adds a trailing comma, so empty values leave bare commas
                    // behind. The cleanup on the line after [21] collapses ",," and ", ," into a
                    // single comma.
                    callDetail = callDetail.Replace("[ClientPhoneNumber]", Remark + ",");
                    callDetail = callDetail.Replace("[CountNumber]", ClientCount + ", ");
                    callDetail = callDetail.Replace("[CallDate]", callDate.FirstNode.ToString());
                    // FirstNode of CallID is its leading text, which serves as the call number
                    // here and again in the subject line.
                    callDetail = callDetail.Replace("[CallID]", root.FirstNode.ToString());
                    callDetail = callDetail.Replace("[TotalTime]", totalTime.FirstNode.ToString());
                    callDetail = callDetail.Replace("[SubscriberNum]", subscriberNum);

                    try
                    {
                        // A missing IsBilling element throws and is caught, leaving the billing
                        // fragment out. The comparison ignores case, so "True" and "true" both
                        // include it.
                        if (root.Element("IsBilling").FirstNode.ToString().ToLower() == "true")
                        {
                            isBilling = billingDetails;
                        }
                    }
                    catch
                    {
                    }
                    callDetail = callDetail.Replace("[21]", isBilling);
                    //clear startEnter
                    callDetail = callDetail.Replace("\r\n", "").Replace(",,", ",").Replace(", ,", ",");
                    body = body.Replace("[CallDetails]", callDetail);
                    string formName = string.Empty;
                    // Only the first FormName in document order is used for the subject. Without
                    // one, the subject gets a Hebrew label with the call number instead.
                    foreach (var item in xdoc.Descendants("FormName"))
                    {
                        formName = item.Value;
                        break;
                    }
                    if (!string.IsNullOrEmpty(formName))
                    {
                        strSubject += ", " + formName;
                    }
                    else
                    {
                        strSubject += ",מס\' פניה: " + root.FirstNode;
                    }
                    if (Remark != "")
                    {
                        strSubject += "," + Remark;
                    }
                    if (ClientCount != "")
                    {
                        strSubject += "," + ClientCount;
                    }
                    // The subject always ends with a Hebrew date label followed by the CallDate
                    // text, even when no form name, remark or count was added before it.
                    strSubject += " תאריך:" + callDate.FirstNode;
                    #region דף שאלות לעובד

                    var formCount = xdoc.Descendants("FormID").Count();
                    if (formCount > 0)
                    {
                        // Each FormID element is treated as one form whose Question descendants
                        // carry the question text as their first node and an Answer child element.
                        foreach (var formId in xdoc.Descendants("FormID"))
                        {
                            string SelectedAnswer = "";
                            string question = "";
                            XElement[] xquestionSelectOptional = formId.Descendants("Question").ToArray();
                            if (xquestionSelectOptional.Length > 0)
                            {
                                // Questions with blank answers are skipped, but the row style
                                // still depends on position among all questions. For example, with
                                // three questions where only the middle one is answered, that row
                                // gets the middle style.
                                for (int q1 = 0; q1 < xquestionSelectOptional.Length; q1++)
                                {
                                    if (!string.IsNullOrWhiteSpace(xquestionSelectOptional[q1].Element("Answer").Value))
                                    {
                                        if (xquestionSelectOptional.Length == 1)
                                        {
                                            question = qaOnlyRow;
                                        }
                                        else if (q1 == 0)
                                        {
                                            question = qaTopRow;
                                        }
                                        else
                                        if (q1 == xquestionSelectOptional.Length - 1)
                                        {
                                            question = qaBottomRow;
                                        }
                                        else
                                        {
                                            question = qaMiddleRow;
                                        }
                                        // The answer is HTML-encoded, while the question is
                                        // inserted as the node's XML text rather than through
                                        // HtmlEncode.
                                        question = question.Replace("[A]", WebUtility.HtmlEncode(xquestionSelectOptional[q1].Element("Answer").Value.ToString()));
                                        question = question.Replace("[Q]", xquestionSelectOptional[q1].FirstNode.ToString());
                                        SelectedAnswer += question;
                                    }
                                }
                            }
                            if (SelectedAnswer.Trim() != "")
                            {
                                // A fixed tail closes the row markup and adds an 8px spacer row
                                // after each form that had answers; forms with no answered
                                // questions add nothing.
                                SelectedAnswer += "</tbody></table></div></td></tr><tr><td style='height:8px;'></td></tr>";
                                isText = true;
                                // Each form contributes its own header with the encoded FormName,
                                // followed by the shared title row and its answer rows.
                                formStr += HeadWorkerFormTable.Replace("[FormName]", WebUtility.HtmlEncode(formId.Element("FormName").Value));
                                formStr += qaTitleRow;
                                formStr += SelectedAnswer;
                            }
                        }
                    }
                    body = body.Replace("[9]", formStr);
                    #endregion
                    #region דף תשובות עובד - מקרה חרום
                    var emergencyCount = xdoc.Descendants("EmergncyID").Count();
                    if (emergencyCount > 0)
                    {
                        string QUserAction = "";
                        // QUserAction accumulates across all emergencies, while AnswerUserAction
                        // is reset for each one.
                        string AnswerUserAction = "";
                        foreach (var emergencyFormTable in xdoc.Descendants("EmergncyID"))
                        {
                            XElement[] xUserActionNameSelectOptional = emergencyFormTable.Descendants("EmUserActionID").ToArray();
                            if (xUserActionNameSelectOptional.Length > 0)
                            {
                                AnswerUserAction = "";
                                for (int m1 = 0; m1 < xUserActionNameSelectOptional.Length; m1++)
                                {
                                    // Actions whose remark is blank are skipped. A missing
                                    // EmUserActionRemark element throws here, and this loop does
                                    // not catch it.
                                    if (!string.IsNullOrWhiteSpace(xUserActionNameSelectOptional[m1].Element("EmUserActionRemark").Value))
                                    {
                                        // Line breaks are stripped from the action code before it
                                        // is compared with the code list.
                                        var code = xUserActionNameSelectOptional[m1].FirstNode.ToString().Replace("\r\n", "");
                                        string tableQuestion0 = "";
                                        // Codes 4, 5, 7, 8 and 9 use the action-row fragments,
                                        // which also show send name, recipient, status and remark.
                                        // All other codes use the plain emergency rows, which show
                                        // only remark and recipient.
                                        if (code == "5" || code == "7" || code == "8" || code == "4" || code == "9")
                                        {
                                            if (xUserActionNameSelectOptional.Length == 1)
                                            {
                                                tableQuestion0 = emActionRowOnly;
                                            }
                                            else if (m1 == 0)
                                            {
                                                tableQuestion0 = emActionRowTop;
                                            }
                                            else
                                            if (m1 == xUserActionNameSelectOptional.Length - 1)
                                            {
                                                tableQuestion0 = emActionRowBottom;
                                            }
                                            else
                                            {
                                                tableQuestion0 = emActionRowMiddle;
                                            }
                                            tableQuestion0 = tableQuestion0.Replace("[Q]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionName").Value.ToString()));

                                            tableQuestion0 = tableQuestion0.Replace("[SendName]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionSendName").Value));
                                            tableQuestion0 = tableQuestion0.Replace("[SendTo2]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionSendTo").Value));
                                            tableQuestion0 = tableQuestion0.Replace("[CallStatus]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionStatus").Value));
                                            tableQuestion0 = tableQuestion0.Replace("[Remark2]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionRemark").Value.ToString()));
                                            AnswerUserAction += tableQuestion0;
                                        }
                                        else
                                        {
                                            // Position is decided the same way as for questions:
                                            // the only row, the first, the last, or a middle row
                                            // among all actions of this emergency.
                                            if (xUserActionNameSelectOptional.Length == 1)
                                            {
                                                tableQuestion0 = emOnlyRow;
                                            }
                                            else if (m1 == 0)
                                            {
                                                tableQuestion0 = emTopRow;
                                            }
                                            else
                                           if (m1 == xUserActionNameSelectOptional.Length - 1)
                                            {
                                                tableQuestion0 = emBottomRow;
                                            }
                                            else
                                            {
                                                tableQuestion0 = emMiddleRow;
                                            }
                                            tableQuestion0 = tableQuestion0.Replace("[Q]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionName").Value));
                                            tableQuestion0 = tableQuestion0.Replace("[Remark1]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionRemark").Value.ToString()));
                                            tableQuestion0 = tableQuestion0.Replace("[SendTo1]", WebUtility.HtmlEncode(xUserActionNameSelectOptional[m1].Element("EmUserActionSendTo").Value.ToString()));
                                            AnswerUserAction += tableQuestion0;
                                        }
                                    }
                                }
                                if (AnswerUserAction.Trim() != "")
                                {
                                    // The emergency title uses the EmergncyName text unencoded,
                                    // and each emergency block is closed with the same table tail
                                    // and spacer row as the forms.
                                    QUserAction += emHeader.Replace("[EmergencyTitle]", emergencyFormTable.Element("EmergncyName").FirstNode.ToString());
                                    QUserAction += emHeaderSecondary;
                                    QUserAction += AnswerUserAction;
                                    QUserAction += "</tbody></table></div></td></tr><tr><td style='height:8px;'></td></tr>";
                                }
                            }
                            // emergencySection is rebuilt on each pass from HeadCrem plus the
                            // accumulated QUserAction, so the final value holds one header
                            // followed by every emergency block.
                            if (QUserAction.Trim() != "")
                            {
                                isText = true;
                                emergencySection = HeadCrem;
                                emergencySection += QUserAction;
                            }
                        }
                    }
                    body = body.Replace("[10]", emergencySection);
                    #endregion דף פעולות שבוצעו בשטח)
                    #region דף תשובות לפעולות בסיס
                    // UserActionName elements are gathered from the whole document, not per form.
                    // Each one needs a UserActionRemark child, and its first node is the action
                    // name.
                    XElement[] _UserActionName = xdoc.Descendants("UserActionName").ToArray();
                    if (_UserActionName.Length > 0)
                    {
                        string AnswerUserAction = "";
                        string tableQuestionLocal;
                        for (int i1 = 0; i1 < _UserActionName.Length; i1++)
                        {
                            if (!string.IsNullOrWhiteSpace(_UserActionName[i1].Element("UserActionRemark").Value))
                            {
                                tableQuestionLocal = "";
                                // Fragment 18 is used when there is only one action, 15 for the
                                // first, 16 for the last and 17 for the middle ones, again counted
                                // among all actions, including skipped ones.
                                if (_UserActionName.Length == 1)
                                {
                                    tableQuestionLocal = TableQAForWorkerActionLocal3;
                                }
                                else if (i1 == 0)
                                {
                                    tableQuestionLocal = TableQAForWorkerActionLocal0;
                                }
                                else
                                if (i1 == _UserActionName.Length - 1)
                                {
                                    tableQuestionLocal = TableQAForWorkerActionLocal1;
                                }
                                else
                                {
                                    tableQuestionLocal = TableQAForWorkerActionLocal2;
                                }
                                tableQuestionLocal = tableQuestionLocal.Replace("[A]", WebUtility.HtmlEncode(_UserActionName[i1].Element("UserActionRemark").Value.ToString()));
                                tableQuestionLocal = tableQuestionLocal.Replace("[Q]", _UserActionName[i1].FirstNode.ToString());
                                AnswerUserAction += tableQuestionLocal;
                            }
                        }
                        // The header and title fragments are added only when at least one action
                        // had a non-blank remark, so [14] is otherwise replaced with nothing.
                        if (AnswerUserAction.Trim() != "")
                        {
                            isText = true;
                            endStr = HeadActionLocal;
                            endStr += QAForWorkerActionLocal;
                            endStr += AnswerUserAction;
                        }
                    }
                    body = body.Replace("[14]", endStr);
                    #endregion
                    #region נייט בלת"ם
                    string news = "";
                    DataTable dt;
                    // The stored procedure is called with no parameters, and only the first
                    // returned row is read.
                    dt = sqlProviders.LoadFromSqlDataTable("sp_get_messages_email_distribution", null);
                    if (dt.Rows.Count > 0)
                    {
                        string title = Input.Str(dt.Rows[0]["message_title"]).Trim();
                        string txt = Input.Str(dt.Rows[0]["message_text"]).Trim();
                        // A news block needs non-empty text. A title without text produces no
                        // news, and text without a title produces the block with no title row.
                        if (txt != "")
                        {
                            news = HeadNews;
                            if (title != "")
                            {
                                news += TitleNews.Replace("[NewsTitle]", title);
                            }
                            news += TextNews.Replace("[NewsText]", txt);
                        }
                    }
                    body = body.Replace("[23]", news);
                    #endregion

                    #region הודעה לנמען
                    bool isSmsEndClient = false;
                    string smsEndClientHtml = string.Empty;
                    IEnumerable<XElement> xelementsSmsEndClient = xdoc.Descendants("SmsEndClient");
                    if (xelementsSmsEndClient.Count() > 0)
                    {
                        // Any failure in this section, including the absence of an enable element,
                        // is caught and leaves smsEndClientHtml empty, so [440] is removed from
                        // the body.
                        try
                        {
                            // The first enable value found under any SmsEndClient element decides
                            // the section. A value that does not parse as a boolean leaves the
                            // flag false.
                            bool.TryParse(xelementsSmsEndClient.Descendants("enable").ElementAt(0).Value, out isSmsEndClient);

                            if (isSmsEndClient)
                            {
                                string smsMessage = "";
                                try
                                {
                                    smsMessage = xelementsSmsEndClient.Descendants("message").ElementAt(0).Value;
                                }
                                catch
                                {
                                }
                                smsEndClientHtml = SmsEndClientHead + SmsEndClientA;
                                string SmsEndClientBody = SmsEndClientEven;
                                if (String.IsNullOrEmpty(smsMessage))
                                {
                                    smsMessage = "";
                                }
                                // The message is HTML-encoded first, then CR characters are
                                // dropped and LF characters become line-break tags. For example,
                                // "a\r\nb" becomes "a<br />b".
                                smsMessage = WebUtility.HtmlEncode(smsMessage).Replace("\r", "").Replace("\n", "<br />");
                                SmsEndClientBody = SmsEndClientBody.Replace("[A]", smsMessage);

                                smsEndClientHtml += SmsEndClientBody;
                            }
                        }
                        catch
                        {
                        }
                    }
                    //שליחה וקבלת הודעה לנמען פרטי השיחה

                    body = body.Replace("[440]", smsEndClientHtml);
                    #endregion
                }
                if (isText)
                {
                    // The body is cut right after the last closing table tag; 8 is the length of
                    // "</table>". For example, a tag starting at index 500 keeps characters 0
                    // through 507, and a body without the tag is left whole.
                    int IIndex = body.LastIndexOf("</table>");

                    if (IIndex > -1)
                    {
                        body = body.Substring(0, IIndex + 8);
                    }
                }
                else
                {
                    // Without any form, emergency or base-action content, even a body with news or
                    // an SMS section is returned as an empty string.
                    body = "";
                }
            }
            return body;
        }
    }
}
