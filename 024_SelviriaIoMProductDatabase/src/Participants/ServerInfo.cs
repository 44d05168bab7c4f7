/*
 * Immutable record of a server's type, data availability and optional last-connectivity time, null
 * by default.
 */
namespace Selviria.IoM.ProductDatabase.Participants;

using System;

using Protocol;

public sealed record ServerInfo(ServerType Type, DataAvailabilityStatus DataStatus, DateTimeOffset? LastConnectivityAt = default) : IServerInfo;
