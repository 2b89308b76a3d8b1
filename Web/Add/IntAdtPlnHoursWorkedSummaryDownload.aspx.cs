/*
 * Builds a semicolon-separated CSV of hours worked and sends it as a file download. Each task row
 * from AdtPlanData.SQLMain can produce two entries, one for its Vrf user and one for its Exc user,
 * each tagged with a fixed position label. Entries are grouped by worker, position and date, their
 * durations are summed, and the groups are written in worker, date, position order. Any exception
 * is only logged, so the user then gets no file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Text;

using LantaVio;
using log4net;
using System.Reflection;

public partial class IntAdtPlnHoursWorkedSummaryDownload : AddPage
{
    static protected readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The arguments passed to AdtPlanData.SQLMain select which tasks are returned.
            DataTable tasks = DbServer.Main.GetDataTable(AdtPlanData.SQLMain("null", "", ""));

            StringBuilder sb = new StringBuilder();

            sb.Append("Darbuotojas;");
            sb.Append("Data;");
            sb.Append("Bendras darbo laikas;");
            sb.Append("Pareigos;");
            sb.Append("\r\n");

            List<WorkerInfo> items = new List<WorkerInfo>();

            foreach (DataRow row in tasks.Rows)
            {
                // An entry needs both a non-empty user and a date; a row with only one of them
                // adds nothing for that role.
                if (!string.IsNullOrEmpty(row.Field<string>("VrfUser")))
                {
                    if (row.Field<DateTime?>("VrfDate") != null)
                    {
                        WorkerInfo wi = new WorkerInfo();

                        wi.Worker = row["VrfUser"].ToString();
                        wi.Date = row["VrfDate"] as DateTime?;
                        // The as cast gives null for DBNull, which the later sum counts as 0.
                        wi.WorkDuration = row["VrfDuration"] as decimal?;
                        wi.Position = "Tikrintojas";

                        items.Add(wi);
                    }
                }

                if (!string.IsNullOrEmpty(row.Field<string>("ExcUser")))
                {
                    if (row.Field<DateTime?>("ExcDate") != null)
                    {
                        WorkerInfo wi = new WorkerInfo();

                        wi.Worker = row["ExcUser"].ToString();
                        wi.Date = row["ExcDate"] as DateTime?;
                        wi.WorkDuration = row["ExcDuration"] as decimal?;
                        wi.Position = "Vykdytojas";

                        items.Add(wi);
                    }
                }
            }

            // Grouping uses the full DateTime, so two entries on the same day with different times
            // of day stay separate lines even though they print the same date. Example: one worker
            // verifies two tasks at the same instant with durations 1.5 and null, giving one line
            // whose total is 1.5.
            foreach (var workerInfo in items.GroupBy(w => new { w.Worker, w.Position, w.Date}).OrderBy(w => w.Key.Worker).ThenBy(w => w.Key.Date).ThenBy(w => w.Key.Position))
            {
                sb.Append(workerInfo.Key.Worker + ';');
                sb.Append(string.Format("{0:yyyy-MM-dd}", workerInfo.Key.Date) + ';');
                sb.Append(FormatStrings.ToAmount(workerInfo.Sum(w => w.WorkDuration ?? 0)) + ';');
                sb.Append(workerInfo.Key.Position + ';');
                sb.Append("\r\n");
            }

            Response.Buffer = true;
            // The header marks the response as an attachment, so the browser saves it as a .csv
            // file instead of showing it.
            Response.AddHeader("content-disposition", string.Format("attachment;filename={0}.csv", "Užduočių darbo laiko suvestinė"));
            Response.Charset = "";
            Response.ContentType = "text/plain";
            // Encoding.Default is the server's ANSI code page, which governs how the non-ASCII
            // characters in labels and names reach the file.
            Response.ContentEncoding = Encoding.Default;
            Response.Write(sb.ToString());
            Response.Flush();
            Response.End();

        }
        catch (Exception Ex)
        {
            _Log.Error(Ex);
        }
    }

    /// <summary>
    /// Holds one role's entry from one task row before grouping.
    /// </summary>
    private class WorkerInfo
    {
        public string Worker;
        public string Position;
        public DateTime? Date;
        public decimal? WorkDuration;
    }
}
