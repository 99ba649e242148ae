create table Member(id integer primary key autoincrement, loginkey text unique, username text, head text, source text, agree text, createtime text);
create table ProductType(id integer primary key autoincrement, code text, name text, img text, sort integer);
create table Product(id integer primary key autoincrement, name text, typecode text, propertycode text, isindex text, pic text, price text, detail text, sort integer);
create table Activity(id integer primary key autoincrement, name text, amount text, isnewer text);
create table CouponHistory(id integer primary key autoincrement, userid integer, activityid integer, usedflag text, createtime text);
create table Help(id integer primary key autoincrement, title text, content text, sort integer);
create table PublicInfo(id integer primary key autoincrement, title text, content text, createtime text);
create table Address(id integer primary key autoincrement, userid integer, name text, mobile text, provincename text, cityname text,
  districtname text, detailad text, postcode text, isdefault text);
create table ShoppingCart(id integer primary key autoincrement, userid integer, productid integer, num integer, state text, createtime text);
create table OrderMain(id integer primary key autoincrement, userid integer, createtime text, order_sn text, couponid integer,
  total_amount text, pay_amount text, pay_type text, delivery_company text, delivery_sn text, receiver_name text, receiver_phone text,
  receiver_post_code text, receiver_province text, receiver_city text, receiver_region text, receiver_detail_address text, note text,
  status text, confirm_status text, delete_status text, use_integration text, payment_time text, delivery_time text, receive_time text, name text);
create table OrderItem(id integer primary key autoincrement, orderid integer, ordersn text, spuid text, spuname text, spupic text,
  spucategory text, spuquantity text, spuprice text, createtime text);
create table Ad(id integer primary key autoincrement, type text, img text, url text, sort integer);
