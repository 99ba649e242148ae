/*
 * Holds the three form fields that ToolCommon.kuaidi100_query posts.
 */
namespace CFTool.Request
{
    //快递查询请求
    public class QueryTrackReq
    {
        public string customer { get; set; }
        public string sign { get; set; }
        public QueryTrackParam param { get; set; }
    }
}
