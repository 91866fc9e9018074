/*
 * Produces the text-entry and matching parts of exported item markup by joining literal tags with
 * fragments fetched from StringTable. BuildCommandText builds the markup for one blank in a
 * question text. It places the blank at the text's longest run of underscores when there is one,
 * and after the text otherwise. FormatNodeValue, FormatNodeOutput and BuildShuffledNode each read
 * the "variables" element of xmlDocument and an item node, and derive the correct-answer strings
 * the same way. They then pass a format-specific interaction string to BuildItemMarkup or
 * BuildItemMarkupCore. The format flags are tested one after another, and the first one that is
 * set picks the output; EscapeValues and encodeValues further change the strings.
 */
using System;
using System.Text;
using System.Collections;
using System.Xml;
using System.Web.Services;
using System.Management;

namespace Export
{
	#region QtiBuilder
	public partial class QtiBuilder
	{
		#region Methods

        /// <summary>
        /// Returns one string for the blank. When the text has underscores, the longest run is
        /// measured and removed, the text before and after it surrounds the field, and the expected
        /// length is twice the run length. Without underscores, the whole text precedes the field
        /// and the expectedLength argument is used. asComment is checked before every format flag.
        /// </summary>
        private string BuildCommandText(string prefix, string responseIdentifier, string firstValue, string secondValue, string thirdValue, string text, bool asComment, string commentIdentifier, int expectedLength)
        {
            if (text.IndexOf("_") != -1)
            {
                int count = 0;
                int currCount = 0;
                int length = 0;
                int currStart = 0;
                bool startCounting = false;
                // The loop runs one step past the last character so that a run ending the text is
                // still closed in the else branch; for "ab__", the run of 2 starting at index 2 is
                // recorded when i is 4.
                for (int i = 0; i < text.Length + 1; i++)
                {
                    if (i < text.Length && ((char)text[i]).Equals('_'))
                    {
                        if (!startCounting)
                        {
                            startCounting = true;
                            count = i;
                            currCount = 0;
                        }
                        currCount++;
                    }
                    else
                    {
                        if (startCounting)
                        {
                            // Strict < keeps the earliest of equally long runs, so in "__x__" the
                            // blank replaces the first pair.
                            if (length < currCount)
                            {
                                length = currCount;
                                currStart = count;
                            }
                            startCounting = false;
                        }
                    }
                }
                // For "a__b___c", the runs are 2 at index 1 and 3 at index 4, so answerStart is
                // "a__b", answerEnd is "c", and the field gets expectedLength 6.
                string answerStart = text.Substring(0, currStart);
                string answerEnd = text.Substring(currStart + length, text.Length - (currStart + length));

                // In comment form, the comment identifier comes before the text preceding the
                // blank; the branch for text without underscores puts the text first instead.
                if (asComment)
                {
                    return "<p>" + commentIdentifier + StringTable.GetString(58460) + answerStart + StringTable.GetString(58588) + firstValue
                        + StringTable.GetString(58672) + length * 2 + StringTable.GetString(21136) + secondValue + StringTable.GetString(21166)
                        + thirdValue + StringTable.GetString(58718) + answerEnd + "</p>";
                }

                // The blank becomes exactly as many spaces as it had underscores, so "a__b" is
                // written as "a  b" between the bulk fragments.
                if (IsBulkFormat)
                {
                    string spaces = "";
                    for (int i = 0; i < length; i++)
                    {
                        spaces += " ";
                    }
                    return StringTable.GetString(58816) + prefix + answerStart + spaces + answerEnd + StringTable.GetString(23128);
                }

                if (IsInlineFormat)
                {
                    // With EscapeValues, the textEntryInteraction element is written literally
                    // with base 10 and expectedLength; otherwise StringTable fragments surround it
                    // and responseIdentifier appears twice.
                    if (EscapeValues)
                    {
                        return "<p>" + prefix + answerStart + "<textEntryInteraction responseIdentifier=\""
                            + responseIdentifier + "\" base=\"10\" expectedLength=\"" + length * 2 + StringTable.GetString(21166)
                            + thirdValue + StringTable.GetString(59066) + answerEnd + "</p>";
                    }
                    return "<p>" + prefix + StringTable.GetString(59302) + answerStart + StringTable.GetString(59326)
                        + responseIdentifier + "\" base=\"10\" expectedLength=\"" + length * 2 + StringTable.GetString(21166)
                        + thirdValue + StringTable.GetString(59414) + responseIdentifier + StringTable.GetString(59468) + answerEnd + "</p>";
                }

                // Appended output keeps only the expected length and drops the text, prefix and
                // identifiers.
                if (IsAppendedOutput)
                {
                    return StringTable.GetString(59614) + length * 2 + StringTable.GetString(56864);
                }

                return "<p>" + prefix + StringTable.GetString(59640) + answerStart + StringTable.GetString(59326) + responseIdentifier
                    + StringTable.GetString(59724) + length * 2 + StringTable.GetString(59864) + secondValue + StringTable.GetString(21166)
                    + thirdValue + StringTable.GetString(59414) + responseIdentifier + StringTable.GetString(59468) + answerEnd + "</p>";
            }
            // With no underscores there is no measured run, so the caller's expectedLength sizes
            // the field and the whole text comes first.
            if (asComment)
            {
                return "<p>" + text + StringTable.GetString(58460) + commentIdentifier + StringTable.GetString(58588) + firstValue
                    + StringTable.GetString(58672) + expectedLength + StringTable.GetString(21136) + secondValue + StringTable.GetString(21166)
                    + thirdValue + StringTable.GetString(26024);
            }
            if (IsBulkFormat)
            {
                return StringTable.GetString(59896) + text + StringTable.GetString(59958) + prefix + StringTable.GetString(60026);
            }
            if (IsInlineFormat)
            {
                if (EscapeValues)
                {
                    return "<p>" + text + prefix + StringTable.GetString(60126) + responseIdentifier + "\" base=\"10\" expectedLength=\""
                        + expectedLength + StringTable.GetString(21166) + thirdValue + StringTable.GetString(60226);
                }

                return "<p>" + text + StringTable.GetString(59302) + prefix + StringTable.GetString(59326) + responseIdentifier
                    + "\" base=\"10\" expectedLength=\"" + expectedLength + StringTable.GetString(21166) + thirdValue
                    + StringTable.GetString(59414) + responseIdentifier + StringTable.GetString(60364);
            }
            if (IsAppendedOutput)
            {
                return StringTable.GetString(59614) + expectedLength + StringTable.GetString(56864);
            }

            return "<p>" + text + StringTable.GetString(58460) + prefix + StringTable.GetString(59326) + responseIdentifier
                + StringTable.GetString(59724) + expectedLength + StringTable.GetString(59864) + secondValue + StringTable.GetString(21166)
                + thirdValue + StringTable.GetString(59414) + responseIdentifier + StringTable.GetString(60364);
        }


