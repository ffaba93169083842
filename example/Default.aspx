<%@ Page Language="C#" Inherits="Dalravik.Web.PageBase" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Dalravik.Web" %>
<script runat="server">
    /// <summary>
    /// The grid's rows: twelve, so that a page of five leaves three pages.
    /// </summary>
    private DataTable Rows()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Id", typeof(int));
        table.Columns.Add("Name", typeof(string));
        for (int i = 1; i <= 12; i++)
        {
            table.Rows.Add(i, "Row " + i);
        }
        return table;
    }

    private void BindGrid()
    {
        Grid.DataSource = Rows();
        Grid.DataBind();
    }

    protected void Page_Init(object sender, EventArgs e)
    {
        // RecordCount is not kept in view state: set before the grid's rows are restored on a
        // postback, so that the restored pager has its record-total cell.
        Grid.RecordCount = Rows().Rows.Count;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            BindGrid();
        }
        TemplateAscx greeting = TemplateAscxBuilder.LoadControl<TemplateAscx>("~/Greeting.ascx");
        greeting.ControlParamter["Name"] = CurrUserName();
        GreetingHtml.Text = greeting.RenderToHtml();
    }

    protected void Grid_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        Grid.PageIndex = e.NewPageIndex;
        BindGrid();
    }

    protected void Grid_ExportToExcel(object sender, GridViewCommandEventArgs e)
    {
        Response.Clear();
        Response.ContentType = "application/vnd.ms-excel";
        Response.AddHeader("Content-Disposition", "attachment; filename=rows.xls");
        foreach (DataRow row in Rows().Rows)
        {
            Response.Write(row["Id"] + "\t" + row["Name"] + "\n");
        }
        Response.End();
    }
</script>
<html>
<head>
    <dal:HtmlResource runat="server" HtmlTag="link" HtmlAttribute="href" Url="~/site.css" rel="stylesheet" />
</head>
<body>
    <form runat="server">
        <p>User: <%= CurrUserName() %>, IsAdmin: <%= IsAdmin() %>, HasRole(2): <%= HasRole(2) %>, IsSystemUser(2): <%= IsSystemUser(2) %></p>
        <asp:Literal ID="GreetingHtml" runat="server" />
        <dal:ExtGridView ID="Grid" runat="server" AllowPaging="true" PageSize="5" EnableExport="true"
            OnPageIndexChanging="Grid_PageIndexChanging" OnExportToExcel="Grid_ExportToExcel" />
    </form>
</body>
</html>
