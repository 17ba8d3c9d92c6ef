<%@ Page Language="C#" AutoEventWireup="false" Inherits="PrinoLio.Web.Config" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1">
    <title>PrinoLio! - SMS Account</title>
    <script type="text/javascript" src="Plugins/PrinoLio/PrinoLio.js"></script>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Image ID="imgLogo" runat="server" ImageUrl="~/Plugins/PrinoLio/PrinoLio.png" AlternateText="PrinoLio!" />
        <p>Username: <asp:TextBox ID="txtUsername" runat="server" /></p>
        <p>Password: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <p>Test SMS to: <asp:Label ID="lblContactName" runat="server" /> <asp:DropDownList ID="ddPhoneNumbers" runat="server" /></p>
        <p><asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="4" Columns="40" /></p>
        <asp:Button ID="btnSave" runat="server" Text="Send test and save" />
        <asp:Button ID="btnInitialise" runat="server" Text="Initialise database" OnClick="btnInitialise_Click" />
    </form>
</body>
</html>
