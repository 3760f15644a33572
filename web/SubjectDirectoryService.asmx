<%@ WebService Language="C#" Class="velroNix.SubjectDirectoryService" %>
