using System.Web.UI.WebControls;

namespace LantaVio
{
    /// <summary>
    /// Делегат, возвращающий значение ячейки
    /// </summary>
    public delegate string CalcCellValue(CellAttributes attributes);

    /// <summary>
    /// Интерфейс для элементов отвечающих за обновление записи редактора
    /// </summary>
    public interface IFieldRefresh
    {
        /// <summary>
        /// Метод для переопределения, используемый для обращения функции
        /// </summary>
        /// <param name="attributes">Информация описывающая запись редактора</param>
        /// <returns>Значение записи</returns>
        CalcCellValue CalcCellValue(CellAttributes attributes);
    }

    /// <summary>
    /// Интерфейс страницы ячеек
    /// </summary>
    public interface ICellPage
    {
        /// <summary>
        /// Имя ключа используемое для получения записей данных редактора
        /// </summary>
        string PageCellsKey { get; }
        /// <summary>
        /// Метод для передачи в таблицу данных запиисей кэша страницы
        /// </summary>
        IFieldRefresh CellsData { set; }
        /// <summary>
        /// Хранит свойство страницы данные которой закешированы
        /// </summary>
        PageLifeCycle PageLifeCycle { get; }
    }

    /// <summary>
    /// These values name page events; PageLifeCycle on ICellPage reports which of them the page's
    /// cached data belongs to.
    /// </summary>
    public enum PageLifeCycle
    {
        PreInit,
        InitComplete,
        /// <summary>
        /// The members have no explicit values, so they are numbered 0, 1 and 2 in the order
        /// written. Reordering them would change any stored or compared numbers.
        /// </summary>
        PreLoad 
    }
}
