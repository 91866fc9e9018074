/*
 * Builds the export markup for one question node whose answers are lettered choices, and adds
 * small helpers that wrap field markup and XSL templates. BuildExportEntry first collects choices
 * from numbered property values and then from qualifying child nodes, lettering them a, b, c
 * across both sources. It shuffles them with the shared rand field and assembles choice, feedback,
 * match-table, response and processing strings. Which of these reach BuildItemMarkup depends on
 * the flags IsBulkFormat, IsInlineFormat, EscapeValues, IsMultipleFormat and IsAppendedOutput,
 * which BuildPageOutput sets from its type argument. BuildScriptWrapper clears the shared item
 * accumulators and emits XSL template text for the same formats.
 */
using System;
using System.Collections;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Xsl;
using Shared;
using Shared.Miscellenous;

namespace Export
{
	public partial class QtiBuilder
	{
		/// <summary>
		/// Returns one item's markup. The identifier comes from an attribute of node and the label
		/// from ExtractNodeValue. rootNode is the same document-level node that BuildPageOutput
		/// reads its settings from.
		/// </summary>
		private string BuildExportEntry(System.Xml.XmlNode node, int index, string prefix) {
			XmlNode rootNode = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
			string identifier = node.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
			string label = ExtractNodeValue(node, rootNode, identifier);

			// BaseTemplate is used as it is unless it is null or a multiple or appended format is
			// active. In those cases the label takes its place, with a string-table suffix added
			// when EscapeValues is set.
			string template = BaseTemplate;
			if (template == null || IsMultipleFormat || IsAppendedOutput)
				template = label + (EscapeValues ? StringTable.StringTable.dRxfdpXGkd(13078) : "");

			// fullPath and basePath both start with prefix and the chosen template; fullPath also
			// carries a separator and the label, and is URL-encoded into the header of the ordered
			// markup below.
			string fullPath = prefix + template + StringTable.StringTable.dRxfdpXGkd(7968) + label;
			string basePath = prefix + template;

			// These four lists stay index-aligned because each choice adds exactly one entry to
			// each of them, so one shuffle index picks matching entries from all four. matches is
			// never shrunk, which keeps the original choice order for the second match-table
			// section.
			ArrayList choices = new ArrayList();
			ArrayList feedback = new ArrayList();
			ArrayList values = new ArrayList();
			ArrayList matches = new ArrayList();
			// count runs across both loops below, so letters continue past the property-based
			// choices: two property values give a and b, and the first qualifying child gets c.
			int count = 0;
			string letters = "";
			string valueList = "";
			string scriptList = "";

			// Reads property 370 values at increasing index until the first null or empty one, so
			// a gap ends the list even if later indexes hold values. Each pass adds the choice
			// markup, its feedback markup and its value twice, and appends the letter plus entries
			// to valueList and scriptList. scriptList takes one NextScriptId per choice.
			for (; GetInheritedValue(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count) != null
				&& GetInheritedValue(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count) != ""; count++) {
				choices.Add(StringTable.StringTable.dRxfdpXGkd(68028) + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(68078)
					+ nMtIrMUTyu(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count, encodeValues)
					+ StringTable.StringTable.dRxfdpXGkd(68228));
				feedback.Add(StringTable.StringTable.dRxfdpXGkd(68028) + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(68362)
					+ mk0I47dgOG(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count, encodeValues)
					+ StringTable.StringTable.dRxfdpXGkd(50076));
				values.Add(gOaIbWxS24(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count, encodeValues));
				matches.Add(gOaIbWxS24(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count, encodeValues));
				// Each letter is followed by a separator, which is trimmed from the end once all
				// choices are in.
				letters = letters + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(43240);
				valueList = valueList + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(51128)
					+ CleanText(GetInheritedRawValue(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count))
					+ StringTable.StringTable.dRxfdpXGkd(9582);
				scriptList = scriptList + StringTable.StringTable.dRxfdpXGkd(68450)
					+ EscapeScriptText(CleanText(GetInheritedRawValue(node, rootNode, 370, StringTable.StringTable.dRxfdpXGkd(7334), count)))
					+ StringTable.StringTable.dRxfdpXGkd(43240) + NextScriptId() + StringTable.StringTable.dRxfdpXGkd(68464);
			}

			// Children count as choices only when their type attribute equals one string-table
			// entry, and the others are skipped without using a letter. The child's body feeds the
			// choice and feedback markup, while RenderChildren supplies the value used for
			// matching. These children add nothing to scriptList.
			XmlNodeList children = node.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(1802)).ChildNodes;
			for (int i = 0; i < children.Count; i++) {
				string childType = children.Item(i).Attributes[StringTable.StringTable.dRxfdpXGkd(1816)].Value;
				if (childType != null && childType == StringTable.StringTable.dRxfdpXGkd(8836)) {
					choices.Add(StringTable.StringTable.dRxfdpXGkd(68028) + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(68476)
						+ RenderNodeBody(children.Item(i)) + StringTable.StringTable.dRxfdpXGkd(68546));
					feedback.Add(StringTable.StringTable.dRxfdpXGkd(68028) + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(68638)
						+ RenderNodeBody(children.Item(i)) + StringTable.StringTable.dRxfdpXGkd(54646));
					values.Add(RenderChildren(children.Item(i)));
					matches.Add(RenderChildren(children.Item(i)));
					letters = letters + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(43240);
					valueList = valueList + (char)(97 + count) + StringTable.StringTable.dRxfdpXGkd(51128)
						+ CleanText(RenderNodeBody(children.Item(i))) + StringTable.StringTable.dRxfdpXGkd(9582);
					count++;
				}
			}

