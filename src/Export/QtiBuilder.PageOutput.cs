/*
 * Builds the complete output for one node in a format chosen by a type string. BuildPageOutput
 * first sets the shared format flags that the item builders read. It then loads settings from the
 * document-level node under the XML root: labels, time limit, header and footer texts, submit
 * targets, random seed, option texts and a stamp. License checks decide which settings apply, and
 * empty catch blocks keep the defaults when a read fails. Four strings grow in parallel, previews
 * add calculation, result-sending and report pages, and only the string matching the active format
 * is returned.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Web;
using System.Windows.Forms;
using System.ServiceModel;
using ICSharpCode.SharpZipLib.Zip;
using Shared.DAL;
using Shared.Miscellenous;
using Strings = StringTable.StringTable;

namespace Export
{
    public partial class QtiBuilder
    {
        /// <summary>
        /// Many fields set here are read by other builders such as BuildExportEntry and
        /// BuildScriptWrapper: the format flags, footerText, bodyText, appendSpacer, encodeValues,
        /// rand and the label fields. Those builders therefore see the values from the latest call.
        /// </summary>
        private string BuildPageOutput(XmlNode n, string type)
        {
            // All five flags are cleared first so that nothing carries over from an earlier call.
            // Entry 1162 sets inline plus EscapeValues, and the other matches set one flag each.
            // Entry 1148, or any type that matches nothing, leaves every flag false and selects
            // the default page output.
            IsBulkFormat = false;
            IsInlineFormat = false;
            EscapeValues = false;
            IsMultipleFormat = false;
            IsAppendedOutput = false;
            if (type.Equals(Strings.GetString(788)))
            {
                IsBulkFormat = true;
            }
            else if (type.Equals(Strings.GetString(1134)))
            {
                IsInlineFormat = true;
            }
            else if (type.Equals(Strings.GetString(1162)))
            {
                IsInlineFormat = true;
                EscapeValues = true;
            }
            else if (!type.Equals(Strings.GetString(1148)))
            {
                if (type.Equals(Strings.GetString(1176)))
                {
                    IsMultipleFormat = true;
                }
                else if (type.Equals(Strings.GetString(1188)))
                {
                    IsAppendedOutput = true;
                }
            }

            // DisplayOrder is reset before CountMatchingNodes runs and is later passed to
            // generateCalculationPage and generateReportPage.
            DisplayOrder = 0;
            CountMatchingNodes(n);

            XmlNode processNode = xmlDocument.DocumentElement.SelectSingleNode(Strings.GetString(9326));
            string rawHTML = Exporting.getHTMLStrippedUnEscapedValueForAssessmentStatic(n, namespaceManager, processNode, 25, false, Strings.GetString(7334), 0);

            // Seven string-table entries are stripped from the plain text before escaping, giving
            // the title used in all three label fields.
            string nodeTitle = EscapeString(rawHTML.Replace(Strings.GetString(7968), "").Replace(Strings.GetString(1734), "").Replace(Strings.GetString(7854), "").Replace(Strings.GetString(7872), "").Replace(Strings.GetString(13292), "").Replace(Strings.GetString(7904), "").Replace(Strings.GetString(7948), ""));

            // labelPrefix is identifier then title, auxiliaryText is a separator before
            // labelPrefix, and labelSuffix is title, separator and identifier. Together they form
            // the prefixes handed to BuildNodeContent and the preview pages.
            labelPrefix = n.Attributes[Strings.GetString(6952)].Value + nodeTitle;

            auxiliaryText = Strings.GetString(7968) + labelPrefix;

            labelSuffix = nodeTitle + Strings.GetString(13298) + n.Attributes[Strings.GetString(6952)].Value;

            string nodeId = n.Attributes[Strings.GetString(6952)].Value;
            string nodeHTML = GetPropertyValue(processNode, 25, false, Strings.GetString(7334), 0);
            // The time limit first comes from property row 226 for this node. Preview builds
            // replace it further down with setting 384.
            DataRow timeLimitRow = DataAccess.dsNodeSystem.Properties.Rows.Find(226);
            int timeLimit = 0;
            timeLimit = ParseDurationSeconds(Shared.PropertyShared.GetValue(n, processNode, timeLimitRow, namespaceManager, null, false));
            string licenseNote = "";
            // Basic licenses keep the default header text, and other licenses read setting 385.
            // Its lowercased value later selects the footer, the header block and the report
            // wrapper.
            headerText = Strings.GetString(13306);
            if (!Shared.Miscellenous.Utilities.IsBasicLicense())
            {
                headerText = ReadProperty(processNode, 385, false);
            }

            // footerText and bodyText feed BuildScriptWrapper. PagePreview gets entry 13430 only
            // with header entry 13404, and every build type other than the three listed previews
            // gets entry 13522. Those three previews choose by header value and keep the default
            // if none matches.
            footerText = Strings.GetString(13332);
            bodyText = Strings.GetString(13396);
            if (buildType == BuildType.PagePreview && headerText.ToLower().Equals(Strings.GetString(13404)))
            {
                footerText = Strings.GetString(13430);
            }
            else if ((buildType != BuildType.FlashCompilerPreview) && (buildType != BuildType.SingleNodePreview) && (buildType != BuildType.SectionPreview))
            {
                footerText = Strings.GetString(13522);
            }
            else if (headerText.ToLower().Equals(Strings.GetString(13598)))
            {
                footerText = Strings.GetString(13640);
            }
            else if (headerText.ToLower().Equals(Strings.GetString(13306)))
            {
                footerText = Strings.GetString(13332);
            }
            else if (headerText.ToLower().Equals(Strings.GetString(13404)))
            {
                footerText = Strings.GetString(13720);
            }
            try
            {
                // appendSpacer changes only for professional licenses. If the license is lower or
                // the setting does not parse as a boolean, the field keeps whatever it held
                // before.
                if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                {
                    appendSpacer = bool.Parse(GetPropertyValue(processNode, 511, false, Strings.GetString(7334), 0));
                }
            }
            catch
            {
            }
            WriteReport(processNode);
            licenseNote = Strings.GetString(13786);
            if (!Shared.Miscellenous.Utilities.IsBasicLicense())
            {
                // For basic licenses encodeValues also keeps its previous value. It is passed to
                // every encoded read below and to the choice builders in BuildExportEntry.
                // isLoaded is set false before its guarded read, so a failure leaves it false.
                encodeValues = GetPropertyValue(processNode, 410, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092));
                isLoaded = false;
                try
                {
                    isLoaded = GetPropertyValue(processNode, 552, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092));
                }
                catch (Exception)
                {
                }
            }
            // Results are sent when the inherited setting 330 matches the flag entry or when
            // alwaysSendResults is set.
            bool sendResults = GetInheritedValue(n, processNode, 330, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092)) || this.alwaysSendResults;
            bool sendResultsOnEverySubmit = false;
            try
            {
                // A failed read leaves sendResultsOnEverySubmit false.
                sendResultsOnEverySubmit = GetInheritedValue(n, processNode, 429, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092));
            }
            catch
            {
            }
            string resultSendingPageTitle = GetEncodedValue(processNode, 25, false, Strings.GetString(7334), 0, encodeValues);
            string nodeContent = GetInheritedEncodedValue(n, processNode, 25, Strings.GetString(7334), 0, encodeValues);
            string resultMessage = GetEncodedValue(processNode, 374, false, Strings.GetString(7334), 0, encodeValues);
            GetPropertyValue(processNode, 330, false, Strings.GetString(7334), 1);

            // Each submit target starts from a default. Non-basic licenses replace it with the
            // second value of setting 608 or 609 when that setting's first value matches the flag
            // entry. Both URLs then add a separator and the second value of setting 330.
            string submitTarget = Strings.GetString(13818);
            string secondarySubmitTarget = Strings.GetString(13938);
            if (!Shared.Miscellenous.Utilities.IsBasicLicense())
            {
                if (GetPropertyText(processNode, 608, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092)))
                {
                    submitTarget = GetPropertyText(processNode, 608, false, Strings.GetString(7334), 1);
                }
                if (GetPropertyText(processNode, 609, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092)))
                {
                    secondarySubmitTarget = GetPropertyText(processNode, 609, false, Strings.GetString(7334), 1);
                }
            }
            string submitUrl = submitTarget + Strings.GetString(14032) + GetPropertyText(processNode, 330, false, Strings.GetString(7334), 1);
            string secondarySubmitUrl = secondarySubmitTarget + Strings.GetString(14032) + GetPropertyText(processNode, 330, false, Strings.GetString(7334), 1);

            string licensedBlock = "";
            string resultPageScript = "";
            string resultScript = "";
            string resultLink = "";
            string resultPage = "";
            string headerBlock = "";
            string resultPageVariant = "";
            string paragraph = "";
            string scriptSection = "";
            // closeAfterSeconds stays 80 unless a professional license supplies a convertible
            // number; it is later used in the media tag and BuildLicensedBlock.
            int closeAfterSeconds = 80;
            try
            {
                if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                {
                    closeAfterSeconds = System.Convert.ToInt32(GetPropertyNumber(processNode, 426, false, encodeValues));
                }
            }
            catch
            {
            }

            //Random
            DateTime dt3 = DateTime.Now;
            // rand is the field BuildExportEntry draws from. The default seed is the current tick
            // count cast to int, which keeps the low 32 bits in the default unchecked context, so
            // shuffles differ between runs. A professional license with setting 559 enabled
            // reseeds with its second value, which repeats the choice order for the same seed. A
            // non-numeric seed keeps the time-based generator.
            rand = new Random((int)dt3.Ticks);
            try
            {
                if (Shared.Miscellenous.Utilities.IsProfessionalLicense() && GetPropertyText(processNode, 559, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092)))
                {
                    int seed = System.Convert.ToInt32(GetPropertyText(processNode, 559, false, Strings.GetString(7334), 1));
                    rand = new Random(seed);
                }
            }
            catch
            {
            }
            // The five option texts fall back in three tiers: settings 537 to 541 first, then 524
            // to 528 for any still null or empty, then built-in string-table entries. A throw
            // inside a tier skips the rest of that tier, but the later tiers still fill every slot
            // left null or empty.
            try
            {
                firstOption = GetPatternValue(processNode, 537, true);
                labelText = GetPatternValue(processNode, 538, true);
                thirdOption = GetPatternValue(processNode, 539, true);
                fourthOption = GetPatternValue(processNode, 540, true);
                fifthOption = GetPatternValue(processNode, 541, true);
            }
            catch (System.Exception)
            {
            }
            try
            {
                if ((firstOption == null) || (firstOption.Equals("")))
                {
                    firstOption = GetPatternValue(processNode, 524, true);
                }
                if ((labelText == null) || (labelText.Equals("")))
                {
                    labelText = GetPatternValue(processNode, 525, true);
                }
                if ((thirdOption == null) || (thirdOption.Equals("")))
                {
                    thirdOption = GetPatternValue(processNode, 526, true);
                }
                if ((fourthOption == null) || (fourthOption.Equals("")))
                {
                    fourthOption = GetPatternValue(processNode, 527, true);
                }
                if ((fifthOption == null) || (fifthOption.Equals("")))
                {
                    fifthOption = GetPatternValue(processNode, 528, true);
                }
            }
            catch (System.Exception)
            {
            }
            try
            {
                if ((firstOption == null) || (firstOption.Equals("")))
                {
                    firstOption = Strings.GetString(14042);
                }
                if ((labelText == null) || (labelText.Equals("")))
                {
                    labelText = Strings.GetString(14076);
                }
                if ((thirdOption == null) || (thirdOption.Equals("")))
                {
                    thirdOption = Strings.GetString(14120);
                }
                if ((fourthOption == null) || (fourthOption.Equals("")))
                {
                    fourthOption = Strings.GetString(14156);
                }
                if ((fifthOption == null) || (fifthOption.Equals("")))
                {
                    fifthOption = Strings.GetString(14202);
                }
            }
            catch
            {
            }

            // The licensed block, result, media and header pieces are built only for
            // BuildType.SingleNodePreview and BuildType.FlashCompilerPreview; for other build
            // types these strings stay empty.
            if ((buildType == BuildType.SingleNodePreview) || (buildType == BuildType.FlashCompilerPreview))
            {
                // In this branch setting 384 replaces the time limit read from property row 226.
                timeLimit = ParseDurationSeconds(ReadProperty(processNode, 384, false));
                licensedBlock = BuildLicensedBlock(processNode, sendResults, sendResultsOnEverySubmit, resultMessage, submitUrl, secondarySubmitUrl, closeAfterSeconds);
                // This bool.Parse is outside any try, so unlike the guarded reads around it, a
                // value other than true or false ends the method with an exception.
                bool showResultLink = bool.Parse(GetInheritedValue(n, processNode, 348, Strings.GetString(7334), 0));
                if (showResultLink)
                {
                    // The result-page script, the result script and the result link all use the
                    // second value of setting 348, each through a different encoder.
                    resultPageScript = Strings.GetString(14238) + GetEncodedValue(processNode, 348, false, Strings.GetString(7334), 1, encodeValues) + Strings.GetString(14322);
                    resultScript = Strings.GetString(14412) + GetScriptValue(processNode, 348, false, Strings.GetString(7334), 1, encodeValues) + Strings.GetString(14462);
                    resultLink = Strings.GetString(14482) + n.Attributes[Strings.GetString(6952)].Value + Strings.GetString(14638) + GetLinkValue(processNode, 348, false, Strings.GetString(7334), 1, encodeValues) + Strings.GetString(14762);
                }

                bool hasMedia = false;
                string mediaTag = "";
                string sizedMediaTag = "";
                try
                {
                    if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                    {
                        // Media counts as present only for professional licenses whose inherited
                        // setting 341 is not empty.
                        hasMedia = GetInheritedValue(n, processNode, 341, Strings.GetString(7334), 0).Length > 0;
                    }
                    if (hasMedia)
                    {
                        string mediaSource = GetInheritedRawValue(n, processNode, 341, Strings.GetString(7334), 0);
                        mediaTag = Strings.GetString(14864) + EscapeAttribute(mediaSource) + Strings.GetString(14930) + closeAfterSeconds + Strings.GetString(15054);
                        // The HeadElements check keeps the extra head entry from being added twice
                        // when several media tags end with the same suffix.
                        if (mediaTag.ToLower().EndsWith(Strings.GetString(15108)) && !HeadElements.Contains(Strings.GetString(15120)))
                        {
                            HeadElements.Add(Strings.GetString(15120));
                        }
                        sizedMediaTag = BuildSizedTag(mediaSource);
                    }
                }
                catch
                {
                }

                bool showScore = ReadProperty(processNode, 400, false).ToLower().Equals(Strings.GetString(2092));
                bool includeFirstOption = false;
                bool includeSecondOption = false;
                bool includeThirdOption = false;
                bool includeFourthOption = false;
                bool includeFifthOption = false;
                // closeResultSendingPanelAfterSecs defaults to 60. Its parse shares a try with the
                // professional reads, so a failure in any of them keeps the defaults for
                // everything not yet set.
                int closeResultSendingPanelAfterSecs = 60;
                try
                {
                    if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                    {
                        includeFirstOption = ReadProperty(processNode, 514, false).ToLower().Equals(Strings.GetString(2092));
                        includeSecondOption = ReadProperty(processNode, 515, false).ToLower().Equals(Strings.GetString(2092));
                        includeThirdOption = ReadProperty(processNode, 516, false).ToLower().Equals(Strings.GetString(2092));
                        includeFourthOption = ReadProperty(processNode, 517, false).ToLower().Equals(Strings.GetString(2092));
                        includeFifthOption = ReadProperty(processNode, 612, false).ToLower().Equals(Strings.GetString(2092));
                    }
                    closeResultSendingPanelAfterSecs = int.Parse(ReadProperty(processNode, 522, false));
                }
                catch (Exception)
                {
                }

                // The variant page and script section are built only when at least one feature is
                // on, while resultPage is always built in this branch. BuildScriptSection gets the
                // sized media tag, and the variant gets the plain tag, the close delay and the
                // fifth option.
                if (showResultLink || showScore || hasMedia || includeFirstOption || includeSecondOption || includeThirdOption || includeFourthOption || includeFifthOption)
                {
                    resultPageVariant = BuildResultPageVariant(processNode, resultSendingPageTitle, resultPageScript, showScore, includeFirstOption, includeSecondOption, includeThirdOption, includeFourthOption, mediaTag, closeResultSendingPanelAfterSecs, includeFifthOption);
                    scriptSection = BuildScriptSection(processNode, resultSendingPageTitle, resultScript, showScore, includeFirstOption, includeSecondOption, includeThirdOption, includeFourthOption, sizedMediaTag);
                }
                resultPage = BuildResultPage(processNode, resultSendingPageTitle, resultPageScript, showScore, includeFirstOption, includeSecondOption, includeThirdOption, includeFourthOption, mediaTag, closeResultSendingPanelAfterSecs);
                // headerBlock and paragraph are filled only when the header matches entry 13306 or
                // 13404.
                if (headerText.ToLower().Equals(Strings.GetString(13306)) || headerText.ToLower().Equals(Strings.GetString(13404)))
                {
                    headerBlock = AppendHeaderBlock(processNode, headerBlock, resultSendingPageTitle);
                    paragraph = AppendParagraph(processNode, paragraph, resultSendingPageTitle);
                }
            }

            if (Shared.Miscellenous.Utilities.IsBasicLicense())
            {
                licenseNote += Strings.GetString(15154);
            }

            string protectionAttribute = "";
            try
            {
                if (ReadProperty(processNode, 560, false).ToLower().Equals(Strings.GetString(2092)))
                {
                    protectionAttribute = Strings.GetString(15202);
                }
            }
            catch (Exception)
            {
            }

            // A positive limit is written both as a formatted attribute and as a timer maximum
            // from TimeSpan.ToString, so 90 seconds gives 00:01:30. Zero or less adds neither.
            string timeLimitAttribute = timeLimit > 0 ? string.Format(Strings.GetString(9340), timeLimit) : "";
            string timeLimitTimerMaxValue = "";
            if (timeLimit > 0)
            {
                TimeSpan t1 = TimeSpan.FromSeconds(timeLimit);
                timeLimitTimerMaxValue = string.Format(Strings.GetString(15234), t1.ToString());
            }

            // If reading setting 427 throws, primary and secondary keep their defaults. Third and
            // fourth values are read only when setting 606 is enabled.
            string primaryValue = Strings.GetString(15350);
            string secondaryValue = Strings.GetString(15362);
            string thirdValue = "";
            string fourthValue = "";
            try
            {
                primaryValue = GetPropertyText(processNode, 427, false, Strings.GetString(7334), 0);
                secondaryValue = GetPropertyText(processNode, 428, false, Strings.GetString(7334), 0);
                if (ReadProperty(processNode, 606, false).ToLower().Equals(Strings.GetString(2092)))
                {
                    thirdValue = GetPropertyText(processNode, 605, false, Strings.GetString(7334), 0);
                    fourthValue = GetPropertyText(processNode, 607, false, Strings.GetString(7334), 0);
                }
            }
            catch
            {
            }

            // Single-node previews under an HTML5 trial use as stamp the milliseconds since the
            // Unix epoch in UTC plus an entry, so one second after the epoch gives 1000. The stamp
            // and a suffix are UTF-8 encoded and Base64-wrapped between two entries. With setting
            // 561 enabled in a single-node preview, the suffix becomes a separator plus that
            // setting's second value.
            string stamp = Strings.GetString(15374);
            if (buildType == BuildType.SingleNodePreview && Shared.Miscellenous.Utilities.IsHTML5Trial())
            {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                long elapsedMilliseconds = (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
                stamp = elapsedMilliseconds.ToString() + Strings.GetString(15414);
            }
            string encodedStamp = Strings.GetString(15420) + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(stamp + Strings.GetString(15448))) + Strings.GetString(1734);
            try
            {
                if (buildType == BuildType.SingleNodePreview && GetPropertyValue(processNode, 561, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092)))
                {
                    string stampSuffix = GetPropertyValue(processNode, 561, false, Strings.GetString(7334), 1);
                    encodedStamp = Strings.GetString(15420) + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(stamp + Strings.GetString(15564) + stampSuffix)) + Strings.GetString(1734);
                }
            }
            catch
            {
            }

            // Four candidate outputs are built side by side, and only the one matching the format
            // flags is returned. pageContent also gets the version numbers, a new Guid on every
            // call and the escaped primary to fourth values.
            string pageContent = "";
            string bulkContent = "";
            string inlineContent = "";
            string multipleContent = "";

            pageContent = pageContent + Strings.GetString(15624) + nodeHTML + Strings.GetString(15880) + labelSuffix + Strings.GetString(15902) + nodeId + licenseNote + protectionAttribute + Strings.GetString(15968) + Shared.Constants.qwVersion.Major + Strings.GetString(7968) + Shared.Constants.qwVersion.Minor + Strings.GetString(16004) + Guid.NewGuid() + Strings.GetString(16024) + EscapeAttribute(primaryValue) + Strings.GetString(16064) + EscapeAttribute(secondaryValue) + Strings.GetString(16104) + EscapeAttribute(thirdValue) + Strings.GetString(16150) + EscapeAttribute(fourthValue) + Strings.GetString(1734) + encodedStamp + Strings.GetString(7872);
            bulkContent = bulkContent + Strings.GetString(16192) + nodeContent + Strings.GetString(16242);
            // EscapeValues picks a different opening entry for inline content; the rest of the
            // inline text is the same.
            if (EscapeValues)
            {
                inlineContent = inlineContent + Strings.GetString(16316) + nodeHTML + Strings.GetString(16596) + labelSuffix + Strings.GetString(16618);
            }
            else
            {
                inlineContent = inlineContent + Strings.GetString(16630) + nodeHTML + Strings.GetString(16596) + labelSuffix + Strings.GetString(16618);
            }
            pageContent += licensedBlock;
            bulkContent += timeLimitTimerMaxValue;
            ResolveOptionalValue(n, processNode);
            bulkContent = bulkContent + scriptSection + Strings.GetString(9582);
            pageContent += resultPageVariant;
            pageContent = pageContent + Strings.GetString(16820) + nodeHTML + Strings.GetString(16596) + labelPrefix + Strings.GetString(16856);
            inlineContent = inlineContent + Strings.GetString(16820) + nodeHTML + Strings.GetString(16596) + labelPrefix + Strings.GetString(16618);
            pageContent += resultPage;
            pageContent += timeLimitAttribute;
            inlineContent = inlineContent + timeLimitAttribute + Strings.GetString(9582);
            inlineContent = inlineContent + resultLink + Strings.GetString(9582);

            // The node's own content goes into the string that the final return picks. The flag
            // order here must match the order of the returns at the end, or content would land in
            // a string that is never returned.
            if (IsBulkFormat)
            {
                bulkContent += BuildNodeContent(n, labelSuffix + auxiliaryText + Strings.GetString(7968));
            }
            else if (IsInlineFormat)
            {
                inlineContent += BuildNodeContent(n, labelSuffix + auxiliaryText + Strings.GetString(7968));
            }
            else if (IsMultipleFormat || IsAppendedOutput)
            {
                multipleContent += BuildNodeContent(n, labelSuffix + auxiliaryText + Strings.GetString(7968));
            }
            else
            {
                pageContent += BuildNodeContent(n, labelSuffix + auxiliaryText + Strings.GetString(7968));
            }

            // headerBlock goes only to page output and paragraph only to bulk output.
            pageContent += headerBlock;
            bulkContent = bulkContent + paragraph + Strings.GetString(9582);
            pageContent += Strings.GetString(16864);
            pageContent += Strings.GetString(16888);

            // hideReport is read only for non-basic licenses, by matching setting 413 against
            // entry 970. appendReport is read for all licenses and stays false when the read
            // fails.
            bool hideReport = false;
            if (!Shared.Miscellenous.Utilities.IsBasicLicense())
            {
                hideReport = GetInheritedValue(n, processNode, 413, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(970));
            }
            bool appendReport = false;
            try
            {
                appendReport = GetInheritedValue(n, processNode, 431, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(2092));
            }
            catch
            {
            }

            string reportPage = "";
            // Previews add the calculation page, then the result-sending page only when results
            // are sent on every submit, then a report wrapper. The report page is generated in
            // every preview but placed here only when neither hidden nor appended. When appended,
            // it goes after outputBuffer instead.
            if ((buildType == BuildType.SingleNodePreview) || (buildType == BuildType.FlashCompilerPreview))
            {
                string calculationId = labelSuffix + auxiliaryText + Strings.GetString(17026);
                XmlNodeList childNodes = n.FirstChild.ChildNodes;
                pageContent += generateCalculationPage(processNode, childNodes, DisplayOrder, calculationId, labelSuffix + auxiliaryText, labelSuffix + Strings.GetString(17092), labelSuffix + Strings.GetString(17122));
                if (sendResults)
                {
                    if (sendResultsOnEverySubmit)
                    {
                        pageContent += generateResultSendingPage(resultSendingPageTitle, resultMessage, submitUrl, secondarySubmitUrl);
                    }
                }
                // The wrapper is added when the report is shown or appended, when the header
                // matches entry 13306, or when outputBuffer already holds text.
                if (!hideReport || appendReport || headerText.ToLower().Equals(Strings.GetString(13306)) || outputBuffer.Length > 0)
                {
                    string reportFooter = "";
                    try
                    {
                        reportFooter = GetEncodedValue(processNode, 432, false, Strings.GetString(7334), 0, encodeValues);
                    }
                    catch
                    {
                    }
                    pageContent += Strings.GetString(17148);
                    pageContent = pageContent + Strings.GetString(17460) + resultSendingPageTitle + Strings.GetString(17590);
                    pageContent = pageContent + Strings.GetString(17684) + reportFooter + Strings.GetString(17828);
                    pageContent += Strings.GetString(17932);
                }
                reportPage = generateReportPage(processNode, childNodes, DisplayOrder, calculationId, labelSuffix + auxiliaryText, labelSuffix + Strings.GetString(17092), labelSuffix + Strings.GetString(17122));
                if (!hideReport && !appendReport)
                {
                    pageContent += reportPage;
                }
            }

            // outputBuffer is added to page output only. Outside previews reportPage is empty, so
            // appendReport then adds nothing.
            pageContent += outputBuffer;
            if (appendReport)
            {
                pageContent += reportPage;
            }
            pageContent += Strings.GetString(16864);
            pageContent += Strings.GetString(9398);
            bulkContent = bulkContent ?? "";
            inlineContent += Strings.GetString(17994);

            // The returns follow the same order as the content placement above: bulk, then inline,
            // then multiple or appended, then the default page.
            if (IsBulkFormat)
            {
                return bulkContent;
            }
            if (IsInlineFormat)
            {
                return inlineContent;
            }
            if (IsMultipleFormat || IsAppendedOutput)
            {
                return multipleContent;
            }
            return pageContent;
        }
    }
}
