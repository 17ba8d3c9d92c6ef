<%@ Page Language="C#" AutoEventWireup="false" Inherits="PrinoLio.Web.Send" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>PrinoLio! - SMS Contact</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="MainScriptManager" runat="server" />
        <asp:Image ID="imgLogo" runat="server" ImageUrl="~/Plugins/PrinoLio/PrinoLio.png" AlternateText="PrinoLio!" />
        <p>To: <asp:Label ID="lblContactName" runat="server" /></p>
        <p>Account: <asp:Label ID="lblCredentials" runat="server" /></p>
        <p>Phone: <asp:DropDownList ID="ddPhoneNumbers" runat="server" /></p>
        <asp:UpdatePanel ID="pnlTemplateSelect" runat="server">
            <ContentTemplate>
                <p>Template: <asp:DropDownList ID="ddlTemplate" runat="server" AutoPostBack="true" /></p>
                <p><asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="6" Columns="40" /></p>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:Button ID="btnSend" runat="server" Text="Send" OnClick="btnSend_Click" />
    </form>
</body>
</html>
