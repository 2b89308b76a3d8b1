public partial class Dialogs_DocumentFiles {
}
