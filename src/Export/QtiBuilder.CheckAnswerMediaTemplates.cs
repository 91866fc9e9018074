/*
 * Fills format templates with text built from an XML node's properties, one method per kind of
 * content: check-answer conditions, unit values, file references, action links and ident names.
 * Each method except SendStatusMessage is gated by a StringTable.JsffAC1Pdf check, which leaves y
 * untouched, placeholders included, when the gate does not pass. Each reads properties by looking
 * up a definition row in DataAccess.dsNodeSystem.Properties and passing it, with the node selected
 * by dRxfdpXGkd(9326), to PropertyShared.GetValue. ID chains are resolved through
 * DynamicContent.GetIdentChainFromIDChain, auxiliaryText is inserted before the first separator,
 * and Constants.referenceNotAvailable stands in when resolution returns null. The caller must put
 * the template in y first; the methods read the shared xmlDocument, namespaceManager,
 * auxiliaryText and buildType fields and replace y with the formatted result.
 */
namespace Export
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using System.Xml;
    using ICSharpCode.SharpZipLib.Zip;
    using Shared;
    using Shared.Controls;
    using Shared.DAL;
    using Shared.Dynamics;

    public partial class QtiBuilder
    {
        #region Private Methods
        private void FormatCheckAnswer(XmlNode e, ref string y)
        {
            // Unlike the other formatters, this body runs only when JsffAC1Pdf(156) returns false.
            if (!StringTable.StringTable.JsffAC1Pdf(156))
            {
                string c = e.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
                XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
                // Property definition rows are fetched by primary key; row 323 holds the
                // conditional rule text for the node.
                DataRow dataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(323);
                string conditionalRules = PropertyShared.GetValue(e, node, dataRow, namespaceManager, null, false);
                string text = "";
                string text2 = "";
                string text3 = "";
                string str2 = "";
                // Everything after the first dRxfdpXGkd(1860) separator, one character skipped; if
                // the separator is absent, IndexOf gives -1 and s is the whole rule. After the ';'
                // split, field 0 is the tagged left reference, field 1 the right reference or
                // comparison key, and field 2 the compared value.
                string s = conditionalRules.Substring(conditionalRules.IndexOf(StringTable.StringTable.dRxfdpXGkd(1860)) + 1);
                char[] chArray2 = new char[] { ';' };
                string[] strArray;
                string localRefChainFromLocalID;
                CheckAnswerControl.CheckType type;
                string[] strArray2;
                string str4;
                XmlNode parentNode;
                strArray = s.Split(chArray2);
                // An empty rule skips all parsing, so y is formatted with an empty string at the
                // end.
                if (conditionalRules.Length > 0)
                {
                    // The prefix before the separator must name a CheckType exactly: this
                    // Enum.Parse is case-sensitive and throws on an unknown name, and Substring(0,
                    // -1) throws if the separator is missing.
                    type = (CheckAnswerControl.CheckType)Enum.Parse(typeof(CheckAnswerControl.CheckType), conditionalRules.Substring(0, conditionalRules.IndexOf(StringTable.StringTable.dRxfdpXGkd(1860))));
                    text2 = strArray[0];
                    str2 = "";
                    // An empty left reference clears y entirely instead of formatting it.
                    if (text2.Length < 1)
                    {
                        y = "";
                        return;
                    }
                    // The first character is a tag. For 'I', the part after the last
                    // dRxfdpXGkd(7968) separator, with two characters skipped, becomes the suffix.
                    // For example, with length 12 and the last separator at index 7, text2 becomes
                    // characters 2 to 6 and str2 starts at index 9. Any other tag only drops the
                    // first character.
                    if (text2[0] == 'I')
                    {
                        str2 = text2.Substring(text2.LastIndexOf(StringTable.StringTable.dRxfdpXGkd(7968)) + 2);
                        text2 = text2.Substring(2, text2.LastIndexOf(StringTable.StringTable.dRxfdpXGkd(7968)) - 2);
                    }
                    else
                    {
                        text2 = text2.Substring(1);
                    }
                    if (str2.Length > 0)
                    {
                        // The suffix is wrapped in template 10816, the same wrapper SetCurrentItem
                        // links use.
                        str2 = string.Format(StringTable.StringTable.dRxfdpXGkd(10816), str2);
                    }
                    if (buildType == BuildType.QtiExport)
                    {
                        // For QTI export, the second-to-last dot segment names the item the
                        // reference belongs to; "a.b.c" gives "b". The split needs at least two
                        // segments, or index Length - 2 is out of range.
                        char[] chArray = new char[] { '.' };
                        strArray2 = text2.Split(chArray);
                        str4 = strArray2[strArray2.Length - 2];
                        // Walks up two levels at a time from e's grandparent. The first ancestor
                        // whose 1816 attribute equals 1866 decides: if its 6952 attribute matches
                        // str4, formatting goes on; otherwise y is cleared and the condition is
                        // left out of the export.
                        for (parentNode = e.ParentNode.ParentNode; parentNode != null; parentNode = parentNode.ParentNode.ParentNode)
                        {
                            if (parentNode.Attributes[StringTable.StringTable.dRxfdpXGkd(1816)].Value == StringTable.StringTable.dRxfdpXGkd(1866))
                            {
                                if (parentNode.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value == str4)
                                {
                                    break;
                                }
                                y = "";
                                return;
                            }
                        }
                    }
                    // AND compares two references, so both fields 0 and 1 go through chain
                    // resolution.
                    if (type == CheckAnswerControl.CheckType.AND)
                    {
                        text3 = strArray[1];
                        text3 = EscapeString(text3);
                        // The test sees text3 already escaped; either side empty gives an empty
                        // condition.
                        if ((text2 == "") || (text3 == ""))
                        {
                            text = "";
                        }
                        else
                        {
                            // auxiliaryText goes in front of the first separator, that is, right
                            // after the first chain element.
                            text2 = DynamicContent.GetIdentChainFromIDChain(text2, xmlDocument, node, namespaceManager);
                            if (text2 != null)
                            {
                                text2 = text2.Insert(text2.IndexOf(StringTable.StringTable.dRxfdpXGkd(7968)), auxiliaryText);
                            }
                            else
                            {
                                text2 = Constants.referenceNotAvailable;
                            }
                            text3 = DynamicContent.GetIdentChainFromIDChain(text3, xmlDocument, node, namespaceManager);
                            // QTI export keeps only the part after the last separator. This also
                            // runs on the referenceNotAvailable constant, where LastIndexOf
                            // returning -1 keeps a string that has no separator whole.
                            if (buildType == BuildType.QtiExport)
                            {
                                text2 = text2.Substring(text2.LastIndexOf(StringTable.StringTable.dRxfdpXGkd(7968)) + 1);
                            }
                            if (text3 == null)
                            {
                                text3 = Constants.referenceNotAvailable;
                            }
                            // Template 11074 takes left reference, suffix and right reference as
                            // {0}, {1} and {2}.
                            text = string.Format(StringTable.StringTable.dRxfdpXGkd(11074), EscapeString(text2), str2, EscapeString(text3));
                        }
                    }
                    else
                    {
                        string key;
                        if ((key = strArray[1]) != null)
                        {
                            if (key == StringTable.StringTable.dRxfdpXGkd(11166))
                            {
                                text = StringTable.StringTable.dRxfdpXGkd(11448);
                            }
                            else if (key == StringTable.StringTable.dRxfdpXGkd(11214))
                            {
                                text = StringTable.StringTable.dRxfdpXGkd(11528);
                            }
                            else if (key == StringTable.StringTable.dRxfdpXGkd(11276))
                            {
                                text = StringTable.StringTable.dRxfdpXGkd(11612);
                            }
                            else if (key == StringTable.StringTable.dRxfdpXGkd(11318))
                            {
                                text = StringTable.StringTable.dRxfdpXGkd(11692);
                            }
                            else if (key == StringTable.StringTable.dRxfdpXGkd(11384))
                            {
                                text = StringTable.StringTable.dRxfdpXGkd(11074);
                            }
                            else if (key == StringTable.StringTable.dRxfdpXGkd(11414))
                            {
                                text = StringTable.StringTable.dRxfdpXGkd(11776);
                            }
                        }
                        // Resolved as in the AND branch, except that QTI trimming happens only
                        // when resolution succeeds.
                        localRefChainFromLocalID = DynamicContent.GetIdentChainFromIDChain(text2, xmlDocument, node, namespaceManager);
                        if (localRefChainFromLocalID != null)
                        {
                            localRefChainFromLocalID = localRefChainFromLocalID.Insert(localRefChainFromLocalID.IndexOf(StringTable.StringTable.dRxfdpXGkd(7968)), auxiliaryText);
                            if (buildType == BuildType.QtiExport)
                            {
                                localRefChainFromLocalID = localRefChainFromLocalID.Substring(localRefChainFromLocalID.LastIndexOf(StringTable.StringTable.dRxfdpXGkd(7968)) + 1);
                            }
                        }
                        else
                        {
                            localRefChainFromLocalID = Constants.referenceNotAvailable;
                        }
                        // Field 2 is the literal compared value; a rule with fewer than three
                        // fields throws IndexOutOfRangeException here.
                        text = string.Format(text, EscapeString(localRefChainFromLocalID), str2, EscapeString(strArray[2]));
                    }
                }
                // y must hold a {0} placeholder; it receives the condition text or an empty
                // string.
                y = string.Format(y, text);
            }
        }

        /// <summary>
        /// Formats a value and its unit kind into y's {0} placeholder when JsffAC1Pdf(160) is true.
        /// </summary>
        private void FormatUnitValue(XmlNode e, ref string y)
        {
            if (StringTable.StringTable.JsffAC1Pdf(160))
            {
                string str = e.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
                XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
                // Property 299 is the value; property 298 selects the template.
                DataRow dataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(299);
                string str2 = PropertyShared.GetValue(e, node, dataRow, namespaceManager, null, false);
                DataRow row2 = DataAccess.dsNodeSystem.Properties.Rows.Find(298);
                string str3 = PropertyShared.GetValue(e, node, row2, namespaceManager, null, false);
                string str5 = "";
                // With no unit kind, str5 stays empty and y gets an empty string even if a value
                // exists.
                if (str3.Length > 0)
                {
                    string key;
                    // Five recognised kinds; an unmatched kind leaves the template empty, so the
                    // value is dropped.
                    if ((key = str3) != null)
                    {
                        if (key == StringTable.StringTable.dRxfdpXGkd(11884))
                        {
                            str5 = StringTable.StringTable.dRxfdpXGkd(12182);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(11940))
                        {
                            str5 = StringTable.StringTable.dRxfdpXGkd(12222);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12010))
                        {
                            str5 = StringTable.StringTable.dRxfdpXGkd(12266);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12060))
                        {
                            str5 = StringTable.StringTable.dRxfdpXGkd(12306);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12134))
                        {
                            str5 = StringTable.StringTable.dRxfdpXGkd(12350);
                        }
                    }
                    // The value goes through ParseDurationSeconds and is framed by strings 12402
                    // and 1854; string.Concat joins the ToString of each argument.
                    object[] args = new object[] { StringTable.StringTable.dRxfdpXGkd(12402), ParseDurationSeconds(str2), StringTable.StringTable.dRxfdpXGkd(1854) };
                    str5 = string.Format(str5, string.Concat(args));
                }
                y = string.Format(y, str5);
            }
        }

        /// <summary>
        /// Formats a reference to a named entry plus an extra argument into y's {0} when
        /// JsffAC1Pdf(164) is true.
        /// </summary>
        private void FormatFileReference(XmlNode e, ref string y)
        {
            if (StringTable.StringTable.JsffAC1Pdf(164))
            {
                string str = e.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
                XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
                DataRow dataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(301);
                string str2 = PropertyShared.GetValue(e, node, dataRow, namespaceManager, null, false);
                DataRow row2 = DataAccess.dsNodeSystem.Properties.Rows.Find(302);
                string str3 = PropertyShared.GetValue(e, node, row2, namespaceManager, null, false);
                // When the node has no value for property 302, the default stored in column 9740
                // of that property's definition row is used.
                if (str3.Length < 1)
                {
                    str3 = row2[StringTable.StringTable.dRxfdpXGkd(9740)].ToString();
                }
                DataRow propertyRow = DataAccess.dsNodeSystem.Properties.Rows.Find(300);
                string localStaticID = PropertyShared.GetValue(e, node, propertyRow, namespaceManager, null, false);
                // Property 300 is required; without it y is cleared.
                if (localStaticID.Length < 1)
                {
                    y = "";
                    return;
                }
                char[] chArray = new char[] { '.' };
                // All dot segments but the last form the chain that gets resolved; the last is
                // kept verbatim. "a.b.c" resolves "a" + separator + "b" and appends "c" again. A
                // single segment gives an empty chain, since Join takes zero elements.
                string[] strArray = localStaticID.Split(chArray);
                string localTableID = string.Join(StringTable.StringTable.dRxfdpXGkd(7968), strArray, 0, strArray.Length - 1);
                string str6 = DynamicContent.GetIdentChainFromIDChain(localTableID, xmlDocument, node, namespaceManager);
                if (str6 != null)
                {
                    // The resolved chain must contain the separator, since IndexOf returning -1
                    // makes Insert throw.
                    str6 = str6.Insert(str6.IndexOf(StringTable.StringTable.dRxfdpXGkd(7968)), auxiliaryText) + StringTable.StringTable.dRxfdpXGkd(7968) + strArray[strArray.Length - 1];
                }
                else
                {
                    str6 = Constants.referenceNotAvailable;
                }
                // Escaping happens after assembly, so the referenceNotAvailable text is escaped
                // too.
                localStaticID = EscapeString(str6);
                string str7 = "";
                // Property 301 picks one of six templates, which take the reference as {0} and
                // property 302's value as {1}. An empty or unmatched kind gives an empty string.
                if (str2.Length > 0)
                {
                    string key;
                    if ((key = str2) != null)
                    {
                        if (key == StringTable.StringTable.dRxfdpXGkd(12410))
                        {
                            str7 = StringTable.StringTable.dRxfdpXGkd(12586);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12430))
                        {
                            str7 = StringTable.StringTable.dRxfdpXGkd(12666);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12458))
                        {
                            str7 = StringTable.StringTable.dRxfdpXGkd(12736);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12504))
                        {
                            str7 = StringTable.StringTable.dRxfdpXGkd(12810);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12526))
                        {
                            str7 = StringTable.StringTable.dRxfdpXGkd(12880);
                        }
                        else if (key == StringTable.StringTable.dRxfdpXGkd(12566))
                        {
                            str7 = StringTable.StringTable.dRxfdpXGkd(12952);
                        }
                    }
                    str7 = string.Format(str7, localStaticID, str3);
                }
                y = string.Format(y, str7);
            }
        }

        /// <summary>
        /// Fills five placeholders, {0} to {4}, of y with an action description, two path
        /// references and a two-part value when JsffAC1Pdf(168) is true.
        /// </summary>
        private void FormatActionLink(XmlNode e, ref string y)
        {
            if (StringTable.StringTable.JsffAC1Pdf(168))
            {
                string str = e.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
                XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
                DataRow dataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(308);
                string conditionalRules = PropertyShared.GetValue(e, node, dataRow, namespaceManager, null, false);
                string rowFilter2;
                string localStaticID;
                string str7;
                ActionType type;
                string str4;
                string[] strArray;
                string str8;
                string localTableID;
                string str10;
                string str11;
                DataRow row2;
                string str12;
                DataRow propertyRow;
                string str14;
                string[] strArray2;
                string str15;
                // With no action set, all five placeholders are blanked so y still formats
                // cleanly.
                if (conditionalRules.Length < 1)
                {
                    y = string.Format(y, new object[] { "", "", "", "", "" });
                    return;
                }
                // Here the action name is parsed case-insensitively, unlike the check type in
                // FormatCheckAnswer.
                type = (ActionType)Enum.Parse(typeof(ActionType), conditionalRules.Substring(0, conditionalRules.IndexOf(StringTable.StringTable.dRxfdpXGkd(1860))), true);
                str4 = conditionalRules.Substring(conditionalRules.IndexOf(StringTable.StringTable.dRxfdpXGkd(1860)) + 1);
                str7 = "";
                // GoTo resolves its target as FormatFileReference does. On failure, the
                // referenceNotAvailable text is used without escaping.
                if (type == ActionType.GoTo)
                {
                    char[] chArray = new char[] { '.' };
                    strArray = str4.Split(chArray);
                    str8 = string.Join(StringTable.StringTable.dRxfdpXGkd(7968), strArray, 0, strArray.Length - 1);
                    localTableID = DynamicContent.GetIdentChainFromIDChain(str8, xmlDocument, node, namespaceManager);
                    if (localTableID != null)
                    {
                        localTableID = localTableID.Insert(localTableID.IndexOf(StringTable.StringTable.dRxfdpXGkd(7968)), auxiliaryText);
                        str4 = EscapeString(localTableID + StringTable.StringTable.dRxfdpXGkd(7968) + strArray[strArray.Length - 1]);
                    }
                    else
                    {
                        str4 = Constants.referenceNotAvailable;
                    }
                    str7 = string.Format(StringTable.StringTable.dRxfdpXGkd(13048), str4);
                }
                else if (type == ActionType.SetCurrentItem)
                {
                    // The remainder is split again at its first 1860 separator: a mode before it
                    // and an ID chain after it.
                    rowFilter2 = str4.Substring(0, str4.IndexOf(StringTable.StringTable.dRxfdpXGkd(1860)));
                    localStaticID = str4.Substring(str4.IndexOf(StringTable.StringTable.dRxfdpXGkd(1860)) + 1);
                    str10 = "";
                    // Mode 13078 carries a suffix after the last 7968 separator, two characters
                    // skipped, as 'I'-tagged check references do. Unlike there, the chain keeps
                    // its start from index 0.
                    if (rowFilter2 == StringTable.StringTable.dRxfdpXGkd(13078))
                    {
                        str10 = localStaticID.Substring(localStaticID.LastIndexOf(StringTable.StringTable.dRxfdpXGkd(7968)) + 2);
                        localStaticID = localStaticID.Substring(0, localStaticID.LastIndexOf(StringTable.StringTable.dRxfdpXGkd(7968)));
                        if (str10.Length > 0)
                        {
                            str10 = string.Format(StringTable.StringTable.dRxfdpXGkd(10816), str10);
                        }
                    }
                    localStaticID = DynamicContent.GetIdentChainFromIDChain(localStaticID, xmlDocument, node, namespaceManager);
                    if (localStaticID != null)
                    {
                        localStaticID = localStaticID.Insert(localStaticID.IndexOf(StringTable.StringTable.dRxfdpXGkd(7968)), auxiliaryText);
                    }
                    else
                    {
                        localStaticID = Constants.referenceNotAvailable;
                    }
                    str7 = string.Format(StringTable.StringTable.dRxfdpXGkd(13084), EscapeString(localStaticID), str10);
                }
                // Action types other than GoTo and SetCurrentItem leave {0} empty but still fill
                // the other four placeholders.
                DataRow row = DataAccess.dsNodeSystem.Properties.Rows.Find(213);
                str11 = PropertyShared.GetValue(e, node, row, namespaceManager, null, false);
                // Properties 213 and 214 are each passed through BuildPathReference before
                // formatting.
                str11 = BuildPathReference(str11);
                row2 = DataAccess.dsNodeSystem.Properties.Rows.Find(214);
                str12 = PropertyShared.GetValue(e, node, row2, namespaceManager, null, false);
                str12 = BuildPathReference(str12);
                e.SelectSingleNode(string.Format(StringTable.StringTable.dRxfdpXGkd(13126), StringTable.StringTable.dRxfdpXGkd(13194)));
                propertyRow = DataAccess.dsNodeSystem.Properties.Rows.Find(215);
                str14 = PropertyShared.GetValue(e, node, propertyRow, namespaceManager, null, false);
                char[] chArray2 = new char[] { ';' };
                // Property 215 must contain a ';': the first part goes to {3} and the second to
                // {4}. Without a ';', strArray2[1] throws IndexOutOfRangeException, and parts
                // after the second are ignored.
                strArray2 = str14.Split(chArray2);
                str15 = strArray2[0];
                str14 = strArray2[1];
                y = string.Format(y, new object[] { str7, str11, str12, str15, str14 });
            }
        }

        /// <summary>
        /// Formats an ident name and a flag into y's {0} and {1} when JsffAC1Pdf(172) is true.
        /// </summary>
        private void FormatIdentName(XmlNode e, ref string y)
        {
            if (StringTable.StringTable.JsffAC1Pdf(172))
            {
                string localID = e.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value;
                XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.dRxfdpXGkd(9326));
                DataRow dataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(287);
                string str2 = PropertyShared.GetValue(e, node, dataRow, namespaceManager, null, false);
                str2 = EscapeString(str2);
                DataRow row2 = DataAccess.dsNodeSystem.Properties.Rows.Find(288);
                // bool.Parse accepts only "True" or "False", case-insensitive and trimmed, and
                // throws FormatException on anything else, including an empty value.
                bool flag = bool.Parse(PropertyShared.GetValue(e, node, row2, namespaceManager, null, false));
                // The name comes from the escaped property 287 and the node's own 6952 attribute;
                // the flag is written as "True" or "False".
                y = string.Format(y, DynamicContent.GetIdentName(str2, localID), flag);
            }
        }

        /// <summary>
        /// Reports the node's 1816 and 6952 attributes through the status handler when one is
        /// attached.
        /// </summary>
        private void SendStatusMessage(XmlNode e, string y)
        {
            if (statusHandler != null)
            {
                statusHandler.SendMessage(string.Format(StringTable.StringTable.dRxfdpXGkd(13218), e.Attributes[StringTable.StringTable.dRxfdpXGkd(1816)].Value, e.Attributes[StringTable.StringTable.dRxfdpXGkd(6952)].Value));
                // ignoreNodes is set only when a handler exists; without one the call does
                // nothing.
                ignoreNodes = true;
            }
        }
        #endregion
    }
}