        /// <summary>
        /// Builds one item whose answer is typed in. It combines the answer value from
        /// ExtractNodeValue, an expected length, and one entry string per output format. The first
        /// matching format flag chooses which entry string goes to BuildItemMarkup, along with the
        /// score from ReadNumericValue.
        /// </summary>
        private string FormatNodeValue(XmlNode node, int index, string prefix)
        {
            XmlNode variableDocument = xmlDocument.DocumentElement.SelectSingleNode("variables");
            // A node without an id or variableKey attribute makes these lookups throw a
            // NullReferenceException.
            string id = node.Attributes["id"].Value;
            string variableKey = node.Attributes.GetNamedItem("variableKey").Value;

            string varValue = ExtractNodeValue(node, variableDocument, id);
            // BaseTemplate is the answer unless it is null or a multiple or appended format is
            // set; then the extracted value is used, with a trailing space when EscapeValues is
            // on. For prefix "Q1 ", value "42", EscapeValues off and no template, pfalse is "Q1
            // 42" and ptrue is "Q1 42; 42".
            string correctAnswer = BaseTemplate;
            if (correctAnswer == null || IsMultipleFormat || IsAppendedOutput)
            {
                correctAnswer = varValue + (EscapeValues ? " " : "");
            }
            string ptrue = prefix + correctAnswer + "; " + varValue;
            string pfalse = prefix + correctAnswer;

            string firstValue = GetVariableValue(variableDocument, 362, false, StringTable.GetString(7334), 0);
            string secondValue = GetVariableValue(variableDocument, 362, false, StringTable.GetString(7334), 1);
            // The expected length stays 8 when the variable is missing or not an integer, because
            // every exception from the lookup or int.Parse is swallowed; the same value sizes
            // textEntry, inlineEntry, appendedEntry and the number of boxes.
            int length = 8;
            try
            {
                length = int.Parse(GetNodeVariable(node, variableDocument, 424, StringTable.GetString(7334), 0, false));
            }
            catch (Exception)
            {
            }

            string textEntry = StringTable.GetString(60430) + varValue + StringTable.GetString(60476) + length
                + StringTable.GetString(21136) + firstValue + StringTable.GetString(21166) + secondValue
                + StringTable.GetString(59414) + varValue + StringTable.GetString(60364);
            string inlineEntry = "";
            if (EscapeValues)
            {
                inlineEntry = StringTable.GetString(60574) + varValue + StringTable.GetString(60632) + length
                    + StringTable.GetString(21166) + secondValue + StringTable.GetString(60704);
            }
            else
            {
                inlineEntry = StringTable.GetString(60430) + varValue + StringTable.GetString(60632) + length
                    + StringTable.GetString(21166) + secondValue + StringTable.GetString(59414) + varValue + StringTable.GetString(60364);
            }
            string extendedEntry = StringTable.GetString(60850);
            string appendedEntry = StringTable.GetString(60862) + length + StringTable.GetString(60884);
            string boxes = "";
            // One box fragment is added per expected character: length 8 gives 8 copies, and zero
            // or a negative length gives none.
            for (int i = 0; i < length; i++)
            {
                boxes += StringTable.GetString(60952);
            }
            string boxedEntry = StringTable.GetString(61044) + boxes + StringTable.GetString(61152);
            string paragraphText = GetVariableText(variableDocument, 425, false, encodeValues);
            string paragraph = "<p>" + paragraphText + "</p>";

            // Shuffling is on by default and is turned off only when the lowercased variable
            // equals a StringTable value; a failed lookup leaves it on. Only the bulk and default
            // branches pass it on.
            bool shuffle = true;
            try
            {
                shuffle = !GetVariableValue(variableDocument, 501, false, StringTable.GetString(7334), 0).ToLower().Equals(StringTable.GetString(970));
            }
            catch (Exception)
            {
            }

            // The multiple and appended formats pass an empty identifier and prepend a fixed
            // fragment; only the default branch also passes the paragraph text.
            if (IsBulkFormat)
            {
                return BuildItemMarkup(node, variableDocument, id, pfalse, correctAnswer, varValue, ptrue, index, boxedEntry, "", "", "", "", "", "", ReadNumericValue(node, variableDocument), false, shuffle, false);
            }
            if (IsInlineFormat)
            {
                return BuildItemMarkup(node, variableDocument, id, pfalse, correctAnswer, varValue, ptrue, index, inlineEntry, "", "", "", "", "", "", ReadNumericValue(node, variableDocument), false, false, false);
            }
            if (IsMultipleFormat)
            {
                return StringTable.GetString(61184) + BuildItemMarkup(node, variableDocument, "", pfalse, correctAnswer, varValue, ptrue, index, extendedEntry, "", "", "", "", "", "", ReadNumericValue(node, variableDocument), false, false, false);
            }
            if (IsAppendedOutput)
            {
                return StringTable.GetString(61206) + BuildItemMarkup(node, variableDocument, "", pfalse, correctAnswer, varValue, ptrue, index, appendedEntry, "", "", "", "", "", "", ReadNumericValue(node, variableDocument), false, false, false);
            }
            return BuildItemMarkup(node, variableDocument, id, pfalse, correctAnswer, varValue, ptrue, index, textEntry, "", paragraph, "", "", "", "", ReadNumericValue(node, variableDocument), false, shuffle, false);
        }


