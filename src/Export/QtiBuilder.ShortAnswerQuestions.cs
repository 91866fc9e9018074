/*
 * Builds export markup for a question node whose choices are stored as indexed values under
 * setting 342. BuildNodeOutput resolves a shared type node and the identifiers, then reads
 * feedback and scoring settings. It walks the choice values from index 0 until the first null or
 * empty one, building response declarations, response blocks, choice lists and per-format export
 * texts. Under the professional license, two settings can replace the declarations with an
 * encoded-list variant. Four command strings from BuildCommandText and the format flags decide
 * what reaches BuildItemMarkup. ShuffleIndices returns an index permutation drawn from the shared
 * rand.
 */
using System;
using System.Xml;
using System.Collections;
using Shared.Miscellenous;

namespace Export
{
	///<summary>
	/// This class is used to build QTIs.
	///</summary>
	public partial class QtiBuilder
	{
		/// <summary>
		/// Returns an array of length value holding 0..value-1. With randomizeMap, each slot takes
		/// a randomly chosen remaining index, which is then removed, so every index appears exactly
		/// once. For value 3, picks 1, 1, 0 give [1,2,0]. Without randomizeMap the result is the
		/// identity, but rand.Next still runs value times, so the generator advances either way. A
		/// value of 0 yields an empty array.
		/// </summary>
		private int[] ShuffleIndices(int value, bool randomizeMap)
		{
			int[] toReturn;
			ArrayList arr;

			int len, i;

			toReturn = new int[value];
			
			arr = new ArrayList();

			for (i = 0; i < value; ++i)
				arr.Add(i);

			len = arr.Count;

			for (i = 0; i < len; ++i)
			{
				int index = rand.Next (arr.Count);

				if (randomizeMap)
					toReturn[i] = (int)arr[index];
				else
					toReturn[i] = i;
				
				arr.RemoveAt (index);
			}

			return toReturn;
		}

		private string BuildNodeOutput(System.Xml.XmlNode xn, int count, string prefix)
		{
			// typeNode is taken from the document root and is the node every later setting read
			// uses.
			System.Xml.XmlNode typeNode = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
			string type = xn.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
			// The value is discarded, but the named attribute must exist, because reading Value on
			// a missing attribute throws.
			_ = xn.Attributes.GetNamedItem(StringTable.StringTable.dRxfdpXGkd(1914)).Value;
			string questionTypeName = ExtractNodeValue(xn, typeNode, type);

			// setPart is BaseTemplate unless that is null or the multiple or appended format is
			// active. In those cases it is the question type name, plus a suffix when EscapeValues
			// is set.
			string setPart = BaseTemplate;
			
			if (setPart == null || IsMultipleFormat || IsAppendedOutput)
			{
				setPart = questionTypeName + (EscapeValues ? StringTable.StringTable.dRxfdpXGkd(13078) : "");
			}				

			// identifierBase adds a separator and the type name after prefix+setPart. identifier
			// stops at prefix+setPart.
			string identifierBase = prefix + setPart + StringTable.StringTable.dRxfdpXGkd(7968) + questionTypeName;
			string identifier = prefix + setPart;

			string checkAnswers = GetEncodedValue(typeNode, 377, false, encodeValues);
			string respondWrong = y0wIO5v0l6(typeNode, 377, false, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);
			string respondCorrect = jU0IRfnjTJ(typeNode, 377, false, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);
			string weighting = ReadSettingValue(typeNode, 362, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
			string scoring = ReadSettingValue(typeNode, 362, false, StringTable.StringTable.dRxfdpXGkd(7334), 1);
			string answerOrder = CleanText(xNpIL63oRq(xn, typeNode, 340, encodeValues));
			string answerOrderText = mk0I47dgOG(xn, typeNode, 340, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);

			string answerOrderValue = gOaIbWxS24(xn, typeNode, 340, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);

			string identifiersExportText = "";
			string choicesExportText = "";
			string responseBaseType = StringTable.StringTable.dRxfdpXGkd(56916);
			// A matching setting 363 switches the base type, and 273 checks for that switched
			// value.
			if (ReadProperty(typeNode, 363, false).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
			{
				responseBaseType = StringTable.StringTable.dRxfdpXGkd(56932);
			}
			string responseType = StringTable.StringTable.dRxfdpXGkd(52684) + type + StringTable.StringTable.dRxfdpXGkd(55692);

			string responseDeclarations = StringTable.StringTable.dRxfdpXGkd(56950);
			int x = 0;
			
			// The loop stops at the first null or empty slot, so a gap ends the choice list. Each
			// choice adds one declaration and one response block, and the block's fragments depend
			// on EscapeValues.
			for (; GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) != null && GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) != ""; ++x)
			{
				responseDeclarations = responseDeclarations + StringTable.StringTable.dRxfdpXGkd(57050) + responseBaseType + StringTable.StringTable.dRxfdpXGkd(57086) + identifierBase + StringTable.StringTable.dRxfdpXGkd(51522) + GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) + StringTable.StringTable.dRxfdpXGkd(47228);

				if (EscapeValues)
				{
					responseType += StringTable.StringTable.dRxfdpXGkd(57116);
				}
				else
				{
					responseType += StringTable.StringTable.dRxfdpXGkd(32648);
				}				

				responseType = responseType + StringTable.StringTable.dRxfdpXGkd(57184) + responseBaseType + StringTable.StringTable.dRxfdpXGkd(57086) + questionTypeName + StringTable.StringTable.dRxfdpXGkd(51522) + GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) + StringTable.StringTable.dRxfdpXGkd(57248) + type + StringTable.StringTable.dRxfdpXGkd(54080) + ReadNumericValue(xn, typeNode) + StringTable.StringTable.dRxfdpXGkd(48526);

