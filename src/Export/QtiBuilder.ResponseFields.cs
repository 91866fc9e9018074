/*
 * Builds markup strings for a question's response area. It walks the child nodes of an XML
 * question structure and joins fixed text from StringTable around values read from the document's
 * metadata node. RenderChildren picks the output for each child by its type attribute and recurses
 * into container children, so nested output sits inside the container's opening and closing text.
 * It also records rendering needs in HeadElements and requiresMathJax. RenderTagMarkup walks the
 * same child list for a different set of types, and the Append and Build methods extend a string
 * with fixed fragments plus exhibit values.
 */
using System;

namespace Export
{
	public partial class QtiBuilder
	{
		/// <summary>
		/// 
		/// a recursive function to build the response field.
		/// </summary>
		/// <param name="node"> 
		/// XmlNode that contains ActionScript/question structure.
		/// </param>
		private string RenderChildren(System.Xml.XmlNode node)
		{
			// Output is built up in child order, and an empty string comes back when there are no
			// children or every child is skipped.
			string resBody = "";
			// The metadata node is taken from the whole document's root, not from the passed node,
			// and each recursive call looks it up again.
			System.Xml.XmlNode metadataNode = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.Get(9326));
			// The passed node must have this child: if it is missing, SelectSingleNode returns
			// null and reading ChildNodes throws. Each child must also carry the type attribute
			// read below.
			System.Xml.XmlNodeList childNodes = node.SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;
			for (int i = 0; i < childNodes.Count; i++)
			{
				// A child whose type matches no branch adds nothing to the output.
				string strNodeType = childNodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value;
				if (strNodeType == StringTable.StringTable.Get(8732))
				{
					// These first two branches produce output the same way, with setting 546 and
					// the shared encodeValues flag.
					resBody += ReadScript(childNodes.Item(i), metadataNode, 546, StringTable.StringTable.Get(7334), 0, encodeValues);
				}
				else if (strNodeType == StringTable.StringTable.Get(8702))
				{
					resBody += ReadScript(childNodes.Item(i), metadataNode, 546, StringTable.StringTable.Get(7334), 0, encodeValues);
				}
				else if (strNodeType == StringTable.StringTable.Get(19760))
				{
					// This branch differs only in using setting 566 and forcing encoding to true,
					// whatever encodeValues holds.
					resBody += ReadScript(childNodes.Item(i), metadataNode, 566, StringTable.StringTable.Get(7334), 0, true);
				}
				else if (strNodeType == StringTable.StringTable.Get(8752))
				{
					// An empty field value skips the child entirely, so no markup is produced for
					// it.
					string strAnswerValue = GetFieldValue(childNodes.Item(i), metadataNode, 118);
					if (strAnswerValue.Length < 1)
						continue;
					// A non-empty setting 228 is split on ';', and the zero-based fields 3 and 4
					// become the minimum and maximum character counts, so it must have at least
					// five fields. For example, "a;b;c;2;10" gives min "2" and max "10". Otherwise
					// both keep the default from entry 20160.
					string strResponseIdent = ReadParentSettings(childNodes.Item(i), metadataNode, 228);
					string strMinNumChars = StringTable.StringTable.Get(20160),
						strMaxNumChars = StringTable.StringTable.Get(20160);
					if (strResponseIdent != null && strResponseIdent.Length > 0)
					{
						string[] contents = strResponseIdent.Split(';');
						strMinNumChars = contents[3];
						strMaxNumChars = contents[4];
					}
					string strExpectedLength = ReadParentSettings(childNodes.Item(i), metadataNode, 185);
					ReadParentSettings(childNodes.Item(i), metadataNode, 104);
					// Every inserted value goes through EscapeAttribute before it is joined into
					// the output.
					resBody += StringTable.StringTable.Get(22700) + EscapeAttribute(strAnswerValue) + StringTable.StringTable.Get(22776) + EscapeAttribute(strExpectedLength) + StringTable.StringTable.Get(20244) + EscapeAttribute(strMinNumChars) + StringTable.StringTable.Get(20220) + EscapeAttribute(strMaxNumChars) + StringTable.StringTable.Get(22794);
				}
				else if (strNodeType == StringTable.StringTable.Get(8774))
				{
					// This branch follows the same pattern as the single-answer branch, but reads
					// field 123.
					string strBlankValue = GetFieldValue(childNodes.Item(i), metadataNode, 123);
					if (strBlankValue.Length < 1)
						continue;
					string strBlankIdent = ReadParentSettings(childNodes.Item(i), metadataNode, 228);
					string strBlankMinChars = StringTable.StringTable.Get(20160),
						strBlankMaxChars = StringTable.StringTable.Get(20160);
					if (strBlankIdent != null && strBlankIdent.Length > 0)
					{
						string[] contents = strBlankIdent.Split(';');
						strBlankMinChars = contents[3];
						strBlankMaxChars = contents[4];
					}
					ReadParentSettings(childNodes.Item(i), metadataNode, 185);
					ReadParentSettings(childNodes.Item(i), metadataNode, 104);
					ReadParentSettings(childNodes.Item(i), metadataNode, 115);
					// Emits a block of several parts in which the blank value appears twice and
					// the min/max pair also appears twice.
					resBody += StringTable.StringTable.Get(22824);
					resBody += StringTable.StringTable.Get(22886) + EscapeAttribute(strBlankMinChars) + StringTable.StringTable.Get(20220) + EscapeAttribute(strBlankMaxChars) + StringTable.StringTable.Get(16618);
					resBody += StringTable.StringTable.Get(22920) + EscapeAttribute(strBlankValue) + StringTable.StringTable.Get(22978);
					resBody += StringTable.StringTable.Get(22992) + EscapeAttribute(strBlankValue) + StringTable.StringTable.Get(20244) + EscapeAttribute(strBlankMinChars) + StringTable.StringTable.Get(20220) + EscapeAttribute(strBlankMaxChars) + StringTable.StringTable.Get(16618);
					resBody += StringTable.StringTable.Get(23020);
					resBody += StringTable.StringTable.Get(23044);
					resBody += StringTable.StringTable.Get(14462);
				}
				else if (strNodeType == StringTable.StringTable.Get(8952))
				{
					// Reads field 279 and otherwise builds the same block shape as the blank
					// branch above.
					string strAnswerValues = GetFieldValue(childNodes.Item(i), metadataNode, 279);
					if (strAnswerValues.Length < 1)
						continue;
					string strResponseIdents = ReadParentSettings(childNodes.Item(i), metadataNode, 228);
					string strMinNumCharss = StringTable.StringTable.Get(20160),
						strMaxNumCharss = StringTable.StringTable.Get(20160);
					if (strResponseIdents != null && strResponseIdents.Length > 0)
					{
						string[] contents = strResponseIdents.Split(';');
						strMinNumCharss = contents[3];
						strMaxNumCharss = contents[4];
					}
					ReadParentSettings(childNodes.Item(i), metadataNode, 185);
					ReadParentSettings(childNodes.Item(i), metadataNode, 104);
					resBody += StringTable.StringTable.Get(22824);
					resBody += StringTable.StringTable.Get(22886) + EscapeAttribute(strMinNumCharss) + StringTable.StringTable.Get(20220) + EscapeAttribute(strMaxNumCharss) + StringTable.StringTable.Get(16618);
					resBody += StringTable.StringTable.Get(22920) + EscapeAttribute(strAnswerValues) + StringTable.StringTable.Get(22978);
					resBody += StringTable.StringTable.Get(22992) + EscapeAttribute(strAnswerValues) + StringTable.StringTable.Get(20244) + EscapeAttribute(strMinNumCharss) + StringTable.StringTable.Get(20220) + EscapeAttribute(strMaxNumCharss) + StringTable.StringTable.Get(16618);
					resBody += StringTable.StringTable.Get(23020);
					resBody += StringTable.StringTable.Get(23044);
					resBody += StringTable.StringTable.Get(14462);
				}
				else if (strNodeType == StringTable.StringTable.Get(8860))
				{
					// A container child: its opening text, then the recursive rendering of its own
					// children, then the shared closing text 23128. Recursion depth follows the
					// XML nesting.
					resBody += StringTable.StringTable.Get(23070);
					resBody += RenderChildren(childNodes.Item(i));
					resBody += StringTable.StringTable.Get(23128);
				}
				else if (strNodeType == StringTable.StringTable.Get(8878))
				{
					resBody += StringTable.StringTable.Get(23144);
					resBody += RenderChildren(childNodes.Item(i));
					resBody += StringTable.StringTable.Get(23128);
				}
				else if (strNodeType == StringTable.StringTable.Get(8902))
				{
					resBody += StringTable.StringTable.Get(23204);
					// Field 269 at index 0 is lowercased and compared with entry 2092. On a match,
					// an extra wrapper opens using the index-1 value. The test below repeats the
					// same check, so the extra closing text is emitted exactly when this opening
					// was, and both checks must change together.
					if (GetFieldValue(childNodes.Item(i), metadataNode, 269, StringTable.StringTable.Get(7334), 0).ToLower().Equals(StringTable.StringTable.Get(2092)))
					{
						resBody += StringTable.StringTable.Get(23264) + GetFieldValue(childNodes.Item(i), metadataNode, 269, StringTable.StringTable.Get(7334), 1) + StringTable.StringTable.Get(23304);
					}
					resBody += RenderChildren(childNodes.Item(i));
					if (GetFieldValue(childNodes.Item(i), metadataNode, 269, StringTable.StringTable.Get(7334), 0).ToLower().Equals(StringTable.StringTable.Get(2092)))
					{
						resBody += StringTable.StringTable.Get(23128);
					}
					resBody += StringTable.StringTable.Get(23128);
				}
				else if (strNodeType == StringTable.StringTable.Get(19796))
				{
					// isLoaded is saved, cleared for the read of setting 617, then restored, so
					// the read runs with isLoaded false and the caller's value holds afterward.
					bool bTempQuestionStructure = isLoaded;
					isLoaded = false;
					resBody += GetFieldValue(childNodes.Item(i), metadataNode, 617, StringTable.StringTable.Get(7334), 0);
					isLoaded = bTempQuestionStructure;
					// This default stays in place only when setting 618 parses as false and
					// isQuestionWriterTracker is false.
					string strRenderingType = StringTable.StringTable.Get(22436);
					bool isMathType = true;
					try
					{
						// Index 0 must parse with bool.Parse, which accepts "true" or "false" in
						// any case. If it is true, index 1 supplies the rendering type. If parsing
						// or any read in the block throws, the catch picks entry 22540.
						string renderingIsMathtype = ReadSettingValue(metadataNode, 618, true, StringTable.StringTable.Get(7334), 0);
						isMathType = bool.Parse(renderingIsMathtype);

						if (isMathType)
						{
							strRenderingType = ReadSettingValue(metadataNode, 618, true, StringTable.StringTable.Get(7334), 1);
						}

						if (isQuestionWriterTracker && !isMathType)
							strRenderingType = StringTable.StringTable.Get(22540);
					}
					catch (System.Exception)
					{
						strRenderingType = StringTable.StringTable.Get(22540);
					}

					// HeadElements keeps each rendering type once, however many such children
					// occur. requiresMathJax is set whichever type was chosen.
					if (!HeadElements.Contains(strRenderingType))
						HeadElements.Add(strRenderingType);
					requiresMathJax = true;
				}
			}
			return resBody;
		}

