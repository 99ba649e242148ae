/*
 * Serves the mini-program's data calls against a SQLite database. Each public method builds one or
 * more SQL statements with positional parameters and hands them to Query, Exec or Insert. Those
 * helpers open their own connection from the "mall" connection string and close it before
 * returning. So multi-step methods such as ActivitySet, ShoppingCartSet and the order "add" path
 * run as separate statements with no shared transaction. List methods page ten rows at a time
 * through Offset. Order writes map OrderMain and OrderItem properties to columns of the same name
 * by reflection, through Row and OrderUpdate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mono.Data.Sqlite;

namespace CFBLL.Page
{
    //小程序接口的数据访问（SQLite），参数依次为 @p0、@p1…
    public static class CommonApi
    {
        static SqliteCommand Command(SqliteConnection conn, string sql, object[] args)
        {
            var cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// Returns a connection that is already open; the caller owns it and disposes it with
        /// using.
        /// </summary>
        static SqliteConnection Open()
        {
            var conn = new SqliteConnection(System.Configuration.ConfigurationManager.ConnectionStrings["mall"].ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Fills and returns a detached DataTable, so its rows stay usable after the connection is
        /// disposed at the end of the using block.
        /// </summary>
        static DataTable Query(string sql, params object[] args)
        {
            using (var conn = Open())
            {
                var dt = new DataTable();
                new SqliteDataAdapter(Command(conn, sql, args)).Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Returns the affected row count, which ShoppingCartSet uses to choose between update and
        /// insert.
        /// </summary>
        static int Exec(string sql, params object[] args)
        {
            using (var conn = Open())
            {
                return Command(conn, sql, args).ExecuteNonQuery();
            }
        }

        static long Insert(string table, Dictionary<string, object> row)
        {
            using (var conn = Open())
            {
                string sql = "insert into " + table + "(" + string.Join(",", row.Keys) + ") values("
                    + string.Join(",", row.Keys.Select((k, i) => "@p" + i)) + "); select last_insert_rowid()";
                return (long)Command(conn, sql, row.Values.ToArray()).ExecuteScalar();
            }
        }

        static Dictionary<string, object> Row(object entity)
        {
            // Maps every public property except id to its value, so inserts leave id for SQLite to
            // assign; property names must match column names.
            return entity.GetType().GetProperties().Where(p => p.Name != "id").ToDictionary(p => p.Name, p => p.GetValue(entity));
        }

        //页码从 1 开始
        static int Offset(string page)
        {
            int index;
            // Ten rows per page: "3" gives 20, while "1", "0", a negative number, empty, null or
            // non-numeric text all give 0, the first page.
            return (int.TryParse(page, out index) && index > 1 ? index - 1 : 0) * 10;
        }

        static string Now()
        {
            // Local server time as text, the format stored in the createtime columns.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static DataTable GetProductTypeList()
        {
            return Query("select * from ProductType order by sort");
        }

        public static DataTable GetProductList(string key, string typecode, string propertycode, string isindex, string pageindex)
        {
            // Each filter is skipped when its argument is null or empty. key matches any substring
            // of name, and the other filters must match exactly; @p4 is the page offset.
            return Query("select * from Product where (ifnull(@p0,'')='' or name like '%'||@p0||'%') and (ifnull(@p1,'')='' or typecode=@p1)"
                + " and (ifnull(@p2,'')='' or propertycode=@p2) and (ifnull(@p3,'')='' or isindex=@p3) order by sort limit 10 offset @p4",
                key, typecode, propertycode, isindex, Offset(pageindex));
        }

        public static DataTable GetProductDetail(string key)
        {
            return Query("select * from Product where id=@p0", key);
        }

        public static DataTable GetYouhuiquanList(string userid, string pageindex)
        {
            return Query("select * from Activity order by id");
        }

        public static DataTable GetYouhuiquanListMy(string userid, string usedflag, string index)
        {
            // Returns the member's coupons with the given usedflag, each joined to its activity's
            // name and amount.
            return Query("select c.*, a.name, a.amount from CouponHistory c join Activity a on a.id=c.activityid"
                + " where c.userid=@p0 and c.usedflag=@p1 order by c.id limit 10 offset @p2", userid, usedflag, Offset(index));
        }

        public static DataTable GetYouhuiquanNewer(string userid, string type)
        {
            // Offers only newcomer activities that this member has no CouponHistory row for.
            return Query("select * from Activity where isnewer='1' and id not in (select activityid from CouponHistory where userid=@p0)", userid);
        }

        //0 领取成功，1 已领取，2 没有此优惠券
        public static int ActivitySet(string userid, string activityid)
        {
            // Checks run in this order: an unknown activity answers 2 before any history is looked
            // at, and one already taken answers 1 without inserting again.
            if (Query("select id from Activity where id=@p0", activityid).Rows.Count == 0)
            {
                return 2;
            }
            if (Query("select id from CouponHistory where userid=@p0 and activityid=@p1", userid, activityid).Rows.Count > 0)
            {
                return 1;
            }
            // A new coupon starts unused (usedflag '0').
            Exec("insert into CouponHistory(userid, activityid, usedflag, createtime) values(@p0, @p1, '0', @p2)", userid, activityid, Now());
            return 0;
        }

        public static DataTable GetHelpList(string userid)
        {
            return Query("select id, title from Help order by sort");
        }

        public static DataTable GetHelpInfo(string userid, string id)
        {
            return Query("select * from Help where id=@p0", id);
        }

        public static DataTable GetHelpInfoBaseTitle(string userid, string title)
        {
            return Query("select * from Help where title=@p0", title);
        }

        public static DataTable PublicInfoDetail(string userid, string key)
        {
            return Query("select * from PublicInfo where id=@p0", key);
        }

        public static DataTable GetAdImg(string type)
        {
            return Query("select * from Ad where type=@p0 order by sort", type);
        }

        public static DataTable AdList(string userid)
        {
            return Query("select * from Ad order by sort");
        }

        public static DataTable Login(string loginkey, string username, string head, string source)
        {
            // Upsert on loginkey: the first login inserts the member with source and createtime,
            // and later logins only refresh username and head, keeping id, source and createtime.
            // SQLite's on conflict clause needs a unique index or constraint on loginkey.
            Exec("insert into Member(loginkey, username, head, source, createtime) values(@p0, @p1, @p2, @p3, @p4)"
                + " on conflict(loginkey) do update set username=excluded.username, head=excluded.head", loginkey, username, head, source, Now());
            // Reads the stored row back, so the caller gets the member whether it was inserted or
            // updated.
            return GetLogin(loginkey);
        }

        public static DataTable GetLogin(string loginkey)
        {
            return Query("select * from Member where loginkey=@p0", loginkey);
        }

        public static void AgreeSet(string loginkey, string agree)
        {
            // loginkey is @p0 and agree is @p1, the reverse of the argument names' order in the
            // SQL text.
            Exec("update Member set agree=@p1 where loginkey=@p0", loginkey, agree);
        }

        public static DataTable GetAddressList(string userid)
        {
            // The default address (isdefault '1') sorts first.
            return Query("select * from Address where userid=@p0 order by isdefault desc, id", userid);
        }

        public static DataTable GetAddressInfo(string userid, string id)
        {
            return Query("select * from Address where userid=@p0 and id=@p1", userid, id);
        }

        public static void AddressSet(string userid, string id, string name, string mobile, string provincename, string cityname,
            string districtname, string detailad, string postcode, string option)
        {
            // "add" still passes id as @p1 so the other fields keep the same @p2…@p8 positions as
            // in the update below. The insert ignores @p1 and SQLite assigns the id. New addresses
            // start as not default.
            if ("add".Equals(option))
            {
                Exec("insert into Address(userid, name, mobile, provincename, cityname, districtname, detailad, postcode, isdefault)"
                    + " values(@p0, @p2, @p3, @p4, @p5, @p6, @p7, @p8, '0')", userid, id, name, mobile, provincename, cityname, districtname, detailad, postcode);
            }
            else if ("delete".Equals(option))
            {
                // Delete and update both match on userid as well as id, so only rows belonging to
                // that member are affected.
                Exec("delete from Address where userid=@p0 and id=@p1", userid, id);
            }
            else
            {
                // Any option other than "add" or "delete" is treated as an edit.
                Exec("update Address set name=@p2, mobile=@p3, provincename=@p4, cityname=@p5, districtname=@p6, detailad=@p7, postcode=@p8"
                    + " where userid=@p0 and id=@p1", userid, id, name, mobile, provincename, cityname, districtname, detailad, postcode);
            }
        }

        public static void AddressDefaultSet(string userid, string id)
        {
            // One statement sets '1' on the chosen address and '0' on every other address of this
            // member. If id is not one of theirs, all of them end up '0'. Other members' rows are
            // untouched.
            Exec("update Address set isdefault=case when id=@p1 then '1' else '0' end where userid=@p0", userid, id);
        }

        public static void ShoppingCartSet(string userid, string productid, string num, string state, string option)
        {
            if ("add".Equals(option))
            {
                // Adding first tries to raise the quantity of an existing line; SQLite converts
                // the bound text num in the addition, so adding "2" and then "3" gives 5. Only
                // when no line matched (0 rows) is a new line inserted with the given num and
                // state.
                if (Exec("update ShoppingCart set num=num+@p2 where userid=@p0 and productid=@p1", userid, productid, num) == 0)
                {
                    Exec("insert into ShoppingCart(userid, productid, num, state, createtime) values(@p0, @p1, @p2, @p3, @p4)",
                        userid, productid, num, state, Now());
                }
            }
            else if ("delete".Equals(option))
            {
                Exec("delete from ShoppingCart where userid=@p0 and productid=@p1", userid, productid);
            }
            else
            {
                // Other options overwrite num and state rather than adding to them.
                Exec("update ShoppingCart set num=@p2, state=@p3 where userid=@p0 and productid=@p1", userid, productid, num, state);
            }
        }

        public static DataTable ShoppingCartList(string userid, string pagecurr)
        {
            // Each cart line comes with the product's name, pic and price.
            return Query("select c.*, p.name, p.pic, p.price from ShoppingCart c join Product p on p.id=c.productid"
                + " where c.userid=@p0 order by c.id limit 10 offset @p1", userid, Offset(pagecurr));
        }

        //add：保存订单及明细，应付 0 元的订单直接为已支付并返回 1；其他：修改该会员的订单
        public static int OrderInfoSet(string userid, string option, OrderMain order, List<OrderItem> items)
        {
            // Any option other than "add" edits an existing order of this member through
            // OrderUpdate and returns 0.
            if (!"add".Equals(option))
            {
                OrderUpdate(userid, order);
                return 0;
            }
            // A pay_amount of 0 makes the order paid ("2") at once; otherwise it waits for payment
            // ("1").
            order.status = Convert.ToDecimal(order.pay_amount) == 0 ? "2" : "1";
            var row = Row(order);
            // userid and createtime are set after Row, so these values win over anything the
            // entity carried.
            row["userid"] = userid;
            row["createtime"] = Now();
            // Insert returns the new order id, which each item below stores along with the order
            // number to link it to this order.
            long orderid = Insert("OrderMain", row);
            foreach (var item in items ?? new List<OrderItem>())
            {
                item.orderid = (int)orderid;
                item.ordersn = order.order_sn;
                Insert("OrderItem", Row(item));
            }
            // A coupon id above 0 marks that CouponHistory row used; 0 or less means no coupon.
            if (order.couponid > 0)
            {
                Exec("update CouponHistory set usedflag='1' where id=@p0", order.couponid);
            }
            // 1 tells the caller that the order needs no payment.
            return order.status == "2" ? 1 : 0;
        }

        //支付通知：按订单号修改，不限会员
        public static void OrderInfoSet(OrderMain order)
        {
            // A null userid makes "@p1 is null" true, so the update matches on the order number
            // alone.
            OrderUpdate(null, order);
        }

        //设置订单中不为 null 的字符串字段
        static void OrderUpdate(string userid, OrderMain order)
        {
            // Only string properties that have a value are written, so a caller sends just the
            // fields to change.
            var fields = typeof(OrderMain).GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(order) != null).ToList();
            // Placeholders for the set fields start at @p2 because @p0 and @p1 hold order_sn and
            // userid. If only status and delete_status are non-null, they take @p2 and @p3 in the
            // order reflection lists them.
            Exec("update OrderMain set " + string.Join(", ", fields.Select((p, i) => p.Name + "=@p" + (i + 2)))
                + " where order_sn=@p0 and (@p1 is null or userid=@p1)",
                new object[] { order.order_sn, userid }.Concat(fields.Select(p => p.GetValue(order))).ToArray());
        }

        public static DataTable OrderInfoList(string userid, string status, string pagecurr, string key)
        {
            // Orders with delete_status '1' are hidden. An empty status or key means no filter,
            // and key matches part of either the order number or the name. Newest orders (highest
            // id) come first.
            return Query("select * from OrderMain where userid=@p0 and ifnull(delete_status,'')<>'1' and (ifnull(@p1,'')='' or status=@p1)"
                + " and (ifnull(@p2,'')='' or order_sn like '%'||@p2||'%' or name like '%'||@p2||'%') order by id desc limit 10 offset @p3",
                userid, status, key, Offset(pagecurr));
        }

        public static DataTable OrderInfoMain(string userid, string orderid)
        {
            // Looks the order up together with userid, so another member's order id returns no
            // rows.
            return Query("select * from OrderMain where userid=@p0 and id=@p1", userid, orderid);
        }

        public static DataTable OrderInfoDetail(string userid, string orderid)
        {
            // The join to OrderMain limits items to orders owned by userid.
            return Query("select i.* from OrderItem i join OrderMain o on o.id=i.orderid where o.userid=@p0 and o.id=@p1", userid, orderid);
        }
    }
}
