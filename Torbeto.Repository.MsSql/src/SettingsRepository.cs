/*
 * Loads application settings by reading the SgnLvlIntPrmErrRate column of the Settings table into
 * a new Settings object.
 */
using System.Linq;
using Torbeto.Domain;
using LantaVio;

namespace Torbeto.Repository.MsSql
{
    public class SettingsRepository : ISettingsRepository
    {
        public Settings Load()
        {
            var r = DbServer.Main.GetDataRow("select SgnLvlIntPrmErrRate from Settings");
            var settings = new Settings();
            settings.SgnLvlIntPrmErrRate = r["SgnLvlIntPrmErrRate"].ToDec();
            return settings;
        }
    }
}
