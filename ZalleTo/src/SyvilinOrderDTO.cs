using System;

namespace ZalleTo
{
    /// <summary>
    /// An order made through a store; Save sends it to the server.
    /// </summary>
    public class SyvilinOrderDTO
    {
        public string MWemail { get; set; }
        public DateTime OrderDate { get; set; }
        public string OrderDetail { get; set; }
        public string OrderNumber { get; set; }
        public decimal OrderAmount { get; set; }

        public void Save()
        {
            var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.SaveOrder, this, retryonfail:false);
            apiClient.Invoke();
        }
    }
}
