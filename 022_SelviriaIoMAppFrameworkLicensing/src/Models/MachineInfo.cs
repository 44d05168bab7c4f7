/*
 * Licensable machine identified by its machine number alone, stored as the single MACHINE_NUMBER
 * entry of its specifier dictionary; the property and ToString read that entry back.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  [ExcludeFromCodeCoverage]
  public sealed class MachineInfo : ILicensable
  {

    public MachineInfo (string machineNumber)
    {
      Specifiers = new Dictionary<LicenseSpecifier, string>
      {
        [LicenseSpecifier.MACHINE_NUMBER] = machineNumber
      };
    }


    public string MachineNumber => Specifiers[LicenseSpecifier.MACHINE_NUMBER];


    public IReadOnlyDictionary<LicenseSpecifier, string> Specifiers
    {
      get;
    }


    public override string ToString () => MachineNumber;
  }
}
