/*
 * Writes a plain-text report file next to the export output, building it line by line from
 * string-table entries and from settings read off the given XML node. Most entries follow one
 * pattern: the first value of a setting is compared with a looked-up string, and on a match its
 * second value is written between a fixed prefix and a suffix. Later entries take pattern values
 * and write them only when they are non-empty, storing five of them in instance fields along the
 * way. Most entries sit in their own try block, so a failing setting drops only its own line.
 */
using System;
using System.Xml;
using System.IO;

namespace Export
{
    using System;
    using System.IO;
    using System.Xml;

    public partial class QtiBuilder
    {
        /// <summary>
        /// If the string-table check at index 0xfc is true, the method returns without creating a
        /// file. Otherwise File.CreateText creates or truncates the report and Close ends it, and
        /// the order of WriteLine calls below is the order of lines in the file.
        /// </summary>
        private void WriteReport(XmlNode dataNode)
        {
            if (StringTable.StringTable.JsffAC1Pdf(0xfc))
            {
                return;
            }
            // The report goes into the parent directory of outputPath, named by plain
            // concatenation of that path with a looked-up string, with no separator added between
            // them.
            string parent = Directory.GetParent(this.outputPath).FullName;
            StreamWriter writer = File.CreateText(parent + StringTable.StringTable.dRxfdpXGkd(0x61a));
            // These five header lines are written unconditionally, before any setting is read.
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72008));
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72080));
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72150));
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72300));
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72386));
            // Setting 0x265 gates a block of seven fixed lines. Index 0 is lowercased before the
            // exact Equals. This read and the two after it are outside any try, so an exception
            // from them propagates out before any later entry is written.
            string lf = this.ReadSettingValue(dataNode, 0x265, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
            if (lf.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
            {
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72448));
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72664));
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72876));
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(72948));
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(73030));
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(73246));
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(73354));
            }
            // Settings 0x1a5 and 0x1a6 use the same gate. When index 0 matches, index 1 is written
            // as raw text between its own prefix and the shared suffix string 78912.
            string svM = this.ReadSettingValue(dataNode, 0x1a5, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
            if (svM.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
            {
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(78806) + this.ReadSettingValue(dataNode, 0x1a5, false, StringTable.StringTable.dRxfdpXGkd(7334), 1) + StringTable.StringTable.dRxfdpXGkd(78912));
            }
            string lss = this.ReadSettingValue(dataNode, 0x1a6, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
            if (lss.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
            {
                writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(78922) + this.ReadSettingValue(dataNode, 0x1a6, false, StringTable.StringTable.dRxfdpXGkd(7334), 1) + StringTable.StringTable.dRxfdpXGkd(78912));
            }
            // Here index 1 must parse as an int. For example, "15" writes the prefix, 15 and
            // suffix 79074, while "15.5" throws FormatException, which the empty catch swallows,
            // so this line is missing from the report and writing continues.
            try
            {
                string str3 = this.ReadSettingValue(dataNode, 0x1f3, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (str3.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
                {
                    int minutes = int.Parse(this.ReadSettingValue(dataNode, 0x1f3, false, StringTable.StringTable.dRxfdpXGkd(7334), 1));
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(78972) + minutes + StringTable.StringTable.dRxfdpXGkd(79074));
                }
            }
            catch (Exception)
            {
            }
            // Same gate-and-write as above, but index 1 is written as text, so no parse can fail;
            // the try only shields the setting reads.
            try
            {
                string str5 = this.ReadSettingValue(dataNode, 0x214, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (str5.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
                {
                    string str6 = this.ReadSettingValue(dataNode, 0x214, false, StringTable.StringTable.dRxfdpXGkd(7334), 1);
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79088) + str6 + StringTable.StringTable.dRxfdpXGkd(78912));
                }
            }
            catch (Exception)
            {
            }
            // Setting 500 repeats the integer pattern of 0x1f3, with its own prefix and the same
            // suffix 79074.
            try
            {
                string str7 = this.ReadSettingValue(dataNode, 500, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (str7.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
                {
                    int num2 = int.Parse(this.ReadSettingValue(dataNode, 500, false, StringTable.StringTable.dRxfdpXGkd(7334), 1));
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79182) + num2 + StringTable.StringTable.dRxfdpXGkd(79074));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                string str8 = this.ReadSettingValue(dataNode, 533, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (str8.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
                {
                    string str9 = this.ReadSettingValue(dataNode, 533, false, StringTable.StringTable.dRxfdpXGkd(7334), 1);
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79228) + str9 + StringTable.StringTable.dRxfdpXGkd(78912));
                }
            }
            catch (Exception)
            {
            }
            // Index 0 of setting 0x200 is read as a boolean rather than compared. bool.Parse
            // accepts true or false in any case and writes one fixed line on true; any other text
            // throws, is ignored and leaves flag false.
            bool flag = false;
            try
            {
                flag = bool.Parse(this.ReadSettingValue(dataNode, 0x200, false, StringTable.StringTable.dRxfdpXGkd(7334), 0));
                if (flag)
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79266));
                }
            }
            catch
            {
            }
            // Settings 534 and 535 follow the text pattern of 532 and 533, each with its own
            // prefix.
            try
            {
                string str13 = this.ReadSettingValue(dataNode, 534, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (str13.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
                {
                    string str14 = this.ReadSettingValue(dataNode, 534, false, StringTable.StringTable.dRxfdpXGkd(7334), 1);
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79324) + str14 + StringTable.StringTable.dRxfdpXGkd(78912));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                string str15 = this.ReadSettingValue(dataNode, 535, false, StringTable.StringTable.dRxfdpXGkd(7334), 0);
                if (str15.ToLower().Equals(StringTable.StringTable.dRxfdpXGkd(2092)))
                {
                    string str16 = this.ReadSettingValue(dataNode, 535, false, StringTable.StringTable.dRxfdpXGkd(7334), 1);
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79376) + str16 + StringTable.StringTable.dRxfdpXGkd(78912));
                }
            }
            catch (Exception)
            {
            }
            // Pattern values 537 to 541 are stored in firstOption, labelText, thirdOption,
            // fourthOption and fifthOption, so they stay set on this instance after the report is
            // written. Each is written only when neither null nor empty, and a throw from
            // GetPatternValue leaves that field at its prior value.
            try
            {
                this.firstOption = this.GetPatternValue(dataNode, 537, true);
                if ((this.firstOption != null) && (this.firstOption != ""))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79432) + this.firstOption + StringTable.StringTable.dRxfdpXGkd(79540));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                this.labelText = this.GetPatternValue(dataNode, 538, true);
                if ((this.labelText != null) && (this.labelText != ""))
                {
                    // labelText has its own prefix and suffix pair. The first, third and fifth
                    // options share suffix 79540, while the fourth uses 80010.
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79644) + this.labelText + StringTable.StringTable.dRxfdpXGkd(79752));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                this.thirdOption = this.GetPatternValue(dataNode, 539, true);
                if ((this.thirdOption != null) && (this.thirdOption != ""))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79786) + this.thirdOption + StringTable.StringTable.dRxfdpXGkd(79540));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                this.fourthOption = this.GetPatternValue(dataNode, 540, true);
                if ((this.fourthOption != null) && (this.fourthOption != ""))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(79898) + this.fourthOption + StringTable.StringTable.dRxfdpXGkd(80010));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                this.fifthOption = this.GetPatternValue(dataNode, 541, true);
                if ((this.fifthOption != null) && (this.fifthOption != ""))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(80046) + this.fifthOption + StringTable.StringTable.dRxfdpXGkd(79540));
                }
            }
            catch (Exception)
            {
            }
            // Two fixed lines separate the option entries from the closing pattern values.
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(80174));
            writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(80352));
            try
            {
                // When present, pattern value 491 produces two lines: the value wrapped in a
                // prefix and suffix, then a fixed line.
                string str18 = this.GetPatternValue(dataNode, 491, true);
                if ((str18 != "") && (str18 != null))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(80542) + str18 + StringTable.StringTable.dRxfdpXGkd(80794));
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(80936));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                string str19 = this.GetPatternValue(dataNode, 0x26f, true);
                if ((str19 != "") && (str19 != null))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(81264) + str19 + StringTable.StringTable.dRxfdpXGkd(81480));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                string str20 = this.GetPatternValue(dataNode, 492, true);
                if ((str20 != null) && (str20 != ""))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(81628) + str20 + StringTable.StringTable.dRxfdpXGkd(81828));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                string str21 = this.GetPatternValue(dataNode, 0x218, true);
                if ((str21 != null) && (str21 != ""))
                {
                    writer.WriteLine(StringTable.StringTable.dRxfdpXGkd(81842) + str21 + StringTable.StringTable.dRxfdpXGkd(81828));
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // Unlike the entries above, pattern value 0x237 is written with no empty check. An
                // empty or null result still adds a bare line terminator to the file.
                string str22 = this.GetPatternValue(dataNode, 0x237, true);
                writer.WriteLine(str22);
            }
            catch (Exception)
            {
            }
            // Close flushes the writer's buffered text to the report file.
            writer.Close();
        }
    }
}
