/*
 * Holds sync-delivery state in one lazily created shared instance and persists the current
 * delivery payload as JSON in a zip file in the app cache directory. SaveZipData writes the
 * delivery property to the data.json entry. GetZipData reads that entry back into delivery, which
 * raises change notification through SetProperty. DeleteZipData removes the file, and all three
 * use the same path.
 */
using System.IO;
using System.IO.Compression;
using Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync;
using Newtonsoft.Json;
using Prism.Mvvm;
using Xamarin.Essentials;

namespace SpreaderToolbox.Services.StateServices
{
    public class SyncProcessStateService : BindableBase
    {
        private static SyncProcessStateService _instance;
        public static SyncProcessStateService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SyncProcessStateService();
                }
                return _instance;
            }
        }
        public bool deliveryExists { get; set; }
        public bool DailytimerActive { get; set; }
        private AppDataUpdateDeliveryPayload _delivery;
        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs from the stored one,
        /// so bound views refresh after a restore.
        /// </summary>
        public AppDataUpdateDeliveryPayload delivery { get => _delivery; set => SetProperty(ref _delivery, value); }
        /// <summary>
        /// If the cache file does not exist, delivery keeps its current value.
        /// </summary>
        public void GetZipData()
        {
            string filePath = Path.Combine(FileSystem.CacheDirectory, "downloadcache.zip");
            if (File.Exists(filePath)) {
                using var fileStream = new FileStream(filePath, FileMode.Open);
                using var zip = new ZipArchive(fileStream, ZipArchiveMode.Read);
                using var reader = new StreamReader(zip.GetEntry("data.json").Open());
                var restoredObject = JsonConvert.DeserializeObject<
                AppDataUpdateDeliveryPayload>(reader.ReadToEnd());
                delivery = restoredObject; 
            }
        }
        public void SaveZipData()
        {
            string filePath = Path.Combine(FileSystem.CacheDirectory, "downloadcache.zip");
            // The old file is deleted and a fresh empty one is created, so Update mode opens an
            // empty archive and the result holds only the new data.json entry.
            if (File.Exists(filePath)){
                File.Delete(filePath);
            }
            var fs = File.Create(filePath);
            fs.Close();
            using var fileStream = new FileStream(filePath, FileMode.Open);
            using var zip = new ZipArchive(fileStream, ZipArchiveMode.Update);
            // The using declarations dispose in reverse order at method end: the writer flushes,
            // then the archive writes its directory, then the file stream closes.
            using var writer = new StreamWriter(zip.CreateEntry("data.json").Open());
            var jsonobj = JsonConvert.SerializeObject(delivery);
            writer.WriteLine(jsonobj);
        }
        public void DeleteZipData()
        {
            // Does nothing when the file is absent.
            string filePath = Path.Combine(FileSystem.CacheDirectory, "downloadcache.zip");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}
