<%@ WebService Language="C#" Class="LogService" %>
