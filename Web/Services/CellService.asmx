<%@ WebService Language="C#" Class="Torbeto.Service.CellService" %>
