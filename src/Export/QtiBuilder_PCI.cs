/*
 * Builds the QTI markup for a table-match question from its XML node. Left/right entry pairs come
 * first from the tool-type data and then from paired TABGroup children, and each pair is numbered
 * by a running column index. When a row limit is configured, rows are picked at random to be fixed
 * as pre-answered. The right side is then shuffled with the shared rand field, and the left rows
 * are matched to the shuffled right entries by letter. Several alternative bodies and
 * response-processing strings are assembled, and the output-mode flags choose which of them are
 * passed to BuildItemMarkup.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using Shared.Miscellenous;
using Strings = StringTable.StringTable;
namespace Export
{
	public partial class QtiBuilder
	{
		#region Tools
		/// <summary>
		/// qti pci table match
		/// </summary>
		private string QtiPciTableMatch(XmlNode node, int index, string questionIdent)
		{
			#region Get Question Info
			// The tool-type section is read once from the document root and passed to every value
			// lookup below, so each lookup resolves against the same data.
			XmlNode nodeToolType = this.xmlDocument.DocumentElement.SelectSingleNode("./ToolTypeData");						/* tooltype xml data */
			string strToolTypeCategoryID = node.Attributes["ToolTypeCategoryID"].Value;		/* tooltypecategoryid */

			string strResponseFormatID = node.Attributes.GetNamedItem("ResponseFormatID").Value;
			string strUniqueID = this.ExtractNodeValue(node, nodeToolType, strToolTypeCategoryID);

			// BaseTemplate is used unless it is null or the multiple or appended mode is active,
			// in which case the unique ID is used, with a suffix added when EscapeValues is set.
			string strQustionIdentifier = this.BaseTemplate;
			if (strQustionIdentifier == null || this.IsMultipleFormat || this.IsAppendedOutput)
			{
				strQustionIdentifier = strUniqueID + (EscapeValues ? "_PCI" : "");
			}

			string strFileResourceID = questionIdent + strQustionIdentifier + Strings.GetString(7968) + strUniqueID;
			string strResponseIdentifier = questionIdent + strQustionIdentifier;

			int nToolTypeCategortyID_TableMatch = 365;
			string strPairList = this.QtiGetTableMatchPairs(node, nodeToolType, nToolTypeCategortyID_TableMatch);
			#endregion

			// The pair list holds left and right entries alternating, so four parts such as
			// "a;b;c;d" make two rows: entry 0 on the left and entry 1 on the right, then entries
			// 2 and 3.
			int nLeftElementCount = strPairList.Split(';').Length / 2;
			ArrayList alLeftLabels = new ArrayList();		// left row labels
			ArrayList alLeftResponses = new ArrayList();	// left response entries
			ArrayList alLeftValues = new ArrayList();		// left scoring values
			ArrayList alRightLabels = new ArrayList();		// right row labels
			ArrayList alRightResponses = new ArrayList();	// right response entries
			ArrayList alRightValues = new ArrayList();		// right values
			ArrayList alRightKeys = new ArrayList();		// right values, later replaced by their letters

			string strRowIDs = "";
			string strPreviewRows = "";
			string strAnswerText = "";
			string strLeftAnswers = "";
			string strRightAnswers = "";
			int nColumnIndex = 0;

			// Each row pulls the even entry (i * 2) for the left side and the odd entry (i * 2 +
			// 1) for the right side, building label, response and value fragments for both at the
			// same column index.
			for (int i = 0; i < nLeftElementCount; i++)
			{
				alLeftLabels.Add(Strings.GetString(62146)
					+ nColumnIndex.ToString(Strings.GetString(62208))
					+ Strings.GetString(62216)
					+ this.QtiGetRowText(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2, this.encodeValues)
					+ Strings.GetString(62392));
				alLeftResponses.Add(Strings.GetString(62552)
					+ nColumnIndex.ToString(Strings.GetString(62208))
					+ Strings.GetString(62614)
					+ this.QtiGetOptionText(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2, this.encodeValues)
					+ Strings.GetString(50076));
				alLeftValues.Add(Strings.GetString(62760)
					+ (nColumnIndex + 1)
					+ Strings.GetString(51128)
					+ this.Get_XMLValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2, this.encodeValues)
					+ Strings.GetString(62852));
				alRightLabels.Add(Strings.GetString(62878)
					+ nColumnIndex.ToString(Strings.GetString(62208))
					+ Strings.GetString(62216)
					+ this.QtiGetRowText(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2 + 1, this.encodeValues)
					+ Strings.GetString(62392));
				alRightResponses.Add(Strings.GetString(62938)
					+ nColumnIndex.ToString(Strings.GetString(62208))
					+ Strings.GetString(62998)
					+ this.QtiGetOptionText(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2 + 1, this.encodeValues)
					+ Strings.GetString(50076));
				// The same right value goes into two lists: alRightValues is drained by the
				// shuffle below, while alRightKeys keeps row order so each row's letter can be
				// written back into it.
				alRightValues.Add(this.Get_XMLValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2 + 1, this.encodeValues));
				alRightKeys.Add(this.Get_XMLValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2 + 1, this.encodeValues));

				strRowIDs += Strings.GetString(63116)
					+ nColumnIndex.ToString(Strings.GetString(62208))
					+ Strings.GetString(63132)
					+ nColumnIndex.ToString(Strings.GetString(62208))
					+ ",";
				// Preview rows are lettered from the column index, so index 0 gives 'a' and index
				// 1 gives 'b'.
				strPreviewRows += (Char)(97 + nColumnIndex)
					+ Strings.GetString(51128)
					+ this.LangConvert(this.QtiGetRawValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2)).Replace(Strings.GetString(13292), Strings.GetString(1748))
					+ Strings.GetString(54688)
					+ this.LangConvert(this.QtiGetRawValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2 + 1)).Replace(Strings.GetString(13292), Strings.GetString(1748))
					+ Strings.GetString(9582);
				strLeftAnswers += Strings.GetString(63148)
					+ (i + 1)
					+ ","
					+ this.EncodeAnswerText(this.LangConvert(this.QtiGetRawValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2)))
					+ ","
					+ this.GetScoreText()
					+ Strings.GetString(9582);
				strRightAnswers += Strings.GetString(63166)
					+ (i + 1)
					+ ","
					+ this.EncodeAnswerText(this.LangConvert(this.QtiGetRawValue(node, nodeToolType, nToolTypeCategortyID_TableMatch, Strings.GetString(7334), i * 2 + 1)))
					+ ","
					+ this.GetScoreText()
					+ Strings.GetString(9582);
				nColumnIndex++;
			}
			strAnswerText = strAnswerText + strLeftAnswers + strRightAnswers;

			// TABGroup children extend the table after the pair-list rows, and nColumnIndex
			// continues from where the first loop stopped. The node must have a TABGroup child, or
			// reading ChildNodes on the null result throws.
			XmlNodeList tabNodes = node.SelectSingleNode("./TABGroup").ChildNodes;
			// The count is rounded down to an even number, so 5 children process only 4 and the
			// last unpaired child is skipped.
			for (int i = 0; i < tabNodes.Count / 2 * 2; i++)
			{
				string strTextBoxType = tabNodes.Item(i).Attributes["ColumnType"].Value;
				// Only "TextLeft" columns add entries. Any other column type is skipped but still
				// takes up its even or odd position.
				switch (strTextBoxType)
				{
					case "TextLeft":
						{
							// Even positions add to the left lists and odd positions add to the
							// right lists, which pairs node 0 with node 1, node 2 with node 3, and
							// so on.
							if (i % 2 == 0)
							{
								alLeftLabels.Add(Strings.GetString(62146)
									+ nColumnIndex.ToString(Strings.GetString(62208))
									+ Strings.GetString(63182)
									+ this.RenderNodeBody(tabNodes.Item(i))
									+ Strings.GetString(63278));
								alLeftResponses.Add(Strings.GetString(62552)
									+ nColumnIndex.ToString(Strings.GetString(62208))
									+ Strings.GetString(63396)
									+ this.RenderNodeBody(tabNodes.Item(i))
									+ Strings.GetString(54646));
								alLeftValues.Add(Strings.GetString(62760)
									+ (nColumnIndex + 1)
									+ Strings.GetString(51128)
									+ this.RenderChildren(tabNodes.Item(i))
									+ Strings.GetString(62852));
								strRowIDs += Strings.GetString(63116)
									+ nColumnIndex.ToString(Strings.GetString(62208))
									+ Strings.GetString(63132)
									+ nColumnIndex.ToString(Strings.GetString(62208))
									+ ",";
							}
							if (i % 2 == 1)
							{
								alRightLabels.Add(Strings.GetString(62878)
									+ nColumnIndex.ToString(Strings.GetString(62208))
									+ Strings.GetString(63182)
									+ this.RenderNodeBody(tabNodes.Item(i))
									+ Strings.GetString(63278));
								alRightResponses.Add(Strings.GetString(62938)
									+ nColumnIndex.ToString(Strings.GetString(62208))
									+ Strings.GetString(63462)
									+ this.RenderNodeBody(tabNodes.Item(i))
									+ Strings.GetString(54646));
								alRightValues.Add(this.RenderChildren(tabNodes.Item(i)));
								alRightKeys.Add(this.RenderChildren(tabNodes.Item(i)));
								// The column index advances only after the right half, so both
								// halves of a TAB pair share one index.
								nColumnIndex++;
							}
							break;
						}
				}
			}

			// Every ID above is appended with a trailing comma, and this removes only the last
			// one.
			strRowIDs = strRowIDs.TrimEnd(',');

			// number of rows to be answered
			int nRightLabelCount = alRightLabels.Count;
			// An optional limit on how many rows must be answered. If the flag is not "true", or
			// reading or parsing the count throws, every right label stays answerable. A larger
			// count is capped at the number of right labels.
			try
			{
				bool valueIsPresent = false;
				valueIsPresent = this.Get_XMLValue(node, nodeToolType, 556, Strings.GetString(7334), 0, false).ToLower().Equals("true");
				if (valueIsPresent)
				{
					nRightLabelCount = System.Convert.ToInt32(this.Get_XMLValue(node, nodeToolType, 556, Strings.GetString(7334), 1, false));
					if (nRightLabelCount > alRightLabels.Count)
						nRightLabelCount = alRightLabels.Count;
				}
			}
			catch (System.Exception)
			{
			}

			// Start with every row index, then remove indices at random until only nAns remain.
			// For example, 5 rows with 3 to answer gives nAns = 2, and the survivors, such as {1,
			// 4}, stay in ascending order.
			ArrayList alAnsType = new ArrayList();
			for (int i = 0; i < alRightLabels.Count; i++)
			{
				alAnsType.Add(i);
			}
			int nAns = alAnsType.Count - nRightLabelCount;
			while (alAnsType.Count > nAns)
			{
				alAnsType.RemoveAt(rand.Next(alAnsType.Count));
			}
			// The surviving indices become fixed rows. Walking backwards removes the higher index
			// first, so later RemoveAt calls at lower positions are not shifted.
			for (int i = nAns - 1; i >= 0; i--)
			{
				int j = (int)alAnsType[i];
				string strLeftLabel = (string)alLeftLabels[j];
				alLeftLabels.Remove(strLeftLabel);
				// The label is swapped for a copy carrying fixed='yes' at the same position, so
				// fixed rows are still rendered but marked.
				alLeftLabels.Insert(j, strLeftLabel.Replace("<response_label", "<response_label fixed='yes'"));

				string strRightLabel = (string)alRightLabels[j];
				alRightLabels.Remove(strRightLabel);
				alRightLabels.Insert(j, strRightLabel.Replace("<response_label", "<response_label fixed='yes'"));
				// A fixed row's response, value and key entries are dropped, so from here these
				// lists hold only answerable rows, nRightLabelCount of them.
				alLeftResponses.RemoveAt(j);
				alRightResponses.RemoveAt(j);
				alLeftValues.RemoveAt(j);
				alRightValues.RemoveAt(j);
				alRightKeys.RemoveAt(j);
			}

			int nRightLabelCountTemp = nRightLabelCount;

			// The size figures scale with alRightLabels.Count (for example, 4 labels gives 36) and
			// must be computed here, because the label loop below empties alRightLabels.
			string strItemBody = Strings.GetString(60430)
				+ strUniqueID
				+ Strings.GetString(63554)
				+ alRightLabels.Count * 9
				+ Strings.GetString(64112)
				+ 24
				+ Strings.GetString(64154);
			string strSplitResponses = Strings.GetString(64208) + strUniqueID + Strings.GetString(64254);
			string strLinkBody = Strings.GetString(60430)
				+ strUniqueID
				+ Strings.GetString(64372)
				+ EscapeAttribute(HttpUtility.UrlEncode(strFileResourceID).Replace(Strings.GetString(57716), Strings.GetString(57722)))
				+ Strings.GetString(64850)
				+ EscapeAttribute(HttpUtility.UrlEncode(strRowIDs))
				+ Strings.GetString(64880)
				+ alRightLabels.Count * 9
				+ Strings.GetString(64112)
				+ 24
				+ Strings.GetString(64154);
			string strBulkBody = Strings.GetString(65014) + strUniqueID + Strings.GetString(65072);
			string strShuffledRightLabels = "";
			string strShuffledRightResponses = "";
			string strShuffledLinkLabels = "";

			// shuffle the right side and note which letter each value got
			for (int i = 0; i < nRightLabelCountTemp; i++)
			{
				strSplitResponses += (string)alLeftResponses[i];
				strBulkBody = strBulkBody + Strings.GetString(65140) + (string)alLeftValues[i];
				int j = rand.Next(alRightResponses.Count);
				strShuffledRightResponses += (string)alRightResponses[j];
				strBulkBody = strBulkBody
					+ Strings.GetString(65208)
					+ (Char)(65 + i)
					+ Strings.GetString(51128)
					+ (string)alRightValues[j]
					+ Strings.GetString(65296);
				// Keys already replaced are chars, so they no longer equal any later string value
				// and keep their first letter.
				for (int k = 0; k < nRightLabelCountTemp; k++)
				{
					if (alRightValues[j].Equals(alRightKeys[k]))
					{
						alRightKeys[k] = (Char)(65 + i);
					}
				}
				// The drawn entry is removed so that it cannot be drawn again, and the next draw
				// picks from the smaller list.
				alRightResponses.RemoveAt(j);
				alRightValues.RemoveAt(j);
			}
			// Labels, fixed ones included, are written in left order, and right labels are drawn
			// at random without replacement. The item body and the link body receive the same
			// shuffled right order.
			for (int i = 0; i < alLeftLabels.Count; i++)
			{
				strItemBody += (string)alLeftLabels[i];
				strLinkBody += (string)alLeftLabels[i];
				int j = rand.Next(alRightLabels.Count);
				strShuffledRightLabels += (string)alRightLabels[j];
				strShuffledLinkLabels += (string)alRightLabels[j];
				alRightLabels.RemoveAt(j);
			}
			strItemBody += strShuffledRightLabels;
			strSplitResponses += strShuffledRightResponses;
			strLinkBody += strShuffledLinkLabels;
			strItemBody += Strings.GetString(65336);
			strSplitResponses += Strings.GetString(65400);
			strLinkBody += Strings.GetString(65336);
			strBulkBody += Strings.GetString(61152);
			strBulkBody += Strings.GetString(65466);
			// One numbered entry per answerable row, starting at 1.
			for (int i = 0; i < nRightLabelCountTemp; i++)
			{
				strBulkBody = strBulkBody + Strings.GetString(65600) + (i + 1) + Strings.GetString(65666);
			}
			strBulkBody += Strings.GetString(65686);
			// The answer keys are emitted in left-row order using the letters assigned during the
			// shuffle.
			for (int i = 0; i < nRightLabelCountTemp; i++)
			{
				strBulkBody = strBulkBody + Strings.GetString(65712) + alRightKeys[i] + Strings.GetString(65832);
			}
			strBulkBody += Strings.GetString(65882);

			string strLinkMarkup = this.BuildLinkMarkup(node, nodeToolType, strToolTypeCategoryID + Strings.GetString(65928), "true", strLinkBody);
			string strLinkText = Strings.GetString(51632) + strToolTypeCategoryID + Strings.GetString(65960);
			string strScoringMode = Strings.GetString(66030);
			bool bScored = true;
			// When the tool-type value matches the compared string, the item switches to the other
			// scoring mode, is marked unscored, and its answer text gets a different prefix.
			if (this.GetToolTypeValue(nodeToolType, 493, false, Strings.GetString(7334), 0).ToLower().Equals(Strings.GetString(970)))
			{
				strScoringMode = Strings.GetString(66086);
				bScored = false;
				strAnswerText = Strings.GetString(66116) + strAnswerText;
			}
			else
			{
				strAnswerText = Strings.GetString(66164) + strAnswerText;
			}

			string strResponseProcessing = Strings.GetString(57822)
				+ strToolTypeCategoryID
				+ Strings.GetString(57920)
				+ strScoringMode
				+ Strings.GetString(57086)
				+ strUniqueID
				+ Strings.GetString(57944)
				+ strRowIDs
				+ Strings.GetString(16856)
				+ this.ReadNumericValue(node, nodeToolType)
				+ Strings.GetString(56078);

			string strSplitProcessing = Strings.GetString(52684) + strToolTypeCategoryID + Strings.GetString(55692);
			strSplitProcessing += Strings.GetString(56132);
			// Each answerable row adds a pair of consecutive letters, so row 0 gives "a,b" and row
			// 1 gives "c,d".
			for (int i = 0; i < nRightLabelCountTemp; i++)
			{
				strSplitProcessing = strSplitProcessing
					+ Strings.GetString(66218)
					+ strUniqueID
					+ Strings.GetString(66266)
					+ (Char)(97 + i * 2)
					+ ","
					+ (Char)(97 + i * 2 + 1)
					+ Strings.GetString(66308);
			}
			strSplitProcessing += Strings.GetString(66340);
			strSplitProcessing = strSplitProcessing
				+ Strings.GetString(53732)
				+ strToolTypeCategoryID
				+ Strings.GetString(54080)
				+ this.ReadNumericValue(node, nodeToolType)
				+ Strings.GetString(53320);
			strSplitProcessing = strSplitProcessing + Strings.GetString(66390) + strToolTypeCategoryID + Strings.GetString(19268);
			strSplitProcessing += Strings.GetString(19634);
			strSplitProcessing += Strings.GetString(56502);
			// The same letter pairs are emitted again for the second processing block.
			for (int i = 0; i < nRightLabelCountTemp; i++)
			{
				strSplitProcessing = strSplitProcessing
					+ Strings.GetString(66218)
					+ strUniqueID
					+ Strings.GetString(66266)
					+ (Char)(97 + i * 2)
					+ ","
					+ (Char)(97 + i * 2 + 1)
					+ Strings.GetString(66308);
			}
			strSplitProcessing += Strings.GetString(66470);
			strSplitProcessing = strSplitProcessing + Strings.GetString(53732) + strToolTypeCategoryID + Strings.GetString(66532);
			strSplitProcessing = strSplitProcessing + Strings.GetString(66590) + strToolTypeCategoryID + Strings.GetString(19268);
			strSplitProcessing += Strings.GetString(19634);

			// The modes are checked in this order, so bulk wins over inline and inline with
			// EscapeValues wins over plain inline. If no flag is set, the default item body and
			// the shared response processing are used.
			if (IsBulkFormat)
			{
				return this.BuildItemMarkup(node, nodeToolType, strToolTypeCategoryID, strResponseIdentifier, strQustionIdentifier, strUniqueID, strFileResourceID, index,
					strBulkBody, strResponseProcessing, "", strLinkMarkup, "", strLinkText, "", this.ReadNumericValue(node, nodeToolType), bScored, true, false);
			}
			if (IsInlineFormat && EscapeValues)
			{
				return this.BuildItemMarkup(node, nodeToolType, strToolTypeCategoryID, strResponseIdentifier, strQustionIdentifier, strUniqueID, strFileResourceID, index,
					"", "", "", strLinkMarkup, "", strLinkText, "", this.ReadNumericValue(node, nodeToolType), bScored, false, false);
			}
			if (IsInlineFormat)
			{
				return this.BuildItemMarkup(node, nodeToolType, strToolTypeCategoryID, strResponseIdentifier, strQustionIdentifier, strUniqueID, strFileResourceID, index,
					strSplitResponses, strSplitProcessing, "", strLinkMarkup, "", strLinkText, "", this.ReadNumericValue(node, nodeToolType), bScored, false, false);
			}
			if (IsMultipleFormat)
			{
				// The multiple and appended modes pass an empty category ID and only the preview
				// rows or the answer text, with a prefix placed before the item.
				return Strings.GetString(66674) + this.BuildItemMarkup(node, nodeToolType, "", strResponseIdentifier, strQustionIdentifier, strUniqueID, strFileResourceID, index,
					strPreviewRows, "", "", "", "", "", "", this.ReadNumericValue(node, nodeToolType), bScored, false, false);
			}
			if (IsAppendedOutput)
			{
				return Strings.GetString(66698) + this.BuildItemMarkup(node, nodeToolType, "", strResponseIdentifier, strQustionIdentifier, strUniqueID, strFileResourceID, index,
					strAnswerText, "", "", "", "", "", "", this.ReadNumericValue(node, nodeToolType), bScored, false, false);
			}
			return this.BuildItemMarkup(node, nodeToolType, strToolTypeCategoryID, strResponseIdentifier, strQustionIdentifier, strUniqueID, strFileResourceID, index,
				strItemBody, strResponseProcessing, "", strLinkMarkup, "", strLinkText, "", this.ReadNumericValue(node, nodeToolType), bScored, true, false);
		}
		#endregion
	}
}
