using System;
using System.IO;
using System.Reflection;

namespace LantaVio
{
    /// <summary>
    /// Класс хранит список тем оформления и имеет соотвествуюшие функции
    /// </summary>
    public static class Themes
    {
        /// <summary>
        /// Функция изменяет стиль страницы
        /// </summary>
        /// <param name="path">Путь к стилю</param>
        /// <param name="background">Фон сайта</param>
        /// <param name="dataTableHeader">Цвет заголовка таблицы данных</param>
        /// <param name="dataTableBody">Цвет тела таблицы</param>
        /// <param name="globalFontSize">Глобальный размер шрифта</param>
        /// <param name="docHeaderSize">Размер основного заголов</param>
        /// <param name="fieldControl">Цвет незаполненного поля</param>
        /// <param name="currentEditableRow">Цвет строки приндалежащей редактируемой ячейке</param>
        /// <param name="currentFieldControl">Цвет текущего редактируемого поля</param>
        public static void ChangeStyle(string path, string background, string dataTableHeader, string dataTableBody, string globalFontSize, string docHeaderSize, string fieldControl, string currentEditableRow, string currentFieldControl)
        {
            //Получение шаблона стиля
            Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LantaVio.Themes.Style.css");

            // Both streams are declared outside the try so the finally block can close whichever
            // of them was actually opened; if the writer constructor throws, only the reader is
            // closed.
            StreamReader streamReader = null;
            StreamWriter streamWriter = null;
            string result = "";

            try
            {
                //Открытие шаблона для чтения
                streamReader = new StreamReader(myStream);
                //Открытие файла стиля на изменение
                streamWriter = new StreamWriter(Path.Combine(path, "Style", "Style.css"), false);
                //Чтение шаблона
                result = streamReader.ReadToEnd();

                //Изменение параметров
                result = result.Replace("{0}", background);
                // Each placeholder is replaced in numeric order on the whole text, so a value that
                // itself contains a later token such as "{5}" would be substituted again by the
                // following line.
                result = result.Replace("{1}", dataTableHeader);
                result = result.Replace("{2}", dataTableBody);
                result = result.Replace("{3}", globalFontSize);
                result = result.Replace("{4}", docHeaderSize);
                result = result.Replace("{5}", fieldControl);
                result = result.Replace("{6}", currentEditableRow);
                result = result.Replace("{7}", currentFieldControl);

                //Запись параметров стиля
                streamWriter.Write(result);
            }
            catch (Exception e)
            {
                // The rethrow keeps only the message text; the original exception type and stack
                // trace are not passed on to the caller.
                throw new Exception(e.Message);
            }
            finally
            {
                //Закрытие потоков
                if (streamWriter != null)
                    streamWriter.Close();

                // The reader is closed after the writer, and closing it also closes the embedded
                // resource stream. If the resource name is not found that stream is null and the
                // StreamReader constructor throws before the writer is created.
                if (streamReader != null)
                    streamReader.Close();
            }
        }
    }
}
