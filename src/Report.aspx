<%@ Page Language="C#" MasterPageFile="~/mstMain.Master" CodeBehind="Report.aspx.cs" Inherits="Report" Title="Report" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Connected PSTs</h2>
    <ul id="connPSTs" runat="server">
        <li>PSTs: {0}</li>
        <li>Message size: {1} MB</li>
        <li>Size on disc: {2} MB</li>
        <li>Messages: {3}</li>
    </ul>
    <h2>Disconnected PSTs</h2>
    <ul id="discPSTs" runat="server">
        <li>PSTs: {0}</li>
        <li>Message size: {1} MB</li>
        <li>Size on disc: {2} MB</li>
        <li>Messages: {3}</li>
    </ul>
    <h2>Executive summary</h2>
    <div id="dvContent" runat="server"></div>
</asp:Content>
