namespace Torbeto.Domain.Users
{
    /// <summary>
    /// Roles a user can hold on a file.
    /// </summary>
    public enum RoleType
    {
        /// <summary>
        /// Independent control user (аудитор, кот нужен для заполнения чек документов)
        /// </summary>
        IndipendentControlier,

        /// <summary>
        /// руководитель аудит группы
        /// </summary>
        Parter,

        /// <summary>
        /// Старший аудитор
        /// </summary>
        ExecutiveAuditor,

        /// <summary>
        /// Аудитор-ассистент - уровень Старший
        /// </summary>
        SeniorAuditorAssistant,

        /// <summary>
        /// Аудитор-ассистент - уровень Младший
        /// </summary>
        JuniorAuditorAssistant,

        /// <summary>
        /// Marks a user who does not work with the file.
        /// </summary>
        NotWorkingWithFile
    }
}
