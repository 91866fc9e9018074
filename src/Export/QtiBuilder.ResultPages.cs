/*
 * Builds HTML and script fragments for quiz result pages as strings. The two page builders wrap
 * caller content in a page div and add up to five answer boxes, one per show flag. Each box is
 * styled from its own style id and tagged with a dot-joined focusIndex, and the column builder
 * emits matching empty columns. Two public methods produce whole pages: one sends responses
 * through image requests, and one is a calculation page seeded with a mastery score read from a
 * style node.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Export
{
    public partial class QtiBuilder
    {
        /// <summary>
        /// Each answer box's focusIndex is labelSuffix, the box slot 0 to 4, questionIndex, then
        /// the two values of style 362. For example, labelSuffix "L", questionIndex 3 and values
        /// "12" and "4" give "L.2.3.12.4" for the third box.
        /// </summary>
        private string BuildResultPage(XmlNode node, string pageId, string content, bool showFirst, bool showSecond, bool showThird, bool showFourth, bool showFifth, string attributes, int questionIndex)
        {
            string text = "";
            text += "<div id=\"QtiPage";
            text = text + pageId + "\" " + attributes + ">" + content;
            string text2 = "11";
            string text3 = "11";
            // Both values default to "11". If only the second lookup throws, the first keeps its
            // looked-up value and the second stays "11".
            try
            {
                text2 = GetStyleValueAt(node, 362, bInherit: false, "0", 0);
                text3 = GetStyleValueAt(node, 362, bInherit: false, "0", 1);
            }
            catch
            {
            }
            // Slots map to style ids 404, 518, 519, 520 and 521 in order. A false flag omits its
            // box but does not renumber the later slots.
            if (showFirst)
            {
                string text4 = GetBoxStyle(node, 404, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"" + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" xlang=\"\" focusIndex=\"" + labelSuffix + ".0." + questionIndex + "." + text2 + "." + text3 + "\"></div></div>";
            }
            if (showSecond)
            {
                string text4 = GetBoxStyle(node, 518, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"" + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" xlang=\"\" focusIndex=\"" + labelSuffix + ".1." + questionIndex + "." + text2 + "." + text3 + "\"></div></div>";
            }
            if (showThird)
            {
                string text4 = GetBoxStyle(node, 519, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"" + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" xlang=\"\" focusIndex=\"" + labelSuffix + ".2." + questionIndex + "." + text2 + "." + text3 + "\"></div></div>";
            }
            if (showFourth)
            {
                string text4 = GetBoxStyle(node, 520, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"" + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" xlang=\"\" focusIndex=\"" + labelSuffix + ".3." + questionIndex + "." + text2 + "." + text3 + "\"></div></div>";
            }
            if (showFifth)
            {
                string text4 = GetBoxStyle(node, 521, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"" + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" xlang=\"\" focusIndex=\"" + labelSuffix + ".4." + questionIndex + "." + text2 + "." + text3 + "\"></div></div>";
            }
            ReadStyleSetting(node, 382, bInherit: false, "0", 0);
            ReadStyleSetting(node, 383, bInherit: false, "0", 0);
            text += "</div>";
            return text;
        }

        private string BuildResultPageVariant(XmlNode node, string pageId, string content, bool showFirst, bool showSecond, bool showThird, bool showFourth, bool showFifth, string attributes, int questionIndex, bool resetManual)
        {
            string text = "";
            text += "<SCRIPT>";
            text = text + "currentPage =" + (resetManual ? "1;\r\nclearManual();" : "") + "window.defaultFocus=\"QtiPage1/QuestionID0\";\r\nshowQtiPage(1);</SCRIPT>";
            text += "<div name=\"QtiPage";
            text = text + pageId + "\" " + attributes + "><div style=\"width:760px; background:transparent url(/media/quizbackground.gif) top left repeat;\">" + content;
            string text2 = "11";
            string text3 = "11";
            try
            {
                text2 = GetStyleValueAt(node, 362, bInherit: false, "0", 0);
                text3 = GetStyleValueAt(node, 362, bInherit: false, "0", 1);
            }
            catch
            {
            }
            if (showFirst)
            {
                string text4 = GetBoxStyle(node, 404, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" id=\"answerText\" xlang=\"\" focusIndex=\"" + questionIndex + "." + text2 + "." + text3 + ".0\"></div></div>";
            }
            if (showSecond)
            {
                string text4 = GetBoxStyle(node, 518, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" id=\"answerText\" xlang=\"\" focusIndex=\"" + questionIndex + "." + text2 + "." + text3 + ".1\"></div></div>";
            }
            if (showThird)
            {
                string text4 = GetBoxStyle(node, 519, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" id=\"answerText\" xlang=\"\" focusIndex=\"" + questionIndex + "." + text2 + "." + text3 + ".2\"></div></div>";
            }
            if (showFourth)
            {
                string text4 = GetBoxStyle(node, 520, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" id=\"answerText\" xlang=\"\" focusIndex=\"" + questionIndex + "." + text2 + "." + text3 + ".3\"></div></div>";
            }
            if (showFifth)
            {
                string text4 = GetBoxStyle(node, 521, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text4 + " padding:5px; margin:5px;\"><div name=\"answerText\" id=\"answerText\" xlang=\"\" focusIndex=\"" + questionIndex + "." + text2 + "." + text3 + ".4\"></div></div>";
            }
            // Closes both the 760px wrapper div and the named page div.
            text += "</div></div>";
            return text;
        }

        /// <summary>
        /// Emits one empty floated 190px column per true flag, styled by GetColumnStyle with the
        /// same style ids as the page builders. It then appends attributes and content as plain
        /// text after the columns, not inside a tag.
        /// </summary>
        private string BuildScriptSection(XmlNode node, string pageId, string content, bool showFirst, bool showSecond, bool showThird, bool showFourth, bool showFifth, string attributes)
        {
            string text = "";
            text += "<div>";
            if (showFirst)
            {
                string text2 = GetColumnStyle(node, 404, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text2 + "\"></div>";
            }
            if (showSecond)
            {
                string text2 = GetColumnStyle(node, 518, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text2 + "\"></div>";
            }
            if (showThird)
            {
                string text2 = GetColumnStyle(node, 519, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text2 + "\"></div>";
            }
            if (showFourth)
            {
                string text2 = GetColumnStyle(node, 520, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text2 + "\"></div>";
            }
            if (showFifth)
            {
                string text2 = GetColumnStyle(node, 521, bInherit: false, "0", 0, encodeValues);
                text = text + "<div style=\"float:left; width:190px; " + text2 + "\"></div>";
            }
            text += attributes;
            text += content;
            text += "</div>";
            return text;
        }

        /// <summary>
        /// htmlSafeTitle and sendingresponsesString are inserted without encoding, so the caller
        /// must pass markup-safe text; only the two URLs go through UrlEncode. The hidden image's
        /// src joins "told_response.gif.ashx?" and "1.gif.ashx?cmi#", then the encoded sendURL,
        /// "&amp;alt#" and the encoded altSendURL.
        /// </summary>
        public string generateResultSendingPage(string htmlSafeTitle, string sendingresponsesString, string sendURL, string altSendURL)
        {
            string text = "";
            text += "<html><head><title>";
            text = text + htmlSafeTitle + "</title></head><body><img src=\"" + sendingresponsesString + "\"><img style=\"display:none;\" src=\"";
            text += "told_response.gif.ashx?";
            string[] parts = new string[6];
            parts[0] = text;
            parts[1] = "1.gif.ashx?cmi#";
            parts[2] = Shared.Miscellenous.HttpUtility.UrlEncode(sendURL);
            parts[3] = "&alt#";
            parts[4] = Shared.Miscellenous.HttpUtility.UrlEncode(altSendURL);
            parts[5] = "\"/>";
            text = string.Concat(parts);
            text += "</body></html>";
            return text;
        }

        /// <summary>
        /// masteryScore defaults to 80 and is replaced by style attribute 349 when that parses
        /// under InvariantCulture. For example, "75.5" gives 75.5 on any machine, while unparseable
        /// text keeps 80.
        /// </summary>
        public string generateCalculationPage(XmlNode styleNode, XmlNodeList pageNodes, int numberOfQuestions, string randomID, string pagesLocation, string introLocation, string calculateLocation)
        {
            string text = "";
            double masteryScore = 80.0;
            try
            {
                masteryScore = double.Parse(GetStyleAttribute(styleNode, 349, bInherit: false), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            text += "<html><head><title>Calculate</title>\r\n";
            text += "<script>\r\n";
            text += "var isMobile =false;\r\n";
            text += "function onFirst(){}\r\n";
            text += "var resultSendingPageLocation=\"resultSenderMediaResponses.html\";\r\n";
            // Formatting with InvariantCulture keeps a dot as the decimal separator in the emitted
            // script, so 75.5 prints as "75.5" even where the current culture uses a comma.
            text = text + "var masteryScore = " + masteryScore.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";\r\n";
            text += "</script>\r\n";
            bool flag;
            // ScriptOutput is appended after the closing script tag and before the question-record
            // text.
            text = text + "\r\n" + ScriptOutput;
            flag = false;
            try
            {
                // Style attribute 507 is read as a boolean. When it is false or fails to parse, an
                // extra getQuestionRecord opening is emitted before the unconditional one.
                flag = bool.Parse(GetStyleAttribute(styleNode, 507, bInherit: false));
            }
            catch
            {
            }
            if (!flag)
            {
                text += "function getQuestionRecord(){\r\nreturn new Array (";
                text += "\">";
                text += "\">'+\r\n";
            }
            text += "function getQuestionRecord(){\r\nreturn new Array (";
            text += "\">";
            // The mastery score also becomes the width percentage of the .px7 class, e.g. 80
            // yields "width:80%".
            text = text + "',\r\n'<div style=\"display:none;\"><style>.px7 {width:" + masteryScore.ToString(System.Globalization.CultureInfo.InvariantCulture) + "%}</style></div>";
            text += "\">";
            return text + "';\r\n</script>\r\n";
        }
    }
}
