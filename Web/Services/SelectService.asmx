<%@ WebService Language="C#" Class="Torbeto.Service.SelectService" %>
