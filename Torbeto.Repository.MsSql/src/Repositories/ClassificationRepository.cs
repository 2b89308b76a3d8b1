/*
 * Serves fixed lookup tables of codes and display texts that are built in memory once, when the
 * class is first used. The static constructor calls FillTexts, which registers each entry through
 * Add into a dictionary keyed first by an EnumCode group and then by a value id. Callers read the
 * tables through int extension methods: GetAll lists one group, and Get resolves one value id
 * within a group.
 */
using Torbeto.Domain.Types;
using System.Collections.Generic;
using System.Linq;

namespace Torbeto.Repository.MsSql.Repositories
{
    public static class ClassificationRepository
    {
        
        /// <summary>
        /// Outer key is an EnumCode group and inner key is a value id within that group, each
        /// mapping to its Classification.
        /// </summary>
        private static Dictionary<int, Dictionary<int, Classification>> _DicEnumCodeValues = new Dictionary<int, Dictionary<int, Classification>>();
        /// <summary>
        /// A single shared empty instance, which Get(int?) returns for every null id.
        /// </summary>
        static Classification classification = new Classification();
        /// <summary>
        /// Field initializers run before this body, so the dictionary exists before FillTexts fills
        /// it.
        /// </summary>
        static ClassificationRepository()
        {
            FillTexts();
        }

        /// <summary>
        /// Ids within a group need not be contiguous or start at zero. For example, UnitedRisk has
        /// 1, 2, 3, 4, 6, 9 and -1 but no 5, so 5.Get(EnumCode.UnitedRisk) throws
        /// KeyNotFoundException.
        /// </summary>
        private static void FillTexts()
        {
            Add(EnumCode.QuestionaryType, 0, "K1", "Klausimas/Atsakymas");
            Add(EnumCode.QuestionaryType, 1, "K2", "Klausimas/Memorandumas/Komentaras");
            Add(EnumCode.QuestionaryType, 2, "K3", "Klausimas/Memorandumas/Komentaras/Įvertinimas");
            Add(EnumCode.QuestionaryType, 3, "K4", "Klausimas/Atsakymas/RizikosVertinimas");

            Add(EnumCode.SgnDstRskEstimationGroup, 0, "S1", "Vertinimas visumoje");
            Add(EnumCode.SgnDstRskEstimationGroup, 1, "S2", "Vidaus kontroles sistemos vertinimas");
            Add(EnumCode.SgnDstRskEstimationGroup, 2, "S3", "Atskirų finansinių ataskaitų sričių ir atskleidimų");
            Add(EnumCode.SgnDstRskEstimationGroup, 3, "S4", "Tvirtinimų lygmuo");

            // The value -1 is an ordinary key, so a value of -1 resolves to the "NA" entry.
            Add(EnumCode.RiskLevel, -1, "-1", "NA");
            Add(EnumCode.RiskLevel, 1, "1", "Žema - 1");
            Add(EnumCode.RiskLevel, 2, "2", "Vidutinė - 2");
            Add(EnumCode.RiskLevel, 3, "3", "Aukšta - 3");

            Add(EnumCode.UnitedRisk, -1, "-1", "NA");
            Add(EnumCode.UnitedRisk, 1, "1", "Žema - 1");
            Add(EnumCode.UnitedRisk, 2, "2", "Žema - 2");
            Add(EnumCode.UnitedRisk, 3, "3", "Žema - 3");
            Add(EnumCode.UnitedRisk, 4, "4", "Vidutinė - 4");
            Add(EnumCode.UnitedRisk, 6, "6", "Vidutinė - 6");
            Add(EnumCode.UnitedRisk, 9, "9", "Aukšta - 9");


            Add(EnumCode.QuestionaryRisk, 0, "0", "0");
            Add(EnumCode.QuestionaryRisk, 1, "1", "1");
            Add(EnumCode.QuestionaryRisk, 2, "2", "2");
            Add(EnumCode.QuestionaryRisk, 3, "3", "3");
            Add(EnumCode.QuestionaryRisk, 4, "4", "4");
            Add(EnumCode.QuestionaryRisk, 5, "5", "5");

            Add(EnumCode.AuditFileState, 0, "Ruošiama naudojimui", "Ruošiama naudojimui");
            Add(EnumCode.AuditFileState, 1, "Paruošta naudojimui", "Paruošta naudojimui");
            Add(EnumCode.AuditFileState, 2, "Uždaryta", "Uždaryta");

            Add(EnumCode.UndetectedRisk, -1, "-1", "NA");
            Add(EnumCode.UndetectedRisk, 1, "1", "Žema");
            Add(EnumCode.UndetectedRisk, 2, "2", "Vidutinė");
            Add(EnumCode.UndetectedRisk, 3, "3", "Aukšta");

            //BlnProfit
            Add(EnumCode.BlnPrfType, 0, "0", "Turtas");
            Add(EnumCode.BlnPrfType, 1, "1", "Nuosavybė");
            Add(EnumCode.BlnPrfType, 2, "2", "Pelnas");
            Add(EnumCode.BlnPrfCodeType, 0, "0", "Dinaminis");
            Add(EnumCode.BlnPrfCodeType, 1, "1", "Statinis");
            Add(EnumCode.BlnPrfSortType, 0, "0", "Po suminės");
            Add(EnumCode.BlnPrfSortType, 1, "1", "Prieš suminę");

            //AdtPrc
            Add(EnumCode.AdtPrcStatusType, 0, "0", "Neaktuali šiam auditui");
            Add(EnumCode.AdtPrcStatusType, 1, "1", "Procedūros neatliekamos, nes sritis nereikšminga");
        }

        /// <summary>
        /// Creates the group's inner dictionary on the first Add for that code. A repeated valueId
        /// in the same group makes Dictionary.Add throw, which would fail the static constructor
        /// and leave the class unusable.
        /// </summary>
        private static void Add(int enumCode, int valueId, string name, string description)
        {
            Dictionary<int, Classification> tmp = null;
            if (_DicEnumCodeValues.ContainsKey(enumCode))
            {
                tmp = _DicEnumCodeValues[enumCode];
            }
            else
            {
                tmp = _DicEnumCodeValues[enumCode] = new Dictionary<int, Classification>();
            }
            tmp.Add(valueId, new Classification { Id = valueId, Name = name, Description = description });
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered group, and it builds a new list on each
        /// call.
        /// </summary>
        public static List<Classification> GetAll(this int enumCode)
        {
            return _DicEnumCodeValues[enumCode].Select(s => s.Value).ToList();
        }

        /// <summary>
        /// The receiver is the value id and the argument is the group, so 2.Get(EnumCode.RiskLevel)
        /// returns the entry with Id 2 and Name "2". An unknown group or id throws.
        /// </summary>
        public static Classification Get(this int enumId, int enumCode)
        {
            return _DicEnumCodeValues[enumCode][enumId];
        }
        /// <summary>
        /// A null id returns the shared empty Classification instead of throwing, while a non-null
        /// id behaves like the int overload.
        /// </summary>
        public static Classification Get(this int? enumId, int enumCode)
        {
            if(enumId!=null)
            return _DicEnumCodeValues[enumCode][(int)enumId];
            else return classification;
        }
    }
}
