/*
 * Holds the carrier code and waybill number for an express query; ToString gives their JSON, which
 * is sent as the form field param.
 */
using Newtonsoft.Json;

namespace CFTool.Request
{
    //快递查询参数
    public class QueryTrackParam
    {
        public string com { get; set; }
        public string num { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
