<%@ Page Language="C#" Inherits="Dalravik.Web.PageBase" %>
<script runat="server">
    protected void LoginButton_Click(object sender, EventArgs e)
    {
        if (FormsAuthentication.Authenticate(UserName.Text, Password.Text))
        {
            FormsAuthentication.RedirectFromLoginPage(UserName.Text, false);
        }
        else
        {
            Message.Text = "Wrong user name or password.";
        }
    }
</script>
<html>
<body>
    <form runat="server">
        <asp:TextBox ID="UserName" runat="server" />
        <asp:TextBox ID="Password" TextMode="Password" runat="server" />
        <asp:Button ID="LoginButton" Text="Log in" OnClick="LoginButton_Click" runat="server" />
        <asp:Label ID="Message" runat="server" />
    </form>
</body>
</html>
