public partial class Dialogs_AddCellComment {
}
