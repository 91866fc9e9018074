/*
 * Builds the markup for one question and spreads it over several output buffers on the builder.
 * BuildItemMarkupCore builds the embed markup once, adds it to four local strings and returns the
 * one chosen by the output mode. Along the way it appends to ItemMarkup, ResponseMarkup,
 * ResponseValues, FeedbackMarkup, FeedbackScript, AnswerMarkup and ScriptOutput and records the id
 * in SeenIdentifiers. Markup fragments come from StringTable by numeric id. ExtractNodeValue
 * produces a short value label for a question and caches it in ValueCache, and GetRenderedValue
 * wraps that label for a question whose section it looks up in the document.
 */
namespace Export
{
    using System;
    using System.Xml;
    using System.Text.RegularExpressions;

    using Shared.Language;
    using Shared.Miscellenous;

    public partial class QtiBuilder
    {
        /// <summary>
        /// Non-pool entry point: it forwards every argument with isQuestionPool set to false, so
        /// the pool-only skips in BuildItemMarkupCore do not apply.
        /// </summary>
        private string BuildItemMarkup(XmlNode question, XmlNode parentSection, string id, string ititleType, string healType1, string questionrestyle, string questionmaterial, int itemnumber, string responsecondition, string responseoutcomevalue, string resprocessingfeedback, string responsedeclaration, string mattext, string materialMText, string respcondincorrectfeedback, string respcondcorrectfeedback, bool answerWithOfficeEmbedded, bool waitToReplaceOffice, bool markParaWithPoints)
        {
            return BuildItemMarkupCore(question, parentSection, id, ititleType, healType1, questionrestyle, 
               questionmaterial, itemnumber, responsecondition, responseoutcomevalue, 
               resprocessingfeedback, responsedeclaration, mattext, materialMText, 
               respcondincorrectfeedback, respcondcorrectfeedback, answerWithOfficeEmbedded, 
               waitToReplaceOffice, markParaWithPoints, false);
        }

