/*
 * Places a WeChat Pay JSAPI order and turns the reply into the parameters a mini-program passes to
 * wx.requestPayment. Both the order request and the payment parameters are WxPayData maps signed
 * by MakeSign with the wxpay_key setting. So every field must be set before the sign is computed,
 * and the sign field is left out of its own hash.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using WxPayAPI;

namespace CFDBTool.Common
{
    public static class WechatPay
    {
        static string Setting(string key)
        {
            return System.Configuration.ConfigurationManager.AppSettings[key];
        }

        //统一下单，返回小程序 wx.requestPayment 的参数
        public static string getdata(string openid, string body, string attach, string out_trade_no, int total_fee)
        {
            var order = new WxPayData();
            order.SetValue("appid", Setting("wxpay_appid"));
            order.SetValue("mch_id", Setting("wxpay_mchid"));
            order.SetValue("nonce_str", Guid.NewGuid().ToString("N"));
            order.SetValue("body", body);
            order.SetValue("attach", attach);
            order.SetValue("out_trade_no", out_trade_no);
            order.SetValue("total_fee", total_fee);
            // Reads HttpContext.Current, so this can run only inside a web request.
            order.SetValue("spbill_create_ip", HttpContext.Current.Request.UserHostAddress);
            order.SetValue("notify_url", Setting("wxpay_notify_url"));
            order.SetValue("trade_type", "JSAPI");
            order.SetValue("openid", openid);
            // Signed last, after all the other fields are in place.
            order.SetValue("sign", order.MakeSign());

            var result = new WxPayData();
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                result.FromXml(client.UploadString(Setting("wxpay_url"), order.ToXml()));
            }
            // Both return_code and result_code must be SUCCESS; otherwise the error text is
            // err_code_des when present, else return_msg.
            if (!"SUCCESS".Equals(result.GetValue("return_code")) || !"SUCCESS".Equals(result.GetValue("result_code")))
            {
                throw new Exception((result.GetValue("err_code_des") ?? result.GetValue("return_msg"))?.ToString());
            }

            // The payment fields use camel-case names such as appId and nonceStr, a fresh nonce,
            // and the prepay_id from the reply.
            var pay = new WxPayData();
            pay.SetValue("appId", Setting("wxpay_appid"));
            pay.SetValue("timeStamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            pay.SetValue("nonceStr", Guid.NewGuid().ToString("N"));
            pay.SetValue("package", "prepay_id=" + result.GetValue("prepay_id"));
            pay.SetValue("signType", "MD5");
            // paySign covers the five fields set above.
            pay.SetValue("paySign", pay.MakeSign());
            return pay.ToJson();
        }
    }
}
