/*
 * Describes one LiteDB document with an integer id, a synchronization state and a
 * last-synchronized time that may be null.
 */
using LiteDB;
using SpreaderToolbox.Synchronization.Models;
using System;

namespace SpreaderToolbox.Synchronization.Dtos
{
	public sealed class DatabaseInfoDto
	{
		[BsonId]
		public int Id { get; }

		public SynchronizationState ContentState { get; }

		public DateTimeOffset? LastSynchronizedAt { get; set; }

		public DatabaseInfoDto(int id, SynchronizationState contentState)
		{
			Id = id;
			ContentState = contentState;
			LastSynchronizedAt = null;
		}

		/// <summary>
		/// LiteDB builds instances through this constructor when reading; the other constructor
		/// leaves the time null.
		/// </summary>
		[BsonCtor]
		public DatabaseInfoDto(int id, SynchronizationState contentState, DateTimeOffset lastSynchronizedAt)
		{
			Id = id;
			ContentState = contentState;
			LastSynchronizedAt = lastSynchronizedAt;
		}
	}
}