        /// <summary>
        /// The return value depends on the mode flags, checked in this order: bulk returns
        /// itemreference, inline returns the bare embed markup, multiple or appended returns
        /// healType1 plus the embed markup, and any other mode returns the embed markup plus the
        /// feedback reference.
        /// </summary>
        private string BuildItemMarkupCore(XmlNode question, XmlNode parentSection, string id, 
            string ititleType, string healType1, string questionrestyle, 
            string questionmaterial, int itemnumber, string responsecondition, 
            string responseoutcomevalue, string resprocessingfeedback, 
            string responsedeclaration, string mattext, string materialMText, 
            string respcondincorrectfeedback, string respcondcorrectfeedback, 
            bool answerWithOfficeEmbedded, bool waitToReplaceOffice, 
            bool markParaWithPoints, bool isQuestionPool)
        {
            string response = "";

            string _qtiSectionRefId = "";
            string claAssessment = "";
            string itemreference = "";

            itemreference += StringTable.Get(46448) + healType1 +
               StringTable.Get(16618);

            // Built once and reused in all four candidate results, so every mode carries the same
            // embed markup.
            string qTypeItemresource = BuildEmbedMarkup(question, parentSection, id,
               itemnumber, responsecondition, markParaWithPoints, isQuestionPool, questionrestyle);

            string feedbackRef = "";

            if (!isQuestionPool)
            {
                // Question pools get no feedback reference, so feedbackRef stays empty and both
                // itemreference and response leave it out.
                feedbackRef = BuildConditionalBlock(question, parentSection, respcondcorrectfeedback);
            }
            itemreference += qTypeItemresource;
            itemreference += feedbackRef;
            response += qTypeItemresource;
            response += feedbackRef;
            _qtiSectionRefId += qTypeItemresource;
            // claAssessment carries healType1 and the embed markup, but never the feedback
            // reference.
            claAssessment += healType1 + qTypeItemresource;

            // These are only to be done for singel questions not for question pool                
            if (!isQuestionPool && !this.IsInlineFormat)
            {
                // Runs only for a single question in a non-inline format. The parameter's local
                // copy grows here, and the grown value also feeds ResponseMarkup below.
                responseoutcomevalue +=
                   StringTable.Get(46508) +
                   id + StringTable.Get(46676);

                responseoutcomevalue += CreateResourceMetadata(question, id);
                ItemMarkup += responseoutcomevalue;
                // The guard keeps SeenIdentifiers free of duplicates before the set is handed to
                // WriteQuestionAssessment.
                if (!SeenIdentifiers.Contains(id))
                {
                    SeenIdentifiers.Add(id);
                }
                WriteQuestionAssessment(question, SeenIdentifiers);
            }
            // With EscapeValues on, ResponseMarkup and ResponseValues grow only when
            // responseoutcomevalue is non-empty; with it off they grow on every call.
            if (!this.EscapeValues || responseoutcomevalue.Length > 0)
            {
                ResponseMarkup += responseoutcomevalue;
                ResponseValues += BuildSectionText(question, parentSection, id,
                   respcondcorrectfeedback, answerWithOfficeEmbedded, ititleType);
            }

            // scriptKey joins ititleType and id with the same separator fragment that the feedback
            // and answer keys use further down.
            string scriptKey = ititleType + StringTable.Get(7968) + id;
            AppendScriptCall(itemnumber, scriptKey, respcondcorrectfeedback);
            string respcondmatchmax = "";
            // Feedback branch: it builds one block for FeedbackMarkup, then reuses
            // respcondmatchmax to build a script block for FeedbackScript. When the branch is
            // skipped, only RetryCount changes.
            if (waitToReplaceOffice)
            {
                // The flag is reset first, so a non-professional license, a missing value or a
                // failed bool.Parse of metadata 510 all leave it false.
                this.onlyShowFeedbackForIncorrectAnswers = false;
                try
                {
                    if (Shared.Miscellenous.Utilities.IsProfessionalLicense())
                    {
                        this.onlyShowFeedbackForIncorrectAnswers = bool.Parse(GetMetadata(
                           parentSection, 510, false,
                           StringTable.Get(7334), 0));
                    }
                }
                catch
                {
                }
                respcondmatchmax += StringTable.Get(46734);
                respcondmatchmax +=
                     BaseTemplate == null ?
                     StringTable.Get(46766) : "";
                respcondmatchmax +=
                   StringTable.Get(46808) + id +
                   StringTable.Get(46864);
                // A second embed build for the feedback block, passing the incorrect-feedback text
                // where the first call passed responsecondition.
                respcondmatchmax += BuildEmbedMarkup(question, parentSection,
                   id, itemnumber, respcondincorrectfeedback, markParaWithPoints,
                   isQuestionPool, questionrestyle);
                respcondmatchmax += StringTable.Get(40774);
                respcondmatchmax += responsedeclaration;
                respcondmatchmax += BuildSectionText(question, parentSection, id,
                   respcondcorrectfeedback, answerWithOfficeEmbedded, ititleType);
                itemreference += resprocessingfeedback;
                itemreference += StringTable.Get(984) +
                   BuildSectionText(question, parentSection, id,
                   respcondcorrectfeedback, answerWithOfficeEmbedded, ititleType) +
                   StringTable.Get(1018);
                respcondmatchmax += mattext;

                respcondmatchmax += BuildLinkMarkup(question, parentSection,
                   StringTable.Get(46910) + id,
                   StringTable.Get(2092),
                   resprocessingfeedback);
                FeedbackMarkup += respcondmatchmax;
                // Cleared so the script block below starts empty and does not repeat the markup
                // already added to FeedbackMarkup.
                respcondmatchmax = "";

                respcondmatchmax += StringTable.Get(46950);
                respcondmatchmax += ititleType;
                respcondmatchmax += StringTable.Get(7968);
                respcondmatchmax += id;
                respcondmatchmax += StringTable.Get(47084);
                // materialMText goes before the answer section when feedback shows for all
                // answers. When feedback shows only for incorrect answers, it is placed inside the
                // answer branch instead, so with a matching attribute and the flag set it is left
                // out entirely.
                if (!onlyShowFeedbackForIncorrectAnswers)
                {
                    respcondmatchmax += materialMText;
                }

                // When the attribute does not match, answerText is added once to AnswerMarkup and
                // twice to the script block, each time followed by id-keyed fragments. Otherwise a
                // shorter id-keyed fragment is added, and only when the flag is off.
                if (!question.Attributes[
                   StringTable.Get(1816)].Value.Equals(
                   StringTable.Get(18434)))
                {
                    string answerText =
                       StringTable.Get(47186) + ititleType +
                       StringTable.Get(7968) + id +
                       StringTable.Get(16856) +
                       respcondcorrectfeedback +
                       StringTable.Get(47228);
                    AnswerMarkup += answerText;
                    respcondmatchmax +=
                       StringTable.Get(47254);
                    respcondmatchmax += answerText;
                    respcondmatchmax +=
                       StringTable.Get(19588);
                    respcondmatchmax +=
                       StringTable.Get(47356);
                    respcondmatchmax += id;
                    respcondmatchmax +=
                       StringTable.Get(47452);
                    respcondmatchmax += id;
                    respcondmatchmax +=
                       StringTable.Get(47554);
                    respcondmatchmax += id;
                    respcondmatchmax +=
                       StringTable.Get(19268);
                    respcondmatchmax +=
                       StringTable.Get(19634);
                    if (onlyShowFeedbackForIncorrectAnswers)
                    {
                        respcondmatchmax += materialMText;
                    }
                    respcondmatchmax += StringTable.Get(47640);
                    respcondmatchmax += answerText;
                    respcondmatchmax +=
                       StringTable.Get(47752);
                    respcondmatchmax += id;
                    respcondmatchmax +=
                       StringTable.Get(47452);
                    respcondmatchmax += id;
                    respcondmatchmax +=
                       StringTable.Get(47902);
                    respcondmatchmax += id;
                    respcondmatchmax +=
                       StringTable.Get(47992);

                }
                else if (!onlyShowFeedbackForIncorrectAnswers)
                {
                    respcondmatchmax += StringTable.Get(48034);
                    respcondmatchmax += id;
                    respcondmatchmax += StringTable.Get(47452);
                    respcondmatchmax += id;
                    respcondmatchmax += StringTable.Get(47992);
                }
                FeedbackScript += respcondmatchmax;
            }
            else
            {
                // RetryCount counts the calls that skipped the feedback branch.
                RetryCount++;
            }
            // Closing fragment for itemreference, which only the bulk mode returns.
            itemreference += StringTable.Get(48190);

            if (IsBulkFormat)
            {
                return itemreference;
            }
            else if (this.IsInlineFormat)
            {
                return _qtiSectionRefId;
            }
            else if (this.IsMultipleFormat || this.IsAppendedOutput)
            {
                return claAssessment;
            }
            else
            {
                return response;
            }
        }

