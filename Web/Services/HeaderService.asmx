<%@ WebService Language="C#" Class="Torbeto.Service.Header.HeaderService" %>
