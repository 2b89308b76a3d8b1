/*
 * Static defaults that TorbetoPage reads both when it builds the form controls and when it writes
 * the client configuration script.
 */
namespace LantaVio
{
    /// <summary>
    /// Shared client IDs, CSS classes and service paths. TorbetoPage copies most of these into the
    /// __TorbetoConfig client script, so a renamed value must match the client scripts.
    /// </summary>
    public class TorbetoConfig
    {
        #region Naming

        /// <summary>
        /// These are public static fields, not constants, so assigning one at run time changes it
        /// for every page in the application domain.
        /// </summary>
        public static string CommonId = "common";
        public static string scriptManagerId = "scriptManager";
        public static string pageEngineId = "pageEngine";
        public static string editorId = "engine";
        public static string calendarId = "calendar";
        public static string menuId = "menu";
        public static string showLogDialogId = "showLogDialog";
        public static string showCommentsDialogId = "showCommentsDialog";
        public static string addCommentsDialogId = "addCommentsDialog";
        /// <summary>
        /// TorbetoPage puts ServicesPrefix() in front of these paths. With the default empty prefix
        /// "images/Button.gif" stays relative to the page, while notesImage and deleteImage below
        /// start at the site root.
        /// </summary>
        public static string popupButtonImgUrl = "images/Button.gif";
        public static string popupButtonOverImgUrl = "images/ButtonOnHover.gif";
        public static string closeButtonImageUrl = "~/images/CloseButton.png";
        public static string updateServicePath = "Services/Update.asmx";
        public static string updateServiceMethod = "UpdateValue";
        public static string formatServicePath = "Services/Format.asmx";
        public static string formatServiceMethod = "FormatValue";
        public static string selectServicePath = "Services/SelectService.asmx";
        public static string selectMethod = "getList";
        public static string calendarServicePath = "Services/Calendar.asmx";

        public static string backgroundCssClass = "background";
        public static string globalTextCssClass = "globalText";
        public static string globalEditorCssClass = "globalEditor";
        /// <summary>
        /// Cell.OnPreRender appends the literal "commentedCss" instead of reading this field, so
        /// the two must change together.
        /// </summary>
        public static string commentedFieldCssClass = "commentedCss";

        #endregion

        #region Default Fields

        /// <summary>
        /// IDs given to the CellEditor and CellEngine that TorbetoPage.addControls appends to the
        /// form.
        /// </summary>
        public static string cellEditorId = "cellEditorId";
        public static string cellEngineId = "cellEngineId";

        #endregion

        public static string notesImage = "/images/Marker.png";
        public static string deleteImage = "/images/Delete.png"; 
    }
}