        /// <summary>
        /// Derives the answer the same way as FormatNodeValue but builds no entry string.
        /// BuildItemMarkupCore receives a fixed StringTable score fragment instead of
        /// ReadNumericValue, plus a final true argument.
        /// </summary>
        private string FormatNodeOutput(XmlNode node, int index, string prefix)
        {
            XmlNode variableDocument = xmlDocument.DocumentElement.SelectSingleNode("variables");
            string id = node.Attributes["id"].Value;
            string varValue = ExtractNodeValue(node, variableDocument, id);
            string correctAnswer = BaseTemplate;
            if (correctAnswer == null || IsMultipleFormat || IsAppendedOutput)
            {
                correctAnswer = varValue + (EscapeValues ? " " : "");
            }
            string ptrue = prefix + correctAnswer + "; " + varValue;
            string pfalse = prefix + correctAnswer;

            if (IsMultipleFormat)
            {
                return StringTable.GetString(61242) + BuildItemMarkupCore(node, variableDocument, "", pfalse, correctAnswer, varValue, ptrue, index, "", "", "", "", "", "", "", StringTable.GetString(20160), false, false, false, true);
            }

            if (IsAppendedOutput)
            {
                string markup = BuildItemMarkupCore(node, variableDocument, "", pfalse, correctAnswer, varValue, ptrue, index, "", "", "", "", "", "", "", StringTable.GetString(20160), false, false, false, true);
                // For appended output, the prefix fragment depends on whether the built markup
                // already contains a given StringTable fragment.
                if (markup.Contains(StringTable.GetString(45210)))
                {
                    return StringTable.GetString(61266) + markup;
                }
                return StringTable.GetString(61304) + markup;
            }

            return BuildItemMarkupCore(node, variableDocument, id, pfalse, correctAnswer, varValue, ptrue, index, "", "", "", "", "", "", "", StringTable.GetString(20160), false, false, false, true);
        }

