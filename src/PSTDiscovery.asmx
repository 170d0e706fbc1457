<%@ WebService Language="C#" CodeBehind="PSTDiscovery.asmx.cs" Class="PSTDiscovery" %>
