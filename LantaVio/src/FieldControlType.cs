namespace LantaVio
{
    /// <summary>
    /// Перечисление устанавливает возможный тип элемента ввода в поле таблицы данных
    /// </summary>
    public enum FieldControlType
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
        /// Список
        /// </summary>
        Select = 4,
        /// <summary>
        /// Число в процентах (только данные)
        /// </summary>
        OnlyPercent = 5,
    }
}
