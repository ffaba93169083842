/*
 * Base class for user controls that are rendered to an HTML string outside the normal request:
 * TemplateAscxBuilder loads the control into its own Page and sets PageContainer, and RenderToHtml
 * then executes that page into a string.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;


namespace Dalravik.Web
{
    public abstract class TemplateAscx:UserControl
    {
      
        /// <summary>
        /// 控件容器
        /// </summary>
        internal System.Web.UI.Page PageContainer { get;  set; }
        /// <summary>
        /// 转化为Html格式
        /// </summary>
        /// <returns></returns>
        public string RenderToHtml()
        {
            // A control without a PageContainer renders to an empty string.
            if (PageContainer == null)
            {
                return string.Empty;
            }

            PageContainer.Controls.Add(this);
            StringWriter sw = new StringWriter();            
             // preserveForm is false, so the current request's Form and QueryString are not passed
             // to the inner page.
             System.Web.HttpContext.Current.Server.Execute(PageContainer, sw, false);
             return sw.ToString();
        }

        /// <summary>
        /// 控件参数
        /// </summary>
        public Dictionary<string, object> ControlParamter = new Dictionary<string, object>();


    }
}
