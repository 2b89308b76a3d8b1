/*
 * Reads and writes the file-settings record kept in the Authors set and checks its licence.
 * HasValidLicence decrypts the stored licence text, parses it as JSON and compares its fields with
 * the record's own columns; HasMenuAccess builds on that and also grants access while the
 * session's LogDays value is two or less. The save methods copy chosen fields onto the first
 * record and flag the changed ones through UpdateModifiedProperties; no SaveChanges is called
 * here.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using Torbeto.Domain;
using Torbeto.Domain.Cryptography;
using Torbeto.Domain.FileSettings;
using LantaVio;
using log4net;
using Newtonsoft.Json;
using System.Data.Entity;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class FileSettingsRepository : Repository<FileSettings>, IFileSettingsRepository
    {

        /// <summary>
        /// Logger named after this class, used to record exceptions from the licence check.
        /// </summary>
        protected static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public FileSettingsRepository(TorbetoContext context) : base(context)
        {
        }

        public TorbetoContext TorbetoContext => Context as TorbetoContext;

        public FileSettingsView GetFileSettingsView()
        {
            // Projects the record's columns into a view; with no ordering, FirstOrDefault returns
            // whichever row the database yields first, or null when the set is empty.
            var grp = TorbetoContext.Authors.Select(c => new FileSettingsView()
            {
                Id = c.Id,
                FileName = c.FileName,
                AdtCmpCode = c.AdtCmpCode,
                AdtCmpName = c.AdtCmpName,
                Year = c.Year,
                Task = c.Task,
                FileNo = c.FileNo,
                Status = c.Status,

                LicenceNo = c.LicenceNo,
                DateOfIssue = c.DateOfIssue,
                ValidUntil = c.ValidUntil,
                Licence = c.Licence,
                ClnCmpName = c.ClnCmpName
            });
            return grp.FirstOrDefault();
        }

        public bool HasValidLicence(bool checkValidDateAndUpdateFileState)
        {
            bool value = false;
            try
            {
                var view = GetFileSettingsView();
                // A missing record, a licence that fails to decrypt or text that is not valid JSON
                // all throw here and are caught below, so the method returns false.
                var formatedLicence = CryptographyService.Decrypt(view.Licence);
                var licence = JsonConvert.DeserializeObject<FileLicenceView>(formatedLicence);
                // Every listed field must match; Year is compared only with the year part of
                // AdtYear, so an AdtYear in 2021 matches a Year of 2021. JSON text of null gives a
                // null licence and false.
                if (licence != null && view.LicenceNo == licence.LicenseNo &&
                    view.DateOfIssue == licence.DateOfIssue && view.ValidUntil == licence.ValidUntil &&
                    view.AdtCmpCode == licence.AdtCmpCode && view.AdtCmpName == licence.AdtCmpName &&
                    view.FileName == licence.AdtFileName && view.Year == licence.AdtYear.Year &&
                    view.ClnCmpName == licence.ClientCompanyName)
                {
                    value = true;
                }
            }
            catch(Exception ex)
            {
                _Log.Error(ex);
                value = false;
            }
            return value;
        }

        public bool HasMenuAccess(bool checkValidDateAndUpdateFileState)
        {
            bool value = HasValidLicence(checkValidDateAndUpdateFileState);
            // A failed licence check still grants access when LogDays, read through ToInt, is at
            // most 2; for example LogDays 1 grants access and 3 does not.
            if (!value && HttpContext.Current.Session["LogDays"].ToInt() <= 2)
            {
                value = true;
            }
            return value;
        }

        public void SaveFileSettings(FileSettings fileSettings)
        {
            // Loads the first record as a tracked entity; if there is none, nothing is changed.
            var fileSet = TorbetoContext.Authors.Select(x => x).FirstOrDefault();
            if (fileSet != null)
            {
                fileSet.AdtCmpCode = fileSettings.AdtCmpCode;
                fileSet.AdtCmpName = fileSettings.AdtCmpName;
                fileSet.Year = fileSettings.Year;
                fileSet.Task = fileSettings.Task;
                fileSet.FileNo = fileSettings.FileNo;
                fileSet.Status = fileSettings.Status;
                // Flags each property whose value now differs from the one loaded.
                TorbetoContext.UpdateModifiedProperties(fileSet);
            }
        }

        public void SaveFileLicence(FileSettings fileSettings)
        {
            var fileSet = TorbetoContext.Authors.Select(x => x).FirstOrDefault();
            if (fileSet != null)
            {
                // Unlike SaveFileSettings, this writes the licence fields that HasValidLicence
                // compares, plus Year, but not Task, FileNo or Status.
                fileSet.Licence = fileSettings.Licence;
                fileSet.LicenceNo = fileSettings.LicenceNo;
                fileSet.DateOfIssue = fileSettings.DateOfIssue;
                fileSet.ValidUntil = fileSettings.ValidUntil;
                fileSet.AdtCmpCode = fileSettings.AdtCmpCode;
                fileSet.AdtCmpName = fileSettings.AdtCmpName;
                fileSet.ClnCmpName = fileSettings.ClnCmpName;
                fileSet.Year = fileSettings.Year;
                TorbetoContext.UpdateModifiedProperties(fileSet);
            }
        }
    }
}