			// TrimEnd treats the separator as a set of characters and strips any run of them from
			// the end, so a, b and c stay joined by separators with none after c.
			letters = letters.TrimEnd(StringTable.StringTable.dRxfdpXGkd(43240).ToCharArray());

			// choices.Count * 9 is written next to the constant 15 in both shuffled and ordered,
			// so four choices give 36. Both headers are built here, before the shuffle loop
			// empties choices.
			string shuffled = StringTable.StringTable.dRxfdpXGkd(60430) + label + StringTable.StringTable.dRxfdpXGkd(68646)
				+ choices.Count * 9 + StringTable.StringTable.dRxfdpXGkd(64112) + 15 + StringTable.StringTable.dRxfdpXGkd(69216);
			string feedbackText = StringTable.StringTable.dRxfdpXGkd(49166) + label + StringTable.StringTable.dRxfdpXGkd(69274);
			string ordered = StringTable.StringTable.dRxfdpXGkd(60430) + label + StringTable.StringTable.dRxfdpXGkd(69392)
				+ EscapeAttribute(HttpUtility.UrlEncode(fullPath).Replace(StringTable.StringTable.dRxfdpXGkd(57716), StringTable.StringTable.dRxfdpXGkd(57722)))
				+ StringTable.StringTable.dRxfdpXGkd(64850) + EscapeAttribute(HttpUtility.UrlEncode(letters))
				+ StringTable.StringTable.dRxfdpXGkd(64880) + choices.Count * 9 + StringTable.StringTable.dRxfdpXGkd(64112)
				+ 15 + StringTable.StringTable.dRxfdpXGkd(69216);
			string matchTable = StringTable.StringTable.dRxfdpXGkd(69882) + label + StringTable.StringTable.dRxfdpXGkd(16856);

