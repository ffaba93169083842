/*
 * GridView that adds cells to the pager row: the current page, the total record count, a
 * page-number box with a jump button, and an optional export button. Its display settings live in
 * ViewState and fall back to const defaults. The DataSource setter counts records when RecordCount
 * is still 0. OnRowCreated builds the pager cells. OnRowCommand handles "GoPage" by checking the
 * typed number and raising the page-index events, and handles "ToExcel" by raising ExportToExcel.
 * The jump button is a DataControlLinkButton; before render it asks the grid's GetCallbackScript
 * for a client check that only allows digits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Dalravik.Web.WebControl
{
    public class ExtGridView:GridView
    {

        #region //全局变量定义 ---------------
        //是否支持导出
        private const bool _defaultEnableExport = false;
        /// <summary>
        /// {0} receives the 1-based page and {1} the page count; for example PageIndex 2 of 7 pages
        /// fills in 3 and 7.
        /// </summary>
        private const string _defaultPageCurrentTextFormat = "当前<strong>{0}</strong>/<strong>{1}</strong>页码";
        private const string _defaultPageTotalRecordFormat = "总共<strong>{0}</strong>条记录&nbsp;";
        private const string _defaultPageGoText = "跳转";
        private const string _defaultToExcelText = "导出Excel";
        #endregion

        #region//属性声明 --------------

        //页码输入框
        public TextBox PageNumberInput = new TextBox();
        //跳转按钮
        public LinkButton PageGoButton;
        //导出按钮
        public LinkButton ToExcelButton;
        /// <summary>
        /// Shown in the pager only when above 0. It is either set by the caller for SQL paging or
        /// counted in the DataSource setter.
        /// </summary>
        public int RecordCount { get; set; }

        #endregion

        #region//事件定义 ----------------
        /// <summary>
        /// Key for this grid's Events list; ExportToExcel handlers are stored under it and read
        /// back in OnRowCommand.
        /// </summary>
        object ExportToExcelCommand = new object();
        [Category("Behavior")]
        [Description("ExportToExcel")]
        public event GridViewCommandEventHandler ExportToExcel
        {
            // Handlers go into the control's EventHandlerList under ExportToExcelCommand, so
            // several handlers combine under one key.
            add { Events.AddHandler(ExportToExcelCommand, value); }
            remove { Events.RemoveHandler(ExportToExcelCommand, value); }
        }
        #endregion

        #region//属性参数扩展部分 ------------

        #region//是否启用导出

        [Category("Paging")]
        [Description("支持导出")]
        [DefaultValue(false)]
        public bool EnableExport
        {
            get
            {
                // ViewState holds nothing until the setter runs, so the const default applies;
                // once set, the value lasts across postbacks. The other properties below follow
                // the same pattern.
                if (ViewState["EnableExport"] != null)
                {
                    return (bool)ViewState["EnableExport"];
                }
                return _defaultEnableExport;
            }
            set { ViewState["EnableExport"] = value; }
        }
        #endregion


        #region//分页处理格式化
        [Category("Paging")]
        [Description("当前页码格式，{0}当前页，{1}总页数")]
        [DefaultValue(_defaultPageCurrentTextFormat)]
        public string PageCurrentTextFormat
        {
            get
            {
                if (ViewState["PageCurrentTextFormat"] != null)
                {
                    return (string)ViewState["PageCurrentTextFormat"];
                }
                return _defaultPageCurrentTextFormat;
            }
            set { ViewState["PageCurrentTextFormat"] = value; }
        }

        [Category("Paging")]
        [Description("记录总数提示格式，{0}记录总数")]
        [DefaultValue(_defaultPageTotalRecordFormat)]
        public string PageTotalRecordFormat
        {
            get
            {
                if (ViewState["PageTotalRecordFormat"] != null)
                {
                    return (string)ViewState["PageTotalRecordFormat"];
                }
                return _defaultPageTotalRecordFormat;
            }
            set { ViewState["PageTotalRecordFormat"] = value; }
        }


        [Category("Paging")]
        [Description("跳转按钮文字")]
        [DefaultValue(_defaultPageGoText)]
        public string PageGoText
        {
            get
            {
                if (ViewState["PageGoText"] != null)
                {
                    return (string)ViewState["PageGoText"];
                }
                return _defaultPageGoText;
            }
            set { ViewState["PageGoText"] = value; }
        }

        #endregion


        #region//导出数据格式

        [Category("Data")]
        [Description("导出Excel按钮文字")]
        [DefaultValue(_defaultToExcelText)]
        public string ToExcelText
        {
            get
            {
                if (ViewState["ToExcelText"] != null)
                {
                    return (string)ViewState["ToExcelText"];
                }
                return _defaultToExcelText;
            }
            set { ViewState["ToExcelText"] = value; }
        }

        #endregion

        #endregion

        //初始化，

        public ExtGridView()
        {
            // Both buttons get the grid as their IPostBackContainer, so a click posts back through
            // the grid and reaches OnRowCommand with the button's CommandName.
            PageGoButton = new DataControlLinkButton(this);
            ToExcelButton = new DataControlLinkButton(this);
        }




        #region// 初始化页各组件 --------------

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The IDs are built from the grid's ID, so the box and button get the same IDs on each
            // request and the box's posted text can be loaded back before OnRowCommand reads it.
            PageNumberInput.ID = this.ID + "_pgNumber";
            PageGoButton.ID = this.ID + "_pgGo";
        }

        #endregion

        #region//统计数据源 -------------

        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            set
            {
                base.DataSource = value;

                // The base value is assigned first, because the type checks below read it back
                // through the DataSource getter.
                if (value != null)
                {
                    // A non-zero RecordCount is kept as it is, whether the caller set it or an
                    // earlier assignment on this instance counted it.
                    if (RecordCount != 0)
                    {
                        return; //为0才统计数据，不统计SQL分页处理数据
                    }

                    //平时统计作用不大，主要用于SQL分页处理时使用.OnItemDataBound事件的检查并统计
                    if (DataSource is DataSet)
                    {
                        // Only the first table of a DataSet is counted, and a DataSet with no
                        // tables throws here.
                        RecordCount = ((DataSet)DataSource).Tables[0].Rows.Count;
                    }

                    // A source that is only IEnumerable matches none of these checks and leaves
                    // RecordCount at 0. For example, a DataView with 25 rows gives 25.
                    if (DataSource is System.Collections.ICollection)
                    {
                        RecordCount = ((System.Collections.ICollection)DataSource).Count;
                    }
                    if (DataSource is System.Data.DataTable)
                    {
                        RecordCount = ((System.Data.DataTable)DataSource).Rows.Count;
                    }
                    if (DataSource is System.Data.DataView)
                    {
                        RecordCount = ((System.Data.DataView)DataSource).Count;
                    }
                }
            }
        }

        #endregion

        #region//定制页码格式 ----------------
        /// <summary>
        /// 行数据创建,执行改变页码输入控件大小，切换链接按钮等前端页码处理
        /// </summary>
        /// <param name="e"></param>

        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            // Runs only for the pager row of a paging grid. It expects the default pager layout: a
            // table in the first cell, whose first row holds the page links.
            if (e.Row.RowType == DataControlRowType.Pager && AllowPaging)
            {
                //分页内容处于第1个单元格
                TableRow pager = ((Table)(e.Row.Cells[0].Controls[0])).Rows[0];
                TableCell cell = new TableCell();
                cell.Controls.Add(new LiteralControl(string.Format(PageCurrentTextFormat, PageIndex + 1, PageCount)));  //控件
                // After both AddAt(0) calls the order is: total records, current page, the
                // original page links, the jump cell, then the export cell.
                pager.Cells.AddAt(0, cell); //最前面增加控件;

                // With RecordCount 0, including an empty source or an uncounted source type, the
                // total cell is left out.
                if (RecordCount > 0)
                {
                    cell = new TableCell();
                    cell.Controls.Add(new LiteralControl(string.Format(PageTotalRecordFormat, RecordCount)));  //控件
                    pager.Cells.AddAt(0, cell); //最前面增加控件;
                }

                // An int converts to a Unit in pixels, so the box is 30px wide.
                PageNumberInput.Width = 30; //页面输入框大小

                //跳转按钮
                PageGoButton.Text = PageGoText;

                //最后面增加页码处理

             

                cell = new TableCell();
                cell.Controls.Add(PageNumberInput);
                cell.Controls.Add(new LiteralControl("页"));
                cell.Controls.Add(PageGoButton);

                // OnRowCommand matches the name "GoPage". The argument "0" is not read there; the
                // target page comes from the text box.
                PageGoButton.CommandArgument = "0";
                PageGoButton.CommandName = "GoPage";
                ((DataControlLinkButton)PageGoButton).EnableCallback("GoPageNumberValid"); //启用回调分页处理.
                pager.Cells.Add(cell);



                //最后面增加导出Excel处理
                if (EnableExport)
                {
                    cell = new TableCell();

                    ToExcelButton.Text = ToExcelText;
                    ToExcelButton.CommandName = "ToExcel";
                    cell.Controls.Add(ToExcelButton);

                    pager.Cells.Add(cell);
                }

            }
            base.OnRowCreated(e); //最后执行本级页码，避免先执行给指定单元格造成错乱
        }

        //处理页码导航键事件
        protected override void OnRowCommand(GridViewCommandEventArgs e)
        {
            // The base call raises the RowCommand event first, so page handlers see these commands
            // before the jump or the export runs.
            base.OnRowCommand(e);

            if (AllowPaging)
            {
                // Any other command, or GoPage with a blank box, goes to the else branch and
                // refreshes the box. For GoPage, text that is not a number parses to 0 and does
                // nothing.
                if (!String.IsNullOrEmpty(PageNumberInput.Text.Trim()) && e.CommandName == "GoPage")
                {
                    int PageNumber = 0;
                    int.TryParse(PageNumberInput.Text.Trim(), out PageNumber);
                    // Out-of-range input is ignored; for example 12 with PageCount 7 leaves the
                    // page unchanged.
                    if (PageNumber > 0 && PageNumber <= PageCount)
                    {
                        // The typed number counts from 1 and the index from 0, so typing 3 gives
                        // NewPageIndex 2.
                        GridViewPageEventArgs eventArgs = new GridViewPageEventArgs(PageNumber - 1);
                        // The base method is called so PageIndexChanging handlers can cancel;
                        // a grid bound through DataSourceID moves here, while one bound through
                        // DataSource needs a handler that assigns NewPageIndex and rebinds.
                        base.OnPageIndexChanging(eventArgs);
                        if (!eventArgs.Cancel)
                        {
                            if (IsBoundUsingDataSourceID)
                            {
                                PageIndex = eventArgs.NewPageIndex;
                            }
                            OnPageIndexChanged(EventArgs.Empty);
                        }
                    }
                }
                else
                {
                    // Shows the page number as the pager counts it, which the jump reads back.
                    PageNumberInput.Text = (PageIndex + 1).ToString();
                }
            }

            // This check sits outside the paging branch, so it runs whatever AllowPaging is set
            // to.
            if (e.CommandName == "ToExcel")
            {
                // The Events lookup gives null when no handler was added, and then nothing
                // happens.
                GridViewCommandEventHandler handler = (GridViewCommandEventHandler)Events[ExportToExcelCommand];
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }

        protected override string GetCallbackScript(IButtonControl buttonControl, string argument)
        {
            // Returning false from the click script cancels the postback. "0" passes this client
            // check but is turned away on the server by PageNumber > 0.
            if (argument == "GoPageNumberValid")
            {
                // ClientID is read at render time. The regex ^\d+$ blocks an empty box, signs and
                // decimals.
                return "javascript:if(!/^\\d+$/.test(document.getElementById('" + PageNumberInput.ClientID + "').value)){alert('页码错误！');return false;}";
            }

            return base.GetCallbackScript(buttonControl, argument);
        }


        #endregion
    }


    #region//回调处理用类
    /// <summary>
    /// LinkButton whose postback options come from its container and whose client click can come
    /// from the container's callback script. The internal constructor means only this assembly
    /// creates it.
    /// </summary>
    public class DataControlLinkButton : LinkButton
    {
        private string _callbackArgument;
        private IPostBackContainer _container;
        private bool _enableCallback;


        internal DataControlLinkButton(IPostBackContainer container)
        {
            _container = container;
        }

        internal void EnableCallback(string argument)
        {

            _enableCallback = true;
            _callbackArgument = argument;
        }

        protected override PostBackOptions GetPostBackOptions()
        {
            if (_container != null)
            {
                // With a container, the grid builds the postback options, so the postback targets
                // the grid with this button's command instead of the button itself.
                return _container.GetPostBackOptions(this);
            }

            return base.GetPostBackOptions();
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Set before base.OnPreRender so that OnClientClick is in place when the button
            // renders.
            SetCallbackProperties();
            base.OnPreRender(e);
        }


        private void SetCallbackProperties()
        {
            if (_enableCallback)
            {
                ICallbackContainer container = _container as ICallbackContainer;
                if (container != null)
                {
                    string scripts = container.GetCallbackScript(this, _callbackArgument);
                    // An empty or null script leaves any OnClientClick that is already set.
                    if (!string.IsNullOrEmpty(scripts))
                    {
                        OnClientClick = scripts;
                    }
                }
            }
        }

        public override bool CausesValidation
        {
            get
            {
                if (_container != null)
                {
                    return false;//Validation在回调时不能处理；
                }

                return base.CausesValidation;
            }
            set
            {
                // With a container, assigning any value, even false, throws NotSupportedException.
                if (_container != null)
                {
                    throw new NotSupportedException("不支持验证");
                }

                base.CausesValidation = value;
            }
        }
    }
    #endregion
}
