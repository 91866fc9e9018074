/*
 * Turns a choice-style question node into one of several QTI-related markup forms.
 * BuildExportMarkup first gathers each answer option into a twelve-slot list. The slots come from
 * fields in the semicolon-separated choice list and, outside the multiple and appended formats,
 * from qualifying hint children of the question. It then walks the options in the order returned
 * by ShuffleIndices and builds, side by side, response declarations, interaction markup, choice
 * and text lines, links, conditions, feedback and scoring fragments. The format flags, checked in
 * a fixed order, decide which fragments reach BuildItemMarkup or BuildWithDefaults.
 */
using System;
using System.Xml;
using System.Collections;

namespace Export
{
	public partial class QtiBuilder
	{
		/// <summary>
		/// Converts question nodes into QTI markup.
		/// </summary>
		/// <param name="qNode">The question template node.</param>
		/// <param name="posStart">The choice index within the template which starts the list of answer options.</param>
		/// <param name="posInc">The distance between choices.</param>
		private string BuildExportMarkup(XmlNode qNode, int nextnum, int posStart, int posInc, int fieldIndex, string exporttype, string ansdis)
		{
			// The header node from the document root feeds every lookup below; qnum and qid come
			// from attributes of the question node, and reading either throws if that attribute is
			// absent.
			XmlNode hdr = xmlDocument.DocumentElement.SelectSingleNode(StringTable.Get(9326));
			string qnum = qNode.Attributes[StringTable.Get(6952)].Value;
			string qid = qNode.Attributes.GetNamedItem(StringTable.Get(1914)).Value;
			string qtntag = ExtractNodeValue(qNode, hdr, qnum);
			// ansint starts as BaseTemplate but is rebuilt from the question tag when there is no
			// base template or the multiple or appended format is active; with EscapeValues a
			// table suffix is added to it.
			string ansint = BaseTemplate;
			if (ansint == null || IsMultipleFormat || IsAppendedOutput)
			{
				ansint = qtntag + (EscapeValues ? StringTable.Get(13078) : "");
			}
			// qidnum joins the answer display prefix, ansint, a separator and the tag; qidnumnb
			// stops after ansint, and both are handed on to the item builders.
			string qidnum = ansdis + ansint + StringTable.Get(7968) + qtntag;
			string qidnumnb = ansdis + ansint;
			
			ArrayList choices = new ArrayList();
			string choicediv = GetChoiceList(qNode, hdr, fieldIndex);
			// Each option takes posInc consecutive fields after the first posStart ones, so the
			// count truncates (fields - posStart) / posInc; seven fields with posStart 1 and
			// posInc 2 give (7 - 1) / 2 = 3 options, and a posInc of zero throws
			// DivideByZeroException.
			int numchoices = (choicediv.Split(';').Length - posStart) / posInc;
			for (int i = 0; i < numchoices; i++)
			{
				// Each option is a twelve-slot list read by index later: 0 letter, 1 editor
				// choice, 2 correct flag, 3 wrapped text, 4 and 5 inline choice and feedback, 6
				// and 7 second inline choice and feedback, 8 second text, 9 second editor choice,
				// 10 unencoded text, 11 feedback identifier (empty here).
				ArrayList choiceset = new ArrayList(12);
				char a = (char)(((int)'a') + i);
				choiceset.Add(a); // ucChoice
				// For option i the flag sits at field i * posInc + posStart and its texts at the
				// next two fields; with posStart 1 and posInc 2, option 1 reads its flag at 3, its
				// first texts at 4 and its second texts at 5.
				choiceset.Add(GetEditorChoice(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 1, encodeValues)); // Editor Choice
				// The option counts as correct only when the lower-cased flag text equals the
				// table value; any other text, including empty, marks it incorrect.
				choiceset.Add(GetChoiceFlag(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart).ToLower().Equals(StringTable.Get(2092))); // Correct Answer
				choiceset.Add(StringTable.Get(14238) + GetChoiceText(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 1, encodeValues) + StringTable.Get(19808));
				choiceset.Add(GetInlineChoice(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 1, encodeValues)); // Choice intext
				choiceset.Add(GetInlineFeedback(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 1)); // Feedback intext
				choiceset.Add(GetInlineChoice(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 2, encodeValues)); // Choice2 intext
				choiceset.Add(GetInlineFeedback(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 2)); // Feedback2 intext
				choiceset.Add(GetChoiceText(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 2, encodeValues));
				choiceset.Add(GetEditorChoice(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 2, encodeValues)); // Editor Choice2
				// Slot 10 repeats the first text without encoding and is read only when
				// matchFeedback is assembled.
				choiceset.Add(GetChoiceText(qNode, hdr, fieldIndex, StringTable.Get(7334), (i * posInc) + posStart + 1, false));
				choiceset.Add("");
				choices.Add(choiceset);
			}

			// Linear Order
			if (!IsMultipleFormat && !IsAppendedOutput)
			{
				// Hint children become extra options in the default, bulk and inline formats; the
				// selected child node must exist, because a null from SelectSingleNode makes
				// ChildNodes throw.
				XmlNodeList hints = qNode.SelectSingleNode(StringTable.Get(1802)).ChildNodes;
				for (int j = 0; j < hints.Count; j++)
				{
					// Children with no attributes or no type attribute yield null through the
					// conditional access and are skipped.
					string hintType = hints.Item(j).Attributes?[StringTable.Get(1816)]?.Value;
					if (hintType != null && hintType == StringTable.Get(8836))
					{
						ArrayList choiceset = new ArrayList(12);
						// The letter is taken before numchoices is incremented, so after three
						// template options the first qualifying hint is 'd' and the next 'e'.
						char a = (char)(((int)'a') + numchoices);
						choiceset.Add(a); // ucChoice
						string hint = RenderNodeBody(hints.Item(j));
						choiceset.Add(hint); // Editor Choice
						bool ansCorrect = false;
						// A missing answer node or text that Boolean.Parse rejects leaves the hint
						// marked incorrect instead of stopping the export.
						try { ansCorrect = Boolean.Parse(hints.Item(j).SelectSingleNode(StringTable.Get(48868)).Value); }
						catch (System.Exception) { }
						choiceset.Add(ansCorrect); // Correct Answer
						choiceset.Add(hint); // Text
						choiceset.Add(RenderChildren(hints.Item(j))); // Choice intext
						choiceset.Add(hint); // Feedback intext
						choiceset.Add(""); // Choice2 intext
						choiceset.Add(""); // Feedback2 intext
						choiceset.Add("");
						choiceset.Add(""); // Editor Choice2
						choiceset.Add(hint);
						// Slot 11 comes from GetFeedbackIdentifier with the shared SeenIdentifiers
						// collection; template options leave it empty, so only hints can add
						// feedback entries in the main loop.
						choiceset.Add(GetFeedbackIdentifier(hints.Item(j), SeenIdentifiers));
						choices.Add(choiceset);
						numchoices++;
					}
				}
			}

			// Header setting 415 sets lockOrder for ShuffleIndices; every later loop reads choices
			// through indicies, so the array must hold numchoices valid positions.
			bool lockOrder = GetHeaderValue(hdr, 415, false, StringTable.Get(7334), 0).ToLower().Equals(StringTable.Get(2092));
			int[] indicies = ShuffleIndices(numchoices, lockOrder);

			string corresp = "";
			string corresp2 = "";
			string interaction = StringTable.Get(48986) + qtntag + StringTable.Get(49072);
			string choiceLines = "";
			string textLines = "";
			string choicePrefix = "";
			// The export type picks one of two fragment sets; in the matching branch the option
			// count goes into both declarations and textLines gets a leading fragment, while
			// corresp2 also varies by EscapeValues.
			if (exporttype.ToLower().Equals(StringTable.Get(49146)))
			{
				corresp += StringTable.Get(49166) + qtntag + StringTable.Get(49212);
				corresp += StringTable.Get(49268) + numchoices + StringTable.Get(16856);
				corresp2 += StringTable.Get(49166) + qtntag + StringTable.Get(49352);
				if (EscapeValues)
				{
					corresp2 += StringTable.Get(49268) + numchoices + StringTable.Get(16618);
				}
				else
				{
					corresp2 += StringTable.Get(49412) + numchoices + StringTable.Get(16618);
				}
				choicePrefix = StringTable.Get(49496);
				textLines += StringTable.Get(49586);
			}
			else
			{
				corresp += StringTable.Get(49166) + qtntag + StringTable.Get(49640);
				corresp += StringTable.Get(49692);
				corresp2 += StringTable.Get(49166) + qtntag + StringTable.Get(49782);
				corresp2 += StringTable.Get(49838);
				choicePrefix = StringTable.Get(49932);
			}

			string links = "";
			string conditions = "";
			corresp += StringTable.Get(50010);
			// The writing space is enabled only when fields precede the options (posStart > 0) and
			// field 0 holds the true flag value.
			bool includeWritingSpace = (posStart > 0) && GetChoiceFlag(qNode, hdr, fieldIndex, StringTable.Get(7334), 0).ToLower().Equals(StringTable.Get(2092));
			int numcor = 0;
			string feedback = "";
			for (int i = 0; i < numchoices; i++)
			{
				// i is the output position and indicies[i] the original option, so with indicies
				// {2, 0, 1} position 0 holds option 'c' while choiceLines labels it 'a' from 97 +
				// i.
				ArrayList c = (ArrayList)choices[indicies[i]];
				corresp2 += StringTable.Get(50026) + c[0] + StringTable.Get(42038) + c[1] + StringTable.Get(50076);
				string mark = "";
				string markOn = "";
				string markOff = "";
				// The score is parsed again per option with the invariant culture and stays 10 on
				// failure; only correct options write it.
				double score = 10d;
				try { score = double.Parse(ReadNumericValue(qNode, hdr), System.Globalization.CultureInfo.InvariantCulture); }
				catch (System.Exception) { }
				string headerText = GetHeaderText(hdr, 381, false, encodeValues);
				bool textEntryInt = false;
				// Correct options add a scored entry to corresp, take the correct mark strings,
				// embed the ReadNumericValue result in the interaction and are counted in numcor
				// for the point split below.
				if ((bool) c[2])
				{
					corresp += StringTable.Get(50026) + c[0] + StringTable.Get(50160) + score.ToString(System.Globalization.CultureInfo.InvariantCulture) + StringTable.Get(16856) + c[3] + StringTable.Get(50184);
					textEntryInt = true;
					mark = StringTable.Get(50222);
					markOn = StringTable.Get(50430);
					markOff = StringTable.Get(50476);
					interaction += StringTable.Get(50542) + choicePrefix + c[4] + StringTable.Get(50612) + ReadNumericValue(qNode, hdr) + StringTable.Get(1748) + headerText + StringTable.Get(50706);
					choiceLines += StringTable.Get(3608);
					numcor++;
				}
				else
				{
					corresp += StringTable.Get(50026) + c[0] + StringTable.Get(50772) + c[3] + StringTable.Get(50184);
					mark = StringTable.Get(50802);
					markOn = StringTable.Get(50906);
					markOff = StringTable.Get(50956);
					interaction += StringTable.Get(50542) + choicePrefix + c[4] + StringTable.Get(51026) + headerText + StringTable.Get(50706);
				}
				choiceLines += (char) (97 + i) + StringTable.Get(51128) + CleanText((string) c[5]) + StringTable.Get(9582);

				// value keeps its default for incorrect options; correct ones get one of two table
				// values chosen by export type.
				string value = StringTable.Get(20160);
				if (textEntryInt)
				{
					if (exporttype.ToLower().Equals(StringTable.Get(49146)))
					{
						value = StringTable.Get(51136);
					}
					else
					{
						value = StringTable.Get(51142);
					}
				}
				textLines += StringTable.Get(51152) + value + StringTable.Get(43240) + WrapText(CleanText((string) c[5])) + StringTable.Get(43240) + LineBreak() + StringTable.Get(43240);

				// Each option gets a pair of links whose ids join qnum, a table separator and the
				// option letter; they differ in on and off marks and in the target passed to
				// BuildLinkMarkup.
				string linkOn = StringTable.Get(51170) + exporttype + StringTable.Get(1748) + mark + StringTable.Get(1748) + markOn + StringTable.Get(51222) + exporttype + StringTable.Get(43240) + mark + StringTable.Get(16856) + c[3] + EscapeString(StringTable.Get(51260)) + StringTable.Get(21348);
				links += BuildLinkMarkup(qNode, hdr, qnum + StringTable.Get(51288) + c[0], StringTable.Get(970), linkOn);
				string linkOff = StringTable.Get(51312) + exporttype + StringTable.Get(1748) + mark + StringTable.Get(1748) + markOff + StringTable.Get(51368) + exporttype + StringTable.Get(43240) + mark + StringTable.Get(16856) + c[3] + EscapeString(StringTable.Get(51260)) + StringTable.Get(21348);
				links += BuildLinkMarkup(qNode, hdr, qnum + StringTable.Get(51410) + c[0], StringTable.Get(2092), linkOff);

				if ((string) c[11] != "")
				{
					feedback += StringTable.Get(32648) + (string) c[11] + StringTable.Get(51438) + qidnum + StringTable.Get(51522) + c[0] + StringTable.Get(51532);
				}
				// Two conditions per option tie the on and off link ids to the qidnum-based target
				// for that letter.
				conditions += StringTable.Get(51632) + qnum + StringTable.Get(51288) + c[0] + StringTable.Get(51752) + qidnum + StringTable.Get(51522) + c[0] + StringTable.Get(51532);
				conditions += StringTable.Get(51632) + qnum + StringTable.Get(51410) + c[0] + StringTable.Get(51842) + qidnum + StringTable.Get(51522) + c[0] + StringTable.Get(51942);
				// With writing space, the interaction gains the second inline choice, and a
				// non-empty cleaned second feedback is added to both choiceLines and textLines.
				if (includeWritingSpace)
				{
					interaction += StringTable.Get(52054) + c[6] + StringTable.Get(52164);
					string secondFeedback = CleanText((string) c[7]);
					if (secondFeedback.Length > 0)
					{
						choiceLines += StringTable.Get(43246) + secondFeedback + StringTable.Get(9582);
						textLines += WrapText(secondFeedback) + StringTable.Get(43240) + LineBreak();
					}
				}
				textLines += StringTable.Get(9582);
			}
			corresp += StringTable.Get(21348);
			interaction += StringTable.Get(52216);

			string respvar = "";
			string respctlvar = "";
			if (includeWritingSpace)
			{
				// Only the last option in output order gets the second target value; with three
				// options, positions 0 and 1 pass the first value and position 2 the second.
				string isLast = StringTable.Get(970);
				for (int i = 0; i < numchoices; i++)
				{
					ArrayList c = (ArrayList) choices[indicies[i]];
					if (i == numchoices - 1)
					{
						isLast = StringTable.Get(2092);
					}
					// Without writing space respvar and respctlvar stay empty; with it each option
					// adds links from slots 8 and 9 and a condition of its own.
					respvar += BuildLinkMarkup(qNode, hdr, StringTable.Get(52242) + c[0], isLast, StringTable.Get(52268) + c[8] + StringTable.Get(37162));
					respctlvar += BuildLinkMarkup(qNode, hdr, StringTable.Get(52242) + c[0], isLast, StringTable.Get(14238) + c[9] + StringTable.Get(45582)) + StringTable.Get(9582);
					conditions += StringTable.Get(52406) + c[0] + StringTable.Get(51752) + qidnum + StringTable.Get(51522) + c[0] + StringTable.Get(51532);
				}
			}
			corresp += StringTable.Get(52548);
			corresp2 += StringTable.Get(52614);

			// scoring starts from the feedback entries gathered so far, followed by a header whose
			// content depends on the export type.
			string scoring = feedback;
			if (exporttype.ToLower().Equals(StringTable.Get(49146)))
			{
				scoring += StringTable.Get(52684) + qnum + StringTable.Get(52772) + ReadNumericValue(qNode, hdr) + StringTable.Get(52836);
			}
			else
			{
				scoring += StringTable.Get(52684) + qnum + StringTable.Get(52894);
			}
			feedback += StringTable.Get(52962);
			for (int i = 0; i < numchoices; i++)
			{
				ArrayList c = (ArrayList) choices[indicies[i]];
				if ((bool) c[2])
				{
					feedback += StringTable.Get(53068) + qtntag + StringTable.Get(51522) + c[0] + StringTable.Get(53114);
					scoring += StringTable.Get(53144);
					scoring += StringTable.Get(53068) + qtntag + StringTable.Get(51522) + c[0] + StringTable.Get(53114);
					double points = 10d;
					try { points = double.Parse(ReadNumericValue(qNode, hdr), System.Globalization.CultureInfo.InvariantCulture); }
					catch (System.Exception) { }
					// Points are split evenly among correct options (default 10 on parse failure):
					// 10 with four correct options writes 2.5 each, and numcor is at least one
					// because this branch runs only for counted correct options.
					scoring += StringTable.Get(53214) + qnum + StringTable.Get(53286) + (points / numcor).ToString(System.Globalization.CultureInfo.InvariantCulture) + StringTable.Get(53320);
					// The writing-space and qnum lines are omitted when EscapeValues is set.
					if (includeWritingSpace && !EscapeValues)
					{
						scoring += StringTable.Get(53346) + c[0] + StringTable.Get(19268);
					}
					if (!EscapeValues)
					{
						scoring += StringTable.Get(53428) + qnum + StringTable.Get(19268);
					}
					scoring += StringTable.Get(53556);
				}
				else
				{
					feedback += StringTable.Get(53596) + qtntag + StringTable.Get(51522) + c[0] + StringTable.Get(53652);
					scoring += StringTable.Get(53144);
					scoring += StringTable.Get(53068) + qtntag + StringTable.Get(51522) + c[0] + StringTable.Get(53114);
					scoring += StringTable.Get(53694);
					// Incorrect options get an outcome that includes the numeric value only for
					// the matching export type.
					if (exporttype.ToLower().Equals(StringTable.Get(49146)))
					{
						scoring += StringTable.Get(53732) + qnum + StringTable.Get(53770) + ReadNumericValue(qNode, hdr) + StringTable.Get(53320);
					}
					else
					{
						scoring += StringTable.Get(53732) + qnum + StringTable.Get(53806);
					}
					if (includeWritingSpace && !EscapeValues)
					{
						scoring += StringTable.Get(53346) + c[0] + StringTable.Get(19268);
					}
					if (!EscapeValues)
					{
						scoring += StringTable.Get(53864) + qnum + StringTable.Get(19268);
					}
					scoring += StringTable.Get(53556);
				}
			}
			// A closing feedback entry adds qnum and the numeric value; respctlvar is then
			// appended, so scoring carries writing-space controls only when they were built.
			feedback += StringTable.Get(53996) + qnum + StringTable.Get(54080) + ReadNumericValue(qNode, hdr) + StringTable.Get(54114);
			scoring += respctlvar;
			ReadHeaderSetting(hdr, 379, false, encodeValues);

			string matchFeedback = "";
			// matchFeedback joins slot 10 of each correct option in output order, with a separator
			// before every entry after the first.
			for (int i = 0; i < numchoices; i++)
			{
				ArrayList c = (ArrayList) choices[indicies[i]];
				if ((bool) c[2])
				{
					if (matchFeedback.Length > 0) matchFeedback += StringTable.Get(54176);
					matchFeedback = matchFeedback + c[10];
				}
			}
			// The flags are tested in a fixed order, so an earlier set flag wins; the multiple and
			// appended forms prefix a table value chosen by export type and pass an empty qnum.
			if (IsBulkFormat)
				return
					BuildWithDefaults(qNode, hdr, qnum, qidnumnb, ansint, qtntag, qidnum, nextnum,
					              interaction, feedback, "", links, respvar, conditions, "");
			else if (IsInlineFormat)
				return
					BuildItemMarkup(qNode, hdr, qnum, qidnumnb, ansint, qtntag, qidnum, nextnum,
					              corresp2, scoring, "", links, respvar, conditions, "",
					              ReadNumericValue(qNode, hdr), false, false, false);
			else if (IsMultipleFormat)
				return
					((exporttype.ToLower().Equals(StringTable.Get(49146))) ? StringTable.Get(54208) : StringTable.Get(54184)) +
					BuildItemMarkup(qNode, hdr, "", qidnumnb, ansint, qtntag, qidnum, nextnum,
					              choiceLines, "", "", "", "", "", "",
					              ReadNumericValue(qNode, hdr), false, false, false);
			else if (IsAppendedOutput)
				return
					((exporttype.ToLower().Equals(StringTable.Get(49146))) ? StringTable.Get(54270) : StringTable.Get(54232)) +
					BuildItemMarkup(qNode, hdr, "", qidnumnb, ansint, qtntag, qidnum, nextnum,
					              textLines, "", "", "", "", "", "",
					              ReadNumericValue(qNode, hdr), false, false, false);
			else	
				return
					BuildWithDefaults(qNode, hdr, qnum, qidnumnb, ansint, qtntag, qidnum, nextnum,
					              corresp, feedback, "", links, respvar, conditions, "");
		}
	}
}