				if (!EscapeValues)
					responseType = responseType + StringTable.StringTable.dRxfdpXGkd(53428) + type + StringTable.StringTable.dRxfdpXGkd(19268);

				responseType += StringTable.StringTable.dRxfdpXGkd(19634);
			}
			if (!EscapeValues)
				responseType = responseType + StringTable.StringTable.dRxfdpXGkd(57338) + type + StringTable.StringTable.dRxfdpXGkd(47992);

			responseDeclarations = responseDeclarations + StringTable.StringTable.dRxfdpXGkd(57610) + type + StringTable.StringTable.dRxfdpXGkd(54080) + ReadNumericValue(xn, typeNode) + StringTable.StringTable.dRxfdpXGkd(56078);

			bool isTableInharmonic = false;
			bool unknownLabelType = false;

			// seriesCount keeps 30 unless the professional branch parses setting 502 slot 1.
			int seriesCount = 30;

			// A non-numeric or null slot makes Int32.Parse throw. The catch ends the block: flags
			// already set keep their values and seriesCount stays 30.
			try 
			{

			if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
			{
				if (ReadSettingValue(typeNode, 502, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
					isTableInharmonic = true;
				if (ReadSettingValue(typeNode, 503, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
					unknownLabelType = true;
				seriesCount = Int32.Parse(ReadSettingValue(typeNode, 502, false, StringTable.StringTable.dRxfdpXGkd(7334), 1));
			}
			} catch (Exception) 
			{}

			string typeName = StringTable.StringTable.dRxfdpXGkd(57688);

			// When either flag is set, the declarations built by the loop above are discarded and
			// replaced by one built from the raw choice values.
			if (isTableInharmonic || unknownLabelType)
			{
				string jsonText = "";
				x = 0;

				// Each raw value is URL-encoded and has one substring replaced before it is
				// appended with a separator. Leading and trailing commas are trimmed from the
				// joined text before it is attribute-escaped.
				for (; GetInheritedRawValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) != null && GetInheritedRawValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) != ""; ++x)
				{
					string asString = Shared.Miscellenous.HttpUtility.UrlEncode(GetInheritedRawValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x));

					asString = asString.Replace(StringTable.StringTable.dRxfdpXGkd(57716), StringTable.StringTable.dRxfdpXGkd(57722));

					jsonText = jsonText + asString + StringTable.StringTable.dRxfdpXGkd(43240);
				}

				jsonText = EscapeAttribute(jsonText.Trim( new char[] {','}));

				string shuffle = StringTable.StringTable.dRxfdpXGkd(57732);

				// unknownLabelType also changes typeName, which is used by divHtmlStart, and the
				// flag later reaches BuildItemMarkup in the default branch.
				if (unknownLabelType)
				{
					typeName = StringTable.StringTable.dRxfdpXGkd(41216);
					shuffle = shuffle + StringTable.StringTable.dRxfdpXGkd(57762);
				}

				if (responseBaseType.Equals(StringTable.StringTable.dRxfdpXGkd(56932)))
				{
					shuffle = shuffle + StringTable.StringTable.dRxfdpXGkd(57792);
				}


				responseDeclarations = StringTable.StringTable.dRxfdpXGkd(57822) + type + StringTable.StringTable.dRxfdpXGkd(57920) + shuffle + StringTable.StringTable.dRxfdpXGkd(57086) + questionTypeName + StringTable.StringTable.dRxfdpXGkd(57944) + jsonText + StringTable.StringTable.dRxfdpXGkd(57982) + seriesCount + StringTable.StringTable.dRxfdpXGkd(16856) + ReadNumericValue(xn, typeNode) + StringTable.StringTable.dRxfdpXGkd(56078);
			}

			// labels reaches only labeledCommand.
			string labels = GetEncodedValue(typeNode, 379, false, encodeValues);

			x = 0;
			string choices = "";
			string choicesAnswerAlias = "";

			// maxLength starts at 20 and grows to the longest choice text. Lengths 5 and 32 give
			// 32; lengths 5 and 12 leave 20.
			int maxLength = 20;
			object obj;
			object[] objArray;
			for (; GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) != null && GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x) != ""; ++x)
			{
				// The separator goes between items only, so three choices give c0 sep c1 sep c2.
				if (choices.Length > 0)
				{
					choices += StringTable.StringTable.dRxfdpXGkd(54176);
					choicesAnswerAlias += StringTable.StringTable.dRxfdpXGkd(54176);
				}

				choices += nMtIrMUTyu(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x, false);

				string st = GetInheritedValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x);
				if (st.Length > maxLength)
					maxLength = st.Length;

				choicesAnswerAlias += gOaIbWxS24(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x, false);

				obj = identifiersExportText;
				objArray = new object[5];
				objArray[0] = obj;
				// 97 is 'a', so the choices are labelled a, b, c in order.
				objArray[1] = (char)(97 + x);
				objArray[2] = StringTable.StringTable.dRxfdpXGkd(51128);
				objArray[3] = CleanText(GetInheritedRawValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x));
				objArray[4] = StringTable.StringTable.dRxfdpXGkd(9582);
				identifiersExportText = string.Concat(objArray);

				// choicesExportText uses the same cleaned raw text, escaped for script, and is
				// returned only by the appended format.
				var text = CleanText(GetInheritedRawValue(xn, typeNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), x));
				var encode = EscapeScriptText(text);
				choicesExportText += StringTable.StringTable.dRxfdpXGkd(58016) + encode + StringTable.StringTable.dRxfdpXGkd(56864);
			}

			string successText = GetEncodedValue(typeNode, 380, false, encodeValues);

			string failureText = y0wIO5v0l6(typeNode, 380, false, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);

			// divHtmlStart wraps the success text and the choices and is used only in the default
			// branch.
			string divHtmlStart = StringTable.StringTable.dRxfdpXGkd(58042) + typeName + StringTable.StringTable.dRxfdpXGkd(16856);
			divHtmlStart = divHtmlStart + StringTable.StringTable.dRxfdpXGkd(14238) + successText + StringTable.StringTable.dRxfdpXGkd(58072) + choices + StringTable.StringTable.dRxfdpXGkd(14322);
			divHtmlStart += StringTable.StringTable.dRxfdpXGkd(21348);

			// feedbackText joins the failure text with the choice aliases and is passed by the
			// bulk and inline branches.
			string feedbackText = StringTable.StringTable.dRxfdpXGkd(58262) + failureText + choicesAnswerAlias + StringTable.StringTable.dRxfdpXGkd(58344);

			// The four commands differ in their feedback and order sources. Only the labeled one
			// receives labels and the true flag.
			string labeledCommand = BuildCommandText(checkAnswers, questionTypeName, identifierBase, weighting, scoring, answerOrder, true, labels, maxLength);
			string defaultCommand = BuildCommandText(checkAnswers, questionTypeName, identifierBase, weighting, scoring, answerOrder, false, "", maxLength);
			string correctCommand = BuildCommandText(respondCorrect, questionTypeName, identifierBase, weighting, scoring, answerOrderText, false, "", maxLength);
			string wrongCommand = BuildCommandText(respondWrong, questionTypeName, identifierBase, weighting, scoring, answerOrderValue, false, "", maxLength);

			// In the multiple and appended formats, a fixed prefix comes first. Their export text
			// goes in the command slot, and type, declarations and feedback are left empty.
			if (IsBulkFormat)
			{
				return BuildItemMarkup(xn, typeNode, type, identifier, setPart, questionTypeName, identifierBase, count, wrongCommand, responseDeclarations, feedbackText, "", "", "", labeledCommand, ReadNumericValue(xn, typeNode), false, true, true);
			}
			else if (IsInlineFormat)
			{
				return BuildItemMarkup(xn, typeNode, type, identifier, setPart, questionTypeName, identifierBase, count, correctCommand, responseType, feedbackText, "", "", "", labeledCommand, ReadNumericValue(xn, typeNode), false, false, true);
			}
			else if (IsMultipleFormat)
			{
				return StringTable.StringTable.dRxfdpXGkd(58396) + BuildItemMarkup(xn, typeNode, "", identifier, setPart, questionTypeName, identifierBase, count, identifiersExportText, "", "", "", "", "", "", ReadNumericValue(xn, typeNode), false, false, true);
			}
			else if (IsAppendedOutput)
			{
				return StringTable.StringTable.dRxfdpXGkd(58418) + BuildItemMarkup(xn, typeNode, "", identifier, setPart, questionTypeName, identifierBase, count, choicesExportText, "", "", "", "", "", "", ReadNumericValue(xn, typeNode), false, false, true);
			}
			else
			{
				return BuildItemMarkup(xn, typeNode, type, identifier, setPart, questionTypeName, identifierBase, count, defaultCommand, responseDeclarations, divHtmlStart, "", "", "", labeledCommand, ReadNumericValue(xn, typeNode), unknownLabelType, true, true);
			}
		}
	}
}
