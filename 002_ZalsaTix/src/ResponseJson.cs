namespace ZalsaTix
{
    /// <summary>
    /// The gateway's reply envelope around the encrypted status.
    /// </summary>
    public class ResponseJson
    {
        public string enc_response { get; set; }
    }
}
