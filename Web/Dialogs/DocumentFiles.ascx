<%@ Control Language="C#" AutoEventWireup="true" CodeFile="DocumentFiles.ascx.cs" Inherits="Dialogs_DocumentFiles" %>
<div id="documentFilesDialog" class="dialog" style="display: none">
    <h3>Dokumento bylos</h3>
    <div><button type="button" data-dialog-close="documentFilesDialog">Uždaryti</button></div>
</div>
