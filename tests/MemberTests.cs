/*
 * Exercises member login, agreement, coupon taking and address calls on the running site, checking
 * each through the matching read call.
 */
using Xunit;

//会员、优惠券和地址
public class MemberTests
{
    [Fact]
    public void LoginWechatAddsThenUpdatesTheMember()
    {
        // A first login with a new loginkey creates the member with source "wechat".
        var first = Site.Data("LoginWechat", "loginkey", "k-new", "username", "Dan", "head", "d.png")[0];
        Assert.Equal("wechat", (string)first["source"]);
        // A second login with the same key must keep the id and only refresh username and head.
        var again = Site.Data("LoginWechat", "loginkey", "k-new", "username", "Dan Li", "head", "d2.png")[0];
        Assert.Equal((long)first["id"], (long)again["id"]);
        Assert.Equal("Dan Li", (string)again["username"]);
        Assert.Equal("d2.png", (string)again["head"]);
    }

    [Fact]
    public void AgreeSetStoresTheAnswer()
    {
        // AgreeSet answers state "0", and the stored agree value is read back through
        // LoginWechatGet.
        Assert.Equal("0", (string)Site.Json("AgreeSet", "loginkey", "k1", "agree", "1")["state"]);
        Assert.Equal("1", (string)Site.Data("LoginWechatGet", "loginkey", "k1")[0]["agree"]);
    }

    [Fact]
    public void YouhuiquanGetTakesOnceAndRefusesUnknown()
    {
        // The codes follow ActivitySet: 0 taken, 1 already taken, 2 unknown activity; afterwards
        // exactly one unused coupon is listed.
        Assert.Equal("0", (string)Site.Json("YouhuiquanGet", "userid", "7", "activityid", "1")["state"]);
        Assert.Equal("1", (string)Site.Json("YouhuiquanGet", "userid", "7", "activityid", "1")["state"]);
        Assert.Equal("2", (string)Site.Json("YouhuiquanGet", "userid", "7", "activityid", "99")["state"]);
        Assert.Single(Site.Data("GetYouhuiquanListMy", "userid", "7", "usedflag", "0", "index", "1"));
    }

    [Fact]
    public void AddressSetAddsEditsAndDeletes()
    {
        // Even indexes hold field names and odd ones hold values, so address[3] is id, [15] is
        // detailad and [17] is option.
        string[] address = { "userid", "8", "id", "", "name", "Eve", "mobile", "136", "provincename", "Hubei",
            "cityname", "Wuhan", "districtname", "Hongshan", "detailad", "6 East Road", "option", "add" };
        Site.Call("AddressSet", address);
        var added = Site.Data("GetAddressList", "userid", "8")[0];
        Assert.Equal("6 East Road", (string)added["detailad"]);
        // The edit targets the id the service assigned to the new address.
        address[3] = added["id"].ToString();
        address[15] = "7 West Road";
        address[17] = "edit";
        Site.Call("AddressSet", address);
        Assert.Equal("7 West Road", (string)Site.Data("GetAddressInfo", "userid", "8", "id", address[3])[0]["detailad"]);
        address[17] = "delete";
        Site.Call("AddressSet", address);
        // Delete leaves member 8 with no addresses.
        Assert.Empty(Site.Data("GetAddressList", "userid", "8"));
    }

    [Fact]
    public void AddressDefaultSetSwitchesOnlyThatMembersDefault()
    {
        // Member 9 has addresses 4 and 5; after choosing 5, it lists first with '1' and 4 drops to
        // '0'. Member 2's address 3 keeps its '1'.
        Assert.Equal("0", (string)Site.Json("AddressDefaultSet", "userid", "9", "id", "5")["state"]);
        var list = Site.Data("GetAddressList", "userid", "9");
        Assert.Equal(new[] { "5:1", "4:0" }, new[] { list[0]["id"] + ":" + list[0]["isdefault"], list[1]["id"] + ":" + list[1]["isdefault"] });
        Assert.Equal("1", (string)Site.Data("GetAddressInfo", "userid", "2", "id", "3")[0]["isdefault"]);
    }
}
