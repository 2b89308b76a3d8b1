<%@ WebService Language="C#" Class="Format" %>
