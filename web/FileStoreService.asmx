<%@ WebService Language="C#" Class="velroNix.FileStoreService" %>
