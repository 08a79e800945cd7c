using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Payment type service
    /// </summary>
    public interface IPaymentService
    {
        /// <summary>
        /// Payment type whose payment system key contains the key
        /// </summary>
        IPaymentType GetPayment(string paymentKey);
    }
}
