<%@ Page Language="C#" %>
<html>
<body>
<form id="form1" runat="server">
<asp:TextBox ID="txtTitle" runat="server">Laptop</asp:TextBox>
<cc1:IntegerField ID="intQty" runat="server" />
<asp:DropDownList ID="ddlCity" runat="server"></asp:DropDownList>
<asp:CheckBoxList ID="cblTags" runat="server"></asp:CheckBoxList>
<asp:RadioButtonList ID="rblPriority" runat="server"></asp:RadioButtonList>
<asp:Button ID="btnReject" runat="server" Text="Reject" />
<asp:Button ID="btnSubmit" runat="server" Text="Submit" />
</form>
</body>
</html>
