/*
 * Tests the express-tracking call against a stub service, and the upload of head images.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

//快递查询（stubs/kuaidi100.py 代替快递100）和头像
public class ExpressAndHeadTests
{
    static string Track(string express, string num)
    {
        // Asks GetExpressInfo for order SN-B2 of member 4 with the given carrier and number.
        return Site.Call("GetExpressInfo", "ordersn", "SN-B2", "express", express, "expressnum", num, "userid", "4");
    }

    //run.sh 把替身的请求日志写在 .run/kuaidi100.log
    static int Queries()
    {
        // Counts the query requests the stub has logged: splitting on the request line gives one
        // more piece than there are occurrences.
        return File.ReadAllText(Path.Combine(Site.Root, ".run/kuaidi100.log")).Split(new[] { "POST /poll/query.do" }, StringSplitOptions.None).Length - 1;
    }

    [Fact]
    public void GetExpressInfoAnswersTheTrackAndThenFromTheCache()
    {
        // Only one stub query may be logged for two identical calls, so the second answer must
        // come from the cache and match the first.
        int before = Queries();
        string answer = Track("shunfeng", "SF1234567890");
        Assert.Equal("已签收，签收人：本人", (string)JObject.Parse(answer)["data"][0]["context"]);
        Assert.Equal(answer, Track("shunfeng", "SF1234567890"));
        Assert.Equal(before + 1, Queries());
    }

    [Fact]
    public void GetExpressInfoAnswersTheServicesMessageOrNothing()
    {
        // The stub's message for an unknown waybill is passed through, and an empty carrier gives
        // an empty answer.
        Assert.Equal("no track for this waybill", (string)JObject.Parse(Track("shunfeng", "SF0000000000"))["message"]);
        Assert.Equal("", Track("", "SF1234567890"));
    }

    [Fact]
    public void GetHeadImgSavesTheImageWhereItsUrlServesIt()
    {
        byte[] image = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
        // The image goes up as a data URL. The returned URL carries a ?v= query, and downloading
        // it must return the same bytes.
        string url = (string)Site.Json("GetHeadImg", "loginkey", "k1", "head", "data:image/jpeg;base64," + Convert.ToBase64String(image))["data"];
        Assert.StartsWith("/upload/head/k1.jpg?v=", url);
        Assert.Equal(image, new WebClient().DownloadData(Site.Url + url));
    }
}
