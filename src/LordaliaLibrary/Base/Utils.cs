namespace LordaliaLibrary.Base
{
    /// <summary>
    /// SQL and database helpers. Not static, so that SBase.Utils and StandalonePOS.SBase.Utils can
    /// derive from it and expose its static members under the names the callers use.
    /// </summary>
    public class Utils
    {
    }
}

namespace SBase
{
    /// <summary>
    /// The name that files with <c>using SBase;</c> reach Utils by.
    /// </summary>
    public class Utils : LordaliaLibrary.Base.Utils
    {
    }
}

namespace StandalonePOS.SBase
{
    /// <summary>
    /// Found before the <c>SBase</c> alias, so <c>SBase.Utils.X</c> resolves in the StandalonePOS
    /// namespaces with or without that alias.
    /// </summary>
    public class Utils : LordaliaLibrary.Base.Utils
    {
    }
}
