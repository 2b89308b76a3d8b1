<%@ Control Language="C#" AutoEventWireup="true" CodeFile="AddCellComment.ascx.cs" Inherits="Dialogs_AddCellComment" %>
<div id="addCommentsDialog" class="dialog" style="display: none">
    <h3>Naujas komentaras</h3>
    <textarea id="addCommentsDialogText" rows="4" cols="50"></textarea>
    <div><button type="button" data-dialog-ok="addCommentsDialog">Įrašyti</button> <button type="button" data-dialog-close="addCommentsDialog">Uždaryti</button></div>
</div>
