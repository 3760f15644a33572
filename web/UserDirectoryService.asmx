<%@ WebService Language="C#" Class="velroNix.UserDirectoryService" %>
