/*
 * Tests drive the running site through the Site helpers and a WeChat stub, checking each step of
 * the WeChat order flow. Placing an order returns pay parameters whose MD5 signature the test
 * recomputes. A stub-triggered payment notice moves the order from status 1 to 2. A notice that is
 * empty or carries a wrong signature leaves the status unchanged. GetCode returns an openid but
 * withholds session_key, and GetMobile decrypts a phone number only for an openid that logged in
 * through GetCode.
 */
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

//微信登录、手机号、支付参数和支付通知（stubs/wechat.py 代替微信）
public class WechatTests
{
    static JObject Order(string userid, string openid)
    {
        return Site.Json("OrderInfoSet", "userid", userid, "openid", openid, "option", "add",
            "orderentity", "{\"pay_amount\":\"12.50\",\"total_amount\":\"12.50\"}",
            "items", "[{\"spuid\":\"1\",\"spuname\":\"Green tea 1\",\"spuquantity\":\"2\",\"spuprice\":\"6.25\"}]");
    }

    /// <summary>
    /// Single() fails unless the user has exactly one order, so each test uses a different userid.
    /// </summary>
    static JToken Only(string userid)
    {
        return OrderTests.List(userid, "", "").Single();
    }

    [Fact]
    public void OrderInfoSetAnswersSignedPayParameters()
    {
        var answer = Order("12", "o-pay");
        Assert.Equal(0, (int)answer["ispay"]);
        var pay = JObject.Parse((string)answer["data"]);
        Assert.StartsWith("prepay_id=wx", (string)pay["package"]);
        Assert.Equal("MD5", (string)pay["signType"]);
        // Keys are joined in alphabetical order as k=v pairs with "&", and the merchant key is
        // appended last, for example
        // "appId=A&nonceStr=N&package=P&signType=MD5&timeStamp=T&key=K".
        string signed = string.Join("&", new[] { "appId", "nonceStr", "package", "signType", "timeStamp" }.Select(k => k + "=" + pay[k]))
            + "&key=" + Site.Setting("wxpay_key");
        // "X2" yields uppercase hex, which must match paySign exactly.
        string sign = string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(signed)).Select(b => b.ToString("X2")));
        Assert.Equal(sign, (string)pay["paySign"]);
        // The order name is built as spuname*spuquantity.
        Assert.Equal("Green tea 1*2", (string)Only("12")["name"]);
        Assert.Equal("1", (string)Only("12")["status"]);
    }

    [Fact]
    public void PaymentNoticeMarksTheOrderPaid()
    {
        string sn = (string)Order("14", "o-paid")["delivery_sn"];
        // The order's delivery_sn serves as out_trade_no, so the stub's notice targets this order.
        string reply = new WebClient().UploadString(Site.Setting("wechat_api") + "/stub/pay?out_trade_no=" + sn, "");
        Assert.Contains("SUCCESS", reply);
        var order = Only("14");
        Assert.Equal("2", (string)order["status"]);
        Assert.Equal("1", (string)order["pay_type"]);
        Assert.False(string.IsNullOrEmpty((string)order["payment_time"]));
    }

    [Fact]
    public void WrongOrUnreadableNoticesChangeNothing()
    {
        Assert.Contains("<return_code><![CDATA[FAIL]]></return_code>", new WebClient().UploadString(Site.Url + "/notifywechat.aspx", ""));
        // Well-formed XML with a bad sign is still acknowledged with SUCCESS, yet the order status
        // must stay "1".
        string reply = new WebClient().UploadString(Site.Url + "/notifywechat.aspx", "<xml><return_code>SUCCESS</return_code>"
            + "<result_code>SUCCESS</result_code><out_trade_no>SN-E5</out_trade_no><sign>WRONG</sign></xml>");
        Assert.Contains("<return_code><![CDATA[SUCCESS]]></return_code>", reply);
        Assert.Equal("1", (string)Only("13")["status"]);
    }

    [Fact]
    public void GetCodeAnswersTheOpenidWithoutTheSessionKey()
    {
        var answer = Site.Json("GetCode", "json_code", "code-1");
        Assert.False(string.IsNullOrEmpty((string)answer["openid"]));
        Assert.Null(answer["session_key"]);
        // An empty code answers errcode 40029.
        Assert.Equal(40029, (int)Site.Json("GetCode", "json_code", "")["errcode"]);
    }

    [Fact]
    public void GetMobileDecryptsThePhoneOfALoggedInOpenid()
    {
        string openid = (string)Site.Json("GetCode", "json_code", "code-phone")["openid"];
        var phone = JObject.Parse(new WebClient().DownloadString(Site.Setting("wechat_api") + "/stub/phone?phone=13800138000&openid=" + openid));
        string[] fields = { "encryptedData", (string)phone["encryptedData"], "iv", (string)phone["iv"], "openid", openid };
        Assert.Equal("13800138000", Site.Call("GetMobile", fields));
        // Index 5 holds the openid value, and an openid unknown to GetCode yields an empty string.
        fields[5] = "o-never-logged-in";
        Assert.Equal("", Site.Call("GetMobile", fields));
    }
}
