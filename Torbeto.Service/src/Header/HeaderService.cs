/*
 * Returns the audit file header as JSON written directly to the response of a GET script call. The
 * values come from the first FileSettings record read through a new unit of work, plus the main
 * database name and the client version. When the licence check fails, the audit company is
 * replaced with "DEMO". Errors are logged and then rethrown.
 */
using System;
using System.Linq;
using System.Web.Services;
using LantaVio;
using EvvaLia.Header;

namespace Torbeto.Service.Header
{
    public class HeaderService : TorbetoService
    {

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void GetHeader()
        {
            try
            {
                var header = new HeaderView();
                using (var uow = GetUnitOfWork())
                {
                    // First() throws when FileSettings has no records, and that exception reaches
                    // the catch below.
                    var fileSettings = uow.FileSettings.GetAll().First();

                    //not from database
                    header.AuditFileName = DbServer.Main.DatabaseName;

                    //from database
                    header.AuditFileNo = fileSettings.FileNo;
                    header.AuditCompany = fileSettings.ClnCmpName;
                    header.AuditedCompany = fileSettings.AdtCmpName;
                    header.AuditFileState = fileSettings.Status.ToString();
                    header.AuditYear = fileSettings.Year.ToInt();
                    header.AuditMainPurpose = fileSettings.Task;
                    // Set to true in every case; the licence result only changes AuditCompany.
                    header.IsDemoFile = true;
                    header.Version = Version.ClientVersion;

                    if (!uow.FileSettings.HasValidLicence(false))
                    {
                        header.AuditCompany = "DEMO";
                    }
                }

                // The method returns void; the serialized header that WriteJSON writes is the
                // whole response body.
                WriteJSON(header);
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }
    }
}
