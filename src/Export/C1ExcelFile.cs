/*
 * Builds a single-sheet Excel workbook from measurement tables and report items with the C1Excel
 * library and saves it to disk. Each exportToExcel overload works out the target path and calls
 * CreateFile to start a fresh workbook with a header in row 1. It then walks the selected export
 * items and hands each one to a table or raw-data writer, and all of them share one running row
 * counter passed by ref. Every writer ends in the WriteValue overloads: the string-typed one maps
 * a .NET type name to a value kind, and the typed chain fills in defaults and reaches the last
 * overload, which turns 1-based positions into sheet indexes and sets style, alignment and value.
 * The workbook, sheet and styles are instance state, so CreateFile must run before any write, and
 * CloseFile saves the result at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using C1.C1Excel;
using System.Windows.Forms;
using System.IO;
using DataLayer;
using Utilities;
using ParaLayer;

namespace Export
{
    /// <summary>
    /// Holds one workbook at a time. CreateFile replaces the workbook, sheet and style fields, so
    /// two exports on the same instance must not interleave.
    /// </summary>
    public class C1ExcelFile
    {
        #region Declarations

        /// <summary>
        /// Value kinds taken by the typed WriteValue overloads. The final overload assigns the
        /// value unchanged for every kind, so the kind only picks a switch branch and never
        /// converts the value.
        /// </summary>
        public enum ValueTypes
        {
            xlsinteger = 0,
            xlsnumber = 1,
            xlsText = 2,
            xlsBoolean = 3,
        }

        /// <summary>
        /// Picks one of the four XLStyle objects built by CreateXLStyle. The numeric values are
        /// never used as numbers here; they are only matched case by case in the last WriteValue.
        /// </summary>
        public enum CellFont
        {
            xlsFont0 = 0,
            xlsFont1 = 64,
            xlsFont2 = 128,
            xlsFont3 = 192
        }

        public enum CellHiddenLocked
        {
            xlsNormal = 0,
            xlsLocked = 64,
            xlsHidden = 128,
        }

        /// <summary>
        /// Values 0 to 4 are horizontal alignments, and from 8 up each value is a separate bit. The
        /// last WriteValue matches only the exact values 0 to 4, so a border, shading or combined
        /// value falls to its default branch and gives General alignment.
        /// </summary>
        public enum CellAlignment
        {
            xlsGeneralAlign = 0,
            xlsLeftAlign = 1,
            xlsCentreAlign = 2,
            xlsrightAlign = 3,
            xlsFillCell = 4,
            xlsLeftBorder = 8,
            xlsRightBorder = 16,
            xlsTopBorder = 32,
            xlsBottomBorder = 64,
            xlsShaded = 128
        }

        /// <summary>
        /// Created by CreateFile and saved by CloseFile. Every write goes through m_Sheet, so a
        /// WriteValue call before CreateFile reaches a null sheet.
        /// </summary>
        private C1.C1Excel.C1XLBook m_WorkBook = null;
        /// <summary>
        /// The first sheet of m_WorkBook. Every export writes only to this sheet.
        /// </summary>
        private XLSheet m_Sheet = null;
        /// <summary>
        /// One style per CellFont value. CreateXLStyle rebuilds them for each new workbook because
        /// each is constructed with the current book.
        /// </summary>
        private XLStyle m_Font0 = null;
        private XLStyle m_Font1 = null;
        private XLStyle m_Font2 = null;
        private XLStyle m_Font3 = null;
        /// <summary>
        /// CreateFile writes this to row 1, column 1, so it must be set before CreateFile runs. The
        /// exports start their sections at row 3, which leaves this header and a blank row above
        /// them.
        /// </summary>
        private string m_sMeasurementHeader;
        /// <summary>
        /// CreateFile copies this into the sheet's print settings, so a change made after
        /// CreateFile does not reach the current workbook. The footer below follows the same
        /// timing.
        /// </summary>
        private string m_sHeader;
        private string m_sFooter;
        /// <summary>
        /// Read only by the exportToExcel overload that takes MainData alone. When true, that
        /// overload switches to the WriteLumatRawData layout.
        /// </summary>
        private bool m_bIsLumat = false;
        /// <summary>
        /// Each of its lines becomes one cell in column 2. It must be set before any export whose
        /// selected items include the statistics entry, because its Lines are read directly.
        /// </summary>
        private RichTextBox m_StatisticsTextBox = null;
        /// <summary>Gets or sets the description of the measurement.</summary>
        ///
        /// <value>The measurement header.</value>
        public string MeasurementHeader
        {
            get { return m_sMeasurementHeader; }
            set { m_sMeasurementHeader = value; }
        }
        /// <summary>Gets or sets the header.</summary>
        ///
        /// <value>The header.</value>
        public string Header
        {
            get { return m_sHeader; }
            set { m_sHeader = value; }
        }
        /// <summary>Gets or sets the footer.</summary>
        ///
        /// <value>The footer.</value>
        public string Footer
        {
            get { return m_sFooter; }
            set { m_sFooter = value; }
        }
        /// <summary>Gets or sets a value indicating whether this object is lumat.</summary>
        ///
        /// <value>true if this object is lumat, false if not.</value>
        public bool IsLumat
        {
            get { return m_bIsLumat; }
            set { m_bIsLumat = value; }
        }
        /// <summary>Gets or sets the statistics text box.</summary>
        ///
        /// <value>The statistics text box.</value>
        public RichTextBox StatisticsTextBox
        {
            get { return m_StatisticsTextBox; }
            set { m_StatisticsTextBox = value; }
        }
        #endregion
        #region Functions

        /// <summary>Exports to excel.</summary>
        ///
        /// <param name="sSheetName">Name of the sheet.</param>
        /// <param name="source">    The measurement data.</param>
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="fileName">  Filename of the file.</param>
        public void exportToExcel(string sSheetName, System.Data.DataSet source, MainData mainData, string fileName)
        {
            // The given file name is kept unless an export folder is configured and exists. In
            // that case only the name part is kept and joined under that folder, e.g.
            // C:\data\run.xls with folder D:\out becomes D:\out\run.xls. A configured folder that
            // does not exist is ignored rather than created.
            string strFile = fileName;
            if (!string.IsNullOrEmpty(mainData.mainPara.Export.ExportFolder))
            {
                if (Directory.Exists(mainData.mainPara.Export.ExportFolder))
                {
                    strFile = Path.GetFileName(strFile);
                    strFile = mainData.mainPara.Export.ExportFolder + "\\" + strFile;
                }
            }
            CreateFile(strFile);
            // Row 1 holds the measurement header written by CreateFile and row 2 stays blank, so
            // sections start at row 3. Each writer receives rowCount by ref and leaves it on the
            // last row it filled. The increments around each call add the heading row and one
            // blank row between sections.
            int rowCount = 3;
            // Items are written in the order of SelectedItems. Each matching item puts a heading
            // in column 1 followed by its content, and an item that matches none of the resource
            // strings writes nothing.
            for (int i = 0; i < mainData.mainPara.Export.SelectedItems.Count; i++)
            {
                if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjMeasurementData)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    // Only the first table of the source data set is written, and every cell is
                    // sent as Int32, which the string WriteValue turns into a double. A cell that
                    // fails that conversion is written as text instead.
                    WriteTable(source, ref rowCount, TypeCode.Int32);
                    rowCount++;
                }
                if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strRptResult)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    // WriteTableResult keeps one line from each multi-line cell and writes it as a
                    // number when it parses with the OS culture.
                    WriteTableResult(mainData.ResultSet.Tables["Result"], ref rowCount, TypeCode.Double);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strSampleIdTab)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    // Attribute tables are written with TypeCode.String, so every one of their
                    // cells goes out as text.
                    WriteTable(mainData.AttributeSet.Tables["SampleId"], ref rowCount, TypeCode.String);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strErrorTab)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    WriteTable(mainData.AttributeSet.Tables["Error"], ref rowCount, TypeCode.String);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strOverlayTab)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    // The overlay table comes from mainPara's attribute set, not from the mainData
                    // AttributeSet that the sample-ID and error branches read.
                    WriteTable(mainData.mainPara.AttributeSet.Tables["Overlay"], ref rowCount, TypeCode.String);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjStatistics)
                {
                    // Statistics get one extra blank row before their heading. The lines then go
                    // in column 2, one row each, so the heading stays alone in column 1.
                    rowCount++;
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    int LinesCount = StatisticsTextBox.Lines.Length;
                    for (int j = 0; j < LinesCount; j++)
                    {
                        WriteValue("System.String", rowCount, 2, StatisticsTextBox.Lines[j]);
                        rowCount++;
                    }
                }
            }
            // Two blank rows separate the last section from a closing row that carries the data
            // name in column 1 and the protocol name in column 3.
            rowCount += 2;
            WriteValue("System.String", rowCount, 1, mainData.DataName);
            WriteValue("System.String", rowCount, 3, mainData.ProtocolName);
            // CloseFile saves the workbook. A save failure is reported to the user there and is
            // not thrown back to this method's caller.
            CloseFile(strFile);
        }
        /// <summary>Exports to excel.</summary>
        ///
        /// <param name="sSheetName">Name of the sheet.</param>
        /// <param name="source">    The measurement data.</param>
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="fileName">  Filename of the file.</param>
        /// <param name="dgv">       The grid showing the data.</param>
        public void exportToExcel(string sSheetName, System.Data.DataSet source, MainData mainData, string fileName, DataGridView dgv)
        {
            string strFile = fileName;
            if (!string.IsNullOrEmpty(mainData.mainPara.Export.ExportFolder))
            {
                if (Directory.Exists(mainData.mainPara.Export.ExportFolder))
                {
                    strFile = Path.GetFileName(strFile);
                    strFile = mainData.mainPara.Export.ExportFolder + "\\" + strFile;
                }
            }
            CreateFile(strFile);
            int rowCount = 3;
            // In this overload the data table is written straight after the header, with no
            // section heading. The grid supplies the column headers, the visible columns, the row
            // labels and each column's type, and afterwards only the statistics item is taken from
            // SelectedItems.
            WriteTable(source, ref rowCount, TypeCode.Int32, dgv);
            rowCount++;
            for (int i = 0; i < mainData.mainPara.Export.SelectedItems.Count; i++)
            {
                if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjStatistics)
                {
                    rowCount++;
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    int LinesCount = StatisticsTextBox.Lines.Length;
                    for (int j = 0; j < LinesCount; j++)
                    {
                        WriteValue("System.String", rowCount, 2, StatisticsTextBox.Lines[j]);
                        rowCount++;
                    }
                }
            }
            rowCount += 2;
            WriteValue("System.String", rowCount, 1, mainData.DataName);
            WriteValue("System.String", rowCount, 3, mainData.ProtocolName);
            CloseFile(strFile);
        }
        /// <summary>Exports to excel.</summary>
        ///
        /// <param name="sSheetName">Name of the sheet.</param>
        /// <param name="DataSets">  The measurement data sets.</param>
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="fileName">  Filename of the file.</param>
        public void exportToExcel(string sSheetName, List<DataSet> DataSets, MainData mainData, string fileName)
        {
            string strFile = fileName;
            if (!string.IsNullOrEmpty(mainData.mainPara.Export.ExportFolder))
            {
                if (Directory.Exists(mainData.mainPara.Export.ExportFolder))
                {
                    strFile = Path.GetFileName(strFile);
                    strFile = mainData.mainPara.Export.ExportFolder + "\\" + strFile;
                }
            }
            CreateFile(strFile);
            int rowCount = 3;
            for (int i = 0; i < mainData.mainPara.Export.SelectedItems.Count; i++)
            {
                if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjMeasurementData)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    // RawDataType 5 writes every table of the first data set in the list, each
                    // under a heading built from "Repeat" and its 1-based index. This branch does
                    // not write any further data sets in the list.
                    if (mainData.mainPara.protocol.RawDataType == 5)
                    {
                        for (int p = 0; p < DataSets[0].Tables.Count; p++)
                        {
                            System.Data.DataTable StageTable = DataSets[0].Tables[p];
                            string sTmp = "Repeat ";
                            sTmp = string.Format("{0} {1}", sTmp, p + 1);
                            WriteValue("System.String", rowCount, 1, sTmp);
                            rowCount++;
                            WriteTable(StageTable, ref rowCount, TypeCode.Int32);
                            rowCount++;
                        }
                    }
                    else
                    {
                        // Otherwise each data set is headed by the name of the protocol step with
                        // the same index, so Protocol must have at least as many entries as
                        // DataSets. A step named "Endpoint" gets its 1-based index appended, e.g.
                        // the third set becomes "Endpoint 3"; other names are used as they are.
                        for (int n = 0; n < DataSets.Count; n++)
                        {
                            DataSet ds = DataSets[n];
                            string sTmp = mainData.mainPara.Para.Protocol[n].GetName();
                            if (sTmp == "Endpoint")
                            {
                                sTmp = string.Format("{0} {1}", sTmp, n + 1);
                            }
                            WriteValue("System.String", rowCount, 1, sTmp);
                            rowCount++;
                            // WriteTable(DataSet) writes only the first table of each data set.
                            WriteTable(ds, ref rowCount, TypeCode.Int32);
                            rowCount++;
                        }
                    }
                }
                if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strRptResult)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    WriteTableResult(mainData.ResultSet.Tables["Result"], ref rowCount, TypeCode.Double);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strSampleIdTab)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    WriteTable(mainData.AttributeSet.Tables["SampleId"], ref rowCount, TypeCode.String);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strErrorTab)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    WriteTable(mainData.AttributeSet.Tables["Error"], ref rowCount, TypeCode.String);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strOverlayTab)
                {
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    WriteTable(mainData.mainPara.AttributeSet.Tables["Overlay"], ref rowCount, TypeCode.String);
                    rowCount++;
                }
                else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjStatistics)
                {
                    rowCount++;
                    WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                    rowCount++;
                    int LinesCount = StatisticsTextBox.Lines.Length;
                    for (int j = 0; j < LinesCount; j++)
                    {
                        WriteValue("System.String", rowCount, 2, StatisticsTextBox.Lines[j]);
                        rowCount++;
                    }
                }
            }
            rowCount += 2;
            WriteValue("System.String", rowCount, 1, mainData.DataName);
            WriteValue("System.String", rowCount, 3, mainData.ProtocolName);
            CloseFile(strFile);
        }
        /// <summary>Exports to excel.</summary>
        ///
        /// <param name="sSheetName">Name of the sheet.</param>
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="fileName">  Filename of the file.</param>
        public void exportToExcel(string sSheetName, MainData mainData, string fileName)
        {
            string strFile = fileName;
            if (!string.IsNullOrEmpty(mainData.mainPara.Export.ExportFolder))
            {
                if (Directory.Exists(mainData.mainPara.Export.ExportFolder))
                {
                    strFile = Path.GetFileName(strFile);
                    strFile = mainData.mainPara.Export.ExportFolder + "\\" + strFile;
                }
            }
            CreateFile(strFile);
            int rowCount = 3;
            // With IsLumat set, the raw data is written first, starting at row 3 with no heading,
            // and only the statistics item is read from SelectedItems. The other items are not
            // exported in this layout.
            if (IsLumat == true)
            {
                WriteLumatRawData(mainData, ref rowCount);
                rowCount++;
                for (int i = 0; i < mainData.mainPara.Export.SelectedItems.Count; i++)
                {
                    if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjStatistics)
                    {
                        rowCount++;
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        rowCount++;
                        int LinesCount = StatisticsTextBox.Lines.Length;
                        for (int j = 0; j < LinesCount; j++)
                        {
                            WriteValue("System.String", rowCount, 2, StatisticsTextBox.Lines[j]);
                            rowCount++;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < mainData.mainPara.Export.SelectedItems.Count; i++)
                {
                    if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjMeasurementData)
                    {
                        // The heading goes on rowCount. WriteScanData moves down one row itself
                        // before its first well ID, whereas WriteRawData writes at the row it is
                        // given, so the non-scan branch moves down first and the Time title or
                        // first set label lands on the next row.
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        // RawDataType 4 selects the per-well scan-block layout, and any other
                        // value uses the one-row-per-stage layout of WriteRawData.
                        if (mainData.mainPara.protocol.RawDataType == 4)
                        {
                            WriteScanData(mainData, ref rowCount);
                        }
                        else
                        {
                            rowCount++;
                            WriteRawData(mainData, ref rowCount);
                        }
                        rowCount++;
                    }
                    if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strRptResult)
                    {
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        rowCount++;
                        WriteTableResult(mainData.ResultSet.Tables["Result"], ref rowCount, TypeCode.Double);
                        rowCount++;
                    }
                    else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strSampleIdTab)
                    {
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        rowCount++;
                        WriteTable(mainData.AttributeSet.Tables["SampleId"], ref rowCount, TypeCode.String);
                        rowCount++;
                    }
                    else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strErrorTab)
                    {
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        rowCount++;
                        WriteTable(mainData.AttributeSet.Tables["Error"], ref rowCount, TypeCode.String);
                        rowCount++;
                    }
                    else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strOverlayTab)
                    {
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        rowCount++;
                        WriteTable(mainData.mainPara.AttributeSet.Tables["Overlay"], ref rowCount, TypeCode.String);
                        rowCount++;
                    }
                    else if (mainData.mainPara.Export.SelectedItems[i] == Utilities.Properties.Resources.strPrintObjStatistics)
                    {
                        rowCount++;
                        WriteValue("System.String", rowCount, 1, mainData.mainPara.Export.SelectedItems[i]);
                        rowCount++;
                        int LinesCount = StatisticsTextBox.Lines.Length;
                        for (int j = 0; j < LinesCount; j++)
                        {
                            WriteValue("System.String", rowCount, 2, StatisticsTextBox.Lines[j]);
                            rowCount++;
                        }
                    }
                }
            }
            rowCount += 2;
            WriteValue("System.String", rowCount, 1, mainData.DataName);
            WriteValue("System.String", rowCount, 3, mainData.ProtocolName);
            CloseFile(strFile);
        }
        /// <summary>Creates the excel file.</summary>
        ///
        /// <param name="FileName">Full pathname of the file.</param>
        public void CreateFile(string FileName)
        {
            // An existing file at the path is deleted at once, before the new workbook is saved.
            // If the save in CloseFile then fails, the earlier file is already gone.
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            m_WorkBook = new C1XLBook();
            m_WorkBook.CompatibilityMode = CompatibilityMode.Excel2003;
            m_Sheet = m_WorkBook.Sheets[0];
            // The sheet is named after the file name without folder or extension, e.g.
            // D:\out\run.xls gives "run".
            m_Sheet.Name = Path.GetFileNameWithoutExtension(FileName);
            // The styles must exist before the first WriteValue, because every write assigns one
            // of them to its cell. The header write at the end of this method depends on this
            // order.
            CreateXLStyle();
            // Every column takes this one fixed default width, and no column is sized to its
            // content afterwards.
            m_Sheet.DefaultColumnWidth = 1234;
            m_Sheet.PrintSettings.Header = Header;
            m_Sheet.PrintSettings.Footer = Footer;
            // The measurement header goes through the string path into row 1, column 1. If the
            // value is DBNull, that path leaves the cell untouched.
            WriteValue("System.String", 1, 1, MeasurementHeader);
        }
        /// <summary>Saves and closes the opened xls file.</summary>
        ///
        /// <param name="FileName">Full pathname of the file.</param>
        public void CloseFile(string FileName)
        {
            try
            {
                // Saving is the only step that writes to disk; until this point every cell exists
                // only in the in-memory book.
                m_WorkBook.Save(FileName);
            }
            catch (Exception e)
            {
                // The error is logged to the console and shown in a warning box with the file
                // name, then swallowed, so the exportToExcel methods finish normally either way.
                System.Console.WriteLine("The process failed: {0}", e.ToString());
                string strMessage = string.Format(Utilities.Properties.Resources.strCannotCreateFile, FileName) + "\n" + e.Message;
                MessageBox.Show(strMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion
        #region Functions for Writing Data
        /// <summary>Creates the XLStyle for excel cells.</summary>
        ///
        private void CreateXLStyle()
        {
            // Each style is constructed with m_WorkBook, so this runs after the book is created in
            // CreateFile. Font0 is plain and is the default for values. Font1 is bold and is used
            // for every heading and label, Font2 is bold underlined, and Font3 is a larger bold
            // italic face.
            m_Font0 = new XLStyle(m_WorkBook);
            m_Font0.Font = new Font("Arial", 10, FontStyle.Regular);

            m_Font1 = new XLStyle(m_WorkBook);
            m_Font1.Font = new Font("Arial", 10, FontStyle.Bold);

            m_Font2 = new XLStyle(m_WorkBook);
            m_Font2.Font = new Font("Arial", 10, FontStyle.Bold | FontStyle.Underline);

            m_Font3 = new XLStyle(m_WorkBook);
            m_Font3.Font = new Font("Courier", 16, FontStyle.Bold | FontStyle.Italic);
        }
        /// <summary>Writes the result table.</summary>
        ///
        /// <param name="table">   The table.</param>
        /// <param name="rowCount">Number of rows.</param>
        /// <param name="RowType"> The data type of the values.</param>
        private void WriteTableResult(DataTable table, ref int rowCount, TypeCode RowType)
        {
            // writeCount numbers the data rows from 1 and drives the letter label written in
            // column 1 of each row.
            int writeCount = 0;

            // The column names form a bold, centred header row at rowCount. It starts at column 2
            // so that column 1 stays free for the row labels.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, i + 2, table.Columns[i].ColumnName);
            }
            foreach (DataRow row in table.Rows)
            {
                // rowCount moves down before each row is written. After the loop it points at the
                // last data row, or it stays on the header row if the table is empty.
                rowCount++;
                writeCount++;
                // Row labels are letters counted from ASCII 65: the first row gets "A", the second
                // "B", and so on.
                string rowHeader = ((char)(writeCount - 1 + 65)).ToString();
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, 1, rowHeader);
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    // The TypeCode name becomes the string that the string WriteValue switches on,
                    // e.g. TypeCode.Double gives "System.Double", while TypeCode.DBNull keeps
                    // "System.String".
                    string strRowType = "System.String";
                    if (RowType != TypeCode.DBNull)
                    {
                        strRowType = "System." + RowType.ToString();
                    }
                    // Each cell is split on newlines. The third line is kept if there are three or
                    // more lines, else the second if there are two, else the only one. For
                    // "A1\nS1\n0.523" the kept value is "0.523", and for "0.8" it is the whole
                    // text.
                    char[] delimiterChars = { '\n' };
                    string[] strList = row[i].ToString().Split(delimiterChars);
                    double dResult = 0;
                    string strValue = "";
                    bool bParsed = false;
                    if (strList.Length > 2)
                    {
                        // Parsing uses the float number style and the OS culture, so the decimal
                        // and group separators follow that culture.
                        bParsed = double.TryParse(strList[2], System.Globalization.NumberStyles.Float, Constants.OSCultureInfo, out dResult);
                        strValue = strList[2];
                    }
                    else if (strList.Length > 1)
                    {
                        bParsed = double.TryParse(strList[1], System.Globalization.NumberStyles.Float, Constants.OSCultureInfo, out dResult);
                        strValue = strList[1];
                    }
                    else if (strList.Length==1)
                    {
                        bParsed = double.TryParse(strList[0], System.Globalization.NumberStyles.Float, Constants.OSCultureInfo, out dResult);
                        strValue = strList[0];
                    }
                    // An empty kept line writes DBNull, and the string WriteValue leaves such a
                    // cell untouched. For example, "x\n" keeps "" and its cell stays blank.
                    if (string.IsNullOrEmpty(strValue))
                    {
                        WriteValue(strRowType, rowCount, i + 2, DBNull.Value);
                    }
                    else if (bParsed)
                    {
                        // A parsed value is passed as a double under the caller's type name, so
                        // with TypeCode.Double it is stored as a number.
                        WriteValue(strRowType, rowCount, i + 2, dResult);
                    }
                    else
                    {
                        // Text that does not parse, such as the strOverload resource text, is
                        // stored as a string whatever the caller's type.
                        WriteValue("System.String", rowCount, i + 2, strValue);
                    }
                }
            }
        }
        /// <summary>Writes a table.</summary>
        ///
        /// <param name="table">   The table.</param>
        /// <param name="rowCount">Number of rows.</param>
        /// <param name="RowType"> The data type of the values.</param>
        private void WriteTable(DataTable table, ref int rowCount, TypeCode RowType)
        {
            // Same layout as WriteTableResult: bold header row from column 2, letter labels in
            // column 1, and rowCount left on the last data row.
            int writeCount = 0;

            for (int i = 0; i < table.Columns.Count; i++)
            {
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, i + 2, table.Columns[i].ColumnName);
            }
            foreach (DataRow row in table.Rows)
            {
                rowCount++;
                writeCount++;
                string rowHeader = ((char)(writeCount - 1 + 65)).ToString();
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, 1, rowHeader);
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    string strRowType = "System.String";
                    if (RowType != TypeCode.DBNull)
                    {
                        strRowType = "System." + RowType.ToString();
                    }
                    // Each cell goes through the string WriteValue under one type for the whole
                    // table. A cell that cannot convert, such as text under Int32, is caught there
                    // and written as text, and DBNull cells are left empty.
                    WriteValue(strRowType, rowCount, i + 2, row[i]);
                }
            }
        }
        /// <summary>Writes a table from DataSet.</summary>
        ///
        /// <param name="source">  The data set whose first table is written.</param>
        /// <param name="rowCount">Number of rows.</param>
        /// <param name="RowType"> The data type of the values.</param>
        private void WriteTable(DataSet source, ref int rowCount, TypeCode RowType)
        {
            int writeCount = 0;

            // Only Tables[0] of the data set is read. The layout and the ref rowCount contract
            // match the DataTable overload.
            for (int i = 0; i < source.Tables[0].Columns.Count; i++)
            {
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, i + 2, source.Tables[0].Columns[i].ColumnName);
            }
            foreach (DataRow row in source.Tables[0].Rows)
            {
                rowCount++;
                writeCount++;
                string rowHeader = ((char)(writeCount - 1 + 65)).ToString();
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, 1, rowHeader);
                for (int i = 0; i < source.Tables[0].Columns.Count; i++)
                {
                    string strRowType = "System.String";

                    if (RowType != TypeCode.DBNull)
                    {
                        strRowType = "System." + RowType.ToString();
                    }

                    WriteValue(strRowType, rowCount, i + 2, row[i]);
                }
            }
        }
        /// <summary>Writes a table.</summary>
        ///
        /// <param name="source">  The data set whose first table is written.</param>
        /// <param name="rowCount">Number of rows.</param>
        /// <param name="RowType"> The data type of the values.</param>
        /// <param name="dgv">     The grid showing the data.</param>
        private void WriteTable(DataSet source, ref int rowCount, TypeCode RowType, DataGridView dgv)
        {
            int writeCount = 0;
            // colIndex counts only visible grid columns, so hidden columns leave no gap. With
            // columns 0 and 2 visible and 1 hidden, their headers land in sheet columns 2 and 3.
            int colIndex = 2;
            for (int i = 0; i < source.Tables[0].Columns.Count; i++)
            {
                // Table column i is looked up as grid column i, so the grid must have at least as
                // many columns as the table, in the same order.
                if (dgv.Columns[i].Visible)
                {
                    WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal,
                        rowCount, colIndex, dgv.Columns[i].HeaderText);
                    colIndex++;
                }
            }
            // R tracks the grid row that matches the current table row and is used for the
            // per-cell visibility check.
            int R = 0;
            foreach (DataRow row in source.Tables[0].Rows)
            {
                // The first row whose first cell is empty ends the output, and rows after it are
                // not written even if they hold data.
                string sTableDataOrError = row[0].ToString();
                if (string.IsNullOrEmpty(sTableDataOrError))
                {
                    break;
                }

                // colIndex restarts at 0 here and is offset by 2 when writing, so the data lines
                // up under headers that started at column 2.
                colIndex = 0;
                rowCount++;
                writeCount++;
                // The row label is the grid row's header value written as given, not a generated
                // letter, and it takes the bold centred style.
                WriteValue(ValueTypes.xlsinteger, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, 1, dgv.Rows[writeCount-1].HeaderCell.Value);
                for (int i = 0; i < source.Tables[0].Columns.Count; i++)
                {
                    // Visibility is checked on the cell in grid row R, while the header row used
                    // each column's Visible flag.
                    if (dgv[i, R].Visible)
                    {
                        // The type comes from each column's Tag, which must hold a TypeCode, and
                        // it replaces the RowType argument for every visible column.
                        RowType = (TypeCode)(dgv.Columns[i].Tag);
                        string strRowType = "System." + RowType.ToString();
                        // A cell equal to the strOverload resource text is forced to text so that
                        // it skips numeric conversion. The cast requires every non-null cell in
                        // the row to be a string.
                        if (!DBNull.Value.Equals(row[i]) && (string)row[i] == Utilities.Properties.Resources.strOverload)
                        {
                            strRowType = "System.String";
                        }
                        WriteValue(strRowType, rowCount, colIndex + 2, row[i]);
                        colIndex++;
                    }
                }
                R++;
            }
        }
        /// <summary>Writes the raw data.</summary>
        ///
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="rowCount">  Number of rows.</param>
        private void WriteRawData(MainData mainData, ref int rowCount)
        {
            double nRawValue = 0;
            //Write the Time Title
            int colCnt = 1;
            // With a single data set, the Time title goes straight on rowCount. With several sets,
            // each set first gets a label row and the Time title goes on the row below it.
            if (mainData.DataSets.Count == 1)
            {
                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, colCnt, "Time");
            }
            int Sets = mainData.DataSets.Count;
            for (int j = 0; j < Sets; j++)//for each dataset
            {
                if (j == 0 && Sets > 1)
                {
                    WriteValue("System.String", rowCount, 1, mainData.LabelName[j]);
                    rowCount++;
                    WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, 1, "Time");//For Time Title
                }
                // Each set after the first leaves two blank rows after the previous set's last
                // stage, then writes its label and a new Time title.
                if (j > 0 && j < Sets)
                {
                    rowCount += 2;
                    WriteValue("System.String", rowCount, 1, mainData.LabelName[j]);
                    rowCount++;
                    WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, 1, "Time");//For Time Title
                }

                // csplot puts the time into column 1 only once per stage, at the first non-empty
                // cell. A stage with no non-empty cell still takes a row but gets no time.
                bool csplot = true;
                for (int stage = 0; stage < mainData.DataSets[j].Tables.Count; stage++)
                {
                    csplot = true;
                    // Each table of the set is one stage and gets its own row. For stage 0 the
                    // previous row is the title row, which is why well IDs are written at rowCount
                    // - 1.
                    rowCount++;
                    colCnt = 1;
                    double dTime = 0;
                    //Write the Time Data
                    if (mainData.TimeArr == null)
                    {
                        // Without TimeArr the time comes from the stage index as KinInteTime *
                        // stage / 1000, e.g. 500 and stage 3 give 1.5. With TimeArr the time is
                        // read at the first non-empty cell as TimeArr[col, row, stage, 0].
                        dTime = mainData.mainPara.Para.KinInteTime * stage / 1000f;
                    }
                    // nTimeCol holds column 1 for the time while colCnt moves right by one for
                    // each value.
                    int nTimeCol = colCnt;
                    // MeasMode 1 walks the wells row by row (A1, A2, ..., B1, ...). Other modes
                    // walk column by column (A1, B1, ..., A2, ...), so the same table gives a
                    // different column order.
                    if (mainData.mainPara.protocol.MeasMode == 1)//Curve Reading
                    {
                        for (int row = 0; row < mainData.DataSets[j].Tables[stage].Rows.Count; row++)
                        {
                            for (int col = 0; col < mainData.DataSets[j].Tables[stage].Columns.Count; col++)
                            {
                                if (!DBNull.Value.Equals(mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col]))
                                {
                                    if (mainData.TimeArr != null)
                                    {
                                        dTime = mainData.TimeArr[col, row, stage, 0];
                                    }
                                    if (csplot == true)//because of the Cps
                                    {
                                        csplot = false;
                                        WriteValue(ValueTypes.xlsnumber, CellFont.xlsFont0, CellAlignment.xlsGeneralAlign, CellHiddenLocked.xlsNormal, rowCount, nTimeCol, dTime, 2);
                                    }

                                    //Write the Data
                                    colCnt++;
                                    // Well IDs are written only in stage 0. A value in a later
                                    // stage therefore sits under the right ID only if that stage
                                    // has non-empty cells at the same positions as stage 0.
                                    if (stage == 0)
                                    {
                                        // The ID is a row letter counted from ASCII 65 plus a
                                        // 1-based column number, e.g. row 1, column 4 gives "B5".
                                        char chRow = (char)(row + 65);
                                        string strWellID = chRow.ToString() + (col + 1).ToString();
                                        WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount - 1, colCnt, strWellID);//For Well Title
                                    }

                                    // Cells other than the strOverload resource text are converted
                                    // to double with the OS culture. The cast means a non-null
                                    // cell must hold a string.
                                    if ((string)mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col] != Utilities.Properties.Resources.strOverload)
                                    {
                                        nRawValue = Convert.ToDouble(mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col], Constants.OSCultureInfo);
                                        WriteValue("System.Double", rowCount, colCnt, nRawValue);
                                    }
                                    else
                                    {
                                        WriteValue("System.String", rowCount, colCnt, mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col]);
                                    }
                                }
                            }
                        }
                    }
                    else//Kin.Read and EndPoint
                    {
                        // Same steps as the MeasMode 1 branch, with the row and column loops
                        // swapped.
                        for (int col = 0; col < mainData.DataSets[j].Tables[stage].Columns.Count; col++)
                        {
                            for (int row = 0; row < mainData.DataSets[j].Tables[stage].Rows.Count; row++)
                            {
                                if (!DBNull.Value.Equals(mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col]))
                                {
                                    if (mainData.TimeArr != null)
                                    {
                                        dTime = mainData.TimeArr[col, row, stage, 0];
                                    }
                                    if (csplot == true)
                                    {
                                        csplot = false;
                                        WriteValue(ValueTypes.xlsnumber, CellFont.xlsFont0, CellAlignment.xlsGeneralAlign, CellHiddenLocked.xlsNormal, rowCount, nTimeCol, dTime, 2);
                                    }

                                    //Write the Data
                                    colCnt++;
                                    if (stage == 0)
                                    {
                                        // The same ID rule applies here, e.g. row 0, column 0
                                        // gives "A1".
                                        string strWellID = ((char)(row + 65)).ToString() + (col + 1).ToString();
                                        WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount - 1, colCnt, strWellID);//For Well Title
                                    }

                                    if ((string)mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col] != Utilities.Properties.Resources.strOverload)
                                    {
                                        nRawValue = Convert.ToDouble(mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col], Constants.OSCultureInfo);
                                        WriteValue("System.Double", rowCount, colCnt, nRawValue);
                                    }
                                    else
                                    {
                                        WriteValue("System.String", rowCount, colCnt, mainData.DataSets[j].Tables[stage].Rows[row].ItemArray[col]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>Writes a scan data.</summary>
        ///
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="rowCount">  Number of rows.</param>
        private void WriteScanData(MainData mainData, ref int rowCount)
        {
            double nRawValue = 0;
            int colCnt = 1;
            // nSetIndex stays 0, so only the first data set is read. nTableIndex selects the table
            // that holds the current scan point.
            int nSetIndex = 0;
            int nTableIndex = 0;
            // If no scanning-type step is found, scanningCnt stays 0 and only the well ID rows are
            // written.
            int scanningCnt = 0;
            int nProtoIdx = 0;
            ScanObj scan = null;
            // Protocol steps are read from the start until the first PhotoMeterAbs step or the end
            // of the array. Each step of one of the five listed kinds builds a ScanObj and takes
            // its ScanX, so the last such step before the stop wins. Protocol must hold at least
            // one step, because step 0 is read before the length check.
            while (mainData.mainPara.Para.Protocol[nProtoIdx].OperationType != OperationTypes.PhotoMeterAbs)
            {
                if (mainData.mainPara.Para.Protocol[nProtoIdx].OperationType == OperationTypes.Scanning ||
                   mainData.mainPara.Para.Protocol[nProtoIdx].OperationType == OperationTypes.Fluorescence ||
                   mainData.mainPara.Para.Protocol[nProtoIdx].OperationType == OperationTypes.Lum ||
                   mainData.mainPara.Para.Protocol[nProtoIdx].OperationType == OperationTypes.Luminates ||
                   mainData.mainPara.Para.Protocol[nProtoIdx].OperationType == OperationTypes.LumScanning)
                {
                    // Only ScanX is kept from this object; it sets both the number of rows and the
                    // number of values per row in each well's block.
                    scan = new ScanObj("Scanning", OperationTypes.Scanning, mainData.mainPara);
                    scan.Protocol = mainData.mainPara.Para.Protocol[nProtoIdx];
                    scanningCnt = scan.ScanX;
                }
                nProtoIdx++;
                if (nProtoIdx >= mainData.mainPara.Para.Protocol.Length)
                {
                    break;
                }
            }

            if (mainData.mainPara.protocol.MeasMode == 1)//Curve Reading
            {
                // Well order follows the same rule as WriteRawData: row by row for MeasMode 1 and
                // column by column otherwise.
                for (int row = 0; row < mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows.Count; row++)
                {
                    // The loop step resets nTableIndex to 0, so each well starts reading from the
                    // first table, and the loop bounds are taken from that table.
                    for (int col = 0; col < mainData.DataSets[nSetIndex].Tables[nTableIndex].Columns.Count; col++, nTableIndex = 0)
                    {
                        if (!DBNull.Value.Equals(mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col]))
                        {
                            // nTableIndex is 0 at the start of every well, so each non-empty well
                            // gets a new row with its ID in column 1, e.g. row 0, column 2 gives
                            // "A3".
                            if (nTableIndex == 0)//Save Well Info
                            {
                                rowCount++;
                                colCnt = 1;
                                char chRow = (char)(row + 65);
                                string strWellID = chRow.ToString() + (col + 1).ToString();
                                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, colCnt, strWellID);//For Well Title
                            }
                            // Under each well ID come scanningCnt rows of scanningCnt values, each
                            // read from the next table. With ScanX 3, tables 0 to 8 fill a 3 by 3
                            // block, one table per scan point.
                            for (int n = 0; n < scanningCnt; n++)
                            {
                                rowCount++;
                                colCnt = 1;
                                for (int m = 0; m < scanningCnt; m++)
                                {
                                    // Only a non-empty cell advances the table index and the
                                    // column, so an empty cell makes the next pass read the same
                                    // table again.
                                    if (!DBNull.Value.Equals(mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col]))
                                    {
                                        // Values other than the strOverload resource text become
                                        // doubles with the OS culture, and the cast requires
                                        // string cells.
                                        if ((string)mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col] != Utilities.Properties.Resources.strOverload)
                                        {
                                            nRawValue = Convert.ToDouble(mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col], Constants.OSCultureInfo);
                                            WriteValue("System.Double", rowCount, colCnt, nRawValue);
                                        }
                                        else
                                        {
                                            WriteValue("System.String", rowCount, colCnt, mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col]);
                                        }
                                        colCnt++;
                                        nTableIndex++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else//Kin.Read and EndPoint
            {
                // Same block layout as the MeasMode 1 branch, with wells taken column by column.
                for (int col = 0; col < mainData.DataSets[nSetIndex].Tables[nTableIndex].Columns.Count; col++)
                {
                    for (int row = 0; row < mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows.Count; row++, nTableIndex = 0)
                    {
                        if (!DBNull.Value.Equals(mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col]))
                        {
                            if (nTableIndex == 0)
                            {
                                rowCount++;
                                colCnt = 1;
                                char chRow = (char)(row + 65);
                                string strWellID = chRow.ToString() + (col + 1).ToString();
                                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, colCnt, strWellID);//For Well Title
                            }
                            for (int n = 0; n < scanningCnt; n++)
                            {
                                rowCount++;
                                colCnt = 1;
                                for (int m = 0; m < scanningCnt; m++)
                                {
                                    if (!DBNull.Value.Equals(mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col]))
                                    {
                                        if ((string)mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col] != Utilities.Properties.Resources.strOverload)
                                        {
                                            nRawValue = Convert.ToDouble(mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col], Constants.OSCultureInfo);
                                            WriteValue("System.Double", rowCount, colCnt, nRawValue);
                                        }
                                        else
                                        {
                                            WriteValue("System.String", rowCount, colCnt, mainData.DataSets[nSetIndex].Tables[nTableIndex].Rows[row].ItemArray[col]);
                                        }
                                        colCnt++;
                                        nTableIndex++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>Writes a lumat raw data.</summary>
        ///
        /// <param name="mainData">  Information describing the main.</param>
        /// <param name="rowCount">  Number of rows.</param>
        private void WriteLumatRawData(MainData mainData, ref int rowCount)
        {
            double nRawValue = 0;
            //Write the Time Title
            int colCnt = 1;
            // One Time title goes at rowCount. Then each table of the first data set gets one row,
            // with the time in column 1 and one value per accepted table row to its right.
            WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount, colCnt, "Time");

            for (int stage = 0; stage < mainData.DataSets[0].Tables.Count; stage++)
            {
                rowCount++;
                colCnt = 1;
                double dTime = 0;
                //Write the Time Data
                if (mainData.TimeArr == null)
                {
                    // Without TimeArr the time is KinInteTime * stage / 1000; with it the time is
                    // TimeArr[0, 0, stage, 0]. Either way it is written for every stage, even one
                    // with no values.
                    dTime = mainData.mainPara.Para.KinInteTime * stage / 1000f;
                }
                else
                {
                    dTime = mainData.TimeArr[0, 0, stage, 0];
                }
                WriteValue(ValueTypes.xlsnumber, CellFont.xlsFont0, CellAlignment.xlsGeneralAlign, CellHiddenLocked.xlsNormal, rowCount, colCnt, dTime, 2);

                // Each table row supplies one value, taken from column index 1 only.
                for (int row = 0; row < mainData.DataSets[0].Tables[stage].Rows.Count; row++)
                {
                    for (int col = 1; col < 2; col++)//Only export the second column.
                    {
                        // A cell is kept if it is non-null and either parses as a double with the
                        // current culture or equals the strOverload resource text. For example,
                        // "12", that text and "" give two values, and the empty cell is skipped
                        // without using a column.
                        if (!DBNull.Value.Equals(mainData.DataSets[0].Tables[stage].Rows[row].ItemArray[col]) &&
                           (double.TryParse((string)mainData.DataSets[0].Tables[stage].Rows[row].ItemArray[col], out nRawValue) ||
                            (string)mainData.DataSets[0].Tables[stage].Rows[row].ItemArray[col] == Utilities.Properties.Resources.strOverload))
                        {
                            //Write the Data
                            colCnt++;
                            if (stage == 0)
                            {
                                // Stage 0 writes a title of the table row index plus 1 on the row
                                // above. Because titles follow row indexes, a skipped row leaves a
                                // gap in the numbering, such as 1 then 3.
                                string strWellID = (row + 1).ToString();
                                WriteValue(ValueTypes.xlsText, CellFont.xlsFont1, CellAlignment.xlsCentreAlign, CellHiddenLocked.xlsNormal, rowCount - 1, colCnt, strWellID);//For Well Title
                            }
                            // Parsing again decides how the cell is stored: numbers go out as
                            // doubles, and the strOverload resource text goes out as a string.
                            if (double.TryParse((string)mainData.DataSets[0].Tables[stage].Rows[row].ItemArray[col], out nRawValue))
                            {
                                WriteValue("System.Double", rowCount, colCnt, nRawValue);
                            }
                            else
                            {
                                WriteValue("System.String", rowCount, colCnt, mainData.DataSets[0].Tables[stage].Rows[row].ItemArray[col]);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>Writes a value.</summary>
        ///
        /// <param name="sRowType">The data type of the data.</param>
        /// <param name="row">     row reference for particular cell</param>
        /// <param name="col">     col reference for particular cell</param>
        /// <param name="value">   Data to be written inside the cell</param>
        void WriteValue(string sRowType, int row, int col, object value)
        {
            try
            {
                // DBNull is mapped to a type name that no case handles, so the cell is not touched
                // at all, neither value nor style.
                if (DBNull.Value.Equals(value))
                {
                    sRowType = "System.DBNull";
                }
                // Type names not listed here, such as "System.Single" or "System.Char", also fall
                // through without writing anything.
                switch (sRowType)
                {
                    case "System.String":
                        WriteValue(C1ExcelFile.ValueTypes.xlsText, row, col, value);
                        break;
                    case "System.DateTime":
                        // Dates are parsed again from their text in the current culture and stored
                        // as their OLE Automation number, passed with the date format code
                        // described in the CellFormat note.
                        DateTime vtDateTimeValue = DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture);
                        Double xlDateValue = vtDateTimeValue.ToOADate();
                        this.WriteValue(C1ExcelFile.ValueTypes.xlsnumber,
                          C1ExcelFile.CellFont.xlsFont0,
                          C1ExcelFile.CellAlignment.xlsGeneralAlign,
                          C1ExcelFile.CellHiddenLocked.xlsNormal, row, col, xlDateValue, 0xC);
                        break;
                    case "System.Boolean":
                        WriteValue(C1ExcelFile.ValueTypes.xlsBoolean, row, col, value);
                        break;
                    case "System.Int16":
                    case "System.Byte":
                        // Int16 and Byte values are passed on unchanged under the integer kind.
                        WriteValue(C1ExcelFile.ValueTypes.xlsinteger, row, col, value);
                        break;
                    case "System.Int32":
                    case "System.Int64":
                    case "System.Decimal":
                    case "System.Double":
                        // Wider integers, decimals and doubles all become double through the OS
                        // culture. A string such as "1,5" converts by that culture's separators,
                        // and one that cannot convert raises FormatException.
                        WriteValue(C1ExcelFile.ValueTypes.xlsnumber, row, col, Convert.ToDouble(value, Constants.OSCultureInfo));
                        break;
                }
            }
            catch (FormatException)
            {
                // A value that fails conversion, such as the strOverload resource text under a
                // numeric type, is written as text instead.
                WriteValue(C1ExcelFile.ValueTypes.xlsText, row, col, value);
            }
            catch (Exception e)
            {
                // Any other error, such as a value whose type cannot convert to double, is logged
                // to the console and the cell is skipped.
                System.Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="ValueType">Is this cell an Integer,Double or Text</param>
        /// <param name="row">row reference for particular cell</param>
        /// <param name="col">col reference for particular cell</param>
        /// <param name="value">Data to be written inside the cell</param>
        public void WriteValue(ValueTypes ValueType, int row, int col, object value)
        {
            // Every shorter overload fills in the missing attributes with defaults (plain font,
            // General alignment, normal state) and forwards to the seven-argument form.
            WriteValue(ValueType, CellFont.xlsFont0, CellAlignment.xlsGeneralAlign, CellHiddenLocked.xlsNormal, row, col, value);
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="ValueType">Is this cell an Integer,Double or Text</param>
        /// <param name="row">row reference for particular cell</param>
        /// <param name="col">col reference for particular cell</param>
        /// <param name="value">Data to be written inside the cell</param>
        /// <param name="Alignment">Alignment of the text cell</param>
        public void WriteValue(ValueTypes ValueType, int row, int col, object value, CellAlignment Alignment)
        {
            WriteValue(ValueType, CellFont.xlsFont0, Alignment, CellHiddenLocked.xlsNormal, row, col, value);
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="ValueType">Is this cell an Integer,Double or Text</param>
        /// <param name="row">row reference for particular cell</param>
        /// <param name="col">col reference for particular cell</param>
        /// <param name="value">Data to be written inside the cell</param>
        /// <param name="CellFontUsed">Font used for the particular cell either bold or plain</param>
        public void WriteValue(ValueTypes ValueType, int row, int col, object value, CellFont CellFontUsed)
        {
            WriteValue(ValueType, CellFontUsed, CellAlignment.xlsGeneralAlign, CellHiddenLocked.xlsNormal, row, col, value);
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="ValueType">Is this cell an Integer,Double or Text</param>
        /// <param name="row">row reference for particular cell</param>
        /// <param name="col">col reference for particular cell</param>
        /// <param name="value">Data to be written inside the cell</param>
        /// <param name="CellFontUsed">Font used for the particular cell either bold or plain</param>
        /// <param name="Alignment">Alignment of the text cell</param>
        public void WriteValue(ValueTypes ValueType, int row, int col, object value, CellFont CellFontUsed, CellAlignment Alignment)
        {
            WriteValue(ValueType, CellFontUsed, Alignment, CellHiddenLocked.xlsNormal, row, col, value);
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="ValueType">Is this cell an Integer,Double or Text</param>
        /// <param name="row">row reference for particular cell</param>
        /// <param name="col">col reference for particular cell</param>
        /// <param name="value">Data to be written inside the cell</param>
        /// <param name="CellFontUsed">Font used for the particular cell either bold or plain</param>
        /// <param name="Alignment">Alignment of the text cell</param>
        /// <param name="HiddenLocked">Is the cell set to hidden or locked</param>
        public void WriteValue(ValueTypes ValueType, int row, int col, object value, CellFont CellFontUsed, CellAlignment Alignment, CellHiddenLocked HiddenLocked)
        {
            // Only reorders the arguments: attributes first, then position and value.
            WriteValue(ValueType, CellFontUsed, Alignment, HiddenLocked, row, col, value);
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="ValueType">Is this cell an Integer,Double or Text</param>
        /// <param name="row">row reference for particular cell</param>
        /// <param name="col">col reference for particular cell</param>
        /// <param name="value">Data to be written inside the cell</param>
        /// <param name="CellFontUsed">Font used for the particular cell either bold or plain</param>
        /// <param name="Alignment">Alignment of the text cell</param>
        /// <param name="HiddenLocked">Is the cell set to hidden or locked</param>
        public void WriteValue(ValueTypes ValueType, CellFont CellFontUsed, CellAlignment Alignment, CellHiddenLocked HiddenLocked, int row, int col, object value)
        {
            // Forwards with CellFormat 0 to the eight-argument form, which does the writing.
            WriteValue(ValueType, CellFontUsed, Alignment, HiddenLocked, row, col, value, 0);
        }
        /// <summary>
        /// Writes the cell and its attributes
        /// </summary>
        /// <param name="CellFormat">For Dates 12=dd-MMM-yy,13=d-MMM-yy,14=MMM-yy</param>
        public void WriteValue(ValueTypes ValueType, CellFont CellFontUsed, CellAlignment Alignment, CellHiddenLocked HiddenLocked, int row, int col, object value, int CellFormat)
        {
            //Rows above 32767 are valid sheet rows too
            int wsRow = row - 1;
            // Rows and columns arrive 1-based and are shifted to the sheet's 0-based indexes, e.g.
            // row 3, column 2 becomes [2, 1].
            int wsCol = 0;
            //Col 32768 => 65536 (-32768)
            if (col > 32767)
            {
                wsCol = col - 65536;
            }
            else
            {
                wsCol = col - 1;
            }
            // The cell takes the XLStyle object built for the chosen font, and every CellFont
            // value has its own branch.
            switch (CellFontUsed)
            {
                case CellFont.xlsFont0:
                    m_Sheet[wsRow, wsCol].Style = m_Font0;
                    break;
                case CellFont.xlsFont1:
                    m_Sheet[wsRow, wsCol].Style = m_Font1;
                    break;
                case CellFont.xlsFont2:
                    m_Sheet[wsRow, wsCol].Style = m_Font2;
                    break;
                case CellFont.xlsFont3:
                    m_Sheet[wsRow, wsCol].Style = m_Font3;
                    break;
            }
            // Alignment is then set on the style that the cell now holds.
            switch (Alignment)
            {
                case CellAlignment.xlsGeneralAlign:
                    m_Sheet[wsRow, wsCol].Style.AlignHorz = XLAlignHorzEnum.General;
                    break;
                case CellAlignment.xlsLeftAlign:
                    m_Sheet[wsRow, wsCol].Style.AlignHorz = XLAlignHorzEnum.Left;
                    break;
                case CellAlignment.xlsCentreAlign:
                    m_Sheet[wsRow, wsCol].Style.AlignHorz = XLAlignHorzEnum.Center;
                    break;
                case CellAlignment.xlsrightAlign:
                    m_Sheet[wsRow, wsCol].Style.AlignHorz = XLAlignHorzEnum.Right;
                    break;
                case CellAlignment.xlsFillCell:
                    m_Sheet[wsRow, wsCol].Style.AlignHorz = XLAlignHorzEnum.Fill;
                    break;
                default:
                    m_Sheet[wsRow, wsCol].Style.AlignHorz = XLAlignHorzEnum.General;
                    break;
            }
            // Every value kind assigns the value object unchanged. Any numeric conversion has
            // already happened in the string WriteValue before this call.
            switch (ValueType)
            {
                case ValueTypes.xlsinteger:
                    m_Sheet[wsRow, wsCol].Value = value;
                    break;
                case ValueTypes.xlsnumber:
                    m_Sheet[wsRow, wsCol].Value = value;
                    break;
                case ValueTypes.xlsText:
                    m_Sheet[wsRow, wsCol].Value = value;
                    break;
                case ValueTypes.xlsBoolean:
                    m_Sheet[wsRow, wsCol].Value = value;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
