/*
 * Declares the HTTP endpoints of the toolbox service as Refit interfaces, from which Refit
 * generates the clients. ISelmeRoApi covers diaries, history elements, beta keys, QR datasheet
 * sync and ArgusXt values. Each of its calls carries the Bearer Authorization header and
 * api-version 2.0. ITokenApi posts user credentials and returns the token exchange that
 * DefaultTokenResolver turns into a cached token. Every method accepts an optional cancellation
 * token.
 */
using Selviria.SelmeRo.CommonTypes.Public.ArgusXt;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.DiaryDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.API.Definitions
{
    /// <summary>
    /// Refit applies these headers to every method of this interface. The Authorization header
    /// names only the Bearer scheme, and the token value itself is not part of this declaration.
    /// </summary>
    [Headers("Authorization: Bearer", "api-version: 2.0")]
    public interface ISelmeRoApi
    {
        /// <summary>
        /// Query parameters are sent under their parameter names, so this call becomes GET
        /// /toolbox/api/diaries?diaryId=...&amp;fullHistory=true or false.
        /// </summary>
        [Get("/toolbox/api/diaries")]
        public Task<Diary> GetDiary([Query]String diaryId, [Query]Boolean fullHistory, CancellationToken cancellationToken = default);

        [Post("/toolbox/api/diaries")]
        public Task PostDiary(Diary diary, CancellationToken cancellationToken = default);

        [Get("/toolbox/api/active-diaries/machine")]
        public Task<ActiveDiaryState> GetActiveDiary([Query]String machineNumber, CancellationToken cancellationToken = default);

        [Get("/toolbox/api/diaries/all-by-machine")]
        public Task<IEnumerable<Diary>> GetAllDiariesByMachine([Query]String machineNumber, CancellationToken cancellationToken = default);

        [Get("/toolbox/api/history-elements")]
        public Task<HistoryElement> GetHistoryElement([Query]String id, CancellationToken cancellationToken = default);
        
        [Get("/toolbox/api/history-elements/all")]
        public Task<IEnumerable<HistoryElement>> GetAllHistoryElementsForDiary([Query]String id, CancellationToken cancellationToken = default);

        /// <summary>
        /// The diary id goes in the query string, and the element is sent as the serialized request
        /// body.
        /// </summary>
        [Post("/toolbox/api/history-elements")]
        public Task<HistoryElementRevisionResponse> PostHistoryElement([Query]String id, [Body]HistoryElement historyElement, CancellationToken cancellationToken = default);

        [Post("/toolbox/api/history-elements/list")]
        public Task<HistoryElementRevisionResponse> PostHistoryElements([Query]String id, [Body]IEnumerable<HistoryElement> historyElements, CancellationToken cancellationToken = default);

        [Get("/toolbox/api/beta-key/verify")]
        public Task BetaKeyVerification([Query]String betaKey, CancellationToken cancellationToken = default);

        [Get("/toolbox/api/beta-key/track")]
        public Task TrackBetaKey([Query] String betaKey, [Query] String deviceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// The response is deserialized into a single pair that joins the key DTO with its sync
        /// package.
        /// </summary>
        [Post("/toolbox/api/app-sync/qr-sync-material")]
        public Task<KeyValuePair<KeyDto, KeySyncPackage>> RequestCustomQrDatasheetData([Body] QrSyncDto keyInfo, CancellationToken cancellationToken = default);

        /// <summary>
        /// The route placeholder {diaryId} is filled from the parameter of the same name, and
        /// AliasAs sends fromDate under the query key from.
        /// </summary>
        [Get("/toolbox/api/argus-xt-values/{diaryId}")]
        public Task<IEnumerable<ArgusXtValues>> GetArgusXtValues(string diaryId, [Query, AliasAs("from")] DateTimeOffset fromDate, CancellationToken cancellationToken = default);

        /// <summary>
        /// Same route as the overload above, adding an upper bound sent under the query key to.
        /// </summary>
        [Get("/toolbox/api/argus-xt-values/{diaryId}")]
        public Task<IEnumerable<ArgusXtValues>> GetArgusXtValues(string diaryId, [Query, AliasAs("from")] DateTimeOffset fromDate, [Query, AliasAs("to")] DateTimeOffset toDate, CancellationToken cancellationToken = default);
        
        [Post("/toolbox/api/argus-xt-values")]
        public Task PostArgusXtValue([Body] ArgusXtValues argusXtValues, CancellationToken cancellationToken = default);

        [Post("/toolbox/api/argus-xt-values/list")]
        public Task PostArgusXtValues([Body] IEnumerable<ArgusXtValues> argusXtValues, CancellationToken cancellationToken = default);
    }

    public interface ITokenApi
    {
        /// <summary>
        /// Sends the user's credentials as the request body. This interface has no Bearer header,
        /// because this call is how the token is obtained.
        /// </summary>
        [Post("/toolbox/api/users/authenticate")]
        public Task<Selviria.IoM.AppFramework.Authentication.OAuth2.Models.Dtos.AccessTokenExchange> GetToken([Body]User user, CancellationToken cancellationToken = default);
    }
}
