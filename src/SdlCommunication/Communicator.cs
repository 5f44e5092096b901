using System;

namespace SdlCommunication.Hardware
{
    /// <summary>
    /// A scope around hardware communication; the code only opens and disposes it.
    /// </summary>
    public partial class Communicator : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
