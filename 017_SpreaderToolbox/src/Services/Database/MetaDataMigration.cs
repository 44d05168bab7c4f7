/*
 * Walks every document in the raw "Diary" collection, including nested documents and documents
 * inside arrays, looking for objects that hold a "metaData" field. Where that field is a BSON
 * array it is replaced with an empty SpreadTableDsMetaData document, and the diary is saved back.
 * A failure on one diary is logged and the loop moves on to the next. The result reports schema
 * version 3 and tells the caller to proceed.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadTableDependencies;
using Selviria.IoM.AppFramework.Core.Logging;
using LiteDB;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Data;
using SpreaderToolbox.Synchronization.Data.Migrations;
using SpreaderToolbox.Synchronization.Models;
using System;
using System.Collections.Generic;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Services.Database
{

    /// <summary>
    /// With the new SpreadTable-Calculation-Step the MetaData-Class changed. Instead of just an ID each meta data
    /// value now contains a list of strings.
    /// The migration can therefore only set meta data to a new, empty value
    /// everything else would be a waste since a new calculation needs to be triggered anyway
    /// </summary>
    public class MetaDataMigration : IMigration
    {
        /// <summary>
        /// Raw collection and field names are used because the collection is read as plain
        /// BsonDocuments rather than as typed objects.
        /// </summary>
        private const string DIARY_COLLECTION_NAME = "Diary";
        private const string META_DATA_PROPERTY_NAME = "metaData";
        private const int MIGRATION_VERSION = 3;
        private readonly ILogger _logger;

        public MetaDataMigration(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger(this);
        }

        public bool CanMigrate(Identifiable identifier, MigrationPath path)
        {
            // Applies to any database whose source schema version is 2, whatever its identifier.
            return path.From == 2;
        }

        public MigrationResult Migrate(ILiteDatabase database, DatabaseSet databaseSet, MigrationPath path)
        {

            ILiteCollection<BsonDocument> col = database.GetCollection(DIARY_COLLECTION_NAME);
            foreach (var document in col.FindAll())
            {
                try
                {
                    var metaDataList = new List<BsonDocument>();

                    // Collects every document in the tree that owns a metaData key, starting with
                    // the root document itself.
                    metaDataList = FindMetaDataObject(document, metaDataList);

                    foreach (var metaData in metaDataList)
                    {
                        // Only array values are replaced. A metaData value that is already a
                        // document or a scalar is left as it is.
                        if (metaData[META_DATA_PROPERTY_NAME].IsArray)
                        {
                            metaData[META_DATA_PROPERTY_NAME] = CreateEmptyMetaDataClass();
                        }
                    }

                    // The whole document is written back even when nothing inside it changed.
                    col.Update(document);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "could not migrate document");
                }
            }

            // Reports version 3 regardless of path.To and of how many documents failed.
            return new MigrationResult(DatabaseTreatment.PROCEED, MIGRATION_VERSION);

        }

        /// <summary>
        /// Performs a depth-first search that adds the current document before its children, and
        /// passes down and returns the same list so that every level appends to it. Values that are
        /// plain arrays are searched only for the documents they contain. Arrays nested inside
        /// arrays are not descended into.
        /// </summary>
        private List<BsonDocument> FindMetaDataObject(BsonDocument document, List<BsonDocument> list)
        {
            if (document.ContainsKey(META_DATA_PROPERTY_NAME))
            {
                list.Add(document);
            }

            foreach (var key in document.Keys)
            {
                BsonValue value = document[key];

                if (value.IsDocument)
                {
                    list = FindMetaDataObject(value.AsDocument, list);
                }
                else if (value.IsArray)
                {
                    BsonArray bsonArray = value.AsArray;
                    if (bsonArray == null) continue;
                    foreach (BsonValue bsonValue in bsonArray)
                    {
                        if (bsonValue.IsDocument)
                        {
                            list = FindMetaDataObject(bsonValue.AsDocument, list);
                        }
                    }
                }        
            }

            return list;
        }

        /// <summary>
        /// Serializes a metadata object with an empty discTypes list using the global BsonMapper,
        /// so the stored shape matches what the typed mapper reads later.
        /// </summary>
        private static BsonDocument CreateEmptyMetaDataClass()
        {
            var metaData = new SpreadTableDsMetaData
            {
                discTypes = new List<string>()
            };
            return BsonMapper.Global.ToDocument(metaData);
        }
    }
}
