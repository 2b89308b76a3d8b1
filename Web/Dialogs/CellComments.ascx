<%@ Control Language="C#" AutoEventWireup="true" CodeFile="CellComments.ascx.cs" Inherits="Dialogs_CellComments" %>
<div id="showCommentsDialog" class="dialog" style="display: none">
    <h3>Komentarai</h3>
    <table id="showCommentsDialogList" class="dataTable"></table>
    <div><button type="button" data-dialog-close="showCommentsDialog">Uždaryti</button></div>
</div>
