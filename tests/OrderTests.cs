/*
 * Checks order list filters, member-scoped state changes and the saving of a fully discounted
 * order. Results are read back through OrderInfoList, OrderInfoDetail and GetYouhuiquanListMy.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

//订单的保存、列表和状态
public class OrderTests
{
    internal static JArray List(string userid, string status, string key)
    {
        // Fetches the first page of one member's orders with optional status and key filters.
        return Site.Data("OrderInfoList", "userid", userid, "status", status, "pagecurr", "1", "key", key);
    }

    static string Sns(JArray orders)
    {
        // Joins the order numbers in list order for a compact comparison.
        return string.Join(",", orders.Select(o => (string)o["order_sn"]));
    }

    [Fact]
    public void OrderInfoListFiltersStatusKeyAndDeleted()
    {
        // Newest first, so SN-B2 comes before SN-A1. "A1" matches an order number, while "Cup"
        // matches SN-B2 through its name.
        Assert.Equal("SN-B2,SN-A1", Sns(List("4", "", "")));
        Assert.Equal("SN-B2", Sns(List("4", "2", "")));
        Assert.Equal("SN-A1", Sns(List("4", "", "A1")));
        Assert.Equal("SN-B2", Sns(List("4", "", "Cup")));
    }

    [Fact]
    public void OrderStateSetChangesOnlyTheMembersOrder()
    {
        // Member 4 tries to delete member 5's SN-D4, which must still be listed for member 5.
        Site.Call("OrderStateSet", "userid", "4", "option", "delete", "orderentity", "{\"order_sn\":\"SN-D4\",\"delete_status\":\"1\"}");
        Assert.Equal("SN-D4", Sns(List("5", "", "")));
        Assert.Equal("0", (string)Site.Json("OrderStateSet", "userid", "5", "option", "confirm", "orderentity", "{\"order_sn\":\"SN-D4\",\"status\":\"4\"}")["state"]);
        Assert.Equal("4", (string)List("5", "", "")[0]["status"]);
    }

    [Fact]
    public void OrderInfoSetStoresAFreeOrderAsPaidAndUsesTheCoupon()
    {
        // A pay_amount of 0 with coupon 3 and one item must give ispay 1.
        var answer = Site.Json("OrderInfoSet", "userid", "6", "openid", "o-free", "option", "add",
            "orderentity", "{\"pay_amount\":\"0\",\"total_amount\":\"10\",\"couponid\":3}",
            "items", "[{\"spuid\":\"100\",\"spuname\":\"Blue cup\",\"spuquantity\":\"1\",\"spuprice\":\"10\"}]");
        Assert.Equal(1, (int)answer["ispay"]);
        // The order appears under status "2" with a name built from the item name and quantity.
        var order = List("6", "2", "")[0];
        Assert.Equal("Blue cup*1", (string)order["name"]);
        Assert.Equal("Blue cup", (string)Site.Data("OrderInfoDetail", "userid", "6", "orderid", order["id"].ToString())[0]["spuname"]);
        // Coupon 3 of member 6 is now marked used.
        Assert.Equal(3, (long)Site.Data("GetYouhuiquanListMy", "userid", "6", "usedflag", "1", "index", "1")[0]["id"]);
    }
}
