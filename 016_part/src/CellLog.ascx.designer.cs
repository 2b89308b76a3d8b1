public partial class Dialogs_CellLog {
}
