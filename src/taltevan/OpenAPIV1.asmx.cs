/*
 * Exposes a key-checked set of HTTP operations for a shopping client, covering catalog, coupons,
 * help pages, addresses, cart, orders, login, ads, avatars and express tracking. Every method
 * except HelloWorld first passes its checkey argument to CheckKey, and on mismatch writes
 * {"state":"1002"} and stops. Most operations then delegate to CFBLL.Page.CommonApi, wrap the
 * result as {state:"0", data}, and write the JSON straight into Context.Response instead of
 * returning a value. GetCode and GetMobile share state through CFTool.CacheManager: GetCode caches
 * the session key under the openid, and GetMobile reads it back, so GetCode must run first for
 * that openid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.IO; //用于对输入输出流得操作
using System.Text; //用于流数据的编码
using System.Security.Cryptography;
using System.Net; // httpwebrequest 是属于http 通讯类别的
using System.Data; //引入数据访问命名空间
using System.Data.SqlClient; //sqlserver 数据库操作
using Newtonsoft.Json;
using Newtonsoft.Json.Linq; //引入Newtonsoft.Json

namespace taltevan
{
    /// <summary>
    /// OpenAPIV1 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class OpenAPIV1 : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns a string instead of writing to the response, so its result goes through the
        /// normal web service return handling, and it performs no key check.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
        //获取分类列表
        [WebMethod]
        public void GetProductTypeList(string checkey)
        {
            // The builder is only a holder for the fixed error text, and every branch creates a
            // new one before appending.
            StringBuilder jsonlist = new StringBuilder();
            // The key check runs before any data access, so a wrong or missing checkey never
            // reaches CommonApi.
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // Any exception thrown by the query falls to the catch below and produces the same
                // 1002 body as a rejected key.
                DataTable dt = CFBLL.Page.CommonApi.GetProductTypeList();

                // Success envelope: state is the string "0", and data carries the table exactly as
                // CommonApi returned it.
                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                // Errors are swallowed here without logging, so the client only ever sees the 1002
                // code.
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        //获取商品列表
        [WebMethod]
        public void GetProductList(string key, string typecode, string propertycode, string isindex, string pageindex, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {

                // All five filters, including pageindex, reach CommonApi as the raw strings
                // received, with no parsing or validation in this method.
                DataTable dtlist = CFBLL.Page.CommonApi.GetProductList(key, typecode, propertycode, isindex, pageindex);

                var objnew = new
                {
                    state = "0",
                    data = dtlist
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取商品具体
        [WebMethod]
        public void GetProductDetail(string key, string checkey)
        {
            // Logging happens before the key check, so calls with a rejected key are still
            // recorded with their product key.
            CFTool.Logging.WriteLog(string.Format("GetProductDetail-{0}", key));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.GetProductDetail(key);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取优惠券列表
        [WebMethod]
        public void GetYouhuiquanList(string userid, string pageindex, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {

                // Only page "1" queries the database, so the whole coupon list comes back on the
                // first page. Any other value, including null (for example "2"), gets a success
                // envelope whose data is an empty string.
                if (!"1".Equals(pageindex))
                {
                    var objnew = new
                    {
                        state = "0",
                        data = ""
                    };

                    Context.Response.Write(JsonHelper.ToJson(objnew));
                }
                else
                {
                    // pageindex is forwarded even though it can only be "1" at this point.
                    DataTable dt = CFBLL.Page.CommonApi.GetYouhuiquanList(userid, pageindex);
                    var objnew = new
                    {
                        state = "0",
                        data = dt
                    };

                    Context.Response.Write(JsonHelper.ToJson(objnew));
                }
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        //获取可用优惠券列表
        [WebMethod]
        public void GetYouhuiquanListMy(string userid, string usedflag, string index, string checkey)
        {
            // Entries from this method are written under the OrderInfoSet label, so search the log
            // by that prefix to find them.
            CFTool.Logging.WriteLog(string.Format("OrderInfoSet-{0}-{1}-{2}", userid, usedflag, index));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // usedflag and index pass through unchanged. Their meaning is decided inside
                // CommonApi.
                DataTable dt = CFBLL.Page.CommonApi.GetYouhuiquanListMy(userid, usedflag, index);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取新人优惠券
        [WebMethod]
        public void GetYouhuiquanNewer(string type, string userid, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {

                DataTable dt = CFBLL.Page.CommonApi.GetYouhuiquanNewer(userid, "");
                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));

            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取帮助中心列表
        [WebMethod]
        public void GetHelpList(string userid, string checkey)
        {
            // Shares the same key-check, query, wrap and catch shape as the other read operations.
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.GetHelpList(userid);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取帮助中心具体
        [WebMethod]
        public void GetHelpInfo(string userid, string id, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.GetHelpInfo(userid, id);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取帮助中心具体
        [WebMethod]
        public void GetHelpInfoBaseCode(string userid, string code, string checkey)
        {
            // Translates a short code into a stored help-page title, then looks the page up by
            // that title.
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            // Unknown or null codes leave title as the empty string, and it is still passed to the
            // lookup.
            string title = "";
            // "userservice" maps to the user service agreement title, and "privatepolice" maps to
            // the privacy policy title. The match is exact and case-sensitive.
            if ("userservice".Equals(code))
            {
                title = "用户服务协议";
            }
            else if ("privatepolice".Equals(code))
            {
                title = "隐私政策";
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.GetHelpInfoBaseTitle(userid, title);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        /// <summary>
        /// Read once from AppSettings when the type is initialised. If the key or customer setting
        /// changes, the application must restart before it takes effect.
        /// </summary>
        static string express_customer = System.Configuration.ConfigurationManager.AppSettings["express_customer"];
        static string express_key = System.Configuration.ConfigurationManager.AppSettings["express_key"];
        //获取快递详细
        [WebMethod]
        public void GetExpressInfo(string ordersn, string express, string expressnum, string userid, string checkey)
        {
            // In this method the key check sits inside the try, so a failure anywhere, including
            // the check, ends in the catch that writes an empty body.
            try
            {
                StringBuilder jsonlist = new StringBuilder();
                if (!CheckKey(checkey))
                {
                    jsonlist = new StringBuilder();
                    jsonlist.Append("{\"state\":\"1002\"}");
                    Context.Response.Write(jsonlist.ToString());
                    return;
                }
                // A missing company or tracking number writes an empty body rather than a state
                // envelope, so clients must treat an empty response as "nothing to show".
                if (string.IsNullOrEmpty(express) || string.IsNullOrEmpty(expressnum))
                {
                    Context.Response.Write("");
                    return;
                }

                string returnstr = "";

                //如果直接是输入快递单号
                string postvalue = "";
                string type = "express";
                // The cache key joins pagekey, the literal "express", the company code and the
                // tracking number. For example, pagekey "pk", company "sf" and number "123" give
                // "pkexpresssf123".
                string key = System.Configuration.ConfigurationManager.AppSettings["pagekey"];
                string cachestr = CFTool.CacheManager.Get(key + type + express + expressnum)?.ToString() ?? "";

                // A cache hit skips the outbound query entirely. Only a miss or an empty cached
                // value triggers a new request.
                if (string.IsNullOrEmpty(cachestr))
                {
                    CFTool.Request.QueryTrackParam queryParm2 = new CFTool.Request.QueryTrackParam()
                    {
                        com = express,//快递公司
                        num = expressnum//要查询的快递单号
                    };

                    // The signature input is the serialised query parameters followed by the
                    // configured key and then the customer id. The order matters because the MD5
                    // of a different concatenation would not match.
                    string paramstr = queryParm2.ToString() + express_key + express_customer; //参数，key按照参数加密
                    string sign = CFTool.Request.SignUtils.GetMD5(paramstr);

                    CFTool.Request.QueryTrackReq queryCourierParam = new CFTool.Request.QueryTrackReq()
                    {
                        customer = express_customer, //客户ID
                        sign = sign, //签名sign
                        param = queryParm2  //queryTask 参数
                    };


                    // The provider's response is cached for 7200 units under the same key. Repeat
                    // lookups of the same parcel inside that window return the stored text
                    // unchanged.
                    returnstr = CFDBTool.Common.ToolCommon.kuaidi100_query(queryCourierParam);
                    CFTool.CacheManager.Insert(key + type + express + expressnum, returnstr, 2 * 3600);
                }
                else
                {
                    returnstr = cachestr;
                }
                // The full tracking response is logged on every call, whether it came from the
                // cache or from a fresh query.
                CFTool.Logging.WriteLog(returnstr);

                // The provider's text is written raw, not wrapped in a state envelope.
                Context.Response.Write(returnstr);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the client gets an empty body.
                CFTool.Logging.WriteLog(ex.Message);
                Context.Response.Write("");
            }
        }

        //获取地址列表
        [WebMethod]
        public void GetAddressList(string userid, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.GetAddressList(userid);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取地址具体
        [WebMethod]
        public void GetAddressInfo(string userid, string id, string checkey)
        {
            // Same pattern as GetAddressList, narrowed to one address id.
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.GetAddressInfo(userid, id);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //修改、增加地址
        [WebMethod]
        public void AddressSet(string userid, string id, string name, string mobile,
            string provincename, string cityname, string districtname, string detailad, string option, string checkey)
        {
            // All address fields are logged before the key check, so rejected requests still leave
            // a full record.
            CFTool.Logging.WriteLog(string.Format("AddressSet-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", userid, id, name, mobile,
            provincename, cityname, districtname, detailad, option));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // An empty string is supplied for the ninth parameter, between detailad and
                // option. The remaining arguments are the caller's raw strings.
                CFBLL.Page.CommonApi.AddressSet(userid, id, name, mobile,
             provincename, cityname, districtname, detailad, "", option);
                // state "0" here only means CommonApi returned without throwing. No row or record
                // is echoed back.
                var objnew = new
                {
                    state = "0"
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //设置默认地址
        [WebMethod]
        public void AddressDefaultSet(string userid, string id, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // Any exception from CommonApi becomes the 1002 body below.
                CFBLL.Page.CommonApi.AddressDefaultSet(userid, id);
                var objnew = new
                {
                    state = "0"
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //购物车商品修改、增加
        [WebMethod]
        public void ShoppingCartSet(string userid, string productid, string num, string state, string option, string checkey)
        {
            // Logs every cart argument before the key check.
            CFTool.Logging.WriteLog(string.Format("ShoppingCartSet-{0}-{1}-{2}-{3}-{4}", userid, productid, num, state, option));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // num and state reach CommonApi as strings, so a non-numeric quantity only fails
                // if CommonApi rejects it.
                CFBLL.Page.CommonApi.ShoppingCartSet(userid, productid, num, state, option);
                var objnew = new
                {
                    state = "0"
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        //获取购物车列表
        [WebMethod]
        public void ShoppingCartList(string userid, string pagecurr, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {

                // pagecurr is forwarded unparsed. Paging is done inside CommonApi.
                DataTable dt = CFBLL.Page.CommonApi.ShoppingCartList(userid, pagecurr);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        //订单保存 
        [WebMethod]
        public void OrderInfoSet(string userid, string openid, string option, string orderentity, string items, string checkey)
        {
            // Here the key is checked before logging, so rejected order saves leave no log entry.
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            CFTool.Logging.WriteLog(string.Format("OrderInfoSet-{0}-{1}-{2}-{3}-{4}", userid, openid, option, orderentity, items));
            try
            {
                // Deserialisation of the order JSON. Malformed JSON or a null orderentity throws,
                // and the literal JSON null yields a null object that then fails on the next line.
                // Both end in the catch.
                var orderinfo = (CFBLL.Page.OrderMain)Newtonsoft.Json.JsonConvert.DeserializeObject(orderentity, typeof(CFBLL.Page.OrderMain));
                // When the client sends no order number, one is generated and also used as the
                // delivery number. It is the userid followed by the current UTC file time
                // (100-nanosecond ticks as decimal digits), so user "42" gets "42" followed by
                // that tick count.
                if (string.IsNullOrEmpty(orderinfo.order_sn))
                {
                    string idstr = userid + DateTime.Now.ToFileTimeUtc().ToString();
                    orderinfo.delivery_sn = idstr;
                    orderinfo.order_sn = idstr;
                }
                CFTool.Logging.WriteLog(string.Format("OrderInfoSet-{0}", orderinfo.order_sn));
                // The items JSON is deserialised in the same way. A JSON null here leaves
                // orderitems null, which throws on the Count check below whenever the order name
                // is empty.
                var orderitems = (List<CFBLL.Page.OrderItem>)Newtonsoft.Json.JsonConvert.DeserializeObject(items, typeof(List<CFBLL.Page.OrderItem>));
                // A missing order name is filled from the first item as spuname, "*", spuquantity,
                // for example "Tea*2". With no items the name stays empty.
                if (string.IsNullOrEmpty(orderinfo.name))
                {
                    if (orderitems.Count > 0)
                        orderinfo.name = orderitems[0].spuname + "*" + orderitems[0].spuquantity;
                }

                // The integer returned by CommonApi is passed back to the client unchanged as
                // ispay.
                int isallpay = CFBLL.Page.CommonApi.OrderInfoSet(userid, option, orderinfo, orderitems);
                string wechatpaydata = "";
                // Payment data is requested for every option. The amount is pay_amount converted
                // to decimal, times 100, then rounded by Convert.ToInt32 with ties to even.
                // "12.34" becomes 1234, and "12.345" becomes 1234.5, which rounds to 1234.
                if ("add".Equals(option))
                {
                    wechatpaydata = CFDBTool.Common.WechatPay.getdata(openid, orderinfo.name, orderinfo.name, orderinfo.order_sn, Convert.ToInt32(Convert.ToDecimal(orderinfo.pay_amount) * 100));
                }
                else
                {
                    wechatpaydata = CFDBTool.Common.WechatPay.getdata(openid, orderinfo.name, orderinfo.name, orderinfo.order_sn, Convert.ToInt32(Convert.ToDecimal(orderinfo.pay_amount) * 100));
                }

                // delivery_sn is returned so the client learns a generated order number. It is
                // whatever the deserialised order carried if the client supplied order_sn.
                var objnew = new
                {
                    state = "0",
                    ispay = isallpay,
                    delivery_sn = orderinfo.delivery_sn,
                    data = wechatpaydata
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));

            }
            catch (Exception ex)
            {
                // This method writes the exception message itself rather than the 1002 envelope,
                // so clients see plain text on failure.
                jsonlist = new StringBuilder();
                Context.Response.Write(ex.Message);
            }
        }
        //订单列表
        [WebMethod]
        public void OrderInfoList(string userid, string status, string pagecurr, string key, string checkey)
        {

            // Logging precedes the key check.
            CFTool.Logging.WriteLog(string.Format("OrderInfoList-{0}-{1}-{2}-{3}", userid, status, pagecurr, key));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // status, pagecurr and key filter the list inside CommonApi. Here they are passed
                // through as received.
                DataTable dt = CFBLL.Page.CommonApi.OrderInfoList(userid, status, pagecurr, key);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        //订单状态修改
        [WebMethod]
        public void OrderStateSet(string userid, string option, string orderentity, string checkey)
        {
            // The whole order JSON is logged before the key check.
            CFTool.Logging.WriteLog(string.Format("OrderStateSet-{0}-{1}-{2}", userid, option, orderentity));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {

                // Status changes reuse OrderInfoSet with a null item list. The option string tells
                // CommonApi which change to apply, and the returned integer is discarded.
                var orderinfo = (CFBLL.Page.OrderMain)Newtonsoft.Json.JsonConvert.DeserializeObject(orderentity, typeof(CFBLL.Page.OrderMain));
                CFBLL.Page.CommonApi.OrderInfoSet(userid, option, orderinfo, null);
                var objnew = new
                {
                    state = "0"
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        //获取订单具体
        [WebMethod]
        public void OrderInfoDetail(string userid, string orderid, string checkey)
        {
            // Logged under the OrderInfoList label, not under this method's name.
            CFTool.Logging.WriteLog(string.Format("OrderInfoList-{0}-{1}", userid, orderid));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // Two separate queries: item rows go out as data and the order header as
                // orderdata. An exception in either one discards both.
                DataTable dt = CFBLL.Page.CommonApi.OrderInfoDetail(userid, orderid);
                DataTable dt2 = CFBLL.Page.CommonApi.OrderInfoMain(userid, orderid);
                var objnew = new
                {
                    state = "0",
                    data = dt,
                    orderdata = dt2
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //文章内容
        [WebMethod]
        public void PublicInfoDetail(string userid, string key, string checkey)
        {
            // Logs the user and article key before the key check.
            CFTool.Logging.WriteLog(string.Format("PublicInfoDetail-{0}-{1}", userid, key));
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.PublicInfoDetail(userid, key);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }


        //小程序获取key数据
        [WebMethod]
        public void LoginWechatGet(string loginkey, string checkey)
        {
            // The loginkey is logged before the key check.
            CFTool.Logging.WriteLog("LoginWechatGet-loginkey:" + loginkey);
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // Reads the stored login record for the key. The envelope carries whatever table
                // GetLogin returns, empty or not.
                DataTable dt = CFBLL.Page.CommonApi.GetLogin(loginkey);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //小程序登录
        [WebMethod]
        public void LoginWechat(string loginkey, string username, string head, string checkey)
        {
            // Logs the login key, user name and avatar value on every call.
            CFTool.Logging.WriteLog("LoginWechat-loginkey:" + loginkey + "-username:" + username + "-head:" + head);
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // The literal "wechat" is passed as the login source for every call made through
                // this method.
                DataTable dt = CFBLL.Page.CommonApi.Login(loginkey, username, head, "wechat");

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //同意条款
        [WebMethod]
        public void AgreeSet(string loginkey, string agree, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // The agreement value is stored as received. Success only means no exception was
                // thrown.
                CFBLL.Page.CommonApi.AgreeSet(loginkey, agree);
                var objnew = new
                {
                    state = "0"
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取广告图
        [WebMethod]
        public void GetAdImg(string userid, string type, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // Only the first row's img column is used. An empty table or a null result leaves
                // data as the empty string.
                DataTable dt = CFBLL.Page.CommonApi.GetAdImg(type);
                string outimg = "";
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Every "../.." in the stored path is removed and the rest is appended to a
                    // fixed site base address. For example, "../../upload/a.jpg" contributes
                    // "/upload/a.jpg". A DBNull value converts to an empty string, so only the
                    // base address is written.
                    outimg = "https://www.mallsite.example/" + (dt.Rows[0]["img"]?.ToString() ?? "").Replace("../..", "");
                }

                var objnew = new
                {
                    state = "0",
                    data = outimg
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //保存头像图片
        [WebMethod]
        public void GetHeadImg(string loginkey, string head, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // Saves the base64 image under a name derived from loginkey and returns its path.
                string headoutimg = CFDBTool.Common.ToolCommon.base64ToImg(head, loginkey);

                // The "?v=HHmmss" suffix, for example "?v=140509" at 14:05:09, changes the URL
                // each second. A client that caches by URL then fetches the new image rather than
                // an older copy stored at the same path.
                var objnew = new
                {
                    state = "0",
                    data = headoutimg + "?v=" + DateTime.Now.ToString("HHmmss")
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //获取广告列表
        [WebMethod]
        public void AdList(string userid, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                DataTable dt = CFBLL.Page.CommonApi.AdList(userid);

                var objnew = new
                {
                    state = "0",
                    data = dt
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }

        //领取优惠券
        [WebMethod]
        public void YouhuiquanGet(string userid, string activityid, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // The claim result becomes the state itself, so the client receives CommonApi's
                // code directly. "0" appears only if ActivitySet returns 0.
                int iscan = CFBLL.Page.CommonApi.ActivitySet(userid, activityid);

                var objnew = new
                {
                    state = iscan.ToString()
                };

                Context.Response.Write(JsonHelper.ToJson(objnew));
            }
            catch (Exception ex)
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
            }
        }
        /// <summary>
        /// Exchanges a login code for a session, keeps the session key server-side and returns the
        /// rest of the session JSON to the client.
        /// </summary>
        [WebMethod(Description = "获取OPENID")]
        public void GetCode(string json_code, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            //获取openid方法
            CFTool.Logging.WriteLog(string.Format("GetCode-{0}", json_code));
            try
            {
                HttpWebRequest request;
                // The code is concatenated into the query string of the configured wechat_api
                // endpoint's jscode2session path.
                request = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["wechat_api"] + "/sns/jscode2session?appid=YOUR_APPID&secret=YOUR_APP_SECRET&js_code=" + json_code + "&grant_type=authorization_code");
                request.Method = "GET";
                request.ContentType = "text/html;charset=utf-8"; //内容类型
                string str;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    str = reader.ReadToEnd();
                }
                // Throws if the response is not JSON, and the catch then logs it and writes
                // nothing.
                JObject session = JObject.Parse(str);
                // The session key is cached under the openid for 7200 units so that GetMobile can
                // later decrypt data for the same openid. If openid is present but session_key is
                // missing, the ToString call throws.
                if (session["openid"] != null)
                {
                    CFTool.CacheManager.Insert(session["openid"].ToString(), session["session_key"].ToString(), 2 * 3600);
                }

                // Strips the session_key field, including its trailing comma, before the JSON is
                // logged and sent. For example, {"session_key":"abc","openid":"o1"} becomes
                // {"openid":"o1"}.
                string patternStr = "\"session_key\":\"[^\"]*\",";
                string outjson = System.Text.RegularExpressions.Regex.Replace(str, patternStr, "");
                CFTool.Logging.WriteLog(string.Format("GetCode-{0}", outjson));
                Context.Response.Write(outjson);
            }
            catch (Exception ex)
            {
                // On failure only the message is logged and no body is written, so the client
                // receives an empty response.
                CFTool.Logging.WriteLog(string.Format("GetCode-{0}", ex.Message));
            }

        }

        /// <summary>
        /// Decrypts a phone-number payload using the session key cached by GetCode for the same
        /// openid.
        /// </summary>
        [WebMethod(Description = "电话号码解密")]
        public void GetMobile(String encryptedData, String iv, String openid, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return;
            }
            try
            {
                // If GetCode has not run for this openid, or the cached entry is gone, no usable
                // key is found. The decryption below then fails and the catch writes an empty
                // body.
                string session_key = CFTool.CacheManager.Get(openid)?.ToString() ?? "";
                CFTool.Logging.WriteLog("encryptedData-" + encryptedData);
                CFTool.Logging.WriteLog("iv-" + iv);
                CFTool.Logging.WriteLog("openid-" + openid);

                // AES in CBC mode with PKCS7 padding. The key and IV both arrive base64-encoded,
                // and a length the cipher does not accept throws here.
                RijndaelManaged rijndaelCipher = new RijndaelManaged()
                {
                    Key = Convert.FromBase64String(session_key),
                    IV = Convert.FromBase64String(iv),
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                };

                // Wrong key, IV or ciphertext usually surfaces as a padding error from
                // TransformFinalBlock, which the catch turns into an empty body.
                byte[] encryptedData2 = Convert.FromBase64String(encryptedData);
                byte[] decryptedData = rijndaelCipher.CreateDecryptor().TransformFinalBlock(encryptedData2, 0, encryptedData2.Length);
                // The plaintext is parsed as JSON and only its phoneNumber field is used.
                dynamic json = JToken.Parse(Encoding.Default.GetString(decryptedData));
                string outphone = json.phoneNumber;
                // Writes the bare number with no state envelope. A missing field yields null and
                // an empty write.
                Context.Response.Write(outphone);
            }
            catch (Exception ex)
            {
                CFTool.Logging.WriteLog("mobile-" + ex.Message);
                Context.Response.Write("");
            }
        }

        /// <summary>
        /// Not marked as a web method, so it is not exposed as a service operation. On a bad key it
        /// writes the 1002 body and returns an empty string.
        /// </summary>
        public string GetInfo(string url, string checkey)
        {
            StringBuilder jsonlist = new StringBuilder();
            if (!CheckKey(checkey))
            {
                jsonlist = new StringBuilder();
                jsonlist.Append("{\"state\":\"1002\"}");
                Context.Response.Write(jsonlist.ToString());
                return "";
            }
            String context;
            // Issues a plain GET to the given URL. An invalid URL or a failed request throws to
            // the caller, since this method has no catch.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));//链接 
            using (HttpWebResponse httpWebReponse = (HttpWebResponse)httpWebRequest.GetResponse())//响应   
            using (System.IO.StreamReader srealder = new System.IO.StreamReader(httpWebReponse.GetResponseStream(), Encoding.UTF8))
            {
                context = srealder.ReadToEnd();
            }

            // Returns the response body decoded as UTF-8.
            return context;
        }
        /// <summary>
        /// The accepted key is a fixed prefix followed by the server's local month and day without
        /// zero padding. On March 5 the suffix is "35", and on November 3 it is "113". Clients must
        /// build the key from the same calendar day as the server clock, and the expected value
        /// changes at local midnight.
        /// </summary>
        bool CheckKey(string value)
        {
            // Ordinal, case-sensitive comparison. A null checkey never matches, so it returns
            // false.
            if (("YOUR_CHECK_KEY" + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString()).Equals(value))
            {
                return true;
            }
            return false;
        }
    }
}
