<%@ Control Language="C#" AutoEventWireup="true" CodeFile="CellLog.ascx.cs" Inherits="Dialogs_CellLog" %>
<div id="showLogDialog" class="dialog" style="display: none">
    <h3>Pakeitimų žurnalas</h3>
    <table id="showLogDialogList" class="dataTable"></table>
    <div><button type="button" data-dialog-close="showLogDialog">Uždaryti</button></div>
</div>
