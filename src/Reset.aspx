<%@ Page Language="C#" MasterPageFile="~/mstMain.Master" CodeBehind="Reset.aspx.cs" Inherits="Reset" Title="Reset" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>The discovery data was deleted.</p>
</asp:Content>
