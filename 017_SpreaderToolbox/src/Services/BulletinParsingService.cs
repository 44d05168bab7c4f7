using System.Collections.Generic;
using System.Linq;
using Selviria.IoM.UIFramework.ViewModels;

// Part of the UI framework's service set (its callers look for it there); written here from the
// callers, as the UI framework does not hold it.
namespace Selviria.IoM.UIFramework.Services
{
    /// <summary>
    /// Turns a text of points (each starting with the separator) into bulletins.
    /// </summary>
    public interface IBulletinParsingService
    {
        IList<BulletinViewModel> Parse(string text, char separator, string sign);
    }

    public class BulletinParsingService : IBulletinParsingService
    {
        /// <summary>
        /// Text before the first separator, and empty points, are left out.
        /// </summary>
        public IList<BulletinViewModel> Parse(string text, char separator, string sign)
        {
            return (text ?? string.Empty).Split(separator)
                .Skip(1)
                .Select(point => string.Join(" ", point.Split(new[] { ' ', '\n', '\r', '\t' }, System.StringSplitOptions.RemoveEmptyEntries)))
                .Where(point => point.Length > 0)
                .Select(point => new BulletinViewModel(point, sign))
                .ToList();
        }
    }
}
