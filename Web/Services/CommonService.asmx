<%@ WebService Language="C#" Class="Torbeto.Service.Common.CommonService" %>
