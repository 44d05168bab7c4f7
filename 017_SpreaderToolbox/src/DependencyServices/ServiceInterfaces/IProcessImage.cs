/*
 * Processes an image payload asynchronously into a processed payload.
 */
using System.Threading.Tasks;
using SpreaderToolbox.Models.Intern.EasyCheckModels;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface IProcessImage
    {
        Task<ProcessedImagePayload> Process(ImagePayload image);
    }
}
