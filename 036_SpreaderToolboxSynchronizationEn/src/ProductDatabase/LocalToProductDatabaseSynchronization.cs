/*
 * Pushes one local diary to the machine's product database. Perform first makes sure the diary
 * index is loaded, then reads the diary from the repository and reports a quarter of progress. It
 * maps the diary to a set of products at the diary's slot, or at a newly chosen free slot, leaving
 * out any properties listed in the context options. Depending on the transfer mode, the products
 * are written straight away or handed to the server for approval first. A diary missing from the
 * repository ends the run without any transfer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Logging;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.CommonTypes;
using SpreaderToolbox.ProductDatabase.Mappings;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase
{
    internal sealed class LocalToProductDatabaseSynchronization
        : ISynchronization
    {
        private readonly IProductDatabaseService productDatabaseService;
        private readonly ProductPropertyMapping mapping;
        private readonly DefaultServer server;
        private readonly IDiaryIndex diaryIndex;
        private readonly IEntityRepository<Diary> repository;
        private readonly DiarySynchronizationOptions options;
        /// <summary>
        /// The id of the single diary this synchronization transfers.
        /// </summary>
        private readonly EntityId entityId;
        private readonly ILogger logger;

        public LocalToProductDatabaseSynchronization(
            IProductDatabaseService productDatabaseService,
            ProductPropertyMapping mapping,
            DefaultServer server,
            IDiaryIndex diaryIndex,
            IEntityRepository<Diary> repository,
            DiarySynchronizationOptions options,
            EntityId entityId,
            ILoggerFactory loggerFactory
        )
        {
            this.productDatabaseService = productDatabaseService;
            this.mapping = mapping;
            this.server = server;
            this.diaryIndex = diaryIndex;
            this.repository = repository;
            this.options = options;
            this.entityId = entityId;
            logger = loggerFactory.CreateLogger(this);
        }

        public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
        {
            var progress = context.CreatePartialProgressReporter();
            // Must run before the slot lookup below, since NextFreeProductId and Replace throw on
            // a null index.
            await diaryIndex.EnsureLoaded(cancellationToken).ConfigureAwait(false);

            var diary = await repository.GetById(entityId).ConfigureAwait(false);
            progress.Report(new PercentProgress(0.25f));
            if (diary == null) return;

            // An unknown diary yields product id 255, which ResolveProductId turns into a free
            // slot.
            var diaryInfo = diaryIndex.InfoFor((string)entityId);
            var dontIncludeProperties = Enumerable.Empty<ProductPropertyKey>();
            if (context.Options.TryGetValue("DONT_INCLUDE_PRODUCT_PROPERTIES", out var option))
            {
                // The option value must be an IEnumerable of ProductPropertyKey, or this cast
                // throws.
                dontIncludeProperties = (IEnumerable<ProductPropertyKey>)option;
            }

            var products = mapping.Map(new MappingInput(diary), ResolveProductId(diaryInfo), dontIncludeProperties.ToArray());
            await TransmitProducts(products, diaryInfo, cancellationToken).ConfigureAwait(false);
        }

        public override string ToString() => "Local → Machine";

        /// <summary>
        /// Resolves an efficient next product id from the given diary info. If the diary update originates from the
        /// machine itself, the product id in the info will be 255, and we will determine the next free product id for
        /// the diary.
        /// </summary>
        private byte ResolveProductId(DiaryInfo diaryInfo)
        {
            // ReSharper disable once VariableHidesOuterVariable
            var (productId, diaryId, _) = diaryInfo;
            // Any id other than 255 is an existing slot and is reused as it is.
            if (productId != 255)
            {
                logger.LogTrace("Using product id {productId:x2} for diary {diaryId}", productId, diaryId);
                return productId;
            }

            productId = diaryIndex.NextFreeProductId();
            logger.LogTrace("Using next free product id {productId:x2} for diary {diaryId}", productId, diaryId);

            // Update the index so that we don’t try transmitting the next diary to the same product id
            diaryInfo = diaryInfo with { ProductId = productId };
            // The slot is recorded only if the index already has an entry for this diary id, such
            // as one added through AddFallbackFor.
            diaryIndex.Replace(diaryInfo);

            return productId;
        }

        private Task TransmitProducts(IProductSet products, DiaryInfo diaryInfo, CancellationToken cancellationToken)
        {
            // UNQUESTIONED writes the products directly. Any other mode asks the server first.
            if (options.ProductTransferMode == TransferMode.UNQUESTIONED)
            {
                return DoTransmitProducts(products, cancellationToken);
            }

            logger.LogDebug("Attempting to transfer product {id:x2} with {count} properties", products.Primary.Id, products.Primary.PropertyCount);

            // A set version means the diary already exists on the machine, so the status announces
            // an update rather than new data.
            var status = diaryInfo.Version.IsSet
                ? DataAvailabilityStatus.UPDATED_DATA_AVAILABLE
                : DataAvailabilityStatus.NEW_DATA_AVAILABLE;

            return ApproveAndTransmitData(products, status, cancellationToken);
        }

        private async Task DoTransmitProducts(IProductSet products, CancellationToken cancellationToken)
        {
            logger.LogDebug("Transferring product {id:x2} with {count} properties", products.Primary.Id, products.Primary.PropertyCount);
            // The primary product is written first and the additional ones follow in order. An
            // error stops the remaining writes and propagates.
            await productDatabaseService.SetProduct(products.Primary, cancellationToken).ConfigureAwait(false);

            foreach (var product in products.Additional)
            {
                logger.LogDebug("Transferring product {id:x2} with {count} properties", product.Id, product.PropertyCount);
                await productDatabaseService.SetProduct(product, cancellationToken).ConfigureAwait(false);
            }

            // The count includes the primary, so two additional products log as 3.
            logger.LogInformation("Successfully transferred {count} products to the machine",
                products.Additional.Count + 1);
        }

        /// <summary>
        /// The server receives the status and the transfer as a callback, and passes its own token
        /// to that callback.
        /// </summary>
        private Task ApproveAndTransmitData(
            IProductSet products, DataAvailabilityStatus status, CancellationToken cancellationToken
        ) => server.ApproveAndTransmitData(status, (ct) => DoTransmitProducts(products, ct), cancellationToken);
    }
}