        /// <summary>
        /// Appends two segments to ScriptOutput, each opened with fragment 32648 and closed with
        /// fragment 19634: the first holds questionid and the second holds followOnDrawMode. The
        /// caller passes the composed script key and the correct-feedback text.
        /// </summary>
        private void AppendScriptCall(int itemnumber, string questionid, string followOnDrawMode)
        {
            ScriptOutput += StringTable.Get(32648);
            ScriptOutput += StringTable.Get(48274);
            ScriptOutput += questionid;
            ScriptOutput += StringTable.Get(48396);
            ScriptOutput += StringTable.Get(19634);
            ScriptOutput += StringTable.Get(32648);
            ScriptOutput += StringTable.Get(48422);
            ScriptOutput += followOnDrawMode;
            ScriptOutput += StringTable.Get(48526);
            ScriptOutput += StringTable.Get(19634);
        }

        /// <summary>
        /// Produces a short display value for a question. The text is read from one of two XPaths
        /// chosen by the question's attribute and passed through ExtractUrlEncodedValue. Multiple
        /// and appended modes return early; every other mode truncates, escapes, strips and wraps
        /// the text with the id.
        /// </summary>
        private string ExtractNodeValue(XmlNode question, XmlNode parentSection, string id)
        {
            string value = null;
            string originalValue = "";
            try
            {
                if (question.Attributes[
                   StringTable.Get(1816)].Value.Equals(
                   StringTable.Get(1866)))
                {
                    value = question.SelectSingleNode(StringTable.Get(48548)).Value;
                    value = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(value,
                       StringTable.Get(7334), 0);
                }
                else
                {
                    value = question.SelectSingleNode(StringTable.Get(48642)).Value;
                    value = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(value,
                       StringTable.Get(7334), 0);
                }
                originalValue = value;
                // Multiple and appended modes return here, before truncation and caching; appended
                // mode also runs the text through EncodeText.
                if (this.IsMultipleFormat || this.IsAppendedOutput)
                {
                    value = value.Replace(StringTable.Get(9582), StringTable.Get(1748));
                    value = value.Replace(StringTable.Get(1754), "");
                    value = value.Replace(StringTable.Get(1760), "");
                    if (this.IsAppendedOutput)
                    {
                        return StringTable.Get(48770) + EncodeText(value) +
                           StringTable.Get(9582);
                    }
                    return StringTable.Get(48786) + value + StringTable.Get(9582);
                }
            }
            catch (Exception)
            {
                // Any failure above, including a missing node whose Value access throws, falls
                // back to property 340 of the question and a regex strip. originalValue keeps what
                // it held, which is the empty string if the failure came before it was set.
                value = ReadNodeText(question, parentSection, 340);
                value = Shared.Miscellenous.HttpUtility.ExtractUrlEncodedValue(value,
                   StringTable.Get(7334), 0);
                value = Regex.Replace(value, StringTable.Get(48804), string.Empty);
                if (this.IsMultipleFormat)
                {
                    return "";
                }
                if (this.IsAppendedOutput)
                {
                    // The appended fallback keeps at most the first 60 characters; at exactly 60
                    // characters both arms give the same text.
                    return StringTable.Get(48770) +
                       (value.Length > 59 ? EncodeText(value.Substring(0, 60)) : EncodeText(value)) +
                       StringTable.Get(9582);
                }
            }
            // The 60-character cap applies to the raw text, before escaping and wrapping make it
            // longer; a 75-character value keeps its first 60.
            if (value.Length > 60)
            {
                value = value.Substring(0, 60);
            }
            if (this.EscapeValues)
            {
                value = PVEscape(value);
            }
            value = SanitizeText(value);
            // The first three removals match SanitizeText's conditional group, so those fragments
            // are removed here even when setting 212 is set.
            value = value.Replace(StringTable.Get(7854), "");
            value = value.Replace(StringTable.Get(7872), "");
            value = value.Replace(StringTable.Get(15414), "");
            value = value.Replace(StringTable.Get(1720), "");
            value = value.Replace(StringTable.Get(7948), "");
            value = value.Replace(StringTable.Get(7904), "");
            value = value.Replace(StringTable.Get(7334), "");
            value = value.Replace(StringTable.Get(1754), "");
            value = value.Replace(StringTable.Get(1760), "");
            value = StringTable.Get(48828) + EscapeString(value) +
               StringTable.Get(48854) + id + StringTable.Get(48862);
            // Cached under originalValue. Any exception from Add is swallowed, so a failed insert
            // never stops the value from being returned.
            try
            {
                ValueCache.Add(originalValue, value);
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Removes or replaces fixed StringTable fragments. The first group, which maps two
        /// fragments to fragment 1748 and deletes three, runs only when setting 212 is not set; the
        /// last four deletions run on every call.
        /// </summary>
        private string SanitizeText(string text)
        {
            if (!StringTable.IsSet(212))
            {
                text = text.Replace(StringTable.Get(1734), StringTable.Get(1748));
                text = text.Replace(StringTable.Get(7968), StringTable.Get(1748));
                text = text.Replace(StringTable.Get(7854), "");
                text = text.Replace(StringTable.Get(7872), "");
                text = text.Replace(StringTable.Get(15414), "");
            }
            text = text.Replace(StringTable.Get(1720), "");
            text = text.Replace(StringTable.Get(7948), "");
            text = text.Replace(StringTable.Get(7904), "");
            text = text.Replace(StringTable.Get(7334), "");
            return text;
        }

        /// <summary>
        /// Looks up the section node with XPath fragment 9326, reads the question's id attribute,
        /// and returns ExtractNodeValue's result with a suffix fragment appended when EscapeValues
        /// is on.
        /// </summary>
        private string GetRenderedValue(XmlNode question, int itemnumber, string healType1)
        {
            XmlNode parentSection = xmlDocument.DocumentElement.SelectSingleNode(
               StringTable.Get(9326));
            string id = question.Attributes[StringTable.Get(6952)].Value;
            string value = ExtractNodeValue(question, parentSection, id);
            string rendered = value + (this.EscapeValues ? StringTable.Get(13078) : "");
            return rendered;
        }
    }
}
