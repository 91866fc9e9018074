/*
 * Builds the markup for a question section with two answer slots, then returns one of five
 * alternative strings according to the output-format flags. It picks a form fragment from the
 * license and preview settings. When answer setting 343 matches, it reads the image cells and
 * caption text for slots 1 and 2 and gathers left and right body text from child nodes. From these
 * it assembles bulk, inline, caption, caption-script and default outputs. Only one of them is
 * returned.
 */
using System;
using System.Xml;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

using Shared.Miscellenous;
using Shared.Objects;
using Export.Components.Shared.BDModel;

namespace Export {
    public partial class QtiBuilder {

        /// <summary>
        /// root and answersRoot are passed to every setting read. Every variant is built on each
        /// call, and the format flags are tested at the end in a fixed order, so when several flags
        /// are set the first one tested wins.
        /// </summary>
        private string BuildSectionText(XmlNode root, XmlNode answersRoot, string id, string title, bool multipleAns, string type) {
            string form = StringTable.Get(41216);

            // newExport is true only outside the basic license and only when answer setting 341
            // has a non-empty value.
            bool newExport = false;
            if (!Utilities.IsBasicLicense()) {
                newExport = ReadAnswerSetting(root, answersRoot, 341, StringTable.Get(7334), 0).Length > 0;
            }

            // preview compares the lowercased value of setting 412 with a table string, and any
            // non-null BaseTemplate forces it true. So the alternate form at 28 is used only when
            // BaseTemplate is null.
            bool preview = ReadSetting(answersRoot, 412, false, StringTable.Get(7334), 0).ToLower().Equals(StringTable.Get(970));
            if (BaseTemplate != null) {
                preview = true;
            }

            if (newExport && !preview) {
                form = StringTable.Get(41236);
            }

            // Every piece starts empty, so when setting 343 does not match, the image cells and
            // texts stay empty and all later concatenations still run.
            string output = "", preAns = "", descImg = "", tabCaptions = "", captionScript = "";
            string ansLeftImg1 = "", ansRightImg1 = "", ansLeftText1 = "";
            string ansLeftImg2 = "", ansRightImg2 = "", ansLeftText2 = "";
            string ansLeftText = "", ansRightText = "", textLeft = "", textRight = "";

            if (ReadAnswerSetting(root, answersRoot, 343, StringTable.Get(7334), 0).ToLower().Equals(StringTable.Get(2092))) {

                ansLeftImg1 = BuildLeftImageCell(root, answersRoot, 343, StringTable.Get(7334), 1, encodeValues);
                ansRightImg1 = BuildRightImageCell(root, answersRoot, 343, StringTable.Get(7334), 1, encodeValues);
                ansLeftText1 = TranscodeText(ReadImageText(root, answersRoot, 343, StringTable.Get(7334), 1));
                ansLeftImg2 = BuildLeftImageCell(root, answersRoot, 343, StringTable.Get(7334), 2, encodeValues);
                ansRightImg2 = BuildRightImageCell(root, answersRoot, 343, StringTable.Get(7334), 2, encodeValues);
                ansLeftText2 = TranscodeText(ReadImageText(root, answersRoot, 343, StringTable.Get(7334), 2));

                // If the selected node is absent, reading ChildNodes throws. The catch then keeps
                // whatever left and right text was gathered before the failure.
                try {
                    XmlNodeList tabViews = root.SelectSingleNode(StringTable.Get(41272)).ChildNodes;
                    for (int i = 0; i < tabViews.Count; i++) {
                        // The null-conditional reads give null for a child with no attributes or
                        // no matching attribute, so that child matches none of the three branches
                        // and is skipped.
                        string tabType = tabViews.Item(i).Attributes?[StringTable.Get(1816)]?.Value;
                        // Text of the first kind goes to both sides, the second only to the left
                        // and the third only to the right. For example, children [both, left] give
                        // the left side both+left and the right side only both.
                        if (tabType == StringTable.Get(19010)) {
                            string markup = RenderNodeBody(tabViews.Item(i));
                            ansLeftText += markup;
                            ansRightText += markup;
                            string childText = RenderChildren(tabViews.Item(i));
                            textLeft += childText;
                            textRight += childText;
                        } else if (tabType == StringTable.Get(41368)) {
                            ansLeftText += RenderNodeBody(tabViews.Item(i));
                            textLeft += RenderChildren(tabViews.Item(i));
                        } else if (tabType == StringTable.Get(41410)) {
                            ansRightText += RenderNodeBody(tabViews.Item(i));
                            textRight += RenderChildren(tabViews.Item(i));
                        }
                    }
                } catch (Exception) {
                }
            }

            // preAns is built whether or not setting 343 matched. It uses BuildImageCell for slots
            // 1 and 2 with the child text gathered for each side.
            preAns = preAns + StringTable.Get(41456) + BuildImageCell(root, answersRoot, 343, StringTable.Get(7334), 1, encodeValues) + textLeft + StringTable.Get(14462);
            preAns = preAns + StringTable.Get(41518) + BuildImageCell(root, answersRoot, 343, StringTable.Get(7334), 2, encodeValues) + textRight + StringTable.Get(14462);

            output = output + StringTable.Get(41584) + id + StringTable.Get(41722);
            // descImg is filled only when EscapeValues is false; otherwise the inline format
            // returns an empty string.
            if (!EscapeValues) {
                descImg = descImg + StringTable.Get(41770) + id + StringTable.Get(16618);
                // Slot 1 pairs its right image cell with the left body text, and slot 2 pairs its
                // right image cell with the right body text.
                descImg = descImg + StringTable.Get(14238) + ansRightImg1 + StringTable.Get(19808) + ansLeftText + StringTable.Get(41836);
                descImg = descImg + StringTable.Get(41874) + id + StringTable.Get(16618);
                descImg = descImg + StringTable.Get(14238) + ansRightImg2 + StringTable.Get(19808) + ansRightText + StringTable.Get(41836);
            }

            output += BuildConditionalBlock(root, answersRoot, title);

            // With multipleAns, each half wraps the title in answer values 419 and 420 and
            // includes type and id. Otherwise each half uses fixed fragments. In both cases
            // BuildConditionalBlock runs before each half.
            if (multipleAns) {
                string ansX = ReadAnswerValue(answersRoot, 419, false, encodeValues);
                string ansY = ReadAnswerValue(answersRoot, 420, false, encodeValues);
                output = output + StringTable.Get(41944) + form + StringTable.Get(42038) + ansX + title + ansY + StringTable.Get(42126) + type + StringTable.Get(7968) + id + StringTable.Get(42184) + ansLeftImg1 + StringTable.Get(19808) + ansLeftText + StringTable.Get(42276);
                output = output + StringTable.Get(42388) + id + StringTable.Get(42534);
                output += BuildConditionalBlock(root, answersRoot, title);
                output = output + StringTable.Get(41944) + form + StringTable.Get(42038) + ansX + title + ansY + StringTable.Get(42126) + type + StringTable.Get(7968) + id + StringTable.Get(42184) + ansLeftImg2 + StringTable.Get(19808) + ansRightText + StringTable.Get(42276);
            } else {
                output = output + StringTable.Get(41944) + form + StringTable.Get(42580) + ansLeftImg1 + StringTable.Get(19808) + ansLeftText + StringTable.Get(42830);
                output = output + StringTable.Get(42388) + id + StringTable.Get(42534);
                output += BuildConditionalBlock(root, answersRoot, title);
                output = output + StringTable.Get(41944) + form + StringTable.Get(42956) + ansLeftImg2 + StringTable.Get(19808) + ansRightText + StringTable.Get(42830);
            }

            // A caption and a script line are added only for a non-empty slot caption. Each
            // addition calls NextScriptId once, so the id advances per caption written.
            if (ansLeftText1.Length > 0) {
                tabCaptions = tabCaptions + StringTable.Get(43210) + ansLeftText1 + StringTable.Get(9582);
                captionScript = captionScript + StringTable.Get(43218) + EscapeScriptText(ansLeftText1) + StringTable.Get(43240) + NextScriptId() + StringTable.Get(9582);
            }
            if (ansLeftText2.Length > 0) {
                tabCaptions = tabCaptions + StringTable.Get(43246) + ansLeftText2 + StringTable.Get(9582);
                captionScript = captionScript + StringTable.Get(43218) + EscapeScriptText(ansLeftText2) + StringTable.Get(43240) + NextScriptId() + StringTable.Get(9582);
            }

            if (IsBulkFormat) {
                return preAns;
            }
            if (IsInlineFormat) {
                return descImg;
            }
            if (IsMultipleFormat) {
                return tabCaptions;
            }
            if (IsAppendedOutput) {
                return captionScript;
            }
            return output;
        }
    }
}