			// total is fixed here because choices shrinks by one on every pass. Each pass draws
			// one remaining index with rand.Next, appends that entry to shuffled, feedbackText and
			// ordered, and adds a match-table row lettered A, B, C by position. It then removes
			// the drawn entry from choices, feedback and values. Each choice therefore appears
			// once, and shuffled and ordered get the same sequence.
			int total = choices.Count;
			for (int position = 0; position < total; position++) {
				int pick = rand.Next(choices.Count);
				shuffled += (string)choices[pick];
				feedbackText += (string)feedback[pick];
				matchTable = matchTable + StringTable.StringTable.dRxfdpXGkd(69956) + (char)(65 + position)
					+ StringTable.StringTable.dRxfdpXGkd(51128) + (string)values[pick] + StringTable.StringTable.dRxfdpXGkd(14462);
				// Every entry of matches equal to the drawn value gets the position letter and a
				// separator in front. Once prefixed, an entry no longer equals a raw value, so if
				// two choices share a value both rows get the letter of whichever was drawn first.
				for (int j = 0; j < total; j++) {
					if (values[pick].Equals(matches[j]))
						matches[j] = (char)(65 + position) + StringTable.StringTable.dRxfdpXGkd(51128) + matches[j];
				}
				ordered += (string)choices[pick];
				choices.RemoveAt(pick);
				feedback.RemoveAt(pick);
				values.RemoveAt(pick);
			}

			// Closes the first match-table section and opens a second one with a row per original
			// choice, numbered from 1, each holding the letter-prefixed match built above.
			matchTable += StringTable.StringTable.dRxfdpXGkd(70018);
			matchTable += StringTable.StringTable.dRxfdpXGkd(70090);
			for (int row = 0; row < total; row++) {
				matchTable = matchTable + StringTable.StringTable.dRxfdpXGkd(70160) + (row + 1)
					+ StringTable.StringTable.dRxfdpXGkd(70230) + matches[row] + StringTable.StringTable.dRxfdpXGkd(70358);
			}
			matchTable += StringTable.StringTable.dRxfdpXGkd(61152);
			// Each built string receives its closing entry; shuffled and ordered share the same
			// closing text.
			shuffled += StringTable.StringTable.dRxfdpXGkd(65336);
			feedbackText += StringTable.StringTable.dRxfdpXGkd(52548);
			ordered += StringTable.StringTable.dRxfdpXGkd(65336);
			matchTable += StringTable.StringTable.dRxfdpXGkd(14462);

			// The link is built from ordered, the version whose header carries the encoded path
			// and letter list.
			string link = BuildLinkMarkup(node, rootNode, identifier + StringTable.StringTable.dRxfdpXGkd(70418), StringTable.StringTable.dRxfdpXGkd(2092), ordered);
			string anchor = StringTable.StringTable.dRxfdpXGkd(51632) + identifier + StringTable.StringTable.dRxfdpXGkd(70450);
			string cardinality = StringTable.StringTable.dRxfdpXGkd(70520);
			bool single = true;
			// Only the setting's text is lowercased before the comparison with entry 970. A match
			// declares the alternative cardinality, sets single to false and gives scriptList a
			// different leading entry. Otherwise the default cardinality and leading entry are
			// used.
			if (ReadSettingValue(rootNode, 493, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(970))) {
				cardinality = StringTable.StringTable.dRxfdpXGkd(70576);
				single = false;
				scriptList = StringTable.StringTable.dRxfdpXGkd(49586) + scriptList;
			} else {
				scriptList = StringTable.StringTable.dRxfdpXGkd(56804) + scriptList;
			}

			// responses embeds the identifier, the cardinality, the label, the full letter list
			// and the result of ReadNumericValue.
			string responses = StringTable.StringTable.dRxfdpXGkd(57822) + identifier + StringTable.StringTable.dRxfdpXGkd(57920)
				+ cardinality + StringTable.StringTable.dRxfdpXGkd(57086) + label + StringTable.StringTable.dRxfdpXGkd(57944)
				+ letters + StringTable.StringTable.dRxfdpXGkd(16856) + ReadNumericValue(node, rootNode)
				+ StringTable.StringTable.dRxfdpXGkd(56078);

