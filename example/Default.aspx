<%@ Page Language="C#" EnableViewState="false" %>
<%@ Register Assembly="Syderel.D" Namespace="Syderel.D" TagPrefix="sd" %>
<%@ Register Assembly="DirtyPanel" Namespace="DirtyPanel" TagPrefix="dp" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // Set on the first request only: postbacks get the message back through control state.
        if (!IsPostBack)
            panel.OnLeaveMessage = "Leave? now";
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        panel.Reset();
    }

    protected override void Render(HtmlTextWriter writer)
    {
        // Every attribute passes the listener: "class" is rewritten, "title" is left out.
        Syderel.D.SelectiveHtmlTextWriter selective = new Syderel.D.SelectiveHtmlTextWriter(writer);
        selective.WritingAttribute += delegate(object source, Syderel.D.SubstituteValueEventArgs a)
        {
            if (a.Name == "class")
                a.NewValue = "rewritten";
            else if (a.Name == "title")
                a.Cancel = true;
        };
        base.Render(selective);
    }
</script>
<html>
<body>
    <sd:CoolForm ID="form1" runat="server" class="original" title="dropped">
        <dp:DirtyPanel ID="panel" runat="server">
            <asp:TextBox ID="text" runat="server" Text="first" />
            <asp:DropDownList ID="list" runat="server">
                <asp:ListItem>Small</asp:ListItem>
                <asp:ListItem>Large</asp:ListItem>
            </asp:DropDownList>
            <asp:CheckBox ID="check" runat="server" />
            <asp:RadioButton ID="red" GroupName="colour" Checked="true" runat="server" />
            <asp:RadioButton ID="blue" GroupName="colour" runat="server" />
            <asp:TextBox ID="note" runat="server" Visible="false" />
            <asp:Button ID="save" Text="Save" OnClick="Save_Click" runat="server" />
        </dp:DirtyPanel>
    </sd:CoolForm>
</body>
</html>
