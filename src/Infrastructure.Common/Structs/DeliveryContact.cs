namespace Infrastructure.Common.Structs
{
    /// <summary>
    /// The contact a delivery goes to.
    /// </summary>
    public class DeliveryContact
    {
    }
}
