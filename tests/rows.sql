-- The tests' rows, loaded by ./run.sh test into a fresh database. Each test works on its own members.
insert into Member(id, loginkey, username, head, source, createtime) values
  (1, 'k1', 'Ann', 'a.png', 'wechat', '2026-12-01'), (2, 'k2', 'Bob', 'b.png', 'wechat', '2026-12-01');
insert into ProductType(code, name, img, sort) values ('tea', 'Tea', 't.png', 2), ('cup', 'Cups', 'c.png', 1);
with recursive n(i) as (select 1 union all select i + 1 from n where i < 11)
  insert into Product(name, typecode, propertycode, isindex, pic, price, detail, sort)
  select 'Green tea ' || i, 'tea', 'new', case when i <= 2 then '1' else '0' end, 'p' || i || '.png', '9.90', 'leaf', i from n;
insert into Product(id, name, typecode, propertycode, isindex, pic, price, detail, sort) values
  (100, 'Blue cup', 'cup', 'hot', '1', 'cup.png', '19.00', 'glass', 20);
insert into Activity(id, name, amount, isnewer) values (1, 'Newcomer 5', '5', '1'), (2, 'Winter 10', '10', '0'), (3, 'Newcomer 8', '8', '1');
insert into CouponHistory(id, userid, activityid, usedflag, createtime) values
  (1, 2, 1, '0', '2026-12-01'), (2, 2, 2, '1', '2026-12-01'), (3, 6, 2, '0', '2026-12-01');
insert into Help(id, title, content, sort) values (1, '用户服务协议', 'terms', 2), (2, '隐私政策', 'privacy', 1), (3, 'Paying', 'pay', 3);
insert into PublicInfo(id, title, content, createtime) values (1, 'Opening', 'We are open', '2026-12-01');
insert into Ad(type, img, url, sort) values ('index', '../../img/b.png', '/b', 2), ('index', '../../img/a.png', '/a', 1), ('cart', '../../img/c.png', '/c', 0);
insert into Address(id, userid, name, mobile, provincename, cityname, districtname, detailad, postcode, isdefault) values
  (1, 3, 'Cy', '139', 'Zhejiang', 'Hangzhou', 'Xihu', '1 Lake Road', '310000', '0'),
  (2, 3, 'Cy office', '139', 'Zhejiang', 'Hangzhou', 'Binjiang', '2 River Road', '310051', '1'),
  (3, 2, 'Bob', '137', 'Jiangsu', 'Suzhou', 'Gusu', '3 Canal Road', '215000', '1'),
  (4, 9, 'Di', '135', 'Sichuan', 'Chengdu', 'Wuhou', '4 Hill Road', '610000', '1'),
  (5, 9, 'Di home', '135', 'Sichuan', 'Chengdu', 'Jinjiang', '5 Bridge Road', '610011', '0');
insert into ShoppingCart(userid, productid, num, state, createtime) values (11, 100, 2, '1', '2026-12-01');
insert into OrderMain(id, userid, order_sn, name, status, delete_status, pay_amount, createtime) values
  (1, 4, 'SN-A1', 'Tea*1', '1', '0', '9.90', '2026-12-01'), (2, 4, 'SN-B2', 'Cup*1', '2', '0', '19.00', '2026-12-02'),
  (3, 4, 'SN-C3', 'Tea*3', '2', '1', '29.70', '2026-12-03'), (4, 5, 'SN-D4', 'Tea*2', '1', '0', '19.80', '2026-12-04'),
  (5, 13, 'SN-E5', 'Tea*1', '1', '0', '9.90', '2026-12-05');
insert into OrderItem(orderid, ordersn, spuid, spuname, spuquantity, spuprice) values (2, 'SN-B2', '100', 'Blue cup', '1', '19.00');
