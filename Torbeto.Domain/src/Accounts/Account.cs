using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Accounts
{
    /// <summary>
    /// Maps to the Accounts table, with the numbered fields below stored in the same row.
    /// </summary>
    [Table("Accounts")]
    public class Account
    {
        /// <summary>
        /// Null Id marks an account not yet stored.
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// Null ParentId marks a top-level account in the hierarchy.
        /// </summary>
        public int? ParentId { get; set; }

        /// <summary>
        /// Кодовый номер счета. Длина не более 10 символов.
        /// </summary>
        [StringLength(10)]
        public string Code { get; set; }

        /// <summary>
        /// Код номера счета. Длина не более 10 символов.
        /// </summary>
        [StringLength(10)]
        public string No { get; set; }

        /// <summary>
        /// Наименование счета. Длина не более 100 символов.
        /// </summary>
        [StringLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// Признак счета:
        ///     • TRUE –Субсчет
        ///     • FALSE - Целое число
        /// </summary>
        public bool Accumulative { get; set; }

        /// <summary>
        /// Признак активности счета:
        ///  • 1 (TRUE) - Активный
        ///  • 0 (FALSE) - Пассивность
        /// </summary>
        public bool Debit { get; set; }

        /// <summary>
        /// Код по аналитическому измерению
        /// Если счет не является аналитическим, то поле остается пустым
        /// </summary>
        public int? AccAnlDtTypeId { get; set; }

        /// <summary>
        /// Признак совмещенного счета:
        /// • TRUE –Поперечный
        /// •FALSE - Серединный
        /// </summary>
        public bool? Crossable { get; set; }

        /// <summary>
        /// Код Суммы для занесения в существенное отклонение. 
        /// Если не задан, то остается пустым
        /// </summary>
        public int? SgnDstEvaluationId { get; set; }

        /// <summary>
        /// Optional link, null when the account is not tied to an audit field.
        /// </summary>
        public int? AdtFieldId { get; set; }

        /// <summary>
        /// Код Строки из Баланса 
        /// </summary>
        public int? BlnProfitId { get; set; }

        /// <summary>
        /// 4 Начальное сальдо (остаток) 
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? IntBalance { get; set; }

        /// <summary>
        /// 5 Корректировка исх.сальдо Дебет 
        /// (после запуска проги отчитать баланс и перетянуть сумму прямо отсюда)
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? ClnCorrectionD { get; set; }

        /// <summary>
        /// 6 Корректировка исх.сальдо Кредит 
        /// (после запуска проги отчитать баланс и перетянуть сумму прямо отсюда)
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? ClnCorrectionC { get; set; }

        /// <summary>
        /// 7 Конечный баланс 
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? EndBalance { get; set; }

        /// <summary>
        /// 8 Коментарии к работам по тр-иям по счету 
        /// </summary>
        [StringLength(500)]
        public string TrnComment { get; set; }

        /// <summary>
        /// 9 Коментарии к работе по ан-ким данным 
        /// </summary>
        [StringLength(500)]
        public string AnlDtGnrComment { get; set; }

        /// <summary>
        /// 10 Коментарии по показателям в неаудированной внутренней отчетности
        /// </summary>
        [StringLength(500)]
        public string AnlDtRsnNtAdtComment { get; set; }

        /// <summary>
        /// 11 Сумма показателей в неаудированной внутренней отчетности 
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? AnlDtNtAdtSum { get; set; }

        /// <summary>
        /// 12 Кол-во объектов для тестирования средств внутреннего контроля
        /// </summary>
        public int? FctChcUntCount { get; set; }

        /// <summary>
        /// 13 Количество оценочных позиций 
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? IndChcPositions { get; set; }

        /// <summary>
        /// 14 Коментарии к детальной оценке 
        /// </summary>
        [StringLength(500)]
        public string SlcClcComment { get; set; }

        /// <summary>
        /// 15 Вывод по детальной оценке 
        /// </summary>
        [StringLength(500)]
        public string SlcClcConclusion { get; set; }
    }
}
