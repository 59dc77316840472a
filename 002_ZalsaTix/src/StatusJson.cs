namespace ZalsaTix
{
    /// <summary>
    /// The decrypted order status, with the gateway's field names.
    /// </summary>
    public class StatusJson
    {
        public string Order_No { get; set; }
        public string Order_Status { get; set; }
    }
}
