/*
 * A WeChat JSAPI payment page that declares a button, a text input and a static parameter string,
 * and whose load handler does nothing on first load or postback.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WxPayAPI;

namespace WxPayAPI
{
    public partial class JsApiPayPage : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Button submit;
        protected System.Web.UI.HtmlControls.HtmlInputText hiddenurl;

        /// <summary>
        /// Being static, one value is shared by every request in the application domain rather than
        /// held per page.
        /// </summary>
        public static string wxJsApiParam { get; set; }
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
            }
        }
    }
}