        /// <summary>
        /// Builds a matching item from the declaration under key 365, whose even entries are shown
        /// as options and odd entries as results. The options are shuffled once, and each variant
        /// row lists all of them with letter labels. The rows go to BuildItemMarkup with its first
        /// flag set.
        /// </summary>
        private string BuildShuffledNode(XmlNode node, int index, string prefix)
        {
            XmlNode variableDocument = xmlDocument.DocumentElement.SelectSingleNode("variables");
            string id = node.Attributes["id"].Value;
            string variableKey = node.Attributes.GetNamedItem("variableKey").Value;
            string varValue = ExtractNodeValue(node, variableDocument, id);
            string correctAnswer = BaseTemplate;
            if (correctAnswer == null || IsMultipleFormat || IsAppendedOutput)
            {
                correctAnswer = varValue + (EscapeValues ? " " : "");
            }
            string ptrue = prefix + correctAnswer + "; " + varValue;
            string pfalse = prefix + correctAnswer;

            int declarationKey = 365;
            string mcDecl = GetVariableDeclaration(node, variableDocument, declarationKey);
            // Pairs are counted by halving the number of ';'-separated pieces with integer
            // division: "x;1;y;2" gives 2 variants, an unpaired trailing piece is ignored, and an
            // empty declaration gives 0 variants and no rows.
            int variants = mcDecl.Split(';').Length / 2;
            string results = "";
            ArrayList originalMc = new ArrayList();
            ArrayList mc = new ArrayList();
            ArrayList resList = new ArrayList();
            ArrayList adefs = new ArrayList();

            for (int i = 0; i < variants; i++)
            {
                // rand.Next(Count + 1) picks any slot from 0 to Count. The option and its letter
                // ((char)(97 + i), so 'a', 'b', 'c' in declaration order) are inserted at the same
                // slot, which keeps originalMc and adefs aligned while their order is randomised.
                int random = rand.Next(originalMc.Count + 1);
                originalMc.Insert(random, GetDeclarationEntry(node, variableDocument, declarationKey, StringTable.GetString(7334), i * 2, encodeValues));
                adefs.Insert(random, (char)(97 + i));
                mc.Add(GetDeclarationEntry(node, variableDocument, declarationKey, StringTable.GetString(7334), i * 2, encodeValues));
                resList.Add(GetDeclarationEntry(node, variableDocument, declarationKey, StringTable.GetString(7334), i * 2 + 1, encodeValues));
            }

            // Adds one row per variant, in declaration order. Each row's identifier is varValue
            // followed by the variant number (for value "m", that gives "m0" and "m1"). The row
            // lists every shuffled option with its letter and ends with that variant's own result
            // from resList.
            for (int i = 0; i < variants; i++)
            {
                UpdateVariableState(variableDocument, 230, true);
                results = results + StringTable.GetString(61342) + varValue + i + StringTable.GetString(16618);
                results += StringTable.GetString(61462);
                for (int j = 0; j < variants; j++)
                {
                    results = results + StringTable.GetString(61526) + adefs[j] + StringTable.GetString(16856) + originalMc[j] + StringTable.GetString(61604);
                }
                results += StringTable.GetString(61674);
                results += StringTable.GetString(61740);
                results = results + StringTable.GetString(61792) + resList[i] + StringTable.GetString(61888);
            }

            string resultsQ = StringTable.GetString(52684) + id + StringTable.GetString(55692);
            for (int i = 0; i < variants; i++)
            {
                resultsQ += StringTable.GetString(61984);
                resultsQ = resultsQ + StringTable.GetString(53068) + varValue + i + StringTable.GetString(16856) + ((char)(97 + i)) + StringTable.GetString(47228);
                resultsQ = resultsQ + StringTable.GetString(55764) + id + StringTable.GetString(53286)
                    + double.Parse(ReadNumericValue(node, variableDocument)) / variants + StringTable.GetString(62088);
            }

            // The rows are passed on as the interaction string, with the first of the three
            // trailing flags true and shuffling false.
            return BuildItemMarkup(node, variableDocument, id, pfalse, correctAnswer, varValue, ptrue, index, results, "", "", "", "", "", "", ReadNumericValue(node, variableDocument), true, false, false);
        }
		#endregion Methods
	}
	#endregion QtiBuilder
}
