/*
 * Renders the children of a node into one markup string, choosing each child's output by its type
 * attribute. Values come from the child and from a shared material node found once per call, read
 * through RenderPropertyContent, GetPropertyValue, GetPropertyText and the setting getters. Group
 * types recurse into RenderChildNodes with framing on, and body types go to RenderNodeBody. The
 * method also changes builder state: it adds deduplicated entries to HeadElements, sets
 * requiresMediaElement and requiresMathJax, clears and restores isLoaded around some renders, and
 * for one type writes a file under the output's parent folder, guarded by IsInsideFolder.
 */
using System;
using System.IO;
using System.Xml;
#pragma warning disable 618, 612, 627, 1591, 3019

namespace Export
{
    public partial class QtiBuilder
    {
        /// <summary>
        /// Returns the rendered children in document order. When addPresentation is true, each
        /// child is framed by an opening string that embeds excludeIdent and a closing string, even
        /// when the child's type matches no branch.
        /// </summary>
        private string RenderChildNodes(XmlNode thisNode, bool addPresentation, string excludeIdent)
        {
            String result = "";
            // The material node is looked up once from the document root and passed to every
            // property read, so its settings apply to all children handled in this call.
            XmlNode materialNode = xmlDocument.DocumentElement.SelectSingleNode(StringTable.StringTable.Get(9326));

            // thisNode must contain the selected container; otherwise SelectSingleNode returns
            // null and reading ChildNodes throws. Only direct children of the container are
            // visited here, and deeper levels are reached through the recursive branches.
            XmlNodeList childNodes = thisNode.SelectSingleNode(StringTable.StringTable.Get(1802)).ChildNodes;
            for (int index = 0; index < childNodes.Count; ++index)
            {
                if (addPresentation)
                {
                    result += StringTable.StringTable.Get(19724) + excludeIdent + StringTable.StringTable.Get(16856);
                }

                #region content by node type

                // These locals are declared fresh for each child and assigned inside the branch
                // that reads them, so no value carries over from one child to the next.
                bool textWasLoaded; bool blockWasLoaded; string blockText; string audioSource; String[] mediaParts; string videoSource;
                string mediaOptions; int videoWidth;
                int videoHeight; bool firstFlag; bool secondFlag; bool thirdFlag; bool fourthFlag; string playerValue;

                string firstSetting, secondSetting, scoreIdentifier, interactionAttributes;
                int equationSize;
                System.IO.StreamWriter writer;
                String scriptElement; bool useCustomScript; String customSetting; bool presentationWasLoaded;
                string interactionName, parentFolder;

                // The null-conditional reads give null for nodes with no attributes, such as text
                // or comment nodes, and for nodes lacking the type attribute. Null matches none of
                // the type comparisons, so such nodes add nothing beyond the optional frame.
                string nodeType = childNodes.Item(index).Attributes?[StringTable.StringTable.Get(1816)]?.Value;

                // The first two types render the child's properties with the builder's
                // encodeValues flag; they differ only in the strings placed around the content.
                if (nodeType == StringTable.StringTable.Get(8732))
                {
                    result += StringTable.StringTable.Get(14238);
                    result += RenderPropertyContent(childNodes.Item(index), materialNode, 546, encodeValues);
                    result += StringTable.StringTable.Get(19808);
                }
                else if (nodeType == StringTable.StringTable.Get(8702))
                {
                    result += StringTable.StringTable.Get(19854);
                    result += RenderPropertyContent(childNodes.Item(index), materialNode, 546, encodeValues);
                    result += StringTable.StringTable.Get(19942);
                }
                else if (nodeType == StringTable.StringTable.Get(19760))
                {
                    result += StringTable.StringTable.Get(14238);

                    // isLoaded is cleared while this content renders and then restored, so later
                    // children and the caller see the field unchanged. In the rendered text, two
                    // different substrings are both replaced by the same string.
                    textWasLoaded = isLoaded;
                    isLoaded = false;

                    result += RenderPropertyContent(childNodes.Item(index), materialNode, 566, true)
                        .Replace(StringTable.StringTable.Get(9582), StringTable.StringTable.Get(19992))
                        .Replace(StringTable.StringTable.Get(1760), StringTable.StringTable.Get(19992));

                    isLoaded = textWasLoaded;
                    result += StringTable.StringTable.Get(19808);
                }
                else if (nodeType == StringTable.StringTable.Get(19772))
                {
                    result += StringTable.StringTable.Get(20022);

                    // Uses the same save, clear and restore of isLoaded as the previous type, with
                    // a different property and opening string.
                    blockWasLoaded = isLoaded;
                    isLoaded = false;
                    blockText = RenderPropertyContent(childNodes.Item(index), materialNode, 565, true)
                        .Replace(StringTable.StringTable.Get(9582), StringTable.StringTable.Get(19992))
                        .Replace(StringTable.StringTable.Get(1760), StringTable.StringTable.Get(19992));

                    result += blockText;
                    isLoaded = blockWasLoaded;
                    result += StringTable.StringTable.Get(19808);
                }
                else if (nodeType == StringTable.StringTable.Get(8752))
                {
                    audioSource = GetPropertyValue(childNodes.Item(index), materialNode, 118);
                    // An empty source skips the element entirely, so a child without a file adds
                    // nothing.
                    if (audioSource.Length >= 1)
                    {
                        string sizeValue = GetPropertyText(childNodes.Item(index), materialNode, 228);
                        string audioWidth = StringTable.StringTable.Get(20160);
                        string audioHeight = StringTable.StringTable.Get(20160);
                        // The size value is split on ';' and fields 3 and 4 become width and
                        // height, so it needs at least five fields. For example, "a;b;c;320;240"
                        // gives width 320 and height 240, while a shorter value throws
                        // IndexOutOfRangeException here with no catch. Without a size value, both
                        // keep the table default.
                        if (sizeValue != null && sizeValue.Length > 0)
                        { mediaParts = sizeValue.Split(new char[] {';'}); audioWidth = mediaParts[3]; audioHeight = mediaParts[4]; } 
                        string audioId = GetPropertyText(childNodes.Item(index), materialNode, 185);
                        string audioOptions = GetPropertyText(childNodes.Item(index), materialNode, 104);

                        // Every attribute value goes through EscapeAttribute. When
                        // skipStyleAttributes is true, only the options attribute is left out;
                        // source, size and id are still written.
                        result =
                            result + StringTable.StringTable.Get(20166)
                            + EscapeAttribute(audioSource)
                            + StringTable.StringTable.Get(20220)
                            + EscapeAttribute(audioHeight)
                            + StringTable.StringTable.Get(20244)
                            + EscapeAttribute(audioWidth)
                            + StringTable.StringTable.Get(20266)
                            + EscapeAttribute(audioId) + StringTable.StringTable.Get(7904) + (skipStyleAttributes ? "" : StringTable.StringTable.Get(20288) + EscapeAttribute(audioOptions) + StringTable.StringTable.Get(7904)) + StringTable.StringTable.Get(20316);
                    }
                }
                else if (nodeType == StringTable.StringTable.Get(8774))
                {
                    // Works like the previous type, with an extra poster value and the same
                    // size-splitting rule.
                    String videoFile = GetPropertyValue(childNodes.Item(index), materialNode, 123);
                    if (videoFile.Length >= 1)
                    {
                        string sizeValue = GetPropertyText(childNodes.Item(index), materialNode, 228);
                        string frameWidth = StringTable.StringTable.Get(20160);
                        string frameHeight = StringTable.StringTable.Get(20160);
                        if (sizeValue != null && sizeValue.Length > 0)
                        { mediaParts = sizeValue.Split(new char[] {';'}); frameWidth = mediaParts[3]; frameHeight = mediaParts[4]; } 
                        string videoId = GetPropertyText(childNodes.Item(index), materialNode, 185);
                        string videoOptions = GetPropertyText(childNodes.Item(index), materialNode, 104);
                        string posterValue = GetPropertyText(childNodes.Item(index), materialNode, 115);
                        result =
                            result + StringTable.StringTable.Get(20348)
                            + EscapeAttribute(posterValue) + StringTable.StringTable.Get(20428)
                            + EscapeAttribute(videoFile)
                            + StringTable.StringTable.Get(20220)
                            + EscapeAttribute(frameHeight)
                            + StringTable.StringTable.Get(20244)
                            + EscapeAttribute(frameWidth)
                            + StringTable.StringTable.Get(20266)
                            + EscapeAttribute(videoId)
                            + StringTable.StringTable.Get(7904) + (skipStyleAttributes ? "" : StringTable.StringTable.Get(20288) + EscapeAttribute(videoOptions) + StringTable.StringTable.Get(7904)) + StringTable.StringTable.Get(20316);
                        // The head entry is added only if not already present, so any number of
                        // children of this type still produce a single entry.
                        if (!HeadElements.Contains(StringTable.StringTable.Get(15120)))
                            HeadElements.Add(StringTable.StringTable.Get(15120));
                    }
                }
                else if (nodeType == StringTable.StringTable.Get(8930))
                {
                    // The source starts from a table default, and a failed read of the primary
                    // property leaves it unchanged. A blank or whitespace-only result then falls
                    // back to a prefix joined with a second property.
                    videoSource = StringTable.StringTable.Get(1738);
                    try
                    {
                        videoSource = GetPropertyValue(childNodes.Item(index), materialNode, 601);
                    }
                    catch (Exception)
                    {
                    }
                    if (videoSource.Trim().Length < 1)
                    {
                        try
                        {
                            videoSource = StringTable.StringTable.Get(3980) + GetPropertyValue(childNodes.Item(index), materialNode, 274);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (videoSource.Length >= 1)
                    {
                        mediaOptions = GetPropertyValue(childNodes.Item(index), materialNode, 104);
                        // Each numeric setting keeps its default, here 400 by 30, when its
                        // property is missing or fails to parse. For example, a width of "abc"
                        // makes int.Parse throw, so 400 stays.
                        videoWidth = 400;
                        try
                        {
                            videoWidth = int.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 275));
                        }
                        catch
                        {
                        }
                        videoHeight = 30;
                        try
                        {
                            videoHeight = int.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 276));
                        }
                        catch
                        {
                        }
                        // The four flags use bool.Parse, so only true or false in any case counts;
                        // anything else leaves a flag false.
                        firstFlag = false;
                        try
                        {
                            firstFlag = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 619));
                        }
                        catch
                        {
                        }

