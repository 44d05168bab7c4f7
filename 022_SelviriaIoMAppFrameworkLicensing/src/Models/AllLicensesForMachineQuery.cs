/*
 * Query object asking for every license of one machine, carrying that machine as its only subject.
 */
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Models
{
  [ExcludeFromCodeCoverage]
  internal sealed class AllLicensesForMachineQuery : ILicenseQuery
  {
    public AllLicensesForMachineQuery (MachineInfo subject)
    {
      Subject = subject;
    }

    public MachineInfo Subject
    {
      get;
    }
  }
}
