namespace LantaVio
{
    /// <summary>
    /// Интерфейс для элементов редактора ввода
    /// </summary>
    public interface IFilterControl
    {
        /// <summary>
        /// Метод очищения элемента ввода
        /// </summary>
        void ClearControl();

        /// <summary>
        /// Значение заполненное в поле ввода
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Символ обозначающий пустое поле ввода
        /// </summary>
        string EmptyValue { get; set; }

        /// <summary>
        /// Проверка на пустоту поля ввода
        /// </summary>
        bool IsEmpty { get; }
    }
}
