namespace LantaVio
{
    /// <summary>
    /// Перечисление устанавливает возможный тип форматирования ввода в поле таблицы данных
    /// </summary>
    public enum FormatTypes
    {
        /// <summary>
        /// Текст
        /// </summary>
        Text = 0,
        /// <summary>
        /// Число
        /// </summary>
        Numeric = 1,
        /// <summary>
        /// Дата
        /// </summary>
        Date = 2,
        /// <summary>
        /// Число в процентах
        /// </summary>
        Percent = 3,
        /// <summary>
        /// Число в процентах (только данные)
        /// </summary>
        OnlyPercent = 5,
    }
}
