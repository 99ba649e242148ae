using System.Web;
using Newtonsoft.Json;

namespace CFBLL.Page {
	/// <summary>
	/// 订单明细表
	/// </summary>
	public class OrderItem {
		/// <summary>
		/// 编号
		/// </summary>
		public int id { get; set; }
		/// <summary>
		/// 订单编号
		/// </summary>
		public int orderid { get; set; }
		/// <summary>
		/// 订单号
		/// </summary>
		public string ordersn { get; set; }
		/// <summary>
		/// SPU编号
		/// </summary>
		public string spuid { get; set; }
		/// <summary>
		/// SPU名称
		/// </summary>
		public string spuname { get; set; }
		/// <summary>
		/// SPU图片
		/// </summary>
		public string spupic { get; set; }
		/// <summary>
		/// SPU类别
		/// </summary>
		public string spucategory { get; set; }
		/// <summary>
		/// SPU数量
		/// </summary>
		public string spuquantity { get; set; }
		/// <summary>
		/// SPU单价
		/// </summary>
		public string spuprice { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public string createtime { get; set; }
	}
	/// <summary>
	/// 订单主表
	/// </summary>
	public class OrderMain {
		/// <summary>
		/// 编号
		/// </summary>
		public int id { get; set; }
		/// <summary>
		/// 订单号
		/// </summary>
		public string order_sn { get; set; }
		/// <summary>
		/// CouponHistory的id
		/// </summary>
		public int couponid { get; set; }
		/// <summary>
		/// 订单总金额
		/// </summary>
		public string total_amount { get; set; }
		/// <summary>
		/// 应付金额（实际支付金额）
		/// </summary>
		public string pay_amount { get; set; }
		/// <summary>
		/// 支付方式
		/// </summary>
		public string pay_type { get; set; }
		/// <summary>
		/// 物流公司
		/// </summary>
		public string delivery_company { get; set; }
		/// <summary>
		/// 物流单号
		/// </summary>
		public string delivery_sn { get; set; }
		/// <summary>
		/// 收货人姓名
		/// </summary>
		public string receiver_name { get; set; }
		/// <summary>
		/// 收货人电话
		/// </summary>
		public string receiver_phone { get; set; }
		/// <summary>
		/// 收货人邮编
		/// </summary>
		public string receiver_post_code { get; set; }
		/// <summary>
		/// 省份/直辖市
		/// </summary>
		public string receiver_province { get; set; }
		/// <summary>
		/// 城市
		/// </summary>
		public string receiver_city { get; set; }
		/// <summary>
		/// 区
		/// </summary>
		public string receiver_region { get; set; }
		/// <summary>
		/// 详细地址
		/// </summary>
		public string receiver_detail_address { get; set; }
		/// <summary>
		/// 订单备注
		/// </summary>
		public string note { get; set; }
		/// <summary>
		/// 订单状态
		/// </summary>
		public string status { get; set; }
		/// <summary>
		/// 确认收货状态
		/// </summary>
		public string confirm_status { get; set; }
		/// <summary>
		/// 删除状态
		/// </summary>
		public string delete_status { get; set; }
		/// <summary>
		/// 使用的积分
		/// </summary>
		public string use_integration { get; set; }
		/// <summary>
		/// 支付时间
		/// </summary>
		public string payment_time { get; set; }
		/// <summary>
		/// 发货时间
		/// </summary>
		public string delivery_time { get; set; }
		/// <summary>
		/// 确认收货时间
		/// </summary>
		public string receive_time { get; set; }
		/// <summary>
		/// 订单名称
		/// </summary>
		public string name { get; set; }
	}
}
