<%@ Page Language="C#" AutoEventWireup="true" Inherits="WxPayAPI.JsApiPayPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>微信支付</title>
    <script type="text/javascript">
        function callpay() {
            WeixinJSBridge.invoke('getBrandWCPayRequest', <%= wxJsApiParam ?? "{}" %>, function (res) {
                WeixinJSBridge.log(res.err_msg);
            });
            return false;
        }
    </script>
</head>
<body>
    <form runat="server">
        <input type="text" id="hiddenurl" runat="server" />
        <asp:Button ID="submit" runat="server" Text="立即支付" OnClientClick="return callpay();" />
    </form>
</body>
</html>
