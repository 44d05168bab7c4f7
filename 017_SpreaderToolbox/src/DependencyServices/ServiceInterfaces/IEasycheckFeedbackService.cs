/*
 * Contract for asynchronously submitting one Feedback object; the returned Task carries no result.
 */
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern.EasyCheckModels;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IEasycheckFeedbackService
    {
        Task SendFeedback(Feedback feedback);
    }
}
