/*
 * Tests ExtGridView without a server. Grid hosts it on a bare page with five-row paging and binds
 * it, Rows supplies twelve integer rows, and Render captures the HTML. Each test sets the page
 * index, page box or data source, then raises a command directly through IPostBackEventHandler.
 */
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dalravik.Web.WebControl;
using Xunit;

namespace Dalravik.Web.Tests
{
    /// <summary>
    /// ExtGridView on a page of its own, bound and rendered in process.
    /// </summary>
    public class ExtGridViewTests
    {
        private class GridPage : Page
        {
            /// <summary>
            /// Left empty because Page's default check throws when a grid renders outside a server
            /// form, and this page has none.
            /// </summary>
            public override void VerifyRenderingInServerForm(Control control)
            {
            }
        }

        private static ExtGridView Grid(object dataSource)
        {
            // Clears any context an earlier test on this thread left behind, such as
            // PageBaseTests' signed-in request.
            HttpContext.Current = null;
            Page page = new GridPage();
            page.EnableEventValidation = false;
            ExtGridView grid = new ExtGridView();
            grid.ID = "g";
            grid.AllowPaging = true;
            grid.PageSize = 5;
            page.Controls.Add(grid);
            grid.DataSource = dataSource;
            grid.DataBind();
            return grid;
        }

        private static DataTable Rows()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            for (int i = 1; i <= 12; i++)
            {
                table.Rows.Add(i);
            }
            return table;
        }

        private static string Render(Control control)
        {
            StringWriter html = new StringWriter();
            control.RenderControl(new HtmlTextWriter(html));
            return html.ToString();
        }

        [Fact]
        public void CommandThatIsNotAJumpPutsThePageNumberInTheBox()
        {
            ExtGridView grid = Grid(Rows());
            // Twelve rows at five a page give indexes 0 to 2, so index 2 is the third page and the
            // box must read 3.
            grid.PageIndex = 2;
            grid.DataBind();
            ((IPostBackEventHandler)grid).RaisePostBackEvent("ToExcel$");
            Assert.Equal("3", grid.PageNumberInput.Text);
        }

        [Fact]
        public void JumpMovesAGridBoundThroughADataSourceControl()
        {
            ExtGridView grid = Grid(null);
            XmlDataSource rows = new XmlDataSource();
            rows.ID = "rows";
            rows.EnableCaching = false;
            // Seven rows at five a page make two pages, so typing 2 must land on zero-based index
            // 1.
            rows.Data = "<rows><r Id='1'/><r Id='2'/><r Id='3'/><r Id='4'/><r Id='5'/><r Id='6'/><r Id='7'/></rows>";
            rows.XPath = "rows/r";
            grid.Page.Controls.Add(rows);
            grid.DataSourceID = "rows";
            grid.DataBind();
            grid.PageNumberInput.Text = "2";
            ((IPostBackEventHandler)grid).RaisePostBackEvent("GoPage$0");
            Assert.Equal(1, grid.PageIndex);
        }

        [Fact]
        public void ExportButtonShowsOnlyWhileEnabled()
        {
            ExtGridView grid = Grid(Rows());
            grid.EnableExport = true;
            grid.DataBind();
            Assert.Contains("ToExcel$", Render(grid));
            grid.EnableExport = false;
            grid.DataBind();
            Assert.DoesNotContain("ToExcel$", Render(grid));
        }

        [Fact]
        public void RecordTotalCountsTheRowsOfAFilteredView()
        {
            DataView view = Rows().DefaultView;
            view.RowFilter = "Id > 5";
            // The filter keeps Ids 6 to 12, so the total must be the view's 7 rows, not the
            // table's 12.
            Assert.Contains("<strong>7</strong>", Render(Grid(view)));
        }
    }
}