			// processing holds two similar blocks, each with one entry per position mapping
			// position k+1 to letter k, so three choices give 1 to a, 2 to b and 3 to c. The first
			// block also carries the result of ReadNumericValue, while the second has a fixed
			// entry in that place.
			string processing = StringTable.StringTable.dRxfdpXGkd(52684) + identifier + StringTable.StringTable.dRxfdpXGkd(55692);
			processing += StringTable.StringTable.dRxfdpXGkd(56132);
			for (int k = 0; k < total; k++) {
				processing = processing + StringTable.StringTable.dRxfdpXGkd(53068) + label + StringTable.StringTable.dRxfdpXGkd(70606)
					+ (k + 1) + StringTable.StringTable.dRxfdpXGkd(70628) + (char)(97 + k) + StringTable.StringTable.dRxfdpXGkd(53114);
			}
			processing += StringTable.StringTable.dRxfdpXGkd(66340);
			processing = processing + StringTable.StringTable.dRxfdpXGkd(53732) + identifier + StringTable.StringTable.dRxfdpXGkd(54080)
				+ ReadNumericValue(node, rootNode) + StringTable.StringTable.dRxfdpXGkd(53320);
			processing = processing + StringTable.StringTable.dRxfdpXGkd(66390) + identifier + StringTable.StringTable.dRxfdpXGkd(19268);
			processing += StringTable.StringTable.dRxfdpXGkd(19634);
			processing += StringTable.StringTable.dRxfdpXGkd(56502);
			for (int k = 0; k < total; k++) {
				processing = processing + StringTable.StringTable.dRxfdpXGkd(53068) + label + StringTable.StringTable.dRxfdpXGkd(70606)
					+ (k + 1) + StringTable.StringTable.dRxfdpXGkd(70628) + (char)(97 + k) + StringTable.StringTable.dRxfdpXGkd(53114);
			}
			processing += StringTable.StringTable.dRxfdpXGkd(66470);
			processing = processing + StringTable.StringTable.dRxfdpXGkd(53732) + identifier + StringTable.StringTable.dRxfdpXGkd(66532);
			processing = processing + StringTable.StringTable.dRxfdpXGkd(66590) + identifier + StringTable.StringTable.dRxfdpXGkd(19268);
			processing += StringTable.StringTable.dRxfdpXGkd(19634);

			// The format decides which strings are passed. Bulk gets matchTable and responses,
			// inline with EscapeValues gets no content strings, and plain inline gets feedbackText
			// and processing. Multiple gets valueList and appended gets scriptList, both with an
			// empty identifier and a leading entry, and the default gets shuffled and responses.
			// The inline-with-EscapeValues check must stay ahead of plain inline.
			if (IsBulkFormat)
				return BuildItemMarkup(node, rootNode, identifier, basePath, template, label, fullPath, index, matchTable, responses, "", link, "", anchor, "", ReadNumericValue(node, rootNode), single, true, false);
			if (IsInlineFormat && EscapeValues)
				return BuildItemMarkup(node, rootNode, identifier, basePath, template, label, fullPath, index, "", "", "", link, "", anchor, "", ReadNumericValue(node, rootNode), single, false, false);
			if (IsInlineFormat)
				return BuildItemMarkup(node, rootNode, identifier, basePath, template, label, fullPath, index, feedbackText, processing, "", link, "", anchor, "", ReadNumericValue(node, rootNode), single, false, false);
			if (IsMultipleFormat)
				return StringTable.StringTable.dRxfdpXGkd(70656) + BuildItemMarkup(node, rootNode, "", basePath, template, label, fullPath, index, valueList, "", "", "", "", "", "", ReadNumericValue(node, rootNode), single, false, false);
			if (IsAppendedOutput)
				return StringTable.StringTable.dRxfdpXGkd(70682) + BuildItemMarkup(node, rootNode, "", basePath, template, label, fullPath, index, scriptList, "", "", "", "", "", "", ReadNumericValue(node, rootNode), single, false, false);
			return BuildItemMarkup(node, rootNode, identifier, basePath, template, label, fullPath, index, shuffled, responses, "", link, "", anchor, "", ReadNumericValue(node, rootNode), single, true, false);
		}

