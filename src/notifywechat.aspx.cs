/*
 * Handles a WeChat Pay payment notification and marks the matching order as paid. ResultNotify
 * parses the incoming request. When the parsed result passes its checks, out_trade_no goes to
 * dataup, which saves the paid order through CommonApi.OrderInfoSet. Each stage writes a log line.
 * GetRequestPost copies the posted form into a dictionary, but Page_Load does not call it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections.Specialized;
using WxPayAPI;
using CFBLL.Page;

public partial class notifywechat : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        var logmsg = "OrderServerWechat-" + DateTime.Now.ToString();
        CFTool.Logging.WriteLog(logmsg);

        // The reply defaults to SUCCESS, so a notification that fails the checks without throwing
        // is still acknowledged; only an exception switches it to FAIL.
        var returnXml = "<xml><return_code><![CDATA[SUCCESS]]></return_code><return_msg><![CDATA[OK]]></return_msg></xml>";
        try
        {
            WxPayData notifyData = new ResultNotify(this).ProcessNotify();

            CFTool.Logging.WriteLog("OrderServerWechat-Result-" + notifyData.ToJson());
            CFTool.Logging.WriteLog("OrderServerWechat-Result-" + notifyData.ToString());

            // Both return_code and result_code must equal SUCCESS and the signature must verify;
            // IsSet guards result_code before it is read.
            if (notifyData.GetValue("return_code").ToString() == "SUCCESS"
                && notifyData.IsSet("result_code")
                && notifyData.GetValue("result_code").ToString() == "SUCCESS"
                && notifyData.CheckSign())
            {
                // A missing out_trade_no becomes an empty string, which is still passed on to
                // dataup.
                string trade_no = notifyData.GetValue("out_trade_no") == null ? "" : notifyData.GetValue("out_trade_no").ToString();
                string logmsg2 = string.Format("Order微信Server-{0}-" + DateTime.Now.ToString(), trade_no);
                CFTool.Logging.WriteLog(logmsg2);
                dataup(trade_no);
            }



        }
        catch (Exception ex)
        {
            string logmsg2 = string.Format("Order微信Server-{0}-" + DateTime.Now.ToString(), ex.Message);
            CFTool.Logging.WriteLog(logmsg2);
            returnXml = "<xml><return_code><![CDATA[FAIL]]></return_code><return_msg><![CDATA[ERROR]]></return_msg></xml>";
        }

        HttpContext.Current.Response.Write(returnXml);
    }

    public Dictionary<string, string> GetRequestPost()
    {

        int i = 0;
        Dictionary<string, string> sArray = new Dictionary<string, string>();
        NameValueCollection coll;
        //Load Form variables into NameValueCollection variable.
        coll = Request.Form;
        // Get names of all forms into a string array.
        String[] requestItem = coll.AllKeys;

        for (i = 0; i < requestItem.Length; i++)
        {        
            // AllKeys lists each form name once, and a name posted several times yields its values
            // joined by commas.
            sArray.Add(requestItem[i], Request.Form[requestItem[i]]);
        }
        return sArray;


    }


    private void dataup(string trade_no)
    {
        // Only these four fields are set; payment_time uses the server's local clock in yyyy-MM-dd
        // HH:mm:ss form.
        var order = new OrderMain {
            order_sn = trade_no,
            pay_type = "1",
            payment_time =DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            status = "2"
            
        };
        CommonApi.OrderInfoSet(order);
        string logmsg2 = string.Format("Order微信Server-{0}-支付成功" + DateTime.Now.ToString(), trade_no);
        CFTool.Logging.WriteLog(logmsg2);


    }
}
