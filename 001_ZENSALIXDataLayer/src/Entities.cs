/*
 * Maps three payment tables: StudentFeesPayment and Payment rows share one shape and get their
 * status and gateway reply written in place by the 003 tests' job, while the 002 job adds
 * PaymentTransaction rows holding an order number and its status JSON.
 */
using System;

namespace ZENSALIX_DataLayer
{
    public class StudentFeesPayment
    {
        public int Id { get; set; }
        public string OrderId { get; set; }
        public string OrderStatus { get; set; }
        public string PaymentResponse { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class Payment
    {
        public int Id { get; set; }
        public string OrderId { get; set; }
        public string OrderStatus { get; set; }
        public string PaymentResponse { get; set; }
        public DateTime CreatedDate { get; set; }
    }

    public class PaymentTransaction
    {
        public int Id { get; set; }
        public string OrderNo { get; set; }
        public string StatusJson { get; set; }
        public DateTime Date { get; set; }
    }
}
