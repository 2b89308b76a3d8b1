<%@ WebService Language="C#" Class="Torbeto.Service.Update" %>
