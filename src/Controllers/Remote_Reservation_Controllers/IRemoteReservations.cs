/*
 * Contract for reporting whether a remote reservation system is active, and which type it is.
 */
using Infrastructure.Common.Enums;

namespace StandalonePOS.Controllers.Remote_Reservation_Controllers
{
    public interface IRemoteReservations
    {
        bool IsActive();
        RemoteResTypeEnum SystemType { get; }

    }
}
