/*
 * Single exception type for JSON:API client failures, carrying a ClientErrorCode plus whatever the
 * failure left behind: the HTTP request and response and the server's error list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Selviria.IoM.AppFramework.Licensing.Server.Dto;

namespace Selviria.IoM.AppFramework.Licensing.Server.JsonApi
{
    internal sealed class JsonApiException : Exception
    {
        public JsonApiException(ClientErrorCode errorCode, string message, HttpRequestMessage? request = null, HttpResponseMessage? response = null, IReadOnlyList<ResponseError>? errors = null, Exception? innerException = null) : base(message, innerException)
        {
            ErrorCode = errorCode;

            Request = request;
            Response = response;

            Errors = errors;
        }

        /// <summary>
        /// Selects the branch taken in GatewayConnection.DeriveGatewayError.
        /// </summary>
        public ClientErrorCode ErrorCode { get; }

        public HttpRequestMessage? Request { get; }

        /// <summary>
        /// Null for token and transport failures, so DeriveGatewayError has no HTTP status to map
        /// for them.
        /// </summary>
        public HttpResponseMessage? Response { get; }

        public IReadOnlyList<ResponseError>? Errors { get; }
    }
}
