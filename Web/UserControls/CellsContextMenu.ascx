<%@ Control Language="C#" AutoEventWireup="true" CodeFile="CellsContextMenu.ascx.cs" Inherits="UserControls_CellsContextMenu" %>
<ul id="cellsContextMenu" class="contextMenu" style="display: none">
    <li data-action="comment">Komentuoti</li>
    <li data-action="comments">Komentarai</li>
    <li data-action="log">Pakeitimų žurnalas</li>
</ul>
