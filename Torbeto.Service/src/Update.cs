/*
 * Saves one edited field value sent by a script client and returns the text to show back.
 * UpdateValue picks a parse path by type code: 1 for numbers, 2 for dates, 3 and 5 for percents,
 * and anything else for text. It skips the write when the new and old values agree; otherwise it
 * calls one of the Update methods, each of which formats one SQL command and runs it on
 * DbServer.Main. A value that does not parse is written as null and returned as an empty string.
 */
using System;
using System.Linq;
using System.Web.Services;

namespace Torbeto.Service
{
	[WebService(Namespace = "http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[System.Web.Script.Services.ScriptService]
	public class Update : System.Web.Services.WebService
	{
		[WebMethod(EnableSession = true)]
		[System.Web.Script.Services.ScriptMethod()]
		public string UpdateValue(string tableId, 
									string columnId, 
									int rowId, 
									int type, 
                                    string value, 
                                    string formatExpression, 
                                    string oldValue, 
                                    string docCode, 
                                    string writeNegative,
                                    int? documentId)
		{
            
            // Ensures that each Update call below receives a document id.
            if (!documentId.HasValue)
            {
                documentId = -1000;
            }
            
            // A raw string comparison done before any trimming or parsing. Equal strings,
            // including two nulls, return without touching the database.
            if (value == oldValue) return oldValue;

            try
            {

                switch (type)
                {
                    case 1:
                        // Trims spaces and double quotes from both ends. The ?. keeps a null value
                        // null, and a null then fails TryParse and is written as null.
                        value = value?.Trim(new char[] { ' ', '\"' });
                        value = value?.Replace("−", "-"); //gbesim simbolis nuiminint 
                        double tmp;
                        if (double.TryParse(value, out tmp))
                        {
                            // if old and new values are same, do not update
                            double oldTmp;
                            // A numeric comparison, so "1.0" against an old value of "1" also
                            // returns the old value without writing.
                            if (double.TryParse(oldValue, out oldTmp) && tmp == oldTmp) return oldValue;


                            // Any casing of "true" stores the negated number, while the returned
                            // text is formatted from the value as entered.
                            if (writeNegative.ToUpper() == "TRUE") UpdateNumeric(tableId, columnId, rowId, -tmp, docCode, documentId);
                            else UpdateNumeric(tableId, columnId, rowId, tmp, docCode, documentId);

                            return String.Format(formatExpression, tmp);
                        }

                        UpdateNull(tableId, columnId, rowId, docCode, documentId);
                        return "";

                    case 2:                     // Date

                        value = value?.Trim(new char[] { ' ', '\"' });

                        DateTime tmpDate;
                        if (DateTime.TryParse(value, out tmpDate))
                        {
                            // if old and new values are same, do not update
                            DateTime oldTmp;
                            if (DateTime.TryParse(oldValue, out oldTmp) && tmpDate == oldTmp) return oldValue;


                            UpdateDate(tableId, columnId, rowId, tmpDate, docCode, documentId);

                            return String.Format(formatExpression, tmpDate);
                        }

                        UpdateNull(tableId, columnId, rowId, docCode, documentId);
                        return "";

                    case 3:                      // Percent

                        value = value?.Trim(new char[] { ' ', '\"' });
                        double percentValue, coef;

                        // A "%" sign scales the number by 0.01: "15%" stores 0.15, and "15" stores
                        // 15. This case compares only raw strings, so an equal value in a
                        // different form is written again.
                        if (value != null && value.Contains("%"))
                        {
                            value = value.Replace("%", "");
                            coef = 0.01;
                        }
                        else coef = 1;

                        if (double.TryParse(value, out percentValue))
                        {
                            if (writeNegative.ToUpper() == "TRUE") UpdateNumeric(tableId, columnId, rowId, -percentValue * coef, docCode, documentId);
                            else UpdateNumeric(tableId, columnId, rowId, percentValue * coef, docCode, documentId);

                            return String.Format(formatExpression, percentValue * coef);
                        }

                        UpdateNull(tableId, columnId, rowId, docCode, documentId);
                        return "";

                    case 5:                      // Percent db is int

                        // The scale is always 0.01, so "15" and "15%" both store 0.15 and return
                        // formatExpression applied to 0.15.
                        double prsValue, prsCoef = 0.01;

                        value = value?.Trim(new char[] { ' ', '\"' });

                        if (value != null && value.Contains("%"))
                        {
                            value = value.Replace("%", "");
                        }

                        if (double.TryParse(value, out prsValue))
                        {
                            if (writeNegative.ToUpper() == "TRUE") UpdateNumeric(tableId, columnId, rowId, -prsValue * prsCoef, docCode, documentId);
                            else UpdateNumeric(tableId, columnId, rowId, prsValue * prsCoef, docCode, documentId);

                            return String.Format(formatExpression, prsValue * prsCoef);
                        }

                        UpdateNull(tableId, columnId, rowId, docCode, documentId);
                        return "";

                    default:
                        // Unlike the typed cases, a null value is not guarded here, so its
                        // exception goes to the catch below.
                        if (value.Trim() != "")
                        {
                            UpdateText(tableId, columnId, rowId, value.Trim(), docCode, documentId);
                            return value.Trim();
                        }

                        UpdateNull(tableId, columnId, rowId, docCode, documentId);
                        return "";
                }
            }
            catch (Exception ex)
            {
                // ExtractSQLError returns the message as it is, so the new exception keeps only
                // the original message text.
                throw new Exception(ExtractSQLError(ex.Message));
            }
		}

        private string ExtractSQLError(string message)
        {
            return message;
        }

        /// <summary>
        /// Doubles single quotes so that the text fits inside a quoted SQL literal. A null stays
        /// null, and string.Format writes it as empty.
        /// </summary>
        private static string SqlText(string text)
        {
            return text?.Replace("'", "''");
        }

        /// <summary>
        /// Strips brackets from each dotted part and wraps the part in brackets: "dbo.Table"
        /// becomes "[dbo].[Table]".
        /// </summary>
        private static string SqlName(string name)
        {
            return string.Join(".", name.Split('.').Select(part => "[" + part.Replace("[", "").Replace("]", "") + "]"));
        }

        public void UpdateText(string tableId, 
								string columnId, 
								int rowId, 
								string value, 
                                string docCode,
                                int? documentId)
		{
            // Brackets are removed from the column name before it is passed as a quoted string
            // argument to the procedure.
            columnId = columnId.Replace("[", "").Replace("]", "");

            var query = "execute spFieldControlTextUpd '{0}', '{1}', {2}, '{3}', '{4}', {5}";

            query = string.Format(query, SqlText(tableId), SqlText(columnId), rowId, SqlText(value), SqlText(docCode), documentId);

            LantaVio.DbServer.Main.Execute(query);
		}

		public void UpdateNumeric(	string tableId, 
									string columnId, 
									int rowId, 
                                    double value,
                                    string docCode,
                                    int? documentId)
		{
            columnId = columnId.Replace("[", "").Replace("]", "");
            
            var query = "execute spFieldControlNumericUpd '{0}', '{1}', {2}, '{3}', '{4}', {5}";
            
            // The en-US culture with "0.####" gives a dot as the decimal separator and rounds to
            // four decimals: 0.123456 becomes "0.1235".
            query = string.Format(query, SqlText(tableId), SqlText(columnId), rowId, value.ToString("0.####", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), SqlText(docCode), documentId);

            LantaVio.DbServer.Main.Execute(query);
		}

		public void UpdateDate(	string tableId, 
								string columnId, 
								int rowId, 
                                DateTime value,
                                string docCode,
                                int? documentId)
		{
            columnId = columnId.Replace("[", "").Replace("]", "");

            // Dates go through the text procedure as en-US "MM/dd/yyyy HH:mm:ss" strings.
            var query = "execute spFieldControlTextUpd '{0}', '{1}', {2}, '{3}', '{4}', {5}";

            query = string.Format(query, SqlText(tableId), SqlText(columnId), rowId, value.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), SqlText(docCode), documentId);

            LantaVio.DbServer.Main.Execute(query);
		}

        public void UpdateNull(string tableId, 
								string columnId, 
								int rowId, 
                                string docCode,
                                int? documentId)
		{
            columnId = columnId.Replace("[", "").Replace("]", "");

            // Sets the column to null on the row with this Id, or inserts the row when the update
            // changed no rows. It then links the matching Log entries to a document found by
            // DocCode or by Id, excluding [Group] 1. Errors go to spErrorHandler.
            string query = @"
				begin try
					update {0} set {1} = null where Id = {2}

					if @@rowcount <> 1
						insert into {0} (Id, {1})
						values ({2}, null)

					update Log 
					set DocumentId = (select Id from vwAllDocuments where (DocCode = '{3}' or Id = {4})  and [Group] != 1 )
					where TableId = '{5}'
						and RowId = {2}
						and ColumnId = '{6}'
				end try
				begin catch
					execute spErrorHandler
				end catch
			";

            // The table and column appear as bracketed names through SqlName in the update and
            // insert, and as quoted text in the Log filter. -100 is used only when documentId is
            // null.
            query = string.Format(query, SqlName(tableId), SqlName(columnId), rowId, SqlText(docCode), documentId.GetValueOrDefault(-100), SqlText(tableId), SqlText(columnId));
            LantaVio.DbServer.Main.Execute(query);
		}



	}
}
