/*
 * Asynchronously supplies the Uri of the license management page.
 */
using System;
using System.Threading.Tasks;

namespace SpreaderToolbox.Services.Licenses
{
    public interface ILicensesManagementService
    {
        Task<Uri> GetLicenseManagementUrl();
    }
}
