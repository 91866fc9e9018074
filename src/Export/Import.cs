/*
 * Loads spreadsheet or text data into DataTables whose columns are named by position, starting at
 * "1". Excel import reads the first sheet cell by cell, then shows a modal dialog over the table
 * and returns the user's chosen column through the ref parameter.
 */
namespace Export
{
  using System.Windows.Forms;
  using System.Data;
  using System;
  using System.IO;
  using C1.C1Excel;

  public class Import
  {
    #region Public Functions
    public DataTable GetExcelData(string FileName, ref int nSelectedColumn)
    {
      C1XLBook book = new C1XLBook();
      book.Load(FileName);

      // Only the first sheet is read.
      DataTable dt = XLS2DataTable(book.Sheets[0]);
      using (ImportForm objImport = new ImportForm(dt))
      {
        objImport.ShowDialog();
        // Read after the dialog closes but before the form is disposed.
        nSelectedColumn = objImport.SelectedColumn;
      }
      return dt;
    }

    public DataTable GetTextData(string FileName)
    {
      DataTable table = new DataTable();
      table.Columns.Add("1");

      TextReader txt = new StreamReader(FileName);               
      string line;
      while ((line = txt.ReadLine()) != null)
      {
        // Reading stops at the first empty line, so any later lines are dropped.
        if (String.IsNullOrEmpty(line))
          break;

        table.Rows.Add(new object[] { line });
      } 
      txt.Close();

      return table;
    }
    #endregion

    #region private Functions
    private DataTable XLS2DataTable(XLSheet sheet)
    {
      DataTable table = new DataTable();
      if (sheet != null)
      {
        for (int j = 0; j < sheet.Columns.Count; j++)
        {
          // For a three-column sheet the columns are named "1", "2" and "3".
          table.Columns.Add((j + 1).ToString());
        }

        for (int i = 0; i < sheet.Rows.Count; i++)
        {
          object[] objs = new object[sheet.Columns.Count];
          for (int j = 0; j < sheet.Columns.Count; j++)
          {
            // A missing cell becomes null in the row.
            objs[j] = (sheet.GetCell(i, j) != null) ? sheet.GetCell(i, j).Value : null;
          }
          table.Rows.Add(objs);
        }
      }
      return table;
    }
    #endregion
  }
}
