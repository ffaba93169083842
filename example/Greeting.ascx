<%@ Control Language="C#" Inherits="Dalravik.Web.TemplateAscx" %>
<p class="greeting">Hello, <%= ControlParamter["Name"] %>!</p>