        /// <summary>
        /// Walks children the same way RenderChildren does. Three wrapper types recurse between
        /// their own opening and closing pairs, and one type emits a scoring block. The metadata
        /// node is looked up only when that scoring branch runs.
        /// </summary>
        private string RenderTagMarkup(System.Xml.XmlNode node)
        {
            string resBody;

            resBody = "";
            System.Xml.XmlNodeList childNodes = node.SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;
            for (int i = 0; i < childNodes.Count; i++)
            {
                string strNodeType = childNodes.Item(i).Attributes[StringTable.StringTable.Get(1816)].Value;
                if (strNodeType == StringTable.StringTable.Get(23318))
                {
                    resBody += StringTable.StringTable.Get(23370);
                    resBody += RenderTagMarkup(childNodes.Item(i));
                    resBody += StringTable.StringTable.Get(23384);
                }
                else if (strNodeType == StringTable.StringTable.Get(23336))
                {
                    resBody += StringTable.StringTable.Get(23400);
                    resBody += RenderTagMarkup(childNodes.Item(i));
                    resBody += StringTable.StringTable.Get(23412);
                }
                else if (strNodeType == StringTable.StringTable.Get(23352))
                {
                    resBody += StringTable.StringTable.Get(23426);
                    resBody += RenderTagMarkup(childNodes.Item(i));
                    resBody += StringTable.StringTable.Get(23440);
                }
                else if (strNodeType == StringTable.StringTable.Get(9202))
                {
                    System.Xml.XmlNode metadataNode = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.Get(9326));
                    string strFlashScoring = GetFieldValue(childNodes.Item(i), metadataNode, 543);
                    string strAsSCORM = GetFieldValue(childNodes.Item(i), metadataNode, 302);
                    string strScoringType = GetFieldValue(childNodes.Item(i), metadataNode, 301);
                    string strFlashDataKey = StringTable.StringTable.Get(23456);
                    // The scoring type is compared in lowercase. A value that matches nothing
                    // keeps entry 23456, the same key the first comparison selects.
                    string strScoringTypeLower = strScoringType.ToLower();
                    if (strScoringTypeLower == StringTable.StringTable.Get(23476))
                    {
                        strFlashDataKey = StringTable.StringTable.Get(23456);
                    }
                    else if (strScoringTypeLower == StringTable.StringTable.Get(23496))
                    {
                        strFlashDataKey = StringTable.StringTable.Get(23632);
                    }
                    else if (strScoringTypeLower == StringTable.StringTable.Get(23524))
                    {
                        strFlashDataKey = StringTable.StringTable.Get(23646);
                    }
                    else if (strScoringTypeLower == StringTable.StringTable.Get(23570))
                    {
                        strFlashDataKey = StringTable.StringTable.Get(23662);
                    }
                    else if (strScoringTypeLower == StringTable.StringTable.Get(23592))
                    {
                        strFlashDataKey = StringTable.StringTable.Get(23676);
                    }
                    // The chosen key appears twice in the output and is inserted unescaped.
                    // strFlashScoring goes through EscapeScoreIdentifier and strAsSCORM goes
                    // through EscapeString.
                    resBody += StringTable.StringTable.Get(7854) + strFlashDataKey + StringTable.StringTable.Get(23692) + EscapeScoreIdentifier(strFlashScoring) + StringTable.StringTable.Get(16856) + EscapeString(strAsSCORM) + StringTable.StringTable.Get(23724) + strFlashDataKey + StringTable.StringTable.Get(7872);
                }

            }
            return resBody;
        }


		/// <summary>
		/// 
		/// a function to build the response field.
		/// </summary>
		/// <param name="node"> 
		/// XmlNode that contains ActionScript/question structure.
		/// </param>
		/// <param name="strTempResponse"> 
		/// string that contains the portion of the question's response field
		/// that was found previous to calling this function.
		/// </param>
		/// <param name="resIdent">
		/// string that is the identification of the identifier tag associated
		/// with the question response.
		/// </param>
		private string AppendHeaderBlock(System.Xml.XmlNode node, string strTempResponse, string resIdent)
		{
			// Reads exhibit setting 408, then appends four parts in a fixed order: an opening,
			// resIdent wrapped, the exhibit value wrapped, and a closing. Callers must use the
			// returned string, because the argument is not changed in place.
			string strExhibitFields = GetExhibitValue(node, 408, false, StringTable.StringTable.Get(7334), 0, encodeValues);

			strTempResponse += StringTable.StringTable.Get(23732);
			strTempResponse = strTempResponse + StringTable.StringTable.Get(17460) + resIdent + StringTable.StringTable.Get(17590);
			strTempResponse = strTempResponse + StringTable.StringTable.Get(23960) + strExhibitFields + StringTable.StringTable.Get(19808);
			strTempResponse += StringTable.StringTable.Get(17932);
			return strTempResponse;
		}

		private string AppendParagraph(System.Xml.XmlNode node, string strTempResponse, string resIdent)
		{
			// Reads the same setting 408 through TotalScoreSyncTracking instead of
			// GetExhibitValue, then wraps the value between entry 24092 and the shared closing
			// text 23128.
			string strExhibitFields = TotalScoreSyncTracking(node, 408, false, StringTable.StringTable.Get(7334), 0, encodeValues);
			strTempResponse += StringTable.StringTable.Get(24092);
			strTempResponse += strExhibitFields;
			strTempResponse += StringTable.StringTable.Get(23128);
			return strTempResponse;
		}

		private string BuildLicensedBlock(System.Xml.XmlNode node, bool includeIdentifiers, bool isReadOnly, string strExhibitFields, string IdentifierList, string strAreaList, int index)
		{
			// Starts from an empty string, unlike the Append methods, which extend a string passed
			// in.
			string strTempResponse = "";
			string strHotspotIdentifier = "";
			string strImageIdentifier = strHotspotIdentifier;

			// Under a professional license, settings 492 and 536 supply the identifiers, and an
			// empty 536 falls back to the hotspot identifier. Any exception is swallowed, leaving
			// whatever was assigned up to that point.
			try
			{
				if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
				{
					string strHotspotIdentifierPath = ReadSettingValue(node, 492, false, StringTable.StringTable.Get(7334), 0);
					if (strHotspotIdentifierPath != null && strHotspotIdentifierPath != "")
					{
						strHotspotIdentifier = strHotspotIdentifierPath;
					}

					strImageIdentifier = ReadSettingValue(node, 536, false, StringTable.StringTable.Get(7334), 0);
					if (strImageIdentifier.Equals(""))
					{
						strImageIdentifier = strHotspotIdentifier;
					}
				}
			}
			catch (System.Exception) { }

			string strExhibitPath = GetExhibitValue(node, 375, false, StringTable.StringTable.Get(7334), 0, encodeValues);
			string strImagePath = GetExhibitValue(node, 376, false, StringTable.StringTable.Get(7334), 0, encodeValues);

			// This check runs after the try block, so a basic license always ends with entry 24142
			// as the hotspot identifier, whatever was read above.
			if (Shared.Miscellenous.Utilities.IsBasicLicense())
			{
				strHotspotIdentifier = StringTable.StringTable.Get(24142);
			}

			string strOptionValue = "";
			// The option value is filled only when setting 331 at index 0, lowercased, equals
			// entry 2092. Otherwise an empty string is inserted.
			if (ReadOptionValue(node, 331, false, StringTable.StringTable.Get(7334), 0).ToLower().Equals(StringTable.StringTable.Get(2092)))
			{
				strOptionValue = ReadOptionValue(node, 331, false, StringTable.StringTable.Get(7334), 1);
			}

			// Output order is the exhibit path block, then the option and image block, then the
			// identifier block.
			strTempResponse += StringTable.StringTable.Get(24168) + strExhibitPath + StringTable.StringTable.Get(24478);
			string strTempResponseSeg = strTempResponse;
			strTempResponse = strTempResponseSeg + StringTable.StringTable.Get(24572) + strOptionValue + StringTable.StringTable.Get(24652) + strImagePath + StringTable.StringTable.Get(24478);

			// The identifier block is added only when identifiers are requested and the field is
			// not read-only. IdentifierList, strAreaList and strExhibitFields are inserted exactly
			// as received, with no escaping here.
			if (includeIdentifiers && !isReadOnly)
			{
				strTempResponse += StringTable.StringTable.Get(24904) + IdentifierList + StringTable.StringTable.Get(25000) + strAreaList + StringTable.StringTable.Get(25024) + strExhibitFields + StringTable.StringTable.Get(24478);
			}
			return strTempResponse;
		}
	}
}
