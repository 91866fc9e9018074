/*
 * Builds two kinds of markup text for the QtiBuilder: a results page assembled from style
 * settings, and the text for one question item. generateReportPage reads values from a style node
 * and decides which report sections appear from the license level and boolean settings. It then
 * joins fixed StringTable fragments and those values into one string. BuildQuestionItem reads a
 * question node's item value and timer, then picks an output shape from format flags checked in
 * order: bulk, multiple or appended, inline, then the default. It shares class state:
 * instanceCount, raised and restored around the bulk case, and hasPendingItems, set when a
 * default-format question has a timer.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace Export
{
	public partial class QtiBuilder
	{
        #region generateReportPage
        /// <summary>
        /// Returns the whole page as one string, appended in a fixed order: style block, overview
        /// section, results header, three rows of report links, two header/tip rows, then closing
        /// fragments. The style values come from styleNode, calculateLocation prefixes the shared
        /// image URL and introLocation prefixes the mark scheme URL.
        /// </summary>
        public string generateReportPage(System.Xml.XmlNode styleNode, System.Xml.XmlNodeList pageNodes, int numberOfQuestions, string randomID, 
                                         string pagesLocation, string introLocation, string calculateLocation)
		{
            #region Read XmlNode values and set variables

            // Header and tip text are encoded according to encodeValues and are inserted later
            // only when showItemAspectReport is true.
            string resultsHeader = getNodeValue(styleNode, 398, false, encodeValues);
            string resultsTip = getNodeValue(styleNode, 399, false, encodeValues);
            // Both values are indexed parts 1 and 2 of the same property 356, whose part 0 decides
            // showGuidance for non-basic licenses.
            string imageEndRating = getAttributeValue(styleNode, 356, false, StringTable.Get(7334), 1, encodeValues);
            string imageFinishUrl = getAttributeValue(styleNode, 356, false, StringTable.Get(7334), 2, encodeValues);

            // Every flag is true only when its lowercased value equals StringTable entry 2092.
            // This flag is read for every license level, unlike the ones inside the license check.
            bool showMarkScheme = getBooleanNodeValue(styleNode, 400, false).ToLower().Equals(StringTable.Get(2092));

            // These defaults stay in force for a basic license: most sections are shown, while the
            // full overview and overview-correct entries are hidden.
            bool showGuidance = true;
            bool showOverview = true;
            bool showFullOverview = false;
            bool showCandidateReport = true;
            bool showPerTopicReport = true;
            bool showTopicAspectReport = true;
            bool showItemAspectReport = true;
            bool showAcknowledgement = true;
            bool showOverviewCorrect = false;
            // Non-basic licenses replace each default with the style value. showOverviewCorrect is
            // read only for a professional license.
            if (Shared.Miscellenous.Utilities.IsBasicLicense() == false)
            {
                showGuidance = getAttributeValue(styleNode, 356, false, StringTable.Get(7334), 0).ToLower().Equals(StringTable.Get(2092));
                showOverview = getBooleanNodeValue(styleNode, 359, false).ToLower().Equals(StringTable.Get(2092));
                showFullOverview = getAttributeValue(styleNode, 358, false, StringTable.Get(7334), 0).ToLower().Equals(StringTable.Get(2092));
                showCandidateReport = getBooleanNodeValue(styleNode, 355, false).ToLower().Equals(StringTable.Get(2092));
                showPerTopicReport = getBooleanNodeValue(styleNode, 401, false).ToLower().Equals(StringTable.Get(2092));
                showTopicAspectReport = getBooleanNodeValue(styleNode, 402, false).ToLower().Equals(StringTable.Get(2092));
                showItemAspectReport = getBooleanNodeValue(styleNode, 403, false).ToLower().Equals(StringTable.Get(2092));
                showAcknowledgement = getBooleanNodeValue(styleNode, 409, false).ToLower().Equals(StringTable.Get(2092));

                // Any exception from the professional check or from reading property 508 is
                // swallowed, so showOverviewCorrect stays false.
                try
                {
                    if (Shared.Miscellenous.Utilities.IsProfessionalLicense() == true)
                    {
                        showOverviewCorrect = getBooleanNodeValue(styleNode, 508, false).ToLower().Equals(StringTable.Get(2092));
                    }
                }
                catch { }
            }

            // This base URL is reused twice in the style block and in the four link URLs below.
            string imageBackgroundEndURL = calculateLocation + StringTable.Get(33768);

            // The style block repeats the same fragment sequence twice, differing only in the
            // fragment after the URL (34088 vs 34462) and the closing entry (34372 vs 34560).
            string text = StringTable.Get(33804);
            text += StringTable.Get(32648);
            text += StringTable.Get(34008) + imageBackgroundEndURL + StringTable.Get(34088);
            text += StringTable.Get(34186);
            text += StringTable.Get(34278);
            text += StringTable.Get(34372);
            text += StringTable.Get(19634);
            text += StringTable.Get(32648);
            text += StringTable.Get(34008) + imageBackgroundEndURL + StringTable.Get(34462);
            text += StringTable.Get(34186);
            text += StringTable.Get(34278);
            text += StringTable.Get(34560);
            text += StringTable.Get(19634);
            text += StringTable.Get(19670);

            // font, colours, background image
            string fontName = getNodeValue(styleNode, 25, false, encodeValues);
            getBooleanNodeValue(styleNode, 25, false);
            string fontColourResultsHeader = getNodeValue(styleNode, 386, false, encodeValues);
            string fontColourOverview = getNodeValue(styleNode, 390, false, encodeValues);
            string fontColourFullOverview = getNodeValue(styleNode, 391, false, encodeValues);
            string imageBackgroundEndU = getAttributeValue(styleNode, 362, false, StringTable.Get(7334), 0);
            string imageBackgroundEndS = getAttributeValue(styleNode, 362, false, StringTable.Get(7334), 1);
            string fontColourTopicHeader = getNodeValue(styleNode, 389, false, encodeValues);
            string topicAspectReportUrl = StringTable.Get(34650) + imageBackgroundEndURL + StringTable.Get(34688);
            string fontColourPerTopic = getNodeValue(styleNode, 393, false, encodeValues);
            string perTopicReportUrl = StringTable.Get(34650) + imageBackgroundEndURL + StringTable.Get(34840);
            string fontColourAcknowledgement = getNodeValue(styleNode, 394, false, encodeValues);
            string acknowledgementUrl = StringTable.Get(34650) + imageBackgroundEndURL + StringTable.Get(35036);
            string fontColourCandidate = getNodeValue(styleNode, 388, false, encodeValues);
            string candidateReportUrl = StringTable.Get(34650) + imageBackgroundEndURL + StringTable.Get(35200);
            string fontColourItemHeader = getNodeValue(styleNode, 387, false, encodeValues);
            string fontColourGuidance = getNodeValue(styleNode, 392, false, encodeValues);
            getNodeValue(styleNode, 395, false, encodeValues);
            EscapeQuotes(Shared.Miscellenous.Utilities.GetAuthorInfo());
            string fontColourMarkScheme = getNodeValue(styleNode, 396, false, encodeValues);

            // The mark scheme URL combines introLocation with parts 0 and 1 of property 362. The
            // overview-correct URL uses the same two parts without a location prefix.
            string markSchemeUrl = StringTable.Get(25858) + introLocation + StringTable.Get(35394) + imageBackgroundEndU
                                 + StringTable.Get(21166) + imageBackgroundEndS + StringTable.Get(19268);
            string fontColourOverviewCorrect = "";
            string overviewCorrectUrl = "";
            // If reading property 509 throws, colour and URL both stay empty. They are only
            // emitted when showOverviewCorrect is true.
            try
            {
                fontColourOverviewCorrect = getNodeValue(styleNode, 509, false, encodeValues);
                overviewCorrectUrl = StringTable.Get(35522) + imageBackgroundEndU + StringTable.Get(21166)
                                   + imageBackgroundEndS + StringTable.Get(19268);
            }
            catch { }

            #endregion

            // Overview and full overview entries are independent, so both, either or neither may
            // be emitted inside the same wrapper.
            text += StringTable.Get(35654);
            text += StringTable.Get(35768);
            if (showOverview)
            {
                text += StringTable.Get(35866) + fontColourOverview + StringTable.Get(36138);
            }
            if (showFullOverview)
            {
                // The mode is part 1 of property 358, whose part 0 decides showFullOverview. It is
                // lowercased and passed through EscapeAttribute because it lands inside an
                // attribute.
                string fullOverviewMode = getAttributeValue(styleNode, 358, false, StringTable.Get(7334), 1).ToLower();
                text += StringTable.Get(36246) + EscapeAttribute(fullOverviewMode) + StringTable.Get(36318)
                      + fontColourFullOverview + StringTable.Get(36542);
            }
            text += StringTable.Get(21348);

            text += StringTable.Get(36650);
            // The results header row is emitted unconditionally, using the font name and header
            // colour.
            text += StringTable.Get(36772) + fontName + StringTable.Get(36948) + fontColourResultsHeader + StringTable.Get(37162);
            text += StringTable.Get(21348);

            // First link row: topic-aspect then per-topic. Every link shares fragments 37568 and
            // 37682 around its URL, and the row wrapper is emitted even when both flags are false.
            text += StringTable.Get(37222);
            if (showTopicAspectReport)
            {
                text += StringTable.Get(37320) + fontColourTopicHeader + StringTable.Get(37568) + topicAspectReportUrl + StringTable.Get(37682);
            }
            if (showPerTopicReport)
            {
                text += StringTable.Get(37722) + fontColourPerTopic + StringTable.Get(37568) + perTopicReportUrl + StringTable.Get(37682);
            }
            text += StringTable.Get(37978);

            // Second link row: acknowledgement then candidate report, with the same link layout.
            text += StringTable.Get(38022);
            if (showAcknowledgement)
            {
                text += StringTable.Get(38118) + fontColourAcknowledgement + StringTable.Get(37568) + acknowledgementUrl + StringTable.Get(37682);
            }
            if (showCandidateReport)
            {
                text += StringTable.Get(38372) + fontColourCandidate + StringTable.Get(37568) + candidateReportUrl + StringTable.Get(37682);
            }
            text += StringTable.Get(37978);

            // Third row: mark scheme then overview-correct. It closes with fragment 19106 rather
            // than 37978.
            text += StringTable.Get(38614);
            if (showMarkScheme)
            {
                text += StringTable.Get(38714) + fontColourMarkScheme + StringTable.Get(37568) + markSchemeUrl + StringTable.Get(37682);
            }
            if (showOverviewCorrect)
            {
                text += StringTable.Get(38954) + fontColourOverviewCorrect + StringTable.Get(37568) + overviewCorrectUrl + StringTable.Get(37682);
            }
            text += StringTable.Get(19106);

            #region header, tip
            // Two rows, each with an item-aspect cell and a guidance cell. The first uses
            // resultsHeader and imageEndRating, the second resultsTip and imageFinishUrl.
            text += StringTable.Get(39188);
            if (showItemAspectReport)
            {
                text += StringTable.Get(39358) + fontColourItemHeader + StringTable.Get(39652) + resultsHeader + StringTable.Get(39826);
            }
            if (showGuidance)
            {
                text += StringTable.Get(39900) + fontColourGuidance + StringTable.Get(39652) + imageEndRating + StringTable.Get(39826);
            }
            text += StringTable.Get(19106);

            text += StringTable.Get(40194);
            if (showItemAspectReport)
            {
                text += StringTable.Get(39358) + fontColourItemHeader + StringTable.Get(39652) + resultsTip + StringTable.Get(39826);
            }
            if (showGuidance)
            {
                text += StringTable.Get(40362) + fontColourGuidance + StringTable.Get(39652) + imageFinishUrl + StringTable.Get(39826);
            }
            text += StringTable.Get(19106);
            #endregion

            // Closing fragments are appended regardless of any flag.
            text += StringTable.Get(40658);
            text += StringTable.Get(40774);
            text += StringTable.Get(19706);

            return text;
		}
        #endregion

        /// <summary>
        /// Returns one question's text, wrapping the output of BuildNodeContent. That content
        /// receives location extended by identName and fragment 7968 in every branch.
        /// </summary>
        private string BuildQuestionItem(XmlNode node, string location)
        {
            XmlNode propertiesNode = xmlDocument.DocumentElement.SelectSingleNode(StringTable.Get(9326));
            // Precondition: the node must carry the attribute named by entry 6952. Otherwise the
            // indexer returns null and reading Value throws.
            string nodeId = node.Attributes[StringTable.Get(6952)].Value;

            DataRow drProperties = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(107);
            // Property 107 is read raw and then reduced to its part 0. originalValue reads the
            // same property through getPropertyValue with encodeValues and is used only in the
            // bulk branch.
            string itemValue = Shared.PropertyShared.GetValue(node, propertiesNode, drProperties, namespaceManager, null, false);
            itemValue = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(itemValue, StringTable.Get(7334), 0);

            string originalValue = getPropertyValue(node, propertiesNode, 107, StringTable.Get(7334), 0, encodeValues);

            // Sanitising comes before escaping, so any characters the escape adds are not
            // themselves altered by SanitizeText.
            itemValue = SanitizeText(itemValue);
            itemValue = EscapeString(itemValue);

            DataRow drTimer = Shared.DAL.DataAccess.dsNodeSystem.Properties.Rows.Find(264);
            string timerValue = Shared.PropertyShared.GetValue(node, propertiesNode, drTimer, namespaceManager, null, false);
            // A parsed duration of zero or less counts as no timer in every branch below.
            int questionTimerSeconds = ParseDurationSeconds(timerValue);

            // identName is derived from the already escaped item value, so identical question text
            // can yield names that differ only through nodeId.
            string identName = Shared.Dynamics.DynamicContent.GetIdentName(itemValue, nodeId);

            // The bulk branch numbers the item with instanceCount and refers to the next number.
            // For example, with instanceCount 3 the item uses 4 and points to 5, and the counter
            // returns to 3 before the return. The counter stays raised while BuildNodeContent
            // runs.
            if (IsBulkFormat)
            {
                string bulkText = "";
                bulkText += questionTimerSeconds > 0 ? StringTable.Get(40808) : "";

                instanceCount++;

                bulkText += StringTable.Get(40854) + instanceCount + StringTable.Get(40906) + itemValue + StringTable.Get(16618);
                bulkText += StringTable.Get(40928) + instanceCount + StringTable.Get(40990) + (instanceCount + 1) + StringTable.Get(7872)
                          + originalValue + StringTable.Get(41002) + (instanceCount + 1) + StringTable.Get(41012);

                if (questionTimerSeconds > 0)
                {
                    // In this branch the timer is shown as a TimeSpan string, so 90 seconds
                    // becomes "00:01:30".
                    bulkText += string.Format(StringTable.Get(15234), TimeSpan.FromSeconds(questionTimerSeconds).ToString());
                }

                bulkText += BuildNodeContent(node, location + identName + StringTable.Get(7968));
                bulkText += StringTable.Get(23128);

                instanceCount--;
                return bulkText;
            }

            // Multiple or appended output emits only the child content, with no wrapper, item text
            // or timer.
            if (IsMultipleFormat || IsAppendedOutput)
            {
                string appendedText = "";
                appendedText += BuildNodeContent(node, location + identName + StringTable.Get(7968));
                return appendedText;
            }

            // The inline wrapper matches the default one but omits the nodeId fragment and never
            // touches hasPendingItems.
            if (IsInlineFormat)
            {
                string plainText = StringTable.Get(41034) + identName + StringTable.Get(41070) + itemValue + StringTable.Get(41092);
                // Inline and default formats insert raw seconds, so 90 stays "90".
                plainText += questionTimerSeconds > 0 ? string.Format(StringTable.Get(41104), questionTimerSeconds) : "";
                plainText += BuildNodeContent(node, location + identName + StringTable.Get(7968));
                plainText += StringTable.Get(41166);
                return plainText;
            }

            // This default branch is the only place the method sets hasPendingItems, and it only
            // ever sets the flag to true, never clearing it.
            bool hasTimer = questionTimerSeconds > 0;
            if (hasTimer)
            {
                hasPendingItems = true;
            }

            // The default wrapper adds nodeId through fragment 41194 between the item value and
            // the closing fragment.
            string text = StringTable.Get(41034) + identName + StringTable.Get(41070) + itemValue
                        + StringTable.Get(41194) + nodeId + StringTable.Get(41092);
            text += hasTimer ? string.Format(StringTable.Get(41104), questionTimerSeconds) : "";
            text += BuildNodeContent(node, location + identName + StringTable.Get(7968));
            text += StringTable.Get(41166);

            if (hasTimer)
            {
                hasPendingItems = true;
            }

            return text;
        }
    }
}
