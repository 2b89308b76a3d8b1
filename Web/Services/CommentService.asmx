<%@ WebService Language="C#" Class="Torbeto.Service.Common.CommentService" %>
