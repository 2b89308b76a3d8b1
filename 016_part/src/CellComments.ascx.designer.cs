public partial class Dialogs_CellComments {
}
