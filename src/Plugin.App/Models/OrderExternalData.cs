using System;
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Request to add or remove order external data
    /// </summary>
    public class OrderExternalData
    {
        public Guid OrderId { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Boxed value; for a tip it is the decimal amount.
        /// </summary>
        public object ExternalData { get; set; }

        public ExternalDataOperation Operation { get; set; }
    }
}
