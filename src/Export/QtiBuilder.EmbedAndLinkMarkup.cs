/*
 * Builds the markup around a question item (media, feedback, links, conditional blocks and numeric
 * values) in the form each output format needs. BuildEmbedMarkup assembles five variants in
 * parallel, one per format plus a default, and returns the one chosen by the format flags in fixed
 * priority. Media handling shares HeadElements and requiresMediaElement with the rest of the
 * class, so entries guarded by that flag are added only while it is false. Several settings are
 * read only when Utilities.IsBasicLicense returns false; otherwise fixed defaults apply.
 * BuildWithDefaults and BuildWithOptions forward to BuildItemMarkup with fixed trailing flags.
 */
using System;

using System.Windows.Forms;
using System.Xml;

namespace Export
{
	/// <summary>
	/// QtiBuilder class, which builds a QTI compatible XML document file,
	/// appropriate for exportation to a QTI compliant LMS or system.
	/// </summary>
	public partial class QtiBuilder
	{
		/// <summary>
		/// markup is the default form, bulkMarkup the bulk, secondMarkup the inline, thirdMarkup
		/// the multiple and appendedMarkup the appended form; closingMarkup goes into all five, and
		/// closingFirst moves it ahead of the default form's closing fragments and drops the type
		/// texts from the default, inline and bulk forms.
		/// </summary>
		private string BuildEmbedMarkup(System.Xml.XmlNode itemNode, System.Xml.XmlNode settingsNode, string idSuffix, int questionNumber, string closingMarkup, bool closingFirst, bool alternateStyle, string anchorName)
		{
			string markup = "";
			string bulkMarkup = "";
			string secondMarkup = "";
			string thirdMarkup = "";
			string appendedMarkup = "";
			string styleValue = StringTable.StringTable.dRxfdpXGkd(41216);
			bool hasMedia = false;
			// Under the basic license hasMedia stays false and every media branch below is
			// skipped.
			if (!Shared.Miscellenous.Utilities.IsBasicLicense())
			{
				hasMedia = GetInheritedValue(itemNode, settingsNode, 341, StringTable.StringTable.dRxfdpXGkd(7334), 0).Length > 0;
			}
			// mediaSize falls back to 80 when setting 426 cannot be converted, since the exception
			// is swallowed.
			int mediaSize = 80;
			try
			{
				mediaSize = System.Convert.ToInt32(GetEncodedValue(settingsNode, 426, false, encodeValues));
			}
			catch
			{
			}
			string mediaFile = "";
			// silentMode is true only when the lower-cased setting 412 equals the compared table
			// value.
			bool silentMode = ReadSettingValue(settingsNode, 412, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(970));
			string mediaMarkup = "";
			if (hasMedia)
			{
				mediaFile = GetInheritedRawValue(itemNode, settingsNode, 341, StringTable.StringTable.dRxfdpXGkd(7334), 0);
				// Files with either recognised extension get direct media markup; the first such
				// file inserts one head entry at the front of HeadElements and appends two, and
				// requiresMediaElement stops later items from adding them again.
				if (mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(43254)))
				{
					mediaMarkup += StringTable.StringTable.dRxfdpXGkd(43266) + EscapeAttribute(mediaFile) + StringTable.StringTable.dRxfdpXGkd(43364);
					if (!requiresMediaElement)
					{
						HeadElements.Insert(0, StringTable.StringTable.dRxfdpXGkd(20674));
						HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(20724));
						HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(20820));
						requiresMediaElement = true;
					}
				}
				else if (mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(43454)))
				{
					mediaMarkup += StringTable.StringTable.dRxfdpXGkd(43466) + EscapeAttribute(mediaFile) + StringTable.StringTable.dRxfdpXGkd(43364);
					if (!requiresMediaElement)
					{
						HeadElements.Insert(0, StringTable.StringTable.dRxfdpXGkd(20674));
						HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(20724));
						HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(20820));
						requiresMediaElement = true;
					}
				}
			}
			string title = GetEncodedValue(settingsNode, 25, false, encodeValues);
			string typeText = xNpIL63oRq(itemNode, settingsNode, 340, encodeValues);
			string bulkText = gOaIbWxS24(itemNode, settingsNode, 340, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);
			string secondText = mk0I47dgOG(itemNode, settingsNode, 340, StringTable.StringTable.dRxfdpXGkd(7334), 0, encodeValues);
			// The identifier is the cleaned setting 340 with idSuffix appended; it feeds the
			// multiple and appended forms.
			string identifier = CleanText(GetInheritedRawValue(itemNode, settingsNode, 340, StringTable.StringTable.dRxfdpXGkd(7334), 0));
			identifier += idSuffix;
			bool shuffle = ReadSettingValue(settingsNode, 414, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(970));
			// The title block is added while shuffle is off and RetryCount is below 2, each time
			// raising RetryCount, so starting from 0 at most two calls emit it.
			if (!shuffle && RetryCount < 2)
			{
				markup += StringTable.StringTable.dRxfdpXGkd(17460) + title + StringTable.StringTable.dRxfdpXGkd(43564);
				RetryCount++;
			}
			bool hasFeedback = true;
			if (!Shared.Miscellenous.Utilities.IsBasicLicense()) // check license info
			{
				// Outside the basic license, setting 353 must hold text bool.Parse accepts, such
				// as True or false; other text throws FormatException.
				hasFeedback = bool.Parse(ReadSettingValue(settingsNode, 353, false, StringTable.StringTable.dRxfdpXGkd(7334), 0));
			}
			if (hasFeedback)
			{
				string comment = GetEncodedValue(settingsNode, 382, false, encodeValues);
				string commentIndex = jm3Itj0U8u(settingsNode, 382, false, encodeValues);
				string feedback = GetEncodedValue(settingsNode, 383, false, encodeValues);
				string feedbackIndex = jm3Itj0U8u(settingsNode, 383, false, encodeValues);
				string modeValue = StringTable.StringTable.dRxfdpXGkd(43636);
				if (!shuffle)
				{
					modeValue = StringTable.StringTable.dRxfdpXGkd(43658);
				}
				int number = questionNumber;
				int order = DisplayOrder;
				// Feedback markup needs a positive question number; the default form uses the
				// encoded comment and feedback with the number and DisplayOrder, the bulk form
				// their jm3Itj0U8u values.
				if (number > 0)
				{
					markup += StringTable.StringTable.dRxfdpXGkd(43676) + modeValue + StringTable.StringTable.dRxfdpXGkd(43754) + comment + StringTable.StringTable.dRxfdpXGkd(1748) + number + StringTable.StringTable.dRxfdpXGkd(1748) + feedback + StringTable.StringTable.dRxfdpXGkd(1748) + order + StringTable.StringTable.dRxfdpXGkd(23724) + modeValue + StringTable.StringTable.dRxfdpXGkd(43802);
					bulkMarkup += StringTable.StringTable.dRxfdpXGkd(43852) + commentIndex + StringTable.StringTable.dRxfdpXGkd(1748) + number + StringTable.StringTable.dRxfdpXGkd(1748) + feedbackIndex + StringTable.StringTable.dRxfdpXGkd(1748) + order + StringTable.StringTable.dRxfdpXGkd(43920);
				}
			}
			// The alternate style applies only to media that is present, not silent and not one of
			// the two direct types; the same test guards the sized or captioned block below.
			if (hasMedia && !silentMode && mediaMarkup.Length == 0)
			{
				styleValue = StringTable.StringTable.dRxfdpXGkd(44144);
			}
			markup += StringTable.StringTable.dRxfdpXGkd(43950) + styleValue + StringTable.StringTable.dRxfdpXGkd(16856);
			if (!shuffle || hasFeedback)
			{
				markup += StringTable.StringTable.dRxfdpXGkd(44028);
			}
			string mediaBlock = "";
			if (hasMedia && !silentMode && mediaMarkup.Length == 0)
			{
				string caption = GetEncodedValue(settingsNode, 600, false, encodeValues);
				string playerValue = StringTable.StringTable.dRxfdpXGkd(44096);
				// Files with this extension get a sized block and their head entry once, checked
				// with Contains; other files get a block using playerValue and the caption from
				// setting 600.
				if (mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(15108)))
				{
					mediaBlock += StringTable.StringTable.dRxfdpXGkd(44198) + EscapeAttribute(mediaFile) + StringTable.StringTable.dRxfdpXGkd(14930) + mediaSize + StringTable.StringTable.dRxfdpXGkd(44390);
					if (!HeadElements.Contains(StringTable.StringTable.dRxfdpXGkd(15120)))
					{
						HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(15120));
					}
				}
				else
				{
					mediaBlock += StringTable.StringTable.dRxfdpXGkd(44436) + playerValue + StringTable.StringTable.dRxfdpXGkd(44524) + EscapeAttribute(mediaFile) + StringTable.StringTable.dRxfdpXGkd(14930) + mediaSize + StringTable.StringTable.dRxfdpXGkd(44708) + caption + StringTable.StringTable.dRxfdpXGkd(44980);
				}
			}
			// Direct media markup takes priority; otherwise silent media reads the media value
			// again and gets a sized block, also adding the head entry at most once.
			if (mediaMarkup.Length > 0)
			{
				mediaBlock += mediaMarkup;
			}
			else if (hasMedia)
			{
				if (silentMode)
				{
					mediaFile = GetInheritedRawValue(itemNode, settingsNode, 341, StringTable.StringTable.dRxfdpXGkd(7334), 0);
					mediaBlock += StringTable.StringTable.dRxfdpXGkd(45066) + EscapeAttribute(mediaFile) + StringTable.StringTable.dRxfdpXGkd(14930) + mediaSize + StringTable.StringTable.dRxfdpXGkd(15054);
					if (mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(15108)) &&
						!HeadElements.Contains(StringTable.StringTable.dRxfdpXGkd(15120)))
					{
						HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(15120));
					}
				}
			}
			string extraMarkup = "";
			string mediaPrefix = "";
			string mediaReference = "";
			if (hasMedia)
			{
				// The size tag, size parameters, prefix and script reference exist only for
				// present media in a non-default format; the default form uses only mediaBlock.
				if (IsBulkFormat || IsInlineFormat || IsMultipleFormat || IsAppendedOutput)
				{
					bulkMarkup += BuildSizedTag(mediaFile);
					secondMarkup += BuildSizeParameters(mediaFile);
					mediaPrefix = StringTable.StringTable.dRxfdpXGkd(45182) + mediaFile + StringTable.StringTable.dRxfdpXGkd(45200);
					mediaReference = StringTable.StringTable.dRxfdpXGkd(45210) + EscapeScriptText(StringTable.StringTable.dRxfdpXGkd(45226) + mediaFile) + StringTable.StringTable.dRxfdpXGkd(9582);
				}
			}
			secondMarkup += extraMarkup;
			string blockValue = StringTable.StringTable.dRxfdpXGkd(45244);
			if (alternateStyle)
			{
				blockValue = StringTable.StringTable.dRxfdpXGkd(45282);
			}
			markup += StringTable.StringTable.dRxfdpXGkd(19724) + blockValue + StringTable.StringTable.dRxfdpXGkd(45326) + EscapeAttribute(StringTable.StringTable.dRxfdpXGkd(45354) + anchorName) + StringTable.StringTable.dRxfdpXGkd(16856) + mediaBlock;
			if (!closingFirst)
			{
				markup += StringTable.StringTable.dRxfdpXGkd(45382) + typeText + StringTable.StringTable.dRxfdpXGkd(45514);
				secondMarkup += StringTable.StringTable.dRxfdpXGkd(14238) + secondText + StringTable.StringTable.dRxfdpXGkd(45582);
				bulkMarkup += StringTable.StringTable.dRxfdpXGkd(45632) + bulkText + StringTable.StringTable.dRxfdpXGkd(45694);
			}
			string rendered = "";
			// Each match overwrites rendered, so only the last child with the matching type
			// attribute counts; bulk uses RenderChildren and the others RenderNodeBody, and the
			// selected node must exist or ChildNodes throws.
			System.Xml.XmlNodeList children = itemNode.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(1802)).ChildNodes;
			for (int i = 0; i < children.Count; i++)
			{
				string kind = children.Item(i).Attributes?[StringTable.StringTable.dRxfdpXGkd(1816)]?.Value;
				if (kind == StringTable.StringTable.dRxfdpXGkd(19010))
				{
					if (IsBulkFormat)
					{
						rendered = RenderChildren(children.Item(i));
					}
					else
					{
						rendered = RenderNodeBody(children.Item(i));
					}
				}
			}
			markup += rendered;
			secondMarkup += rendered;
			bulkMarkup += rendered;
			if (closingFirst)
			{
				markup += closingMarkup;
			}
			markup += StringTable.StringTable.dRxfdpXGkd(21348);
			markup += StringTable.StringTable.dRxfdpXGkd(44028);
			// thirdMarkup starts with the question number and media prefix before the identifier,
			// then adds BuildSectionText, which appendedMarkup also calls after its closing
			// markup.
			thirdMarkup += questionNumber + StringTable.StringTable.dRxfdpXGkd(45722) + mediaPrefix + identifier + StringTable.StringTable.dRxfdpXGkd(9582);
			thirdMarkup += BuildSectionText(itemNode, settingsNode, idSuffix, StringTable.StringTable.dRxfdpXGkd(20160), false, "");
			// appendedMarkup carries the script-escaped identifier, NextScriptId, the
			// ReadNumericValue result and the media reference.
			appendedMarkup += StringTable.StringTable.dRxfdpXGkd(45730) + EscapeScriptText(identifier) + StringTable.StringTable.dRxfdpXGkd(43240) + NextScriptId() + StringTable.StringTable.dRxfdpXGkd(45760) + ReadNumericValue(itemNode, settingsNode) + StringTable.StringTable.dRxfdpXGkd(45782) + mediaReference;
			if (!closingFirst)
			{
				markup += closingMarkup;
			}
			markup += StringTable.StringTable.dRxfdpXGkd(21348);
			secondMarkup += closingMarkup + StringTable.StringTable.dRxfdpXGkd(9582);
			bulkMarkup += closingMarkup + StringTable.StringTable.dRxfdpXGkd(9582);
			thirdMarkup += closingMarkup + StringTable.StringTable.dRxfdpXGkd(9582);
			appendedMarkup += closingMarkup + BuildSectionText(itemNode, settingsNode, idSuffix, StringTable.StringTable.dRxfdpXGkd(20160), false, "") + StringTable.StringTable.dRxfdpXGkd(9582);
			markup += StringTable.StringTable.dRxfdpXGkd(21348);
			// Bulk wins over inline, inline over multiple and multiple over appended when more
			// than one flag is set; with none set the default markup is returned.
			if (IsBulkFormat)
			{
				return bulkMarkup;
			}
			if (IsInlineFormat)
			{
				return secondMarkup;
			}
			if (IsMultipleFormat)
			{
				return thirdMarkup;
			}
			if (IsAppendedOutput)
			{
				return appendedMarkup;
			}
			return markup;
		}
		
		/// <summary>
		/// Dimensions come from Utilities.GetDefaultDimensions with the parent directory of
		/// outputPath; files with the checked extension get a multi-part tag naming the file and
		/// size twice, others one tag with name, width and height.
		/// </summary>
		private string BuildSizedTag(string fileName)
		{
			System.Drawing.Size size = Shared.Miscellenous.Utilities.GetDefaultDimensions(fileName, System.IO.Directory.GetParent(outputPath).ToString());
			if (fileName.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(15108)))
			{
				string tag = StringTable.StringTable.dRxfdpXGkd(22824) + StringTable.StringTable.dRxfdpXGkd(22886) + size.Width + StringTable.StringTable.dRxfdpXGkd(20220) + size.Height + StringTable.StringTable.dRxfdpXGkd(16618);
				tag = tag + StringTable.StringTable.dRxfdpXGkd(22920) + fileName + StringTable.StringTable.dRxfdpXGkd(22978);
				tag = tag + StringTable.StringTable.dRxfdpXGkd(22992) + fileName + StringTable.StringTable.dRxfdpXGkd(20244) + size.Width + StringTable.StringTable.dRxfdpXGkd(20220) + size.Height + StringTable.StringTable.dRxfdpXGkd(16618);
				tag += StringTable.StringTable.dRxfdpXGkd(23020);
				tag += StringTable.StringTable.dRxfdpXGkd(23044);
				tag += StringTable.StringTable.dRxfdpXGkd(14462);
				return tag;
			}
			else
			{
				object[] parts = new object[7];
				parts[0] = StringTable.StringTable.dRxfdpXGkd(45818);
				parts[1] = fileName;
				parts[2] = StringTable.StringTable.dRxfdpXGkd(20244);
				parts[3] = size.Width;
				parts[4] = StringTable.StringTable.dRxfdpXGkd(20220);
				parts[5] = size.Height;
				parts[6] = StringTable.StringTable.dRxfdpXGkd(45896);
				return string.Concat(parts);
			}
		}
		
		/// <summary>
		/// Files with the checked extension give nothing under EscapeValues and a sized parameter
		/// otherwise; other files give the bare name under EscapeValues and name, width and height
		/// otherwise. Dimensions are looked up even when unused.
		/// </summary>
		private string BuildSizeParameters(string fileName)
		{
			System.Drawing.Size size = Shared.Miscellenous.Utilities.GetDefaultDimensions(fileName, System.IO.Directory.GetParent(outputPath).ToString());
			if (fileName.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(15108)))
			{
				if (EscapeValues)
				{
					return "";
				}
				object[] parts = new object[7];
				parts[0] = StringTable.StringTable.dRxfdpXGkd(14864);
				parts[1] = fileName;
				parts[2] = StringTable.StringTable.dRxfdpXGkd(20244);
				parts[3] = size.Width;
				parts[4] = StringTable.StringTable.dRxfdpXGkd(20220);
				parts[5] = size.Height;
				parts[6] = StringTable.StringTable.dRxfdpXGkd(45922);
				return string.Concat(parts);
			}
			else if (EscapeValues)
			{
				return StringTable.StringTable.dRxfdpXGkd(20166) + fileName + StringTable.StringTable.dRxfdpXGkd(45922);
			}
			else
			{
				object[] aa = new object[7];
				aa[0] = StringTable.StringTable.dRxfdpXGkd(20166);
				aa[1] = fileName;
				aa[2] = StringTable.StringTable.dRxfdpXGkd(20244);
				aa[3] = size.Width;
				aa[4] = StringTable.StringTable.dRxfdpXGkd(20220);
				aa[5] = size.Height;
				aa[6] = StringTable.StringTable.dRxfdpXGkd(45922);
				return string.Concat(aa);
			}
		}
		
		/// <summary>
		/// The mode changes only for present media that is not silent, and a non-null BaseTemplate
		/// counts as silent; unlike BuildEmbedMarkup, this media check ignores the license.
		/// </summary>
		private string BuildLinkMarkup(System.Xml.XmlNode itemNode, System.Xml.XmlNode settingsNode, string linkId, string target, string content)
		{
			string result = "";
			string mode = StringTable.StringTable.dRxfdpXGkd(41216);
			bool hasMedia = GetInheritedValue(itemNode, settingsNode, 341, StringTable.StringTable.dRxfdpXGkd(7334), 0).Length > 0;
			bool silentMode = ReadSettingValue(settingsNode, 412, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(970)) ||
				BaseTemplate != null;
			if (hasMedia && !silentMode)
			{
				mode = StringTable.StringTable.dRxfdpXGkd(41236);
			}
			// The inline format without EscapeValues writes only the link id and content, omitting
			// target and mode.
			if (IsInlineFormat && !EscapeValues)
			{
				result += StringTable.StringTable.dRxfdpXGkd(45958) + linkId + StringTable.StringTable.dRxfdpXGkd(16856) + content + StringTable.StringTable.dRxfdpXGkd(40774);
			}
			else
			{
				result += StringTable.StringTable.dRxfdpXGkd(45958) + linkId + StringTable.StringTable.dRxfdpXGkd(46004) + target + StringTable.StringTable.dRxfdpXGkd(16856) + StringTable.StringTable.dRxfdpXGkd(46038) + mode + StringTable.StringTable.dRxfdpXGkd(16856) + content + StringTable.StringTable.dRxfdpXGkd(21348) + StringTable.StringTable.dRxfdpXGkd(40774);
			}
			return result;
		}
		
		private string BuildConditionalBlock(System.Xml.XmlNode itemNode, System.Xml.XmlNode settingsNode, string blockId)
		{
			// The block is on by default; outside the basic license it follows setting 352, where
			// bool.Parse throws on text other than true or false.
			string result = "";
			bool present = true;
			if (!Shared.Miscellenous.Utilities.IsBasicLicense()) // check license info
			{
				present = bool.Parse(ReadSettingValue(settingsNode, 352, false, StringTable.StringTable.dRxfdpXGkd(7334), 0));
			}
			if (present)
			{
				string text = GetEncodedValue(settingsNode, 381, false, encodeValues);
				result = jm3Itj0U8u(settingsNode, 381, false, encodeValues);
				// Both texts are computed either way; bulk wraps the jm3Itj0U8u value for setting
				// 381, the other forms the encoded one.
				if (IsBulkFormat)
				{
					result = StringTable.StringTable.dRxfdpXGkd(46116) + blockId + StringTable.StringTable.dRxfdpXGkd(1748) + result + StringTable.StringTable.dRxfdpXGkd(46170);
				}
				else
				{
					result = StringTable.StringTable.dRxfdpXGkd(46204) + blockId + StringTable.StringTable.dRxfdpXGkd(1748) + text + StringTable.StringTable.dRxfdpXGkd(46392);
				}
			}
			return result;
		}
		
		/// <summary>
		/// The basic license always yields the default table value; otherwise setting 345 is
		/// returned unchanged if double.Parse accepts it in the current culture, and replaced by
		/// the default if parsing throws, including for null.
		/// </summary>
		private string ReadNumericValue(System.Xml.XmlNode itemNode, System.Xml.XmlNode settingsNode)
		{
			string value = StringTable.StringTable.dRxfdpXGkd(46440);
			if (!Shared.Miscellenous.Utilities.IsBasicLicense())
			{
				value = GetItemSetting(itemNode, settingsNode, 345);
				try
				{
					double.Parse(value);
				}
				catch (System.Exception)
				{
					value = StringTable.StringTable.dRxfdpXGkd(46440);
				}
			}
			return value;
		}
		
		private string BuildWithDefaults(System.Xml.XmlNode itemNode, System.Xml.XmlNode settingsNode, string idSuffix, string title, string prompt, string responses, string feedback, int number, string labelText, string conditionText, string scoreText, string hintText, string styleText, string resourceText, string closingText)
		{
			// Passes every argument to BuildItemMarkup, adding the ReadNumericValue result and
			// false, true, false as the last three flags.
			return BuildItemMarkup(itemNode, settingsNode, idSuffix, title, prompt, responses, feedback, number, labelText, conditionText, scoreText, hintText, styleText, resourceText, closingText, ReadNumericValue(itemNode, settingsNode), false, true, false);
		}
		
		private string BuildWithOptions(System.Xml.XmlNode itemNode, System.Xml.XmlNode settingsNode, string idSuffix, string title, string prompt, string responses, string feedback, int number, string labelText, string conditionText, string scoreText, string hintText, string styleText, string resourceText, string closingText, string duration, bool flag)
		{
			// Same forwarding, except the caller supplies the value and the first trailing flag;
			// the last two stay true and false.
			return BuildItemMarkup(itemNode, settingsNode, idSuffix, title, prompt, responses, feedback, number, labelText, conditionText, scoreText, hintText, styleText, resourceText, closingText, duration, flag, true, false);
		}
	}
}
