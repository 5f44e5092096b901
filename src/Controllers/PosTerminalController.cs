/*
 * Declares an empty PosTerminalController class in StandalonePOS.Controllers, with no fields,
 * methods or state.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using System.Data.Common;
using SdlUtils;
using Infrastructure.Common.Models;
using Infrastructure.Common.Enums;
using Logging;
using StandalonePOS.Models;
using AutoMapper;

namespace StandalonePOS.Controllers
{
    public class PosTerminalController
    {

    }
}
