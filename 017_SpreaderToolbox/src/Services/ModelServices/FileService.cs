/*
 * Caches images in a local file repository keyed by id and moves them to and from a remote file
 * storage service. Material images are stored under their own id, and are downloaded at 386x300
 * first when no stream is given. Easy images are stored under an "easy/" name and later uploaded
 * by SyncEasyImage, which deletes each local copy once its upload succeeds. Store calls share one
 * lock and LoadMaterialImage's file read takes another.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using SpreaderToolbox.DependencyServices.RepositoryInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Rest.ChildRest;
using SpreaderToolbox.Models.Intern;

namespace SpreaderToolbox.Services.ModelServices
{
    public class FileService : IFileService
    {
        private readonly FileStorageRestService fileStorageRestService;
        private readonly IFileRepository<FileStoreInfo> fileRepository;
        private readonly object _getLockObj = new object();
        private readonly object _setLockObj = new object();

        public FileService(IFileStorageRestService fileStorageRestService,
            IFileRepository<FileStoreInfo> fileRepository)
        {
            // The field holds the concrete type; `as` gives null for any other implementation of
            // the interface.
            this.fileStorageRestService = fileStorageRestService as FileStorageRestService;
            this.fileRepository = fileRepository;
        }

        public async Task<byte[]> GetSizedImageFromRemote(string id, int width, int height)
        {
            byte[] data = await fileStorageRestService.GetImageFromSystem(id, width, height).ConfigureAwait(true);

            // An empty download is turned into null, so callers test a single value for "no
            // image".
            if (data != null && data.Length > 0)
            {
                return data;
            }
            return null;
        }
        public async void StoreMaterialImage(string id, Stream payload = null)
        {
            if (payload == null)
            {
                // With no stream, the image is fetched at 386x300; if that gives nothing, nothing
                // is stored.
                byte[] data = await fileStorageRestService.GetImageFromSystem(id, 386, 300).ConfigureAwait(true);
                if (data != null && data.Length > 0)
                {
                    payload = new MemoryStream(data);
                    lock (_setLockObj)
                    {
                        StoreOrUpdate(id, id, payload);
                    }
                }
            }
            else
            {
                lock (_setLockObj)
                {
                    StoreOrUpdate(id, id, payload);
                }

            }
        }

        public byte[] LoadMaterialImage(string id)
        {
            // The id match ignores case, and the record found supplies the storage id used to read
            // the file data.
            Expression<Func<FileStoreInfo, bool>> query = fs => fs.id.Equals(id, StringComparison.OrdinalIgnoreCase);
            var setting = fileRepository.GetOneById(query);
            string liteDBId = "";
            if (setting != null)
            {
                liteDBId = setting.liteDBId;
            }
            else
            {
                // A missing record gives an empty array, while a record whose file data is missing
                // gives null below.
                return new byte[0];
            }
            MemoryStream data = new MemoryStream();
            lock (_getLockObj)
            {
                data = fileRepository.GetFileData(liteDBId);
            }
            if (data == null)
            {
                return null;
            }
            return data.ToArray();
        }

        public void StoreEasyImage(string id, Stream payload)
        {
            lock (_setLockObj)
            {
                StoreOrUpdate(id, "easy/" + id, payload);
            }
        }

        public async void SyncEasyImage()
        {
            // This matches every storage id containing "easy", including the "easy/" names written
            // by StoreEasyImage.
            Expression<Func<FileStoreInfo, bool>> query = fs => fs.liteDBId.Contains("easy");
            var images = fileRepository.Find(query);
            foreach (var info in images)
            {
                // The id is the part after the last slash, e.g. "easy/42" gives "42".
                string orginalId = info.liteDBId.Split('/').Last();
                MemoryStream data = fileRepository.GetFileData(info.liteDBId);
                // The local file and record are removed only after a successful push, so failed
                // images stay for a later sync.
                if (await fileStorageRestService.PushEasycheckImgageOnRemote(data, orginalId))
                {
                    fileRepository.DeleteFile(info.liteDBId);
                    Expression<Func<FileStoreInfo, bool>> deleteQuery = fsi => fsi.id.Equals(info.id, StringComparison.OrdinalIgnoreCase);
                    fileRepository.Delete(deleteQuery);
                }
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Stores a new file when no record has this id (ignoring case), otherwise updates it;
        /// callers hold _setLockObj so another store can't slip between the check and the write.
        /// </summary>
        private void StoreOrUpdate(string id, string name, Stream payload)
        {
            Expression<Func<FileStoreInfo, bool>> query = f => f.id.Equals(id, StringComparison.OrdinalIgnoreCase);
            if (fileRepository.GetOneById(query) == null)
            {
                fileRepository.StoreFile(id, name, payload);
            }
            else
            {
                fileRepository.UpdateFile(id, name, payload);
            }
        }
    }
}
