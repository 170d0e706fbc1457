<%@ Page Language="C#" MasterPageFile="~/mstMain.Master" CodeBehind="Deploy.aspx.cs" Inherits="Deploy" Title="Deployment" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Deployment</h2>
    <p id="connText" runat="server">Each discovery client must reach this server, {0}, over the network at {1}.</p>
    <p id="disc1Text" runat="server">Set the discovery client's service address to {1}/PSTDiscovery.asmx.</p>
    <p id="disc2Text" runat="server">Run the discovery client on each machine; what it finds on {0} shows at {1}/Display.aspx.</p>
</asp:Content>
