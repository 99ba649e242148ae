/*
 * Drives ShoppingCartSet on the running site for member 10 and product 100, and checks merge, edit
 * and delete through ShoppingCartList.
 */
using Xunit;

public class CartTests
{
    static string[] Set(string num, string state, string option)
    {
        // Builds the alternating name/value fields that Site.Call expects.
        return new[] { "userid", "10", "productid", "100", "num", num, "state", state, "option", option };
    }

    [Fact]
    public void ShoppingCartSetMergesAddsEditsAndDeletes()
    {
        // Two adds, of 2 and then 3, must merge into a single line of 5.
        Site.Call("ShoppingCartSet", Set("2", "1", "add"));
        Site.Call("ShoppingCartSet", Set("3", "1", "add"));
        var row = Site.Data("ShoppingCartList", "userid", "10", "pagecurr", "1");
        Assert.Single(row);
        Assert.Equal(5, (long)row[0]["num"]);
        // The edit replaces num and state instead of adding.
        Site.Call("ShoppingCartSet", Set("1", "0", "edit"));
        row = Site.Data("ShoppingCartList", "userid", "10", "pagecurr", "1");
        Assert.Equal(1, (long)row[0]["num"]);
        Assert.Equal("0", (string)row[0]["state"]);
        Site.Call("ShoppingCartSet", Set("1", "0", "delete"));
        Assert.Empty(Site.Data("ShoppingCartList", "userid", "10", "pagecurr", "1"));
    }
}
