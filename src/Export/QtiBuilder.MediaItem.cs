/*
 * Builds two variants of one media question's markup, a player version and a link version, and
 * returns one wrapped item for the current export mode. Settings come from the options element of
 * the document in xmlDocument and from helper readers. Scripts the media type needs are recorded in
 * the shared HeadElements collection, so repeated calls add each entry once. The answer choices are
 * appended to both variants. Flags on the instance then choose which variant, if any, goes to
 * BuildItemMarkup.
 */
using System;
using System.Xml;
using System.Web;
using System.IO;

using Generic;
using Shared.Miscellenous;

using ICSharpCode.SharpZipLib.Zip;
 
namespace Export
{
    public partial class QtiBuilder
    {
        private string BuildMediaItem(XmlNode node, int index, string path, string mode)
        {
            XmlNode optionsNode = this.xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
            string itemId = node.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
            string requiredAttribute = node.Attributes.GetNamedItem(StringTable.StringTable.dRxfdpXGkd(1914)).Value;
            // itemId must be read first because ExtractNodeValue takes it, and itemName then feeds
            // the label, both paths, the title and the prompt.
            string itemName = this.ExtractNodeValue(node, optionsNode, itemId);
            string label = this.BaseTemplate;
            // The label comes from BaseTemplate unless that is null or either of the flags
            // IsMultipleFormat and IsAppendedOutput is set. In those cases it is rebuilt from itemName, with a
            // suffix added when EscapeValues is true.
            if (label == null || this.IsMultipleFormat || this.IsAppendedOutput)
            {
                label = itemName + (this.EscapeValues ? StringTable.StringTable.dRxfdpXGkd(13078) : "");
            }
            // fullPath appends a separator and itemName to basePath. For example, path "out/" and
            // label "Q1" give basePath "out/Q1", and fullPath is that plus the separator and "Q1".
            string fullPath = path + label + StringTable.StringTable.dRxfdpXGkd(7968) + itemName;
            string basePath = path + label;
            string playerMarkup = "";
            string linkMarkup = "";
            try
            {
                // In the mode tested below, the media file read here is replaced by a fixed name.
                // That name is excluded again when scripts are recorded further down.
                string mediaFile = this.GetInheritedValue(node, optionsNode, 550, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (mode == StringTable.StringTable.dRxfdpXGkd(18760))
                {
                    mediaFile = StringTable.StringTable.dRxfdpXGkd(66736);
                }
                string fileName = Path.GetFileNameWithoutExtension(mediaFile);
                char[] separator = new char[]
                {
                    '.'
                };
                // Only the text before the first dot is kept, so a file name of "clip.v2.mp4"
                // first loses ".mp4" and then becomes "clip".
                string mediaName = fileName.Split(separator)[0];
                // If the character four places from the end matches the table entry, the last four
                // characters are cut off. A ten-character name is checked at index 6 and keeps its
                // first six characters.
                if (mediaName.Length >= 4 && mediaName.Substring(mediaName.Length - 4, 1).Equals(StringTable.StringTable.dRxfdpXGkd(1860)))
                {
                    mediaName = mediaName.Substring(0, mediaName.Length - 4);
                }
                string parameters = HttpUtility.UrlDecode(this.baeIxdewyA(node, optionsNode, 115));
                if (mode == StringTable.StringTable.dRxfdpXGkd(18760))
                {
                    // Each setting is lowercased before the comparison, so a mixed-case value
                    // still matches a lowercase entry.
                    bool firstSetting = this.ReadProperty(optionsNode, 363, false).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092));
                    bool secondSetting = this.ReadSettingValue(optionsNode, 503, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092));
                    int count = 0;
                    // The same setting is read at index 0 as an on/off flag and at index 1 as the
                    // count. When the flag is off, count stays 0. When the count text is not
                    // numeric, int.Parse throws and the catch below passes the error on.
                    bool hasCount = this.ReadSettingValue(optionsNode, 502, false, StringTable.StringTable.dRxfdpXGkd(7334), 0).ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092));
                    if (hasCount)
                    {
                        count = int.Parse(this.ReadSettingValue(optionsNode, 502, false, StringTable.StringTable.dRxfdpXGkd(7334), 1));
                    }
                    // Concatenating the booleans as objects writes "True" or "False", so the
                    // receiving side has to accept that capitalization.
                    parameters = string.Concat(new object[]
                    {
                        StringTable.StringTable.dRxfdpXGkd(66768),
                        firstSetting,
                        StringTable.StringTable.dRxfdpXGkd(66802),
                        secondSetting,
                        StringTable.StringTable.dRxfdpXGkd(66864),
                        count
                    });
                    int paramIndex = 0;
                    // Entries are read at indexes 0, 1, 2 and so on, and reading stops at the
                    // first null or empty value. A gap therefore hides every later entry.
                    while (this.GetInheritedRawValue(node, optionsNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), paramIndex) != null && this.GetInheritedRawValue(node, optionsNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), paramIndex) != "")
                    {
                        string encodedValue = HttpUtility.UrlEncode(this.GetInheritedRawValue(node, optionsNode, 342, StringTable.StringTable.dRxfdpXGkd(7334), paramIndex));
                        encodedValue = encodedValue.Replace(StringTable.StringTable.dRxfdpXGkd(57716), StringTable.StringTable.dRxfdpXGkd(57722));
                        parameters = string.Concat(new object[]
                        {
                            parameters,
                            StringTable.StringTable.dRxfdpXGkd(66928),
                            paramIndex,
                            StringTable.StringTable.dRxfdpXGkd(13292),
                            encodedValue
                        });
                        paramIndex++;
                    }
                }
                // Insert(0) puts this script ahead of everything already recorded, while the other
                // scripts are appended at the end. The Contains check stops repeated items from
                // adding the same entry twice.
                if (mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(66948)) && !this.HeadElements.Contains(StringTable.StringTable.dRxfdpXGkd(20674)))
                {
                    this.HeadElements.Insert(0, StringTable.StringTable.dRxfdpXGkd(20674));
                }
                if ((mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(66964)) || mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(67034))) && !this.HeadElements.Contains(StringTable.StringTable.dRxfdpXGkd(67080)))
                {
                    this.HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(67080));
                }
                // The media file itself is recorded with a prefix only when it is not the fixed
                // file chosen for the special mode.
                if (mediaFile.ToLower().EndsWith(StringTable.StringTable.dRxfdpXGkd(67144)) && !mediaFile.EndsWith(StringTable.StringTable.dRxfdpXGkd(66736)) && !this.HeadElements.Contains(StringTable.StringTable.dRxfdpXGkd(3980) + mediaFile))
                {
                    this.HeadElements.Add(StringTable.StringTable.dRxfdpXGkd(3980) + mediaFile);
                }
                string previousMarkup = playerMarkup;
                // previousMarkup is always empty here, so the player variant starts fresh on every
                // call.
                playerMarkup = string.Concat(new string[]
                {
                    previousMarkup,
                    StringTable.StringTable.dRxfdpXGkd(60430),
                    itemName,
                    StringTable.StringTable.dRxfdpXGkd(67152),
                    this.EscapeAttribute(mediaName),
                    StringTable.StringTable.dRxfdpXGkd(67186),
                    this.EscapeAttribute(mediaFile),
                    StringTable.StringTable.dRxfdpXGkd(67232),
                    this.EscapeAttribute(mediaName),
                    StringTable.StringTable.dRxfdpXGkd(67264),
                    this.ReadNumericValue(node, optionsNode),
                    StringTable.StringTable.dRxfdpXGkd(67354),
                    this.EscapeAttribute(parameters),
                    StringTable.StringTable.dRxfdpXGkd(67412)
                });
                // Unlike the player variant, the link variant leaves out the mediaName segment
                // after itemName. Instead it carries the URL-encoded, attribute-escaped fullPath.
                linkMarkup = string.Concat(new string[]
                {
                    linkMarkup,
                    StringTable.StringTable.dRxfdpXGkd(60430),
                    itemName,
                    StringTable.StringTable.dRxfdpXGkd(67186),
                    this.EscapeAttribute(mediaFile),
                    StringTable.StringTable.dRxfdpXGkd(67232),
                    this.EscapeAttribute(mediaName),
                    StringTable.StringTable.dRxfdpXGkd(67264),
                    this.ReadNumericValue(node, optionsNode),
                    StringTable.StringTable.dRxfdpXGkd(67510),
                    this.EscapeAttribute(HttpUtility.UrlEncode(fullPath).Replace(StringTable.StringTable.dRxfdpXGkd(57716), StringTable.StringTable.dRxfdpXGkd(57722))),
                    StringTable.StringTable.dRxfdpXGkd(7954),
                    this.EscapeAttribute(parameters),
                    StringTable.StringTable.dRxfdpXGkd(67412)
                });
                // A missing child element throws here, and the catch passes the error on
                // instead of exporting the item without any choices.
                XmlNodeList childNodes = node.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(1802)).ChildNodes;
                for (int i = 0; i < childNodes.Count; i++)
                {
                    // Each child must have this attribute, or reading .Value throws and the
                    // export of this item fails.
                    string childType = childNodes.Item(i).Attributes[StringTable.StringTable.dRxfdpXGkd(1816)].Value;
                    if (childType != null && childType == StringTable.StringTable.dRxfdpXGkd(8836))
                    {
                        // The letter comes from the child's position among all children, with 97
                        // giving 'a'. If child 1 is skipped, the choices read 'a' and 'c'.
                        playerMarkup = string.Concat(new object[]
                        {
                            playerMarkup,
                            StringTable.StringTable.dRxfdpXGkd(50026),
                            (char)(97 + i),
                            StringTable.StringTable.dRxfdpXGkd(19086)
                        });
                        // The same rendered body is added to both variants, so the choices match
                        // between them.
                        playerMarkup += this.RenderNodeBody(childNodes.Item(i));
                        playerMarkup += StringTable.StringTable.dRxfdpXGkd(67606);
                        linkMarkup = string.Concat(new object[]
                        {
                            linkMarkup,
                            StringTable.StringTable.dRxfdpXGkd(50026),
                            (char)(97 + i),
                            StringTable.StringTable.dRxfdpXGkd(19086)
                        });
                        linkMarkup += this.RenderNodeBody(childNodes.Item(i));
                        linkMarkup += StringTable.StringTable.dRxfdpXGkd(67606);
                    }
                }
                // Both variants are closed only when the loop finishes without an exception.
                playerMarkup += StringTable.StringTable.dRxfdpXGkd(65336);
                linkMarkup += StringTable.StringTable.dRxfdpXGkd(65336);
            }
            catch (Exception)
            {
                throw;
            }
            // linkHtml is built outside the try, from the linkMarkup completed inside it.
            string linkHtml = this.BuildLinkMarkup(node, optionsNode, itemId + StringTable.StringTable.dRxfdpXGkd(67658), StringTable.StringTable.dRxfdpXGkd(2092), linkMarkup);
            string anchor = StringTable.StringTable.dRxfdpXGkd(51632) + itemId + StringTable.StringTable.dRxfdpXGkd(67686);
            string titleMarkup = string.Concat(new string[]
            {
                StringTable.StringTable.dRxfdpXGkd(57822),
                itemId,
                StringTable.StringTable.dRxfdpXGkd(57086),
                itemName,
                StringTable.StringTable.dRxfdpXGkd(67752)
            });
            string emptyBody = "";
            string promptMarkup = StringTable.StringTable.dRxfdpXGkd(67832) + itemName + StringTable.StringTable.dRxfdpXGkd(67904);
            string emptyTitle = "";
            bool enabled = true;
            // The branches are checked in order, and IsBulkFormat takes priority over every other
            // flag. It still uses the link HTML, but with the prompt and title.
            if (this.IsBulkFormat)
            {
                return this.BuildItemMarkup(node, optionsNode, itemId, basePath, label, itemName, fullPath, index, promptMarkup, titleMarkup, "", linkHtml, "", anchor, "", this.ReadNumericValue(node, optionsNode), enabled, true, false);
            }
            // Both IsInlineFormat branches pass an empty body and an empty title, leaving only the
            // link HTML and the anchor.
            if (this.IsInlineFormat && this.EscapeValues)
            {
                return this.BuildItemMarkup(node, optionsNode, itemId, basePath, label, itemName, fullPath, index, "", "", "", linkHtml, "", anchor, "", this.ReadNumericValue(node, optionsNode), enabled, false, false);
            }
            if (this.IsInlineFormat)
            {
                return this.BuildItemMarkup(node, optionsNode, itemId, basePath, label, itemName, fullPath, index, emptyBody, emptyTitle, "", linkHtml, "", anchor, "", this.ReadNumericValue(node, optionsNode), enabled, false, false);
            }
            if (this.IsMultipleFormat || this.IsAppendedOutput)
            {
                return "";
            }
            // This default case is the only one that places the player variant in the body.
            return this.BuildItemMarkup(node, optionsNode, itemId, basePath, label, itemName, fullPath, index, playerMarkup, titleMarkup, "", linkHtml, "", anchor, "", this.ReadNumericValue(node, optionsNode), enabled, true, false);
        }
    }
}