		/// <summary>
		/// Delegates to BuildExportMarkup with the fixed arguments 1, 3 and 368 and the literal
		/// "MultipleChoice".
		/// </summary>
		private string RenderTextField(System.Xml.XmlNode node, int index, string prefix) {
			return BuildExportMarkup(node, index, 1, 3, 368, "MultipleChoice", prefix);
		}

		/// <summary>
		/// Delegates to BuildExportMarkup with 1, 3 and 369 and the literal "MatchMatrix".
		/// </summary>
		private string RenderDateField(System.Xml.XmlNode node, int index, string prefix) {
			return BuildExportMarkup(node, index, 1, 3, 369, "MatchMatrix", prefix);
		}

		/// <summary>
		/// Delegates to BuildResultsTable with 1, 3 and 417; no type name is passed.
		/// </summary>
		private string RenderListField(System.Xml.XmlNode node, int index, string prefix) {
			return BuildResultsTable(node, index, 1, 3, 417, prefix);
		}


		/// <summary>
		/// Delegates to BuildExportMarkup with 1, 3 and 367 and the literal "MatchMatrix".
		/// </summary>
		private string RenderNumberField(System.Xml.XmlNode node, int index, string prefix) {
			return BuildExportMarkup(node, index, 1, 3, 367, "MatchMatrix", prefix);
		}

		/// <summary>
		/// Clears the shared item accumulators, replaces SeenIdentifiers with a new empty list and
		/// sets FeedbackMarkup to an XSL template matching elementName. The return value depends on
		/// the format. Bulk, multiple and appended return empty text, inline returns a named
		/// template that only applies templates, and the default returns a named template that also
		/// carries content and the childPath loop.
		/// </summary>
		private string BuildScriptWrapper(string elementName, string childPath) {
            ItemMarkup = "";
            ResponseMarkup = "";
            ResponseValues = "";
            FeedbackMarkup = "";
            FeedbackScript = "";
            AnswerMarkup = "";
            RetryCount = 0;

            SeenIdentifiers = new ArrayList();

            // content joins footerText and bodyText, both set in BuildPageOutput, with two
            // optional placeholder elements chosen by hasPendingItems and appendSpacer.
            string content = footerText + (hasPendingItems ? "<target_namespace_assumed/>" : "") + (appendSpacer ? "<namespace_qualification_omitted/>" : "") + bodyText;
            // Each double quote gets a backslash and each ampersand becomes &amp; before content
            // goes into the templates.
            content = content.Replace("\"", "\\\"").Replace("&", "&amp;");

            // FeedbackMarkup was emptied above, so this += leaves exactly one template. The
            // for-each wrapper appears only when childPath is not empty.
            FeedbackMarkup += "<xsl:template match=\"" + elementName + "\"" + ">" +
                "<xsl:element name=\"" + elementName + "\">" +
                content +
                (childPath == "" ? "" : "<xsl:for-each select=\"" + childPath + "\">" + "<xsl:apply-templates select=\".\"/>" + "</xsl:for-each>") +
                "</xsl:element></xsl:template>";

            // Bulk output returns here with FeedbackMarkup already set and hasPendingItems left as
            // it was.
            if (IsBulkFormat)
                return "";

            // The inline named template leaves out both content and the childPath loop.
            if (IsInlineFormat) {

                string callTemplate;

                    callTemplate = "<xsl:template name=\"" + elementName + "\">" +
                            "<xsl:apply-templates select=\"" + elementName + "\">" +
                            "</xsl:apply-templates></xsl:template>";
                return callTemplate;
            }
            if (IsMultipleFormat || IsAppendedOutput)
                return "";


            // Only this default path in the method clears hasPendingItems; the earlier returns
            // leave it unchanged.
            string template = "<xsl:template name=\"" + elementName + "\">" +
                "<xsl:apply-templates select=\"" + elementName + "\"/>" +
                content +
                (childPath == "" ? "" : "<xsl:for-each select=\"" + childPath + "\">" + "<xsl:apply-templates select=\".\"/>" + "</xsl:for-each>") +
                "</xsl:template>";

            hasPendingItems = false;
            return template;
		}
	}
}
