namespace ZENSALIX_Models.UtilityModel
{
    /// <summary>
    /// The decrypted status reply of the payment gateway, as far as 003 reads it.
    /// </summary>
    public class OrderStatus
    {
        public string order_status { get; set; }
    }
}
