/*
 * Reads the XML body of an incoming payment notification into a WxPayData; verifying it is left to
 * the caller, for example through CheckSign.
 */
using System.IO;
using System.Web.UI;

namespace WxPayAPI
{
    //支付结果通知
    public class ResultNotify
    {
        Page page;

        public ResultNotify(Page page)
        {
            this.page = page;
        }

        public WxPayData ProcessNotify()
        {
            var data = new WxPayData();
            using (var reader = new StreamReader(page.Request.InputStream))
            {
                data.FromXml(reader.ReadToEnd());
            }
            return data;
        }
    }
}
