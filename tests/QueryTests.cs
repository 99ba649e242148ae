/*
 * Checks each read-only call against the seeded rows. The theory calls a method with alternating
 * field names and values, and expects a success state and a JSON fragment. A separate fact walks
 * the product list through its pages and filters.
 */
using System.Linq;
using Xunit;

//只读的接口：各自对 rows.sql 的数据应答
public class QueryTests
{
    /// <summary>
    /// Each row gives the method, a fragment expected in its JSON answer, and then the form fields.
    /// </summary>
    [Theory]
    [InlineData("GetProductTypeList", "\"data\":[{\"id\":2,\"code\":\"cup\"")]
    [InlineData("GetProductDetail", "\"data\":[{\"id\":100,\"name\":\"Blue cup\"", "key", "100")]
    [InlineData("GetYouhuiquanList", "{\"id\":2,\"name\":\"Winter 10\",\"amount\":\"10\",\"isnewer\":\"0\"}", "userid", "2", "pageindex", "1")]
    [InlineData("GetYouhuiquanListMy", "\"data\":[{\"id\":1,\"userid\":2,\"activityid\":1,\"usedflag\":\"0\",\"createtime\":\"2026-12-01\",\"name\":\"Newcomer 5\",\"amount\":\"5\"}]}",
        "userid", "2", "usedflag", "0", "index", "1")]
    [InlineData("GetYouhuiquanNewer", "\"data\":[{\"id\":3,\"name\":\"Newcomer 8\",\"amount\":\"8\",\"isnewer\":\"1\"}]}", "userid", "2", "type", "")]
    [InlineData("GetHelpList", "\"data\":[{\"id\":2,\"title\":\"隐私政策\"},{\"id\":1,", "userid", "1")]
    [InlineData("GetHelpInfo", "\"content\":\"pay\"", "userid", "1", "id", "3")]
    [InlineData("GetHelpInfoBaseCode", "\"content\":\"terms\"", "userid", "1", "code", "userservice")]
    [InlineData("GetHelpInfoBaseCode", "\"content\":\"privacy\"", "userid", "1", "code", "privatepolice")]
    [InlineData("PublicInfoDetail", "\"content\":\"We are open\"", "userid", "1", "key", "1")]
    [InlineData("GetAdImg", "\"data\":\"https://www.mallsite.example//img/a.png\"", "userid", "1", "type", "index")]
    [InlineData("AdList", "\"data\":[{\"id\":3,\"type\":\"cart\"", "userid", "1")]
    [InlineData("LoginWechatGet", "\"username\":\"Bob\"", "loginkey", "k2")]
    [InlineData("GetAddressList", "\"data\":[{\"id\":2,\"userid\":3,", "userid", "3")]
    [InlineData("GetAddressInfo", "\"detailad\":\"1 Lake Road\"", "userid", "3", "id", "1")]
    [InlineData("ShoppingCartList", "\"productid\":100,\"num\":2,\"state\":\"1\",\"createtime\":\"2026-12-01\",\"name\":\"Blue cup\",\"pic\":\"cup.png\",\"price\":\"19.00\"",
        "userid", "11", "pagecurr", "1")]
    [InlineData("OrderInfoDetail", "\"data\":[{\"id\":1,\"orderid\":2,\"ordersn\":\"SN-B2\",\"spuid\":\"100\"", "userid", "4", "orderid", "2")]
    public void Answers(string method, string expected, params string[] fields)
    {
        // Every answer must begin with state "0" and contain the fragment.
        string answer = Site.Call(method, fields);
        Assert.StartsWith("{\"state\":\"0\"", answer);
        Assert.Contains(expected, answer);
    }

    [Fact]
    public void ProductListFiltersAndPages()
    {
        // all[9] is the pageindex value.
        string[] all = { "key", "", "typecode", "", "propertycode", "", "isindex", "", "pageindex", "1" };
        // With no filters, page 1 is full at ten products.
        Assert.Equal(10, Site.Data("GetProductList", all).Count);
        all[9] = "2";
        // Page 2 holds the remaining two products, in sort order.
        Assert.Equal(new[] { "Green tea 11", "Blue cup" }, Site.Data("GetProductList", all).Select(p => (string)p["name"]));
        // key is a substring match on the name, so "tea 1" matches three products.
        Assert.Equal(3, Site.Data("GetProductList", "key", "tea 1", "typecode", "", "propertycode", "", "isindex", "", "pageindex", "1").Count);
        // typecode, propertycode and isindex must match exactly.
        Assert.Single(Site.Data("GetProductList", "key", "", "typecode", "cup", "propertycode", "", "isindex", "", "pageindex", "1"));
        Assert.Single(Site.Data("GetProductList", "key", "", "typecode", "", "propertycode", "hot", "isindex", "", "pageindex", "1"));
        Assert.Equal(3, Site.Data("GetProductList", "key", "", "typecode", "", "propertycode", "", "isindex", "1", "pageindex", "1").Count);
    }
}
