/*
 * Turns a call-report XML document into HTML, in two ways. GetCallDescriptionToHtml builds a fixed
 * table by hand, with sections for call scripts, urgent procedures and operator actions.
 * GetCallDescriptionToHtmlNew reads a template file, pulls numbered snippets out of it through
 * GetTemplate, fills bracketed placeholders section by section, and also extends the caller's
 * subject line. Both expect a root CallID element with CallDate and TotalTime children. Both
 * return an empty string when no answer or remark in any section is non-blank. Template paths come
 * from the TemplatesPath app setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Configuration;
using System.Net;


namespace DorvoFen
{
    public partial class CallsManager
    {
        /// <summary>
        /// Returns '' for null or blank xml. It also returns '' when every answer and remark is
        /// blank, because isHaveData is set only inside the three row loops. isHaveData2 is reused
        /// as 'this section wrote a row' and is reset between sections.
        /// </summary>
        public string GetCallDescriptionToHtml(string xml)
        {            

            bool isHaveData = false;
            bool isHaveData2 = false;
            
            // scriptSection collects the form blocks. s2 and s3 are reused scratch builders whose
            // meaning changes from section to section.
            StringBuilder scriptSection = new StringBuilder();
            var s2 = new StringBuilder();
            var s3 = new StringBuilder();
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(xml))
            {
                byte[] dataSbmit = Encoding.UTF8.GetBytes(xml);
                MemoryStream stream = new MemoryStream(dataSbmit);                
                // Whitespace is preserved, so the first text node of an element can carry line
                // breaks and indentation. That is why some values below are trimmed or have CRLFs
                // stripped.
                XDocument xmlResponse = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                // The root must be named CallID and must contain CallDate with a TotalTime child.
                // If the root is missing, the next line throws NullReferenceException. A missing
                // CallDate throws on the line after, and a missing TotalTime throws when its
                // FirstNode is read.
                XElement elemCallID = xmlResponse.Element("CallID");
                XElement elemCallDate = elemCallID.Element("CallDate");
                XElement elemTotalTimeNode = elemCallDate.Element("TotalTime");
                string subscriberNum = "";                
                // Any failure while reading SubscriberNum is swallowed. A missing element and a
                // failure both leave the subscriber as ''.
                try
                {
                    XElement elemSubscriberNum = elemCallID.Element("SubscriberNum");
                    if (elemSubscriberNum != null)
                    {
                        subscriberNum = CallBizDTO.BLL.IO.Input.Str(elemSubscriberNum.FirstNode);
                    }
                }
                catch
                {
                    subscriberNum = "";
                }

                // Descendants searches the whole document, so only the first ClientCount and the
                // first Remark in document order are used, wherever they sit.
                var clientCounts = xmlResponse.Descendants("ClientCount").ToArray();

                var CellRemarks = xmlResponse.Descendants("Remark").ToArray();
                string strCountNumber = "0";
                string strCellRemarks = "";
                if (clientCounts.Length > 0)
                {
                    // An empty ClientCount element has no FirstNode and throws here. Remark,
                    // below, is null-checked instead. ToString on a text node gives its
                    // XML-escaped text.
                    strCountNumber = clientCounts[0].FirstNode.ToString().Trim();
                }
                if (CellRemarks.Length > 0)
                {
                    if (CellRemarks[0].FirstNode != null)
                    {
                        strCellRemarks = CellRemarks[0].FirstNode.ToString().Trim();
                    }
                }
                // The outer table holds an empty centred row, then the call table. That table's
                // first tbody is the single header line.
                sb.AppendLine(@"<table width=""100%"" class=""mainTable"">");
                sb.AppendLine(@"<tr>");
                sb.AppendLine(@"<td align=""center"">");
                sb.AppendLine(@"</td>");
                sb.AppendLine(@"</tr>");
                sb.AppendLine(@"<tr>");
                sb.AppendLine(@"<td>");
                sb.AppendLine(@"<table width=""100%"" class=""calltable"">");
                sb.AppendLine(@"<tbody>");
                sb.AppendLine(@"<tr>");
                sb.AppendLine(@"<td colspan=""2"" class=""CallHeader"">");
                // The button id and the collapsible tbody id opened further down both embed the
                // root's first node and differ only by the 'btn_' prefix. With whitespace
                // preserved, that node is the root's leading text.
                sb.AppendLine("<input id=\"btn_call" + xmlResponse.Element("CallID").FirstNode + "\" type=\"image\" src=\"https://images.example/DistImages/collaps.png\" onclick=\"toggleItem(id)\" />");
                sb.AppendLine("מנוי: " + subscriberNum);
                sb.AppendLine(", שיחה מזוהה: " + elemCallID.FirstNode);
                // The prior-contact count is shown only when the trimmed text is not exactly "0".
                // So a count of "00" is still displayed.
                if(strCountNumber!="0")
                    sb.AppendLine(", <span>פניות קודמות:" + strCountNumber + "</span>");
                sb.AppendLine(", תאריך:" + elemCallDate.FirstNode);
                if (strCellRemarks != "")
                    sb.AppendLine(", <span>מס' פניה:" + strCellRemarks + "</span>");
                sb.AppendLine(", זמן שיחה:" + elemTotalTimeNode.FirstNode.ToString());
                try
                {
                    // A missing IsBilling element throws and is swallowed. Only a present node
                    // whose text is 'true', in any letter case, adds the red marker.
                    if (elemCallID.Element("IsBilling").FirstNode.ToString().ToLower() == "true")
                    {
                        sb.AppendLine(@"&nbsp;&nbsp;&nbsp;&nbsp;<span style=""color:Red"">ללא חיוב</span>");
                    }
                }
                catch
                { }

                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                sb.AppendLine("</tbody>");
                // The second tbody starts visible. Every section row below is appended inside it.
                sb.AppendLine(@"<tbody id=""call" + xmlResponse.Element("CallID").FirstNode + @""" style=""display: block"">");


                int formCount = xmlResponse.Descendants("FormID").Count();
                int titleCount = 0;
                if (formCount > 0)
                {
                    // titleCount becomes 1 here and never changes inside the loop. So the script
                    // heading row is written at the top of every form block that has questions,
                    // not only the first one.
                    titleCount++;
                    s2 = new StringBuilder();                    

                    foreach (XElement formId in xmlResponse.Descendants("FormID"))
                    {
                        // Rebuilt for each form, so one form's rows never leak into the next
                        // form's block.
                        s2 = new StringBuilder();
                        var QuestList = formId.Descendants("Question").ToArray();
                        if (QuestList.Length > 0)
                        {
                            if (titleCount == 1)
                            {
                                s2.AppendLine("<tr>");
                                s2.AppendLine("<td class=\"CallSubject\" colspan=\"2\">");
                                s2.AppendLine("תסריט שיחה");
                                s2.AppendLine("</td>");
                                s2.AppendLine(" </tr>");
                            }
                            s2.AppendLine("<tr>");
                            s2.AppendLine("<td class=\"CallSubSubject\" colspan=\"2\">");
                            s2.AppendLine(WebUtility.HtmlEncode(formId.Element("FormName").Value));
                            s2.AppendLine("</td>");
                            s2.AppendLine("</tr>");
                            s2.AppendLine("<tr class=\"SubSubjectTitle\">");
                            s2.AppendLine("<td>");
                            s2.AppendLine("נציג");
                            s2.AppendLine(" </td>");
                            s2.AppendLine("<td>");
                            s2.AppendLine("פונה");
                            s2.AppendLine("</td>");
                            s2.AppendLine("</tr>");

                            // A row is written only when Answer is non-blank and, after trimming,
                            // is not the literal "<Unknown>". For example, " <Unknown> " is
                            // skipped. The left cell is the Question element's first node.
                            for (int i = 0; i < QuestList.Length; i++)
                            {
                                // Every Question needs an Answer child. Without one, Element
                                // returns null and .Value throws NullReferenceException.
                                if (!string.IsNullOrWhiteSpace(QuestList[i].Element("Answer").Value))
                                {
                                    if (QuestList[i].Element("Answer").Value.ToString().Trim() != "<Unknown>")
                                    {
                                        isHaveData2 = true;
                                        s2.AppendLine("<tr><td>" + QuestList[i].FirstNode + "</td><td>" + WebUtility.HtmlEncode(QuestList[i].Element("Answer").Value) + "</td></tr>");
                                        isHaveData = true;
                                    }
                                }
                            }
                        }
                        // isHaveData2 is not reset per form. Once any form writes a row, every
                        // later form's block is appended too: one whose answers are all blank adds
                        // its headings, and one with no questions adds an empty line.
                        if (isHaveData2)
                        {
                            scriptSection.AppendLine(s2.ToString());
                        }
                    }
                }
                // The collected forms reach the output only if at least one answer row was
                // written.
                if (isHaveData2)
                {
                    sb.AppendLine(scriptSection.ToString());
                }

                isHaveData2 = false;
                // 'EmergncyID' is spelled as the XML uses it. The lookup is exact, so other
                // spellings would find nothing.
                int emergncyCount = xmlResponse.Descendants("EmergncyID").Count();
                int titleCount2 = 0;
                if (emergncyCount > 0)
                {
                    titleCount2++;
                    s2 = new StringBuilder();
                    // The section heading goes into s2 once. Each emergency's block is built in s3
                    // and appended to s2.
                    s2.AppendLine("<tr>");
                    s2.AppendLine("<td class=\"CallSubject\" colspan=\"2\">");
                    s2.AppendLine("נהלים דחופים");
                    s2.AppendLine("</td>");
                    s2.AppendLine(" </tr>");

                    foreach (XElement emergencyElement in xmlResponse.Descendants("EmergncyID"))
                    {
                        var QuestList2 = emergencyElement.Descendants("EmUserActionID").ToArray();
                        s3 = new StringBuilder();
                        if (QuestList2.Length > 0)
                        {
                            string emTemplate = "";
                            string emRowTemplate = "";
                            string emActionRowTemplate = "";
                            // The setting is read and Distribution.html is re-read for every
                            // emergency that has actions. The file name is appended directly, so
                            // TemplatesPath must end with a separator: "C:\T\" gives
                            // "C:\T\Distribution.html". A missing setting makes ToString throw.
                            string emTemplateFile = System.Configuration.ConfigurationManager.AppSettings["TemplatesPath"].ToString() + "Distribution.html";
                            if (new FileInfo(emTemplateFile).Exists)
                            {
                                using (StreamReader reader = new StreamReader(emTemplateFile))
                                {
                                    // A read failure leaves emTemplate empty, which routes every
                                    // row to the fixed two-cell fallback below.
                                    try
                                    {
                                        emTemplate = reader.ReadToEnd();
                                    }
                                    catch { }
                                }
                            }
                            if (emTemplate.Trim() != "")
                            {
                                // GetTemplate receives emTemplate by ref, so the second call sees
                                // whatever the first call left in it. Snippet 1 is the ordinary
                                // row and snippet 2 the row with sender, recipient and status.
                                emRowTemplate = GetTemplate(emTemplate, 1, ref emTemplate);
                                emActionRowTemplate = GetTemplate(emTemplate, 2, ref emTemplate);
                            }

                            s3.AppendLine("<tr>");
                            s3.AppendLine("<td class=\"CallSubSubject\" colspan=\"2\">");

                            // EmergncyName must exist and have a first node; otherwise this line
                            // throws.
                            s3.AppendLine(emergencyElement.Element("EmergncyName").FirstNode.ToString());
                            s3.AppendLine("</td>");
                            s3.AppendLine("</tr>");
                            s3.AppendLine("<tr class=\"SubSubjectTitle\">");
                            s3.AppendLine("<td>");
                            s3.AppendLine("פעולה");
                            s3.AppendLine(" </td>");
                            s3.AppendLine("<td>");
                            s3.AppendLine("תיעוד");
                            s3.AppendLine("</td>");
                            s3.AppendLine("</tr>");

                            for (int i = 0; i < QuestList2.Length; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(QuestList2[i].Element("EmUserActionRemark").Value))
                                {
                                    isHaveData2 = true;
                                    // Template rows are used only when both snippets are
                                    // non-blank. If either is missing, every row uses the plain
                                    // name-and-remark pair instead.
                                    if (emRowTemplate.Trim() != "" && emActionRowTemplate.Trim() != "")
                                    {
                                        // The action id is the element's first node with CRLFs
                                        // removed. Only CRLF pairs go: "\r\n5" becomes "5", but
                                        // leftover spaces or a lone "\n" stop a match, and the
                                        // ordinary row is used.
                                        string tempActionType = QuestList2[i].FirstNode.ToString().Replace("\r\n", "");
                                        string row = "";
                                        // Ids 4, 5, 7, 8 and 9 take the extended row, filled with
                                        // name, sender name, recipient, status and remark. Every
                                        // other id takes the ordinary row with name, remark and
                                        // recipient.
                                        if (tempActionType == "5" || tempActionType == "7" || tempActionType == "8" || tempActionType == "4" || tempActionType == "9")
                                        {
                                            row = emActionRowTemplate;
                                            // Each value is HTML-encoded before it replaces its
                                            // placeholder. EmUserActionName, SendName, SendTo,
                                            // Status and Remark must all be present, or .Value
                                            // throws.
                                            row = row.Replace("[Q]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionName").Value.ToString()));
                                            row = row.Replace("[SendName]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionSendName").Value));
                                            row = row.Replace("[SendTo2]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionSendTo").Value));
                                            row = row.Replace("[CallStatus]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionStatus").Value));
                                            row = row.Replace("[Remark2]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionRemark").Value.ToString()));
                                            s3.AppendLine(row);
                                        }
                                        else
                                        {
                                            row = emRowTemplate;
                                            row = row.Replace("[Q]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionName").Value));
                                            row = row.Replace("[Remark1]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionRemark").Value.ToString()));
                                            row = row.Replace("[SendTo1]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionSendTo").Value.ToString()));
                                            s3.AppendLine(row);
                                        }
                                    }
                                    else
                                    {
                                        s3.AppendLine("<tr><td>" + WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionName").Value) + "</td><td>" + WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionRemark").Value) + "</td></tr>");
                                    }
                                    // Marks the whole call as having content. This is what keeps
                                    // the final output from being cleared.
                                    isHaveData = true;
                                }
                            }
                        }
                        // The same carry-over as in the script section applies: after the first
                        // emergency with a row, later emergencies' blocks are appended even when
                        // none of their remarks were written.
                        if (isHaveData2)
                        {
                            s2.AppendLine(s3.ToString());
                        }
                    }
                }
                // The urgent-procedures heading appears only if some emergency wrote a row.
                if (isHaveData2)
                {
                    sb.AppendLine(s2.ToString());
                }

                isHaveData2 = false;
                // Operator actions are found by their UserActionName elements. Each one must have
                // a UserActionRemark child, and the row label is the element's own first node.
                var QuestList3 = xmlResponse.Descendants("UserActionName").ToArray();
                if (QuestList3.Length > 0)
                {
                    s3 = new StringBuilder();
                    s3.AppendLine("<tr>");
                    s3.AppendLine("<td class=\"CallSubject\" colspan=\"2\">");
                    s3.AppendLine("פעולות מוקדן");
                    s3.AppendLine("</td>");
                    s3.AppendLine(" </tr>");
                    s3.AppendLine("<tr class=\"SubSubjectTitle\">");
                    s3.AppendLine("<td>");
                    s3.AppendLine("פעולה");
                    s3.AppendLine(" </td>");
                    s3.AppendLine("<td>");
                    s3.AppendLine("תיעוד");
                    s3.AppendLine("</td>");
                    s3.AppendLine("</tr>");

                    for (int i = 0; i < QuestList3.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(QuestList3[i].Element("UserActionRemark").Value))
                        {
                            isHaveData2 = true;
                            s3.AppendLine("<tr><td>" + QuestList3[i].FirstNode + "</td><td>" + WebUtility.HtmlEncode(QuestList3[i].Element("UserActionRemark").Value) + "</td></tr>");
                            isHaveData = true;
                        }
                    }
                }
                // The heading, column titles and rows are written together, and only when at least
                // one remark was non-blank.
                if (isHaveData2)
                {
                    sb.AppendLine(s3.ToString());
                }
                sb.AppendLine("</tbody>");
                sb.AppendLine("</table>");
                sb.AppendLine("</td></tr></table>");
                
                // Clearing drops the header line as well, so a call with nothing answered or
                // remarked yields '' rather than a header-only table.
                if (!isHaveData)
                {
                    sb.Clear();                    
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Chooses a template file by companyID and fills its placeholders section by section. It
        /// also appends to strSubject and returns the HTML cut after the first '&lt;/table&gt;'.
        /// The subject changes only when a template was read. With blank xml, an unreadable
        /// template or no answered content, the method returns ''.
        /// </summary>
        public string GetCallDescriptionToHtmlNew(string xml, ref string strSubject, int companyID)
        {
            string FullTemplate = "";
            bool isHaveData = false;

            if (!string.IsNullOrWhiteSpace(xml))
            {
                byte[] dataSbmit = Encoding.UTF8.GetBytes(xml);
                MemoryStream stream = new MemoryStream(dataSbmit);
                XDocument xmlResponse = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
                
                // The same root and child requirements as in the first method apply: a missing
                // CallID, CallDate or TotalTime throws NullReferenceException.
                XElement elemCallID = xmlResponse.Element("CallID");
                XElement elemCallDate = elemCallID.Element("CallDate");
                XElement elemTotalTimeNode = elemCallDate.Element("TotalTime");
                string subscriberNum = "";
                try
                {
                    XElement elemSubscriberNum = elemCallID.Element("SubscriberNum");
                    if (elemSubscriberNum != null)
                    {
                        subscriberNum = CallBizDTO.BLL.IO.Input.Str(elemSubscriberNum.FirstNode);
                    }
                }
                catch
                {
                    subscriberNum = "";
                }
                              
                var clientCounts = xmlResponse.Descendants("ClientCount").ToArray();

                var CellRemarks = xmlResponse.Descendants("Remark").ToArray();
                string strCountNumber = "0";
                string strCellRemarks = "";
                if (clientCounts.Length > 0)
                {
                    strCountNumber = clientCounts[0].FirstNode.ToString().Trim();                  
                }
                if (CellRemarks.Length > 0)
                {
                    if (CellRemarks[0].FirstNode != null)
                    {
                        strCellRemarks = CellRemarks[0].FirstNode.ToString().Trim();
                    }
                }
                
                // companyID 2 selects the second template. Every other value, including 0 and
                // negatives, uses the default file.
                string templateFileName = "OnLineDistributionNew2022";
                if (companyID == 2)
                {
                    templateFileName = "OnLineDistribution_Dradatro";
                }
                templateFileName += ".html";


                // The file name is appended straight onto TemplatesPath, so the setting needs a
                // trailing separator. A missing setting throws on ToString.
                string templateFile = System.Configuration.ConfigurationManager.AppSettings["TemplatesPath"].ToString() + templateFileName;
                
                if (new FileInfo(templateFile).Exists)
                {
                    // Any read error leaves FullTemplate empty. All filling is then skipped and
                    // the method returns ''.
                    try
                    {
                        using (StreamReader reader = new StreamReader(templateFile))
                        {
                            FullTemplate = reader.ReadToEnd();
                        }
                    }
                    catch { }
                }

                if (FullTemplate.Trim() != "")
                {
                    // All snippets are taken before any placeholder is replaced. Each call gets
                    // FullTemplate by ref, so it sees what earlier calls left. Each number
                    // identifies one snippet in the template, so the files must provide every
                    // number used here.
                    string qaHeader = GetTemplate(FullTemplate, 1, ref FullTemplate);
                    string callDetail = GetTemplate(FullTemplate, 2, ref FullTemplate);
                    string billingDetails = GetTemplate(FullTemplate, 22, ref FullTemplate);
                    string qaTitleRow = GetTemplate(FullTemplate, 3, ref FullTemplate);
                    string qaTopRow = GetTemplate(FullTemplate, 4, ref FullTemplate);
                    string qaMiddleRow = GetTemplate(FullTemplate, 41, ref FullTemplate);
                    string qaBottomRow = GetTemplate(FullTemplate, 42, ref FullTemplate);
                    string qaOnlyRow = GetTemplate(FullTemplate, 43, ref FullTemplate);
                    string qaEndRow = GetTemplate(FullTemplate, 5, ref FullTemplate);
                    string emHeader = GetTemplate(FullTemplate, 6, ref FullTemplate);
                    string emtHeaderSecondary = GetTemplate(FullTemplate, 7, ref FullTemplate);
                    string emTopRow = GetTemplate(FullTemplate, 8, ref FullTemplate);
                    string emBottomRow = GetTemplate(FullTemplate, 81, ref FullTemplate);
                    string emMiddleRow = GetTemplate(FullTemplate, 82, ref FullTemplate);
                    string emOnlyRow = GetTemplate(FullTemplate, 83, ref FullTemplate);
                    string emActionRow2Top = GetTemplate(FullTemplate, 84, ref FullTemplate);
                    string emActionRow2Bottom = GetTemplate(FullTemplate, 85, ref FullTemplate);
                    string emActionRow2Middle = GetTemplate(FullTemplate, 86, ref FullTemplate);
                    string emActionRow2OnlyRow = GetTemplate(FullTemplate, 87, ref FullTemplate);                    
                    string uaHeader = GetTemplate(FullTemplate, 11, ref FullTemplate);                    
                    string uaEndHeader = GetTemplate(FullTemplate, 12, ref FullTemplate);
                    string uaTopRow = GetTemplate(FullTemplate, 15, ref FullTemplate);
                    string uaBottomRow = GetTemplate(FullTemplate, 16, ref FullTemplate);
                    string uaMiddleRow = GetTemplate(FullTemplate, 17, ref FullTemplate);
                    string uaOnlyRow = GetTemplate(FullTemplate, 18, ref FullTemplate);
                    string newsText = GetTemplate(FullTemplate, 19, ref FullTemplate);
                    string newsTitle = GetTemplate(FullTemplate, 191, ref FullTemplate);
                    string newsMessage = GetTemplate(FullTemplate, 192, ref FullTemplate);
                    string SmsEndClientTitle = GetTemplate(FullTemplate, 441, ref FullTemplate);
                    string SmsEndClientBody = GetTemplate(FullTemplate, 443, ref FullTemplate);
                    string SmsEndClientMessage = GetTemplate(FullTemplate, 444, ref FullTemplate);

                    string sectionText = "";
                    string sectionActions = "";
                    string sectionUA = "";
                    string distributionText = "";

                    // CRLFs are stripped from the main template only after the snippets were
                    // taken. The snippets keep theirs, apart from callDetail, which is cleaned
                    // separately below.
                    FullTemplate = FullTemplate.Replace("\r\n", "");


                    string toDisplay = "";
                    // Labels are folded into the values here, so an empty value leaves only
                    // punctuation. With no Remark, [ClientPhoneNumber] becomes just ','.
                    if (strCellRemarks != "")
                        strCellRemarks = "שיחה מזוהה: " + strCellRemarks;
                    // A count of "0", which is also the default when ClientCount is absent,
                    // becomes ''. Any other count gets the label: "3" becomes the Hebrew label
                    // followed by "3".
                    strCountNumber = strCountNumber == "0" ? "" : "פניות קודמות: " + strCountNumber;                    
                    
                    callDetail = callDetail.Replace("[ClientPhoneNumber]", strCellRemarks + ",");
                    callDetail = callDetail.Replace("[CountNumber]", strCountNumber + ", ");
                    callDetail = callDetail.Replace("[CallDate]", elemCallDate.FirstNode.ToString());
                    callDetail = callDetail.Replace("[CallID]", elemCallID.FirstNode.ToString());
                    callDetail = callDetail.Replace("[TotalTime]", elemTotalTimeNode.FirstNode.ToString());
                    callDetail = callDetail.Replace("[SubscriberNum]", subscriberNum);
                    try
                    {
                        // Only an IsBilling text of 'true' in any letter case inserts snippet 22
                        // at [21]. A missing element throws, is swallowed and leaves [21] empty.
                        if (elemCallID.Element("IsBilling").FirstNode.ToString().ToLower() == "true")
                        {
                            toDisplay = billingDetails;
                        }
                    }
                    catch
                    { }                    
                    callDetail = callDetail.Replace("[21]", toDisplay);                    
                    // Collapses separators left by empty values: ',,' and ', ,' each become ','.
                    // This is a single pass, so ',,,' only shrinks to ',,'.
                    callDetail = callDetail.Replace("\r\n", "").Replace(",,", ",").Replace(", ,", ",");

                    FullTemplate = FullTemplate.Replace("[CallDetails]", callDetail);
                    string FormName = string.Empty;
                    // Only the first FormName anywhere in the document feeds the subject.
                    foreach (XElement formNameElement in xmlResponse.Descendants("FormName"))
                    {
                        FormName = formNameElement.Value;
                        break;
                    }
                    if (!string.IsNullOrEmpty(FormName))
                    {
                        strSubject += ", " + FormName;
                    }
                    else
                    {
                        // With no FormName, the subject gets the call-reference label and the
                        // root's first node instead.
                        strSubject += @",מס' פניה: " + elemCallID.FirstNode;    
                    }
                    
                    // Both values already carry their labels. So a subject "X" with FormName "F",
                    // no remark and count "2" becomes "X, F," + count label + "2", then a space,
                    // the date label and the call date.
                    if (strCellRemarks != "")
                        strSubject += "," + strCellRemarks;
                    if (strCountNumber != "")
                        strSubject += "," + strCountNumber;

                    strSubject += " תאריך:" + elemCallDate.FirstNode;

                    #region 2. Call Script

                    int formCount = xmlResponse.Descendants("FormID").Count();                      
                    if (formCount > 0)
                    {
                        foreach (XElement elemFormId in xmlResponse.Descendants("FormID"))
                        {
                            string sectionQA = "";
                            string midPart = "";
                            var QuestList = elemFormId.Descendants("Question").ToArray();
                            if (QuestList.Length > 0)
                            {
                                for (int i = 0; i < QuestList.Length; i++)
                                {
                                    if (!string.IsNullOrWhiteSpace(QuestList[i].Element("Answer").Value))
                                    {                                        
                                        // The row snippet is chosen by position in the full
                                        // question list, not among the answered questions. If only
                                        // the middle of three questions has an answer, it still
                                        // uses the middle snippet, and a form whose first question
                                        // is blank has no top row.
                                        if (QuestList.Length == 1)
                                            midPart = qaOnlyRow;
                                        else if (i == 0)
                                            midPart = qaTopRow;
                                        else if (i == (QuestList.Length - 1))
                                            midPart = qaBottomRow;
                                        else
                                            midPart = qaMiddleRow;
                                        // [A] gets the encoded answer and [Q] the question's first
                                        // node. Unlike the first method, "<Unknown>" answers are
                                        // not filtered out.
                                        midPart = midPart.Replace("[A]", WebUtility.HtmlEncode(QuestList[i].Element("Answer").Value.ToString()));
                                        midPart = midPart.Replace("[Q]", QuestList[i].FirstNode.ToString());
                                        sectionQA += midPart;
                                    }
                                }
                            }
                            // The header, with the encoded FormName, and the title row are added
                            // only for forms that wrote at least one row. All forms accumulate
                            // into sectionText, which fills [9].
                            if (sectionQA.Trim() != "")
                            {
                                isHaveData = true;
                                sectionText += qaHeader.Replace("[FormName]", WebUtility.HtmlEncode(elemFormId.Element("FormName").Value));
                                sectionText += qaTitleRow;
                                sectionText += sectionQA;
                            }                            
                        }
                    }
                    FullTemplate = FullTemplate.Replace("[9]", sectionText);

                    #endregion                    

                    #region 3. Emergencies                    

                    int emergncyCount = xmlResponse.Descendants("EmergncyID").Count();
                    if (emergncyCount > 0)
                    {
                        string sectEMMiddle = "";
                        string sectionEmergencies = "";
                        foreach (XElement elememergncyId in xmlResponse.Descendants("EmergncyID"))
                        {                            
                            var QuestList2 = elememergncyId.Descendants("EmUserActionID").ToArray();                            
                            if (QuestList2.Length > 0)
                            {
                                // sectEMMiddle resets for each emergency, while sectionEmergencies
                                // keeps growing across all of them.
                                sectEMMiddle = "";
                                for (int i = 0; i < QuestList2.Length; i++)
                                {
                                    if (!string.IsNullOrWhiteSpace(QuestList2[i].Element("EmUserActionRemark").Value))
                                    {
                                        string tempActionType = QuestList2[i].FirstNode.ToString().Replace("\r\n", "");
                                        string middlePart = "";                                       
                                        // The same id set and position rule as above apply. Ids 4,
                                        // 5, 7, 8 and 9 take the extended snippets 84 to 87, and
                                        // other ids take 8 and 81 to 83.
                                        if (tempActionType == "5" || tempActionType == "7" || tempActionType == "8" || tempActionType == "4" || tempActionType == "9")
                                        {
                                            if (QuestList2.Length == 1)
                                                middlePart = emActionRow2OnlyRow;
                                            else if (i == 0)
                                                middlePart = emActionRow2Top;
                                            else if (i == (QuestList2.Length - 1))
                                                middlePart = emActionRow2Bottom;
                                            else
                                                middlePart = emActionRow2Middle;

                                            middlePart = middlePart.Replace("[Q]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionName").Value.ToString()));
                                            
                                            middlePart = middlePart.Replace("[SendName]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionSendName").Value));
                                            middlePart = middlePart.Replace("[SendTo2]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionSendTo").Value));
                                            middlePart = middlePart.Replace("[CallStatus]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionStatus").Value));
                                            middlePart = middlePart.Replace("[Remark2]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionRemark").Value.ToString()));

                                            sectEMMiddle += middlePart;                                        
                                        }
                                        else
                                        {

                                            if (QuestList2.Length == 1)
                                                middlePart = emOnlyRow;
                                            else if (i == 0)
                                                middlePart = emTopRow;
                                            else if (i == (QuestList2.Length - 1))
                                                middlePart = emBottomRow;
                                            else
                                                middlePart = emMiddleRow;

                                            middlePart = middlePart.Replace("[Q]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionName").Value));
                                            middlePart = middlePart.Replace("[Remark1]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionRemark").Value.ToString()));
                                            middlePart = middlePart.Replace("[SendTo1]", WebUtility.HtmlEncode(QuestList2[i].Element("EmUserActionSendTo").Value.ToString()));
                                        
                                            sectEMMiddle += middlePart;
                                        }
                                    }
                                }
                                if (sectEMMiddle.Trim() != "")
                                {
                                    // EmergncyName must have a first node, or this line throws.
                                    // Its text is inserted as it stands.
                                    sectionEmergencies += emHeader.Replace("[EmergencyTitle]", elememergncyId.Element("EmergncyName").FirstNode.ToString());
                                    sectionEmergencies += emtHeaderSecondary;// 7;
                                    sectionEmergencies += sectEMMiddle; 
                                }
                            }
                            // Runs after each emergency and rebuilds distributionText from
                            // qaEndRow plus everything accumulated so far. After the loop, it
                            // holds one qaEndRow followed by every emergency that had rows.
                            if (sectionEmergencies.Trim() != "")
                            {
                                isHaveData = true;
                                distributionText = qaEndRow;// 5;
                                distributionText += sectionEmergencies;
                            }
                        }
                    }
                    FullTemplate = FullTemplate.Replace("[10]", distributionText);

                    #endregion

                    #region 4. Actions

                    var QuestList3 = xmlResponse.Descendants("UserActionName").ToArray();
                    if (QuestList3.Length > 0)
                    {
                        string midPart2 = "";
                        for (int i = 0; i < QuestList3.Length; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(QuestList3[i].Element("UserActionRemark").Value))
                            {
                                // Position is again counted in the full action list. A single
                                // action uses the only-row snippet even if its remark is the one
                                // written.
                                if (QuestList3.Length == 1)
                                    midPart2 = uaOnlyRow;
                                else if (i == 0)
                                    midPart2 = uaTopRow;
                                else if (i == (QuestList3.Length - 1))
                                    midPart2 = uaBottomRow;
                                else
                                    midPart2 = uaMiddleRow;
                                                                
                                midPart2 = midPart2.Replace("[A]", WebUtility.HtmlEncode(QuestList3[i].Element("UserActionRemark").Value.ToString()));
                                midPart2 = midPart2.Replace("[Q]", QuestList3[i].FirstNode.ToString());

                                sectionActions += midPart2;
                            }                            
                        }
                        // The actions block is header 11, then header 12, then the rows, and it
                        // fills [14]. When no remark is written, [14] is replaced with ''.
                        if (sectionActions.Trim() != "")
                        {
                            isHaveData = true;
                            sectionUA = uaHeader;// 11
                            sectionUA += uaEndHeader;// 12
                            sectionUA += sectionActions;
                        }                        
                    }                    
                    FullTemplate = FullTemplate.Replace("[14]", sectionUA);
                    #endregion   

                    #region 5. Notifications

                    string sectionNotifications = "";

                    //[23]
                    DataTable dt = sqlProviders.LoadFromSqlDataTable("sp_get_messages_email_distribution", null);
                    // Uses only the first row, which must have message_title and message_text
                    // columns. A blank text suppresses the whole section even when there is a
                    // title; a blank title only omits the title snippet.
                    if (dt.Rows.Count > 0)
                    {
                        string messageTitle = CallBizDTO.BLL.IO.Input.Str(dt.Rows[0]["message_title"]).Trim();
                        string messageText = CallBizDTO.BLL.IO.Input.Str(dt.Rows[0]["message_text"]).Trim();
                        if(messageText != "")
                        {
                            sectionNotifications = newsText;
                            if (messageTitle != "")
                            {
                                sectionNotifications += newsTitle.Replace("[NewsTitle]", messageTitle);
                            }
                            sectionNotifications += newsMessage.Replace("[NewsText]", messageText);
                        }
                    }
                    // Replaced even when the query returned nothing, so the placeholder never
                    // survives into the output.
                    FullTemplate = FullTemplate.Replace("[23]", sectionNotifications);

                    #endregion

                    #region 6. SmsEndClientTitle

                    bool enable = false;
                    string smsEndClientHtml = string.Empty;
                    IEnumerable<XElement> reportSmsDistributionEndClient = (from el in xmlResponse.Descendants("SmsEndClient")
                                                                            select el);

                    if (reportSmsDistributionEndClient.Count() > 0)
                    {
                        try
                        {
                            // Only the first 'enable' element under any SmsEndClient counts. Text
                            // that bool.TryParse rejects, such as '1' or 'yes', leaves the section
                            // off. A missing element throws in ElementAt and is swallowed, so the
                            // section is not shown.
                            if (!bool.TryParse(reportSmsDistributionEndClient.Descendants("enable").ElementAt(0).Value, out enable))
                            {
                                enable = false;
                            }
                            if (enable)
                            {
                                string _msgSmsDistributionEndClient = "";
                                try
                                {
                                    // A missing message is tolerated. The section is still shown
                                    // when enabled, with an empty message body.
                                    _msgSmsDistributionEndClient = reportSmsDistributionEndClient.Descendants("message").ElementAt(0).Value;
                                }
                                catch { }
  
                                string tmpHtml = "";

                                smsEndClientHtml = SmsEndClientTitle + SmsEndClientBody;

                                tmpHtml = SmsEndClientMessage;
                                if (String.IsNullOrEmpty(_msgSmsDistributionEndClient))
                                {
                                    _msgSmsDistributionEndClient = "";
                                }
                                // The message is encoded first, then line breaks are converted:
                                // CRs are dropped and each LF becomes a break. So "a\r\nb" renders
                                // as "a<br />b".
                                _msgSmsDistributionEndClient = WebUtility.HtmlEncode(_msgSmsDistributionEndClient).Replace("\r", "").Replace("\n", "<br />");

                                tmpHtml = tmpHtml.Replace("[A]", _msgSmsDistributionEndClient);


                                smsEndClientHtml += tmpHtml;
                            }
                        }//end try
                        catch { }
                    }//end if
                    // Replaced in every case, with '' when the section is off or failed.
                    FullTemplate = FullTemplate.Replace("[440]", smsEndClientHtml);
                    #endregion
                }

                if (isHaveData)
                {
                    // Everything after the first '</table>' is dropped; the +8 keeps the
                    // 8-character tag itself. For "<table>x</table>tail", endIndex is 8 and the
                    // result is "<table>x</table>". Without a '</table>', the whole filled
                    // template is returned.
                    int endIndex = FullTemplate.IndexOf("</table>");
                    if (endIndex > -1)
                    {
                        FullTemplate = FullTemplate.Substring(0, endIndex + 8);
                    }
                }
                else
                {
                    // Only answers, emergency remarks and operator actions count here. A filled
                    // notification or SMS section alone still gives ''.
                    FullTemplate = "";
                }
            }
            return FullTemplate;
        }
    }
}
