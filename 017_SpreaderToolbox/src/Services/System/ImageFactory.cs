/*
 * Resolves images for the UI from embedded resources, covering machine pictures and country flags.
 * It also loads material images, first from local storage through the file service and otherwise
 * from a remote source, then stores what the remote returns. LoadMaterialImageAsync ties these
 * loaders together. A static list of ids being fetched makes concurrent requests for the same id
 * wait for the first fetch instead of downloading again. Load failures are logged and become empty
 * byte arrays, which lead to the fallback image.
 */
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.ViewModels;
using SkiaSharp;
using Xamarin.Forms;
using System.Collections.Generic;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.Services.System
{
    public class ImageFactory : IImageFactory

    { 

        private readonly IFileService _fileService;
        private readonly ILogger _logger;
        /// <summary>
        /// Chooses in GetImageSource between the normal resource image and its "_small" variant.
        /// </summary>
        public enum ImageSize
        {
            IMGSMALL = 0,
            IMGNORMAL = 1
        }
        private const string IMAGEEXT = ".png";
        private const string RESOURCEPATH = "SpreaderToolbox.Resources.Streuer.";

        /// <summary>
        /// Ids whose remote download is in progress; static, so every instance shares it, and
        /// replaced by an empty list each time an instance is constructed.
        /// </summary>
        private static List<string> _processList;

        public ImageFactory(IFileService fileService, ILoggerFactory loggerFactory)
        {
            _fileService = fileService;
            _logger = loggerFactory.CreateLogger<ImageFactory>(this);
            _processList = new List<string>();
        }

        public ImageSource GetImageSource(string machineType, ImageSize imgSize)
        {
            if (imgSize == ImageSize.IMGSMALL)
            {
                // Example: machine type "AB-12 X" resolves to
                // SpreaderToolbox.Resources.Streuer.ab12x_small.png.
                return ImageSource.FromResource(RESOURCEPATH + GetImgName(machineType) + "_small.png");
            }
            return ImageSource.FromResource(RESOURCEPATH + GetImgName(machineType) + IMAGEEXT);
        }

        public ImageSource GetImageSourceCountry(string country)
        {
            if (country == SpreaderToolbox.Helper.CountryCodeMap.CUSTOM_INTERNATIONAL_CODE)
                return ImageSource.FromResource("SpreaderToolbox.Resources.Icons.ic_flags_ii.png");
           

            // Underscores are removed from the code, so "_de" resolves to
            // SpreaderToolbox.Resources.Countries.de.png.
            return ImageSource.FromResource("SpreaderToolbox.Resources.Countries."+ country.Replace("_", string.Empty) + IMAGEEXT);
        }

        public string GetImgName(string machineType)
        {
            // Strips underscores, hyphens and spaces and lowercases with the current culture, so
            // resource file names must be stored in that form.
            return machineType.Replace("_", string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty).ToLower(CultureInfo.CurrentCulture);            
        }

        public void StoreFileInDb(byte[] fileData, string mongoId)
        {
            try
            {
                // A null byte array is passed on as a null stream rather than wrapped.
                _fileService.StoreMaterialImage(mongoId, fileData == null ? null : new MemoryStream(fileData));
            }
            catch (Exception e)
            {
                _logger.LogError($"Error : {DateTime.Now} || Error occured in StoreFileInDb, StoreFileInDb || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
            }
        }

        public byte[] LoadImageFromDb(string imageId)
        {
            try
            {
                return _fileService.LoadMaterialImage(imageId);
            }
            catch (Exception e)
            {
                _logger.LogError($"Error : {DateTime.Now} || Error occured in StoreFileInDb, StoreFileInDb || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
                return new byte[] { };
            }
        }

        public async Task<byte[]> LoadImageAsync(string id)
        {
            try
            {
                // Requests the image with the sizes 386 and 300 from the remote source; an
                // exception yields an empty array, not null.
                return await _fileService.GetSizedImageFromRemote(id, 386, 300).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError($"Error : {DateTime.Now} || Error occured in LoadImageAsync, SearchPageViewModel || Error-Message: {e.Message} || Stacktrace: {e.StackTrace}");
                return new byte[] { };
            }
        }

        public async Task<ImageSource> LoadMaterialImageAsync(string id, ImageSource fallbackImageSource = null)
        {
            // The logo resource is used whenever the caller gives no fallback.
            fallbackImageSource ??= ImageSource.FromResource("SpreaderToolbox.Resources.Icons.easymix_logo.png");

            // Dieser Blocks erstellt eine Prozesskette, damit nur ein Bild pro Material zurückgeführt wird.
            if (id == null)
            {
                return fallbackImageSource;
            }

            // Polls every 100 ms while another call is downloading this id, so the result that
            // call stored is read below instead of starting a second download.
            while (_processList.Contains(id))
            {
                await Task.Delay(100);
            }

            var materialImageStream = LoadImageFromDb(id);
            // Only a missing or empty stored image triggers the remote fetch, and the id stays
            // listed during the fetch so concurrent callers wait.
            if (materialImageStream == null || !materialImageStream.Any())
            {
                _processList.Add(id);
                var msi = await LoadImageAsync(id);
                if (msi != null && msi.Any())
                {
                    // Stores the downloaded bytes so later calls find them locally.
                    StoreFileInDb(msi, id);
                    _processList.Remove(id);
                    return ImageSource.FromStream(() => new MemoryStream(msi));
                }
                // The download gave nothing, so the id is released and the method falls through to
                // the fallback, since the stored array is still empty.
                _processList.Remove(id);
            }

            if (materialImageStream != null && materialImageStream.Length > 0)
            {
                // Each time the source opens its stream, a new MemoryStream is built over the same
                // bytes, so the image can be read more than once.
                return ImageSource.FromStream(() => new MemoryStream(materialImageStream)) ?? fallbackImageSource;
            }
            return fallbackImageSource;
        }
    }
}
