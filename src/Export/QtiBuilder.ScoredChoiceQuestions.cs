/*
 * Turns one choice item, described by a semicolon-separated data row plus optional EXTRA feedback
 * nodes, into item markup for several export formats. The method first fills six parallel lists
 * indexed by answer: answer tags, choice tags, score cells, texts, feedback ids and responses. It
 * walks them through a possibly shuffled order to build the item body, the response and feedback
 * declarations, per-choice feedback links and processing rules. It sums the best positive scores
 * into a maximum score, builds a percentage summary, and passes the pieces for the active format
 * flag to BuildWithOptions or BuildItemMarkup.
 */
namespace Export
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.IO.Compression;

    using System.Management;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.Text;
    using System.Web.Services.Protocols;
    using System.Xml;

    using ICSharpCode.SharpZipLib.Zip;
    using Strings = StringTable.StringTable;

    [LicenseProvider(typeof(Licensing.ProtectedLicenseProvider))]
    public partial class QtiBuilder
    {
        /// <summary>
        /// itemNode must carry "ident" and "maxvalue" attributes; a missing one throws
        /// NullReferenceException before any markup is built. Settings are read from the first
        /// "multiplechoice" child of the shared document's root element.
        /// </summary>
        private string BuildResultsTable(System.Xml.XmlNode itemNode, int itemIndex, int firstColumn, int columnsPerAnswer, int rowIndex, string prefix)
        {
            XmlNode settingsNode = xmlDocument.DocumentElement.SelectSingleNode("multiplechoice");
            string itemId = itemNode.Attributes["ident"].Value;
            string maxValue = itemNode.Attributes.GetNamedItem("maxvalue").Value;
            string itemName = ExtractNodeValue(itemNode, settingsNode, itemId);
            string baseName = BaseTemplate;
            // baseName falls back to itemName whenever BaseTemplate is null or the multiple or
            // appended format is active, with "_" appended when EscapeValues is set. conditionKey
            // then joins the parts: prefix "p_", baseName "Q1_" and itemName "Q1" give
            // "p_Q1_,notQ1".
            if (baseName == null || IsMultipleFormat || IsAppendedOutput)
                baseName = itemName + (EscapeValues ? "_" : "");
            string conditionKey = prefix + baseName + ",not" + itemName;
            string fullName = prefix + baseName;
            // bool.Parse accepts only true or false in any case, so setting 352 holding other text
            // throws out of the method. The score format and label are read only when scores are
            // shown or the bulk format is active; otherwise they stay empty.
            bool showScore = bool.Parse( GetSetting(settingsNode, 352, false, "false", 0)) ;
            string scoreLabel = "";
            string scoreFormat = "";
            if (showScore || IsBulkFormat)
            {
                GetItemSetting(itemNode, settingsNode, 345);
                scoreFormat = GetFormattedSetting(settingsNode, 381, false, encodeValues);
                scoreLabel = GetSettingLabel(settingsNode, 381, false, encodeValues);
            }
            // Shuffling is on only when setting 415 equals "true" ignoring case; any other value
            // turns it off.
            bool shuffleAnswers = GetSetting(settingsNode, 415, false, "false", 0).ToLower().Equals("true");
            ArrayList answers = new ArrayList();
            ArrayList choices = new ArrayList();
            ArrayList scores = new ArrayList();
            ArrayList texts = new ArrayList();
            ArrayList feedbackIds = new ArrayList();
            ArrayList responses = new ArrayList();
            string rowData = GetRowData(itemNode, settingsNode, rowIndex);
            // Each answer occupies columnsPerAnswer fields after the first firstColumn fields, and
            // integer division drops a trailing partial group. For 7 fields, firstColumn 1 and
            // columnsPerAnswer 2, answerCount is 3, with scores read at indexes 1, 3 and 5 and
            // texts and ids at 2, 4 and 6. A columnsPerAnswer of 0 throws DivideByZeroException.
            int answerCount = (rowData.Split(";".ToCharArray()).Length - firstColumn) / columnsPerAnswer;
            for (int i = 0; i < answerCount; i++)
            {
                answers.Add("<answer id=\"" + GetAnswerId(itemNode, settingsNode, rowIndex, "false", i * columnsPerAnswer + firstColumn + 1, encodeValues) + "\">");
                choices.Add("<simpleChoice identifier=\"" + GetChoiceId(itemNode, settingsNode, rowIndex, "false", i * columnsPerAnswer + firstColumn + 1, encodeValues) + "\">");
                scores.Add(GetCell(itemNode, settingsNode, rowIndex, "false", i * columnsPerAnswer + firstColumn));
                // A "$" in answer text becomes a line-break tag. Row answers get an empty response
                // so that all six lists keep the same length.
                texts.Add(FormatText(GetAnswerText(itemNode, settingsNode, rowIndex, "false", i * columnsPerAnswer + firstColumn + 1)).Replace("$", "<br/>"));
                feedbackIds.Add(GetFeedbackId(itemNode, settingsNode, rowIndex, "false", i * columnsPerAnswer + firstColumn + 1, encodeValues));
                responses.Add("");
            }
            // EXTRA feedback entries are appended only outside the multiple and appended formats,
            // and then the item needs a matfeedback child, or the null result makes the loop
            // throw. Each EXTRA child adds one element to every list and raises answerCount, so
            // all later loops treat it as another answer. Children with other idents are ignored.
            if (!IsMultipleFormat && !IsAppendedOutput)
            {
                XmlNodeList feedbackNodes = itemNode.SelectSingleNode("matfeedback").ChildNodes;
                for (int j = 0; j < feedbackNodes.Count; j++)
                {
                    switch (feedbackNodes.Item(j).Attributes["ident"].Value)
                    {
                        case "EXTRA":
                            string extraBody = RenderNodeBody(feedbackNodes.Item(j));
                            choices.Add(extraBody);
                            texts.Add(extraBody);
                            answers.Add(extraBody);
                            feedbackIds.Add(RenderChildren(feedbackNodes.Item(j)));
                            scores.Add(feedbackNodes.Item(j).SelectSingleNode("response_lid").InnerText);
                            responses.Add(GetResponseValue(feedbackNodes.Item(j), SeenIdentifiers));
                            answerCount++;
                            break;
                    }
                }
            }
            // maxChoices comes from item setting 418, falls back to answerCount when it does not
            // parse, and is capped at answerCount, e.g. "5" with 3 answers gives 3. It is not
            // floored, so 0 or a negative value passes through and selects the multiple
            // cardinality.
            int maxChoices = answerCount;
            try
            {
                maxChoices = int.Parse(GetItemSetting( itemNode , settingsNode , 418));
            }
            catch (Exception e2) { }
            if (maxChoices > answerCount)
                maxChoices = answerCount;
            string itemBody = "<item  title=\"" + itemName + "\" identifier=\"" + "RES_A_" + "\" maxattempts=\"0\">" + "<qti-item-body>" + "<p>";
            string responseDeclaration = "";
            string feedbackDeclaration = "<qti-response-declaration identifier=\"RESPONSE_" + itemName + "\" cardinality=\"" + (maxChoices == 1 ? "single" : "multiple") + "\" base-type=\"identifier\">" + "<qti-correct-response>";
            string conditionItems = "";
            string cardinality = "";
            if (maxChoices == 1)
            {
                cardinality = "single";
                itemBody += "<qti-choice-interaction  response-identifier=\"RESPONSE_" + "\" shuffle=\"true\" max-choices=\"1\">";
                responseDeclaration = "<qti-response-declaration identifier=\"RESPONSE_" + itemName + "\" cardinality=\"single\" base-type=\"identifier\">";
                responseDeclaration += "<qti-correct-response>";
            }
            else
            {
                cardinality = "multiple";
                itemBody += "<qti-choice-interaction response-identifier=\"RESPONSE_" + "\" shuffle=\"true\" max-choices=\"" + maxChoices + "\">";
                responseDeclaration = "<qti-response-declaration identifier=\"RESPONSE_" + itemName + "\" cardinality=\"multiple\" base-type=\"identifier\">";
                if (EscapeValues)
                    responseDeclaration = responseDeclaration + "<qti-correct-response identifier=\"" + "RESPONSE_" + "_" + maxChoices + "\" >";
                else
                    responseDeclaration = responseDeclaration + "<qti-correct-response identifier=\"" + "RESPONSE_" + maxChoices + "\" >";
            }
            string feedbackMarkup = "";
            int[] order;
            string processingOptions = "";
            itemBody += "<qti-prompt>" + "</qti-prompt>";
            // ShuffleIndices must return at least answerCount indices within the list bounds,
            // since every later loop reads the lists through order. The choice letter is 'a' plus
            // the original index, so letters follow the answer, not its displayed position: with
            // order {2,0,1} the first emitted choice is 'c'.
            order = ShuffleIndices(answerCount, shuffleAnswers);
            for (int k = 0; k < answerCount; k++)
            {
                double score = 0;
                try
                {
                    String scoreText = (string)scores[order[k]];
                    // The dot is replaced with string 7968 before double.Parse under the current
                    // culture. An unparseable cell leaves score at 0, which then takes the error
                    // branch below.
                    scoreText = scoreText.Replace(".", Strings.GetString(7968));
                    score = double.Parse(scoreText);
                }
                catch (System.Exception)
                {
                }
                itemBody = itemBody + "<qti-simple-choice identifier=\"" + (char)('a' + (int)order[k]) + Strings.GetString(50160) + score + "\">" + answers[order[k]] + "</qti-simple-choice>";
                responseDeclaration = responseDeclaration + "<qti-value>" + (char)('a' + (int)order[k]) + "\">" + choices[order[k]] + "</qti-value>";
                string outcomeValue = "", extraTag = "", feedbackTag = "";
                conditionItems = conditionItems + (char)('a' + (int)order[k]) + "\">" + texts[order[k]] + "</qti-value><score>" + score + "</score></choice>";
                string scoreMarkup = "";
                if (showScore)
                    scoreMarkup = "<show_score valor=\"" + score + "\" formato=\"" + scoreFormat + "\"/>";
                // Only a strictly positive score takes the correct-response branch; zero and
                // negative scores both get the error tag and the error feedback declaration.
                if ((double)score > 0)
                {
                    outcomeValue = "<qti-modal-feedback identifier=\"" + "\" outcome-identifier=\"FEEDBACK\" show-hide=\"show\">";
                    extraTag = "</qti-modal-feedback>";
                    feedbackTag = "\t<qti-correct-response>";
                    feedbackDeclaration += "\t<qti-modal-feedback identifier=\"" + feedbackIds[order[k]] + Strings.GetString(55076) + score + Strings.GetString(1748) + scoreLabel + "\" outcome-identifier=\"FEEDBACK\" show-hide=\"show\">";
                }
                else
                {
                    outcomeValue = "<qti-modal-feedback identifier=\"" + "\" outcome-identifier=\"FEEDBACK\" show-hide=\"show\">";
                    extraTag = "</qti-modal-feedback>";
                    feedbackTag = "\t<qti-error>";
                    feedbackDeclaration += "\t<qti-modal-feedback identifier=\"" + feedbackIds[order[k]] + Strings.GetString(55298) + score + Strings.GetString(1748) + scoreLabel + "\" outcome-identifier=\"FEEDBACK\" show-hide=\"show\">";
                }
                string extraContent = "<qti-value identifier=\"" + extraTag + Strings.GetString(55396) + cardinality + Strings.GetString(1748) + outcomeValue + Strings.GetString(51222) + cardinality + Strings.GetString(43240) + outcomeValue + "\">" + answers[order[k]] + "\">" + EscapeString(Strings.GetString(51260)) + Strings.GetString(55546) + scoreMarkup + "</qti-value>";
                // Each answer gets two linked feedback fragments keyed itemId + "_" + letter, one
                // of kind EXTRA and one of kind FEEDBACK. It also gets one options entry and one
                // correctResponse entry in processingOptions.
                feedbackMarkup += BuildLinkMarkup(itemNode, settingsNode, itemId + "_" + (char)('a' + (int)order[k]), "EXTRA", extraContent);
                string feedbackContent = "<qti-value identifier=\"" + feedbackTag + "\">" + cardinality + Strings.GetString(1748) + outcomeValue + Strings.GetString(51368) + cardinality + Strings.GetString(43240) + outcomeValue + "\">" + answers[order[k]] + "\">" + EscapeString(Strings.GetString(51260)) + Strings.GetString(55546) + scoreMarkup + "</qti-value>";
                feedbackMarkup += BuildLinkMarkup(itemNode, settingsNode, itemId + "_" + (char)('a' + (int)order[k]), "FEEDBACK", feedbackContent);
                processingOptions = processingOptions + "<itemProcessing:options item=\"" + itemId + "\" choice=\"" + (char)('a' + (int)order[k]) + "\">" + conditionKey + Strings.GetString(51522) + (char)('a' + (int)order[k]) + "</itemProcessing:options>";
                processingOptions = processingOptions + "<itemProcessing:correctResponse item=\"" + itemId + "\" choice=\"" + (char)('a' + (int)order[k]) + "\">" + conditionKey + Strings.GetString(51522) + (char)('a' + (int)order[k]) + "</itemProcessing:correctResponse>";
            }
            itemBody += "</qti-choice-interaction>";
            String emptyBlock = "";
            itemBody += "</p></qti-item-body>";
            responseDeclaration += "</qti-correct-response></qti-response-declaration>" ;
            feedbackDeclaration = feedbackDeclaration + "</qti-correct-response></qti-response-declaration>";
            string responsePairs = "";
            string processingRules = "";
            // hideAnswer is true unless setting 496 is "true" ignoring case; only when it is false
            // does the processing scope carry showAnswer="true".
            bool hideAnswer = !GetSetting(settingsNode, 496, false, "false", 0).ToLower().Equals("true");
            if (hideAnswer)
            {
                processingRules = processingRules + "<itemProcessing:itemProcessingScope itemId=\"" + itemId + "\">";
            }
            else
            {
                processingRules = processingRules + "<itemProcessing:itemProcessingScope itemId=\"" + itemId + "\" showAnswer=\"true\">";
            }
            string correctConditions = "";
            string wrongConditions = "";
            int w;
            for (w = 0; w < answerCount; w++)
            {
                String scoreValue = (string)scores[order[w]];
                scoreValue = scoreValue.Replace(".", Strings.GetString(7968));
                responsePairs = responsePairs + "<itemProcessing:documentPairResponse itemId=\"" + "\">";
                responsePairs = responsePairs + "<itemProcessing:responsePair id=\"" + itemName + Strings.GetString(51522) + (char)('a' + (int)order[w]) + "\" >";
                responsePairs = responsePairs + Strings.GetString(55764) + itemId + "<itemProcessing:lidResponse>" + scoreValue + "</itemProcessing:lidResponse>";
                responsePairs = responsePairs + "<itemProcessing:lidResponse>" + responses[order[w]] + "</itemProcessing:lidResponse>";
                responsePairs = responsePairs + "</itemProcessing:documentPairResponse>";
                if (EscapeValues)
                    processingRules = processingRules + "<itemProcessing:failureRule item=\"" + "." + "\" condition=\"notEqual\">";
                else
                    processingRules = processingRules + "<itemProcessing:failureRule itemId=\"" + "\" response=\"RESPONSE_" + "\" testValue =\"" + "\">";
                processingRules = processingRules + "</itemProcessing:failureRule>";
                processingRules = processingRules + "<QTIv2LearningItemProcessing:successRule itemId=\"" + "\" response=\"RESPONSE_" + itemName + "\" testValue=\"" + (char)('a' + (int)order[w]) + "\">";
                processingRules = processingRules + Strings.GetString(55946) + itemId + Strings.GetString(53286) + scoreValue + Strings.GetString(48526) + responses[order[w]] + "</QTIv2LearningItemProcessing:successRule>";
                try
                {
                    // Answers with a positive score become correct conditions and the rest become
                    // wrong conditions. A score that fails to parse is caught and lands in neither
                    // list, though its response pair and rules above are already written.
                    if (Double.Parse(scoreValue) > 0)
                    {
                        correctConditions = correctConditions + "<itemProcessing:responseExists response=\"RESPONSE_" + itemName + "\" value=\"" + (char)('a' + (int)order[w]) + "\">";
                        correctConditions = correctConditions + "</itemProcessing:responseExists>";
                    }
                    else if (Double.Parse(scoreValue) <= 0)
                    {
                        wrongConditions = wrongConditions + "<itemProcessing:responseExists response=\"RESPONSE_" + itemName + "\" value=\"" + (char)('a' + (int)order[w]) + "\">";
                        wrongConditions = wrongConditions + "</itemProcessing:responseExists>";
                    }
                }
                catch (Exception e2)
                {
                }
            }
            // When the answer is hidden, one extra documentPairResponse holding the item answer
            // and a zero is added after the per-answer pairs.
            if (hideAnswer)
            {
                responsePairs = responsePairs + "<itemProcessing:documentPairResponse itemId=\"" + "\">";
                responsePairs = responsePairs + "<itemProcessing:itemAnswer itemId=\"" + fullName + "\" answer=\"" + itemId + "\" />";
                responsePairs = responsePairs + Strings.GetString(55764) + itemId + Strings.GetString(54080) + 0 + Strings.GetString(56078);
            }
            // Without EscapeValues, the rules get two setOutcome blocks with the same conditions
            // and URL lookup, the second marked only_if="false".
            if (!EscapeValues)
            {
                processingRules = processingRules + "<QTIv2LearningItemProcessing:setOutcome>";
                processingRules = processingRules + correctConditions;
                processingRules = processingRules + "<QTIv2LearningItemProcessing:value>" + wrongConditions + Strings.GetString(56260);
                processingRules = processingRules + "<itemProcessing:getUrl itemId=\"" + itemId + "\" key=\"url\"/>";
                processingRules = processingRules + "</QTIv2LearningItemProcessing:value>";
                processingRules = processingRules + "</QTIv2LearningItemProcessing:setOutcome>";
                processingRules = processingRules + "<QTIv2LearningItemProcessing:setOutcome only_if= \"false\">";
                processingRules = processingRules + correctConditions;
                processingRules = processingRules + "<QTIv2LearningItemProcessing:value>" + wrongConditions + Strings.GetString(56260);
                processingRules = processingRules + "<itemProcessing:getUrl itemId=\"" + itemId + "\" key=\"url\"/>";
                processingRules = processingRules + "</QTIv2LearningItemProcessing:value>";
                processingRules = processingRules + "</QTIv2LearningItemProcessing:setOutcome>";
            }
            GetFormattedSetting(settingsNode, 379, false, encodeValues);
            // correctList joins with " & " the unencoded answer ids of each answer whose score
            // column holds "true" ignoring case, walking in shuffled order. For example, answers b
            // and c in that order give "idB & idC".
            string correctList = "";
            for (int m = 0; m < answerCount; m++)
            {
                if (GetCell(itemNode, settingsNode, rowIndex, "false", order[m] * columnsPerAnswer + firstColumn).ToLower().Equals("true"))
                {
                    if (correctList.Length > 0)
                        correctList = correctList + " & ";
                    correctList = correctList + GetAnswerId(itemNode, settingsNode, rowIndex, "false", order[m] * columnsPerAnswer + firstColumn + 1, false);
                }
            }
            // maxScore sums the highest maxChoices positive scores: TryParse leaves 0 for bad
            // cells and the array is sorted descending. With scores 2, -1 and 3, maxChoices 2
            // gives 3+2=5 and maxChoices 1 gives 3. The cap on maxChoices keeps p inside the
            // array.
            double maxScore = 0;
            double[] sortedScores = new double[answerCount];
            int n;
            for (n = 0; n < answerCount; n++)
            {
                String cellText = (string)scores[order[n]];
                cellText = cellText.Replace(".", Strings.GetString(7968));
                double.TryParse(cellText, out sortedScores[n]);
            }
            if (sortedScores.Length > 0)
            {
                Array.Sort(sortedScores);
                Array.Reverse(sortedScores);
                for (int p = 0; p < maxChoices; p++)
                {
                    if (sortedScores[p] > 0)
                        maxScore = maxScore + sortedScores[p];
                }
            }
            string summary = "";
            // Each summary line shows a bracketed percentage, then the answer text with markup
            // stripped. The "Marca máxima" heading is added only when more than one choice is
            // allowed.
            if (maxChoices != 1)
                summary = summary + "<b>Marca máxima: </b>";
            try
            {
                for (int q = 0; q < answerCount; q++)
                {
                    double answerScore = 0;
                    try
                    {
                        String answerText = (string)scores[order[q]];
                        answerText = answerText.Replace(".", Strings.GetString(7968));
                        answerScore = double.Parse(answerText);
                    }
                    catch (System.Exception)
                    {
                    }
                    String percent = "0";
                    // For single choice, a positive score is shown as its share of maxScore,
                    // rounded by Math.Round, which rounds halves to even: score 1 of maxScore 8 is
                    // 12.5 and shows 12. Positive scores in multiple choice show "-", and zero or
                    // negative scores show "0".
                    if (answerScore > 0)
                    {
                        if (maxChoices == 1 && maxScore > 0)
                            percent = System.Convert.ToString((Math.Round(((double)answerScore * 100) / maxScore)));
                        else
                            percent = "-";
                    }
                    summary = summary + "<b>[" + percent + "] </b>" + StripMarkup((string)texts[order[q]]) + Strings.GetString(43240) + GetLineBreak() + "<br/>";
                }
            }
            catch (System.Exception)
            {
            }
            // The flags are tested in this order, so bulk wins when several are set. Bulk passes
            // the feedback declaration and response pairs; inline passes the response declaration
            // and processing rules; multiple passes the condition items under a CONDITIONS id;
            // appended passes the summary inside a BL_C or BL_T block chosen by cardinality; the
            // default passes the item body and response pairs. maxScore is passed as text in
            // current-culture format.
            if (IsBulkFormat)
            {
                return BuildWithOptions(itemNode, settingsNode, itemId, fullName, baseName, itemName, conditionKey, itemIndex, feedbackDeclaration, responsePairs, "", feedbackMarkup, emptyBlock, processingOptions, "", maxScore + "", true);
            }
            else if (IsInlineFormat)
            {
                return BuildItemMarkup(itemNode, settingsNode, itemId, fullName, baseName, itemName, conditionKey, itemIndex, responseDeclaration, processingRules, "", feedbackMarkup, emptyBlock, processingOptions, "", maxScore + "", true, false, false);
            }
            else if (IsMultipleFormat)
            {
                return "<itemrule><![CDATA[" + BuildItemMarkup(itemNode, settingsNode, "CONDITIONS" + "_" + maxChoices + "_" + "_CHOICE_DE", fullName, baseName, itemName, conditionKey, itemIndex, conditionItems, "", "", "", "", "", "", maxScore + "", true, false, false);
            }
            else if (IsAppendedOutput)
            {
                return (maxChoices == 1 ? "<learning-block id=\"BL_C\">\n<comment><![CDATA[<p>Correct feedback</p>]]>\n</comment>\n" : "<learning-block id=\"BL_T\">\n<comment><![CDATA[<p>Total feedback</p>]]>\n</comment>\n") + BuildItemMarkup(itemNode, settingsNode, "", fullName, baseName, itemName, conditionKey, itemIndex, summary, "", "", "", "", "", "", maxScore + "", true, false, false);
            }
            else
            {
                return BuildWithOptions(itemNode, settingsNode, itemId, fullName, baseName, itemName, conditionKey, itemIndex, itemBody, responsePairs, "", feedbackMarkup, emptyBlock, processingOptions, "", maxScore + "", true);
            }
        }
    }
}
