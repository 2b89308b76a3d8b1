/*
 * Exports every row of the query built by CrrListAndCollationsCells.SQLMain(null) as a
 * semicolon-separated CSV download. The file has one header line, then one line per account:
 * number, an empty client-number column, name, the opening balance split into debit and credit,
 * and twelve monthly debit/credit pairs. Every field, including the last on a line, ends with ';'
 * and every line ends with CRLF.
 */
using System;
using System.Data;
using System.Text;
using LantaVio;

public partial class Download : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable table = DbServer.Main.GetDataTable(CrrListAndCollationsCells.SQLMain(null));
        StringBuilder sb = new StringBuilder();
        sb.Append("Sąskaitos Nr.;");
        sb.Append("Kliento sąskaitos Nr.;");
        sb.Append("Pavadinimas;");
        sb.Append("Likutis m. 1 d. debetas;");
        sb.Append("Likutis m. 1 d. kreditas;");
        for (int i = 1; i <= 12; i++)
        {
            sb.Append("Debetas " + i + "mėn" + ';');
            sb.Append("Kreditas " + i + "mėn" + ';');
        }
        sb.Append("\r\n");
        foreach (DataRow row in table.Rows)
        {
            sb.Append(row["No"].ToString() + ';');
            sb.Append(";");
            sb.Append(row["Name"].ToString() + ';');

            // The opening balance goes to one side by its sign: 250 writes 250 to debit and 0 to
            // credit, -250 writes 0 to debit and 250 to credit, and zero lands in debit. The
            // unboxing cast needs a decimal value in the column.
            decimal balance = (decimal) row["IntBalance"];
            sb.Append(balance >= 0m ? FormatStrings.ToAmount(balance) + ';' : "0;");
            sb.Append(balance < 0m ? FormatStrings.ToAmount(-balance) + ';' : "0;");
            for (int i = 1; i <= 12; i++)
            {
                sb.Append(FormatStrings.ToAmount((decimal)row["Debit" + i]) + ';');
                sb.Append(FormatStrings.ToAmount((decimal)row["Credit" + i]) + ';');
            }
            
            sb.Append("\r\n");
        }
        
        // Response.End stops the request right after the write, so the page's markup never reaches
        // the file; Encoding.Default writes the non-ASCII header text in the server's ANSI code
        // page.
        Response.Buffer = true;
        Response.AddHeader("content-disposition", string.Format("attachment;filename={0}.csv", "Saskaitu_apyvartos"));
        Response.Charset = "";
        Response.ContentType = "text/plain";
        Response.ContentEncoding = System.Text.Encoding.Default;
        Response.Write(sb.ToString());
        Response.Flush();
        Response.End();
    }
}
