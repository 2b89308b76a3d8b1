/*
 * Loads and saves CalculationSetting, while its generic base works on FileSettings entities.
 */
namespace Torbeto.Domain.FileSettings
{
    public interface ICalculationSettingRepository: IRepository<FileSettings>
    {
        CalculationSetting GetSettings();
        void SaveCalculationSetting(CalculationSetting fileSettings);
    }
}
