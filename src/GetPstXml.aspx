<%@ Page Language="C#" CodeBehind="GetPstXml.aspx.cs" Inherits="GetPstXml" %>
