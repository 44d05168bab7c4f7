/*
 * Licensable terminal identified by a machine number and a terminal code, both stored in its
 * specifier dictionary and read back by the matching properties.
 */
using Selviria.IoM.AppFramework.Licensing.Models;
using Selviria.IoM.AppFramework.Licensing.Sources;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  [ExcludeFromCodeCoverage]
  public sealed class TerminalInfo : ILicensable
  {

    public TerminalInfo (string machineNumber, string terminalCode)
    {
      Specifiers = new Dictionary<LicenseSpecifier, string>
      {
        [LicenseSpecifier.MACHINE_NUMBER] = machineNumber,
        [LicenseSpecifier.TERMINAL_CODE] = terminalCode
      };
    }


    public string MachineNumber => Specifiers[LicenseSpecifier.MACHINE_NUMBER];


    public string TerminalCode => Specifiers[LicenseSpecifier.TERMINAL_CODE];


    public IReadOnlyDictionary<LicenseSpecifier, string> Specifiers
    {
      get;
    }


    /// <summary>
    /// Joins with one space, so machine "M1" and terminal "T7" give "M1 T7"; a null part becomes
    /// empty text.
    /// </summary>
    public override string ToString () => MachineNumber + " " + TerminalCode;
  }
}
