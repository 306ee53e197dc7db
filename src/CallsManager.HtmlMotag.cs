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
        public string GetCallDescriptionToHtmlNewMotag(string xml, ref string strSubject, int companyID)
        {
            string body = string.Empty;
            bool isText = false;

            if (!string.IsNullOrWhiteSpace(xml))
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(xml);
                MemoryStream stream = new MemoryStream(byteArray);
                XDocument xdoc = XDocument.Load(stream, LoadOptions.PreserveWhitespace);

                var root = xdoc.Element("CallID");
                var callDate = root.Element("CallDate");
                var measurement = callDate.Element("TotalTime");
                string subscriberNum = "";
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
                if (companyID == 2)
                {
                    FileName = "OnLineDistribution_Dradatro";
                }
                FileName = FileName + ".html";

                string filePath = ConfigurationManager.AppSettings["TemplatesPath"].ToString() + FileName;
                FileInfo fileHtml = new FileInfo(filePath);
                if (fileHtml.Exists)
                {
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
                    string HeadWorkerFormTable = GetTemplate(body, 1, ref body);
                    string QAForWorkerFormTable = GetTemplate(body, 2, ref body);
                    string QAForWorkerFormTable_SelectedAnswer = GetTemplate(body, 22, ref body);
                    string HeadEmergencyFormTable = GetTemplate(body, 3, ref body);
                    string QATHeadForEmergencyFormTable = GetTemplate(body, 4, ref body);
                    string QATHeadForEmergencyFormTable_one = GetTemplate(body, 41, ref body);
                    string QATHeadForEmergencyFormTable_QuestionLast = GetTemplate(body, 42, ref body);
                    string QATHeadForEmergencyFormTable_Question1 = GetTemplate(body, 43, ref body);
                    string HeadCrem = GetTemplate(body, 5, ref body);
                    string Crem_0 = GetTemplate(body, 6, ref body);
                    string Crem_1 = GetTemplate(body, 7, ref body);
                    string Crem_2 = GetTemplate(body, 8, ref body);
                    string Crem_3 = GetTemplate(body, 81, ref body);
                    string Crem_4 = GetTemplate(body, 82, ref body);
                    string Crem_5 = GetTemplate(body, 83, ref body);
                    string Crem_6 = GetTemplate(body, 84, ref body);
                    string Crem_7 = GetTemplate(body, 85, ref body);
                    string Crem_8 = GetTemplate(body, 86, ref body);
                    string Crem_9 = GetTemplate(body, 87, ref body);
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
                    string hasmsStr = "";
                    string endStr = "";
                    //clear startEnter
                    body = body.Replace("\r\n", "");
                    string isBilling = "";

                    if (Remark != "")
                    {
                        Remark = "שיחה מזוהה: " + Remark;
                    }
                    ClientCount = ClientCount == "0" ? "" : "פניות קודמות: " + ClientCount;
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[ClientPhoneNumber]", Remark + ",");
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[CountNumber]", ClientCount + ", ");
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[CallDate]", callDate.FirstNode.ToString());
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[CallID]", root.FirstNode.ToString());
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[TotalTime]", measurement.FirstNode.ToString());
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[SubscriberNum]", subscriberNum);

                    try
                    {
                        if (root.Element("IsBilling").FirstNode.ToString().ToLower() == "true")
                        {
                            isBilling = QAForWorkerFormTable_SelectedAnswer;
                        }
                    }
                    catch
                    {
                    }
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("[21]", isBilling);
                    //clear startEnter
                    QAForWorkerFormTable = QAForWorkerFormTable.Replace("\r\n", "").Replace(",,", ",").Replace(", ,", ",");
                    body = body.Replace("[CallDetails]", QAForWorkerFormTable);
                    string NameEquipment = string.Empty;
                    foreach (var item in xdoc.Descendants("FormName"))
                    {
                        NameEquipment = item.Value;
                        break;
                    }
                    if (!string.IsNullOrEmpty(NameEquipment))
                    {
                        strSubject += ", " + NameEquipment;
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
                    strSubject += " תאריך:" + callDate.FirstNode;
                    #region דף שאלות לעובד

                    var _IsForm_Variables = xdoc.Descendants("FormID").Count();
                    if (_IsForm_Variables > 0)
                    {
                        foreach (var formId in xdoc.Descendants("FormID"))
                        {
                            string SelectedAnswer = "";
                            string question = "";
                            XElement[] xquestionSelectOptional = formId.Descendants("Question").ToArray();
                            if (xquestionSelectOptional.Length > 0)
                            {
                                for (int q1 = 0; q1 < xquestionSelectOptional.Length; q1++)
                                {
                                    if (!string.IsNullOrWhiteSpace(xquestionSelectOptional[q1].Element("Answer").Value))
                                    {
                                        if (xquestionSelectOptional.Length == 1)
                                        {
                                            question = QATHeadForEmergencyFormTable_Question1;
                                        }
                                        else if (q1 == 0)
                                        {
                                            question = QATHeadForEmergencyFormTable;
                                        }
                                        else
                                        if (q1 == xquestionSelectOptional.Length - 1)
                                        {
                                            question = QATHeadForEmergencyFormTable_QuestionLast;
                                        }
                                        else
                                        {
                                            question = QATHeadForEmergencyFormTable_one;
                                        }
                                        question = question.Replace("[A]", WebUtility.HtmlEncode(xquestionSelectOptional[q1].Element("Answer").Value.ToString()));
                                        question = question.Replace("[Q]", xquestionSelectOptional[q1].FirstNode.ToString());
                                        SelectedAnswer += question;
                                    }
                                }
                            }
                            if (SelectedAnswer.Trim() != "")
                            {
                                SelectedAnswer += "</tbody></table></div></td></tr><tr><td style='height:8px;'></td></tr>";
                                isText = true;
                                formStr += HeadWorkerFormTable.Replace("[FormName]", WebUtility.HtmlEncode(formId.Element("FormName").Value));
                                formStr += HeadEmergencyFormTable;
                                formStr += SelectedAnswer;
                            }
                        }
                    }
                    body = body.Replace("[9]", formStr);
                    #endregion
                    #region דף תשובות עובד - מקרה חרום
                    var _EmID = xdoc.Descendants("EmergncyID").Count();
                    if (_EmID > 0)
                    {
                        string QUserAction = "";
                        string AnswerUserAction = "";
                        foreach (var emergencyFormTable in xdoc.Descendants("EmergncyID"))
                        {
                            XElement[] xUserActionNameSelectOptional = emergencyFormTable.Descendants("EmUserActionID").ToArray();
                            if (xUserActionNameSelectOptional.Length > 0)
                            {
                                AnswerUserAction = "";
                                for (int m1 = 0; m1 < xUserActionNameSelectOptional.Length; m1++)
                                {
                                    if (!string.IsNullOrWhiteSpace(xUserActionNameSelectOptional[m1].Element("EmUserActionRemark").Value))
                                    {
                                        var code = xUserActionNameSelectOptional[m1].FirstNode.ToString().Replace("\r\n", "");
                                        string tableQuestion0 = "";
                                        if (code == "5" || code == "7" || code == "8" || code == "4" || code == "9")
                                        {
                                            if (xUserActionNameSelectOptional.Length == 1)
                                            {
                                                tableQuestion0 = Crem_9;
                                            }
                                            else if (m1 == 0)
                                            {
                                                tableQuestion0 = Crem_6;
                                            }
                                            else
                                            if (m1 == xUserActionNameSelectOptional.Length - 1)
                                            {
                                                tableQuestion0 = Crem_7;
                                            }
                                            else
                                            {
                                                tableQuestion0 = Crem_8;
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
                                            if (xUserActionNameSelectOptional.Length == 1)
                                            {
                                                tableQuestion0 = Crem_5;
                                            }
                                            else if (m1 == 0)
                                            {
                                                tableQuestion0 = Crem_2;
                                            }
                                            else
                                           if (m1 == xUserActionNameSelectOptional.Length - 1)
                                            {
                                                tableQuestion0 = Crem_3;
                                            }
                                            else
                                            {
                                                tableQuestion0 = Crem_4;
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
                                    QUserAction += Crem_0.Replace("[EmergencyTitle]", emergencyFormTable.Element("EmergncyName").FirstNode.ToString());
                                    QUserAction += Crem_1;
                                    QUserAction += AnswerUserAction;
                                    QUserAction += "</tbody></table></div></td></tr><tr><td style='height:8px;'></td></tr>";
                                }
                            }
                            if (QUserAction.Trim() != "")
                            {
                                isText = true;
                                hasmsStr = HeadCrem;
                                hasmsStr += QUserAction;
                            }
                        }
                    }
                    body = body.Replace("[10]", hasmsStr);
                    #endregion דף פעולות שבוצעו בשטח)
                    #region דף תשובות לפעולות בסיס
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
                    dt = sqlProviders.LoadFromSqlDataTable("sp_get_messages_email_distribution", null);
                    if (dt.Rows.Count > 0)
                    {
                        string title = Input.Str(dt.Rows[0]["message_title"]).Trim();
                        string txt = Input.Str(dt.Rows[0]["message_text"]).Trim();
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
                    string isSmsEndClientBody = string.Empty;
                    IEnumerable<XElement> xelementsSmsEndClient = xdoc.Descendants("SmsEndClient");
                    if (xelementsSmsEndClient.Count() > 0)
                    {
                        try
                        {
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
                                isSmsEndClientBody = SmsEndClientHead + SmsEndClientA;
                                string SmsEndClientBody = SmsEndClientEven;
                                if (String.IsNullOrEmpty(smsMessage))
                                {
                                    smsMessage = "";
                                }
                                smsMessage = WebUtility.HtmlEncode(smsMessage).Replace("\r", "").Replace("\n", "<br />");
                                SmsEndClientBody = SmsEndClientBody.Replace("[A]", smsMessage);

                                isSmsEndClientBody += SmsEndClientBody;
                            }
                        }
                        catch
                        {
                        }
                    }
                    //שליחה וקבלת הודעה לנמען פרטי השיחה

                    body = body.Replace("[440]", isSmsEndClientBody);
                    #endregion
                }
                if (isText)
                {
                    int IIndex = body.LastIndexOf("</table>");

                    if (IIndex > -1)
                    {
                        body = body.Substring(0, IIndex + 8);
                    }
                }
                else
                {
                    body = "";
                }
            }
            return body;
        }
    }
}
