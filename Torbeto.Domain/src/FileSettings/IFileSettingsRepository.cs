/*
 * Reads a file settings view, saves settings and the licence separately, and runs licence and
 * menu-access checks that take the same boolean flag.
 */
namespace Torbeto.Domain.FileSettings
{
    public interface IFileSettingsRepository: IRepository<FileSettings>
    {
        FileSettingsView GetFileSettingsView();
        bool HasValidLicence(bool checkValidDateAndUpdateFileState);
        bool HasMenuAccess(bool checkValidDateAndUpdateFileState);

        void SaveFileSettings(FileSettings fileSettings);
        void SaveFileLicence(FileSettings fileSettings);
    }
}
