/*
 * Stores binary files in the LiteDB file storage of the repository's connection under the
 * "$/storage/" prefix, and records a FileStoreInfo entry linking the caller's id to that storage
 * id. Writes and deletes catch every exception, send a crash report and log the message instead of
 * throwing. Reads log failures and return null or zero. Each operation calls GetConnection from
 * the base repository and uses null-conditional access, so with no connection the storage calls
 * are skipped silently.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.RepositoryInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Synchronization.Data;
using Selviria.IoM.AppFramework.Core.Logging;

namespace SpreaderToolbox.Services.Database
{
    public class FileRepository : Repository<FileStoreInfo>, IFileRepository<FileStoreInfo>
    {
        private readonly ILogger logger;
        private readonly IReportService reportService;        

        public FileRepository(ILoggerFactory loggerFactory, IDatabaseRegistry databaseRegistry, IReportService reportService) : base(loggerFactory, databaseRegistry, reportService)
        {
            logger = loggerFactory.CreateLogger(this);
            this.reportService = reportService;          
        }

        /// <summary>
        /// The storage id is "$/storage/" plus fileName, so "a.pdf" is stored as "$/storage/a.pdf".
        /// That same string becomes liteDBId in the record.
        /// </summary>
        public void StoreFile(string mongoId, string fileName, Stream fileData)
        {
            var connection = GetConnection();
            try
            {
                connection?.FileStorage?.Upload("$/storage/" + fileName, fileName, fileData);

                var fileStoreInfo = new FileStoreInfo
                {
                    createdAt = DateTime.Now,
                    liteDBId = "$/storage/" + fileName,
                    id = mongoId
                };

                // Insert runs only if the upload did not throw. A failed upload therefore leaves
                // no record behind.
                Insert(fileStoreInfo);
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                logger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Deletes the old stored file first, then uploads the new content, then updates the record
        /// with id mongoId. If any step throws, the later steps are skipped and the exception is
        /// only reported and logged.
        /// </summary>
        public void UpdateFile(string mongoId, string fileName, Stream fileData)
        {
            var connection = GetConnection();
            try
            {
                var fileStoreInfo = new FileStoreInfo
                {
                    createdAt = DateTime.Now,
                    liteDBId = "$/storage/" + fileName,
                    id = mongoId
                };

                DeleteFile(fileName);

                connection?.FileStorage?.Upload("$/storage/" + fileName, fileName, fileData);

                Update(fileStoreInfo);
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                logger.LogError(ex.Message);
            }

        }

        /// <summary>
        /// Copies the whole stored file into a new MemoryStream. If no file matches fileId, or
        /// there is no connection, the stream comes back empty rather than null. Null is returned
        /// only when an exception occurs, and that case is logged without a crash report.
        /// </summary>
        public MemoryStream GetFileData(string fileId)
        {
            try
            {
                var liteFileInfo = GetConnection()?.FileStorage?.FindById(fileId);
                var fileData = new MemoryStream();
                liteFileInfo?.CopyTo(fileData);
                return fileData;
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// fileId is passed straight to the storage Delete call as the storage id.
        /// </summary>
        public void DeleteFile(string fileId)
        { 

            var connection = GetConnection();
            try
            {
                connection?.FileStorage?.Delete(fileId);                
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                logger.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Counts the storage entries that the storage Find call returns for "$/storage/easy/". The
        /// result is 0 when there is no connection or storage, and also when the lookup throws.
        /// </summary>
        public int GetEasyCount()
        {
            var connection = GetConnection();
            try
            {
                return connection?.FileStorage?.Find("$/storage/easy/")?.ToList().Count ?? 0;
            }
            catch (Exception ex)
            {
                reportService.SendCrashReport(ex);
                logger.LogError(ex.Message);
                return 0;
            }

        }
    }

    
}