                        secondFlag = false;
                        try
                        {
                            secondFlag = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 620));
                        }
                        catch
                        {
                        }

                        thirdFlag = false;
                        try
                        {
                            thirdFlag = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 621));
                        }
                        catch
                        {
                        }

                        fourthFlag = false;
                        try
                        {
                            fourthFlag = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 622));
                        }
                        catch
                        {
                        }

                        playerValue = StringTable.StringTable.Get(20446);
                        try
                        {
                            playerValue = GetPropertyValue(childNodes.Item(index), materialNode, 277);
                        }
                        catch
                        {
                        }

                        // Here skipStyleAttributes also drops width, height and the four flags,
                        // because they sit inside the optional segment. The flags are lower-cased
                        // to "true" or "false".
                        result =
                            result + StringTable.StringTable.Get(20480)
                            + EscapeAttribute(playerValue) + StringTable.StringTable.Get(20428)
                            + EscapeAttribute(videoSource) + StringTable.StringTable.Get(7904) + (skipStyleAttributes ? "" : StringTable.StringTable.Get(20288) + EscapeAttribute(mediaOptions) + StringTable.StringTable.Get(20244) + EscapeAttribute(videoWidth.ToString()) + StringTable.StringTable.Get(20220) + EscapeAttribute(videoHeight.ToString()) + StringTable.StringTable.Get(20538) + firstFlag.ToString().ToLower() + StringTable.StringTable.Get(20568) + secondFlag.ToString().ToLower() + StringTable.StringTable.Get(20606) + thirdFlag.ToString().ToLower() + StringTable.StringTable.Get(20638) + fourthFlag.ToString().ToLower() + StringTable.StringTable.Get(7904)) + StringTable.StringTable.Get(20316);

                        // requiresMediaElement makes the media head entries go in once per
                        // builder. One is inserted at index 0 so it precedes entries added
                        // earlier, and the other two are appended. The next media branch checks
                        // the same flag, so whichever media type appears first adds them.
                        if (!this.requiresMediaElement)
                        {
                            HeadElements.Insert(0, StringTable.StringTable.Get(20674));
                            HeadElements.Add(StringTable.StringTable.Get(20724));
                            HeadElements.Add(StringTable.StringTable.Get(20820));
                            this.requiresMediaElement = true;
                        }
                    }
                }
                else if (nodeType == StringTable.StringTable.Get(8952))
                {
                    // Uses the same primary-then-fallback source rule as the previous type, with
                    // its own pair of properties.
                    String audioFile = StringTable.StringTable.Get(1738);
                    try
                    {
                        audioFile = GetPropertyValue(childNodes.Item(index), materialNode, 602);
                    }
                    catch (Exception)
                    {
                    }
                    if (audioFile.Trim().Length < 1)
                    {
                        try
                        {
                            audioFile = StringTable.StringTable.Get(3980) + GetPropertyValue(childNodes.Item(index), materialNode, 279);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (audioFile.Length >= 1)
                    {
                        string playerOptions = GetPropertyValue(childNodes.Item(index), materialNode, 104);
                        // Defaults here are 640 by 385, again kept whenever a value fails to
                        // parse.
                        int playerWidth = 640;
                        try
                        {
                            playerWidth = int.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 280));
                        }
                        catch
                        {
                        }

                        int playerHeight = 385;
                        try
                        {
                            playerHeight = int.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 281));
                        }
                        catch
                        {
                        }

                        bool firstOption = false;
                        try
                        {
                            firstOption = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 619));
                        }
                        catch
                        {
                        }

                        bool secondOption = false;
                        try
                        {
                            secondOption = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 620));
                        }
                        catch
                        {
                        }

                        bool thirdOption = false;
                        try
                        {
                            thirdOption = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 621));
                        }
                        catch
                        {
                        }

                        bool fourthOption = false;
                        try
                        {
                            fourthOption = bool.Parse(GetPropertyValue(childNodes.Item(index), materialNode, 622));
                        }
                        catch
                        {
                        }

                        // The id falls back to the table default only when the read throws; a
                        // successful read of an empty value is used as it is.
                        string playerId = StringTable.StringTable.Get(20908);
                        try
                        {
                            playerId = GetPropertyValue(childNodes.Item(index), materialNode, 185);
                        }
                        catch
                        {
                        }

                        // Unlike the previous player, width and height sit outside the optional
                        // segment, so they are written even when skipStyleAttributes is true.
                        result =
                            result + StringTable.StringTable.Get(20942)
                            + EscapeAttribute(playerId) + StringTable.StringTable.Get(20244)
                            + EscapeAttribute(playerWidth.ToString()) + StringTable.StringTable.Get(20220)
                            + EscapeAttribute(playerHeight.ToString()) + StringTable.StringTable.Get(20428)
                            + EscapeAttribute(audioFile)
                            + StringTable.StringTable.Get(7904) + (skipStyleAttributes ? "" : StringTable.StringTable.Get(20288) + EscapeAttribute(playerOptions) + StringTable.StringTable.Get(20538) + firstOption.ToString().ToLower() + StringTable.StringTable.Get(20568) + secondOption.ToString().ToLower() + StringTable.StringTable.Get(20606) + thirdOption.ToString().ToLower() + StringTable.StringTable.Get(20638) + fourthOption.ToString().ToLower() + StringTable.StringTable.Get(7904)) + StringTable.StringTable.Get(20316);

                        if (!this.requiresMediaElement)
                        {
                            HeadElements.Insert(0, StringTable.StringTable.Get(20674));
                            HeadElements.Add(StringTable.StringTable.Get(20724));
                            HeadElements.Add(StringTable.StringTable.Get(20820));
                            this.requiresMediaElement = true;
                        }
                    }
                }
                else if (nodeType == StringTable.StringTable.Get(9234))
                {
                    // Defaults are set first, then the three document settings are read in order
                    // inside one try. If the size fails to parse, the two settings already read
                    // are kept and the size stays 10.
                    firstSetting = StringTable.StringTable.Get(2092);
                    secondSetting = StringTable.StringTable.Get(21000);
                    equationSize = 10;
                    try
                    {
                        firstSetting = GetDocumentSetting(materialNode, 362, false, StringTable.StringTable.Get(7334), 0);
                        secondSetting = GetDocumentSetting(materialNode, 362, false, StringTable.StringTable.Get(7334), 1);
                        equationSize = int.Parse(GetDocumentSetting(materialNode, 548, false, StringTable.StringTable.Get(7334), 0));
                    }
                    catch
                    {
                    }
                    // The identifier goes through EscapeScoreIdentifier rather than
                    // EscapeAttribute before it is placed in the markup.
                    scoreIdentifier = GetPropertyValue(childNodes.Item(index), materialNode, 543);
                    result = result
                    + StringTable.StringTable.Get(21026)
                                 + EscapeScoreIdentifier(scoreIdentifier)
                                 + StringTable.StringTable.Get(21092)
                                 + equationSize
                                 + StringTable.StringTable.Get(21136)
                                 + firstSetting
                                 + StringTable.StringTable.Get(21166)
                                 + secondSetting
                                 + StringTable.StringTable.Get(21192);
                }
                else if (nodeType == StringTable.StringTable.Get(19010))
                {
                    // This type is rendered entirely by RenderNodeBody.
                    result += RenderNodeBody(childNodes.Item(index));
                }
                else if (nodeType == StringTable.StringTable.Get(8860))
                {
                    // Group types recurse with addPresentation true and their own identifier
                    // string, so each of their children gets its own frame inside the outer pair
                    // written here.
                    result += StringTable.StringTable.Get(21226);
                    result += RenderChildNodes(childNodes.Item(index), true, StringTable.StringTable.Get(21324));
                    result += StringTable.StringTable.Get(21348);
                }
                else if (nodeType == StringTable.StringTable.Get(8878))
                {
                    result += StringTable.StringTable.Get(21366);
                    result += RenderChildNodes(childNodes.Item(index), true, StringTable.StringTable.Get(21416));
                    result += StringTable.StringTable.Get(21348);
                }
                else if (nodeType == StringTable.StringTable.Get(8902))
                {
                    // The name is a required attribute plus a fixed suffix. Unlike the type
                    // lookup, this access is not null-conditional, so a node missing the attribute
                    // throws.
                    interactionName = childNodes.Item(index).Attributes[StringTable.StringTable.Get(6952)].Value + StringTable.StringTable.Get(21446);
                    parentFolder = System.IO.Directory.GetParent(outputPath).FullName;
                    interactionAttributes = StringTable.StringTable.Get(2092);
                    // The folder and file are written only when both paths resolve inside the
                    // output's parent folder and the file does not exist yet. A name that climbs
                    // out through relative segments fails the check, and a later child with the
                    // same name reuses the file written for the first.
                    if (IsInsideFolder(parentFolder, parentFolder + StringTable.StringTable.Get(21456) + interactionName)
                        && IsInsideFolder(parentFolder, parentFolder + StringTable.StringTable.Get(21456) + interactionName + StringTable.StringTable.Get(21476))
                        && !System.IO.File.Exists(parentFolder + StringTable.StringTable.Get(21456) + interactionName + StringTable.StringTable.Get(21476)))
                    {
                        System.IO.Directory.CreateDirectory(parentFolder + StringTable.StringTable.Get(21456) + interactionName);
                        writer = System.IO.File.CreateText(parentFolder + StringTable.StringTable.Get(21456) + interactionName + StringTable.StringTable.Get(21476));
                        writer.WriteLine(StringTable.StringTable.Get(21502));
                        writer.WriteLine(StringTable.StringTable.Get(21614));
                        writer.WriteLine(StringTable.StringTable.Get(21760));
                        writer.WriteLine(StringTable.StringTable.Get(21860) + interactionName + StringTable.StringTable.Get(16856));
                        writer.WriteLine(StringTable.StringTable.Get(21886) + GetPropertyText(childNodes.Item(index), materialNode, 271) + StringTable.StringTable.Get(21954));
                        writer.WriteLine(StringTable.StringTable.Get(21966) + GetPropertyText(childNodes.Item(index), materialNode, 272) + StringTable.StringTable.Get(21954));
                        // The optional line is written only when slot 0 of the node setting,
                        // lower-cased, equals the table string; slot 1 then supplies its value.
                        if (GetNodeSetting(childNodes.Item(index), materialNode, 269, StringTable.StringTable.Get(7334), 0).ToLower().Equals(StringTable.StringTable.Get(2092)))
                        {
                            writer.WriteLine(StringTable.StringTable.Get(22152) + GetNodeSetting(childNodes.Item(index), materialNode, 269, StringTable.StringTable.Get(7334), 1) + StringTable.StringTable.Get(21954));
                        }

                        writer.WriteLine(StringTable.StringTable.Get(22240));
                        writer.WriteLine(StringTable.StringTable.Get(22260));
                        // The writer is closed before the inline markup for this child is
                        // assembled.
                        writer.Close();
                    }
                    // The extra attribute is added only if its property reads without throwing; a
                    // failure leaves the attribute string without it.
                    try
                    {
                        string extraValue = GetPropertyValue(childNodes.Item(index), materialNode, 615);
                        interactionAttributes = interactionAttributes + StringTable.StringTable.Get(22034) + extraValue + StringTable.StringTable.Get(13396);
                    }
                    catch (Exception)
                    {
                    }

                    // The two properties and the conditional setting written to the file are
                    // repeated here as attributes, so the file and the markup carry matching
                    // values.
                    interactionAttributes = interactionAttributes + StringTable.StringTable.Get(22058) + GetPropertyText(childNodes.Item(index), materialNode, 271) + StringTable.StringTable.Get(22124) + GetPropertyText(childNodes.Item(index), materialNode, 272) + StringTable.StringTable.Get(22142);
                    if (GetNodeSetting(childNodes.Item(index), materialNode, 269, StringTable.StringTable.Get(7334), 0).ToLower().Equals(StringTable.StringTable.Get(2092)))
                    {
                        interactionAttributes = interactionAttributes + StringTable.StringTable.Get(22216) + GetNodeSetting(childNodes.Item(index), materialNode, 269, StringTable.StringTable.Get(7334), 1) + StringTable.StringTable.Get(22142);
                    }
                    interactionAttributes += StringTable.StringTable.Get(7904);

                    // The element opens with the name and attributes, followed by the node body
                    // from RenderNodeBody and the shared closing string.
                    result = result
                    + StringTable.StringTable.Get(22300) + interactionName + StringTable.StringTable.Get(13396) + interactionAttributes + StringTable.StringTable.Get(7872);
                    result += RenderNodeBody(childNodes.Item(index));
                    result += StringTable.StringTable.Get(21348);
                }
                else if (nodeType == StringTable.StringTable.Get(19796))
                {
                    result += StringTable.StringTable.Get(22348);
                    // isLoaded is cleared for this render and restored afterwards, as it is for
                    // the text types.
                    presentationWasLoaded = isLoaded;
                    isLoaded = false;
                    result += RenderPropertyContent(childNodes.Item(index), materialNode, 617, true);
                    isLoaded = presentationWasLoaded;
                    result += StringTable.StringTable.Get(19808);
                    // The script starts at a default and is replaced by slot 1 when slot 0 of the
                    // presentation setting parses as true. When the script is not custom and
                    // isQuestionWriterTracker is set, another table entry is used; any read or
                    // parse failure also selects that entry.
                    scriptElement = StringTable.StringTable.Get(22436);
                    useCustomScript = true;
                    try
                    {
                        customSetting = GetPresentationSetting(materialNode, 618, true, StringTable.StringTable.Get(7334), 0);
                        useCustomScript = bool.Parse(customSetting);
                        if (useCustomScript)
                        {
                            scriptElement = GetPresentationSetting(materialNode, 618, true, StringTable.StringTable.Get(7334), 1);
                        }

                        if (isQuestionWriterTracker && !useCustomScript)
                            scriptElement = StringTable.StringTable.Get(22540);
                    }
                    catch (Exception)
                    {
                        scriptElement = StringTable.StringTable.Get(22540);
                    }
                    // Entries are compared by exact string, so different script choices from
                    // separate children are each added. requiresMathJax is set only when an entry
                    // is actually added.
                    if (!HeadElements.Contains(scriptElement))
                    {
                        HeadElements.Add(scriptElement);
                        this.requiresMathJax = true;
                    }
                }

                #endregion content by node type

                // Closes the frame opened at the start of this child.
                if (addPresentation)
                {
                    result += StringTable.StringTable.Get(21348);
                }
            }
            return (result);
        }

        /// <summary>
        /// Path.GetFullPath makes both paths absolute and resolves . and .. segments. A separator
        /// is appended to the base so a sibling with the same prefix does not match: base C:\out
        /// becomes C:\out\, which C:\output\x does not start with. C:\out\..\x resolves to C:\x and
        /// also fails. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
