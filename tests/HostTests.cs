/*
 * Checks that the web service host, the checkey guard and the JSAPI payment page respond.
 */
using System.Collections.Specialized;
using System.Net;
using Xunit;

public class HostTests
{
    [Fact]
    public void HelloWorldAnswers()
    {
        // The asmx endpoint wraps its result in an XML string element.
        Assert.Contains(">Hello World</string>", Site.Post(Site.Url + "/taltevan/OpenAPIV1.asmx/HelloWorld", new NameValueCollection()));
    }

    [Fact]
    public void WrongCheckeyAnswers1002()
    {
        // A month and day written as digits never read "0000", since months start at 1, so this
        // key always fails and the answer is state 1002 alone.
        Assert.Equal("{\"state\":\"1002\"}", Site.Call("GetProductTypeList", "checkey", "YOUR_CHECK_KEY0000"));
    }

    [Fact]
    public void JsApiPayPageOpensWithItsControls()
    {
        string page = new WebClient().DownloadString(Site.Url + "/WxPayAPI/JsApiPayPage.aspx");
        Assert.Contains("id=\"hiddenurl\"", page);
        Assert.Contains("id=\"submit\"", page);
        Assert.Contains("getBrandWCPayRequest", page);
    }
}
