/*
 * Creates a template control inside a new Page with view state off, and links the two through
 * PageContainer so that RenderToHtml can render it.
 */
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Dalravik.Web
{ 
    public class TemplateAscxBuilder
    {
        /// <summary>
        /// 载入控件的Html源代码
        /// </summary>
        /// <returns>控件的Html源代码</returns>
        public static T LoadControl<T>(string path) where T:TemplateAscx
        {
            System.Web.UI.Page oPage = new Page();
            oPage.EnableViewState = false;
            T uc =oPage.LoadControl(path) as T;
            uc.PageContainer = oPage;
            return uc;
        }
    }
}
