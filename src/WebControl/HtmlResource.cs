/*
 * Web control that renders a tag named by HtmlTag, "div" when unset. When Url is set, it puts the
 * Url, resolved against the application root, into the attribute named by HtmlAttribute. All three
 * values are kept in ViewState, so they last across postbacks. Only the begin tag is overridden,
 * so the contents and the end tag come from WebControl.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;


namespace Dalravik.Web.WebControl
{
    /// <summary>
    /// 嵌入Html资源
    /// </summary>
    public class HtmlResource : System.Web.UI.WebControls.WebControl
    {
        [DefaultValue("div")]
        [Category("Appearance")]
        public string HtmlTag
        {
            get
            {
                // Storing null also brings back the "div" default.
                if (ViewState["HtmlTag"] == null)
                {
                    return "div";
                }
                return ViewState["HtmlTag"] as string;
            }
            set
            {
                ViewState["HtmlTag"] = value;
            }
        }

    
        [Category("Appearance")]
        public string HtmlAttribute
        {
            get
            {
                if (ViewState["HtmlAttribute"] == null)
                {
                    return string.Empty;
                }
                return ViewState["HtmlAttribute"] as string;
            }
            set
            {
                ViewState["HtmlAttribute"] = value;
            }
        }


        [Category("Action")]
        public string  Url
        {
            get
            {
                if (ViewState["Url"] == null)
                {
                    return string.Empty;
                }                
                return ViewState["Url"] as string;
            }
            set
            {
                ViewState["Url"] = value;
            }
        }

   
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // The ID, CssClass, style and other WebControl attributes are queued first; every
            // queued attribute lands on the tag opened by RenderBeginTag below.
            AddAttributesToRender(writer);

            // Turns an app-relative path such as "~/res/a.js" into an absolute one; the Url must
            // be app-relative or rooted for this to work. With no Url the tag carries no link.
            if (Url.Length > 0)
            {
                string url = VirtualPathUtility.ToAbsolute(Url);
                // For example, HtmlAttribute "src" with Url "~/js/a.js" in an application at /site
                // gives src="/site/js/a.js".
                writer.AddAttribute(HtmlAttribute, url);
            }
            writer.RenderBeginTag(HtmlTag);

        }


    }

   


   
  
}
