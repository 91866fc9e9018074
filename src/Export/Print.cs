/*
 * Loads rows from SQL Server queries into Grid++ report recordsets for printing. XM and JHD each
 * keep a static report object and a static id array. Their ReportFetchRecord methods join the ids
 * into an IN clause, run the query through DbHelperSQL, and hand the first result table to
 * FillRecordToReport. That method copies cells into report fields whose names match the column
 * names. In JHD, SubReportFetchRecord reads the bill id from the main report's current "id" field,
 * so it depends on the main report having a current record.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Maticsoft.DBUtility;
using grproLib;

namespace Export
{
   
    public partial class Print
    {
        public Print()
        { }

        public partial class XM
        {
            /// <summary>
            /// Id list read by ReportFetchRecord. It stays null until something assigns it, and a
            /// null list makes that method throw when it enumerates.
            /// </summary>
            static int[] ids = null;
            /// <summary>
            /// One report instance, shared by every call made through this class.
            /// </summary>
            static GridppReport report = new GridppReportClass();
            static Boolean IsInit = false;

            public static void DoOne(int id)
            {
                // This local array shadows the static ids field, so the field is left unchanged.
                // The array only goes to Do, with both flags false.
                int[] ids = new int[1];
                ids[0] = id;
                Do(ids, false, false);
            }

            static void ReportFetchRecord(ref bool Eof)
            {
                // Each id gets a trailing comma and the query appends -1, so the IN list is never
                // empty and never ends in a comma. For example, ids {5, 7} give "5,7,-1", and an
                // empty array gives just "-1".
                string _ids = string.Empty;
                foreach (int i in ids)
                {
                    _ids += i + ",";
                }
                string sql = @"SELECT a.[fid] as id,a.[fxh] as xh,a.[fmz] as mz ,a.[fjz] as jz"
      + @",a.[fms] as ms,b.fbillno as gh,c.fcustom as kh,d.fname as bl,e.fcolor as ys "
      + @"FROM [t_newxmd] a left join t_rggl b on a.[fgid] = b.fgid left join t_orderbill c "
      + @"on b.finterid = c.finterid left join t_ictype d on c.Fictypeid = d.Fictypeid left join "
      + @"t_orderbillentry e on b.finterid = e.finterid and b.fentryid = e.fentryid "
      + @"where a.[fid] in (" + _ids + "-1)";
                DataTable dt = DbHelperSQL.Query(sql).Tables[0];
                FillRecordToReport(report, dt);
            }

            static void ReportProcessEnd()
            {
                // The total is freight plus the summary box value. For example, Freight 10 and a
                // summary of 90 give TotalAmt 100.
                report.Parameters["TotalAmt"].AsFloat = report.Parameters["Freight"].AsFloat + report.ControlByName("AmtSummaryBox").AsSummaryBox.Value;
            }

            public static void FillRecordToReport(IGridppReport Report, DataTable dt)
            {
                // The array length is only an upper bound; just the first iTotalMatchCols entries
                // get filled.
                MatchFieldPairType[] MatchFieldPairs = new MatchFieldPairType[Math.Min(Report.DetailGrid.Recordset.Fields.Count, dt.Columns.Count)];
                int iTotalMatchCols = 0;
                // Each data column is paired with the first report field whose name matches it
                // ignoring case. Columns with no such field are skipped and never written.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    foreach (IGRField Item in Report.DetailGrid.Recordset.Fields)
                    {
                        if (String.Compare(Item.Name, dt.Columns[i].ColumnName, true) == 0)
                        {
                            MatchFieldPairs[iTotalMatchCols].grField = Item;
                            MatchFieldPairs[iTotalMatchCols].MatchColumnIndex = i;
                            iTotalMatchCols++;
                            break;
                        }
                    }
                }

                // Each data row becomes one report record: Append opens it, matched non-null cells
                // are written, and Post commits it. Null cells are left unwritten, and an empty
                // table adds no records.
                foreach (DataRow drow in dt.Rows)
                {
                    Report.DetailGrid.Recordset.Append();
                    for (int i = 0; i < iTotalMatchCols; i++)
                    {
                        if (!drow.IsNull(MatchFieldPairs[i].MatchColumnIndex))
                        {
                            MatchFieldPairs[i].grField.Value = drow[MatchFieldPairs[i].MatchColumnIndex];
                        }
                    }
                    Report.DetailGrid.Recordset.Post();
                }
            }

            /// <summary>
            /// Pairs a report field with the index of the DataTable column that feeds it.
            /// </summary>
            public struct MatchFieldPairType
            {
               public  IGRField grField;
                public int MatchColumnIndex;
            }
        }

        public partial class JHD
        {
            static int[] ids = null;
            static GridppReport report = new GridppReportClass();
            /// <summary>
            /// Detail sub-report, filled by SubReportFetchRecord and kept separate from the main
            /// report.
            /// </summary>
            static GridppReport sub = new GridppReportClass();
            static Boolean IsInit = false;

            public static void DoOne(int id)
            {
                // This local array shadows the static ids field; only Do receives it.
                int[] ids = new int[1];
                ids[0] = id;
                Do(ids, false, false);
            }

            static void ReportFetchRecord(ref bool Eof)
            {
                string _ids = string.Empty;
                foreach (int i in ids)
                {
                    _ids += i + ",";
                }
                // ps counts the t_billentry rows belonging to each bill. The IN list is built the
                // same way as in XM, ending in -1.
                string sql = @"SELECT a.[fid] as id,a.[fdate] as date,b.fname as zdr,(SELECT count(1) "
      + @"FROM [t_billentry] c where c.[fbillid] = a.[fid]) as ps FROM [t_bill] a "
      + @"left join t_user b on a.[fuser] = b.fuserid where a.[fid] in (" + _ids + "-1)";
                DataTable dt = DbHelperSQL.Query(sql).Tables[0];
                FillRecordToReport(report, dt);
            }

            static void SubReportFetchRecord(ref bool Eof)
            {
                // The bill id comes from the main report's current "id" field, so the sub-report's
                // rows follow whichever main record is current.
                string billId = report.FieldByName("id").Value.ToString();
                string sql = @"SELECT a.[fid] as id,a.[fxh] as xh,a.[fmz] as mz ,a.[fjz] as jz,a.[fms] as"
      + @" ms,b.fbillno as gh,c.fcustom as kh,d.fname as bl,e.fcolor as ys,f.fname as czr FROM [t_newxmd] a left join t_rggl b"
      + @" on a.[fgid] = b.fgid left join t_orderbill c on b.finterid = c.finterid left join t_ictype d "
      + @"on c.Fictypeid = d.Fictypeid left join t_orderbillentry e on b.finterid = e.finterid and "
      + @"b.fentryid = e.fentryid left join t_user f on a.[fuser] = f.fuserid where a.[fid] in "
      + @"(SELECT  [fxmdid] FROM [t_billentry] where [fbillid] = @fbillid)";
                // Writes the query text to er.txt in the temp folder, overwriting the file on each
                // call.
                System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "er.txt"), sql);
                // The bill id is passed as the @fbillid parameter rather than concatenated into
                // the SQL.
                DataTable dt = DbHelperSQL.Query(sql, new SqlParameter("@fbillid", billId)).Tables[0];
                FillRecordToReport(sub, dt);
            }

            static void ReportProcessEnd()
            {
            }

            /// <summary>
            /// Same name-matching copy as XM.FillRecordToReport; the callers here pass either
            /// report or sub.
            /// </summary>
            public static void FillRecordToReport(IGridppReport Report, DataTable dt)
            {
                MatchFieldPairType[] MatchFieldPairs = new MatchFieldPairType[Math.Min(Report.DetailGrid.Recordset.Fields.Count, dt.Columns.Count)];
                int iTotalMatchCols = 0;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    foreach (IGRField Item in Report.DetailGrid.Recordset.Fields)
                    {
                        if (String.Compare(Item.Name, dt.Columns[i].ColumnName, true) == 0)
                        {
                            MatchFieldPairs[iTotalMatchCols].grField = Item;
                            MatchFieldPairs[iTotalMatchCols].MatchColumnIndex = i;
                            iTotalMatchCols++;
                            break;
                        }
                    }
                }

                foreach (DataRow drow in dt.Rows)
                {
                    Report.DetailGrid.Recordset.Append();
                    for (int i = 0; i < iTotalMatchCols; i++)
                    {
                        if (!drow.IsNull(MatchFieldPairs[i].MatchColumnIndex))
                        {
                            MatchFieldPairs[i].grField.Value = drow[MatchFieldPairs[i].MatchColumnIndex];
                        }
                    }
                    Report.DetailGrid.Recordset.Post();
                }
            }

            public struct MatchFieldPairType
            {
                public IGRField grField;
                public int MatchColumnIndex;
            }
        }
    }
}
