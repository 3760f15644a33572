<%@ WebService Language="C#" Class="velroNix.MailService" %>
